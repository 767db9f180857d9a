/*
 * Checks how ActivationOrdering sequences a set of pending control changes, and that XtuTuning on
 * an Mtl platform writes a ratio change through the aggregation. The two order tests build changes
 * with Change and compare only the ids that Order returns. The third test wires XtuTuning to
 * mocks, calls Initialize, proposes a change and then activates it.
 */
namespace XtuTests
{
    using System.Linq;
    using BravaRex.Common;
    using BravaRex.HardwareAccess;
    using BravaRex.XtuApplication;
    using Moq;
    using Xunit;

    public class ActivationOrderingTests
    {
        /// <summary>
        /// Both controls take the first entry of their id tables.
        /// </summary>
        private static readonly uint Turbo = ControlIdHelper.CoreMaxTurboRatio[0];
        private static readonly uint Override = ControlIdHelper.ProcessorCoreVoltageOverride[0];

        [Fact]
        public void RisingPerformanceIsWrittenAfterTheOthersWithTheVoltageRaisedFirst()
        {
            // The voltage override rises from 1 to 2 and turbo from 40 to 45; control 5 is
            // unchanged at 1 and is still expected in the result.
            var order = Order(Change(5, 1, 1), Change(86, 1, 2), Change(Override, 1, 2), Change(Turbo, 40, 45));

            // The 0xE000000x ids are not among the inputs, so the ordering adds them. The raised
            // voltage comes before 5 and 86, and turbo sits between two added ids.
            Assert.Equal(new uint[] { 0xE0000002, Override, 5, 86, 0xE0000003, Turbo, 0xE0000004 }, order);
        }

        [Fact]
        public void FallingPerformanceIsWrittenBeforeTheOthersWithTheVoltageLoweredLast()
        {
            var order = Order(Change(5, 1, 1), Change(86, 2, 1), Change(Override, 2, 1), Change(Turbo, 45, 40));

            // This is the mirror case: turbo comes first and the lowered voltage override comes
            // last.
            Assert.Equal(new uint[] { 0xE0000002, Turbo, 0xE0000003, 86, 5, Override, 0xE0000004 }, order);
        }

        [Fact]
        public void ARatioChangeIsAppliedOnMtlWithoutTheTccActivationModeControl()
        {
            var aggregation = new Mock<ITuningAggregation>();
            // The control is settable and 45 is among its listed supported values.
            aggregation.Setup(a => a.TuningControls).Returns(new[] { new TuningControlData { ControlId = Turbo, Active = 40, Default = 40, Settable = true, SupportedValues = new[] { 40m, 45m } } });
            // The mock returns true for any id and value when the last argument is false.
            aggregation.Setup(a => a.Write(It.IsAny<uint>(), It.IsAny<decimal>(), false)).Returns(true);
            var platform = new Mock<IPlatformInformation>();
            platform.Setup(p => p.ProcessorFamily).Returns(ProcessorFamily.Mtl);
            var tuning = new XtuTuning(aggregation.Object, new Mock<IDependencyResolution>().Object, new Mock<IDerivedControls>().Object, new Mock<IOneWayRunTimeControls>().Object,
                new Mock<ISystemMethods>().Object, new Mock<IWatchdogAccess>().Object, new ActivationOrdering(), new Mock<IXmpDataAccess>().Object, platform.Object);
            tuning.Initialize();

            Assert.True(tuning.ProposeChange(new[] { new TuningProposal { ControlId = Turbo, ProposedValue = 45 } }, out _, out _));
            Assert.True(tuning.ActivateChanges(false, 0));
            aggregation.Verify(a => a.Write(Turbo, 45, false));
        }

        private static uint[] Order(params ProposableTuningControl[] changes)
        {
            // Only the ids are compared; the values in the returned controls are not checked.
            return new ActivationOrdering().OrderActivation(changes).Select(v => v.ControlId).ToArray();
        }

        private static ProposableTuningControl Change(uint id, decimal active, decimal proposed)
        {
            return new ProposableTuningControl { ControlId = id, Active = active, Proposed = proposed };
        }
    }
}
