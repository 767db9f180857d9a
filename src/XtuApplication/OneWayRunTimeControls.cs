/*
 * Recomputes whether tuning controls need a reboot through a per-instance list of resolver
 * actions, and reports only the controls whose reboot flag changed. UpdateRuntimeStatus takes a
 * snapshot of every control, lets each enabled resolver change the passed-in controls in place,
 * and then compares each snapshot with the live control of the same ControlId. SetRebootOption and
 * GetRebootOption add, remove and look up resolvers in that shared list, matching them by delegate
 * equality on the static methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BravaRex.XtuApplication
{
    internal class OneWayRunTimeControls : IOneWayRunTimeControls
    {
        public IEnumerable<OneWayRuntimeItem> UpdateRuntimeStatus(IEnumerable<ProposableTuningControl> tuningState)
        {
            var tuningControls = new List<OneWayRuntimeItem>();
            // The snapshot must be taken before the resolvers run, because they change these same
            // objects; without the copies the comparison below would never see a change.
            var tuningStateCopy = tuningState.Select(v => CopyComparableTuningControls(v)).ToList();
            this.runtimeStatusResolvers.ForEach(r => r(tuningState));

            foreach (ProposableTuningControl ctrl in tuningStateCopy)
            {
                // With duplicate ControlIds the first match is compared; a control with no match
                // is skipped.
                var newVal = tuningState.FirstOrDefault(v => v.ControlId == ctrl.ControlId);

                // Example: control 86 has Proposed 0 and RebootRequired false before the call; its
                // resolver sets the flag to true, so one item is emitted carrying the proposed
                // value and the new flag.
                if (newVal != null && newVal.RebootRequired != ctrl.RebootRequired)
                {
                    tuningControls.Add(new OneWayRuntimeItem() { ControlId = newVal.ControlId, Value = newVal.Proposed, RebootRequired = newVal.RebootRequired });
                }
            }

            return tuningControls;
        }

        internal static ProposableTuningControl CopyComparableTuningControls(ProposableTuningControl control)
        {
            return new ProposableTuningControl
            {
                ControlId = control.ControlId,
                Default = control.Default,
                Proposed = control.Proposed,
                Enabled = control.Enabled,
                Settable = control.Settable,
                RebootRequired = control.RebootRequired
            };
        }

        /// <summary>
        /// Sets RebootRequired to true when control 86 is proposed at the disabled value and to
        /// false otherwise; if the control is absent, nothing changes.
        /// </summary>
        internal static void FIVRFaultRebootOnDisable(IEnumerable<ProposableTuningControl> tuningState)
        {
            var c = tuningState.FirstOrDefault(v => v.ControlId == 86);
            
            if (c != null)
            {
                if (c.Proposed.Equals(DisabledValue))
                {
                    c.RebootRequired = true;
                }
                else
                {
                    c.RebootRequired = false;
                }
            }
        }
        /// <summary>
        /// Same rule as the resolver above, applied to the control whose id is
        /// ControlIdHelper.SvidCtrl.
        /// </summary>
        internal static void SVIDToggleRebootOnDisable(IEnumerable<ProposableTuningControl> tuningState)
        {
            var c = tuningState.FirstOrDefault(v => v.ControlId == BravaRex.Common.ControlIdHelper.SvidCtrl);

            if (c != null)
            {
                if (c.Proposed.Equals(DisabledValue))
                {
                    c.RebootRequired = true;
                }
                else
                {
                    c.RebootRequired = false;
                }
            }
        }

        /// <summary>
        /// Both resolvers start enabled, and they run in list order.
        /// </summary>
        private List<Action<IEnumerable<ProposableTuningControl>>> runtimeStatusResolvers = new List<Action<IEnumerable<ProposableTuningControl>>>()
        {
            FIVRFaultRebootOnDisable,
            SVIDToggleRebootOnDisable
        };

        private const decimal DisabledValue = 0.0m;

        public bool GetRebootOption(BravaRex.Common.XtuRebootOption rebootOption)
        {
            // True only while the resolver for this option is in the list.
            return this.runtimeStatusResolvers.Contains(Resolver(rebootOption));
        }

        public void SetRebootOption(BravaRex.Common.XtuRebootOption rebootOption, bool enabled)
        {
            // Each resolver is applied at most once, whatever the order of the calls.
            this.runtimeStatusResolvers.Remove(Resolver(rebootOption));
            if (enabled)
            {
                this.runtimeStatusResolvers.Add(Resolver(rebootOption));
            }
        }

        // Each reboot option names the resolver it switches.
        private static Action<IEnumerable<ProposableTuningControl>> Resolver(BravaRex.Common.XtuRebootOption rebootOption)
        {
            // Any option other than SVIDToggleRebootOnDisable maps to the FIVR resolver.
            return rebootOption == BravaRex.Common.XtuRebootOption.SVIDToggleRebootOnDisable
                ? (Action<IEnumerable<ProposableTuningControl>>)SVIDToggleRebootOnDisable
                : FIVRFaultRebootOnDisable;
        }
    }
}
