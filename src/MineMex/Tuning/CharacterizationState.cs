/*
 * Characterization states, with the same members as StressTestState; None is the default.
 */
namespace MineMex.Tuning
{
    public enum CharacterizationState
    {
        None,
        Running,
        Completed,
        Cancelled,
        Failed,
        ThrottleDetected
    }
}
