namespace BravaRex.Common
{
    /// <summary>
    /// The reboot rules a client can switch on or off: each names the service's run-time
    /// resolver that marks a control as needing a reboot when it is disabled.
    /// </summary>
    public enum XtuRebootOption
    {
        /// <summary>
        /// FIVR fault control (id 86) disabled needs a reboot.
        /// </summary>
        FIVRFaultRebootOnDisable = 0,

        /// <summary>
        /// SVID control (id 75) disabled needs a reboot.
        /// </summary>
        SVIDToggleRebootOnDisable = 1,
    }
}
