namespace BravaRex.Common
{
    /// <summary>
    /// The SPD revision of a memory module.
    /// </summary>
    public struct SpdVersion
    {
        public int Major;

        public int Minor;
    }
}
