namespace BravaRex.Common
{
    using System;

    /// <summary>
    /// Checks the conditions the code states about its own state.
    /// </summary>
    public static class Contract
    {
        /// <summary>
        /// Logs and throws when the condition does not hold.
        /// </summary>
        /// <param name="condition">The condition that must hold.</param>
        /// <param name="message">What the condition means.</param>
        public static void Assert(bool condition, string message)
        {
            if (!condition)
            {
                Log.LogError("Contract failed: {0}", message);
                throw new InvalidOperationException(message);
            }
        }
    }
}
