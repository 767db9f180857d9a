/*
 * Declares HPET register access, with each register chosen by an HpetOffset value and each read or
 * write given a width in bytes.
 */
using System;

namespace BravaRex.HardwareServices
{
    public enum HpetOffset : uint
    {        
        GeneralCapabilities = 0x00,
        GeneralConfiguration = 0x01,
        MainCounterValue = 0x02
    };


    public interface IHpetService
    {

        UInt32 WriteHpetOffset(HpetOffset offset, UInt64 value,
                uint dataWidthInBytes);

        /// <summary>
        /// The value comes back as raw bytes, so the caller decodes it.
        /// </summary>
        Byte[] ReadHpetOffset(HpetOffset offset, UInt32 dataWidthInBytes);
    }
}
