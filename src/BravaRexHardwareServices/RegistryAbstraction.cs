/*
 * Each switch property reads the registry again on every access, so a change shows up on the next
 * read. All three share ReadSwitch, which opens the key, converts the value and logs and swallows
 * any failure.
 */
using System;
using BravaRex.Common;
using Microsoft.Win32;

namespace BravaRex.HardwareServices
{
    /// <summary>
    /// Reads the service's switches as DWORD values under HKEY_LOCAL_MACHINE\SOFTWARE\BravaRex;
    /// a missing or unreadable value is off.
    /// </summary>
    public class RegistryAbstraction : IRegistryAbstraction
    {
        private const string KeyPath = @"SOFTWARE\BravaRex";

        public bool EvritraOcButtonDebug
        {
            get { return ReadSwitch("EvritraOcButtonDebug"); }
        }

        public bool EvritraOcDebug
        {
            get { return ReadSwitch("EvritraOcDebug"); }
        }

        public bool DisableEvritraProfileCheck
        {
            get { return ReadSwitch("DisableEvritraProfileCheck"); }
        }

        private static bool ReadSwitch(string name)
        {
            try
            {
                using (var key = Registry.LocalMachine.OpenSubKey(KeyPath))
                {
                    // A missing key gives false and a missing value defaults to 0. A string that
                    // is not a number makes Convert.ToInt32 throw, which the catch turns into
                    // false.
                    return key != null && Convert.ToInt32(key.GetValue(name, 0)) != 0;
                }
            }
            catch (Exception e)
            {
                Log.LogWarning("Registry value {0} not read: {1}", name, e.Message);
                return false;
            }
        }
    }
}
