namespace BravaRex.Common.Privileges
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Enables named privileges in the process token for the life of the object and disables
    /// again those that it enabled when disposed. Where the token API is missing (not Windows),
    /// nothing is enabled and the caller's request goes on to fail or succeed by itself. An
    /// instance made with the constructor is the service's <see cref="IPrivilege"/>.
    /// </summary>
    public sealed class Privilege : IDisposable, IPrivilege
    {
        private const uint SePrivilegeEnabled = 0x2;
        private const uint TokenAdjustPrivileges = 0x20;
        private const uint TokenQuery = 0x8;

        private readonly List<string> enabled = new List<string>();

        /// <summary>
        /// Initializes a new instance of the <see cref="Privilege"/> class, which holds no
        /// privilege.
        /// </summary>
        public Privilege()
        {
        }

        /// <summary>
        /// Enables the given privileges.
        /// </summary>
        /// <param name="privileges">The privilege names.</param>
        /// <returns>The object that disables them again when disposed.</returns>
        public IDisposable Elevate(IEnumerable<string> privileges)
        {
            return ElevatePrivileges(new List<string>(privileges).ToArray());
        }

        /// <summary>
        /// Enables the given privileges.
        /// </summary>
        /// <param name="privileges">The privilege names, such as SeSystemEnvironmentPrivilege.</param>
        /// <returns>The object that disables them again when disposed.</returns>
        public static Privilege ElevatePrivileges(string[] privileges)
        {
            var privilege = new Privilege();
            foreach (var name in privileges)
            {
                try
                {
                    if (Adjust(name, SePrivilegeEnabled))
                    {
                        privilege.enabled.Add(name);
                    }
                }
                catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException || e is Win32Exception)
                {
                    Log.LogWarning("Privilege {0} not enabled: {1}", name, e.Message);
                }
            }

            return privilege;
        }

        /// <summary>
        /// Disables the privileges this object enabled.
        /// </summary>
        public void Dispose()
        {
            foreach (var name in this.enabled)
            {
                Adjust(name, 0);
            }

            this.enabled.Clear();
        }

        private static bool Adjust(string name, uint attributes)
        {
            IntPtr token;
            if (!OpenProcessToken(GetCurrentProcess(), TokenAdjustPrivileges | TokenQuery, out token))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            try
            {
                var state = new TokenPrivileges { PrivilegeCount = 1, Attributes = attributes };
                if (!LookupPrivilegeValue(null, name, out state.Luid))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                return AdjustTokenPrivileges(token, false, ref state, 0, IntPtr.Zero, IntPtr.Zero) && Marshal.GetLastWin32Error() == 0;
            }
            finally
            {
                CloseHandle(token);
            }
        }

        [DllImport("kernel32.dll")]
        private static extern IntPtr GetCurrentProcess();

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool OpenProcessToken(IntPtr processHandle, uint desiredAccess, out IntPtr tokenHandle);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool LookupPrivilegeValue(string systemName, string name, out long luid);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool AdjustTokenPrivileges(IntPtr tokenHandle, bool disableAllPrivileges, ref TokenPrivileges newState, uint bufferLength, IntPtr previousState, IntPtr returnLength);

        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct TokenPrivileges
        {
            public uint PrivilegeCount;
            public long Luid;
            public uint Attributes;
        }
    }
}
