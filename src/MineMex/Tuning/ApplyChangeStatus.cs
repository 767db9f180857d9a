/*
 * Result of applying changes; ACS_Succeeded is zero and therefore the default value.
 */
namespace MineMex.Tuning
{
    public enum ApplyChangeStatus
    {
        ACS_Succeeded,
        ACS_Failed,
        ACS_Invalid
    }
}
