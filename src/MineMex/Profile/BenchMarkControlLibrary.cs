/*
 * Runs a benchmark as a chain of 20 runs of an executable extracted from an embedded resource and
 * keeps the best score. Meanwhile a background thread records peak frequency and temperature. One
 * lazily created instance holds most state in static fields and is the data context the UI binds
 * to. MultipleRun starts the first run, and each completion callback either advances progress and
 * starts the next run or, after the last, saves results and raises BenchmarkfullRunCompleted.
 * StopBench and the failure path end the chain through the shared cancel flag and delete the
 * extracted file.
 */
namespace MineMex.Profile
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Threading;
    using System.Windows;
    using MineMex.Common;
    using MineMex.Monitoring;
    using MineMex.ServiceInfo;

    internal class BenchMarkControlLibrary : INotifyPropertyChanged, IBenchMarkControlLibrary
    {
        /// <summary>
        /// Taken by the completion callback, StopBench, SaveOldScore, SaveScore and
        /// DeleteBenchFile.
        /// </summary>
        private static readonly object lockObj = new object();

        /// <summary>
        /// Set after the first explicit Initialize, so the benchmark library's completion and
        /// failure events are hooked once however many controls call it.
        /// </summary>
        private static bool benchOnceInitialize = false;

        /// <summary>
        /// Set by StopBench and the failure path. While it is set, completion callbacks neither
        /// record scores nor start another run, and the monitor thread stops recording peaks.
        /// </summary>
        private static bool cancelBenchmark = false;

        /// <summary>
        /// Loop condition of the monitor thread. Clearing it ends the thread after at most one more
        /// round of reads and one 15 ms sleep.
        /// </summary>
        private static bool benchMonitorRunning = false;

        private static bool runBenchEnabled;

        private static Visibility stopBenchEnabled;

        /// <summary>
        /// Highest whole-number score over the runs of the current benchmark; 0 means no run has
        /// finished yet.
        /// </summary>
        private static int bestScoreInt;

        /// <summary>
        /// Number of the run now in progress, starting at 1. It is compared with totalIterations to
        /// detect the last run, and totalIterations becomes -1 when the first run fails to start.
        /// </summary>
        private static double iterationsRun;

        private static double totalIterations;

        private static IBenchmarkLibrary benchmarkLibrary = BenchmarkLibrary.Instance;

        private static XtuBenchmarkData currentBenchResults = new XtuBenchmarkData();

        /// <summary>
        /// Results of the last completed benchmark: SaveOldScore restores them after a stop,
        /// CompareOnline uploads them, and the failure path zeros them.
        /// </summary>
        private static XtuBenchmarkData previousBenchResults = new XtuBenchmarkData();

        private static BenchmarkTool benchmarkTool = new BenchmarkTool();

        /// <summary>
        /// Path of the extracted executable, reused by every run and deleted when the benchmark
        /// ends.
        /// </summary>
        private static string benchmarkPath;

        /// <summary>
        /// The peaks here and below are written by the monitor thread and copied into both result
        /// sets by SaveScore.
        /// </summary>
        private static decimal maxProcessorFrequency = 0.0M;

        private static decimal highestCpuTemperature = 0.0M;

        private static IMonitoringLibrary monitoringLib = MonitoringLibrary.Instance;

        private static IServiceInfoLibrary serviceInfoLib = ServiceInfoLibrary.Instance;

        private static BenchMarkControlLibrary instance;

        // singleton
        private static bool initialized = false;
        private static object instanceLocker = new object();
        private double percentDone;
        /// <summary>
        /// A new thread is created by each MultipleRun and joined before results are saved, so the
        /// peaks are final when copied.
        /// </summary>
        private Thread benchMonitorThread;

        private BenchMarkControlLibrary()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

#pragma warning disable 649  // This field isn't assigned to.

        /// <summary>
        /// These three events start with an empty handler, so they are raised below without a null
        /// check.
        /// </summary>
        public event Action<XtuBenchmarkData> BenchmarkfullRunCompleted = _ => { };

        public event Action<BenchMarkFailure> BenchmarkFailed = _ => { };

        public event Action BenchmarkStarted;

        public event Action<double> BenchMarkPercentDone = _ => { };

#pragma warning restore 649

        public static BenchMarkControlLibrary Instance
        {
            get
            {
                // Creates the instance on first access under instanceLocker and initializes the
                // monitoring and service info libraries at that point.
                lock (instanceLocker)
                {
                    if (instance == null)
                    {
                        instance = new BenchMarkControlLibrary();

                        Initialize();
                    }

                    return instance;
                }
            }
        }

        public bool RunBenchEnabled
        {
            get
            {
                return runBenchEnabled;
            }

            set
            {
                runBenchEnabled = value;
                this.NotifyPropertyChanged("RunBenchEnabled");
            }
        }

        public Visibility StopBenchEnabled
        {
            get
            {
                return stopBenchEnabled;
            }

            set
            {
                stopBenchEnabled = value;
                this.NotifyPropertyChanged("StopBenchEnabled");
            }
        }

        /// <summary>
        /// Setting this raises no PropertyChanged; progress reaches listeners through
        /// BenchMarkPercentDone.
        /// </summary>
        public double PercentDone
        {
            get
            {
                return percentDone;
            }

            set
            {
                percentDone = value;
            }
        }

        public double IterationsRun
        {
            get
            {
                return iterationsRun;
            }
        }

        public double TotalIterations
        {
            get
            {
                return totalIterations;
            }
        }

        /// <summary>
        /// Called on each control construction. The benchmark library's events are hooked only
        /// once, but every call re-enables the run button and hides the stop button.
        /// </summary>
        void IBenchMarkControlLibrary.Initialize()
        {
            if (!benchOnceInitialize)
            {
                Initialize();
                benchmarkLibrary.OnBenchmarkCompleted += this.BenchmarkOnceCompleted;
                benchmarkLibrary.OnBenchmarkFailed += this.OnBenchmarkManagerFailed;
                benchOnceInitialize = true;
            }

            this.RunBenchEnabled = true;
            this.StopBenchEnabled = Visibility.Collapsed;
        }

        /// <summary>
        /// Perform the benchmark.
        /// </summary>
        public void MultipleRun()
        {
            // Clears the current results, so a reader during the run sees zeros;
            // previousBenchResults keeps the last completed benchmark.
            currentBenchResults.BenchmarkScore = 0;
            currentBenchResults.MaxCpuFrequency = 0;
            currentBenchResults.HighestCpuTemperature = 0;

            this.RunBenchEnabled = false;
            this.StopBenchEnabled = Visibility.Visible;

            try
            {
                // If extraction throws, the error is logged and benchmarkPath keeps its earlier
                // value, which is null on first use, and the first start attempt uses that value.
                benchmarkPath = benchmarkTool.RecreateFileFromEmbeddedResource();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "benchmarkPath is null");
            }

            cancelBenchmark = false;
            // Twenty runs numbered 1 to 20, so progress steps by 100 / 20 = 5 percent per finished
            // run.
            totalIterations = 20;
            iterationsRun = 1;
            bestScoreInt = 0;
            maxProcessorFrequency = 0.0M;
            highestCpuTemperature = 0.0M;
            this.PercentDone = 0;
            this.BenchMarkPercentDone(this.PercentDone);

            benchMonitorRunning = true;
            // The monitor thread is created here but started only if the first run starts; as a
            // background thread it does not keep the process alive.
            this.benchMonitorThread = new Thread(this.UpdateMaxFrequencyHighestTemperature)
            {
                IsBackground = true
            };

            // Starts the first run; the completion callback starts each later one.
            if (this.UpdateScores())
            {
                if (this.benchMonitorThread != null)
                {
                    this.benchMonitorThread.Start();
                }

                this.BenchmarkStarted();
            }
            else
            {
                // With -1, a completion callback that still arrives takes the finishing branch
                // rather than chaining another run; UpdateScores has already reported the failure.
                totalIterations = -1; // error out of the benchmarking
            }
        }

        public void StopBench(bool canceledByUser)
        {
            lock (lockObj)
            {
                // Moving iterationsRun past totalIterations (21 against 20) means a later
                // completion callback never matches the last-run check, and with cancelBenchmark
                // set it starts no new run.
                iterationsRun = totalIterations + 1;
                benchmarkLibrary.CancelBenchmarkRun();
                cancelBenchmark = true;
                benchMonitorRunning = false;
                // Join returns once the monitor loop sees benchMonitorRunning cleared.
                if (this.benchMonitorThread != null && this.benchMonitorThread.IsAlive)
                {
                    this.benchMonitorThread.Join();
                }

                this.StopBenchEnabled = Visibility.Collapsed;
                this.RunBenchEnabled = true;
                this.PercentDone = 0;
                this.BenchMarkPercentDone(this.PercentDone);

                if (canceledByUser)
                {
                    this.BenchmarkFailed(BenchMarkFailure.BenchmarkCanceledByUser);
                }
                else
                {
                    this.BenchmarkFailed(BenchMarkFailure.BenchmarkFailed);
                }
            }

            // Puts the last completed benchmark's results back in place of the interrupted one.
            SaveOldScore();

            // The file is deleted only after the first p95-bench process found has exited.
            WaitForP95completion();

            DeleteBenchFile();
        }

        public XtuBenchmarkData GetBenchMarkRunData()
        {
            return currentBenchResults;
        }

        /// <summary>
        /// Uploads the last completed benchmark, not the one in progress, and a null or empty name
        /// falls back to the HWBOT profile constant. After a failure these results are zero because
        /// ResetBenchMarkData clears them.
        /// </summary>
        public HwbotProfileUploadStatus CompareOnline(string profileName)
        {
            if (string.IsNullOrEmpty(profileName))
            {
                profileName = IntelOcSdkConstants.HwbotProfileName;
            }

            return benchmarkLibrary.UploadProfileToHWBOT(profileName, previousBenchResults);
        }

        public void SaveOldScore()
        {
            lock (lockObj)
            {
                // XtuBenchmarkData is a struct, so this copies the previous results; the zeroing at
                // the start of MultipleRun then leaves them as they were.
                currentBenchResults = previousBenchResults;
                benchmarkLibrary.BenchmarkResults = previousBenchResults;
            }
        }

        public void ResetBenchMarkData()
        {
            currentBenchResults.BenchmarkScore = 0;
            currentBenchResults.MaxCpuFrequency = 0;
            currentBenchResults.HighestCpuTemperature = 0;

            previousBenchResults.BenchmarkScore = 0;
            previousBenchResults.MaxCpuFrequency = 0;
            previousBenchResults.HighestCpuTemperature = 0;
        }

        /// <summary>
        /// Does nothing after a cancel or failure, so such a benchmark never overwrites the saved
        /// results. Otherwise it copies the best score and peaks into both result sets and hands
        /// them to the benchmark library.
        /// </summary>
        public void SaveScore()
        {
            lock (lockObj)
            {
                if (!cancelBenchmark)
                {
                    currentBenchResults.BenchmarkScore = bestScoreInt;
                    currentBenchResults.MaxCpuFrequency = maxProcessorFrequency;
                    currentBenchResults.HighestCpuTemperature = highestCpuTemperature;

                    previousBenchResults.BenchmarkScore = bestScoreInt;
                    previousBenchResults.MaxCpuFrequency = maxProcessorFrequency;
                    previousBenchResults.HighestCpuTemperature = highestCpuTemperature;

                    benchmarkLibrary.BenchmarkResults = previousBenchResults;
                }
            }
        }

        protected virtual void NotifyPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Guarded by initialized, so both libraries are initialized once whether this is reached
        /// through Instance or the explicit Initialize.
        /// </summary>
        private static void Initialize()
        {
            if (!initialized)
            {
                initialized = true;
                monitoringLib.Initialize();
                serviceInfoLib.Initialize();
            }
        }

        private static void DeleteBenchFile()
        {
            try
            {
                lock (lockObj)
                {
                    // File.Exists returns false for a null path, so nothing is deleted when
                    // extraction never succeeded; any deletion error is logged and swallowed.
                    if (File.Exists(benchmarkPath))
                    {
                        File.Delete(benchmarkPath);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Error while deleting p95-bench.exe");
            }
        }

        private static void WaitForP95completion()
        {
            // Only the first process with that name is waited for, with no timeout.
            System.Diagnostics.Process[] objWinProcess = System.Diagnostics.Process.GetProcessesByName("p95-bench");
            if (objWinProcess.Length > 0)
            {
                objWinProcess[0].WaitForExit();
            }
        }

        /// <summary>
        /// Handles each finished run reported by the benchmark library. The cast truncates, so a
        /// score of 1234.9 counts as 1234, and the best is kept only while not cancelled.
        /// </summary>
        private void BenchmarkOnceCompleted(decimal benchmarkScore)
        {
            int currentScoreInt = (int)benchmarkScore;
            Log.LogInformation("After event this.BenchmarkCompleted(lastScoreInt) " + currentScoreInt);

            lock (lockObj)
            {
                if (!cancelBenchmark)
                {
                    if (bestScoreInt == 0)
                    {
                        bestScoreInt = currentScoreInt;
                    }
                    else if (currentScoreInt > bestScoreInt)
                    {
                        bestScoreInt = currentScoreInt;
                    }
                }

                // Finishing branch, taken at run 20 or after a failed first start. The monitor
                // thread is joined before SaveScore so the copied peaks are final, and the file is
                // deleted after the process exits.
                if ((totalIterations == -1) || (iterationsRun == totalIterations))
                {
                    this.RunBenchEnabled = true;
                    this.StopBenchEnabled = Visibility.Collapsed;
                    benchMonitorRunning = false;
                    this.benchMonitorThread.Join();
                    WaitForP95completion();
                    if (!cancelBenchmark)
                    {
                        this.SaveScore();
                        this.BenchmarkfullRunCompleted(currentBenchResults);
                    }

                    DeleteBenchFile();
                }
                else
                {
                    if (!cancelBenchmark)
                    {
                        // Example: after run 3 of 20, 100 / 20 * 3 = 15 percent. Run 20 takes the
                        // branch above, so 95 is the highest value sent.
                        this.PercentDone = 100 / totalIterations * iterationsRun;
                        this.BenchMarkPercentDone(this.PercentDone); // event used to repopulate benchmarking percentage finished
                        iterationsRun += 1;
                        // The next run is started from inside this completion callback; a start
                        // that fails is reported by UpdateScores.
                        this.UpdateScores();
                    }
                }
            }
        }

        /// <summary>
        /// Returns whether the library reports the run as started. A false result or an exception
        /// goes to OnBenchmarkManagerFailed, so callers need not report it again.
        /// </summary>
        private bool UpdateScores()
        {
            try
            {
                bool result = benchmarkLibrary.StartBenchmarkRun(benchmarkPath);
                Log.LogInformation("After benchmarkLibrary.StartBenchmarkRun(): Result -> " + result);
                if (!result)
                {
                    this.OnBenchmarkManagerFailed("The benchmark process did not start.");
                }

                return result;
            }
            catch (Exception ex)
            {
                Log.LogError("Exception caught attempting to start benchmarking runs");
                Log.LogError(ex);
                this.OnBenchmarkManagerFailed("Attempts to start the benchmark process failed. The benchmarking file may have been tampered with or gone missing.");
            }

            return false;
        }

        /// <summary>
        /// Ends the whole benchmark: the cancel flag stops later callbacks from scoring or
        /// chaining, the monitor thread is joined, both result sets are zeroed and the file is
        /// deleted. Exceptions are logged, not rethrown, since this also runs inside UpdateScores
        /// and the completion callback.
        /// </summary>
        private void OnBenchmarkManagerFailed(string error)
        {
            try
            {
                Log.LogInformation("OnBenchmarkFailed: Bench failed: " + error);
                cancelBenchmark = true;
                benchMonitorRunning = false;
                this.RunBenchEnabled = true;
                this.StopBenchEnabled = Visibility.Collapsed;
                if (this.benchMonitorThread != null && this.benchMonitorThread.IsAlive)
                {
                    this.benchMonitorThread.Join();
                }

                this.BenchmarkFailed(BenchMarkFailure.BenchmarkFailed);
                this.ResetBenchMarkData();
                DeleteBenchFile();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
            }
        }

        // call it from background thread only, 
        private void UpdateMaxFrequencyHighestTemperature()
        {
            // Polls until benchMonitorRunning is cleared and keeps the highest non-zero frequency
            // and temperature readings seen; readings of 0 are skipped so a missing sample does
            // not count.
            try
            {
                while (benchMonitorRunning)
                {
                    // The reading for id 5 is rounded to two decimals before comparison, so 3.456
                    // is stored as 3.46.
                    decimal maxCpuFreq = Math.Round(monitoringLib.GetValue(5), 2);

                    if ((maxCpuFreq != 0) && (!cancelBenchmark))
                    {
                        if (maxProcessorFrequency == 0)
                        {
                            maxProcessorFrequency = maxCpuFreq;
                        }
                        else
                        {
                            if (maxCpuFreq > maxProcessorFrequency)
                            {
                                maxProcessorFrequency = maxCpuFreq;
                            }
                        }
                    }

                    uint numOfPhysicalCores = serviceInfoLib.Processor.GetPhysicalCpuCoreCount();
                    // One monitor id is read per physical core, capped at the ten ids listed. Four
                    // cores read ids 10, 9, 8 and 7; sixteen cores read all ten.
                    uint[] monitorIds = new uint[] { 7, 8, 9, 10, 11, 12, 13, 14, 24, 25 };

                    // Need integer for loop incrementing
                    for (int i = Math.Min(Convert.ToInt32(numOfPhysicalCores), monitorIds.Length); i > 0; i--)
                    {
                        decimal cpuTemp = monitoringLib.GetValue(monitorIds[i - 1]);

                        if (cpuTemp != 0)
                        {
                            if (!cancelBenchmark)
                            {
                                if (highestCpuTemperature == 0)
                                {
                                    highestCpuTemperature = cpuTemp;
                                }
                                else
                                {
                                    if (cpuTemp > highestCpuTemperature)
                                    {
                                        highestCpuTemperature = cpuTemp;
                                    }
                                }
                            }
                        }
                    }

                    Thread.Sleep(15); // match driver sampling time @ 15 miliseconds
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the loop after logging, and the peaks keep their last values.
                Log.LogError("Error while updating frequency & temperature" + ex);
            }
        }
    }
}
