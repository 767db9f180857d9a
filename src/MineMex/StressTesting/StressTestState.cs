/*
 * States of a stress test; None is the default value until another state is set.
 */
namespace MineMex.StressTesting
{
    public enum StressTestState
    {
        None,
        Running,
        Completed,
        Cancelled,
        Failed,
        ThrottleDetected
    }
}
