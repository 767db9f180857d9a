namespace XtuTests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using BravaRex.Common;
    using BravaRex.Common.Privileges;
    using BravaRex.HardwareAccess;
    using BravaRex.HardwareAccessInterfaces;
    using BravaRex.HardwareServices;
    using BravaRex.XtuApplication;
    using Moq;
    using Xunit;

    /// <summary>
    /// The hardware access layer in the start-up chain (services on the sample file, this layer,
    /// the application), read through the application's tuning and monitoring.
    /// </summary>
    [Collection("IoC")]
    public class HardwareAccessTests
    {
        private static readonly string SampleFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SmackoverBloomfield.txt");

        [Fact]
        public void AppliedChangesReachTheMailboxAndTheFirmware()
        {
            ITuning tuning = Start(SampleFile);

            Assert.True(Apply(tuning, 100, 30));
            Assert.Equal(30m, tuning.GetTuningControlByID(100));
            Assert.Equal(30u, IoC.Resolve<IOcMailboxService>().ReadMailbox((byte)MailboxCommand.ReadRuntimeCommands, 1, 0));

            Assert.True(Apply(tuning, 19, 12));
            var settings = SmiHardwareSerialization.FromReadValues(IoC.Resolve<ISmiHardwareService>().ReadValues());
            Assert.Equal(3u, settings.Single(v => v.ControlId == 19).SettingValue);
        }

        [Fact]
        public void MonitoringReadsTheRatioTimesTheReferenceClockAndTheCoreTemperatures()
        {
            Start(SampleFile);
            IMonitoring monitoring = IoC.Resolve<IMonitoring>();
            monitoring.Start();
            try
            {
                for (int i = 0; i < 50 && !monitoring.CurrentValues.ContainsKey(7); i++)
                {
                    Thread.Sleep(100);
                }

                Assert.Equal(133.33m, monitoring.CurrentValues[15]);
                Assert.Equal(20 * 133.33m, monitoring.CurrentValues[6]);
                Assert.Equal(40m, monitoring.CurrentValues[7]);
                Assert.Equal(new uint[] { 6, 7, 8, 9, 10, 15 }, monitoring.AvailableControls.Select(v => v.MonitorId).OrderBy(v => v));
            }
            finally
            {
                monitoring.Stop();
            }
        }

        [Fact]
        public void WithoutASimulatorFileTheLayerStartsOnTheFallbackServices()
        {
            ServicesUnityInitializer.Initialize(false, null);
            HardwareAccessUnityInitializer.Initialize();

            Assert.Equal(ProcessorFamily.Unknown, IoC.Resolve<IPlatformInformation>().ProcessorFamily);
            Assert.Equal(3, IoC.TryResolveAll<IHardwareAccessDevice>().Count(v => v.GetType().Namespace == "BravaRex.HardwareAccess"));
            Assert.False(IoC.Resolve<IAcpiHwInit>().BiosSupported);
        }

        /// <summary>
        /// Runs the start-up chain in the runner's order and resolves the tuning.
        /// </summary>
        private static ITuning Start(string simulatorFile)
        {
            ServicesUnityInitializer.Initialize(false, simulatorFile);
            HardwareAccessUnityInitializer.Initialize();
            typeof(XtuTuning).Assembly.GetType("BravaRex.XtuApplication.ApplicationUnityInitializer").GetMethod("Initialize").Invoke(null, null);

            // What the server registers: the service state notifications and the privileges.
            IoC.RegisterInstance(Mock.Of<IServiceStateNotification>());
            var privilege = new Mock<IPrivilege>();
            privilege.Setup(v => v.Elevate(It.IsAny<IEnumerable<string>>())).Returns(Mock.Of<IDisposable>());
            IoC.RegisterInstance(privilege.Object);
            return IoC.Resolve<ITuning>();
        }

        private static bool Apply(ITuning tuning, uint controlId, decimal value)
        {
            Assert.True(tuning.ProposeChange(new[] { new TuningProposal { ControlId = controlId, ProposedValue = value } }, out _, out _));
            return tuning.ActivateChanges(false, 0);
        }
    }
}
