using System.Collections.Generic;
using System.Security;
using System.Security.Cryptography;

namespace BravaRex.XtuApplication
{
    /// <summary>
    /// This interface defines the API functionality for obtaining services information
    /// </summary>
    public interface IServiceInformation
    {
        /// <summary>
        /// Gets the systems hardware fingerprint
        /// </summary>
        /// <returns>The system's fingerprint string</returns>
        /// <exception
        /// cref="System.Security.Cryptography.CryptographicException">Platform exception reading fingerprint</exception>
        string SystemHardwareFingerprint { get; }

        /// <summary>
        /// Retrieves brand string for a processor 
        /// </summary>
        /// <value>The product brand for this processor</value>
        /// <exception cref="Common.PlatformException">Thrown on hardware error</exception>
        string ProcessorBrandString { get; }

        /// <summary>
        /// Retrives a table of identifying items like service version, registers etc.
        /// </summary>
        /// <returns>A collection of the items.</returns>
        Dictionary<string, string> GetServiceInformation();

        /// <summary>
        /// A flag indicating that the watchdog is running, if not the service will offset any
        /// configuration change requests
        /// </summary>
        /// <returns>A flag indicating the state of the watchdog, <c>true</c> no errors, <c>false</c> otherwise</returns>
        bool IsWatchdogRunning();
    }
}
