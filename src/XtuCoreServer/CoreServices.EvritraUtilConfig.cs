namespace BravaRex.Core.Server
{
    /// <summary>
    /// The OC utility contract over the OC utility.
    /// </summary>
    public partial class CoreServices : IEvritraUtilConfig
    {
        /// <summary>
        /// Tells whether the system recovered from a watchdog reset.
        /// </summary>
        /// <returns>True after a recovery.</returns>
        public bool GetWatchdogRecoveryFlag()
        {
            return this.evritraApp.WatchdogRecovery;
        }

        /// <summary>
        /// Tells whether the OC utility is supported here.
        /// </summary>
        /// <returns>True when supported.</returns>
        public bool GetEvritraUtilitySupported()
        {
            return this.evritraApp.EvritraUtilitySupported;
        }

        /// <summary>
        /// Tells whether overclocking is on.
        /// </summary>
        /// <returns>True when on.</returns>
        public bool GetOverclockingEnabled()
        {
            return this.evritraApp.OverclockingEnabled;
        }

        /// <summary>
        /// Gets the highest profile level.
        /// </summary>
        /// <returns>The level.</returns>
        public int GetMaximumProfileLevel()
        {
            return this.evritraApp.MaximumProfileLevel;
        }

        /// <summary>
        /// Gets the selected profile level.
        /// </summary>
        /// <returns>The level.</returns>
        public int GetSelectedProfileLevel()
        {
            return this.evritraApp.OcProfileLevel;
        }

        /// <summary>
        /// Selects a profile level, which is applied when overclocking is on.
        /// </summary>
        /// <param name="profileLevel">The level.</param>
        public void SetSelectedProfileLevel(int profileLevel)
        {
            this.evritraApp.OcProfileLevel = profileLevel;
        }

        /// <summary>
        /// Gets the processor's current frequency.
        /// </summary>
        /// <returns>The frequency.</returns>
        public decimal GetCurrentCpuFrequency()
        {
            return this.evritraApp.CpuFrequency;
        }
    }
}
