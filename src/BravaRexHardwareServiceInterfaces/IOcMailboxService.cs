using System;

namespace BravaRex.HardwareServices
{
    /// <summary>
    /// Defines the completion codes returned by the OC mailbox.
    /// </summary>
    public enum MailboxCompletionCode
    {
        /// <summary>
        /// Command succeeded.
        /// </summary>
        Pass = 0,

        /// <summary>
        /// Overclocking is locked.
        /// </summary>
        OCLocked = 1,

        /// <summary>
        /// Domain is not supported.
        /// </summary>
        UnsupportedDomain = 2,

        /// <summary>
        /// Ratio exceeds the limits.
        /// </summary>
        RatioExceedsLimits = 3,

        /// <summary>
        /// Voltage exceeds the maximum.
        /// </summary>
        VoltageExceedsMax = 4,

        /// <summary>
        /// Overclocking is not supported.
        /// </summary>
        OCNotSupported = 5,

        /// <summary>
        /// FIVR error.
        /// </summary>
        FIVRError = 6,

        /// <summary>
        /// IccMax is invalid.
        /// </summary>
        IccMaxInvalid = 7,

        /// <summary>
        /// Voltage manipulation is not allowed.
        /// </summary>
        VoltManipulationNotAllowed = 8,

        /// <summary>
        /// AVX level is invalid.
        /// </summary>
        InvalidAVXLevel = 9,

        /// <summary>
        /// Runtime memory is disabled.
        /// </summary>
        RuntimeMemoryDisabled = 10,

        /// <summary>
        /// Memory controller id is invalid.
        /// </summary>
        InvalidMemControllerId = 11,

        /// <summary>
        /// Parameter is invalid.
        /// </summary>
        InvalidParam = 16,

        /// <summary>
        /// Command is not recognized.
        /// </summary>
        UnrecognizedCommand = 31,

        /// <summary>
        /// Command is not supported.
        /// </summary>
        UnsupportedCmd = 254,

        /// <summary>
        /// Mailbox failure.
        /// </summary>
        MailboxFailure = 255,
    }

    /// <summary>
    /// Defines the mapping of all operations that OC Mailbox implementation 
    /// must support.
    /// </summary>
    public interface IOcMailboxService
    {
        /// <summary>
        /// Mailbox command to read the OC mailbox.
        /// </summary>
        /// <param name="command">Command to be executed.</param>
        /// <param name="param1">command parameters.</param>
        /// <param name="param2">command parameters.</param>
        /// <returns>Modified OC mailbox.</returns>
        uint ReadMailbox(byte command, byte param1, byte param2);

        /// <summary>
        /// Mailbox command to read the OC mailbox for a particular set of cores.
        /// </summary>
        /// <param name="command">Command to be executed.</param>
        /// <param name="param1">Command parameters.</param>
        /// <param name="param2">Command parameters.</param>
        /// <param name="affinity">Core affinity.</param>
        /// <returns>Modified OC mailbox.</returns>
        uint ReadMultiCoreMailbox(byte command, byte param1, byte param2, ulong affinity);

        /// <summary>
        /// Mailbox command to write the OC mailbox.
        /// </summary>
        /// <param name="data">Data to be written.</param>
        /// <param name="command">Command to be executed.</param>
        /// <param name="param1">Command parameters.</param>
        /// <param name="param2">Command parameters.</param>
        /// <returns>Modified OC mailbox.</returns>
        uint WriteMailbox(ulong data, byte command, byte param1, byte param2);

        /// <summary>
        /// Mailbox command to write the OC mailbox for a set of panticular cores.
        /// </summary>
        /// <param name="data">Data to be written.</param>
        /// <param name="command">Command to be executed.</param>
        /// <param name="param1">Command parameters.</param>
        /// <param name="param2">Command parameters.</param>
        /// <param name="affinity">Core affinity.</param>
        /// <returns>Modified OC mailbox.</returns>
        uint WriteMultiCoreMailbox(ulong data, byte command, byte param1, byte param2, ulong affinity);

        /// <summary>
        /// Mailbox command to read the OC mailbox.
        /// </summary>
        /// <param name="command">Command to be executed.</param>
        /// <param name="param1">command parameters.</param>
        /// <param name="param2">command parameters.</param>
        /// <returns>Modified OC mailbox.</returns>
        uint ReadMailboxForCompletionCode(byte command, byte param1, byte param2);
    }
}
