/*
 * Runs MemoryTest and TestLinPac through a mocked launcher that forwards to the real
 * ProcessLaunchLibrary and records each started process. The tests can then verify the command
 * lines and wait for the programs to exit. Each test starts a run, polls TestState until it leaves
 * Running or 15 seconds pass, and then checks the final state, the recorded temperatures and the
 * throttle result.
 */
namespace XtuTests
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using BravaRex.Common.Interfaces;
    using MineMex.StressTesting;
    using Moq;
    using Xunit;

    // One class, so the two tests (which share TestLinPac's input file path) never overlap.
    public class StressTestTests
    {
        /// <summary>
        /// Each process the launcher started, reopened by its id, so WaitForExit can confirm that
        /// the program ended after completion or Cancel.
        /// </summary>
        private readonly List<Process> launched = new List<Process>();
        private readonly Mock<IProcessLaunchLibrary> launcher = new Mock<IProcessLaunchLibrary>();

        public StressTestTests()
        {
            // The mock accepts any path and arguments, performs the real launch, and still records
            // the call for Verify.
            this.launcher.Setup(l => l.LaunchDeelevatedProcess(It.IsAny<string>(), It.IsAny<string>()))
                .Returns((string path, string args) =>
                {
                    Process process = new ProcessLaunchLibrary().LaunchDeelevatedProcess(path, args);
                    this.launched.Add(Process.GetProcessById(process.Id));
                    return process;
                });
        }

        [Fact]
        public void MemoryTestRunsItsProgramUntilItsTimeIsUpOrItIsCancelled()
        {
            var test = new MemoryTest(this.launcher.Object);
            Assert.Equal("PerfTuneStressTest.exe", Path.GetFileName(test.TestExecutablePath));

            // A one-second run with no temperature or throttle readers is expected to reach
            // Completed on its own.
            test.Start(StressTestType.MemoryTest, TimeSpan.FromSeconds(1), null, null);
            WaitWhileRunning(test);
            Assert.Equal(StressTestState.Completed, test.TestState);
            Assert.True(this.launched.Last().WaitForExit(5000));

            // A one-minute run, with readers returning 42 and true, is cancelled partway through.
            test.Start(StressTestType.MemoryTest, TimeSpan.FromMinutes(1), () => 42m, () => true);
            Thread.Sleep(2000);
            Assert.Equal(StressTestState.Running, test.TestState);
            test.Cancel();
            // The state is checked straight after Cancel returns.
            Assert.Equal(StressTestState.Cancelled, test.TestState);
            Assert.True(this.launched.Last().WaitForExit(5000));

            // temperatures are read at most every 30 s, so once here; throttling stays seen
            Assert.Equal(new[] { 42m }, test.GetTemperatures());
            Assert.True(test.IsThrottlingDetected());
            // Both runs, one of a second and one of a minute, passed the same arguments, so the
            // duration does not appear in them.
            this.launcher.Verify(l => l.LaunchDeelevatedProcess(test.TestExecutablePath, "MEM 01:00:00 409600"), Times.Exactly(2));
        }

        [Fact]
        public void AStartedAgainTestKeepsOnlyItsOwnTemperatures()
        {
            var test = new MemoryTest(this.launcher.Object);
            test.Start(StressTestType.MemoryTest, TimeSpan.FromSeconds(1), () => 41m, null);
            WaitWhileRunning(test);
            // Cancel after a finished run leaves the state at Completed, as the asserts after the
            // second run show.
            test.Cancel();
            test.Start(StressTestType.MemoryTest, TimeSpan.FromSeconds(1), () => 42m, null);
            WaitWhileRunning(test);
            test.Cancel();
            Assert.Equal(StressTestState.Completed, test.TestState);
            // Only 42 remains, because restarting dropped the 41 that the first run read.
            Assert.Equal(new[] { 42m }, test.GetTemperatures());
        }

        [Fact]
        public void AThrottleReadThatThrowsFailsTheTest()
        {
            var test = new MemoryTest(this.launcher.Object);
            // The throttle reader throws, and the run is expected to end as Failed.
            test.Start(StressTestType.MemoryTest, TimeSpan.FromMinutes(1), null, () => throw new InvalidOperationException("no reading"));
            WaitWhileRunning(test);
            test.Cancel();
            Assert.Equal(StressTestState.Failed, test.TestState);
            Assert.True(this.launched.Last().WaitForExit(5000));
        }

        [Fact]
        public void TestLinPacRunsTheFoundProgramAndAMissingProgramFails()
        {
            var linpack = new TestLinPac(this.launcher.Object);
            linpack.Initialize();
            // Initialize locates the program, and only its file name is checked here.
            Assert.Equal("linpack_xeon64.exe", Path.GetFileName(linpack.TestExecutablePath));

            linpack.Start(StressTestType.CpuTestAVX2, TimeSpan.FromMinutes(1), null, null);
            WaitWhileRunning(linpack);
            linpack.Cancel();

            // Under Mono File.SetAccessControl throws while the input file is written, so the
            // program starts without it, exits, and the test ends failed.
            Assert.Equal(StressTestState.Failed, linpack.TestState);
            this.launcher.Verify(l => l.LaunchDeelevatedProcess(linpack.TestExecutablePath, string.Empty), Times.Once());
            // Starting the AVX2 variant sets MKL_ENABLE_INSTRUCTIONS to AVX2 in this process's
            // environment.
            Assert.Equal("AVX2", Environment.GetEnvironmentVariable("MKL_ENABLE_INSTRUCTIONS"));
            // The input file does not remain after the run.
            Assert.False(File.Exists(StressTestBase.linpack_input_file));

            string missing = Path.Combine(Path.GetTempPath(), "no-such-dir", "linpack_xeon64.exe");
            // The path points into a directory that does not exist, so Start fails without
            // launching, as the Never verify confirms.
            var absent = new TestLinPac(this.launcher.Object, missing);
            absent.Initialize();
            absent.Start(StressTestType.CpuTest, TimeSpan.FromMinutes(1), null, null);
            absent.Cancel();
            Assert.Equal(StressTestState.Failed, absent.TestState);
            this.launcher.Verify(l => l.LaunchDeelevatedProcess(missing, It.IsAny<string>()), Times.Never());
        }

        private static void WaitWhileRunning(StressTestBase test)
        {
            var timer = Stopwatch.StartNew();
            // The 15-second cap keeps a stuck test from blocking forever, and callers check
            // TestState afterwards.
            while (test.TestState == StressTestState.Running && timer.Elapsed < TimeSpan.FromSeconds(15))
            {
                Thread.Sleep(100);
            }
        }
    }
}
