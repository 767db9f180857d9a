namespace BravaRex.HardwareServices
{
    using BravaRex.Common;

    /// <summary>
    /// Null HPET service implementation.
    /// </summary>
    public class NullHpetService : IHpetService
    {
        public NullHpetService()
        {
            
        }

        /// <summary>
        /// Return null.
        /// </summary>
        public byte[] ReadHpetOffset(HpetOffset offset, uint dataWidthInBytes)
        {
            // Callers must handle a null buffer, since no data is available.
            return null;
        }

        /// <summary>
        /// Return, log.
        /// </summary>
        public uint WriteHpetOffset(HpetOffset offset, ulong value, uint dataWidthInBytes)
        {
            // Logs the request so calls are still traceable, and reports 0 as success.
            Log.LogInformation("WriteHpetOffset called for offset: " + offset + " for value: " + value);
            return 0;
        }
    }
}
