namespace BravaRex.HardwareServices
{
    /// <summary>
    /// A plain record of one fan controller. ControllerIndex addresses it in native calls, and
    /// FanControllerId is the key that callers use.
    /// </summary>
    public class ControllerHardwareData : IControllerHardwareData
    {
        public uint FanControllerId { get; set; }
        public bool Automatic { get; set; }
        public decimal ManualDutyCycle { get; set; }

        public byte ControllerIndex { get; set; }
    }
}
