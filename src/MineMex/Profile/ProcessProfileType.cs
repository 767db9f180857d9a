/*
 * Distinguishes profile handling on AC power from handling on battery.
 */
namespace MineMex.Profile
{
    internal enum ProcessProfileType
    {
        ACPower,
        Battery,
    }
}
