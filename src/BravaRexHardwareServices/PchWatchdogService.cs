/*
 * Drives a hardware watchdog timer through device I/O control calls on an IDriverWrapper, with
 * each driver operation running under synchLock and holding a driver-issued key. When Lock has
 * stored a key, each operation reuses it and leaves it held. Otherwise the operation acquires a
 * key, issues its call and releases the key in a finally block. Construction builds the control
 * codes, decides IsEnabled from the driver and, if enabled, reads the timeout limits that Start
 * and StartAtBoot check against. The status properties query the driver on every read through
 * GetWdtStatus, which also refreshes the timeout that Ping reuses.
 */
using System;
using BravaRex.Common;

namespace BravaRex.HardwareServices
{
    public class PchWatchdogService : IWatchdogService
    {

        /// <summary>
        /// Control codes built once by Initialize from function numbers; each driver call selects
        /// its operation with one of these.
        /// </summary>
        private uint iccWdtAcquireWdt;
        private uint iccWdtReleaseWdt;
        private uint iccWdtReloadAndStartWdt;
        private uint iccStopWdt;
        private uint iccWdtGetSupportedCdData;
        private uint iccWdtGetWdtStatus;
        private uint iccWdtStartWdtOnNextBoot;

        private bool watchdogIsRunning;
        private bool failed;
        private TimeSpan currentTimeout;
        private IDriverWrapper driver;
        /// <summary>
        /// Holds a key only while an outer Lock is in effect; null means each operation takes and
        /// releases its own key.
        /// </summary>
        private ulong? key;

        /// <summary>
        /// Takes the driver from the process-wide container.
        /// </summary>
        public PchWatchdogService() : this(IoC.Resolve<WatchdogDriverWrapper>()) { }
        private object synchLock = new object();

        /// <summary>
        /// A null driver is accepted and leaves IsEnabled false.
        /// </summary>
        public PchWatchdogService(IDriverWrapper driver)
        {
            this.driver = driver;
            key = null;
            Initialize();
        }

        public bool IsEnabled { get; protected set; }
        /// <summary>
        /// Each read issues a status query; if no driver key can be acquired, the query is skipped
        /// and the last cached value is returned.
        /// </summary>
        public bool IsRunning { get { this.GetWdtStatus(); return watchdogIsRunning; } }
        public bool IsPostSupportEnabled { get { return true; } }
        public bool Failed { get { this.GetWdtStatus(); return failed; } }

        public TimeSpan CurrentCountdownTime
        {
            get
            {
                // Guard Statement
                if (!IsEnabled) { return TimeSpan.Zero; }
                // Refreshes currentTimeout from the driver's countdown period, which is also the
                // value the next Ping restarts with.
                this.GetWdtStatus();
                return currentTimeout;
            }
        }

        /// <summary>
        /// Set from the driver's capabilities in seconds; they stay TimeSpan.Zero when the driver
        /// is not enabled or no key could be acquired.
        /// </summary>
        public TimeSpan MaximumTimeoutPeriod { get; protected set; }
        public TimeSpan MinimumTimeoutPeriod { get; protected set; }
        public TimeSpan TimeoutResolution { get; protected set; }

        public void Clear()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// On success, key holds the driver key until Unlock, and later operations reuse it instead
        /// of taking their own; on failure, key becomes null.
        /// </summary>
        public void Lock()
        {
            lock (synchLock)
            {
                this.AcquireLock(out key);
            }
        }

        /// <summary>
        /// Restarts the countdown with currentTimeout. That is the last timeout Start accepted or
        /// the period read by the latest status query, whichever came later.
        /// </summary>
        public void Ping()
        {
            Start(currentTimeout);
        }

        public void Start(TimeSpan timeout)
        {
            Contract.Assert(timeout.TotalSeconds < MaximumTimeoutPeriod.TotalSeconds, "Timeout must be less than the maximum timeout");
            Contract.Assert(driver != null, "The driver context must not be null");

            lock (synchLock)
            {
                // outerLock records whether the key belonged to Lock, so the finally below
                // releases only a key this call acquired itself.
                bool outerLock = key.HasValue;
                // If the key cannot be acquired, DriverAccessException is thrown.
                if (outerLock || this.AcquireLock(out key))
                {
                    // Convert.ToUInt32 rounds the seconds to the nearest integer, with halves
                    // going to even: 90.5 s becomes 90 and 91.5 s becomes 92. A negative timeout
                    // throws OverflowException.
                    var info = new IccWdtReloadAndStartStruct
                    {
                        Key = key.Value,
                        CountdownVal = Convert.ToUInt32(timeout.TotalSeconds)
                    };

                    try
                    {
                        var ioctlReturn = driver.DeviceIoControl(iccWdtReloadAndStartWdt, info);
                        if (ioctlReturn != 0)
                        {
                            throw new DriverAccessException(string.Format("IOCTL returned code {0}", ioctlReturn));
                        }

                        // Recorded only after the driver returns 0, so a failed start leaves Ping
                        // using the previous timeout.
                        currentTimeout = timeout;
                    }
                    finally
                    {
                        if (!outerLock)
                        {
                            // key is cleared whatever ReleaseLock returns, so the next call
                            // acquires afresh.
                            ReleaseLock(key.Value);
                            key = null;
                        }
                    }
                }
                else
                {
                    throw new DriverAccessException("The watchdog lock could not be acquired");
                }
            }
        }

        /// <summary>
        /// Sends the same key and countdown as Start but with the next-boot control code; it does
        /// not change currentTimeout.
        /// </summary>
        public void StartAtBoot(TimeSpan timeout)
        {
            Contract.Assert(timeout.TotalSeconds < MaximumTimeoutPeriod.TotalSeconds, "Timeout must be less than the maximum timeout");
            Contract.Assert(driver != null, "Driver context must not be null");

            lock (synchLock)
            {
                bool outerLock = key.HasValue;
                if (outerLock || this.AcquireLock(out key))
                {
                    var info = new IccWdtReloadAndStartStruct
                    {
                        Key = key.Value,
                        CountdownVal = Convert.ToUInt32(timeout.TotalSeconds)
                    };
                    try
                    {
                        var ioctlResult = driver.DeviceIoControl(iccWdtStartWdtOnNextBoot, info);

                        if (ioctlResult != 0)
                        {
                            throw new DriverAccessException(string.Format("IOCTL returned code {0}", ioctlResult));
                        }
                    }
                    finally
                    {
                        if (!outerLock)
                        {
                            ReleaseLock(key.Value);
                            key = null;
                        }
                    }
                }
                else
                {
                    throw new DriverAccessException("The watchdog lock could not be acquired");
                }
            }
        }

        /// <summary>
        /// Like Start, this throws DriverAccessException when no key can be acquired or the driver
        /// returns a nonzero code.
        /// </summary>
        public void Stop()
        {
            Contract.Assert(driver != null, "Driver context must not be null");

            lock (synchLock)
            {
                bool outerLock = key.HasValue;
                if (outerLock || this.AcquireLock(out key))
                {
                    try
                    {
                        var ioctlReturn = driver.DeviceIoControl(iccStopWdt, key);
                        if (ioctlReturn != 0)
                        {
                            throw new DriverAccessException(string.Format("IOCTL returned code {0}", ioctlReturn));
                        }
                    }
                    finally
                    {
                        if (!outerLock)
                        {
                            ReleaseLock(key.Value);
                            key = null;
                        }
                    }
                }
                else
                {
                    throw new DriverAccessException("The watchdog lock could not be acquired");
                }
            }
        }

        /// <summary>
        /// The key is cleared only when the driver accepts the release; after a failed release it
        /// stays stored, and operations keep treating it as an outer lock.
        /// </summary>
        public void Unlock()
        {
            lock (synchLock)
            {
                if (key.HasValue && ReleaseLock(key.Value))
                {
                    key = null;
                }
            }
        }

        /// <summary>
        /// Unlike Start and Stop, a failed key acquisition here is silent and leaves the limits
        /// unchanged; a nonzero driver return still throws.
        /// </summary>
        protected void GetWdtCapabilities()
        {
            Contract.Assert(driver != null, "Driver context must not be null");

            lock (synchLock)
            {
                bool outerLock = key.HasValue;
                if (outerLock || this.AcquireLock(out key))
                {
                    try
                    {
                        IccWdtCapabilitiesStruct wdtData;
                        var ioctlReturn = driver.DeviceIoControl(iccWdtGetSupportedCdData, key, out wdtData);

                        if (ioctlReturn != 0)
                        {
                            throw new DriverAccessException(string.Format("IOCTL returned code {0}", ioctlReturn));
                        }

                        MinimumTimeoutPeriod = TimeSpan.FromSeconds(wdtData.MinimumTimeoutPeriod);
                        MaximumTimeoutPeriod = TimeSpan.FromSeconds(wdtData.MaximumTimeoutPeriod);
                        TimeoutResolution = TimeSpan.FromSeconds(wdtData.TimeoutResolution);
                    }
                    finally
                    {
                        if (!outerLock)
                        {
                            ReleaseLock(key.Value);
                            key = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Also silent when no key can be acquired, which lets the status properties fall back to
        /// cached values. The running and failed flags are each true when their driver field is 0.
        /// </summary>
        protected void GetWdtStatus()
        {
            Contract.Assert(driver != null, "Driver context must not be null");

            lock (synchLock)
            {
                bool outerLock = key.HasValue;
                if (outerLock || this.AcquireLock(out key))
                {
                    try
                    {
                        IccWdtStatusStruct wdtData;
                        var ioctlReturn = driver.DeviceIoControl(iccWdtGetWdtStatus, key, out wdtData);

                        if (ioctlReturn != 0)
                        {
                            throw new DriverAccessException(string.Format("IOCTL returned code {0}", ioctlReturn));
                        }

                        watchdogIsRunning = (wdtData.WDTTimerState == 0);
                        failed = (wdtData.WDTTimerStatus == 0);
                        currentTimeout = TimeSpan.FromSeconds(wdtData.WDTCountdownPeriod);
                    }
                    finally
                    {
                        if (!outerLock)
                        {
                            ReleaseLock(key.Value);
                            key = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every code passes the same fixed arguments to DriverHelpers.CTL_CODE and differs only in
        /// the function number.
        /// </summary>
        private static uint CreateCode(uint function)
        {
            // Create the IOCTL codes for each function
            return DriverHelpers.CTL_CODE(50, function, 0, 3);
        }

        /// <summary>
        /// The codes must be set before IsEnabled is decided and GetWdtCapabilities runs, since
        /// that call and AcquireLock use them.
        /// </summary>
        private void Initialize()
        {
            iccWdtAcquireWdt = CreateCode(0x800);
            iccWdtReleaseWdt = CreateCode(0x802);
            iccWdtReloadAndStartWdt = CreateCode(0x803);
            iccStopWdt = CreateCode(0x804);
            iccWdtGetSupportedCdData = CreateCode(0x805);
            iccWdtGetWdtStatus = CreateCode(0x806);
            iccWdtStartWdtOnNextBoot = CreateCode(0x807);

            IsEnabled = driver != null && driver.IsValid;

            if (IsEnabled)
            {
                GetWdtCapabilities();
            }
        }

        private bool AcquireLock(out ulong? retKey)
        {
            // The key is given only when the acquire succeeds, so a failed acquire leaves no key
            // that later operations would take for a held outer lock.
            retKey = null;

            try
            {
                ulong lockKey;
                // The acquire succeeds only when the driver returns 0; any exception is turned
                // into false below.
                var ret = (driver.DeviceIoControl(iccWdtAcquireWdt, out lockKey) == 0);
                retKey = ret ? lockKey : (ulong?)null;
                return ret;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Sends the key to be released; the output value is discarded, only a 0 return counts as
        /// success, and exceptions map to false.
        /// </summary>
        private bool ReleaseLock(ulong releaseKey)
        {
            try
            {
                ulong lockKey;
                return (driver.DeviceIoControl(iccWdtReleaseWdt, releaseKey, out lockKey) == 0);
            }
            catch
            {
                return false;
            }
        }
    }
}
