/*
 * Modifier keys for hotkeys, with explicit numeric values that stay fixed if members are
 * reordered.
 */
namespace MineMex.Profile
{
    public enum HotkeyModifier
    {
        SHIFT = 16,
        CONTROL = 17,
        ALT = 18
    }
}
