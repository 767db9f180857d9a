using BravaRex.Common;
using BravaRex.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Win32;

namespace MineMex.StressTesting
{
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "Not planning to set up a long dispose chain")]
    public abstract class StressTestBase
    {
        private readonly IProcessLaunchLibrary processLibrary;
        private bool cancelled = false;
        private bool throttleDetected;
        private Queue<decimal> temperatureData = new Queue<decimal>();
        private Thread testThread;
        private StressTestType stressTestType;
        private Stopwatch stressTestElapsedTimer = null;
        private TimeSpan testDuration;
        private Process currentProcess;
        private Func<decimal> temperatureReadMethod;
        private Func<bool> throttleReadMethod;
        /// <summary>
        /// Every test shares one input file path, and RunThread deletes it whenever any test ends.
        /// </summary>
        private static string _linpack_input_file = Path.Combine(FileSystemCommon.XtuTempDirectory, "linpack_input_data");
        public static string linpack_input_file => _linpack_input_file;
        protected abstract List<string> GetProcessArgs();

        public StressTestBase(IProcessLaunchLibrary processLibrary)
        {
            Contract.Assert(processLibrary != null, "processLibrary must not be null");
            this.processLibrary = processLibrary;
            TestState = StressTestState.None;
        }

        ~StressTestBase()
        {
            SystemEvents.PowerModeChanged -= this.OnPowerEvent;
        }

        public string ProcessPrivelegeLevel { get; protected set; }
        public StressTestState TestState { get; set; }
        protected StressTestType TestType
        {
            get
            {
                return stressTestType;
            }
            set
            {
                stressTestType = value;
            }
        }
        public string TestExecutablePath { get; protected set; }
        public TimeSpan TimeElapsed
        {
            get
            {
                // Throws if read before the first Start, because the stopwatch is created there.
                return TimeSpan.FromMilliseconds(this.stressTestElapsedTimer.ElapsedMilliseconds);
            }
        }
        public TimeSpan TimeRemaining
        {
            get
            {
                // Goes negative once the duration has passed; RunThread uses that to finish.
                return this.testDuration - TimeSpan.FromMilliseconds(this.stressTestElapsedTimer.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Gets the path to the directory holding the currently executing assembly
        /// </summary>
        protected static string PathToExecutingAssembly
        {
            get
            {
                return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
        }

        /// <summary>
        /// Cancels a given stress test
        /// </summary>
        public virtual void Cancel()
        {
            this.cancelled = true;
            if (this.currentProcess != null)
            {
                try
                {
                    this.currentProcess.Refresh();
                    if (this.currentProcess.HasExited == false)
                    {
                        this.currentProcess.Kill();
                    }
                }
                catch (Exception e)
                {
                    Log.LogError("Exception killing stress process on Cancel:\n" + e);
                }
            }

            // Joining blocks until the poll loop, which sleeps for up to 888 ms, notices the flag.
            // Throws if Start was never called.
            testThread.Join();
        }

        /// <summary>
        /// Gets a loged list of temperatures during the test
        /// </summary>
        /// <returns>collected temperatures</returns>
        public List<decimal> GetTemperatures()
        {
            lock (this.temperatureData)
            {
                return temperatureData.ToList();
            }
        }

        /// <summary>
        /// Accessor method to extract throttle status from interface.
        /// </summary>
        /// <returns>throttle status</returns>
        public bool IsThrottlingDetected()
        {
            return throttleDetected;
        }

        /// <summary>
        /// Starts a stress test on the given stress test module
        /// </summary>
        /// <param name="testType">test to run</param>
        /// <param name="duration">total duration of the test</param>
        /// <param name="_temperatureReadMethod">if given will be used to collect temperatures on some interval try end of test</param>
        /// <param name="_throttleReadMethod">if given will be used to collect throttling information on an arbitrary interval</param>
        public void Start(StressTestType testType, TimeSpan duration, Func<decimal> _temperatureReadMethod, Func<bool> _throttleReadMethod)
        {
            this.TestType = testType;
            this.temperatureReadMethod = _temperatureReadMethod;
            this.throttleReadMethod = _throttleReadMethod;
            this.throttleDetected = false;
            this.temperatureData.Clear();
            TestState = StressTestState.Running;
            cancelled = false;

            // Stops and then restarts the shared stopwatch, so elapsed time counts only from this
            // Start.
            this.stopStressTimer();
            this.startStressTimer();

            this.testDuration = duration;
            // Static SystemEvents holds a reference to this instance while a test runs; RunThread
            // unsubscribes when the test ends.
            SystemEvents.PowerModeChanged += OnPowerEvent;
            // Uses a new thread on each Start; the previous thread is not joined here.
            testThread = new Thread(new ThreadStart(this.RunThread));
            testThread.Start();
        }

        /// <summary>
        /// Virtual function invoked at the end of a test.
        /// </summary>
        protected virtual void TestCompleted()
        {
        }

        /// <summary>
        /// Starts a timer for how long the stress test is running
        /// </summary>
        private void startStressTimer()
        {
            if (this.stressTestElapsedTimer == null)
            {
                this.stressTestElapsedTimer = Stopwatch.StartNew();
            }
            else
            {
                this.stressTestElapsedTimer.Restart();
            }
        }

        /// <summary>
        /// Stops the stress timer
        /// </summary>
        private void stopStressTimer()
        {
            if (this.stressTestElapsedTimer != null)
            {
                this.stressTestElapsedTimer.Stop();
            }
        }

        /// <summary>
        /// Test running method
        /// </summary>
        private void RunThread()
        {
            try
            {
                if (string.IsNullOrEmpty(TestExecutablePath) || !File.Exists(TestExecutablePath))
                {
                    Log.LogError("Stress test executable could not be located at: " + TestExecutablePath);
                    this.TestState = StressTestState.Failed;
                    return;
                }

                string argsString = string.Empty;
                List<string> args = GetProcessArgs();
                // Accepts only exactly one argument; null or more than one results in an empty
                // argument string.
                if (args != null && args.Count == 1)
                {
                    argsString = args[0];
                }

                this.currentProcess = processLibrary.LaunchDeelevatedProcess(TestExecutablePath, argsString);

                // Initialize the time for last temperature reading as minimum
                DateTime lastTempReadTime = DateTime.MinValue;
                // Never read.
                DateTime TenSecondMark = DateTime.Now.AddSeconds(10);

                // Keeps the system awake during the test; the matching restore is in the finally
                // block, so it runs on every exit path.
                SleepCoverage.DelaySleep();

                // The cancelled flag is set from other threads (Cancel and the power handler); the
                // check inside the loop ends the test as Cancelled.
                while (true)
                {
                    // Refresh process info
                    if (null != this.currentProcess)
                    {
                        this.currentProcess.Refresh();
                    }

                    // Check time left on the timer to see if the test has completed
                    if (this.TimeRemaining.TotalSeconds < 0)
                    {
                        Log.LogInformation("---------------------------Stress test completed.---------------------------");
                        TestState = StressTestState.Completed;
                        break;
                    }

                    // Process Cancelled?
                    if (cancelled)
                    {
                        Log.LogInformation("---------------------------Stress test canceled.---------------------------");
                        TestState = StressTestState.Cancelled;
                        break;
                    }

                    // Add this to detect if the StressApp has died while running
                    if (null != this.currentProcess && this.currentProcess.HasExited)
                    {
                        Log.LogInformation("---------------------------Stress test failed.---------------------------");
                        TestState = StressTestState.Failed;
                        break;
                    }

                    // A MinValue start makes the first reading happen right away; after that,
                    // readings are at least 30 s apart.
                    if (this.temperatureReadMethod != null && DateTime.Now >= lastTempReadTime.Add(TimeSpan.FromSeconds(30.0)))
                    {
                        try
                        {
                            decimal temp = this.temperatureReadMethod();
                            lock (this.temperatureData)
                            {
                                this.temperatureData.Enqueue(temp);
                            }

                            Log.LogInformation("CPU Core Temperature: {0}", temp);

                            lastTempReadTime = DateTime.Now;
                        }
                        catch (Exception e)
                        {
                            Log.LogError("Exception caught polling temperature:\n" + e);
                        }
                    }

                    // Throttling is sticky: once seen, it stays true until the next Start.
                    if (this.throttleReadMethod != null)
                    {
                        // An exception here is not caught locally and ends the whole test through
                        // the outer catch.
                        if (this.throttleReadMethod() == true)
                        {
                            this.throttleDetected = true;
                        }
                    }

                    Thread.Sleep(888); //Poll less often while running
                }

                if (null != this.currentProcess && false == this.currentProcess.HasExited)
                {
                    this.currentProcess.Kill();
                    this.currentProcess.Dispose();
                    this.currentProcess = null;
                }
            }
            catch (Exception e)
            {
                Log.LogError("Exception running stress test:\n" + e);
                TestState = StressTestState.Failed;
            }
            finally
            {
                try
                {
                    this.stopStressTimer();

                    // Deleted after any test, including MemoryTest, which never writes this file.
                    if (true == File.Exists(linpack_input_file))
                    {
                        File.Delete(linpack_input_file);
                    }

                    if (null != this.currentProcess && false == this.currentProcess.HasExited)
                    {
                        Log.LogInformation("--------------------------Stress test being killed.---------------------------");
                        this.currentProcess.Kill();
                    }

                    if (null != this.currentProcess)
                    {
                        this.currentProcess.Dispose();
                        this.currentProcess = null;
                    }
                }
                catch (Exception e)
                {
                    Log.LogError("Exception caught trying to kill process:\n" + e);
                }

                // Test completion hook-in
                TestCompleted();
                SleepCoverage.RestoreSleep();
                SystemEvents.PowerModeChanged -= this.OnPowerEvent;
            }
        }

        // Generic method to pause or cancel stress tests soon after receiving a suspend notification
        void OnPowerEvent(object sender, PowerModeChangedEventArgs e)
        {
            switch (e.Mode)
            {
                case PowerModes.Suspend:
                    Log.LogInformation("Stress Test Module received system suspend notification");

                    // Only Suspend stops a test. The loop sees the flag on its next poll and
                    // breaks at the cancel check, leaving the state as Cancelled.
                    this.TestState = StressTestState.Cancelled;
                    this.cancelled = true;
                    break;
                
                default:
                    break;
            }
        }
    }
}
