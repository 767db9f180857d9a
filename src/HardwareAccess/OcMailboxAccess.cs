namespace BravaRex.HardwareAccess
{
    using System;
    using System.Collections.Generic;

    using BravaRex.Common;
    using BravaRex.HardwareServices;

    /// <summary>
    /// Overclocking mailbox access over the mailbox service. What a domain supports comes from the
    /// capabilities command: bit 8 of its answer is ratio overclocking, bit 9 voltage override and
    /// bit 10 voltage offset.
    /// </summary>
    public class OcMailboxAccess : IOcMailboxAccess
    {
        /// <summary>
        /// The command that reads a domain's overclocking capabilities.
        /// </summary>
        private const byte CapabilitiesCommand = 0x01;

        /// <summary>
        /// Why the members without a caller are not served.
        /// </summary>
        private const string NotServed = "No mailbox field or capability of this kind is defined";

        /// <summary>
        /// The mailbox service.
        /// </summary>
        private readonly IOcMailboxService mailboxService;

        /// <summary>
        /// Initializes a new instance of the <see cref="OcMailboxAccess"/> class.
        /// </summary>
        /// <param name="mailboxService">The mailbox service.</param>
        public OcMailboxAccess(IOcMailboxService mailboxService)
        {
            Contract.Assert(mailboxService != null, "mailboxService must not be null");
            this.mailboxService = mailboxService;
        }

        public bool RatioSupported(MailboxDomain domain)
        {
            return this.Capability(domain, 8);
        }

        public bool VoltageOverrideSupported(MailboxDomain domain)
        {
            return this.Capability(domain, 9);
        }

        public bool VoltageOffsetSupported(MailboxDomain domain)
        {
            return this.Capability(domain, 10);
        }

        public bool VccSupported(MailboxDomain domain)
        {
            throw new NotSupportedException(NotServed);
        }

        public bool IccMaxVRSupported(MailboxDomain domain)
        {
            throw new NotSupportedException(NotServed);
        }

        public bool IsMailboxValidForThisPlatform(MailboxFieldId fieldId)
        {
            throw new NotSupportedException(NotServed);
        }

        public uint ReadWholeMailboxValue(MailboxFieldId fieldId)
        {
            throw new NotSupportedException(NotServed);
        }

        public uint ReadCompletionCode(MailboxCommand command, byte param1, byte param2)
        {
            return this.mailboxService.ReadMailboxForCompletionCode((byte)command, param1, param2);
        }

        public uint ReadMailboxValue(MailboxFieldId fieldId)
        {
            throw new NotSupportedException(NotServed);
        }

        /// <summary>
        /// Reads the answer of a mailbox command that takes no parameters.
        /// </summary>
        /// <param name="command">The MailboxCommand number.</param>
        /// <returns>The answer.</returns>
        public uint ReadMailboxValue(uint command)
        {
            return this.mailboxService.ReadMailbox((byte)command, 0, 0);
        }

        public uint WriteMailboxValue(MailboxFieldId fieldId, uint value)
        {
            throw new NotSupportedException(NotServed);
        }

        public uint WriteMultiMailboxValues(IList<MailboxWriteValue> writeValues)
        {
            throw new NotSupportedException(NotServed);
        }

        public uint ReadMultiCoreMailboxValue(MailboxFieldId fieldId, ulong affinity)
        {
            throw new NotSupportedException(NotServed);
        }

        public uint WriteMultiCoreMailboxValue(MailboxFieldId fieldId, uint value, ulong affinity)
        {
            throw new NotSupportedException(NotServed);
        }

        public MailboxFieldInfo GetFieldInfo(MailboxFieldId id)
        {
            throw new NotSupportedException(NotServed);
        }

        public bool IsOcMailboxCommandValid(MailboxFieldId fieldId)
        {
            throw new NotSupportedException(NotServed);
        }

        /// <summary>
        /// Reads one bit of a domain's capabilities.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="bit">The bit.</param>
        /// <returns>True when the bit is set.</returns>
        private bool Capability(MailboxDomain domain, int bit)
        {
            return ((this.mailboxService.ReadMailbox(CapabilitiesCommand, (byte)domain, 0) >> bit) & 1) == 1;
        }
    }
}
