namespace BravaRex.XtuApplication
{
    /// <summary>
    /// Keeps the applied tuning settings across service restarts and suspend: it restores them at
    /// start and saves them at shutdown.
    /// </summary>
    public interface IApplicationPersistence
    {
        /// <summary>
        /// Opens the settings file and restores the saved settings.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Gets or sets a value indicating whether the saved settings are restored; at start it is
        /// whether a watchdog is present.
        /// </summary>
        bool RestoreEnabled { get; set; }
    }
}
