/*
 * Result of checking a profile signature: absent, invalid or verified.
 */
namespace MineMex.Profile
{
    internal enum ProfileSignature
    {
        DoesNotExist,
        Invalid,
        Verified
    }
}
