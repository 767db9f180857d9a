/*
 * Exercises ServicesUnityInitializer and the service classes. With the sample file the services
 * resolve to the simulator and its helpers; with none they resolve to null services and XML stubs.
 * The file-based tests read known values through each service and write some back, and the
 * recording test checks that recorders wrap the SMI and ACPI services. The remaining tests drive
 * single classes over Moq mocks of the driver or MSR service, or over a bare simulator: the ACPI
 * recorder, XmlSmiStub, PchWatchdogService, WatchdogAccess, OcMailboxService and
 * BasicSystemSimulator.
 */
namespace XtuTests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using BravaRex.Common;
    using BravaRex.HardwareServices;
    using BravaRex.HardwareServices.SystemSimulator;
    using Moq;
    using PlatformDetection;
    using Xunit;

    /// <summary>
    /// ServicesUnityInitializer as the service calls it, on the sample simulator file and on none.
    /// The container is process-wide, so these run in one collection.
    /// </summary>
    [Collection("IoC")]
    public class HardwareServicesTests
    {
        /// <summary>
        /// The sample file is looked up in the test binaries' base directory.
        /// </summary>
        private static readonly string SampleFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SmackoverBloomfield.txt");

        [Fact]
        public void WithTheSampleFileEverySimulatedServiceAnswersFromIt()
        {
            // False turns hardware recording off, so the container holds the simulator's services
            // directly.
            ServicesUnityInitializer.Initialize(false, SampleFile);

            var msr = IoC.Resolve<IMsrService>();
            Assert.IsType<BasicSystemSimulator>(msr);
            Assert.IsType<SimulatedSystemMethods>(IoC.Resolve<ISystemMethods>());
            Assert.Equal(ProcessorName.Bloomfield, IoC.Resolve<IPlatformDetect>().Processor);

            // MSR with the [MSR_OVERLOADS] bit 15 put into 0x1AC, CPUID leaf 1, and an MSR write.
            Assert.Equal(0x02F88410UL, msr.ReadRawMsr(0x1AC));
            Assert.Equal(0x000106A5U, msr.ReadCpuInfo(1)[0]);
            // A write returns 0, and the value written to 0x199 reads back.
            Assert.Equal(0U, msr.WriteRawMsr(0x199, 0x15));
            Assert.Equal(0x15UL, msr.ReadRawMsr(0x199));
            // The multi-core read takes a raw serialized MsrMultiCoreRead request and returns a
            // structure whose Affinity is checked.
            Assert.Equal(0xFFFFUL, msr.ReadRawMultiCoreMsr(StructSerializer.RawSerialize(new MsrMultiCoreRead { Msr0 = 0x198 })).Affinity);

            // ACPI control table, discrete values and a realtime read.
            var acpi = IoC.Resolve<IAcpiHardwareService>();
            acpi.GetAvailableControls(out uint error, out byte[] buffer);
            // The serialized control table decodes to exactly these five ids in this order.
            Assert.Equal(new uint[] { 1, 19, 20, 47, 48 }, AcpiHardwareSerialization.FromGetAvailableControls(buffer).Select(c => c.Id));
            acpi.GetSupportedDiscreteValues(20, out error, out buffer);
            Assert.Equal(new[] { 36, 44, 48 }, AcpiHardwareSerialization.FromGetSupportedDiscreteValues(buffer).Select(v => v.DisplayValue));
            Assert.Equal(13333U, AcpiHardwareSerialization.FromReadBiosSetting(acpi.Read(1, out error)).CurrentValue);

            // SMI: control 19 comes with its [SMI_OVERLOADS] value, and a write is read back.
            var smi = IoC.Resolve<ISmiHardwareService>();
            // Control 19's SMI value of 2 comes from the file's overrides, and the entry written
            // for control 20 shows up in the next ReadValues.
            Assert.Equal(2U, SmiHardwareSerialization.FromReadValues(smi.ReadValues()).Single(e => e.ControlId == 19).SettingValue);
            smi.WriteValues(SmiHardwareSerialization.ToReadValues(new[] { new SmiSettingEntry { ControlId = 20, SettingValue = 2 } }));
            Assert.Equal(2U, SmiHardwareSerialization.FromReadValues(smi.ReadValues()).Single(e => e.ControlId == 20).SettingValue);

            // Mailbox: a write with the write command is read back with the row's read command.
            var mailbox = IoC.Resolve<IOcMailboxService>();
            Assert.Equal(0U, mailbox.WriteMailbox(3, (byte)MailboxCommand.WriteRatioOffset, 0, 0));
            Assert.Equal(3U, mailbox.ReadMailbox(0x1A, 0, 0));

            var watchdog = IoC.Resolve<IWatchdogService>();
            Assert.True(watchdog.IsEnabled);
            // The watchdog reports itself enabled with a maximum timeout of 600 seconds.
            Assert.Equal(TimeSpan.FromSeconds(600), watchdog.MaximumTimeoutPeriod);

            var monitors = IoC.Resolve<IAcpiMonitoringService>();
            Assert.Equal(1000U, monitors.GetSamplingPeriod());
            Assert.Equal(1200U, AcpiHardwareSerialization.FromGetMonitorData(monitors.GetVoltageSensorData()).Single().CurrentValue);
            // The temperature is checked only against the range 35 to 59.
            Assert.InRange(AcpiHardwareSerialization.FromGetMonitorData(monitors.GetTemperatureSensorData()).Single().CurrentValue, 35U, 59U);

            // ICC: the supported frequencies within the BCLK range, and a runtime change.
            var icc = IoC.Resolve<IIccHardwareService>();
            var bclk = icc.GetClockId(IccClockUsage.BCLK).Single();
            // Only the frequencies inside the BCLK range are listed, and a runtime setting of 150
            // MHz is read back.
            Assert.Equal(new ulong[] { 133330000, 150000000, 166660000, 200000000 }, icc.GetClockFrequencies(bclk));
            icc.SetRuntimeClockSetting(bclk, 150000000);
            Assert.Equal(150000000UL, icc.ReadRuntimeClockSetting(bclk));

            Assert.Equal(8U, IoC.Resolve<IMchBarService>().ReadMchBarOffset(MchBarOffset.MemoryFrequency, 4));
            Assert.Equal(0x410UL, IoC.Resolve<IPciHardwareService>().ReadPciData(PciAddress.TurboPowerLimit));
        }

        [Fact]
        public void WithRecordingTheSmiAndAcpiCallsPassThroughTheRecorders()
        {
            // True turns recording on, so the SMI and ACPI services resolve to recorders that log
            // each call.
            ServicesUnityInitializer.Initialize(true, SampleFile);

            IoC.Resolve<ISmiHardwareService>().ReadValues();
            IoC.Resolve<IAcpiHardwareService>().GetAvailableControls(out uint error, out byte[] buffer);

            Assert.Equal(SmiMethodCallType.ReadValues, IoC.Resolve<ISmiHardwareRecording>().SmiHardwareRecord.Last().MethodCall);
            // Assert.Same requires the recorded return value to be the very buffer handed back to
            // the caller.
            Assert.Same(buffer, IoC.Resolve<IAcpiHardwareRecording>().AcpiHardwareRecord.Last().ReturnValue);
        }

        [Fact]
        public void TheAcpiRecorderKeepsTheErrorCodesOfWritesAndAddressQueries()
        {
            var acpi = new Mock<IAcpiHardwareService>();
            uint error = 7, address = 0x1000;
            // Moq hands back the out values captured at setup, so both calls report error 7.
            acpi.Setup(a => a.Write(1, 2, out error)).Returns(7U);
            acpi.Setup(a => a.GetSmiPhysicalAddress(out error, out address));
            var recorder = new AcpiHardwareSvcRecorder(acpi.Object);

            recorder.Write(1, 2, out error);
            recorder.GetSmiPhysicalAddress(out error, out address);

            // The recorder must store the error code returned through the out parameter for both
            // the write and the address query.
            Assert.Equal(new uint[] { 7, 7 }, recorder.AcpiHardwareRecord.Select(r => r.ErrorCode));
        }

        [Fact]
        public void SmiValuesCarryTheDefaultHeader()
        {
            // Even an empty entry list produces a buffer that starts with a header at offset 0.
            var header = StructSerializer.RawDeserialize<SmiSettingsHeader>(SmiHardwareSerialization.ToReadValues(new SmiSettingEntry[0]), 0);
            Assert.Equal(SmiHardwareSerialization.GetBiosSettingHeader().Signature, header.Signature);
            Assert.Equal(2, header.MajorRevision);
        }

        [Fact]
        public void TheXmlSmiStubKeepsWrittenValuesInItsFileAndInMemory()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "<ActiveValues><Entry ControlId=\"19\" SettingValue=\"2\" /></ActiveValues>");
            // The stub loads the file, which already holds control 19 at 2.
            var stub = new XmlSmiStub(file);

            stub.WriteValues(SmiHardwareSerialization.ToReadValues(new[] { new SmiSettingEntry { ControlId = 20, SettingValue = 3 } }));

            Assert.Equal(3U, SmiHardwareSerialization.FromReadValues(stub.ReadValues()).Single(e => e.ControlId == 20).SettingValue);
            // A second stub on the same file finds the written control 20 ahead of the existing
            // 19, so the write reached the file as well as memory.
            Assert.Equal(new uint[] { 20, 19 }, SmiHardwareSerialization.FromReadValues(new XmlSmiStub(file).ReadValues()).Select(e => e.ControlId));
        }

        [Fact]
        public void AWatchdogLockThatCouldNotBeAcquiredIsNotKept()
        {
            var driver = new Mock<IDriverWrapper>();
            ulong key = 7;
            int acquires = 0;
            // The lock call returns 1 the first time and 0 afterwards, and counts each attempt.
            driver.Setup(d => d.DeviceIoControl(It.IsAny<uint>(), out key)).Returns(() => acquires++ == 0 ? 1L : 0L);
            var watchdog = new PchWatchdogService(driver.Object);

            Assert.False(watchdog.IsRunning);
            watchdog.Stop();

            // Two attempts mean Stop tried the lock again instead of treating the first one as
            // held.
            Assert.Equal(2, acquires);
        }

        [Fact]
        public void TheWatchdogIsArmedForTheLongestTimeoutTheDriverTakes()
        {
            var driver = new Mock<IDriverWrapper>();
            driver.Setup(d => d.IsValid).Returns(true);
            ulong key = 7;
            driver.Setup(d => d.DeviceIoControl(It.IsAny<uint>(), out key)).Returns(0L);
            // The capabilities query returns a timeout range of 5 to 600 with a resolution of 1.
            var capabilities = new IccWdtCapabilitiesStruct { MinimumTimeoutPeriod = 5, MaximumTimeoutPeriod = 600, TimeoutResolution = 1 };
            driver.Setup(d => d.DeviceIoControl(It.IsAny<uint>(), It.IsAny<object>(), out capabilities)).Returns(0L);

            new BravaRex.HardwareAccess.WatchdogAccess(new PchWatchdogService(driver.Object)).StartWatchdogTimer();

            // With a maximum of 600 and a resolution of 1, the countdown sent with
            // reload-and-start must be 599.
            driver.Verify(d => d.DeviceIoControl(It.IsAny<uint>(), It.Is<object>(o => o is IccWdtReloadAndStartStruct && ((IccWdtReloadAndStartStruct)o).CountdownVal == 599)));
        }

        [Fact]
        public void AWatchdogStopWhoseLockFailsReportsIt()
        {
            var driver = new Mock<IDriverWrapper>();
            ulong key;
            // Every lock attempt throws.
            driver.Setup(d => d.DeviceIoControl(It.IsAny<uint>(), out key)).Throws(new DriverAccessException("busy"));

            // Stop lets the driver exception through.
            Assert.Throws<DriverAccessException>(() => new PchWatchdogService(driver.Object).Stop());
        }

        [Fact]
        public void AMailboxReadThatFailsGivesNoData()
        {
            var msr = new Mock<IMsrService>();
            // 0x0000000100001234 carries 1 in its upper 32 bits and 0x1234 in its lower 32 bits.
            msr.Setup(m => m.ReadRawMsr(0x150)).Returns(0x0000000100001234UL);
            var mailbox = new OcMailboxService(null, msr.Object);

            Assert.Equal(0U, mailbox.ReadMailbox(0x1A, 0, 0));
            // With a nonzero upper half, the data read gives 0 while the completion-code read
            // gives that upper half, 1.
            Assert.Equal(1U, mailbox.ReadMailboxForCompletionCode(0x1A, 0, 0));
        }

        [Fact]
        public void TheMailboxWaitsForACommandThatRunsAFewMilliseconds()
        {
            var msr = new Mock<IMsrService>();
            var busy = new Stopwatch();
            // The write starts the stopwatch; reads return bit 63 set for the first 3 ms and
            // 0x1234 after that.
            msr.Setup(m => m.WriteRawMsr(0x150, It.IsAny<ulong>())).Callback(() => busy.Start()).Returns(0U);
            msr.Setup(m => m.ReadRawMsr(0x150)).Returns(() => busy.IsRunning && busy.ElapsedMilliseconds < 3 ? 1UL << 63 : 0x1234UL);

            // ReadMailbox keeps polling while bit 63 is set, so it returns 0x1234 once the busy
            // period ends.
            Assert.Equal(0x1234U, new OcMailboxService(null, msr.Object).ReadMailbox(0x1A, 0, 0));
        }

        [Fact]
        public void WithoutAFileTheNullAndStubServicesAreRegistered()
        {
            // Without a file, each service falls back to a null service, an XML stub or the
            // system's own classes.
            ServicesUnityInitializer.Initialize(false, null);

            Assert.IsType<NullMsrService>(IoC.Resolve<IMsrService>());
            Assert.IsType<NullOcMailboxService>(IoC.Resolve<IOcMailboxService>());
            Assert.IsType<XmlSmiStub>(IoC.Resolve<ISmiHardwareService>());
            Assert.IsType<XmlAcpiStub>(IoC.Resolve<IAcpiHardwareService>());
            Assert.IsType<XmlAcpiStub>(IoC.Resolve<IAcpiMonitoringService>());
            Assert.IsType<NullWatchdogService>(IoC.Resolve<IWatchdogService>());
            Assert.IsType<NullMchbarService>(IoC.Resolve<IMchBarService>());
            Assert.IsType<NullPciService>(IoC.Resolve<IPciHardwareService>());
            Assert.IsType<SystemMethods>(IoC.Resolve<ISystemMethods>());
            Assert.IsType<PlatformDetect>(IoC.Resolve<IPlatformDetect>());
        }

        [Fact]
        public void TheSimulatorAnswersUnknownRequestsWithItsErrorCodes()
        {
            var simulator = new BasicSystemSimulator();
            simulator.SelfTest();

            // Each kind of bad request has its own code: an unknown MSR write gives 0x0FFFFFFF, an
            // unknown mailbox command 0xFE, and a known write command given parameter 5 gives
            // 0xFF.
            Assert.Equal(0UL, simulator.ReadRawMsr(0x123));
            Assert.Equal(0x0FFFFFFFU, simulator.WriteRawMsr(0x123, 1));
            Assert.Equal(0xFEU, simulator.WriteMailbox(1, 0x77, 0, 0));
            Assert.Equal(0xFFU, simulator.WriteMailbox(1, (byte)MailboxCommand.WriteRatioOffset, 5, 0));
            simulator.GetSupportedDiscreteValues(99, out uint error, out byte[] buffer);
            // Asking for the discrete values of unknown control 99 sets the error out parameter to
            // 1.
            Assert.Equal(1U, error);
        }

        [Fact]
        public void TheSimulatorWritesAnMchBarOffsetOfFourBytesWhole()
        {
            var simulator = new BasicSystemSimulator();
            simulator.SelfTest();

            // Writing 0x1234 with a size of 4 stores all four bytes, so the 4-byte read returns
            // the same value.
            simulator.WriteMchBarOffset(MchBarOffset.MemoryFrequency, 0x1234, 4);
            Assert.Equal(0x1234U, simulator.ReadMchBarOffset(MchBarOffset.MemoryFrequency, 4));
        }

        [Fact]
        public void WithoutAPlatformSectionTheSimulatorHasNoGt4()
        {
            var simulator = new BasicSystemSimulator();
            // The loaded text holds only an MCHBAROFFSET section with one row mapping offset 1 to
            // 8, and no platform section.
            simulator.Load("[MCHBAROFFSET]" + Environment.NewLine + "OffsetId,DataValue" + Environment.NewLine + "1,8");

            Assert.False(simulator.IsGt4Enable);
        }
    }
}
