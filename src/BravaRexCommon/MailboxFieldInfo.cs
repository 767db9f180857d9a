namespace BravaRex.Common
{
    /// <summary>
    /// Describes a field of the overclocking mailbox.
    /// </summary>
    public class MailboxFieldInfo
    {
    }
}
