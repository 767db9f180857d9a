/*
 * Contract for a watchdog timer: report whether one is present, running or failed, arm it now or
 * for the next boot, and disarm it.
 */
namespace BravaRex.HardwareAccess
{
    public interface IWatchdogAccess
    {
        bool WatchdogPresent
        {
            get;
        }

        bool Running
        {
            get;
        }

        bool Failed
        {
            get;
        }

        void StartWatchdogTimer();

        void StartWatchdogTimerDuringNextBoot ();

        void DisArmWatchdogTimer();
    }
}
