namespace BravaRex.HardwareAccess
{
    /// <summary>
    /// This interface will provide access to certain features needed by
    /// MsrAccess to execute controlled writes used to perform modified
    /// MSR non-MMIO writes.  The interface provides this device with
    /// access to information that defines write sizes and MD CLK phases
    /// needed to appropriately configure this device before issuing such
    /// writes.
    /// </summary>
    public interface IWriteSteppingConfiguration
    {
        // The following method will provide information about whether
        // the corresponding device has a value for the control supplied
        // that needs to be written using stepping.  If the value is 
        // returned as true, the stepSize parameter will return the size
        // of the step in raw Ocma.exe ticks for the step size.
        // No conversion other than Ocma.exe to Msr tick should need to
        // be performed.  All other conversions are handled by the methods
        // in the IWriteStepping object being supplied by the HardwareAccessLayer
        // when the below methods are called.
        bool ControlRequiresStepping(uint controlId, out decimal stepSize);
    }
}
