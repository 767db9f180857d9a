namespace MineMex.Profile
{
    /// <summary>
    /// Reasons for a benchmark run to fail
    /// </summary>
    public enum BenchMarkFailure
    {
        /// <summary>
        /// The benchmark was canceled by the user
        /// </summary>
        BenchmarkCanceledByUser = 0,

        /// <summary>
        /// The benchmark failed
        /// </summary>
        BenchmarkFailed = 1,
    }
}
