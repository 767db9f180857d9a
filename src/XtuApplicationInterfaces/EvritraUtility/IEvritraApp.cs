using System;
using System.Diagnostics.CodeAnalysis;

namespace BravaRex.XtuApplication.EvritraUtility
{
    /// <summary>
    /// Evritra Utility API, providing hardware level overclock control for Evritra platforms.  Before use, check the
    /// EvritraUtilitySupported property to ensure overclock controls can be used on the client platform.
    /// </summary>
    public interface IEvritraApp
    {
        /// <summary>
        /// Publishes an event when the status of the overclocking service changes
        /// </summary>
        event Action OcStateChanged;
        /// <summary>
        /// Gets a flag indicating if overclock controls can be leveraged from this OS via the evritra utility
        /// </summary>
        bool EvritraUtilitySupported { get; }
        /// <summary>
        /// Gets a flag indicating if the lenovoutility has been recovered from a watch dog event.
        /// </summary>
        bool WatchdogRecovery { get; }
        /// <summary>
        ///  Gets the current overclocking state.
        /// </summary>
        bool OverclockingEnabled { get; }
        /// <summary>
        /// Return the maxumum profile the BIOS will overclock
        /// </summary>
        /// <value>The maximum</value>
        int MaximumProfileLevel { get; }
        /// <summary>
        /// Gets or sets the overclocking profile level.  Set this property if overclocking
        /// is supported.
        /// </summary>
        /// <value>The overlocking profile level, the highest valid value may be checked using the MaximumProfileLevel property.</value>
        int OcProfileLevel { get; set; }
        /// <summary>
        /// Gets the current CPU frequency
        /// </summary>
        /// <value>The cpu frequency.</value>
        decimal CpuFrequency { get; }
  
    }
}
