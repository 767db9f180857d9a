using System;

namespace BravaRex.XtuApplication
{
    /// <summary>
    /// Interface that returns the status of graphics controls that reset due to the graphics driver (intel HD) reinstall
    /// causes by overclocking shutdown.
    /// </summary>
    public interface IGraphicsDriverResetAgent
    {
        /// <summary>
        /// Event that indicates that the graphics drivers have been reset and are ready to be retuned.
        /// </summary>
        event EventHandler GraphicsControlsReset;
    }
}
