namespace MineMex
{
    using System;
    using MineMex.Common;

    /// <summary>
    /// A class used to assist with preventing the PC from sleeping for a long-running operation
    /// </summary>
    public static class SleepCoverage
    {
        /// <summary>
        /// Invoke the SetThreadExecutionState function 
        /// </summary>
        /// <param name="state">State to set for the thread</param>
        /// <returns>A value greater than zero if success, if zero failed (call Marshal.GetLastWin32Error for error)</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1060:MovePInvokesToNativeMethodsClass", Justification = "Don't want to use native methods class here")]
        [System.Runtime.InteropServices.DllImport("Kernel32.DLL", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
        private static extern EXECUTION_STATE SetThreadExecutionState(EXECUTION_STATE state);

        /// <summary>
        /// Invoke this function to stop Windows Sleep
        /// </summary>
        public static void DelaySleep()
        {
            Log.LogInformation("Disabling the system sleep time-out.");
            // ES_CONTINUOUS keeps ES_SYSTEM_REQUIRED in effect until the next call on this thread.
            // Without it, the flag would only reset the idle timer once. The display may still
            // turn off because ES_DISPLAY_REQUIRED is not set.
            SetThreadExecutionState(EXECUTION_STATE.ES_SYSTEM_REQUIRED | EXECUTION_STATE.ES_CONTINUOUS);
        }

        /// <summary>
        /// Invoke this function to restore Windows Sleep
        /// </summary>
        public static void RestoreSleep()
        {
            Log.LogInformation("Re-enabling the system sleep time-out.");
            // Passing ES_CONTINUOUS alone clears the continuous requirement set by DelaySleep. The
            // state belongs to the calling thread, so this should run on the same thread as
            // DelaySleep.
            SetThreadExecutionState(EXECUTION_STATE.ES_CONTINUOUS);
        }

        /// <summary>
        /// The set of execution states that will prevent the system from doing certain things
        /// </summary>
        [Flags]
        private enum EXECUTION_STATE : uint
        {
            /// <summary>
            /// System is a performance state suitable for an active work load item. 
            /// The system will not idle to a sleeping state due to inactivity.
            /// </summary>
            ES_SYSTEM_REQUIRED = 0x00000001,

            /// <summary>
            /// Display requirement (fullscreen video, incoming over sharing/network)
            /// This is treated as an ES_SYSTEM_REQUIRED on downlevel operating systems
            /// </summary>
            ES_DISPLAY_REQUIRED = 0x00000002,

            /// <summary>
            /// When required to sleep, prefer observed away mode low power state
            /// </summary>
            ES_AWAYMODE_REQUIRED = 0x00000040,

            /// <summary>
            /// The state being set remains in effect until the next call
            /// </summary>
            ES_CONTINUOUS = 0x80000000,
        }
    }
}
