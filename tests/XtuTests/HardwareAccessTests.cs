/*
 * Starts the server on the sample simulator file and reaches tuning and monitoring through the
 * container. It checks that applied values land in the simulated mailbox and firmware settings,
 * and that the monitors report values within their ranges. One test instead builds the service and
 * hardware-access layers with no simulator file and checks the fallback platform.
 */
namespace XtuTests
{
    using System.Linq;
    using System.Threading;
    using BravaRex.Common;
    using BravaRex.HardwareAccess;
    using BravaRex.HardwareAccessInterfaces;
    using BravaRex.HardwareServices;
    using BravaRex.XtuApplication;
    using Xunit;

    /// <summary>
    /// The hardware access layer in the server's start-up chain on the sample file, read through the
    /// application's tuning and monitoring.
    /// </summary>
    [Collection("IoC")]
    public class HardwareAccessTests
    {
        [Fact]
        public void AppliedChangesReachTheMailboxAndTheFirmware()
        {
            using (CoreServerTests.DirectServer())
            {
                ITuning tuning = IoC.Resolve<ITuning>();
                // Apply proposes through ITuning and activates at once without forcing a reboot.
                Assert.True(Apply(tuning, 100, 30));
                Assert.Equal(30m, tuning.GetTuningControlByID(100));
                // The simulator keeps the written ratio, so reading the runtime commands returns
                // 30.
                Assert.Equal(30u, IoC.Resolve<IOcMailboxService>().ReadMailbox((byte)MailboxCommand.ReadRuntimeCommands, 1, 0));

                Assert.True(Apply(tuning, 19, 12));
                var settings = SmiHardwareSerialization.FromReadValues(IoC.Resolve<ISmiHardwareService>().ReadValues());
                // 12 sits at zero-based position 3 of control 19's supported values 6, 8, 10 and
                // 12, and 3 is what the SMI entry is expected to hold.
                Assert.Equal(3u, settings.Single(v => v.ControlId == 19).SettingValue);
            }
        }

        [Fact]
        public void MonitoringReadsTheCoreFrequencyAndTheCoreTemperaturesInsideTheirRanges()
        {
            using (CoreServerTests.DirectServer())
            {
                IMonitoring monitoring = IoC.Resolve<IMonitoring>();
                monitoring.Start();
                // Waits up to 50 polls of 100 ms, about five seconds, until every available
                // monitor has a current value. Unlike WaitFor it does not fail on timeout and
                // leaves that to the asserts below.
                for (int i = 0; i < 50 && !monitoring.AvailableControls.All(v => monitoring.CurrentValues.ContainsKey(v.MonitorId)); i++)
                {
                    Thread.Sleep(100);
                }

                Assert.Equal(133.33m, monitoring.CurrentValues[15]);
                // Monitor 5 is expected to read 20 times monitor 15, that is 2666.6.
                Assert.Equal(20 * 133.33m, monitoring.CurrentValues[5]);
                Assert.Equal(40m, monitoring.CurrentValues[7]);
                Assert.Equal(new uint[] { 5, 7, 8, 9, 10, 15 }, monitoring.AvailableControls.Select(v => v.MonitorId).OrderBy(v => v));
                // Each reading must lie between its monitor's own minimum and maximum.
                Assert.All(monitoring.AvailableControls, v => Assert.InRange(monitoring.CurrentValues[v.MonitorId], v.Minimum, v.Maximum));
            }
        }

        [Fact]
        public void WithoutASimulatorFileTheLayerStartsOnTheFallbackServices()
        {
            // A null file selects the fallback services, and the hardware-access layer is then
            // built on them.
            ServicesUnityInitializer.Initialize(false, null);
            HardwareAccessUnityInitializer.Initialize();

            Assert.Equal(ProcessorFamily.Unknown, IoC.Resolve<IPlatformInformation>().ProcessorFamily);
            // Exactly three registered devices come from the hardware-access namespace itself.
            Assert.Equal(3, IoC.TryResolveAll<IHardwareAccessDevice>().Count(v => v.GetType().Namespace == "BravaRex.HardwareAccess"));
            Assert.False(IoC.Resolve<IAcpiHwInit>().BiosSupported);
        }

        private static bool Apply(ITuning tuning, uint controlId, decimal value)
        {
            // The proposal results and the reboot flag are discarded; only acceptance is asserted.
            Assert.True(tuning.ProposeChange(new[] { new TuningProposal { ControlId = controlId, ProposedValue = value } }, out _, out _));
            return tuning.ActivateChanges(false, 0);
        }
    }
}
