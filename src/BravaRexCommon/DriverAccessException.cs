namespace BravaRex.Common
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Raised when a request to a kernel driver fails or returns a failure status.
    /// </summary>
    [Serializable]
    public class DriverAccessException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DriverAccessException"/> class.
        /// </summary>
        /// <param name="message">What failed.</param>
        public DriverAccessException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DriverAccessException"/> class.
        /// </summary>
        /// <param name="message">What failed.</param>
        /// <param name="innerException">The cause.</param>
        public DriverAccessException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DriverAccessException"/> class.
        /// </summary>
        /// <param name="message">What failed.</param>
        /// <param name="status">The driver status code.</param>
        public DriverAccessException(string message, long status) : base(message)
        {
            this.StatusCode = status;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DriverAccessException"/> class from serialized data.
        /// </summary>
        /// <param name="info">The serialized data.</param>
        /// <param name="context">The stream context.</param>
        protected DriverAccessException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// Gets the driver status code, or 0 when none was given.
        /// </summary>
        public long StatusCode { get; private set; }
    }
}
