namespace BravaRex.Core.Server
{
    using System.Collections.Generic;
    using System.Linq;

    using BravaRex.XtuApplication;

    /// <summary>
    /// The tuning contract over the tuning system.
    /// </summary>
    public partial class CoreServices : IXtuTuning
    {
        /// <summary>
        /// Reboots the system.
        /// </summary>
        public void Restart()
        {
            this.tuning.Reboot();
        }

        /// <summary>
        /// Connects a client.
        /// </summary>
        /// <returns>Always true.</returns>
        bool IXtuTuning.Connect()
        {
            return true;
        }

        /// <summary>
        /// Disconnects a client.
        /// </summary>
        public void Disconnect()
        {
        }

        /// <summary>
        /// Gets every tuning control.
        /// </summary>
        /// <returns>The controls.</returns>
        public List<XtuTuningControl> GetAllControls()
        {
            lock (ServiceLock)
            {
                return this.tuning.AvailableControls.Select(ToXtuControl).ToList();
            }
        }

        /// <summary>
        /// Gets the ids of every tuning control.
        /// </summary>
        /// <returns>The ids.</returns>
        public List<uint> GetControlIds()
        {
            lock (ServiceLock)
            {
                return this.tuning.AvailableControls.Select(c => c.ControlId).ToList();
            }
        }

        /// <summary>
        /// Gets one tuning control.
        /// </summary>
        /// <param name="id">The control id.</param>
        /// <returns>The control; an empty one when the id is unknown.</returns>
        public XtuTuningControl GetControl(uint id)
        {
            lock (ServiceLock)
            {
                return this.tuning.AvailableControls.Where(c => c.ControlId == id).Select(ToXtuControl).FirstOrDefault();
            }
        }

        /// <summary>
        /// Drops the proposed changes.
        /// </summary>
        /// <param name="changeList">The controls whose values changed.</param>
        public void DiscardChanges(out List<XtuTuningProposalResult> changeList)
        {
            lock (ServiceLock)
            {
                IList<TuningProposalResult> results;
                this.tuning.DiscardChanges(out results);
                changeList = ToXtuResults(results);
            }
        }

        /// <summary>
        /// Proposes changes.
        /// </summary>
        /// <param name="proposals">The proposed values.</param>
        /// <param name="proposalDelta">The resulting value of each affected control.</param>
        /// <param name="requiresReboot">Whether the proposed changes need a reboot.</param>
        /// <returns>True when the proposal is accepted.</returns>
        public bool ProposeChange(List<XtuTuningProposal> proposals, out List<XtuTuningProposalResult> proposalDelta, out bool requiresReboot)
        {
            lock (ServiceLock)
            {
                IList<TuningProposalResult> results;
                bool accepted = this.tuning.ProposeChange(ToProposals(proposals), out results, out requiresReboot);
                proposalDelta = ToXtuResults(results);
                return accepted;
            }
        }

        /// <summary>
        /// Applies the proposed changes, and reboots when that is forced or a change needs it.
        /// </summary>
        /// <param name="forceReboot">Whether to reboot in any case.</param>
        /// <param name="tuningDelay">The delay after each write, in milliseconds.</param>
        /// <returns>True when every write succeeded.</returns>
        public bool ApplyChanges(bool forceReboot, int tuningDelay)
        {
            lock (ServiceLock)
            {
                bool rebootRequired = this.tuning.AvailableControls.Any(c => c.Settable && c.Proposed != c.Active && c.RebootRequired);
                bool applied = this.tuning.ActivateChanges(forceReboot, tuningDelay);
                if (applied && (forceReboot || rebootRequired))
                {
                    this.tuning.Reboot();
                }

                return applied;
            }
        }

        /// <summary>
        /// Reads a control's value from the hardware.
        /// </summary>
        /// <param name="controlID">The control id.</param>
        /// <returns>The value.</returns>
        public decimal GetTuningControlByID(uint controlID)
        {
            lock (ServiceLock)
            {
                return this.tuning.GetTuningControlByID(controlID);
            }
        }

        /// <summary>
        /// Gets the processor family.
        /// </summary>
        /// <returns>The processor family.</returns>
        public int GetProcessorFamily()
        {
            lock (ServiceLock)
            {
                return this.tuning.GetProcessorFamily();
            }
        }

        /// <summary>
        /// Gets the memory's XMP profiles.
        /// </summary>
        /// <returns>One list of control values per profile.</returns>
        public List<List<XtuTuningProposal>> GetXmpProfiles()
        {
            lock (ServiceLock)
            {
                return this.tuning.GetXmpProfiles().Select(p => p.Select(v => new XtuTuningProposal { Id = v.ControlId, Value = v.ProposedValue }).ToList()).ToList();
            }
        }

        /// <summary>
        /// Gets the drives; nothing in the service gathers drive data, so there are none.
        /// </summary>
        /// <returns>An empty list.</returns>
        public List<CoreDrive> GetDrives()
        {
            return new List<CoreDrive>();
        }

        /// <summary>
        /// Sets whether the settings are restored at suspend, and the controls left out.
        /// </summary>
        /// <param name="restoreAtSuspend">Whether to restore at suspend.</param>
        /// <param name="restoreExcludeControlList">The controls left out.</param>
        public void SetSuspendRestoreOptions(bool restoreAtSuspend, List<uint> restoreExcludeControlList)
        {
            lock (ServiceLock)
            {
                this.tuning.SetSuspendRestoreOptions(restoreAtSuspend, restoreExcludeControlList);
            }
        }

        /// <summary>
        /// Sets whether the settings are restored at suspend, the controls left out and the
        /// controls restored.
        /// </summary>
        /// <param name="restoreAtSuspend">Whether to restore at suspend.</param>
        /// <param name="restoreExcludeControlList">The controls left out.</param>
        /// <param name="restoreControlList">The controls restored.</param>
        public void SetSuspendRestoreIncludeList(bool restoreAtSuspend, List<uint> restoreExcludeControlList, List<uint> restoreControlList)
        {
            lock (ServiceLock)
            {
                this.tuning.SetSuspendRestoreOptions(restoreAtSuspend, restoreExcludeControlList, restoreControlList);
            }
        }

        /// <summary>
        /// Tells whether the saved settings are restored.
        /// </summary>
        /// <returns>True when they are.</returns>
        public bool GetDoRestoreUserValuesOnBoot()
        {
            return this.persistence.RestoreEnabled;
        }

        /// <summary>
        /// Sets whether the saved settings are restored.
        /// </summary>
        /// <param name="val">True to restore them.</param>
        public void SetDoRestoreUserValuesOnBoot(bool val)
        {
            this.persistence.RestoreEnabled = val;
        }

        private static XtuTuningControl ToXtuControl(ProposableTuningControl control)
        {
            return new XtuTuningControl
            {
                Id = control.ControlId,
                DefaultValue = control.Default,
                ActiveValue = control.Active,
                ProposedValue = control.Proposed,
                BootValue = control.AtBoot,
                RequiresReboot = control.RebootRequired,
                SupportedValues = control.SupportedValues?.ToList(),
                ReadOnly = !control.Settable,
                Enabled = control.Enabled,
                RealtimeOnly = control.SupportsDynamicMode,
            };
        }

        private static IList<TuningProposal> ToProposals(IEnumerable<XtuTuningProposal> proposals)
        {
            return proposals.Select(p => new TuningProposal { ControlId = p.Id, ProposedValue = p.Value }).ToList();
        }

        private static List<XtuTuningProposalResult> ToXtuResults(IEnumerable<TuningProposalResult> results)
        {
            return (results ?? new TuningProposalResult[0]).Select(r => new XtuTuningProposalResult { Id = r.ControlId, Value = r.ProposedValue, Enabled = r.Enabled, RebootRequired = r.RebootRequired }).ToList();
        }
    }
}
