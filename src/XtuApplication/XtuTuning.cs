using BravaRex.Common;
using BravaRex.HardwareAccess;
using Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace BravaRex.XtuApplication
{
    /// <summary>
    /// Provides functionality to query the current system tuning state and affect
    /// system changes.
    /// </summary>
    public class XtuTuning : ITuning
    {
        public event Action XtuTuningControlReset = () => { };

        // List containing all Tunable controls supported on the system
        private List<ProposableTuningControl> tuningControls = new List<ProposableTuningControl>();

        // list of Real-time memory controls
        static uint[] realTimeMemoryControls = new uint[] { 192, 193, 195, 196, 197, 198, 199, 200, 201, 202, 203, 204, 205, 206, 207, 208, 209, 210, 211, 212, 213, 214, 215, 216, 217 };

        // List of PCore ratio limits
        static private List<uint> ratioLimitControls = ControlIdHelper.CoreMaxTurboRatio.Concat(ControlIdHelper.ProcessorCoreRatioLimit).ToList();

        // List of all controls to exclude then restoring to boot values.
        private List<uint> restoreExcludeControlList = new List<uint>();

        // List of all controls to restore then restoring to boot values.
        private List<uint> restoreControlList = new List<uint>();

        // Indicates if the controls should be restored to their boot values upon S3 resume.
        private bool restoreBootValueAtSuspend = true;

        // Denotes if the Real-Time Memory is Enabled
        private bool realTimeMemoryEnabled = true;

        // Denotes if the Real-Time Memory Value
        private decimal realTimeMemoryEnabledValue = 0;

        // Holds the instance of the TuningAggregator
        private ITuningAggregation tuningAggregator;

        // Holds the instance of the DerivedControls
        private IDerivedControls derivedControls;

        // Holds the instance of the SystemMethods
        private BravaRex.Common.ISystemMethods systemMethods;

        // Holds the instance of the DependencyResolver
        private IDependencyResolution dependencyResolution;

        // Holds the instance of the WatchdogAccess
        private BravaRex.HardwareAccess.IWatchdogAccess watchdogAccess;

        // Holds the instance of the ActivationOrdering
        private IActivationOrdering activationOrdering;

        // Holds the instance of the XmpAccess
        private BravaRex.HardwareAccess.IXmpDataAccess xmpAccess;

        // Holds the instance of the PlatformInformation
        private BravaRex.HardwareAccess.IPlatformInformation platformInfo;

        // Holds the instance of the One Way Runtime Controls
        private IOneWayRunTimeControls oneWayRuntimeControls;

        /// <summary>
        /// Initializes a new instance of the <see cref="XtuTuning"/> class.
        /// </summary>
        /// <param name="tuningAggregation">Tuning Aggregation instance.</param>
        /// <param name="dependencyResolution">Dependency Resolution instance.</param>
        /// <param name="derivedControls">Derived Controls instance.</param>
        /// <param name="onewayRuntimeControls">One-way run-time Controls instance.</param>
        /// <param name="systemMethods">System method access instance.</param>
        /// <param name="watchdogAccess">Watchdog access instance.</param>
        /// <param name="activationOrdering">Activation ordering instance.</param>
        /// <param name="xmp">XMP Data Access instance.</param>
        /// <param name="platInfo">Platform Information instance.</param>
        public XtuTuning(ITuningAggregation tuningAggregation, IDependencyResolution dependencyResolution, IDerivedControls derivedControls, IOneWayRunTimeControls onewayRuntimeControls, BravaRex.Common.ISystemMethods systemMethods, BravaRex.HardwareAccess.IWatchdogAccess watchdogAccess, IActivationOrdering activationOrdering, BravaRex.HardwareAccess.IXmpDataAccess xmp, BravaRex.HardwareAccess.IPlatformInformation platInfo)
        {
            Contract.Assert(tuningAggregation != null, "tuningAggregation parameter must not be null");
            Contract.Assert(derivedControls != null, "derivedControls parameter must not be null");
            Contract.Assert(onewayRuntimeControls != null, "onewayRuntimeControls parameter must not be null");
            Contract.Assert(systemMethods != null, "systemMethods parameter must not be null");
            Contract.Assert(dependencyResolution != null, "dependencyResolution parameter must not be null");
            Contract.Assert(watchdogAccess != null, "watchdogAccess parameter must not be null");
            Contract.Assert(activationOrdering != null, "activationOrdering parameter must not be null");
            Contract.Assert(xmp != null, "XMP Access must not be null");
            Contract.Assert(platInfo != null, "Platform Information must not be null");

            this.tuningAggregator = tuningAggregation;
            this.derivedControls = derivedControls;
            this.systemMethods = systemMethods;
            this.dependencyResolution = dependencyResolution;
            this.oneWayRuntimeControls = onewayRuntimeControls;
            this.watchdogAccess = watchdogAccess;
            this.activationOrdering = activationOrdering;
            this.xmpAccess = xmp;
            this.platformInfo = platInfo;
        }

        /// <summary>
        /// Gets the Restore Exclude Control List
        /// Data that will be used to exclude values while setting during Restore at Suspend.
        /// </summary>
        public List<uint> RestoreExcludeControlList
        {
            get { return this.restoreExcludeControlList; }
        }

        /// <summary>
        /// Gets the Restore Control List
        /// Data that will be used to restore values while setting during Restore Defaults at Suspend.
        /// </summary>
        public List<uint> RestoreControlList
        {
            get { return this.restoreControlList; }
        }

        /// <summary>
        /// Gets a value indicating whether the tuning settings should be restored to the boot state upon S3 resume.
        /// </summary>
        public bool DoRestoreAtSuspend
        {
            get { return this.restoreBootValueAtSuspend; }
        }

        /// <summary>
        /// Gets the available tuning controls in their current state (control id, can set, requires reboot, current state).
        /// Doesn't include derived controls (a platform specific value that represents a
        /// collection of lower level controls each of which are already represented here).
        /// </summary>
        public IEnumerable<ProposableTuningControl> AvailableControls
        {
            get { return this.tuningControls.Concat(this.derivedControls.AvailableControls); }
        }

        /// <summary>
        /// Initializes this instance. Applies dependency resolution, which may make changes
        /// as part of its filtering (disables stuff that is not available for tuning).
        /// </summary>
        [InjectionMethod]
        public void Initialize()
        {
            Contract.Assert(this.tuningAggregator.TuningControls != null, "Tuning controls collection must not be null");

            Log.LogImportant("Initializing XTU tuning system");

            // Load the available tuning control data
            foreach (TuningControlData tuningReturned in this.tuningAggregator.TuningControls)
            {
                // Reset for every control, so each control is enabled unless the rules below clear
                // it; off-family controls always end up enabled.
                this.realTimeMemoryEnabled = true;

                if (this.platformInfo.ProcessorFamily == ProcessorFamily.Mtl)
                {
                    // Control 194 must be reported before the real-time memory controls, because
                    // its value is latched here and read by later iterations; until it has been
                    // seen the latched value is 0 and those controls come out disabled.
                    if (tuningReturned.ControlId == 194)
                    {
                        this.realTimeMemoryEnabledValue = tuningReturned.Active;
                    }

                    if (this.platformInfo.IsRealTimeMemoryEnabled)
                    {
                        if (realTimeMemoryControls.Contains(tuningReturned.ControlId))
                        {
                            // Any nonzero value of control 194 enables the real-time memory
                            // controls; only exactly 0 disables them.
                            if (this.realTimeMemoryEnabledValue.Equals(0))
                            {
                                this.realTimeMemoryEnabled = false;
                            }
                            else
                            {
                                this.realTimeMemoryEnabled = true;
                            }
                        }
                    }
                    else
                    {
                        if (realTimeMemoryControls.Contains(tuningReturned.ControlId))
                        {
                            // Without the real-time memory flag, the MMIO flag alone decides
                            // whether the real-time memory controls are enabled.
                            this.realTimeMemoryEnabled = this.platformInfo.IsRealTimeMemoryMMIOEnabled;
                        }
                    }
                }

                Log.LogInformation("Found Control {0}", ControlIdHelper.ControlIdToString(tuningReturned.ControlId));
                // Active, Proposed and AtBoot all start from the same read value, so a fresh
                // control has no pending change and its boot value is the value seen at startup.
                var control = new ProposableTuningControl()
                {
                    ControlId = tuningReturned.ControlId,
                    Settable = tuningReturned.Settable,
                    RebootRequired = tuningReturned.RebootRequired,
                    Active = tuningReturned.Active,
                    Proposed = tuningReturned.Active,
                    Default = tuningReturned.Default,
                    AtBoot = tuningReturned.Active,
                    SupportedValues = new List<decimal>(tuningReturned.SupportedValues),
                    Enabled = this.realTimeMemoryEnabled
                };

                this.tuningControls.Add(control);
            }

            // Control 63 decides which turbo controls survive: when it works at run time, the
            // separate turbo ratio controls are dropped; when it would need a reboot, control 63
            // itself is dropped.
            ProposableTuningControl runtimeOverride = this.tuningControls.FirstOrDefault(v => v.ControlId == (uint)TuningControlId.ProcessorERuntimeTurboOverride);

            if (runtimeOverride != null)
            {
                if (!runtimeOverride.RebootRequired)
                {
                    Log.LogInformation("Run-time turbo override present: removing all available turbo ratio controls.");
                    this.tuningControls.RemoveAll(v => ControlIdHelper.IsTurboRatioControl(v.ControlId));
                }
                else
                {
                    Log.LogInformation("Run-time turbo override present, but run-time is unavailable. Removing run-time turbo override persistence control.");
                    this.tuningControls.RemoveAll(v => v.ControlId == (uint)TuningControlId.ProcessorERuntimeTurboOverride);
                }
            }

            Log.LogInformation("Running Dependency Check Now");
            // Runs with an empty proposal so that only the current state is checked; the resolver
            // may enable, disable or re-propose controls in this list directly.
            IEnumerable<DependencyItem> changes = this.dependencyResolution.ResolveDependencies(this.tuningControls, new TuningProposal[] { });

            Log.LogInformation("The following dependency updates were made during initialization. Non-enable/disable updates will require user activation to resolve.");
            foreach (DependencyItem item in changes)
            {
                ProposableTuningControl state = this.tuningControls.FirstOrDefault(v => v.ControlId == item.ControlId);
                // The resolver may report controls that are not in the list, so a missing control
                // is only logged, never treated as an error.
                if (state != null)
                {
                    Log.LogImportant(
                        "- {0}: {1} -> {2} ({3})",
                        ControlIdHelper.ControlIdToString(item.ControlId),
                        state.Active,
                        item.Value,
                        item.Enabled ? "Enabled" : "Disabled");
                }
                else
                {
                    Log.LogWarning(
                        "- {0}: {1} ({2}) - This control was reported as updated, but was not found in the tunable controls collection",
                        ControlIdHelper.ControlIdToString(item.ControlId),
                        item.Value,
                        item.Enabled ? "Enabled" : "Disabled");
                }
            }

            Log.LogInformation("Initializing derived controls");
            // Derived controls are computed after dependency resolution so they reflect the
            // settled enable state.
            this.derivedControls.UpdateDerivedControls(this.tuningControls, this.xmpAccess, this.platformInfo);

            Log.LogInformation("Running one way runtime status check now");
            IEnumerable<OneWayRuntimeItem> runtimeChanges = this.oneWayRuntimeControls.UpdateRuntimeStatus(this.tuningControls);

            Log.LogInformation("The following runtime status updates were made during initialization.");
            foreach (OneWayRuntimeItem item in runtimeChanges)
            {
                ProposableTuningControl state = this.tuningControls.FirstOrDefault(v => v.ControlId == item.ControlId);
                if (state != null)
                {
                    Log.LogInformation(
                        "- {0}: {1} -> {2} ({3})",
                        ControlIdHelper.ControlIdToString(item.ControlId),
                        state.Active,
                        item.Value,
                        item.RebootRequired ? "Reboot" : "Runtime");
                }
                else
                {
                    Log.LogWarning(
                        "- {0}: {1} ({2}) - This control was reported as updated, but was not found in the tunable controls collection",
                        ControlIdHelper.ControlIdToString(item.ControlId),
                        item.Value,
                        item.RebootRequired ? "Reboot" : "Runtime");
                }
            }

            Log.LogInformation("Completed initialization of XTU tuning system");
        }

        /// <summary>
        /// Retrieves all tuning values laid out using XMP sytnax for 2 profiles (if available).
        /// </summary>
        /// <returns>A collection of available XMP Profiles for this system.</returns>
        public List<List<TuningProposal>> GetXmpProfiles()
        {
            var results = new List<List<TuningProposal>>();
            // A profile is added only when it has values, so the result holds zero, one or two
            // lists; an empty Profile1 with a filled Profile2 gives one list, which is Profile2.
            if (this.xmpAccess.Profile1Values != null && this.xmpAccess.Profile1Values.Count() > 0)
            {
                List<TuningProposal> profile = new List<TuningProposal>();
                foreach (XmpControlData item in this.xmpAccess.Profile1Values)
                {
                    profile.Add(new TuningProposal() { ControlId = item.ControlId, ProposedValue = item.FormattedValue });
                }

                results.Add(profile);
            }

            if (this.xmpAccess.Profile2Values != null && this.xmpAccess.Profile2Values.Count() > 0)
            {
                List<TuningProposal> profile = new List<TuningProposal>();
                foreach (XmpControlData item in this.xmpAccess.Profile2Values)
                {
                    profile.Add(new TuningProposal() { ControlId = item.ControlId, ProposedValue = item.FormattedValue });
                }

                results.Add(profile);
            }

            return results;
        }

        /// <summary>
        /// Sets the suspend restore status and exclude list
        /// Excluding any create an additional write operation into SMU to re-write the boot value for each control.
        /// </summary>
        /// <param name="restoreAtSuspend">A value indicating whether to restore the tuning settings to boot state at
        /// S3 resume.</param>
        /// <param name="excludeControlList">control list to be excluded while Restore.</param>
        public void SetSuspendRestoreOptions(bool restoreAtSuspend, List<uint> excludeControlList)
        {
            // The caller's list is kept by reference, not copied, so later changes the caller
            // makes to it still take effect here.
            this.restoreExcludeControlList = excludeControlList;
            this.restoreBootValueAtSuspend = restoreAtSuspend;
        }

        /// <summary>
        /// Sets the suspend restore status and restore list
        /// Instead of writing boot value to each control, it will write value provided in restoredControlList.
        /// </summary>
        /// <param name="restoreAtSuspend">A value indicating whether to restore the tuning settings to boot state at
        /// S3 resume.</param>
        /// <param name="excludeControlList">control list to be excluded while Restore, only valid when restoreControlList is empty</param>
        /// <param name="controlList">control list to be Restored, will ignore excludeControlList</param>
        public void SetSuspendRestoreOptions(bool restoreAtSuspend, List<uint> excludeControlList, List<uint> controlList)
        {
            this.restoreBootValueAtSuspend = restoreAtSuspend;
            this.restoreExcludeControlList = excludeControlList;
            this.restoreControlList = controlList;
        }

        /// <summary>
        /// Updates the effective proposal stack by setting all proposed items to their active values.
        /// </summary>
        /// <param name="changeList"> list of summary for changes will be made </param>
        public void DiscardChanges(out IList<TuningProposalResult> changeList)
        {
            Log.LogInformation("Discarding Tuning Proposal");
            // Snapshot taken before the reset, because after the reset no control would differ and
            // the change list could not be built.
            var nonActiveControls = this.tuningControls.Where(v => v.Proposed != v.Active).ToList();
            nonActiveControls.ForEach(v => v.Proposed = v.Active);

            IEnumerable<DependencyItem> dependencyDiff = this.dependencyResolution.ResolveDependencies(this.tuningControls, new TuningProposal[] { });
            IEnumerable<TuningProposalResult> derived = this.derivedControls.UpdateDerivedControls(this.tuningControls, this.xmpAccess, this.platformInfo)
                .Select(v => new TuningProposalResult() { ControlId = v.ControlId, ProposedValue = v.Proposed, Enabled = v.Enabled, RebootRequired = v.RebootRequired });

            // A control changed by dependency resolution is reported once, with the resolver's
            // value, rather than as a plain reset; resolver items for unknown controls are
            // dropped, and derived results are appended.
            changeList = nonActiveControls.Where(cli => !dependencyDiff.Contains(d => d.ControlId == cli.ControlId))
                                          .Select(ds => new TuningProposalResult() { ControlId = ds.ControlId, ProposedValue = ds.Proposed, Enabled = ds.Enabled, RebootRequired = ds.RebootRequired })
                                          .Concat(dependencyDiff.Where(d => this.tuningControls.Contains(v => v.ControlId == d.ControlId))
                                          .Select(ddi => new TuningProposalResult() { ControlId = ddi.ControlId, ProposedValue = ddi.Value, Enabled = ddi.Enabled }))
                                          .Concat(derived)
                                          .ToList();
        }

        /// <summary>
        /// Activates the current list of proposed changes and applies them to the system.
        /// </summary>
        /// <param name="forceReboot">indicates if we want to force reboot right after the change being set</param>
        /// <param name="tuningDelay"> delay time in MS between each tuning control</param>
        /// <returns>True if changes were activated successfully, false otherwise.</returns>
        public bool ActivateChanges(bool forceReboot, int tuningDelay)
        {
            Log.LogImportant("Activating Proposed Changes; ForceReboot = {0}", forceReboot);
            // Lazy query: it is re-evaluated on every use, so Count and Contains below see the
            // current Proposed values, and so does the mode change made for control 250.
            IEnumerable<ProposableTuningControl> changeList = this.tuningControls.Where(v => v.Proposed != v.Active && v.Settable);
            // Computed before the list is possibly widened below, so adding CoreMaxTurboRatio[0]
            // does not affect whether a reboot is needed.
            bool isRebootRequired = changeList.Contains(v => v.RebootRequired);

            // exit if no change can be made
            if (changeList.Count() == 0)
            {
                return true;
            }

            if (platformInfo.ProcessorFamily == ProcessorFamily.Mtl)
            {
                ProposableTuningControl TccActivationModeControl = this.tuningControls.Where(ctrl => ctrl.ControlId == 250).FirstOrDefault();

                // When a ratio-limit control changes and control 250 was not changed by the
                // caller, control 250 is proposed as 1. The lazy change list then picks it up, as
                // long as its Active value is not already 1 and it is settable. Without control
                // 250 nothing is proposed.
                if (TccActivationModeControl != null && !changeList.Contains(TccActivationModeControl))
                {
                    foreach (var ratioLimitControlItem in changeList)
                    {
                        if (ratioLimitControls.Contains(ratioLimitControlItem.ControlId))
                        {
                            TccActivationModeControl.Proposed = 1;
                            break;
                        }
                    }
                }
            }

            /*
             * This fix is for PTU server where there is no P core ratio enabled by default.
             * If there is at lease one P core ratio enabled we don't need do anything.
             * Otherwise we add core_max_turbo_ratio_0_23 to change list.
             */
            if (!changeList.Contains(item => item.ControlId == ControlIdHelper.CoreMaxTurboRatio[0]))
            {
                foreach (uint controlId in ratioLimitControls)
                {
                    if (changeList.Contains(item => item.ControlId == controlId))
                    {
                        // The || means CoreMaxTurboRatio[0] is included whether or not it has a
                        // pending change or is settable.
                        changeList = this.tuningControls.Where(v => v.Proposed != v.Active && v.Settable || v.ControlId == ControlIdHelper.CoreMaxTurboRatio[0]);
                        break;
                    }
                }
            }

            // sort change based on activation order
            IEnumerable<ProposableTuningControl> restructuredControls = this.activationOrdering.OrderActivation(changeList);

            // The watchdog guards only run-time writes; writes that need a reboot, or a forced
            // reboot, go out without it.
            var needAsyncActivation = forceReboot || isRebootRequired;
            if (!needAsyncActivation)
            {
                this.watchdogAccess.StartWatchdogTimer();
            }

            // For CFL, disable Runtime Ring Scaling (RSR) only during runtime change.
            if (this.platformInfo.ProcessorFamily == ProcessorFamily.Kbl)
            {
                DisableRSR();
            }

            // Disable Energy Efficiency
            this.tuningAggregator.Write(110, XtuHardwareConstants.EnergyEfficiencyDisable, false);

            Log.LogImportant("Proposal changes {0} control(s), and {1} a reboot", changeList.Count(), needAsyncActivation ? "requires" : "does not require");
            bool allWriteSuccess = true;

            // Iterating the ordered list re-evaluates the lazy change query, so Active values are
            // changed only after this loop has started.
            foreach (ProposableTuningControl proposal in restructuredControls)
            {
                Log.LogImportant("- {0} -> {1}", ControlIdHelper.ControlIdToString(proposal.ControlId), proposal.Proposed);
                bool writeSuccess = this.tuningAggregator.Write(proposal.ControlId, proposal.Proposed, needAsyncActivation);

                // The delay follows every write, including the one that fails.
                Thread.Sleep(tuningDelay);

                if (!writeSuccess)
                {
                    Log.LogError("- Write Failed for {0}", ControlIdHelper.ControlIdToString(proposal.ControlId));

                    // On the first failure the old Active value is written back for that control
                    // only. Controls written earlier in this loop keep their new values, and
                    // because DiscardChanges sees Proposed equal to Active for them, they are not
                    // rolled back.
                    this.tuningAggregator.Write(proposal.ControlId, proposal.Active, needAsyncActivation);
                    IList<TuningProposalResult> changeResult = new List<TuningProposalResult>();
                    DiscardChanges(out changeResult);
                    allWriteSuccess = false;
                    break;
                }

                // Active is updated only after a successful write, so a failed control's Active
                // still holds the value written back above.
                proposal.Active = proposal.Proposed;
                allWriteSuccess &= writeSuccess;
            }

            // Derived controls and one-way run-time status are refreshed even after a failed
            // write, so they match whatever was actually applied.
            this.derivedControls.UpdateDerivedControls(this.tuningControls, this.xmpAccess, this.platformInfo);

            Log.LogInformation("Running one way runtime status check now");
            this.oneWayRuntimeControls.UpdateRuntimeStatus(this.tuningControls);

            // The event starts with an empty handler, so it is never null unless every handler,
            // including that one, is removed; the event is raised only when all writes succeed.
            if (allWriteSuccess && XtuTuningControlReset != null)
            {
                XtuTuningControlReset();
            }

            return allWriteSuccess;
        }

        /// <summary>
        /// Reboots the system by calling down to the system method interface.
        /// </summary>
        public void Reboot()
        {
            this.systemMethods.Reboot();
        }

        /// <summary>
        /// Modifies the proposed tuning state via proposing change list.
        /// </summary>
        /// <param name="proposal">Changes to make (enabled/disable controls or update their active values).</param>
        /// <param name="proposalDelta">Parameter indicating resulting change (will contain activated child values that are
        /// required to honor the user provided proposal, etc.). Is empty if proposal can't be honored.</param>
        /// <param name="requiresReboot">Parameter indicating whether or full-system reboot is required for the
        /// given proposal to become effective.</param>
        /// <returns>True if change is valid (known entries and logical order), false if change is invalid (entries that
        /// are part of the provided proposal are not defined or have invalid values where enumerated values are defined).</returns>
        public bool ProposeChange(IList<TuningProposal> proposal, out IList<TuningProposalResult> proposalDelta, out bool requiresReboot)
        {
            Contract.Assert(proposal != null, "Proposal must not be null");
            // The out values are set first, so a failed validation returns false with a null delta
            // and no reboot, rather than an empty list.
            proposalDelta = null;
            requiresReboot = false;

            // Validation runs before any control is changed, so a single bad entry leaves the
            // whole proposal unapplied.
            if (!ValidateProposal(this.tuningControls, proposal))
            {
                Log.LogWarning("Proposal Validation Failed.");
                return false;
            }

            // update our current proposal
            Log.LogInformation("Updating Proposal State");
            foreach (TuningProposal entry in proposal)
            {
                // Single throws if a control id appears more than once in the list; validation has
                // already confirmed that each id exists.
                this.tuningControls.Single(v => v.ControlId == entry.ControlId).Proposed = entry.ProposedValue;
            }

            // now resolve our dependent controls (this may add additional changes)... Base our delta on this information
            IEnumerable<DependencyItem> updatedDependency = this.dependencyResolution.ResolveDependencies(this.tuningControls, proposal);
            IEnumerable<TuningProposalResult> derived = this.derivedControls.UpdateDerivedControls(this.tuningControls, this.xmpAccess, this.platformInfo)
                .Select(v => new TuningProposalResult() { ControlId = v.ControlId, ProposedValue = v.Proposed, Enabled = v.Enabled, RebootRequired = v.RebootRequired });

            // calculate whether or not all of these proposals require a reboot
            requiresReboot = this.tuningControls.Where(t => t.Active != t.Proposed).Contains(v => v.RebootRequired);

            // the act of committing these proposals may also cause additional changes to be needed (dependency checking will have updated
            // these steps above - provide those additionally as well).
            proposalDelta = this.tuningControls.Where(t => proposal.Contains(p => p.ControlId == t.ControlId) || updatedDependency.Contains(d => d.ControlId == t.ControlId))
                                               .Select(s => new TuningProposalResult() { ControlId = s.ControlId, ProposedValue = s.Proposed, Enabled = s.Enabled, RebootRequired = s.RebootRequired })
                                               .Concat(derived)
                                               .ToList();
            return true;
        }

        public decimal GetTuningControlByID(uint controlID)
        {
            // The value read from the aggregator overwrites both Active and Proposed, which
            // discards any pending proposal for that control.
            decimal controlValue = this.tuningAggregator.GetTuningControlByID(controlID);
            ProposableTuningControl ctrl = this.tuningControls.FirstOrDefault(v => v.ControlId == controlID);
            if (ctrl != null)
            {
                ctrl.Active = controlValue;
                ctrl.Proposed = controlValue;
            }

            return controlValue;
        }

        /// <summary>
        /// Gets the processor family.
        /// </summary>
        /// <returns>processor family</returns>
        public int GetProcessorFamily()
        {
            return (int)platformInfo.ProcessorFamily;
        }

        /// <summary>
        /// Validates the proposal against these changes to ensure that all changes are to existing controls and are settable.
        /// </summary>
        /// <param name="controls">The available and current tuning state.</param>
        /// <param name="proposal">The tuning proposal to validate against the available and current tuning state.</param>
        /// <returns>True if the change is valid, false otherwise.</returns>
        internal static bool ValidateProposal(IList<ProposableTuningControl> controls, IList<TuningProposal> proposal)
        {
            Contract.Assert(controls != null, "Provided tuning controls must not be null");
            uint invalidProposals = 0;

            Log.LogInformation("Validating Proposal");
            // Every entry is checked, so all problems are logged before false is returned. A null
            // proposal throws here, and an empty one is valid.
            foreach (TuningProposal entry in proposal)
            {
                // The check uses only this list, so derived controls cannot be proposed.
                ProposableTuningControl control = controls.FirstOrDefault(v => v.ControlId == entry.ControlId);
                if (control == null)
                {
                    Log.LogWarning("- Control {0} is not defined or is derived", ControlIdHelper.ControlIdToString(entry.ControlId));
                    invalidProposals++;
                    continue;
                }
                else if (!control.Settable)
                {
                    Log.LogWarning("- Control {0} is marked as not settable", ControlIdHelper.ControlIdToString(entry.ControlId));
                    invalidProposals++;
                    continue;
                }

                Contract.Assert(control.SupportedValues != null, "Supported values collection must not be null");
                // Matching is by exact decimal value: the value must appear in SupportedValues,
                // with no range checks.
                if (!control.SupportedValues.Contains(entry.ProposedValue))
                {
                    Log.LogWarning("- Value {0} for control {1} is not defined as a supported value", entry.ProposedValue, ControlIdHelper.ControlIdToString(entry.ControlId));
                    invalidProposals++;
                    continue;
                }
            }

            return invalidProposals == 0;
        }

        /// <summary>
        /// Disable Runtime Scaling for CFL platform
        /// </summary>
        private void DisableRSR()
        {
            // Disable Runtime Ring Scaling (RSR)
            List<ProposableTuningControl> controlListRSR = new List<ProposableTuningControl>();
            // A temporary control built for this one write; it is never added to the tuning
            // control list, so its Active state is not kept.
            ProposableTuningControl control = new ProposableTuningControl()
            {
                ControlId = 109,
                Settable = true,
                RebootRequired = false,
                Active = 0,
                Proposed = XtuHardwareConstants.RsrDisable,
                Default = 0,
                AtBoot = 0,
                SupportedValues = new List<decimal> { 0, 1 },
                Enabled = false
            };
            controlListRSR.Add(control);
            IEnumerable<ProposableTuningControl> restructuredRSRControls = this.activationOrdering.OrderActivation(controlListRSR);

            // A failure here is logged and swallowed, so activation continues even if this write
            // throws.
            try
            {
                foreach (ProposableTuningControl proposal in restructuredRSRControls)
                {
                    Log.LogImportant("- {0} -> {1}", ControlIdHelper.ControlIdToString(proposal.ControlId), proposal.Proposed);
                    this.tuningAggregator.Write(proposal.ControlId, proposal.Proposed, false);
                    Thread.Sleep(1);
                }

                Log.LogInformation("Disabled RSR");
            }
            catch (Exception e)
            {
                Log.LogError("exception during Disable RSR");
                Log.LogError(e);
            }
        }
    }
}
