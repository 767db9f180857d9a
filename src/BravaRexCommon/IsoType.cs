namespace BravaRex.Common
{
    /// <summary>
    /// The kinds of speed optimization a platform may support.
    /// </summary>
    public enum IsoType
    {
        Manual = 0,
        Extreme = 1,
        AiOptimizer = 2,
        Linear = 3,
        General = 4,
    }
}
