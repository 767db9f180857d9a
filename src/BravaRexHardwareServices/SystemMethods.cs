using System.ComponentModel;
using System.Runtime.InteropServices;
using BravaRex.Common;
using BravaRex.Common.Privileges;

namespace BravaRex.HardwareServices
{
    /// <summary>
    /// Restarts Windows through the Windows API. Where that API is missing, the request is logged
    /// and fails with an exception; no program is ever started.
    /// </summary>
    public class SystemMethods : ISystemMethods
    {
        private const uint ExitWindowsReboot = 0x2;
        private const uint ShutdownReasonPlanned = 0x80000000;

        public void Reboot()
        {
            Log.LogImportant("System reboot requested");
            using (Privilege.ElevatePrivileges(new[] { "SeShutdownPrivilege" }))
            {
                if (!ExitWindowsEx(ExitWindowsReboot, ShutdownReasonPlanned))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }
            }
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool ExitWindowsEx(uint flags, uint reason);
    }
}
