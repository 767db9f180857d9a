namespace IXVEVO.Omen.CommonLib.Enums
{
    /// <summary>
    /// Status of one install category as reported in progress events.
    /// </summary>
    public enum CategoryUpdatesStatus
    {
        WaitForUpdate,
        Updating,
        Done,
        Fail
    }

    /// <summary>
    /// Install items used as keys for the description text shown to the user.
    /// </summary>
    public enum UpdateSoftware
    {
        OmenCap,
        SysInfoCap,
        OmenSDKs,
        SystemEventUtility,
        OmenUwpApp,
        UninstallLegacyOmen
    }

    /// <summary>
    /// Kind of an install item; the item's package path holds the category's name.
    /// </summary>
    public enum SWCategory
    {
        Driver,
        Software
    }

    /// <summary>
    /// Install state of the firmware, of one item, or of the whole install.
    /// </summary>
    public enum SWInstallStage
    {
        False,
        Installing,
        Success,
        Fail
    }

    /// <summary>
    /// Stage of the installer's main flow that a screen asks for next.
    /// </summary>
    public enum InstallerStage
    {
        RunFlash,
        RunSingleApp,
        Fail
    }
}
