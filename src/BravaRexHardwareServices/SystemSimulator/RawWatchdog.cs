namespace BravaRex.HardwareServices.SystemSimulator
{
    /// <summary>
    /// The [WATCHDOG] row: the state and timeouts (in seconds) of the watchdog.
    /// </summary>
    public class RawWatchdog
    {
        /// <summary>
        /// Gets or sets a value indicating whether the watchdog is enabled.
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether it runs.
        /// </summary>
        public bool Running { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether it supports POST.
        /// </summary>
        public bool PostEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether it fired.
        /// </summary>
        public bool Failed { get; set; }

        /// <summary>
        /// Gets or sets the current countdown.
        /// </summary>
        public int CountdownTime { get; set; }

        /// <summary>
        /// Gets or sets the longest timeout.
        /// </summary>
        public int MaximumTimeout { get; set; }

        /// <summary>
        /// Gets or sets the shortest timeout.
        /// </summary>
        public int MinimumTimeout { get; set; }

        /// <summary>
        /// Gets or sets the timeout step.
        /// </summary>
        public int TimeoutResolution { get; set; }
    }
}
