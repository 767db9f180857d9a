namespace BravaRex.Common
{
    /// <summary>
    /// The BIOS/MSR driver, which backs the MSR, OC mailbox, SMI, MCH BAR and PCI services.
    /// </summary>
    public interface IMsrDriverWrapper : IDriverWrapper
    {
    }
}
