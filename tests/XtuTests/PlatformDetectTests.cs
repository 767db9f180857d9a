/*
 * Builds PlatformDetect with no WMI available and checks that every detected property falls back
 * to Unknown and both support flags to false.
 */
namespace XtuTests
{
    using PlatformDetection;
    using Xunit;

    public class PlatformDetectTests
    {
        [Fact]
        public void WithoutWmiThePlatformIsUnknownAndNotSupported()
        {
            var detect = new PlatformDetect();

            Assert.Equal(PlatformName.Unknown, detect.Platform);
            Assert.Equal(ProcessorName.Unknown, detect.Processor);
            Assert.Equal(PlatformType.Unknown, detect.TypeOfPlatform);
            Assert.False(detect.IsXtuSupported);
            Assert.False(detect.IsiGfxPresent);
        }
    }
}
