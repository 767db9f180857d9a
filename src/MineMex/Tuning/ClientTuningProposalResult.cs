namespace MineMex.Tuning
{
    /// <summary>
    /// The value, enabled state and reboot need of one control after a proposal.
    /// </summary>
    public class ClientTuningProposalResult
    {
        public uint Id { get; internal set; }
        public decimal Value { get; internal set; }
        public bool Enabled { get; internal set; }
        public bool RebootRequired { get; internal set; }
    }
}
