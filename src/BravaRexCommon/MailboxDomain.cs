namespace BravaRex.Common
{
    /// <summary>
    /// The domains of the overclocking mailbox.
    /// </summary>
    public enum MailboxDomain
    {
        /// <summary>The IA cores.</summary>
        Core = 0,

        /// <summary>The graphics.</summary>
        Gpu = 1,

        /// <summary>The ring (cache).</summary>
        Ring = 2,

        /// <summary>The system agent.</summary>
        SystemAgent = 3,

        /// <summary>The second IA core domain.</summary>
        IA2 = 4,

        /// <summary>The fused core and ring domain.</summary>
        Fused = 5,

        /// <summary>The graphics, as the service information names it.</summary>
        Graphics = 6,
    }
}
