/*
 * Callback that receives whether the power source is AC.
 */
namespace MineMex.Profile
{
    public delegate void UpdatePowerSourceHandler(bool bAcPower);
}
