namespace BravaRex.HardwareServices
{
    using BravaRex.Common;

   /// <summary>
   /// Service to read and write the OC mailbox
   /// </summary>
    public class NullOcMailboxService : IOcMailboxService
    {
        /// <summary>
        /// Initializes a new instance of the NullOcMailboxService class.
        /// </summary>
        public NullOcMailboxService()
        {
        }
      
        /// <summary>
        /// Submits a read to the OC mailbox.
        /// </summary>
        /// <param name="command">Mailbox command</param>
        /// <param name="param1">Mailbox first parameter</param>
        /// <param name="param2">Mailbox second parameter</param>
        /// <returns>The result of the mailbox read</returns>
        public uint ReadMailbox(byte command, byte param1, byte param2)
        {
            // Every mailbox call returns 0, which is a success completion code in
            // OcMailboxService, so callers take the writes as accepted.
            return 0;
        }

        /// <summary>
        /// Submits a multi core read to the OC mailbox.
        /// </summary>
        /// <param name="command">Mailbox command</param>
        /// <param name="param1">Mailbox first parameter</param>
        /// <param name="param2">Mailbox second parameter</param>
        /// <param name="affinity">The cores to execute the read on</param>
        /// <returns>The result of the mailbox read</returns>
        public uint ReadMultiCoreMailbox(byte command, byte param1, byte param2, ulong affinity)
        {
            return 0;
        }

        /// <summary>
        /// Submits a write to the OC mailbox.
        /// </summary>
        /// <param name="data">The data to write to the mailbox</param>
        /// <param name="command">Mailbox command</param>
        /// <param name="param1">Mailbox first parameter</param>
        /// <param name="param2">Mailbox second parameter</param>
        /// <returns>The result of the mailbox write</returns>
        public uint WriteMailbox(ulong data, byte command, byte param1, byte param2)
        {
            return 0;
        }

        /// <summary>
        /// Read from the OC Mailbox
        /// </summary>
        /// <param name="command">Mailbox command</param>
        /// <param name="param1">Mailbox first parameter</param>
        /// <param name="param2">Mailbox second parameter</param>
        /// <returns>The completion code of the mailbox read</returns>
        public uint ReadMailboxForCompletionCode(byte command, byte param1, byte param2)
        {
            return 0;
        }

        /// <summary>
        /// Submits a multi core write to the OC mailbox.
        /// </summary>
        /// <param name="data">The data to write to the mailbox</param>
        /// <param name="command">Mailbox command</param>
        /// <param name="param1">Mailbox first parameter</param>
        /// <param name="param2">Mailbox second parameter</param>
        /// <param name="affinity">The cores to execute the write on</param>
        /// <returns>The result of the mailbox write</returns>
        public uint WriteMultiCoreMailbox(ulong data, byte command, byte param1, byte param2, ulong affinity)
        {
            return 0;
        }
    }
}
