namespace XtuTests
{
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using BravaRex.Common;
    using BravaRex.Core.Server;
    using Xunit;

    /// <summary>
    /// Records the values the initialization runner binds; the server's own chain runs it too.
    /// </summary>
    [InitializationFixture]
    public static class RecordingFixture
    {
        public static object[] Bound;

        [InitializationMethod]
        public static void Initialize(string simulatorFile, bool enableHardwareRecording, int interval = 7)
        {
            Bound = new object[] { simulatorFile, enableHardwareRecording, interval };
        }
    }

    [Collection("CoreServer")]
    public class CoreServerTests
    {
        [Fact]
        public void TheRunnerBindsFromTheListThenTheSettingsThenTheDefault()
        {
            var list = new List<ConfigurationParameter>
            {
                new ConfigurationParameter { LibraryName = "other", ParameterName = "simulatorFile", ParameterValue = "not this" },
                new ConfigurationParameter { ParameterName = "simulatorFile", ParameterValue = "sim.txt" },
            };
            var settings = new NameValueCollection { { "simulatorFile", "not this either" }, { "enableHardwareRecording", "true" } };

            InitializationRunner.Run(new[] { typeof(RecordingFixture).Assembly }, list, "XtuService", settings);

            Assert.Equal(new object[] { "sim.txt", true, 7 }, RecordingFixture.Bound);
        }
    }
}
