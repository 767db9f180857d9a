namespace BravaRex.Core.Server
{
    using System;

    using BravaRex.Common;

    /// <summary>
    /// The service state notifications that the server owns and raises: shut-down when it stops,
    /// suspend and resume when the system's power mode changes.
    /// </summary>
    public class ServiceStateNotification : IServiceStateNotification
    {
        /// <summary>Raised before the service shuts down.</summary>
        public event EventHandler OnServicePreShutDown;

        /// <summary>Raised when the service shuts down.</summary>
        public event EventHandler OnServiceShutDown;

        /// <summary>Raised when the system enters suspend.</summary>
        public event EventHandler OnSystemEnteringSuspend;

        /// <summary>Raised when the system resumes from suspend.</summary>
        public event EventHandler OnSystemResumingFromSuspend;

        /// <summary>
        /// Raises the pre-shutdown and then the shutdown notification.
        /// </summary>
        public void RaiseShutDown()
        {
            this.OnServicePreShutDown?.Invoke(this, EventArgs.Empty);
            this.OnServiceShutDown?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises the suspend or the resume notification.
        /// </summary>
        /// <param name="suspending">True when the system enters suspend; false when it resumes.</param>
        public void RaisePowerChange(bool suspending)
        {
            (suspending ? this.OnSystemEnteringSuspend : this.OnSystemResumingFromSuspend)?.Invoke(this, EventArgs.Empty);
        }
    }
}
