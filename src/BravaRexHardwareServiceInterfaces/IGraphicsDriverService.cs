using System;

namespace BravaRex.HardwareServices
{
    /// <summary>
    /// Defines an interface for communicating with the OEM video driver.
    /// </summary>
    public interface IGraphicsDriverService
    {
        /// <summary>
        /// An even that is raised when the driver has been reset.
        /// </summary>
        event EventHandler Reset;
    }
}
