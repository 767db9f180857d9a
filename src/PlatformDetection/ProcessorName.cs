/*
 * Lists the processor families that the PlatformDetect lookup assigns alongside a PlatformName.
 * The Nehalem entries are split into finer members here, and Unknown marks an unmatched system.
 */
namespace PlatformDetection
{
    /// <summary>
    /// Processor stepping information relative to detection applications.
    /// </summary>
    public enum ProcessorName 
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
        Bloomfield,
        LynnfieldClarkfield,
        Gulftown,
        Clarkdale,
        Other,
        CoffeeLake,
        CannonLake,
        Unknown
    }
}
