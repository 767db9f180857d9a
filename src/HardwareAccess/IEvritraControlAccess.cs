/*
 * Contract for reading a support flag and maximum profile, and getting or setting an LED colour
 * code.
 */
namespace BravaRex.HardwareAccess
{
    public interface IEvritraControlAccess
    {
        bool GetUtilitySupportFlag();

        uint GetMaximumProfile();

        uint GetActiveLedColor();

        void SetActiveLedColor(uint colorCode);
    }
}
