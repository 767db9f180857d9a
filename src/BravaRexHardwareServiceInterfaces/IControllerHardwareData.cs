namespace BravaRex.HardwareServices
{
    /// <summary>
    /// Defines an information structure for a fan controller.
    /// </summary>
    public interface IControllerHardwareData
    {
        /// <summary>
        /// Gets the id of this fan controller.
        /// </summary>
        uint FanControllerId { get; }

        /// <summary>
        /// Gets a value indicating whether this controller is currently under auto or manual control.
        /// </summary>
        bool Automatic { get; }

        /// <summary>
        /// Gets a value between 0 and 100, indicating the duty cycle set on this fan.
        /// </summary>
        decimal ManualDutyCycle { get; }
    }
}
