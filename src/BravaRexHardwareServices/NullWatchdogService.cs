namespace BravaRex.HardwareServices
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Null Watchdog implementation
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification = "Null implementation")]
    public class NullWatchdogService : IWatchdogService
    {
        #region IWatchdogTimer Properties

        /// <summary>
        /// Gets a value indicating whether Is the timer enabled
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                // Every flag reports false and every time span is zero, so callers see a watchdog
                // that is off and has no usable timeout range; the methods below do nothing.
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether is the timer running
        /// </summary>
        public bool IsRunning
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether is the timer support enabled
        /// </summary>
        public bool IsPostSupportEnabled
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether has the service failed
        /// </summary>
        public bool Failed
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the current countdown time
        /// </summary>
        public TimeSpan CurrentCountdownTime
        {
            get
            {
                return TimeSpan.Zero;
            }
        }

        /// <summary>
        /// Gets the maximum timeout period
        /// </summary>
        public TimeSpan MaximumTimeoutPeriod
        {
            get
            {
                return TimeSpan.Zero;
            }
        }

        /// <summary>
        /// Gets the minimum timeout period
        /// </summary>
        public TimeSpan MinimumTimeoutPeriod
        {
            get
            {
                return TimeSpan.Zero;
            }
        }

        /// <summary>
        /// Gets the timeout resolution
        /// </summary>
        public TimeSpan TimeoutResolution
        {
            get
            {
                return TimeSpan.Zero;
            }
        }

        #endregion

        #region IWatchdogTimer Methods

        /// <summary>
        /// Clears the timeout timer.
        /// </summary>
        public void Clear()
        {
        }

        /// <summary>
        /// Locks the watchdog timer until next reset.
        /// </summary>
        public void Lock()
        {
        }

        /// <summary>
        /// Pings the watchdog timer
        /// </summary>
        public void Ping()
        {
        }

        /// <summary>
        /// Starts the timeout timer
        /// </summary>
        /// <param name="timeout">timeout time</param>
        public void Start(TimeSpan timeout)
        {
        }

        /// <summary>
        /// Starts the watchdog on the next reset.
        /// </summary>
        /// <param name="timeout">timeout time</param>
        public void StartAtBoot(TimeSpan timeout)
        {
        }

        /// <summary>
        /// Stops the watchdog timer.
        /// </summary>
        public void Stop()
        {
        }

        /// <summary>
        /// Unlocks the watchdog timer
        /// </summary>
        public void Unlock()
        {
        }
        #endregion

        #region IDisposable members

        /// <summary>
        /// Disposes service.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly", Justification = "Empty implementation")]
        [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification = "Empty implementation")]
        public void Dispose()
        {
        }

        #endregion
   }
}
