/*
 * Exercises the non-public OneWayRunTimeControls through its IOneWayRunTimeControls interface.
 * UpdateRuntimeStatus returns an item only when a proposal changes whether the control needs a
 * reboot, and that item carries the new need.
 */
namespace XtuTests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using BravaRex.XtuApplication;
    using Xunit;

    public class OneWayRunTimeControlsTests
    {
        [Fact]
        public void AControlWhoseRebootNeedDoesNotChangeIsNotReported()
        {
            // The true argument lets Activator call a non-public constructor. The type is found by
            // its full name in the assembly that holds ActivationOrdering.
            var runtime = (IOneWayRunTimeControls)Activator.CreateInstance(
                typeof(ActivationOrdering).Assembly.GetType("BravaRex.XtuApplication.OneWayRunTimeControls"), true);
            var fivr = new ProposableTuningControl { ControlId = 86, Proposed = 0, RebootRequired = true };

            // With 0 proposed, the reboot need matches the control's own RebootRequired, so
            // nothing is returned.
            Assert.Empty(runtime.UpdateRuntimeStatus(new[] { fivr }));

            fivr.Proposed = 1;
            // Proposing 1 changes the answer, so the control comes back with RebootRequired
            // cleared.
            var item = Assert.Single(runtime.UpdateRuntimeStatus(new[] { fivr }));
            Assert.False(item.RebootRequired);
        }

        [Fact]
        public void DisablingTheSvidControlNeedsAReboot()
        {
            var runtime = (IOneWayRunTimeControls)Activator.CreateInstance(
                typeof(ActivationOrdering).Assembly.GetType("BravaRex.XtuApplication.OneWayRunTimeControls"), true);
            var svid = new ProposableTuningControl { ControlId = 75, Proposed = 0 };

            Assert.True(Assert.Single(runtime.UpdateRuntimeStatus(new[] { svid })).RebootRequired);
        }
    }
}
