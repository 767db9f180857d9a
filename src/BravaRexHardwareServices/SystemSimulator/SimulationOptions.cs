namespace BravaRex.HardwareServices.SystemSimulator
{
    /// <summary>
    /// One [SIMULATION_OPTIONS] row: which hardware areas the simulator stands in for.
    /// </summary>
    public class SimulationOptions
    {
        /// <summary>
        /// Gets or sets a value indicating whether the MSR and CPUID access is simulated.
        /// </summary>
        public bool SimulateMsr { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the SMI access is simulated.
        /// </summary>
        public bool SimulateSmi { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the ACPI control table is simulated.
        /// </summary>
        public bool SimulateAcpiTables { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the watchdog is simulated.
        /// </summary>
        public bool SimulateWatchdog { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the ACPI monitoring is simulated.
        /// </summary>
        public bool SimulateAcpiMonitoring { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the MCH BAR data is simulated.
        /// </summary>
        public bool SimulateMchBarOffsetData { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the PCI data is simulated.
        /// </summary>
        public bool SimulatePciData { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the platform detection is simulated.
        /// </summary>
        public bool SimulatePlatformDetect { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the ICC clock control is simulated.
        /// </summary>
        public bool SimulateIcc { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the system restart is simulated.
        /// </summary>
        public bool SimulateRestart { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the OC mailbox is simulated.
        /// </summary>
        public bool SimulateOcMailbox { get; set; }
    }
}
