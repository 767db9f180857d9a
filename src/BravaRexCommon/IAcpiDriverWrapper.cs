namespace BravaRex.Common
{
    /// <summary>
    /// The ACPI driver, which backs the ACPI control table and the ACPI monitors.
    /// </summary>
    public interface IAcpiDriverWrapper : IDriverWrapper
    {
    }
}
