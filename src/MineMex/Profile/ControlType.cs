namespace MineMex.Profile
{
    /// <summary>
    /// How a tuning control is set, from the metadata's ControlType text.
    /// </summary>
    public enum ControlType
    {
        Range,
        OnOff,
        ReadOnly,
        DriveRange,
        DriveOnOff,
        DriveThreeWay,
        ThreeWayToggle,
    }
}
