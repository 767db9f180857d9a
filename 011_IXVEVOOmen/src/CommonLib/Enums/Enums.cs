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
}
