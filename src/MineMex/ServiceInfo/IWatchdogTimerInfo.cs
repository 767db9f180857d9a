/*
 * Reports whether a watchdog timer is present, is running or has failed.
 */
namespace MineMex.ServiceInfo
{
    public interface IWatchdogTimerInfo
    {
        bool IsWatchdogTimerPresent();
        bool IsWatchdogTimerRunning();
        bool HasWatchdogTimerFailed();
    }
}
