/*
 * Lists the platform families; the PlatformDetect lookup table assigns some of them, and Unknown
 * is its value when no device ID matches.
 */
namespace PlatformDetection
{
    /// <summary>
    /// Platform name relative to detection applications.
    /// </summary>
    public enum PlatformName 
    {
        SkylakeE,
        Kabylake, 
        Skylake,
        BroadwellE,
        Broadwell,
        HaswellE,
        Haswell,
        IvyBridge,
        IvyBridgeE,
        SandyBridgeE,
        SandyBridge,
        Nehalem,
        Other,
        CoffeeLake,
        CannonLake,
        Unknown
    }
}
