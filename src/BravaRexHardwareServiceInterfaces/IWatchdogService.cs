using System;
using System.Diagnostics.CodeAnalysis;

namespace BravaRex.HardwareServices
{
    /// <summary>
    /// Defines the watchdog service.
    /// </summary>
    public interface IWatchdogService
    {
        /// <summary>
        /// Gets a value indicating whether the watchdog is enabled.
        /// </summary>
        bool IsEnabled { get; }

        /// <summary>
        /// Gets a value indicating whether the watchdog is currently running.
        /// </summary>
        bool IsRunning { get; }

        /// <summary>
        /// Gets a value indicating whether the watchdog keeps running post.
        /// </summary>
        bool IsPostSupportEnabled { get; }

        /// <summary>
        /// Gets a value indicating whether the watchdog failed.
        /// </summary>
        bool Failed { get; }

        /// <summary>
        /// Gets the current countdown time.
        /// </summary>
        TimeSpan CurrentCountdownTime { get; }

        /// <summary>
        /// Gets the maximum time-out period.
        /// </summary>
        TimeSpan MaximumTimeoutPeriod { get; }

        /// <summary>
        /// Gets the minimum time-out period.
        /// </summary>
        TimeSpan MinimumTimeoutPeriod { get; }

        /// <summary>
        /// Gets the time-out resolution.
        /// </summary>
        TimeSpan TimeoutResolution { get; }

        /// <summary>
        /// Disable the watchdog service.
        /// </summary>
        void Clear();

        /// <summary>
        /// Ping the watchdog.
        /// </summary>
        void Ping();

        /// <summary>
        /// Start a watchdog with a timeout.
        /// </summary>
        /// <param name="timeout">Time to the watchdog timeout.</param>
        void Start(TimeSpan timeout);

        /// <summary>
        /// Start a watchdog with a timeout that is persisted through boot.
        /// </summary>
        /// <param name="timeout">Time to the watchdog timeout.</param>
        void StartAtBoot(TimeSpan timeout);

        /// <summary>
        /// Stop the watchdog.
        /// </summary>
        void Stop();

        /// <summary>
        /// Locks the watchdog timer until next reset.
        /// </summary>
        void Lock();

        /// <summary>
        /// Unlocks the watchdog timer.
        /// </summary>
        void Unlock();
    }
}
