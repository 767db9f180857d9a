/*
 * Tests the server's start-up chain and its tuning and monitoring contracts on the sample
 * simulator file. DirectServer starts a CoreServer in this process after deleting saved
 * performance settings, so each server begins from the file's values. Propose and WaitFor wrap the
 * proposal call and a polling wait. Other tests build ProposableTuningControl sets by hand and run
 * them through the internal dependency resolution or the derived-control update with mocked
 * platform data, checking how one proposal moves other controls. RecordingFixture captures what
 * InitializationRunner binds to a method's parameters.
 */
namespace XtuTests
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using BravaRex.Common;
    using BravaRex.Core;
    using BravaRex.Core.Server;
    using BravaRex.HardwareAccess;
    using BravaRex.HardwareAccessInterfaces;
    using BravaRex.HardwareServices;
    using BravaRex.XtuApplication;
    using Moq;
    using Xunit;

    /// <summary>
    /// Records the values the initialization runner binds; the server's own chain runs it too.
    /// </summary>
    [InitializationFixture]
    public static class RecordingFixture
    {
        /// <summary>
        /// Holds the last bound arguments in parameter order; each run overwrites it.
        /// </summary>
        public static object[] Bound;

        [InitializationMethod]
        public static void Initialize(string simulatorFile, bool enableHardwareRecording, int interval = 7)
        {
            // The interval default of 7 shows whether the runner fell back to the parameter's own
            // default.
            Bound = new object[] { simulatorFile, enableHardwareRecording, interval };
        }
    }

    /// <summary>
    /// The start-up chain on the sample simulator file, through the server's contract objects.
    /// The servers share the process's container, so these tests run with its other users, one at a time.
    /// </summary>
    [Collection("IoC")]
    public class CoreServerTests
    {
        /// <summary>
        /// Starts a server in this process on the sample file, without settings saved before.
        /// </summary>
        internal static CoreServer DirectServer()
        {
            // Deleting the saved settings keeps values applied by an earlier test from being
            // restored at start-up, so controls begin at the sample file's values.
            File.Delete(Path.Combine(FileSystemCommon.XtuDataDirectory, "PerformanceSettings.bin"));
            var server = new CoreServer();
            // Callers dispose the server in a using block, so each test tears its server down
            // before the next one starts.
            server.DirectInitialize("XtuTests", "SmackoverBloomfield.txt", AppDomain.CurrentDomain.BaseDirectory);
            return server;
        }

        internal static List<XtuTuningProposalResult> Propose(IXtuTuning tuning, uint id, decimal value, bool accepted = true)
        {
            List<XtuTuningProposalResult> delta;
            bool requiresReboot;
            // The return is compared with accepted so a caller can assert a refusal; the tests
            // search delta for dependent controls, and requiresReboot is not checked.
            Assert.Equal(accepted, tuning.ProposeChange(new List<XtuTuningProposal> { new XtuTuningProposal { Id = id, Value = value } }, out delta, out requiresReboot));
            return delta;
        }

        internal static void WaitFor(Func<bool> condition)
        {
            // Polls up to 300 times at 100 ms, about 30 seconds, and stops early once the
            // condition holds.
            for (int i = 0; i < 300 && !condition(); i++)
            {
                Thread.Sleep(100);
            }

            // The condition is evaluated once more, so a timeout fails the test instead of passing
            // silently.
            Assert.True(condition());
        }

        [Fact]
        public void TheRunnerBindsFromTheListThenTheSettingsThenTheDefault()
        {
            var list = new List<ConfigurationParameter>
            {
                new ConfigurationParameter { LibraryName = "other", ParameterName = "simulatorFile", ParameterValue = "not this" },
                new ConfigurationParameter { ParameterName = "simulatorFile", ParameterValue = "sim.txt" },
            };
            // The settings also name simulatorFile, but the list takes precedence.
            // enableHardwareRecording appears only in the settings, and interval appears nowhere.
            var settings = new NameValueCollection { { "simulatorFile", "not this either" }, { "enableHardwareRecording", "true" } };

            InitializationRunner.Run(new[] { typeof(RecordingFixture).Assembly }, list, "XtuService", settings);

            // The entry tagged for another library is skipped, the untagged entry supplies
            // sim.txt, the setting string true is converted to the bool parameter, and interval
            // keeps its default of 7.
            Assert.Equal(new object[] { "sim.txt", true, 7 }, RecordingFixture.Bound);
        }

        [Fact]
        public void TheControlsCarryTheFilesValues()
        {
            using (var server = DirectServer())
            {
                XtuTuningControl memoryRatio = server.Tuning.GetAllControls().Single(c => c.Id == 19);

                // Active, proposed and boot values read 10 while the default reads 8, so each
                // field is taken from the file separately.
                Assert.Equal(new[] { 8m, 10m, 10m, 10m }, new[] { memoryRatio.DefaultValue, memoryRatio.ActiveValue, memoryRatio.ProposedValue, memoryRatio.BootValue });
                Assert.Equal(new[] { 6m, 8m, 10m, 12m }, memoryRatio.SupportedValues);
                Assert.True(memoryRatio.RequiresReboot);
                // GetControlIds must list the same ids in the same order as GetAllControls.
                Assert.Equal(server.Tuning.GetAllControls().Select(c => c.Id), server.Tuning.GetControlIds());
            }
        }

        [Fact]
        public void AProposalBringsItsDependentControlAlongAndIsDiscarded()
        {
            using (var server = DirectServer())
            {
                // The long package power limit may not fall below the short one, which follows it down.
                List<XtuTuningProposalResult> delta = Propose(server.Tuning, 48, 50);
                Assert.Equal(50, delta.Single(r => r.Id == 47).Value);
                Assert.Equal(50, server.Tuning.GetControl(47).ProposedValue);

                List<XtuTuningProposalResult> discarded;
                // Discarding reports the values each control returns to, so 47 comes back at 60.
                server.Tuning.DiscardChanges(out discarded);

                Assert.Contains(discarded, r => r.Id == 47 && r.Value == 60);
                Assert.Equal(60, server.Tuning.GetControl(47).ProposedValue);
            }
        }

        [Fact]
        public void AValueOutsideTheSupportedListIsRefused()
        {
            using (var server = DirectServer())
            {
                // 7 is not among 6, 8, 10 and 12, so the proposal is refused, no results come back
                // and the proposed value stays at 10.
                Assert.Empty(Propose(server.Tuning, 19, 7, false));
                Assert.Equal(10, server.Tuning.GetControl(19).ProposedValue);
            }
        }

        [Fact]
        public void WithFrequencyRangesOffARaisedRatioLiftsTheRatioOfFewerActiveCores()
        {
            // Both turbo ratios start at 40, and only the second is proposed at 45.
            ProposableTuningControl[] ratios = { Control(ControlIdHelper.CoreMaxTurboRatio[0], 40), Control(ControlIdHelper.CoreMaxTurboRatio[1], 40) };
            ratios[1].Proposed = 45;

            // Only ratios[1] is passed as a proposal; the resolution changes the state objects in
            // place, which is why ratios[0] can be read afterwards.
            Resolve(ProcessorFamily.Processor, true, ratios.Append(Control((uint)TuningControlId.EnableSpecifyFrequencyRanges, 0)), ratios[1]);

            // The first ratio is lifted from 40 to match the proposed 45.
            Assert.Equal(45, ratios[0].Proposed);
        }

        [Fact]
        public void WithoutOverclockingAVoltageTargetGoesBackToItsDefaultAndIsLocked()
        {
            var target = Control((uint)TuningControlId.CoreVoltageTarget, 1.2m);
            // The target is proposed at 1.2 but its default is 1, so with overclocking off it must
            // fall back to 1 and be disabled.
            target.Default = 1;

            Resolve(ProcessorFamily.HaswellProcessor, false, new[] { target });

            Assert.Equal(new object[] { 1m, false }, new object[] { target.Proposed, target.Enabled });
        }

        [Fact]
        public void AVoltageProposalReachesTheControlsOnItsVoltageRegulatorOnly()
        {
            var core = Control((uint)TuningControlId.CoreVoltageTarget, 1);
            var ring = Control((uint)TuningControlId.RingVoltageTarget, 1);
            var agent = Control((uint)TuningControlId.SystemAgentVoltageTarget, 1.2m);
            core.Proposed = 1.1m;

            // A proposal that is no voltage control comes first; the system agent has its own regulator.
            Resolve(ProcessorFamily.BroadwellProcessor, true, new[] { core, ring, agent, Control(47, 60) }, Control(47, 60), core);
            Assert.Equal(new[] { 1.1m, 1.2m }, new[] { ring.Proposed, agent.Proposed });

            // With core and ring reset to 1 and core proposed at 1, nothing moves and the system
            // agent still stays at 1.2.
            core.Proposed = ring.Proposed = 1;
            Resolve(ProcessorFamily.BroadwellProcessor, true, new[] { core, ring, agent }, core);
            Assert.Equal(new[] { 1m, 1m, 1.2m }, new[] { core.Proposed, ring.Proposed, agent.Proposed });
        }

        [Fact]
        public void APendingXmpProfileWithoutXmpDataKeepsTheActiveMemoryFrequency()
        {
            var xmp = Control(64, 0);
            xmp.Proposed = 2;
            var platform = new Mock<IPlatformInformation>();
            platform.Setup(p => p.ProcessorFamily).Returns(ProcessorFamily.Processor);

            // The derived control with id 0xD0000001 is built from controls 1 and 19 and the
            // pending XMP control 64; no XMP data is passed, so its proposed value must equal its
            // active one.
            var frequency = new DerivedControls().UpdateDerivedControls(new[] { Control(1, 1), Control(19, 10), xmp }, null, platform.Object).Single(c => c.ControlId == 0xD0000001);

            Assert.Equal(frequency.Active, frequency.Proposed);
        }

        [Fact]
        public void AppliedValuesReachTheSimulatorAndAForcedApplyReboots()
        {
            using (var server = DirectServer())
            {
                // The simulator's system methods count reboot requests instead of rebooting.
                var system = (SimulatedSystemMethods)IoC.Resolve<ISystemMethods>();
                Propose(server.Tuning, 100, 30);
                // An unforced apply writes 30 without a reboot request; the forced apply below
                // raises the count from 0 to 1.
                Assert.True(server.Tuning.ApplyChanges(false, 0));
                Assert.Equal(30, server.Tuning.GetTuningControlByID(100));
                Assert.Equal(0, system.RebootRequests);

                Assert.True(server.Tuning.ApplyChanges(true, 0));
                Assert.Equal(1, system.RebootRequests);
            }
        }

        [Fact]
        public void TheProcessorFamilyAndTheXmpProfileComeFromTheFile()
        {
            using (var server = DirectServer())
            {
                Assert.Equal((int)ProcessorFamily.Processor, server.Tuning.GetProcessorFamily());
                // The sample file holds one XMP profile with one entry, which sets control 19 to
                // 8.
                var profile = server.Tuning.GetXmpProfiles().Single().Single();
                Assert.Equal(new[] { 19m, 8m }, new[] { profile.Id, profile.Value });
                Assert.Empty(server.Tuning.GetDrives());
            }
        }

        [Fact]
        public void MonitoringRunsWhileAClientProcessWantsIt()
        {
            using (var server = DirectServer())
            {
                // Two client ids start monitoring. It stays on after client 1 stops and ends only
                // when client 2 stops too.
                server.Monitoring.Start(1);
                server.Monitoring.Start(2);
                // Monitor 15 may need a sampling period before it is ready, hence the polling
                // wait.
                WaitFor(() => server.Monitoring.MonitorIsReady(15));
                Assert.Equal(133.33m, server.Monitoring.GetValue(15));
                Assert.Contains(server.Monitoring.GetMonitorIds(), m => m.Id == 15 && m.Maximum == 200);

                server.Monitoring.Stop(1);
                Assert.True(server.Monitoring.IsRunning());
                server.Monitoring.Stop(2);
                Assert.False(server.Monitoring.IsRunning());
            }
        }

        [Fact]
        public void TheCurrentValuesCanBeReadWhileMonitoringRuns()
        {
            using (var server = DirectServer())
            {
                server.Monitoring.Start(1);
                IMonitoring monitoring = IoC.Resolve<IMonitoring>();
                var values = new List<KeyValuePair<uint, decimal>>();
                // Reads CurrentValues in a tight loop for three seconds while the monitoring
                // thread updates it, so reads are exercised concurrently with updates. Negative
                // values are filtered out, and only the last snapshot is kept.
                for (var watch = System.Diagnostics.Stopwatch.StartNew(); watch.ElapsedMilliseconds < 3000;)
                {
                    values = monitoring.CurrentValues.Where(v => v.Value >= 0).ToList();
                }

                Assert.Contains(values, v => v.Key == 15);
                server.Monitoring.Stop(1);
            }
        }

        [Fact]
        public void AMonitorServiceThatFailsToStartLeavesMonitoringStoppedAndDisposeStopsIt()
        {
            var service = new Mock<IHardwareMonitorAccess>();
            service.Setup(s => s.AvailableMonitors).Returns(new HardwareMonitorData[0]);
            // The first StartMonitors call throws and the second succeeds, so one service object
            // covers both outcomes.
            service.SetupSequence(s => s.StartMonitors()).Throws(new InvalidOperationException()).Pass();
            var monitoring = new XtuMonitoring(new Mock<IServiceStateNotification>().Object, new Mock<ITuning>().Object);
            monitoring.Initialize(new[] { service.Object });

            // The exception does not escape Start; monitoring just stays stopped.
            monitoring.Start();
            Assert.False(monitoring.IsRunning);

            monitoring.Start();
            Assert.True(monitoring.IsRunning);
            // Dispose stops monitoring that is running.
            monitoring.Dispose();
            Assert.False(monitoring.IsRunning);
        }

        [Fact]
        public void AGraphicsDriverResetRestoresTheGraphicsControls()
        {
            using (var server = DirectServer())
            {
                // Control 100 is moved from its file value to 30 and applied, so the reset has
                // something to restore.
                Propose(server.Tuning, 100, 30);
                Assert.True(server.Tuning.ApplyChanges(false, 0));

                // The watchers of the servers started before share the event and may clear it
                // first, so it is signalled until this server's agent has acted.
                using (var reset = new EventWaitHandle(false, EventResetMode.ManualReset, "XtuGraphicsDriverReset"))
                {
                    // Set returns true, so each poll signals the event and then checks whether
                    // control 100 is back at 22.
                    WaitFor(() => reset.Set() && server.Tuning.GetControl(100).ActiveValue == 22);
                }
            }
        }

        private static ProposableTuningControl Control(uint id, decimal value)
        {
            // Every value field starts equal, and the supported values are 30 through 59, so a
            // test can set Proposed on top before resolving.
            return new ProposableTuningControl { ControlId = id, Active = value, Proposed = value, Default = value, AtBoot = value, Settable = true, SupportedValues = Enumerable.Range(30, 30).Select(v => (decimal)v).ToList() };
        }

        private static void Resolve(ProcessorFamily family, bool overclocking, IEnumerable<ProposableTuningControl> state, params ProposableTuningControl[] proposed)
        {
            var platform = new Mock<IPlatformInformation>();
            platform.Setup(p => p.ProcessorFamily).Returns(family);
            // Four physical cores, overclocking as given, and EIST and turbo both on;
            // ProcessorConstants holds the type's defaults.
            platform.Setup(p => p.NumPhysicalCpuCores).Returns(4);
            platform.Setup(p => p.ProcessorConstants).Returns(new ProcessorConstants());
            platform.Setup(p => p.OverclockingIsEnabled).Returns(overclocking);
            platform.Setup(p => p.EistIsEnabled).Returns(true);
            platform.Setup(p => p.TurboIsEnabled).Returns(true);
            var mailbox = new Mock<IOcMailboxAccess>();
            // The mailbox answers 1 for the system agent ratio offset query; other reads get 0
            // from the loose mock.
            mailbox.Setup(m => m.ReadMailboxValue((uint)MailboxCommand.SystemAgentRatioOffsetBeforeLogicVoltageId)).Returns(1u);
            // DependencyResolution is internal, so it is built by reflection with the platform,
            // MSR, platform detection and mailbox arguments in constructor order.
            var resolution = (IDependencyResolution)Activator.CreateInstance(
                typeof(DerivedControls).Assembly.GetType("BravaRex.XtuApplication.DependencyResolution"),
                platform.Object, new Mock<IMsrAccess>().Object, new Mock<PlatformDetection.IPlatformDetect>().Object, mailbox.Object);
            // Proposals are taken from each passed control's current Proposed value. The state
            // list holds the same objects, so changes made by the resolution are visible to the
            // caller.
            resolution.ResolveDependencies(state.ToList(), proposed.Select(c => new TuningProposal { ControlId = c.ControlId, ProposedValue = c.Proposed }).ToList());
        }
    }
}
