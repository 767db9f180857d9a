/*
 * Declares operations addressed by a 16-bit port that read identity, maximum profile and LED color
 * values, and write the LED color.
 */
using System;

namespace BravaRex.HardwareServices
{
    public interface IEvritraSmiService
    {
        UInt32 GetSystemIdentity(UInt16 port);

        UInt32 GetMaximumProfile(UInt16 port);

        UInt32 GetActiveLedColor(UInt16 port);

        void SetActiveLedColor(UInt16 port, UInt32 colorCode);
    }
}
