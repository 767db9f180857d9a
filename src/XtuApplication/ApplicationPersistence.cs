/*
 * Keeps persisted tuning settings across service start, suspend, resume and shutdown. Initialize
 * loads the device's stored changes for this machine's hardware fingerprint and drops them after a
 * watchdog failure. When a watchdog is present, it also validates each stored change against the
 * current controls and boot values, then proposes and activates whatever survives. On suspend the
 * tuning system can be rolled back to boot values, with pending proposals kept in savedProposal
 * and device writes locked. On resume the persisted settings are reapplied, the saved proposal is
 * proposed again and writes are unlocked; on shutdown the device commits the current controls
 * under the same hardware key.
 */
using Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using BravaRex.Common;
using System.IO;
using BravaRex.HardwareAccess;

namespace BravaRex.XtuApplication
{
    public class ApplicationPersistence : IApplicationPersistence
    {
        private IAppPersistenceDevice persistenceDevice;
        private IServiceStateNotification stateNotifier;
        private ITuning tuningSystem;
        private IWatchdogAccess watchdogAccess;
        private IServiceInformation serviceInfo;
        /// <summary>
        /// Read in Initialize and reused at shutdown; it stays null if Initialize has not run.
        /// </summary>
        private string hardwareKey;
        private bool enableRestore;
        /// <summary>
        /// Replaced only by RollBackToAtBootSettings and never cleared, so a resume without a
        /// preceding rollback re-proposes the last captured proposal.
        /// </summary>
        private IList<TuningProposal> savedProposal;
        private IAcpiHwInit acpiHwInfo;
        private string _performanceSettingsFilePath;

        /// <summary>
        /// Unity uses this constructor; it passes a null path so the default settings file location
        /// is used.
        /// </summary>
        [
            InjectionConstructor
        ]
        public ApplicationPersistence(
            IAppPersistenceDevice persistenceDevice,
            IServiceStateNotification stateNotifier,
            ITuning tuningSystem,
            IWatchdogAccess watchdogAccess,
            IServiceInformation serviceInfo,
            IAcpiHwInit acpiHwInit) :
            this(persistenceDevice, stateNotifier,
                 tuningSystem, watchdogAccess,
                 serviceInfo, acpiHwInit, null)
        {
        }

        public ApplicationPersistence(
            IAppPersistenceDevice persistenceDevice,
            IServiceStateNotification stateNotifier,
            ITuning tuningSystem,
            IWatchdogAccess watchdogAccess,
            IServiceInformation serviceInfo,
            IAcpiHwInit acpiHwInit,
            string performanceSettingsFilePath = null)
        {
            Contract.Assert(persistenceDevice != null, "persistenceDevice must not be null");
            Contract.Assert(stateNotifier != null, "stateNotifier must not be null");
            Contract.Assert(tuningSystem != null, "tuningSystem must not be null");
            Contract.Assert(watchdogAccess != null, "watchdogAccess must not be null");
            Contract.Assert(serviceInfo != null, "serviceInfo must not be null");

            this.persistenceDevice = persistenceDevice;
            this.stateNotifier = stateNotifier;
            this.tuningSystem = tuningSystem;
            this.watchdogAccess = watchdogAccess;
            this.serviceInfo = serviceInfo;
            this.acpiHwInfo = acpiHwInit;

            // register event notifications
            this.stateNotifier.OnServiceShutDown += OnServiceShutDown;
            this.stateNotifier.OnSystemEnteringSuspend += OnSystemEnteringSuspend;
            this.stateNotifier.OnSystemResumingFromSuspend += OnSystemResumingFromSuspend;


            // A null path selects PerformanceSettings.bin under XtuDataDirectory; otherwise the
            // given path is used unchanged.
            if (performanceSettingsFilePath == null)
            {
                _performanceSettingsFilePath = Path.Combine(FileSystemCommon.XtuDataDirectory, "PerformanceSettings.bin");
            }
            else
            {
                _performanceSettingsFilePath = performanceSettingsFilePath;
            }
        }

        /// <summary>
        /// Whether persisted settings are restored; Initialize sets it from the watchdog's presence.
        /// </summary>
        public bool RestoreEnabled
        {
            get { return this.enableRestore; }
            set { this.enableRestore = value; }
        }

        /// <summary>
        /// Unity calls this after construction. The hardware key must be read before LoadSettings,
        /// and the watchdog purge runs before validation and restore.
        /// </summary>
        [InjectionMethod]
        public void Initialize()
        {
            // OpenOrCreate makes the settings file exist without truncating an existing one; the
            // stream is closed at once.
            FileStream fileStream = new FileStream(_performanceSettingsFilePath, FileMode.OpenOrCreate);
            fileStream.Close();

            // Any value assigned to RestoreEnabled before this call is overwritten here.
            this.enableRestore = this.watchdogAccess.WatchdogPresent;
            this.hardwareKey = this.serviceInfo.SystemHardwareFingerprint;

            // access persistence device
            this.persistenceDevice.LoadSettings(this.hardwareKey);
            // Writes start unlocked; RollBackToAtBootSettings locks them and the resume handler
            // unlocks them.
            this.persistenceDevice.UnlockWriteChanges();

            Log.LogImportant("Initializing Application Persistence Component");
            Log.LogImportant("Application Persistence Enabled: {0}", this.enableRestore);

            if (this.watchdogAccess.Failed)
            {
                Log.LogInformation("Watchdog flag indicates a recovery - persisted changes will be purged");
                this.persistenceDevice.ClearChanges();
            }

            if (this.enableRestore)
            {
                // Validation removes unusable entries from the device; PlatformChanges is then
                // read again for the restore instead of reusing the list passed to validation.
                ValidateRestoreOperation(this.persistenceDevice.PlatformChanges, this.persistenceDevice.BootValues);
                // A failed restore clears every stored change, not only the one that failed.
                if (!RestorePersistedSettings(this.persistenceDevice.PlatformChanges))
                {
                    Log.LogInformation("Failed to restore persisted settings: persistence database will be cleared.");
                    this.persistenceDevice.ClearChanges();
                }
            }
        }

        /// <summary>
        ///  ValidateRestoreOperation Method
        /// </summary>
        /// <param name="proposedRestore">
        ///  represents the proposed settings we have saved for user or auto restore of setting
        /// </param>
        /// <param name="previousBootValues">
        /// represents the values found on boot to validate any change made before
        ///  the last boot.  If there was a change, we revert back to the defaults on boot
        /// </param>
        private void ValidateRestoreOperation(IEnumerable<TuningProposal> proposedRestore, IEnumerable<TuningProposal> previousBootValues)
        {
            Contract.Assert(proposedRestore != null, "proposedRestore must not be null");
            Contract.Assert(previousBootValues != null, "previousBootValues must not be null");

            // validate each proposed restore element:
            //  1) control ID is available
            //  2) knob does not require a reboot
            //  3) defined on last boot
            //  4) definition matches the last boot definition
            //  5) value is present in supported values
            foreach (var change in proposedRestore.ToList())
            {
                // The loop walks a ToList copy, so RemoveChange can alter the device's collection
                // mid-loop. The first failing check removes the entry and skips the rest, so each
                // entry logs at most one warning.
                ProposableTuningControl executionControl = tuningSystem.AvailableControls.FirstOrDefault(v => v.ControlId == change.ControlId);
                if (executionControl == null)
                {
                    Log.LogWarning("-> Control {0} is no longer present, and is being removed from the application persistence device.", ControlIdHelper.ControlIdToString(change.ControlId));
                    this.persistenceDevice.RemoveChange(change.ControlId);
                    continue;
                }

                if (executionControl.RebootRequired)
                {
                    Log.LogWarning("-> Control {0} requires a reboot, and cannot be changed in real-time; it is being removed from the application persistence device.", ControlIdHelper.ControlIdToString(change.ControlId));
                    this.persistenceDevice.RemoveChange(change.ControlId);
                    continue;
                }

                if (!previousBootValues.Contains(v => v.ControlId == change.ControlId))
                {
                    Log.LogWarning("-> Control {0} does not have a boot value record, and is being removed from the application persistence device.",
                        ControlIdHelper.ControlIdToString(change.ControlId));
                    this.persistenceDevice.RemoveChange(change.ControlId);
                    continue;
                }

                TuningProposal bootValue = previousBootValues.FirstOrDefault(v => v.ControlId == change.ControlId);
                // Example: a boot record of 100 for a control that booted with AtBoot 105 drops
                // the stored change, since the recorded and actual boot values differ.
                if (!bootValue.ProposedValue.Equals(executionControl.AtBoot))
                {
                    Log.LogWarning("-> Control {0} has a boot value record of {1}, but booted with {2}; control will be removed from the application persistence device.",
                        ControlIdHelper.ControlIdToString(change.ControlId), bootValue.ProposedValue, executionControl.AtBoot);
                    this.persistenceDevice.RemoveChange(change.ControlId);
                    continue;
                }

                Contract.Assert(executionControl.SupportedValues != null, "SupportedValues collection must not be null");
                // A value outside SupportedValues is removed, not adjusted to a supported one.
                if (!executionControl.SupportedValues.Contains(change.ProposedValue))
                {
                    Log.LogWarning("-> Control {0} does not support the value {1}; control will be removed from the application persistence device.",
                        ControlIdHelper.ControlIdToString(change.ControlId), change.ProposedValue);
                    this.persistenceDevice.RemoveChange(change.ControlId);
                    continue;
                }
            }
        }

        /// <summary>
        ///  RestoreSavedProposal Method - This is used to restore
        ///  added controls that may hae been a single change in a bulk
        ///  proposal which also included the default restoration controls.
        /// </summary>
        private void RestoreSavedProposal()
        {
            // Discards pending changes and proposes savedProposal but does not activate it;
            // savedProposal is left in place afterwards.
            if ((savedProposal != null) && (savedProposal.Count > 0))
            {
                Log.LogInformation("Application Persistence -> Restoring Saved Proposal");

                bool rebootRequired;
                IList<TuningProposalResult> resultList = null;
                tuningSystem.DiscardChanges(out resultList);
                bool success = tuningSystem.ProposeChange(savedProposal, out resultList, out rebootRequired);
                if (success == false)
                {
                    Log.LogInformation("Attempting to restore saved proposal failed; proposal reported failure.");
                    return;
                }
            }
        }

        private bool RollBackToAtBootSettings()
        {
            // Only settable controls whose active value differs from their boot value are proposed
            // back to AtBoot. Example: AtBoot 100 with Active 110 yields a proposal of 100.
            List<TuningProposal> bootProposal = tuningSystem.AvailableControls.
                Where(v => v.Settable == true && !v.AtBoot.Equals(v.Active)).
                Select(p => new TuningProposal() { ControlId = p.ControlId, ProposedValue = p.AtBoot }).ToList();

            // Pending proposals, where Proposed differs from Active, are captured here because
            // DiscardChanges below erases them; resume re-proposes them.
            List<TuningProposal> currentProposal = tuningSystem.AvailableControls.
                Where(v => v.Settable == true && !v.Proposed.Equals(v.Active)).
                Select(p => new TuningProposal() { ControlId = p.ControlId, ProposedValue = p.Proposed }).ToList();

            // Filtering can empty the list. In that case nothing is activated, writes stay
            // unlocked and the result is true; savedProposal still holds this suspend's proposal.
            bootProposal = FilterBootProposalOnRestoretoBootValueList(bootProposal);
            savedProposal = currentProposal;

            if (bootProposal.Count > 0)
            {
                Log.LogImportant("Application Persistence -> Restoring Boot Settings, Total of {0} Changes, Saving {1} Proposed Changes", bootProposal.Count, currentProposal.Count);

                bool rebootRequired;
                IList<TuningProposalResult> resultList = null;
                // Whatever was pending is discarded before the boot proposal is made.
                tuningSystem.DiscardChanges(out resultList);
                bool success = tuningSystem.ProposeChange(bootProposal, out resultList, out rebootRequired);
                if (success == false)
                {
                    Log.LogError("Attempting to restore boot settings failed; proposal reported a failure.");
                    // Each failure path discards pending changes and returns false;
                    // OnSystemEnteringSuspend does not read the result.
                    tuningSystem.DiscardChanges(out resultList);
                    return false;
                }
                else if (rebootRequired)
                {
                    Log.LogError("Attempting to restore boot settings failed; to get back to the boot profile would require a reboot. This is an unexpected configuration.");
                    tuningSystem.DiscardChanges(out resultList);
                    return false;
                }
                else
                {
                    // Lock the state, so user restore or proposal during suspend/resume (or suspend) transition is blocked
                    this.persistenceDevice.LockWriteChanges();
                    // activate boot changes
                    success = tuningSystem.ActivateChanges(false, XtuHardwareConstants.XtuTuningDelay);
                    if (!success)
                    {
                        Log.LogError("Attempting to restore boot settings failed; activate reported a failure.");
                        tuningSystem.DiscardChanges(out resultList);
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// If RestoreControlList is non-empty, only ids in that list are rolled back. Otherwise
        /// every id except those in RestoreExcludeControlList is rolled back. Removal happens in place,
        /// and an exception returns whatever has been filtered so far.
        /// </summary>
        private List<TuningProposal> FilterBootProposalOnRestoretoBootValueList(List<TuningProposal> bootProposal)
        {
            try
            {
                // Example: RestoreControlList [46] with boot ids 2 and 46 keeps only 46. An empty
                // restore list with exclude list [2] gives the same result.
                List<uint> defaultRestoreList = tuningSystem.RestoreControlList;
                // Restore all
                if ((defaultRestoreList == null) || (defaultRestoreList.Count == 0))
                {
                    List<uint> defaultRestoreExcludeList = tuningSystem.RestoreExcludeControlList;
                    // Restore all except
                    if ((defaultRestoreExcludeList != null) && (defaultRestoreExcludeList.Count != 0))
                    {
                        // Matches are copied with ToList before removal, so the list is not
                        // changed while being enumerated.
                        foreach (TuningProposal proposal in bootProposal.Where(tuningProposal => tuningSystem.RestoreExcludeControlList.Contains(tuningProposal.ControlId)).ToList())
                        {
                            bootProposal.Remove(proposal);
                        }
                    }
                }
                else
                {
                    // Restore the setting which in the list
                    foreach (TuningProposal proposal in bootProposal.Where(tuningProposal => !tuningSystem.RestoreControlList.Contains(tuningProposal.ControlId)).ToList())
                    {
                        bootProposal.Remove(proposal);
                    }
                }
            }
            catch (Exception e)
            {
                // On an exception the list is returned as filtered so far and the rollback goes on
                // with it.
                Log.LogError($"Application Persistence -> Exception while FilterBootProposalOnRestoretoBootValueList{e}");
            }
            return bootProposal;
        }

        private bool RestorePersistedSettings(IEnumerable<TuningProposal> settingList)
        {
            // Null or empty input returns true, so having nothing to restore counts as success.
            if (settingList != null && settingList.Count() > 0)
            {
                Log.LogImportant("Application Persistence -> Restoring Persisted Settings, Total of {0} Changes", settingList.Count());
                List<TuningProposal> currentProposal = settingList.ToList();
                IList<TuningProposalResult> resultList = null;
                bool rebootRequired = false;

                // With BIOS support, control id 1 is always kept, and any other id is kept only if
                // acpiHwInfo does not list it. Example: stored ids 1, 46 and 89, with ACPI listing
                // 46, propose only 1 and 89.
                if (acpiHwInfo.BiosSupported == true)
                {
                    Log.LogInformation("Application Persistence -> acpiHwInfo BiosSupported is true.");
                    currentProposal.Clear();
                    foreach (var item in settingList)
                    {
                        if (item.ControlId == 1u)
                        {
                            Log.LogInformation($"Application Persistence -> control ID - {item.ControlId}, Value - {item.ProposedValue}");
                            currentProposal.Add(item);
                        }
                        else
                        {
                            AcpiHardwareControlData executionControl = acpiHwInfo.AvailableControls.FirstOrDefault(v => v.ControlId == item.ControlId);
                            if (executionControl == null)
                            {
                                Log.LogInformation($"Application Persistence -> control ID - {item.ControlId}, Value - {item.ProposedValue}");
                                currentProposal.Add(item);
                            }
                        }
                    }

                }

                // Success needs all three steps: the proposal is accepted, needs no reboot, and
                // activates. Any failure discards pending changes and returns false.
                bool success = this.tuningSystem.ProposeChange(currentProposal, out resultList, out rebootRequired);
                if (success == true)
                {
                    if (rebootRequired == true)
                    {
                        Log.LogWarning("Proposed changes require a reboot; persisted settings will not be re-applied.");
                        tuningSystem.DiscardChanges(out resultList);
                        return false;
                    }
                    else
                    {
                        Log.LogInformation("Persistence restore operation validated - Activating Changes");
                        success = this.tuningSystem.ActivateChanges(false, XtuHardwareConstants.XtuTuningDelay);

                        if (!success)
                        {
                            Log.LogWarning("Could not activate setting changes; settings will not be re-applied.");
                            tuningSystem.DiscardChanges(out resultList);
                        }

                        return success;
                    }
                }
                else
                {
                    Log.LogWarning("Proposed setting changes failed validation; settings will not be re-applied.");
                    tuningSystem.DiscardChanges(out resultList);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Resumption from S3/S4 or modern standby - we need to unlock the write state, re-apply persisted settings
        /// and restore saved proposal in case user had made application-save during suspend/resume (or suspend) transition
        /// </summary>
        /// <param name="sender">event originator</param>
        /// <param name="e">event parameters</param>
        private void OnSystemResumingFromSuspend(object sender, EventArgs e)
        {
            Log.LogImportant("Application Persistence -> Received System Resume Notification");
            // This runs whether or not RestoreEnabled is set. The saved proposal is re-proposed
            // only after a successful restore; on failure the store is cleared instead.
            if (RestorePersistedSettings(persistenceDevice.PlatformChanges))
            {
                RestoreSavedProposal();
            }
            else
            {
                Log.LogImportant("Failed restoration of persisted settings; clearing application persistence store.");
                this.persistenceDevice.ClearChanges();
            }

            // Unlocking comes last, after both outcomes, so a lock taken during the suspend
            // rollback holds until the resume work above is done.
            this.persistenceDevice.UnlockWriteChanges();
        }

        /// <summary>
        /// Suspension estimation to S3/S4 or modern standby - we need to restore all settings to their boot values
        /// so that component can validate restore against platform boot values
        /// </summary>
        /// <param name="sender">event originator</param>
        /// <param name="e">event parameters</param>
        private void OnSystemEnteringSuspend(object sender, EventArgs e)
        {
            Log.LogImportant("Application Persistence -> Received System Suspend Notification");
            // Rollback runs only when the tuning system requests it; its boolean result is
            // discarded here.
            if (tuningSystem.DoRestoreAtSuspend)
            {
                RollBackToAtBootSettings();
            }
        }

        private void OnServiceShutDown(object sender, EventArgs e)
        {
            Log.LogImportant("Application Persistence -> Received Service Shutdown Notification");
            // Commits the current AvailableControls under the hardware key read in Initialize.
            this.persistenceDevice.CommitChanges(this.hardwareKey, this.tuningSystem.AvailableControls);
        }
    }
}
