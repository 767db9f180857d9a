namespace BravaRex.Common
{
    /// <summary>
    /// The outcome of a tuning call; it converts to bool for callers that only ask whether it
    /// succeeded.
    /// </summary>
    public struct TuningResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TuningResult"/> struct.
        /// </summary>
        /// <param name="success">Whether the call succeeded.</param>
        public TuningResult(bool success)
        {
            this.Success = success;
        }

        /// <summary>
        /// Gets a value indicating whether the call succeeded.
        /// </summary>
        public bool Success { get; }

        public static explicit operator bool(TuningResult result)
        {
            return result.Success;
        }

        public static implicit operator TuningResult(bool success)
        {
            return new TuningResult(success);
        }
    }
}
