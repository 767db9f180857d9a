namespace MineMex.Profile
{
    using System;

    /// <summary>
    /// Interface to control benchmark runs
    /// </summary>
    internal interface IBenchMarkControlLibrary
    {
        /// <summary>
        /// Occurs when the full benchmark run is completed.
        /// </summary>
        event System.Action<XtuBenchmarkData> BenchmarkfullRunCompleted;

        /// <summary>
        /// Occurs when the benchmark failed.
        /// </summary>
        event System.Action<BenchMarkFailure> BenchmarkFailed;

        /// <summary>
        /// Occurs when the benchmark started.
        /// </summary>
        event System.Action BenchmarkStarted;

        /// <summary>
        /// Occurs when the benchmark progress changes.
        /// </summary>
        event System.Action<double> BenchMarkPercentDone;

        /// <summary>
        /// Initializes the library.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Runs the benchmark multiple times.
        /// </summary>
        void MultipleRun();

        /// <summary>
        /// Stops the benchmark.
        /// </summary>
        /// <param name="canceledByUser">if set to <c>true</c> the benchmark was canceled by the user.</param>
        void StopBench(bool canceledByUser);

        /// <summary>
        /// Resets the benchmark data.
        /// </summary>
        void ResetBenchMarkData();

        /// <summary>
        /// Saves the old score.
        /// </summary>
        void SaveOldScore();

        /// <summary>
        /// Gets the benchmark run data.
        /// </summary>
        /// <returns>The benchmark run data</returns>
        XtuBenchmarkData GetBenchMarkRunData();

        /// <summary>
        /// Uploads the profile to HWBOT for online comparison.
        /// </summary>
        /// <param name="profileName">Name of the profile.</param>
        /// <returns>Returns the HWBOT Status</returns>
        HwbotProfileUploadStatus CompareOnline(string profileName);
    }
}
