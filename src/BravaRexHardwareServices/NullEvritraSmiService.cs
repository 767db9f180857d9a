/*
 * Implements IEvritraSmiService without touching hardware: every getter returns 0 and the LED
 * setter ignores its arguments.
 */
namespace BravaRex.HardwareServices
{
    public class NullEvritraSmiService: IEvritraSmiService
    {
        public uint GetSystemIdentity(ushort port)
        {
            return 0;
        }

        public uint GetMaximumProfile(ushort port)
        {
            return 0;
        }

        public uint GetActiveLedColor(ushort port)
        {
            return 0;
        }

        public void SetActiveLedColor(ushort port, uint colorCode)
        {
        }
    }
}
