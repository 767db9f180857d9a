namespace BravaRex.HardwareAccess
{
    using BravaRex.Common;
    using BravaRex.HardwareServices;

    /// <summary>
    /// The watchdog over the watchdog service; an armed timer runs for the longest period the
    /// service allows, one resolution step below its maximum, which the service does not take.
    /// </summary>
    public class WatchdogAccess : IWatchdogAccess
    {
        /// <summary>
        /// The watchdog service.
        /// </summary>
        private readonly IWatchdogService watchdogService;

        /// <summary>
        /// Initializes a new instance of the <see cref="WatchdogAccess"/> class.
        /// </summary>
        /// <param name="watchdogService">The watchdog service.</param>
        public WatchdogAccess(IWatchdogService watchdogService)
        {
            Contract.Assert(watchdogService != null, "watchdogService must not be null");
            this.watchdogService = watchdogService;
        }

        public bool WatchdogPresent
        {
            get { return this.watchdogService.IsEnabled; }
        }

        public bool Running
        {
            get { return this.watchdogService.IsRunning; }
        }

        public bool Failed
        {
            get { return this.watchdogService.Failed; }
        }

        public void StartWatchdogTimer()
        {
            this.watchdogService.Start(this.watchdogService.MaximumTimeoutPeriod - this.watchdogService.TimeoutResolution);
        }

        public void StartWatchdogTimerDuringNextBoot()
        {
            this.watchdogService.StartAtBoot(this.watchdogService.MaximumTimeoutPeriod - this.watchdogService.TimeoutResolution);
        }

        public void DisArmWatchdogTimer()
        {
            this.watchdogService.Stop();
        }
    }
}
