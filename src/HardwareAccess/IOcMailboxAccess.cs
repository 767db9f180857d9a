namespace BravaRex.HardwareAccess
{
    using System.Collections.Generic;
    using BravaRex.Common;

    /// <summary>
    /// One field and value in a batch write.
    /// </summary>
    public class MailboxWriteValue
    {
        public MailboxFieldId Field { get; set; }

        public uint WriteValue { get; set; }
    }

    /// <summary>
    /// Mailbox access per domain; call the Supported checks before writing a domain.
    /// </summary>
    public interface IOcMailboxAccess
    {
        bool RatioSupported(MailboxDomain domain);

        bool VoltageOverrideSupported(MailboxDomain domain);

        bool VoltageOffsetSupported(MailboxDomain domain);

        bool VccSupported(MailboxDomain domain);

        bool IccMaxVRSupported(MailboxDomain domain);

        bool IsMailboxValidForThisPlatform(MailboxFieldId fieldId);

        // Used in TXT methods to retrieve all of Field's 32 bits as the 32-bit Data param to OCMailBox().
        uint ReadWholeMailboxValue(MailboxFieldId fieldId);

        /// <summary>
        /// The two parameter bytes go into the command as given.
        /// </summary>
        uint ReadCompletionCode(MailboxCommand command, byte param1, byte param2);

        uint ReadMailboxValue(MailboxFieldId fieldId);

        /// <summary>
        /// Reads the value of a mailbox command, given by its MailboxCommand number.
        /// </summary>
        uint ReadMailboxValue(uint command);

        /// <summary>
        /// The returned uint is a completion code.
        /// </summary>
        uint WriteMailboxValue(MailboxFieldId fieldId, uint value);

        /// <summary>
        /// Sends the whole list as a single batch, in list order.
        /// </summary>
        uint WriteMultiMailboxValues(IList<MailboxWriteValue> writeValues);

        /// <summary>
        /// The affinity mask picks which cores are read or written.
        /// </summary>
        uint ReadMultiCoreMailboxValue(MailboxFieldId fieldId, ulong affinity);

        uint WriteMultiCoreMailboxValue(MailboxFieldId fieldId, uint value, ulong affinity);

        MailboxFieldInfo GetFieldInfo(MailboxFieldId id);

        bool IsOcMailboxCommandValid(MailboxFieldId fieldId);
    }
}
