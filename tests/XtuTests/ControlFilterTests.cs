/*
 * Runs ControlFilter.FilterControlList against a mocked platform. It checks how turbo ratio
 * controls are trimmed by processor family and the allowed overclocking bins, and that turbo
 * controls are dropped when the platform reports turbo as neither capable nor enabled.
 */
namespace XtuTests
{
    using System.Collections.Generic;
    using System.Linq;
    using BravaRex.Common;
    using BravaRex.HardwareAccess;
    using BravaRex.HardwareAccessInterfaces;
    using BravaRex.XtuApplication;
    using Moq;
    using Xunit;

    public class ControlFilterTests
    {
        [Theory]
        [InlineData(ProcessorFamily.IVB, 4, 44)]
        [InlineData(ProcessorFamily.SandyBridgeClient, -1, 59)]
        [InlineData(ProcessorFamily.HSW, -1, 63)]
        [InlineData(ProcessorFamily.SkylakeProcessor, 4, 70)]
        public void TurboRatiosAreCutToTheFamilyCeilingAndTheAllowedBins(ProcessorFamily family, int bins, int expectedMax)
        {
            // The first core max turbo ratio and control 76 both start with supported values 38
            // through 70, so an expected maximum of 70, as in the SkylakeProcessor row, means the
            // list was left whole.
            var controls = Filter(family, bins, true, Ratio(ControlIdHelper.CoreMaxTurboRatio[0]), Ratio(76));

            Assert.Equal(expectedMax, controls.Single(c => c.ControlId == ControlIdHelper.CoreMaxTurboRatio[0]).SupportedValues.Max());
            Assert.Equal(expectedMax, controls.Single(c => c.ControlId == 76).SupportedValues.Max());
        }

        [Fact]
        public void WithoutTurboTheTurboControlsGo()
        {
            // Every control here is a ratio, yet only control 5 survives, so ids 26, 46 and 72 are
            // removed along with the turbo ratio.
            var controls = Filter(ProcessorFamily.SkylakeProcessor, -1, false, Ratio(ControlIdHelper.CoreMaxTurboRatio[1]), Ratio(26), Ratio(46), Ratio(72), Ratio(5));

            Assert.Equal(new uint[] { 5 }, controls.Select(c => c.ControlId));
        }

        private static IList<TuningControlData> Filter(ProcessorFamily family, int bins, bool turbo, params TuningControlData[] controls)
        {
            var platform = new Mock<IPlatformInformation>();
            platform.Setup(p => p.ProcessorFamily).Returns(family);
            platform.Setup(p => p.NumAllowedOCTurboBins).Returns(bins);
            platform.Setup(p => p.IsTurboCapable).Returns(turbo);
            platform.Setup(p => p.TurboIsEnabled).Returns(turbo);
            // The MSR access mock has no setups, so Moq's loose default gives zero or null for
            // anything the filter reads from it.
            return new ControlFilter(platform.Object, new Mock<IMsrAccess>().Object).FilterControlList(controls);
        }

        private static TuningControlData Ratio(uint id)
        {
            // Enumerable.Range(38, 33) yields 38 through 70, and the default of 40 lies inside
            // that range.
            return new TuningControlData { ControlId = id, Default = 40, SupportedValues = Enumerable.Range(38, 33).Select(v => (decimal)v).ToList() };
        }
    }
}
