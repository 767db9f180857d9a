/*
 * Lazily creates a shared workload object that holds one CPU stress test and reports its progress.
 * Starting a test cancels the one held if it is running, then builds a TestLinPac over a process
 * launcher, initializes it and starts it. The status property reads elapsed and remaining time,
 * state and throttling from whichever test is held. All three operations lock on the instance, so
 * a status read and a replacement never interleave.
 */
using MineMex.StressTesting;
using MineMex.Tuning;
using MineMex.Monitoring;
using BravaRex.Common;
using BravaRex.Common.Interfaces;
using System;
using System.Collections.Generic;

namespace MineMex
{
    class CharacterizationWorkload : ICharacterizationWorkload
    {
        /// <summary>
        /// Guards lazy creation so concurrent first reads of Instance get the same object.
        /// </summary>
        static object _instanceLocker = new object();
        static CharacterizationWorkload _instance;

        public static CharacterizationWorkload Instance
        {
            get
            {
                lock (_instanceLocker)
                {
                    if (_instance == null)
                    {
                        _instance = new CharacterizationWorkload();
                    }
                    return _instance;
                }
            }
        }

        private readonly IProcessLaunchLibrary _processLauncher = new ProcessLaunchLibrary();
        /// <summary>
        /// Null before the first start and after a running test is cancelled.
        /// </summary>
        private TestLinPac _cpuTest;
        private IMonitoringLibrary _monitorLibrary = MonitoringLibrary.Instance;

        public List<CharacterizationInfo> AvailableTests { get; } = new List<CharacterizationInfo>();

        public CharacterizationWorkload()
        {
        }

        public CharacterizationStatus CurrentStatus
        {
            get
            {
                lock (this)
                {
                    CharacterizationStatus status = new CharacterizationStatus
                    {
                        TestState = CharacterizationState.None
                    };

                    // With no test held, the state stays None and the other fields keep their
                    // defaults.
                    if (_cpuTest != null)
                    {
                        status.TimeElapsed = _cpuTest.TimeElapsed;
                        status.TimeRemaining = _cpuTest.TimeRemaining;
                        // The cast maps by numeric value, so each stress test state becomes the
                        // characterization state with the same number.
                        status.TestState = (CharacterizationState)_cpuTest.TestState;

                        if (_cpuTest.IsThrottlingDetected())
                        {
                            status.ThrottlingDetected = true;
                        }
                    }
                    
                    return status;
                }
            }
        }

        public bool StartCharacterization(CharacterizationType testType, TimeSpan duration, string testExePath = "")
        {
            lock (this)
            {
                Log.LogInformation("Starting Characterization Workload - Type: {0}, Duration: {1}", testType, duration);
                bool testSuccessfullyStarted = false;
                try
                {
                    // A previous test still running is cancelled before it is replaced.
                    CancelCharacterization();
                    _cpuTest = new TestLinPac(_processLauncher, testExePath);
                    _cpuTest.Initialize();
                    _cpuTest.Start((StressTestType)testType, duration, null, null);
                    testSuccessfullyStarted = true;
                }
                catch (Exception ex)
                {
                    Log.LogError($"Failed to start characterization workload\n{ex}");
                }
                return testSuccessfullyStarted;
            }
        }

        public void CancelCharacterization()
        {
            lock (this)
            {
                // A test in any state other than Running is kept, so its final status stays
                // readable.
                if (_cpuTest != null &&
                    _cpuTest.TestState == StressTestState.Running)
                {
                    _cpuTest.Cancel();
                    _cpuTest = null;
                }
            }
        }
    }
}
