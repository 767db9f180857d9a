namespace BravaRex.XtuApplication
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    using BravaRex.Common;
    using BravaRex.Common.Privileges;
    using BravaRex.HardwareAccessInterfaces;

    using Unity;

    /// <summary>
    /// Performs the monitoring functions of the application
    /// </summary>
    public class XtuMonitoring : IMonitoring, IDisposable
    {
        /// <summary>
        /// Object primtive for accessing monitoring thread synchronization event
        /// </summary>
        private AutoResetEvent monitorRunEvent = new AutoResetEvent(false);

        /// <summary>
        /// Object primitive for serializing operations that might overlap between threads
        /// </summary>
        private object synchLock = new object();

        /// <summary>
        /// Monitoring thread
        /// </summary>
        private Thread runThread;

        /// <summary>
        /// Internal collection of monitors
        /// </summary>
        private List<HardwareMonitorData> monitorList = new List<HardwareMonitorData>();

        /// <summary>
        /// Collection of hardware monitors
        /// </summary>
        private IEnumerable<IHardwareMonitorAccess> hardwareAccessMonitors;

        /// <summary>
        /// Performs notifications of state change events
        /// </summary>
        private IServiceStateNotification serviceStateNotifier;

        /// <summary>
        /// Current monitor values, keyed by monitor id
        /// </summary>
        private Dictionary<uint, decimal> curValues = new Dictionary<uint, decimal>();

        /// <summary>
        /// Provides access to tuning functions
        /// </summary>
        private ITuning tuning;

        /// <summary>
        /// True when system has been informed that it is going to suspend.
        /// </summary>
        private bool suspended;

        /// <summary>
        /// True when Dispose has already been called
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Initializes a new instance of the XtuMonitoring class
        /// </summary>
        /// <param name="serviceStateNotifier">Service state notification interface</param>
        /// <param name="tuning">Tuning control access</param>
        public XtuMonitoring(IServiceStateNotification serviceStateNotifier, ITuning tuning)
        {
            Contract.Assert(serviceStateNotifier != null, "serviceStateNotifier must not be null");
            Contract.Assert(tuning != null, "tuning must not be null");

            this.serviceStateNotifier = serviceStateNotifier;
            this.tuning = tuning;

            this.serviceStateNotifier.OnSystemEnteringSuspend += this.OnSystemEnteringSuspend;
            this.serviceStateNotifier.OnSystemResumingFromSuspend += this.OnSystemResumingFromSuspend;
        }

        /// <summary>
        /// Finalizes an instance of the XtuMonitoring class
        /// </summary>
        ~XtuMonitoring()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Monitor reset event
        /// </summary>
        public event Action XtuMonitorReset;

        /// <summary>
        /// Gets a collection describing the controls available and the values each supports
        /// </summary>
        public IEnumerable<HardwareMonitorData> AvailableControls
        {
            get
            {
                return this.monitorList;
            }
        }

        /// <summary>
        /// Gets a collection presenting the current control and monitor values
        /// </summary>   
        public Dictionary<uint, decimal> CurrentValues
        {
            get
            {
                lock (this.curValues)
                {
                    return new Dictionary<uint, decimal>(this.curValues);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether or not monitoring is currently running
        /// </summary>
        public bool IsRunning
        {
            get
            {
                lock (this.synchLock)
                {
                    return this.runThread != null;
                }
            }
        }

        /// <summary>
        /// Gets value that represents Reference Clock Frequency
        /// </summary>
        private decimal ReferenceClockFrequency
        {
            get
            {
                // Control id 1 is taken as the reference clock; SingleOrDefault throws if more
                // than one control carries that id.
                ProposableTuningControl referenceClockControl = this.tuning.AvailableControls.SingleOrDefault(v => v.ControlId == 1u);
                if (referenceClockControl != null)
                    return referenceClockControl.Active;

                // Used when no reference clock control is available.
                return 100.0M;
            }
        }

        /// <summary>
        /// Performs monitoring initialization
        /// </summary>
        [InjectionMethod]
        public void Initialize()
        {
            List<IHardwareMonitorAccess> monitors = new List<IHardwareMonitorAccess>();

            try
            {
                IEnumerable<string> translatedPrivileges = new string[]
                {
                    "SeSystemEnvironmentPrivilege"
                };

                // Monitor services are resolved with the system environment privilege elevated,
                // and the elevation ends when the using block is left.
                using (IoC.Resolve<IPrivilege>().Elevate(translatedPrivileges))
                {
                    monitors = IoC.TryResolveAll<IHardwareMonitorAccess>().ToList();
                }
            }
            catch (Exception e)
            {
                // On failure the instance is still initialized, with an empty monitor list.
                Log.LogError(e + "Exception resolving IHardwareMonitorAccess");
            }

            // Runs even after a failed resolve so hardwareAccessMonitors is never null when Start
            // or Stop iterate it.
            this.Initialize(monitors);
        }

        /// <summary>
        /// IDisposable interface implementation
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            // The finalizer is not needed once resources are released explicitly.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Aggregates the monitors of the given hardware monitor services
        /// </summary>
        /// <param name="hardwareMonitors">The set of monitors to which this instance has access</param>
        public void Initialize(IEnumerable<IHardwareMonitorAccess> hardwareMonitors)
        {
            Contract.Assert(hardwareMonitors != null, "hardwareMonitors must not be null");

            Log.LogImportant("Initializing all monitors");
            // A copy is taken so the set of services stays fixed after initialization.
            this.hardwareAccessMonitors = hardwareMonitors.ToList();

            foreach (var current in this.hardwareAccessMonitors)
            {
                Contract.Assert(current.AvailableMonitors != null, "Available monitors collection must not be null");
                Log.LogInformation("Aggregating monitors from {0} hardware monitor service", current);
                // Calling Initialize more than once appends again, so monitor ids can appear twice
                // in the list.
                this.monitorList.AddRange(current.AvailableMonitors);
            }

            Contract.Assert(this.hardwareAccessMonitors != null, "Hardware monitor access enumeration must not be null");

            Log.LogInformation("Monitor aggregation initialization completed");
        }

        /// <summary>
        /// Starts monitoring
        /// </summary>
        public void Start()
        {
            try
            {
                lock (this.synchLock)
                {
                    if (this.runThread == null)
                    {
                        Log.LogImportant("XtuMonitoring -> Starting Monitoring");
                        // Clears any signal left from a previous Stop so the new thread does not
                        // exit on its first wait.
                        this.monitorRunEvent.Reset();

                        Log.LogImportant("XtuMonitoring -> Starting monitoring access devices");
                        // Hardware services are started before the thread so their monitors can be
                        // ready by the first read one second later.
                        foreach (var current in this.hardwareAccessMonitors)
                        {
                            current.StartMonitors();
                        }

                        Log.LogInformation("XtuMonitoring -> Starting monitoring thread");
                        this.runThread = new Thread(this.Run);
                        this.runThread.Start();

                        if (this.XtuMonitorReset != null && !this.suspended)
                        {
                            this.XtuMonitorReset();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogError(e + "Failed to start monitoring.");
            }
        }

        /// <summary>
        /// Stops monitoring
        /// </summary>
        public void Stop()
        {
            try
            {
                lock (this.synchLock)
                {
                    if (this.runThread != null)
                    {
                        Log.LogImportant("XtuMonitoring -> Stopping Monitoring");
                        // Signals the thread to leave its loop; Join then blocks under the lock
                        // until the current pass finishes.
                        this.monitorRunEvent.Set();

                        Log.LogInformation("XtuMonitoring -> Waiting for monitoring thread to stop");
                        this.runThread.Join();
                        // Cleared only after the thread has ended, so IsRunning stays true until
                        // the loop has fully stopped.
                        this.runThread = null;
                        Log.LogInformation("XtuMonitoring -> Monitoring thread closed");

                        Log.LogInformation("XtuMonitoring -> Stopping monitoring access devices");
                        // Services are stopped after the thread has ended so no read runs against
                        // a stopped service.
                        foreach (var current in this.hardwareAccessMonitors)
                        {
                            current.StopMonitors();
                        }

                        if (this.XtuMonitorReset != null && !this.suspended)
                        {
                            this.XtuMonitorReset();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogError(e + "Failed to stop monitoring.");
            }
        }

        /// <summary>
        /// Performs object shutdown
        /// </summary>
        /// <param name="disposing">True to dispose of all resources; false to dispose of unmanaged resources only</param>
        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    // The monitoring thread is stopped before its wait handle is closed, and the
                    // notifier no longer restarts it; the finalizer path has nothing of its own
                    // to release.
                    this.serviceStateNotifier.OnSystemEnteringSuspend -= this.OnSystemEnteringSuspend;
                    this.serviceStateNotifier.OnSystemResumingFromSuspend -= this.OnSystemResumingFromSuspend;
                    this.Stop();
                    this.monitorRunEvent.Close();
                }

                this.disposed = true;
            }
        }

        /// <summary>
        /// Event handler that executes when the system enters a suspend state.
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="args">Event arguments</param>
        private void OnSystemEnteringSuspend(object sender, EventArgs args)
        {
            lock (this.synchLock)
            {
                // IsRunning takes the same lock again; this works because Monitor locks are
                // reentrant on the owning thread.
                if (this.IsRunning)
                {
                    Log.LogImportant("XtuMonitoring -> Received Suspend Notification, Stopping Monitoring");
                    // Set before Stop so that Stop skips the XtuMonitorReset notification during
                    // suspend.
                    this.suspended = true;
                    this.Stop();
                }
            }
        }

        /// <summary>
        /// Event handler that executes when the system resumes from a suspend state.
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="args">Event arguments</param>
        private void OnSystemResumingFromSuspend(object sender, EventArgs args)
        {
            lock (this.synchLock)
            {
                if (this.suspended)
                {
                    Log.LogImportant("XtuMonitoring -> Received Resume Notification, Restarting Monitoring");
                    // Start runs while suspended is still true, so no reset notification is raised
                    // on resume; the flag is cleared only afterwards.
                    this.Start();
                    this.suspended = false;
                }
            }
        }

        /// <summary>
        /// Thread owned monitoring function
        /// </summary>
        private void Run()
        {
            Log.LogImportant("Monitoring thread running");
            // Waits up to one second per pass; the loop ends only when Stop sets the event, so
            // readings refresh about once a second while running.
            while (!this.monitorRunEvent.WaitOne(1000, false))
            {
                foreach (var current in this.monitorList)
                {
                    // A failure reading one monitor is logged and skipped so the remaining
                    // monitors in the same pass are still read.
                    try
                    {
                        foreach (var monitorService in this.hardwareAccessMonitors)
                        {
                            // A monitor id is read only from a service that lists it and reports
                            // its monitors ready; if two ready services list the same id, the
                            // later one in the collection overwrites the earlier value.
                            if (monitorService.AvailableMonitors.Select(v => v.MonitorId).ToList().Contains(current.MonitorId)
                                && monitorService.MonitorsReady)
                            {
                                decimal value = this.GetValue(current.MonitorId, monitorService);

                                // These monitors are reported as ratios and are turned into
                                // frequencies by multiplying by the reference clock, e.g. a ratio
                                // of 36 with a 100 MHz clock stores 3600.
                                if (current.MonitorId == 6u || current.MonitorId == 27u
                                    || current.MonitorId == 17u || current.MonitorId == 20u
                                    || current.MonitorId == 21u)
                                {
                                    decimal RefClkFrequency = this.ReferenceClockFrequency;
                                    // The value found under monitor 15 in the current readings
                                    // replaces the property value; the property is used only when
                                    // monitor 15 has no reading yet, so the reference clock
                                    // control is looked up again in that case.
                                    if (!this.curValues.TryGetValue(15u, out RefClkFrequency))
                                    {
                                        value *= this.ReferenceClockFrequency;
                                    }
                                    else
                                    {
                                        value *= RefClkFrequency;
                                    }
                                }

                                // This dictionary is written on the monitoring thread under its
                                // own lock, and CurrentValues returns a copy taken under it.
                                lock (this.curValues)
                                {
                                    this.curValues[current.MonitorId] = value;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Log.LogError("Failed to get the current value of monitor id = {0}", current.MonitorId);
                        Log.LogError(e.ToString());
                    }
                }
            }

            Log.LogImportant("Monitoring thread stopped");
        }

        /// <summary>
        /// Convenience method for reading the current value of a monitor
        /// </summary>
        /// <param name="id">Id of the monitor to be read</param>
        /// <param name="curAccess">Hardware monitor service that provides the monitor</param>
        /// <returns>Monitor value</returns>
        private decimal GetValue(uint id, IHardwareMonitorAccess curAccess)
        {
            return curAccess.GetMonitorCurrentValue(id);
        }
    }
}
