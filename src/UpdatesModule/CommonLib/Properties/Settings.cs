using System.Configuration;

namespace IXVEVO.Omen.CommonLib.Properties
{
    /// <summary>
    /// The installer's user settings. IsReboot is true from the firmware flash until the install
    /// after the reboot starts.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool IsReboot
        {
            get { return (bool)this["IsReboot"]; }
            set { this["IsReboot"] = value; }
        }
    }
}
