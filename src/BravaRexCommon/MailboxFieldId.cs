namespace BravaRex.Common
{
    /// <summary>
    /// Identifies a field of the overclocking mailbox.
    /// </summary>
    public enum MailboxFieldId
    {
    }
}
