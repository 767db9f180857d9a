/*
 * Checks that a TuningAggregation built over one mocked device with no tuning controls, and with a
 * filter that passes every list through unchanged, accepts writes to three placeholder ids by
 * forwarding them to the device with value 0, and refuses a write to an id it does not know.
 */
namespace XtuTests
{
    using System.Collections.Generic;
    using System.Linq;
    using BravaRex.Common;
    using BravaRex.HardwareAccessInterfaces;
    using BravaRex.XtuApplication;
    using Moq;
    using Xunit;

    public class TuningAggregationTests
    {
        [Fact]
        public void TheActivationPlaceholdersReachEveryDeviceAndAnUnknownIdIsRefused()
        {
            var filter = new Mock<IControlFilter>();
            // The filter returns the same list it gets, so it removes no controls from the
            // aggregation.
            filter.Setup(f => f.FilterControlList(It.IsAny<IList<TuningControlData>>())).Returns<IList<TuningControlData>>(l => l);
            var device = new Mock<IHardwareAccessDevice>();
            device.Setup(d => d.TuningControls).Returns(Enumerable.Empty<TuningControlData>());
            var aggregation = new TuningAggregation(filter.Object, new Mock<IMsrAccess>().Object);
            aggregation.Initialize(new[] { device.Object });

            foreach (var placeholder in new uint[] { 0xE0000002, 0xE0000003, 0xE0000004 })
            {
                Assert.True(aggregation.Write(placeholder, 5, false));
                // The device must get 0 for each placeholder, not the 5 passed to the aggregation.
                device.Verify(d => d.Write(placeholder, 0));
            }

            // 1234 is not a placeholder, and the device lists no controls, so the write must
            // return false.
            Assert.False(aggregation.Write(1234, 1, false));
        }
    }
}
