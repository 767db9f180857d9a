/*
 * Drives a CoreServer as the service configures it, on a simulator file and a free port, and
 * reaches it through WCF channels over net.tcp or directly through its Tuning object. Each test
 * starts its own server in a using block, so the server is disposed when the test ends.
 * StartServer first deletes the saved performance settings unless told to keep them, and the
 * save-and-restore test relies on keeping them. Tests that write files or registry values for the
 * server to read remove them in finally blocks. CoreServerTests.WaitFor is used wherever a
 * condition settles only after some time.
 */
namespace XtuTests
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.ServiceModel;
    using System.Threading;
    using BravaRex.Common;
    using BravaRex.Core;
    using BravaRex.Core.Server;
    using BravaRex.XtuApplication;
    using BravaRex.XtuApplication.EvritraUtility;
    using Microsoft.Win32;
    using Moq;
    using Xunit;

    /// <summary>
    /// The server as the service drives it (Initialize with the service's configuration, Start),
    /// reached by WCF clients on its endpoints at a free port.
    /// </summary>
    [Collection("IoC")]
    public class ServiceTests
    {
        private readonly int port;

        public ServiceTests()
        {
            // Port 0 lets the system choose an unused port. The listener closes right away, and
            // only the number is kept for the server and the clients.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            this.port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
        }

        private CoreServer StartServer(bool keepSettings = false)
        {
            // Deleting PerformanceSettings.bin makes the server begin from the simulator's values
            // rather than settings a previous test saved.
            if (!keepSettings)
            {
                File.Delete(Path.Combine(FileSystemCommon.XtuDataDirectory, "PerformanceSettings.bin"));
            }

            var server = new CoreServer();
            server.Initialize(new List<ConfigurationParameter>
            {
                new ConfigurationParameter { ParameterName = "runningAsService", ParameterValue = true },
                new ConfigurationParameter { ParameterName = "simulatorFile", ParameterValue = "SmackoverBloomfield.txt" },
                new ConfigurationParameter { ParameterName = CoreServer.TcpPortSetting, ParameterValue = this.port },
            });
            server.Start();
            return server;
        }

        private T Client<T>(string name)
        {
            // The binding uses no security and an int.MaxValue receive limit, so large replies
            // such as the full control list are not rejected for size.
            var binding = new NetTcpBinding(SecurityMode.None) { MaxReceivedMessageSize = int.MaxValue };
            return new ChannelFactory<T>(binding, "net.tcp://localhost:" + this.port + "/ExtremeTuningUtility/" + name).CreateChannel();
        }

        [Fact]
        public void ATuningRoundTripOverTheEndpoint()
        {
            using (StartServer())
            {
                var tuning = this.Client<IXtuTuning>("Tuning");
                Assert.True(tuning.Connect());
                // Control 47 starts at 60 on the simulator, and the round trip below moves it to
                // 80.
                Assert.Contains(tuning.GetAllControls(), c => c.Id == 47 && c.ActiveValue == 60);

                List<XtuTuningProposalResult> delta;
                bool requiresReboot;
                // Proposing alone does not change ActiveValue. delta echoes the accepted value,
                // and requiresReboot reports whether applying needs a restart.
                Assert.True(tuning.ProposeChange(new List<XtuTuningProposal> { new XtuTuningProposal { Id = 47, Value = 80 } }, out delta, out requiresReboot));
                Assert.Contains(delta, r => r.Id == 47 && r.Value == 80);
                Assert.False(requiresReboot);

                Assert.True(tuning.ApplyChanges(false, 0));
                Assert.Equal(80, tuning.GetControl(47).ActiveValue);
            }
        }

        [Fact]
        public void TheServiceInformationAnswersKnownAndUnknownKeys()
        {
            using (StartServer())
            {
                var info = this.Client<IXtuServiceInfo>("ServiceInfo");
                var core = this.Client<IXtuCore>("Core");
                Assert.True(info.Connect());
                Assert.Equal(info.LookupItem("ServiceSessionId"), core.GetServiceSessionId());
                Assert.Equal(info.LookupItem("ServiceVersion"), core.GetServiceVersion());
                Assert.NotEmpty(core.GetServiceVersion());
                // An unknown key yields an empty string rather than an error.
                Assert.Equal(string.Empty, info.LookupItem("NoSuchKey"));
            }
        }

        [Fact]
        public void MonitoringOverTheEndpoint()
        {
            using (StartServer())
            {
                var monitoring = this.Client<IXtuMonitoring>("Monitoring");
                // The process id serves as the client id passed to Connect, Start and Stop.
                int client = Process.GetCurrentProcess().Id;
                Assert.True(monitoring.Connect(client));
                monitoring.Start(client);
                // Monitors 15 and 5 have values only after sampling begins, so the test waits for
                // both before reading.
                CoreServerTests.WaitFor(() => monitoring.MonitorIsReady(15) && monitoring.MonitorIsReady(5));
                Assert.Equal(133.33m, monitoring.GetValue(15));
                // The expected frequency is 20 times the monitor-15 value: 20 × 133.33 gives
                // 2666.60.
                Assert.Equal(20 * 133.33m, this.Client<IEvritraUtilConfig>("EvritraUtilConfig").GetCurrentCpuFrequency());
                monitoring.Stop(client);
                Assert.False(monitoring.IsRunning());
            }
        }

        [Fact]
        public void AnAppliedChangeReachesAConnectedClientAsAnEvent()
        {
            using (var server = StartServer())
            {
                var events = this.Client<IXtuEvents>("Events");
                Assert.True(events.Connect(1));
                // The first read is empty, so any event read later must come from the apply below.
                Assert.Equal(string.Empty, events.XtuEvents());

                CoreServerTests.Propose(server.Tuning, 47, 80);
                server.Tuning.ApplyChanges(false, 0);

                // Each event is returned once, so the next read is empty again.
                Assert.Equal("XtuTuningControlReset", events.XtuEvents());
                Assert.Equal(string.Empty, events.XtuEvents());
            }
        }

        [Fact]
        public void AppliedSettingsAreSavedAtStopAndRestoredAtTheNextStart()
        {
            using (var server = StartServer())
            {
                CoreServerTests.Propose(server.Tuning, 100, 30);
                Assert.True(server.Tuning.ApplyChanges(false, 0));
                // Stopping twice before Dispose must not throw. The settings saved by Stop are
                // what the next start restores.
                server.Stop();
                server.Stop();
            }

            // Passing true leaves PerformanceSettings.bin in place, so the new server loads the
            // value 30 applied above.
            using (var server = StartServer(true))
            {
                Assert.Equal(30, server.Tuning.GetControl(100).ActiveValue);
            }
        }

        [Fact]
        public void AResumeProposesAgainTheChangesPendingAtThatSuspend()
        {
            using (var server = StartServer())
            {
                // The cast to the concrete ServiceStateNotification exposes RaisePowerChange,
                // which the loop calls with true and then false to simulate the suspend and
                // resume.
                var power = (ServiceStateNotification)IoC.Resolve<IServiceStateNotification>();

                // The second pass is back at the boot values, so its suspend has nothing to roll back.
                foreach (var (ratio, limit) in new[] { (30m, 80m), (22m, 70m) })
                {
                    // Discarding first clears any proposals left over from the previous pass.
                    server.Tuning.DiscardChanges(out _);
                    CoreServerTests.Propose(server.Tuning, 100, ratio);
                    Assert.True(server.Tuning.ApplyChanges(false, 0));
                    CoreServerTests.Propose(server.Tuning, 47, limit);
                    power.RaisePowerChange(true);
                    power.RaisePowerChange(false);
                    // After the resume, the pending limit is proposed again rather than lost or
                    // applied.
                    Assert.Equal(limit, server.Tuning.GetControl(47).ProposedValue);
                }
            }
        }

        [Fact]
        public void OcProfileValuesAreReadAlikeUnderACommaCulture()
        {
            // CreateDirectory also returns a directory that already exists, and the finally block
            // deletes it with its contents.
            string evritra = Directory.CreateDirectory(Path.Combine(FileSystemCommon.XtuDataDirectory, "Evritra")).FullName;
            // The file defines a single level whose profile sets control 58 to the text 0.05,
            // written with a dot.
            File.WriteAllText(Path.Combine(evritra, "config.xml"), "<config><target match=\"\"><level number=\"1\"><profile><control id=\"58\" value=\"0.05\"/></profile>"
                + "<color code=\"0000FFh\"/></level></target></config>");
            var registry = new Mock<IRegistryAbstraction>();
            registry.Setup(r => r.DisableEvritraProfileCheck).Returns(true);
            var info = new Mock<IServiceInformation>();
            info.Setup(i => i.ProcessorBrandString).Returns("Bloomfield");
            // The culture is saved and switched to de-DE, whose decimal separator is a comma, so a
            // culture-sensitive parse would misread 0.05.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // GetProfile(1) must return level 1's single control with the value 0.05 despite
                // the comma culture.
                Assert.Equal(0.05m, new EvritraProfiles(registry.Object, info.Object).GetProfile(1).Single().ProposedValue);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                Directory.Delete(evritra, true);
            }
        }

        [Fact]
        public void TheSelectedOcProfileLevelIsAppliedAndReadBack()
        {
            // The utility's own debugging mode: support and the profiles from files in the data
            // directory, the OC button from a file.
            string evritra = Directory.CreateDirectory(Path.Combine(FileSystemCommon.XtuDataDirectory, "Evritra")).FullName;
            // sim.xml declares support and a maximum level of 2, which GetMaximumProfileLevel is
            // expected to report.
            File.WriteAllText(Path.Combine(evritra, "sim.xml"), "<sim><maximumProfile value=\"2\"/><systemIdentification supported=\"true\"/></sim>");
            File.WriteAllText(Path.Combine(evritra, "config.xml"), "<config><target match=\"\"><level number=\"1\"><profile/><color code=\"0000FFh\"/></level>"
                + "<level number=\"2\"><profile><control id=\"47\" value=\"80\"/></profile><color code=\"FF0000h\"/></level></target></config>");
            File.WriteAllText(Path.Combine(FileSystemCommon.XtuDataDirectory, "OcButtonToggle"), string.Empty);
            // CreateSubKey opens or creates the key under HKLM, which needs write access there,
            // and the finally block removes the whole key.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\BravaRex"))
            {
                key.SetValue("EvritraOcDebug", 1);
                key.SetValue("EvritraOcButtonDebug", 1);
                key.SetValue("DisableEvritraProfileCheck", 1);
            }

            try
            {
                using (var server = StartServer())
                {
                    var config = this.Client<IEvritraUtilConfig>("EvritraUtilConfig");
                    Assert.True(config.GetEvritraUtilitySupported());
                    Assert.Equal(2, config.GetMaximumProfileLevel());
                    // Overclocking becomes enabled only after some time, so the test waits for it
                    // before selecting a level.
                    CoreServerTests.WaitFor(() => config.GetOverclockingEnabled());

                    // Level 2's profile sets control 47 to 80, so selecting it should change that
                    // control's active value.
                    config.SetSelectedProfileLevel(2);

                    // Waits on the server: under Mono a client polling this in-process server can
                    // keep the pool from starting the queued level change.
                    CoreServerTests.WaitFor(() => server.Tuning.GetControl(47).ActiveValue == 80);
                    Assert.Equal(2, config.GetSelectedProfileLevel());
                }
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\BravaRex");
                File.Delete(Path.Combine(FileSystemCommon.XtuDataDirectory, "OcButtonToggle"));
                Directory.Delete(evritra, true);
            }
        }
    }
}
