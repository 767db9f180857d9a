namespace BravaRex.Common
{
    using System;

    /// <summary>
    /// Flags the service reports under the SystemCompatibilityFlags key; Ok means none is set.
    /// </summary>
    [Flags]
    public enum SystemCompatibility : ulong
    {
        Ok = 0,
        Unknown = 1,
        IpcError = 2,
        XtuServiceNotRunning = 4,
    }
}
