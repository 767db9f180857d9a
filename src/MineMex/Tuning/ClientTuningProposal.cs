namespace MineMex.Tuning
{
    /// <summary>
    /// A requested value for one tuning control.
    /// </summary>
    public class ClientTuningProposal
    {
        public uint Id { get; set; }
        public decimal Value { get; set; }
    }
}
