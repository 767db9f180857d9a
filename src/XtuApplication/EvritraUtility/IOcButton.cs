namespace BravaRex.XtuApplication.EvritraUtility
{
    using System;

    /// <summary>
    /// Abstracts communication with the Evritra OC switch.
    /// </summary>
    public interface IOcButton
    {
        /// <summary>
        /// Occurs when the OC switch is switched from on to off and vice versa.
        /// </summary>
        event Action<bool> OcEnabledChanged;

        /// <summary>
        /// Gets a value indicating whether OC is enabled on the system.
        /// </summary>
        bool OcEnabled { get; }

        /// <summary>
        /// Starts monitoring the OC switch for a change in state.
        /// </summary>
        void StartMonitoring();

        /// <summary>
        /// Forcably re-evaluate the state of the switch.
        /// </summary>
        void EvaluateButtonState();
    }
}
