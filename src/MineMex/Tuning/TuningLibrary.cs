/*
 * Wraps the service's tuning connection in one process-wide object. The connection is opened
 * lazily through the Connection property. The control list is fetched once, merged with knob
 * metadata, sorted by id and cached until a rescan or Reset replaces it. Proposals are mapped to
 * service proposals and sent, and the returned deltas are mapped back before OnProposeChanges
 * fires. Applying changes rescans the controls so the cache shows the new active values, then
 * fires OnApplyChanges. Lookups, tunability tests and category checks all read the cached list,
 * while the profile members hand off to ProfileHelperMethods.
 */
using BravaRex.Common;
using BravaRex.Core;
using MineMex.Common;
using MineMex.Profile;
using MineMex.XtuMetadata;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Log = MineMex.Common.Log;

namespace MineMex.Tuning
{
    /// <summary>
    /// Singleton tuning library over the service's IXtuTuning endpoint; controls carry the names,
    /// categories and units of the embedded knob metadata. The speed optimizer and the
    /// characterization ratios are not offered by this service version: those members ask the
    /// service whether the platform supports them and answer as for an unsupported platform.
    /// </summary>
    public sealed class TuningLibrary : ITuningLibrary
    {
        /// <summary>
        /// Guards creation of the singleton so that two threads reading Instance at the same moment
        /// get the same object.
        /// </summary>
        private static readonly object InstanceLocker = new object();
        private static TuningLibrary instance;

        /// <summary>
        /// Guards the controls field. GetAvailableControls holds it while calling
        /// RescanAvailableControls, which takes it again; Monitor locks are reentrant, so this does
        /// not deadlock.
        /// </summary>
        private readonly object controlsLocker = new object();
        /// <summary>
        /// Null until Initialize connects and null again after Reset. The Connection property tries
        /// to reconnect whenever it finds it null.
        /// </summary>
        private IXtuTuning tuning;
        private KnobMetadataManager knobMetadata;
        /// <summary>
        /// Cached controls sorted by id. Null means they have not been scanned yet or were dropped
        /// by Reset.
        /// </summary>
        private List<ClientTuningControl> controls;
        /// <summary>
        /// Milliseconds handed to the service on each ApplyChanges. It stays 0 until SetTuningDelay
        /// is called.
        /// </summary>
        private int tuningDelay;

        private TuningLibrary()
        {
        }

        /// <summary>
        /// Each event starts with an empty delegate, so raising it needs no null check even when
        /// nothing has subscribed.
        /// </summary>
        public event ApplyChangeDelegate OnApplyChanges = delegate { };
        public event Action OnActiveValuesRefresh = delegate { };
        public event ProposeChangesDelegate OnProposeChanges = delegate { };
        public event Action TuningControlReset = delegate { };

        /// <summary>
        /// Gets the singleton instance; it connects on Initialize.
        /// </summary>
        public static TuningLibrary Instance
        {
            get
            {
                lock (InstanceLocker)
                {
                    return instance ?? (instance = new TuningLibrary());
                }
            }
        }

        public bool IsAutomatedProcessRunning { get; set; }

        public bool DoRestoreUserValuesAtBoot
        {
            // Both the getter and the setter go straight to the service on every access,
            // connecting first if needed; nothing is cached here.
            get { return this.Connection.GetDoRestoreUserValuesOnBoot(); }
            set { this.Connection.SetDoRestoreUserValuesOnBoot(value); }
        }

        /// <summary>
        /// Every service call goes through this property, so a dropped or never-made connection
        /// gets one Initialize attempt per access. If that attempt fails, the caller gets
        /// InvalidOperationException instead of a null connection.
        /// </summary>
        private IXtuTuning Connection
        {
            get
            {
                if (this.tuning == null && !this.Initialize())
                {
                    throw new InvalidOperationException("Tuning library is not connected to the XTU service");
                }

                return this.tuning;
            }
        }

        public bool Initialize()
        {
            // A second call returns at once, without reloading metadata or reconnecting.
            if (this.tuning != null)
            {
                return true;
            }

            // Metadata is loaded and stored before the connection attempt, so it is loaded again
            // on every attempt until one succeeds.
            var metadata = new KnobMetadataManager();
            metadata.Initialize();
            this.knobMetadata = metadata;
            this.tuning = ConnectionHelper.ConnectToServiceEndpoint<IXtuTuning>("Tuning Library", "net.pipe://localhost/ExtremeTuningUtility/Tuning", x => x.Connect());
            // A null result from ConnectionHelper marks a failed connection. tuning stays null, so
            // the next Connection access tries again.
            if (this.tuning == null)
            {
                Log.LogError("Failed to initialize ITuningLibrary - connection to XTU server failed");
                return false;
            }

            Log.LogImportant("Tuning Library initialized successfully");
            return true;
        }

        public bool InitializeCheck()
        {
            return this.Initialize();
        }

        public List<ClientTuningControl> GetAvailableControls()
        {
            lock (this.controlsLocker)
            {
                // The first call scans the service. Later calls return the same cached list until
                // a rescan or Reset replaces it.
                return this.controls ?? this.RescanAvailableControls();
            }
        }

        public List<ClientTuningControl> RescanAvailableControls()
        {
            // Fetches and converts outside the lock, so the service call does not hold it.
            // Ordering by id turns ids 3, 1, 2 into 1, 2, 3.
            var scanned = this.Connection.GetAllControls().Select(this.ToClientControl).OrderBy(c => c.Id).ToList();
            lock (this.controlsLocker)
            {
                // Replaces the cache as a whole; a caller already holding the old list keeps the
                // old values.
                this.controls = scanned;
            }

            return scanned;
        }

        /// <summary>
        /// This service version reports no core voltage apart from the monitors.
        /// </summary>
        public decimal GetCoreVoltageValue()
        {
            return 0m;
        }

        public ClientTuningControl GetControl(uint controlId)
        {
            // Returns null when no cached control has this id, and IsControlTunable relies on
            // that.
            return this.GetAvailableControls().FirstOrDefault(c => c.Id == controlId);
        }

        public bool IsBclkTunable()
        {
            // Category checks match by prefix, so any category whose text begins with the given
            // prefix counts.
            return this.IsCategoryTunable("Reference Clock");
        }

        public bool IsProcessorCoreTunable()
        {
            return this.IsCategoryTunable("Processor.Core");
        }

        public bool IsProcessorGraphicTunable()
        {
            return this.IsCategoryTunable("Processor.Graphics");
        }

        public bool IsProcessorRingCacheTunable()
        {
            return this.IsCategoryTunable("Processor.Cache");
        }

        public bool IsProcessorEdramTunable()
        {
            // No category is consulted; eDRAM is reported as not tunable.
            return false;
        }

        public bool IsMemoryTunable()
        {
            return this.IsCategoryTunable("Memory");
        }

        public TuningResult ProposeChange(List<ClientTuningProposal> proposals, out List<ClientTuningProposalResult> proposalDelta, out bool requiresReboot, bool isProfile = false, bool isModeSwitch = false)
        {
            // Only Id and Value are carried over to the service proposal.
            var serviceProposals = proposals.Select(p => new XtuTuningProposal { Id = p.Id, Value = p.Value }).ToList();
            bool result = this.Connection.ProposeChange(serviceProposals, out List<XtuTuningProposalResult> delta, out requiresReboot);
            proposalDelta = ToClientResults(delta);
            // Subscribers get the converted delta and the reboot flag before the result is
            // returned, even when the proposal failed.
            this.OnProposeChanges(proposalDelta, requiresReboot);
            // The service's bool becomes a TuningResult through an implicit conversion; Tune casts
            // it back with (bool).
            return result;
        }

        public TuningResult ApplyChanges(bool forceRestart)
        {
            bool result = this.Connection.ApplyChanges(forceRestart, this.tuningDelay);
            // The rescan runs whether or not the apply succeeded, so the cache and
            // OnActiveValuesRefresh show the hardware's values before OnApplyChanges reports the
            // status.
            this.RefreshActiveValuesFromHardwareAccess(true);
            this.OnApplyChanges(result ? ApplyChangeStatus.ACS_Succeeded : ApplyChangeStatus.ACS_Failed);
            return result;
        }

        public void SetTuningDelay(int millisecond)
        {
            this.tuningDelay = millisecond;
        }

        public List<ClientTuningProposalResult> DiscardChanges()
        {
            this.Connection.DiscardChanges(out List<XtuTuningProposalResult> changeList);
            // A null change list from the service becomes an empty list.
            return ToClientResults(changeList);
        }

        public bool IsIntelSpeedOptimizerSupported()
        {
            // Asked of the service info library rather than this connection.
            return ServiceInfo.ServiceInfoLibrary.Instance.Processor.IsIntelSpeedOptimizerSupported();
        }

        public int GetOverclockableTurboBins()
        {
            return ServiceInfo.ServiceInfoLibrary.Instance.Processor.GetOverclockableTurboBins();
        }

        public List<XtuTuningProposal> GetSpeedOptimizerValues()
        {
            return new List<XtuTuningProposal>();
        }

        public int UpdateSpeedOptimizerState(bool updateState)
        {
            return this.UpdateSpeedOptimizerState(updateState, IsoType.Manual);
        }

        public int UpdateSpeedOptimizerState(bool updateState, IsoType isoType)
        {
            if (!ServiceInfo.ServiceInfoLibrary.Instance.Processor.IsIntelSpeedOptimizerSupported(isoType))
            {
                return (int)Constants.SPEED_OPTIMIZER_RESULT.ISO_NOT_SUPPORTED;
            }

            // On a supported platform no optimizer state is kept, so turning it on reports
            // ISO_FAILED and turning it off reports ISO_ALREADY_OFF.
            return (int)(updateState ? Constants.SPEED_OPTIMIZER_RESULT.ISO_FAILED : Constants.SPEED_OPTIMIZER_RESULT.ISO_ALREADY_OFF);
        }

        public int GetSpeedOptimizerState()
        {
            return (int)(this.IsIntelSpeedOptimizerSupported() ? Constants.SPEED_OPTIMIZER_RESULT.ISO_NOT_OPTIMIZED : Constants.SPEED_OPTIMIZER_RESULT.ISO_NOT_SUPPORTED);
        }

        public bool DownloadLatestManifest()
        {
            return false;
        }

        public TuningResult SetRatiosBeforeCharacterization(decimal ratio, bool isFirstRatio)
        {
            return false;
        }

        public TuningResult RestoreRatiosAfterCharacterization()
        {
            return false;
        }

        public void Restart()
        {
            this.Connection.Restart();
        }

        public bool IsControlTunable(uint nControlId)
        {
            ClientTuningControl control = this.GetControl(nControlId);
            // A missing, disabled or read-only control is not tunable.
            return control != null && control.Enabled && !control.ReadOnly;
        }

        public bool IsControlTunableRealTime(uint nControlId)
        {
            // GetControl cannot be null here, because && only evaluates it after IsControlTunable
            // has found the control.
            return this.IsControlTunable(nControlId) && !this.GetControl(nControlId).RequiresReboot;
        }

        public TuningResult Tune(List<ClientTuningProposal> proposals, out bool bRequiresReboot)
        {
            // The proposal's delta is discarded and only its reboot flag is passed out. Apply then
            // runs with forceRestart false.
            if (!(bool)this.ProposeChange(proposals, out _, out bRequiresReboot))
            {
                return false;
            }

            return this.ApplyChanges(false);
        }

        public TuningResult Tune(uint nControlId, decimal dValue, bool bRequiresReboot)
        {
            var proposals = new List<ClientTuningProposal> { new ClientTuningProposal { Id = nControlId, Value = dValue } };
            // The service's reboot flag is ignored here; the caller's bRequiresReboot becomes
            // forceRestart for the apply.
            if (!(bool)this.ProposeChange(proposals, out _, out bool _))
            {
                return false;
            }

            return this.ApplyChanges(bRequiresReboot);
        }

        public TuningResult Tune(uint nControlId, uint dValue, out bool bRequiresReboot)
        {
            // The uint value widens to decimal. This overload reports the reboot flag instead of
            // taking it, and apply runs without forcing a restart.
            var proposals = new List<ClientTuningProposal> { new ClientTuningProposal { Id = nControlId, Value = dValue } };
            return this.Tune(proposals, out bRequiresReboot);
        }

        public int GetProcessorFamily()
        {
            return this.Connection.GetProcessorFamily();
        }

        public void SetSuspendRestoreOptions(bool restoreBootValueAtSuspend, List<uint> restoreExcludeControlList)
        {
            this.Connection.SetSuspendRestoreOptions(restoreBootValueAtSuspend, restoreExcludeControlList);
        }

        public void SetSuspendRestoreOptions(bool restoreBootValueAtSuspend, List<uint> restoreExcludeControlList, List<uint> restoreControlList)
        {
            // Passing an include list switches to a different service call from the two-argument
            // overload.
            this.Connection.SetSuspendRestoreIncludeList(restoreBootValueAtSuspend, restoreExcludeControlList, restoreControlList);
        }

        /// <summary>
        /// Drops the connection and the cached controls; the next call connects again.
        /// </summary>
        public void Reset()
        {
            lock (this.controlsLocker)
            {
                // Clearing the cache comes first, so the next GetAvailableControls rescans over
                // the fresh connection. The connection itself is dropped outside the lock.
                this.controls = null;
            }

            this.tuning = null;
        }

        public void RefreshActiveValuesFromHardwareAccess(bool onApply)
        {
            // The onApply argument is not read; every refresh is a full rescan followed by
            // OnActiveValuesRefresh.
            this.RescanAvailableControls();
            this.OnActiveValuesRefresh();
        }

        public XtuTuningChangeList GetActiveTuningProfile()
        {
            // Profile members go through the ProfileHelperMethods singleton, not through this
            // connection.
            return ProfileHelperMethods.Instance.GetActiveProfileChangeList();
        }

        public bool ProposeTuningProfile(XtuTuningChangeList profile, out XtuTuningChangeList newProfile, out bool containsInvalidItems)
        {
            return ProfileHelperMethods.Instance.ProposeChange(profile, out newProfile, out containsInvalidItems);
        }

        public bool ApplyTuningProfile()
        {
            // Applies with false as the first argument and discards the second output.
            return ProfileHelperMethods.Instance.Apply(false, out _);
        }

        /// <summary>
        /// No speed optimizer ran, so there is no profile from before it.
        /// </summary>
        public XtuTuningProfile GetPreIsoProfile()
        {
            return null;
        }

        private static List<ClientTuningProposalResult> ToClientResults(List<XtuTuningProposalResult> results)
        {
            // A null input yields an empty list, so callers never receive null.
            return (results ?? new List<XtuTuningProposalResult>())
                .Select(r => new ClientTuningProposalResult { Id = r.Id, Value = r.Value, Enabled = r.Enabled, RebootRequired = r.RebootRequired }).ToList();
        }

        /// <summary>
        /// The trail length is the number of digits after the point in the metadata's format
        /// string ("0.000" gives 3).
        /// </summary>
        private ClientTuningControl ToClientControl(XtuTuningControl control)
        {
            var result = new ClientTuningControl
            {
                Id = control.Id,
                DefaultValue = control.DefaultValue,
                ActiveValue = control.ActiveValue,
                ProposedValue = control.ProposedValue,
                BootValue = control.BootValue,
                RequiresReboot = control.RequiresReboot,
                SupportedValues = control.SupportedValues ?? new List<decimal>(),
                IsFavoredCore = control.IsFavoredCore,
                ReadOnly = control.ReadOnly,
                Enabled = control.Enabled,
            };

            // Without metadata for the id, Name, Category and the other metadata fields keep their
            // defaults. A null Category then makes IsCategoryTunable skip the control.
            if (this.knobMetadata != null && this.knobMetadata.TryGetKnob(control.Id, out KnobMetadata knob))
            {
                result.Name = knob.Name;
                result.Category = knob.Category;
                result.ShowDisabled = knob.ShowDisabled;
                result.Description = knob.Description;
                result.Units = knob.Units;
                result.ControlType = knob.ControlType;
                result.Enumeration = knob.Enumeration;
                result.CategoryOrder = knob.CategoryOrder;
                // Parsed with the invariant culture, so "0.5" gives 0.5 on any locale. Unparsable
                // or null text gives 0.
                result.Ratio = decimal.TryParse(knob.Ratio, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal ratio) ? ratio : 0m;
                int point = (knob.FormatString ?? string.Empty).IndexOf('.');
                // For "0.00" the point is at index 1 and the length is 4, so 4 - 1 - 1 = 2. "0" or
                // a null format has no point and gives 0.
                result.TrailLength = point < 0 ? 0u : (uint)(knob.FormatString.Length - point - 1);
            }

            return result;
        }

        private bool IsCategoryTunable(string categoryPrefix)
        {
            // A null Category is skipped before StartsWith runs, and a matching control must also
            // be enabled and not read-only.
            return this.GetAvailableControls().Any(c => c.Category != null && c.Category.StartsWith(categoryPrefix, StringComparison.Ordinal) && c.Enabled && !c.ReadOnly);
        }
    }
}
