namespace BravaRex.XtuApplication.EvritraUtility
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using Common;
    using HardwareAccess;
    using Unity;

    /// <summary>
    ///     Class implements the core LOKOC functionality
    /// </summary>
    public class EvritraApp : IEvritraApp
    {
        /// <summary>
        ///     Profile level used when overclocking is inactive
        /// </summary>
        private const int ProfileLevelInactive = 1;

        /// <summary>
        ///     The tuning hardware system
        /// </summary>
        private readonly ITuning tuningSystem;

        /// <summary>
        ///     Monitoring system used to determine current real time frequency
        /// </summary>
        private readonly IMonitoring monitoringSystem;

        /// <summary>
        ///     Evritra profiles
        /// </summary>
        private readonly IEvritraProfiles profiles;

        /// <summary>
        ///     Evritra OOB button input
        /// </summary>
        private readonly IOcButton buttonInput;

        /// <summary>
        ///     Evritra control access
        /// </summary>
        private readonly IEvritraControl evritraControl;

        /// <summary>
        ///     The state notification controller used to receive notification events
        /// </summary>
        private readonly IServiceStateNotification stateNotification;

        /// <summary>
        ///     Watchdog monitoring capability
        /// </summary>
        private readonly IWatchdogAccess watchdogAccess;

        /// <summary>
        ///     Lock protecting handling of the OOB change event
        /// </summary>
        private readonly object synchLock = new object();

        /// <summary>
        ///     Current active profile level - -1 indicates invalid state
        /// </summary>
        private int selectedProfileLevel = -1;

        /// <summary>
        ///     Initializes a new instance of the EvritraApp class
        /// </summary>
        /// <param name="tuningSystem">Tuning hardware system</param>
        /// <param name="monitoringSystem">Real-time monitoring system</param>
        /// <param name="evritraProfiles">Evritra profiles</param>
        /// <param name="buttonInput">OC Button input handling logic</param>
        /// <param name="evritraControl">Evritra-specific data and control access</param>
        /// <param name="stateNotification">Service state notification access</param>
        /// <param name="watchdogAccess">Watchdog reset monitoring access</param>
        public EvritraApp(
            ITuning tuningSystem, 
            IMonitoring monitoringSystem, 
            IEvritraProfiles evritraProfiles, 
            IOcButton buttonInput, 
            IEvritraControl evritraControl, 
            IServiceStateNotification stateNotification, 
            IWatchdogAccess watchdogAccess)
        {
            Contract.Assert(tuningSystem != null, "tuningSystem must not be null");
            Contract.Assert(monitoringSystem != null, "monitoringSystem must not be null");
            Contract.Assert(evritraProfiles != null, "evritraProfiles must not be null");
            Contract.Assert(buttonInput != null, "buttonInput must not be null");
            Contract.Assert(evritraControl != null, "evritraControl must not be null");
            Contract.Assert(stateNotification != null, "stateNotification must not be null");
            Contract.Assert(watchdogAccess != null, "watchdogAccess must not be null");

            this.tuningSystem = tuningSystem;
            this.monitoringSystem = monitoringSystem;
            this.profiles = evritraProfiles;
            this.buttonInput = buttonInput;
            this.evritraControl = evritraControl;
            this.stateNotification = stateNotification;
            this.watchdogAccess = watchdogAccess;
        }

        /// <summary>
        ///     OC state change event
        /// </summary>
        public event Action OcStateChanged = () =>
        {
        };

        /// <summary>
        ///     Gets a value indicating whether or not the OOB utility is enabled and supported
        /// </summary>
        public bool EvritraUtilitySupported { get; private set; }

        /// <summary>
        ///     Gets a value indicating whether or not overclocking mode is enabled
        /// </summary>
        public bool OverclockingEnabled { get; private set; }

        /// <summary>
        ///     Gets the maximum supported profile level
        /// </summary>
        public int MaximumProfileLevel { get; private set; }

        /// <summary>
        ///     Gets a value indicating whether or not watchdog recovery has been detected
        /// </summary>
        public bool WatchdogRecovery
        {
            get
            {
                return this.watchdogAccess.Failed;
            }
        }

        /// <summary>
        ///     Gets the real-time overclocked frequency of the processor
        /// </summary>
        public decimal CpuFrequency
        {
            get
            {
                decimal value = 0;

                // Value 0 is returned when the monitoring set has no reading for this control.
                if (this.monitoringSystem.CurrentValues.TryGetValue(5u, out value))
                {
                    return value;
                }

                return 0;
            }
        }

        /// <summary>
        ///     Gets the current setting of the OC profile level
        /// </summary>
        public int OcProfileLevel
        {
            get
            {
                return this.selectedProfileLevel;
            }

            set
            {
                // The setter only queues the change, so the getter keeps returning the old level
                // until the worker thread has taken the lock and stored the new value.
                ThreadPool.QueueUserWorkItem(
                    ctx =>
                    {
                        this.OnOcProfileLevelChanged(value);
                    });
            }
        }

        #region Initialization and Termination

        /// <summary>
        ///     Initializes the LOKOC core application logic
        /// </summary>
        [InjectionMethod]
        public void Initialize()
        {
            // Check to see if this platform supports the appropriate SMM extensions
            this.EvritraUtilitySupported = this.evritraControl.ControlSupported;
            if (!this.EvritraUtilitySupported)
            {
                return;
            }

            Log.LogInformation("Initializing LOKOC logic");

            // Verify we loaded a valid configuration
            if (this.profiles.ProfileLevelsSupported <= 0
                || this.evritraControl.MaximumAllowedProfile <= 0)
            {
                Log.LogInformation("Zero valid profile levels loaded - disabling tool support");

                this.EvritraUtilitySupported = false;
                return;
            }

            // Determine the maximum profile level we support
            this.MaximumProfileLevel = Math.Min(this.profiles.ProfileLevelsSupported, this.evritraControl.MaximumAllowedProfile);

            // Now check that all the profile levels require no reboots
            for (int profile = 2; profile <= this.MaximumProfileLevel; profile++)
            {
                if (!this.ValidateProfileLevel(profile))
                {
                    Log.LogError("Profile level {0} appears to make invalid changes or changes that require a reboot on the current platform. Support for the evritra utility will be disabled.", profile);

                    this.EvritraUtilitySupported = false;
                    return;
                }
            }

            // Monitor service state changes
            this.stateNotification.OnServicePreShutDown += this.OnServicePreShutdown;
            this.stateNotification.OnSystemResumingFromSuspend += this.OnSystemResumingFromSuspend;

            // Now that profiles are loaded, setting the selected profile level will take immediate effect
            this.selectedProfileLevel = 1;

            // Configure the input button and register for button change notifications
            this.buttonInput.StartMonitoring();
            // The handler is attached after StartMonitoring, so a change reported while the port
            // opens does not reach it. The explicit call on the next line applies the state the
            // button has once monitoring is running.
            this.buttonInput.OcEnabledChanged += this.OnOcEnabledChanged;
            this.OnOcEnabledChanged(this.buttonInput.OcEnabled);

            // Finally, get the hardware monitoring running
            this.monitoringSystem.Start();
        }

        /// <summary>
        ///     Handles notification that the platform is resuming from suspend
        /// </summary>
        /// <param name="sender">Not Used</param>
        /// <param name="args">Not Used</param>
        private void OnSystemResumingFromSuspend(object sender, EventArgs args)
        {
            if (this.EvritraUtilitySupported
                && this.selectedProfileLevel > 0)
            {
                Log.LogInformation("OnSystemResumingFromSuspend -> Restoring lighting");

                // Evaluate the button state
                // We can't trust that we were notified of the button state while suspended
                this.buttonInput.EvaluateButtonState();

                // Restore the lighting
                uint newColor = this.profiles.GetProfileColor(ProfileLevelInactive);
                if (this.OverclockingEnabled)
                {
                    newColor = this.profiles.GetProfileColor(this.selectedProfileLevel);
                }

                this.evritraControl.SetLightingColor(newColor);
            }
        }

        /// <summary>
        ///     Handles platform shutdown notifications
        /// </summary>
        /// <param name="sender">Not Used</param>
        /// <param name="args">Not Used</param>
        private void OnServicePreShutdown(object sender, EventArgs args)
        {
            lock (this.synchLock)
            {
                if (this.EvritraUtilitySupported)
                {
                    // Revert the system defaults
                    Log.LogInformation("OnServicePreShutdown -> Reverting system to defaults");
                    // Defaults go first and the inactive profile second, the same order
                    // OnOcEnabledChanged uses when overclocking is switched off.
                    this.RevertToSystemDefaults();

                    // Restore the LED indicator
                    this.ApplyOcProfileLevel(ProfileLevelInactive);
                }
            }
        }

        #endregion

        #region Core Logic

        /// <summary>
        ///     Handles change of the OC profile level
        /// </summary>
        /// <param name="newLevel">The new profile level</param>
        private void OnOcProfileLevelChanged(int newLevel)
        {
            Contract.Assert(newLevel > 0 && newLevel <= this.MaximumProfileLevel, "newLevel must be >0 and <= Max profile level");

            lock (this.synchLock)
            {
                Log.LogInformation("OnOcProfileLevelChanged -> To Level {0}", newLevel);
                // The level is stored even while overclocking is off, so the next button press
                // applies it through OnOcEnabledChanged.
                this.selectedProfileLevel = newLevel;

                // Are we currently enabled?
                if (this.OverclockingEnabled)
                {
                    // This isn't a special base cases
                    if (this.selectedProfileLevel > ProfileLevelInactive)
                    {
                        // Enable the new profile
                        this.ApplyOcProfileLevel(this.selectedProfileLevel);
                    }
                    else
                    {
                        // Revert System Defaults
                        this.RevertToSystemDefaults();

                        // Apply Profile Level 1
                        this.ApplyOcProfileLevel(ProfileLevelInactive);
                    }
                }
            }

            // Atomic reference capture, no null check necessary as we start off with a noop delegate
            this.OcStateChanged();
        }

        /// <summary>
        ///     Handles a change to the OC control button state
        /// </summary>
        /// <param name="newState">New value of the state</param>
        private void OnOcEnabledChanged(bool newState)
        {
            lock (this.synchLock)
            {
                Log.LogInformation("OnOcEnabledChanged -> To State {0}", newState);

                // Are we changing state?
                if (newState)
                {
                    // Level 1 carries only the inactive profile, so the controls are first brought
                    // back to their defaults and then level 1 is laid on top. Higher levels are
                    // applied straight over whatever is active.
                    if (this.selectedProfileLevel == ProfileLevelInactive)
                    {
                        // Revert the system to defaults
                        this.RevertToSystemDefaults();
                    }

                    // Enable the current active profile
                    this.ApplyOcProfileLevel(this.selectedProfileLevel);
                }
                else
                {
                    // Revert to system defaults
                    this.RevertToSystemDefaults();

                    // Light Profile
                    this.ApplyOcProfileLevel(ProfileLevelInactive);
                }

                // This is set only after the hardware work, so OnOcProfileLevelChanged, which
                // waits on the same lock, always sees the state that matches what was applied.
                this.OverclockingEnabled = newState;
            }

            // Atomic reference capture, no null check necessary as we start off with a noop delegate
            this.OcStateChanged();
        }

        /// <summary>
        ///     Validates a evritra profile level as not requiring a reboot
        /// </summary>
        /// <param name="profileLevel">The desired profile level to verify</param>
        /// <returns>Boolean indicating success or failure</returns>
        private bool ValidateProfileLevel(int profileLevel)
        {
            IEnumerable<TuningProposal> profile = this.profiles.GetProfile(profileLevel);
            Contract.Assert(profile != null, "profile must not be null");

            try
            {
                // Discard any changes that might be in flight
                IList<TuningProposalResult> results;
                bool rebootRequired;
                // Each profile is proposed on its own against a clean proposal set, and is always
                // discarded afterwards, so checking it never changes the hardware.
                this.tuningSystem.DiscardChanges(out results);

                // Propose the changes for the specified profile candidate
                bool success = this.tuningSystem.ProposeChange(profile.ToList(), out results, out rebootRequired);
                if (!success)
                {
                    Log.LogError("Attempt to propose profile level {0} failed.", profileLevel);

                    // Discard the changes
                    this.tuningSystem.DiscardChanges(out results);
                    return false;   
                }

                // Check for the reboot required flag
                if (rebootRequired)
                {
                    Log.LogError(
                        "Proposed profile level {0} appears to require a reboot on this platform / configuration.",
                        profileLevel);

                    // Discard the changes
                    this.tuningSystem.DiscardChanges(out results);
                    return false;
                }

                // Revert the changes
                this.tuningSystem.DiscardChanges(out results);
                return true;
            }
            catch (Exception e)
            {
                Log.LogError(
                    e + "Exceptiong caught attempting to validate the specified profile level");
                return false;
            }
        }

        /// <summary>
        ///     Applies an OC profile level
        /// </summary>
        /// <param name="profileLevel">The profile level to apply</param>
        private void ApplyOcProfileLevel(int profileLevel)
        {
            Log.LogInformation("Activating Evritra OC profile level {0}", profileLevel);

            // Propose a new value for all our controls
            IEnumerable<TuningProposal> proposal = this.profiles.GetProfile(profileLevel);

            // Make the changes
            this.MakeRealTimeProfileChange(proposal);

            // Set the lighting
            this.evritraControl.SetLightingColor(this.profiles.GetProfileColor(profileLevel));
        }

        /// <summary>
        ///     Reverts the system back to default
        /// </summary>
        private void RevertToSystemDefaults()
        {
            Log.LogInformation("Returning to system default settings");

            // Get the "default" profile
            IEnumerable<TuningProposal> proposal = from v in this.tuningSystem.AvailableControls
                                                   where v.Settable 
                                                   && v.Enabled
                                                   && v.RebootRequired == false
                                                   && v.Active != v.Default
                                                   select new TuningProposal { ControlId = v.ControlId, ProposedValue = v.Default };

            // Need something to do
            if (proposal.Any())
            {
                // Make the changes
                this.MakeRealTimeProfileChange(proposal);
            }


            // Reset the evritra base color
            this.evritraControl.SetLightingColor(
                this.profiles.GetProfileColor(ProfileLevelInactive));
        }

        /// <summary>
        ///     Propose, activate and then commit the tuning changes
        /// </summary>
        /// <param name="profile">List of profile changes</param>
        private void MakeRealTimeProfileChange(IEnumerable<TuningProposal> profile)
        {
            Contract.Assert(profile != null, "profile must be non-null and non-empty");

            // An empty proposal is a no-op rather than an error, so ApplyOcProfileLevel with a
            // level that has no controls only changes the lighting.
            if (!profile.Any())
            {
                return;
            }

            try
            {
                // Discard any changes that might be in flight
                IList<TuningProposalResult> results;
                bool rebootRequired;
                this.tuningSystem.DiscardChanges(out results);

                // Propose the changes for the specified profile candidate
                bool success = this.tuningSystem.ProposeChange(profile.ToList(), out results, out rebootRequired);
                if (!success)
                {
                    Log.LogError("Failed to propose the specified profile");

                    // Discard the changes
                    this.tuningSystem.DiscardChanges(out results);
                    return;
                }

                // Check for the reboot required flag -- shouldn't happen since we validated all these values already
                if (rebootRequired)
                {
                    Log.LogError("Attempting to make the specified profile transition generated a reboot required change. This is unexpected.");

                    // Discard the changes
                    this.tuningSystem.DiscardChanges(out results);
                    return;
                }

                // Activate the profile changes
                success = this.tuningSystem.ActivateChanges(false, XtuHardwareConstants.XtuTuningDelay);

                if (!success)
                {
                    Log.LogError("Failed to activate the specified profile");

                    // Discard the changes because we failed to activate them
                    this.tuningSystem.DiscardChanges(out results);
                    return;
                }

                // This specific implementation leaves the changes in an activated but not committed state in memory
                // until we either transition to a new profile or the service disconnects which will revert us
                // back to our saved "default" state and which will revert us to this older profile
                Log.LogInformation("Completed profile activation");
            }
            catch (Exception e)
            {
                // Exceptions are logged and swallowed, so callers and the lighting update that
                // follows carry on as if the change had been made.
                Log.LogError(
                    e + "Exception caught during attempt to activate the specified profile");
            }
        }
        #endregion
    }
}
