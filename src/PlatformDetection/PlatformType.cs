namespace PlatformDetection
{
    /// <summary>
    /// Platform types relative to detection applications.
    /// </summary>
    public enum PlatformType 
    {
        /// <summary>
        /// Only the SandyBridge tables report Desktop or Mobile; every other match yields Unknown.
        /// </summary>
        Desktop,
        Mobile,
        Unknown
    }
}
