namespace BravaRex.Common
{
    /// <summary>
    /// DDR generation of a memory module, numbered as the client SDK's DRAMType.
    /// </summary>
    public enum DRAMType
    {
        Unknown,
        DDR4,
        DDR5
    }
}
