namespace BravaRex.Common.Privileges
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Raises the process's privileges for the span of a using block.
    /// </summary>
    public interface IPrivilege
    {
        /// <summary>
        /// Enables the named privileges until the returned object is disposed.
        /// </summary>
        /// <param name="privileges">The privilege names.</param>
        /// <returns>The object that restores the privileges when disposed.</returns>
        IDisposable Elevate(IEnumerable<string> privileges);
    }
}
