namespace BravaRex.Common
{
    using System;

    /// <summary>
    /// Tells the service's parts of the service's and the system's state changes.
    /// </summary>
    public interface IServiceStateNotification
    {
        /// <summary>Raised before the service shuts down.</summary>
        event EventHandler OnServicePreShutDown;

        /// <summary>Raised when the service shuts down.</summary>
        event EventHandler OnServiceShutDown;

        /// <summary>Raised when the system enters suspend.</summary>
        event EventHandler OnSystemEnteringSuspend;

        /// <summary>Raised when the system resumes from suspend.</summary>
        event EventHandler OnSystemResumingFromSuspend;
    }
}
