/*
 * Simulates the platform's hardware access services in memory, driven by a text description or by
 * lists passed in directly. Load(string) splits the text into '@'-separated sections, and each
 * section's bracketed header line picks which in-memory table its body fills. Every service call
 * then reads from or writes into those tables instead of touching hardware, so values stored by
 * PCI, MCH-BAR, BIOS-setting, SMI and clock writes are what later reads of the same entry return.
 * One of the Load overloads must run first: most tables start null, and many methods index into
 * them without a null check. ExportData writes the main tables back out in the same section
 * format.
 */
#define CODE_ANALYSIS
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using BravaRex.Common;
using Microsoft.Win32.SafeHandles;
using PlatformDetection;

namespace BravaRex.HardwareServices.SystemSimulator
{
    /// <summary>
    /// Implements every hardware service interface on one object, so all the services share the
    /// same loaded tables. A value written through one interface is visible to any other member
    /// that reads the same table.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Will need to be done at a later point.")]
    public class BasicSystemSimulator : IOcMailboxService, IMsrService, IAcpiHardwareService, ISmiHardwareService, IWatchdogService, IAcpiMonitoringService, IMchBarService, PlatformDetection.IPlatformDetect, IIccHardwareService, IPciHardwareService
    {
        /// <summary>
        /// Cache of SMI setting values keyed by control id. It stays empty until the first
        /// ReadValues call fills it from the BIOS table. From then on it is the only source
        /// ReadValues uses and the only target WriteValues updates.
        /// </summary>
        private Dictionary<uint, uint> smiData = new Dictionary<uint, uint>();
        /// <summary>
        /// Discrete-value tables keyed by the number in a "[DISCRETE.n]" header. A repeated number
        /// in the text replaces the earlier table.
        /// </summary>
        private Dictionary<uint, List<RawDiscreteInput>> discreteItems = new Dictionary<uint, List<RawDiscreteInput>>();
        /// <summary>
        /// XMP profile tables keyed by the number in an "[XMP.n]" header. GetXmpData only serves
        /// keys 0 to 2.
        /// </summary>
        private Dictionary<uint, List<RawXmpInput>> xmpItems = new Dictionary<uint, List<RawXmpInput>>();
        /// <summary>
        /// Upper-cased MsrFieldId names mapped to their enum values. The map is static, so it is
        /// built once by the first OverloadMsr call that gets that far and is then shared by every
        /// instance.
        /// </summary>
        private static Dictionary<string, MsrFieldId> msrFieldMap;
        private readonly MsrFieldResolver msrResolver = new MsrFieldResolver();

        /// <summary>
        /// BIOS control table from the [BIOS] section. It backs GetAvailableControls, Read and
        /// Write, and supplies the first SMI values read.
        /// </summary>
        private List<BiosDeviceInput> inputItems = null;
        private List<RawMsrInput> rawMsrItems = null;
        private List<RawMailboxInput> rawOcMailboxCmdItems = null;
        private List<CpuInfoInput> cpuInfo = null;
        private List<RawSmiAddress> smiAddresses = null;
        private List<SimulationOptions> simulationOptions = null;
        private List<RawWatchdog> watchdogItems = null;
        private List<RawAcpiMonitoringParameters> monitoringParameters = null;
        private List<RawAcpiMonitor> thermalMonitoringItems = null;
        private List<RawAcpiMonitor> voltageMonitoringItems = null;
        private List<RawAcpiMonitor> fanMonitoringItems = null;
        private List<RawMchBarData> mchBarDataItems = null;
        private List<RawPciAccessData> pciDataItems = null;
        /// <summary>
        /// Platform detection rows; only the first row is ever consulted.
        /// </summary>
        private List<RawPlatformDetect> platformDetectItems = null;

        private List<RawIccFrequency> iccSupportedFrequencies = null;
        private List<RawIccInput> iccParameters = null;

        public string Version { get { return "0.0.0.0"; } }

        /// <summary>
        /// Returns a new empty list on every get, so callers never see driver records from the
        /// simulator.
        /// </summary>
        public List<SmiDriverRecord> HardwareRecords
        {
            get
            {
                return new List<SmiDriverRecord>();
            }
        }

        public bool IsiGfxPresent
        {
            get 
            { 
                // Guarded read: reports false when no platform detection rows are loaded, instead
                // of throwing.
                return (platformDetectItems != null) && (platformDetectItems.Count > 0) && (platformDetectItems[0].IsiGfxPresent); 
            }
        }

        public bool IsGt4Enable
        {
            get
            {
                return (platformDetectItems != null) && (platformDetectItems.Count > 0) && (platformDetectItems[0].IsGt4Enable);
            }
        }

        /// <summary>
        /// Unlike IsiGfxPresent and IsGt4Enable, this and the platform properties below index row 0
        /// directly, so they throw when the table is null or empty.
        /// </summary>
        public bool IsXtuSupported { get { return platformDetectItems[0].IsXtuSupported; } }

        public PlatformType TypeOfPlatform { get { return platformDetectItems[0].TypeOfPlatform; } }

        public PlatformName Platform { get { return platformDetectItems[0].Platform; } }

        public ProcessorName Processor { get { return platformDetectItems[0].Processor; } }

        public string MemoryInfoString { get { return platformDetectItems[0].MemoryInfoString; } }

        public string PlatformInfoString { get { return platformDetectItems[0].PlatformInfoString; } }

        public string MotherboardInfoString { get { return platformDetectItems[0].MotherboardInfoString; } }

        public string CpuInfoString { get { return platformDetectItems[0].CpuInfoString; } }

        public uint StartControlCode { get; set; }        


        /// <summary>
        /// Yields options only when exactly one row was loaded. No rows, several rows, or no table
        /// all give null.
        /// </summary>
        public SimulationOptions GetSimulationOptions()
        {
            if ((simulationOptions == null) || (simulationOptions.Count != 1))
            {
                return null;
            }
            return simulationOptions.First();
        }

        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times", Justification="Not disposing twice")] 
        public void SelfTest()
        {
            foreach (String name in System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceNames())
            {
                Console.WriteLine(name);
            }
            const string exampleBios = "BravaRex.SystemSimulator.SampleBioses.SmackoverBloomfield.txt";
            // The two nested usings dispose the reader and then the stream; the suppression on the
            // method covers that pattern.
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(exampleBios))
            using (TextReader reader = new StreamReader(stream))
            {
                var content = reader.ReadToEnd();
                Load(content);
            }

            foreach (var item in rawMsrItems)
            {
                Console.WriteLine(item.ActualAddress + ":" + item.ActualValue);
            }
        }

        /// <summary>
        /// Replaces the tables by reference, so later writes through this simulator change the
        /// caller's list items. The discrete, XMP and ICC tables are left as they were, and it
        /// always returns true.
        /// </summary>
        public bool Load(List<RawSmiAddress> smiInput, List<BiosDeviceInput> bios, List<RawMsrInput> msrInput, List<RawMailboxInput> mailboxInput, List<CpuInfoInput> cpuInput, List<SimulationOptions> simulationInput, List<RawWatchdog> watchdogInput, List<RawAcpiMonitoringParameters> monitoringParameterInput, List<RawAcpiMonitor> voltageMonitorInput, List<RawAcpiMonitor> thermalMonitorInput, List<RawAcpiMonitor> fanMonitorInput, List<RawMchBarData> mchBarDataInput, List<RawPciAccessData> pciDataInput, List<RawPlatformDetect> platformDetectInput)
        {
            smiAddresses = smiInput;
            inputItems = bios;
            rawMsrItems = msrInput;
            rawOcMailboxCmdItems = mailboxInput;
            cpuInfo = cpuInput;
            simulationOptions = simulationInput;
            watchdogItems = watchdogInput;
            monitoringParameters = monitoringParameterInput;
            voltageMonitoringItems = voltageMonitorInput;
            thermalMonitoringItems = thermalMonitorInput;
            fanMonitoringItems = fanMonitorInput;
            mchBarDataItems = mchBarDataInput;
            pciDataItems = pciDataInput;
            platformDetectItems = platformDetectInput;
            return true;
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Simulator Code / Non-Production - It Sucks")] 
        public bool Load(string data)
        {
            if (data == null)
            {
                return false;
            }

            // Any exception ends parsing but is only logged. Sections already read stay loaded,
            // and the result still depends only on simulationOptions.
            try
            {
                // Sections are processed in text order. This matters because [MSR_OVERLOADS]
                // patches the already loaded MSR table and [SMI_OVERLOADS] patches the already
                // loaded BIOS table, so those must come after [RAWMSR] and [BIOS].
                foreach (var section in data.Split(new char[] { '@' }))
                {
                    // The first non-empty line is the header and the rest is the table body. Lines
                    // are split on Environment.NewLine, so text using other line endings stays as
                    // one line.
                    var sectionChunks = section.Trim().Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                    if (sectionChunks.Count() > 0)
                    {
                        string otherData = string.Empty;
                        StringBuilder builder = new StringBuilder();
                        // Starting at 1 skips the header; the remaining lines are rejoined with a
                        // newline after each one, for TableReader.
                        for (int i = 1; i < sectionChunks.Count(); i++)
                        {
                            builder.Append(sectionChunks[i]);
                            builder.Append(Environment.NewLine);
                        }

                        otherData = builder.ToString();
                        // Headers are compared one by one rather than with else-if. A header
                        // matches at most one of the exact names, but the DISCRETE and XMP checks
                        // below still run for every section.
                        if (sectionChunks[0].Trim() == "[SMIADDRESS]")
                        {
                            Log.LogInformation("Smi simulation found");
                            smiAddresses = TableReader<RawSmiAddress>.ReadItems(otherData);
                        }


                        if (sectionChunks[0].Trim() == "[BIOS]")
                        {
                            Log.LogInformation("Bios simulation found");
                            inputItems = TableReader<BiosDeviceInput>.ReadItems(otherData);
                        }

                        if (sectionChunks[0].Trim() == "[ACPIMONITORING]")
                        {
                            Log.LogInformation("Acpi-monitoring simulation found");
                            monitoringParameters = TableReader<RawAcpiMonitoringParameters>.ReadItems(otherData);
                        }

                        if (sectionChunks[0].Trim() == "[ACPIMONITORINGTHERMAL]")
                        {
                            Log.LogInformation("ACPI Thermal Monitoring Simulation Found");
                            thermalMonitoringItems = TableReader<RawAcpiMonitor>.ReadItems(otherData);
                        }


                        if (sectionChunks[0].Trim() == "[ACPIMONITORINGVOLTAGE]")
                        {
                            Log.LogInformation("ACPI Voltage Monitoring Simulation Found");
                            voltageMonitoringItems = TableReader<RawAcpiMonitor>.ReadItems(otherData);
                        }


                        if (sectionChunks[0].Trim() == "[ACPIMONITORINGFAN]")
                        {
                            Log.LogInformation("ACPI Fan Monitoring Simulation Found");
                            fanMonitoringItems = TableReader<RawAcpiMonitor>.ReadItems(otherData);
                        }


                        if (sectionChunks[0].Trim() == "[RAWMSR]")
                        {
                            Log.LogInformation("Raw Msr simulation found");
                            rawMsrItems = TableReader<RawMsrInput>.ReadItems(otherData);
                        }
                        if (sectionChunks[0].Trim() == "[OCMAILBOXCOMMANDS]")
                        {
                            Log.LogInformation("OC Mailbox commands simulation found");
                            rawOcMailboxCmdItems = TableReader<RawMailboxInput>.ReadItems(otherData);
                        }

                        if (sectionChunks[0].Trim() == "[MCHBAROFFSET]")
                        {
                            Log.LogInformation("MCH-BAR Offset Data Simulation found");
                            mchBarDataItems = TableReader<RawMchBarData>.ReadItems(otherData);
                        }                        

                        if (sectionChunks[0].Trim() == "[PCIDATA]")
                        {
                            Log.LogInformation("PCI Data Simulation found");
                            pciDataItems = TableReader<RawPciAccessData>.ReadItems(otherData);
                        }

                        if (sectionChunks[0].Trim() == "[MSR_OVERLOADS]")
                        {
                            Log.LogInformation("MSR Overloads found");
                            // Each overload is applied at once to rawMsrItems. With no [RAWMSR]
                            // loaded yet, every row only logs an error.
                            TableReader<MsrOverload>.ReadItems(otherData).ForEach(p => { this.OverloadMsr(p); });
                        }

                        if (sectionChunks[0].Trim() == "[SMI_OVERLOADS]")
                        {
                            Log.LogInformation("SMI Overloads found");
                            // Only BIOS rows already loaded are changed; ids with no row are
                            // skipped silently.
                            TableReader<SmiOverload>.ReadItems(otherData).ForEach(p => { OverloadSmi(p); });
                        }

                        if (sectionChunks[0].Trim() == "[CPUINFO]")
                        {
                            Log.LogInformation("Cpu Info simulation found");
                            cpuInfo = TableReader<CpuInfoInput>.ReadItems(otherData);
                        }

                        if (sectionChunks[0].Trim() == "[SIMULATION_OPTIONS]")
                        {
                            simulationOptions = TableReader<SimulationOptions>.ReadItems(otherData);
                        }

                        if (sectionChunks[0].Trim() == "[WATCHDOG]")
                        {
                            Log.LogInformation("Watchdog simulation found");
                            watchdogItems = TableReader<RawWatchdog>.ReadItems(otherData);
                        }

                        if (sectionChunks[0].Trim() == "[PLATFORMDETECT]")
                        {
                            Log.LogInformation("Platform Detection Simulation Found");
                            platformDetectItems = TableReader<RawPlatformDetect>.ReadItems(otherData);
                        }

                        if(sectionChunks[0].Trim() == "[ICCINPUT]")
                        {
                            Log.LogInformation("ICC Input Simulation Found");
                            iccParameters = TableReader<RawIccInput>.ReadItems(otherData);
                        }

                        if(sectionChunks[0].Trim() == "[ICCSUPPORTEDFREQUENCIES]")
                        {
                            Log.LogInformation("ICC Supported Frequencies Simulation Found");
                            iccSupportedFrequencies = TableReader<RawIccFrequency>.ReadItems(otherData);
                        }

                        // Any header containing DISCRETE is treated as "[DISCRETE.n]". For
                        // "[DISCRETE.7]" the removals leave "7" and the key becomes 7; a
                        // non-numeric remainder makes Convert throw, which ends the load.
                        if (sectionChunks[0].Trim().Contains("DISCRETE"))
                        {
                            var id = Convert.ToUInt32(sectionChunks[0].Trim().Replace("[DISCRETE.", string.Empty).Replace("]", string.Empty));
                            var items = TableReader<RawDiscreteInput>.ReadItems(otherData);
                            discreteItems[id] = items;
                        }

                        // Same parsing as the discrete case: "[XMP.2]" leaves "2", so the rows are
                        // stored under key 2.
                        if (sectionChunks[0].Trim().Contains("XMP"))
                        {
                            var id = Convert.ToUInt32(sectionChunks[0].Trim().Replace("[XMP.", string.Empty).Replace("]", string.Empty));
                            var items = TableReader<RawXmpInput>.ReadItems(otherData);
                            xmpItems[id] = items;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogError(e, "Exception occurred loading system simulator");
            }

            if (simulationOptions != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Writes sections in a fixed order, each a header, the table text and a "\r\n@\r\n"
        /// separator. Simulation options come last with no trailing separator, so Load(string) can
        /// read the result back. The ACPI monitoring and ICC tables are not written.
        /// </summary>
        public string ExportData()
        {
            StringBuilder data = new StringBuilder();
            data.Append("[BIOS]\r\n");
            data.Append(TableReader<BiosDeviceInput>.WriteItems(inputItems));
            data.Append("\r\n@\r\n");

            // Keys come back out as headers, so key 7 is written as "[DISCRETE.7]", the form Load
            // parses.
            foreach (var kvp in discreteItems)
            {
                data.AppendFormat("[DISCRETE.{0}]\r\n", kvp.Key);
                data.Append(TableReader<RawDiscreteInput>.WriteItems(kvp.Value));
                data.Append("\r\n@\r\n");
            }

            foreach (var kvp in xmpItems)
            {
                data.AppendFormat("[XMP.{0}]\r\n", kvp.Key);
                data.Append(TableReader<RawXmpInput>.WriteItems(kvp.Value));
                data.Append("\r\n@\r\n");
            }

            data.Append("[OCMAILBOXCOMMANDS]\r\n");
            data.Append(TableReader<RawMailboxInput>.WriteItems(rawOcMailboxCmdItems));
            data.Append("\r\n@\r\n");

            data.Append("[RAWMSR]\r\n");
            data.Append(TableReader<RawMsrInput>.WriteItems(rawMsrItems));
            data.Append("\r\n@\r\n");

            data.Append("[CPUINFO]\r\n");
            data.Append(TableReader<CpuInfoInput>.WriteItems(cpuInfo));
            data.Append("\r\n@\r\n");

            data.Append("[WATCHDOG]\r\n");
            data.Append(TableReader<RawWatchdog>.WriteItems(watchdogItems));
            data.Append("\r\n@\r\n");

            data.Append("[SMIADDRESS]\r\n");
            data.Append(TableReader<RawSmiAddress>.WriteItems(smiAddresses));
            data.Append("\r\n@\r\n");

            data.Append("[MCHBAROFFSET]\r\n");
            data.Append(TableReader<RawMchBarData>.WriteItems(mchBarDataItems));
            data.Append("\r\n@\r\n");

            data.Append("[PCIDATA]\r\n");
            data.Append(TableReader<RawPciAccessData>.WriteItems(pciDataItems));
            data.Append("\r\n@\r\n");

            data.Append("[PLATFORMDETECT]\r\n");
            data.Append(TableReader<RawPlatformDetect>.WriteItems(platformDetectItems));
            data.Append("\r\n@\r\n");

            data.Append("[SIMULATION_OPTIONS]\r\n");
            data.Append(TableReader<SimulationOptions>.WriteItems(simulationOptions));
            return data.ToString();
        }

        /// <summary>
        /// First throws InvalidOperationException when no row has this offset id. The width
        /// argument does not affect the read.
        /// </summary>
        public uint ReadMchBarOffset(MchBarOffset offset, uint dataWidthInBytes)
        {
            return mchBarDataItems.First(v => v.OffsetId == (uint)offset).DataValue;
        }

        public uint WriteMchBarOffset(MchBarOffset offset, uint value, uint dataWidthInBytes)
        {
            // The width is in bytes: a width of 4 gives the mask 0xFFFFFFFF, 2 gives 0xFFFF. The
            // shift is done on ulong, since a shift of 32 on uint would wrap to 0.
            var dataMask = (uint)~(ulong.MaxValue << (int)(dataWidthInBytes * 8));
            // The masked value is stored in the matching row, so the next ReadMchBarOffset returns
            // it. For example, width 2 and value 0x12345678 store 0x5678.
            mchBarDataItems.First(v => v.OffsetId == (uint)offset).DataValue = value & dataMask;
            return 0;
        }

        /// <summary>
        /// The PCI address is matched as its uint value; First throws when no row matches.
        /// </summary>
        public ulong ReadPciData(PciAddress address)
        {
            return pciDataItems.First(v => v.Address == (uint)address).DataValue;
        }

        public uint WritePciData(PciAddress address, ulong value)
        {
            // Stores the full 64-bit value in the row with no width masking, and always reports 0.
            pciDataItems.First(v => v.Address == (uint)address).DataValue = value;
            return 0;
        }

        /// <summary>
        /// Both SMI address setters accept and ignore their argument.
        /// </summary>
        public void SetSmiAddress(uint address)
        {
        }

        public void SetSmiPhysicalAddress(uint smiphysicaladdress)
        {
        }


        /// <summary>
        /// An address with no row reads as 0, the same as a row whose value is 0.
        /// </summary>
        public ulong ReadRawMsr(ulong address)
        {
            var output = rawMsrItems.FirstOrDefault(p => p.ActualAddress == address);
            if (output == null)
            {
                return 0;
            }
            return output.ActualValue;
        }

        /// <summary>
        /// Returns 0x0FFFFFFF for an unknown address and 0 on success. The value is stored as
        /// decimal text in the row's Value property.
        /// </summary>
        public uint WriteRawMsr(ulong address, ulong value)
        {
            var output = rawMsrItems.FirstOrDefault(p => p.ActualAddress == address);
            if (output == null)
            {
                return 0x0FFFFFFF;
            }
            var index = rawMsrItems.IndexOf(output);
            rawMsrItems[index].Value = value.ToString();
            return 0;
        }

        /// <summary>
        /// Simulates a per-core read of four MSRs. Each of the four arrays has 64 slots, one per
        /// core bit of the simulated affinity. Cores whose bit is set get the same single-entry
        /// value, and all other slots stay 0.
        /// </summary>
        public MsrMultiCoreReadOutput ReadRawMultiCoreMsr(byte[] input)
        {
            var rawInput = StructSerializer.RawDeserialize<MsrMultiCoreRead>(input, 0);
            MsrMultiCoreReadOutput output;
            output = new MsrMultiCoreReadOutput() { };
            var affinity = CalculateAffinity();
            output.Affinity = affinity;
            output.MsrData = new ulong[4][];
            output.MsrData[0] = new ulong[64];
            output.MsrData[1] = new ulong[64];
            output.MsrData[2] = new ulong[64];
            output.MsrData[3] = new ulong[64];

            var value0 = ReadRawMsr(rawInput.Msr0);
            var value1 = ReadRawMsr(rawInput.Msr1);
            var value2 = ReadRawMsr(rawInput.Msr2);
            var value3 = ReadRawMsr(rawInput.Msr3);

            // Walks the affinity one bit per core, lowest bit first. With affinity 0b101, slots 0
            // and 2 are filled and slot 1 stays 0.
            for (int i = 0; i < output.MsrData[0].Length; i++)
            {
                if ((affinity & 0x1) > 0)
                {
                    output.MsrData[0][i] = value0;
                    output.MsrData[1][i] = value1;
                    output.MsrData[2][i] = value2;
                    output.MsrData[3][i] = value3;
                }

                affinity = affinity >> 1;
            }

            // These counters come from the host clock, not from the MSR table: the current
            // millisecond component (0 to 999) and the system tick count.
            output.CyclesSinceLastReboot = (ulong)DateTime.Now.Millisecond;
            output.MsSinceLastReboot = (ulong)Environment.TickCount;
            return output;
        }

        /// <summary>
        /// Updates the single shared entry for the address and does not use the affinity argument.
        /// Bits set in andMask are cleared, then dataOrMask is ORed in. For example, value 0xF0,
        /// andMask 0x30 and dataOrMask 0x01 give 0xC1. An unknown address returns 0x0FFFFFFF.
        /// </summary>
        public uint WriteRawMultiCoreMsr(uint address, ulong affinity, ulong andMask, ulong dataOrMask)
        {
            var msrItem = rawMsrItems.FirstOrDefault(p => p.ActualAddress == address);
            if (msrItem == null)
            {
                return 0x0FFFFFFF;
            }

            var value = Convert.ToUInt64(msrItem.ActualValue);
            value = (value & ~(andMask)) | dataOrMask;
            msrItem.Value = value.ToString();
            return 0;
        }

        /// <summary>
        /// Collects every CPU info row of the given type, sorted by Index, and returns their values
        /// in that order. The result is empty when no row matches; a null table throws.
        /// </summary>
        public List<uint> ReadCpuInfo(uint cpuInfoType)
        {
            Log.LogInformation("Read CPU Info on simulator called for type: " + cpuInfoType);
            var output = new List<uint>();
            foreach (var item in cpuInfo.Where(p => p.CpuInfoType == cpuInfoType).OrderBy(p => p.Index))
            {
                output.Add(item.ActualValue);
            }

            Log.LogInformation("Returning matches from ReadCpuInfo: " + output.Count);

            return output;
        }

        /// <summary>
        /// Selects and orders rows exactly as ReadCpuInfo does, matching on the function type.
        /// </summary>
        public List<uint> ReadCpuInfoRetrieve(uint cpuFunctionInfoType, uint cpuSubfunctionInfoType)
        {
            Log.LogInformation("Read CPU Info on simulator called for type: " + cpuFunctionInfoType + "," + cpuSubfunctionInfoType);
            var output = new List<uint>();
            foreach (var item in cpuInfo.Where(p => p.CpuInfoType == cpuFunctionInfoType).OrderBy(p => p.Index))
            {
                output.Add(item.ActualValue);
            }

            Log.LogInformation("Returning matches from ReadCpuInfo: " + output.Count);

            return output;
        }

        /// <summary>
        /// Builds 64 per-core results using the simulated affinity from CalculateAffinity in place
        /// of the affinity argument. Every selected core gets the same first four values of the
        /// requested type, so fewer than four matching rows makes the indexing throw once a core
        /// bit is set.
        /// </summary>
        public CpuPerCoreIdResults ReadPerCoreCpuInfo(ulong affinity, int infoType, int infoParam)
        {
            var output = new CpuPerCoreIdResults();
            affinity = CalculateAffinity();
            output.Affinity = affinity;
            output.CpuInfo = new CpuPerCoreInfo[64];
            var results = ReadCpuInfo((uint)infoType);
            for (int i = 0; i < output.CpuInfo.Length; i++)
            {
                if ((affinity & 0x1) > 0)
                {
                    output.CpuInfo[i].CpuInfo0 = (int)results[0];
                    output.CpuInfo[i].CpuInfo1 = (int)results[1];
                    output.CpuInfo[i].CpuInfo2 = (int)results[2];
                    output.CpuInfo[i].CpuInfo3 = (int)results[3];
                }
                affinity = affinity >> 1;
            }

            return output;
        }

        /// <summary>
        /// Converts every BIOS row into a control description and always reports error 0. The byte
        /// and ushort casts are narrowing, so values too wide for those fields keep only their low
        /// bits.
        /// </summary>
        public void GetAvailableControls(out uint errorCode, out byte[] outBuffer)
        {
            var output = new List<AcpiControlInfo>();
            foreach(var item in inputItems)
            {
                AcpiControlInfo control;
                control = new AcpiControlInfo();
                control.Id = item.Id;
                control.DefaultValue = item.Default;
                control.MaximumBiosValue = item.MaxData;
                control.MaximumDisplayValue = item.MaxDisplay;
                control.MinimumBiosValue = item.MinData;
                control.MinimumDisplayValue = item.MinDisplay;
                control.Precision = (byte)item.Precision;
                control.Flags = (byte)item.Flags;
                control.ValueCount = (ushort)item.NumItems;
                output.Add(control);
            }

            errorCode = 0;
            outBuffer = AcpiHardwareSerialization.ToGetAvailableControls(output);
        }

        /// <summary>
        /// Error 1 with a null buffer when no [DISCRETE.n] section used this id; otherwise error 0
        /// and the serialized pairs in table order.
        /// </summary>
        public void GetSupportedDiscreteValues(uint implementationType, out uint errorCode, out byte[] outBuffer)
        {
            if(!discreteItems.ContainsKey(implementationType))
            {
                errorCode = 1;
                outBuffer = null;
                return;
            }

            errorCode = 0;
            var output = new List<AcpiDiscreteValue>();
            foreach(var item in discreteItems[implementationType])
            {
                output.Add(new AcpiDiscreteValue() { BiosValue = item.ActualBiosValue, DisplayValue = item.ActualDisplayValue });
            }

            outBuffer = AcpiHardwareSerialization.ToGetSupportedDiscreteValues(output);
        }

        /// <summary>
        /// Profiles above 2 give error 1, a valid but unloaded profile gives error 2, and both
        /// return a null buffer. Each row's Id is narrowed to ushort and Reserved is always 0.
        /// </summary>
        public void GetXmpData(uint profileId, out uint errorCode, out byte[] outBuffer)
        {
            if (profileId > 2)
            {
                errorCode = 1;
                outBuffer = null;
                return;
            }
            else if (!xmpItems.ContainsKey(profileId))
            {
                errorCode = 2;
                outBuffer = null;
                return;
            }

            errorCode = 0;
            var output = new List<XmpDisplayValue>();
            foreach (var item in xmpItems[profileId])
            {
                output.Add(new XmpDisplayValue() { ControlId = (ushort)item.Id, Reserved = 0, Precision = (byte)item.Precision, DisplayValue = item.DisplayValue });
            }

            outBuffer = AcpiHardwareSerialization.ToGetXmpData(output);
        }

        /// <summary>
        /// Returns the address only when exactly one SMI address row is loaded, otherwise 0. With
        /// no [SMIADDRESS] section the table is null and Count throws.
        /// </summary>
        public uint GetSmiCommandValue()
        {
            if (smiAddresses.Count == 1)
            {
                return (uint)smiAddresses[0].Address;
            }

            return 0;
        }

        /// <summary>
        /// Always succeeds, with physical address 0.
        /// </summary>
        public void GetSmiPhysicalAddress(out uint errorCode, out uint physicaladdress)
        {
            errorCode = 0;
            physicaladdress = 0;
        }

        /// <summary>
        /// Error 1 covers both an unknown id and a negative RealtimeActiveValue. Even then a buffer
        /// is returned, with ErrorCode 0 and CurrentValue left at its default, so callers must
        /// check the out code.
        /// </summary>
        public byte[] Read(uint implementationType, out uint errorCode)
        {
            var item = inputItems.FirstOrDefault(p => p.Id == implementationType);
            if (item == null || item.RealtimeActiveValue < 0)
            {
                errorCode = 1;
                return AcpiHardwareSerialization.ToReadBiosSetting(new AcpiBiosRead() { ErrorCode = 0 });
            }

            errorCode = 0;
            return AcpiHardwareSerialization.ToReadBiosSetting(new AcpiBiosRead() { ErrorCode = 0, CurrentValue = (uint)item.RealtimeActiveValue });
        }

        /// <summary>
        /// Stores the value in RealtimeActiveValue as an int, so values above int.MaxValue become
        /// negative. For example, 0x80000000 is stored as -2147483648, and the next Read of that id
        /// then reports error 1.
        /// </summary>
        public uint Write(uint implementationType, uint value, out uint errorCode)
        {
            errorCode = 0;
            var item = inputItems.FirstOrDefault(p => p.Id == implementationType);
            if (item == null)
            {
                errorCode = 1;
            }
            else
            {
                item.RealtimeActiveValue = (int)value;
            }

            return errorCode;
        }

        /// <summary>
        /// Monitors flagged SimulateMonitor get a fresh random reading on each call; the others
        /// report their fixed CurrentValue. The voltage and fan methods below follow the same steps
        /// with their own tables.
        /// </summary>
        public byte[] GetTemperatureSensorData()
        {
            if (thermalMonitoringItems == null)
            {
                throw new InvalidOperationException("No APCI thermal monitors are being simulated");
            }

            // A new Random per call is seeded from the clock, so calls made very close together
            // can produce the same readings.
            var rand = new Random();
            var output = new List<AcpiMonitorInfo>();
            foreach(var item in thermalMonitoringItems)
            {
                AcpiMonitorInfo acpi = new AcpiMonitorInfo() { Reserved = 0, UsageId = item.UsageId, UniqueId = item.UniqueId, CurrentValue = item.CurrentValue };

                if (item.SimulateMonitor)
                {
                    // Random.Next excludes its upper bound: min 30 and max 40 give 30 to 39. A min
                    // above max throws ArgumentOutOfRangeException.
                    acpi.CurrentValue = (uint)rand.Next((int)item.SimulationMin, (int)item.SimulationMax);
                }

                output.Add(acpi);
            }

            return AcpiHardwareSerialization.ToGetMonitorData(output);
        }

        public byte[] GetVoltageSensorData()
        {
            if (voltageMonitoringItems == null)
            {
                throw new InvalidOperationException("No ACPI voltage monitors are being simulated");
            }

            var rand = new Random();
            var output = new List<AcpiMonitorInfo>();
            foreach(var item in voltageMonitoringItems)
            {
                AcpiMonitorInfo acpi = new AcpiMonitorInfo() { Reserved = 0, UsageId = item.UsageId, UniqueId = item.UniqueId, CurrentValue = item.CurrentValue };

                if (item.SimulateMonitor)
                {
                    acpi.CurrentValue = (uint)rand.Next((int)item.SimulationMin, (int)item.SimulationMax);
                }

                output.Add(acpi);
            }

            return AcpiHardwareSerialization.ToGetMonitorData(output);
        }

        public byte[] GetFanSensorData()
        {
            if (fanMonitoringItems == null)
            {
                throw new InvalidOperationException("No ACPI fan monitors are being simulated");
            }


            var rand = new Random();
            var output = new List<AcpiMonitorInfo>();

            foreach(var item in fanMonitoringItems)
            {
                AcpiMonitorInfo acpi = new AcpiMonitorInfo() { Reserved = 0, UsageId = item.UsageId, UniqueId = item.UniqueId, CurrentValue = item.CurrentValue };

                if (item.SimulateMonitor)
                {
                    acpi.CurrentValue = (uint)rand.Next((int)item.SimulationMin, (int)item.SimulationMax);
                }

                output.Add(acpi);
            }

            return AcpiHardwareSerialization.ToGetMonitorData(output);
        }

        /// <summary>
        /// Only the first parameters row is used; a missing or empty table throws instead of
        /// returning a default.
        /// </summary>
        public uint GetSamplingPeriod()
        {
            if (monitoringParameters == null || monitoringParameters.Count == 0)
            {
                throw new InvalidOperationException("No ACPI monitoring parameters are being simulated");
            }

            return monitoringParameters.First().SamplingPeriod;
        }

        public uint GetInterfaceVersion()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// On the first call the SMI cache is seeded from every BIOS row whose SmiActiveValue is
        /// not -1, and those entries are returned. Later calls return only the cache. This means
        /// SMI overloads or BIOS changes made after the first call are not seen, and a first call
        /// that finds no such rows leaves the cache empty for the next call to seed again.
        /// </summary>
        public byte[] ReadValues()
        {
            var output = new List<SmiSettingEntry>();
            if (smiData.Count == 0)
            {
                foreach (var item in inputItems)
                {
                    if (item.SmiActiveValue != -1)
                    {
                        var newEntry = new SmiSettingEntry()
                        {
                            ControlId = item.Id,
                            SettingValue = (uint)item.SmiActiveValue
                        };

                        output.Add(newEntry);
                        smiData[newEntry.ControlId] = newEntry.SettingValue;
                    }

                }
            }
            else
            {
                foreach (var key in smiData.Keys)
                {
                    output.Add(new SmiSettingEntry()
                    {
                        ControlId = key,
                        SettingValue = smiData[key]
                    });
                }
            }

            return SmiHardwareSerialization.ToReadValues(output);
        }

        /// <summary>
        /// Only control ids already in the cache are updated, so writes before the first ReadValues
        /// or for unknown ids have no effect. Each call also writes its input to a new log file
        /// named with the current tick count, and always returns 0.
        /// </summary>
        public uint WriteValues(byte[] writeBuffer)
        {
            var input = SmiHardwareSerialization.FromReadValues(writeBuffer);
            foreach (var item in input)
            {
                try
                {

                    if (smiData.ContainsKey(item.ControlId))
                    {
                        smiData[item.ControlId] = item.SettingValue;
                    }
                }
                catch
                {
                    // This failure is expected, the DTS allows this to fail
                }
            }

            FileStream outputFile = null;
            try
            {
                // The file is opened in the XTU log data directory. Failures here or while writing
                // are only logged, so the SMI values are still updated.
                outputFile = new FileStream(Path.Combine(BravaRex.Common.FileSystemCommon.XtuLogDataDirectory, string.Format("smilog-{0}.log", DateTime.Now.Ticks)), FileMode.Create);
                using (var writer = new StreamWriter(outputFile))
                {
                    // From here the StreamWriter owns the file stream and disposes it. Clearing
                    // the local means the finally block only disposes the stream when the writer
                    // was never created.
                    outputFile = null;
                    foreach (var item in input)
                    {
                        writer.WriteLine(string.Format("{0},{1}", item.ControlId, item.SettingValue));
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogError(e + "Failed to write out the SMI write log");
            }
            finally
            {
                if (outputFile != null)
                {
                    outputFile.Dispose();
                }
            }

            return 0;
        }

        /// <summary>
        /// Wraps a field name and value into an overload record and applies it like a
        /// [MSR_OVERLOADS] row.
        /// </summary>
        public void OverloadMsr(string msrName, string value)
        {
            var overload = new MsrOverload() { Field = msrName, Value = value };
            OverloadMsr(overload);
        }

        /// <summary>
        /// Returns the ids of every ICC clock with the given usage, possibly none. The ICC table
        /// must have been loaded or this throws.
        /// </summary>
        public IEnumerable<uint> GetClockId(IccClockUsage usage)
        {
            return iccParameters.Where(v => v.Usage == usage).Select(v=> v.ClockId).ToList();            
        }

        /// <summary>
        /// An unknown clock id gives an empty list. Otherwise the result holds every supported
        /// frequency within the clock's inclusive range, in table order. For example, range 100 to
        /// 133 over frequencies 100, 120, 133 and 150 gives 100, 120 and 133.
        /// </summary>
        public IEnumerable<ulong> GetClockFrequencies(uint clockId)
        {
            var clockData = iccParameters.FirstOrDefault(p => p.ClockId == clockId);
            if(clockData == null)
            {
                return new List<ulong>();
            }

            //Simple Case Range insertion
            var inputs = (from s in iccSupportedFrequencies where (s.Frequency >= clockData.MinimumFrequency) && (s.Frequency <= clockData.MaximumFrequency) select s.Frequency).ToList();
            return inputs;
        }

        /// <summary>
        /// Single throws unless exactly one ICC row has this clock id, and the setter below has the
        /// same requirement.
        /// </summary>
        public ulong ReadRuntimeClockSetting(uint clockId)
        {
            return iccParameters.Single(v => v.ClockId == clockId).CurrentFrequency;
        }

        public void SetRuntimeClockSetting(uint clockId, ulong frequency)
        {
            iccParameters.Single(v => v.ClockId == clockId).CurrentFrequency = frequency;
        }

        /// <summary>
        /// Matches command and both parameters against the read command of each row. An unmatched
        /// read returns 0, the same as a stored 0.
        /// </summary>
        public uint ReadMailbox(byte command, byte param1, byte param2)
        {
            uint value = 0;
            var item = rawOcMailboxCmdItems.FirstOrDefault(v => v.ActualReadCommand == command && v.ActualParam1 == param1 && v.ActualParam2 == param2);
            if (item != null)
            {
                value = item.ActualExpectedReturn;
            }

            return value;
        }

        /// <summary>
        /// The multi-core and completion-code mailbox calls do no lookup and always return 0.
        /// </summary>
        public uint ReadMultiCoreMailbox(byte command, byte param1, byte param2, ulong affinity)
        {
            return 0;
        }

        /// <summary>
        /// Commands whose byte value is not a named MailboxCommand give UnsupportedCmd, because the
        /// enum's ToString of an undefined value is just its number. A known command with no row
        /// for its write command and parameters gives MailboxFailure.
        /// </summary>
        public uint WriteMailbox(ulong data, byte command, byte param1, byte param2)
        {
            uint errorCode = (uint)MailboxCompletionCode.UnsupportedCmd;

            var names = Enum.GetNames(typeof(MailboxCommand));
            var commandName = ((MailboxCommand)command).ToString();
            if (names.Contains(commandName))
            {
                var item = rawOcMailboxCmdItems.FirstOrDefault(v => v.ActualWriteCommand == command && v.ActualParam1 == param1 && v.ActualParam2 == param2);
                if (item != null)
                {
                    var index = rawOcMailboxCmdItems.IndexOf(item);
                    // The data is stored as decimal text in the row's ExpectedReturn.
                    rawOcMailboxCmdItems[index].ExpectedReturn = data.ToString();
                    errorCode = 0;
                }
                else
                {
                    errorCode = (uint)MailboxCompletionCode.MailboxFailure;
                }
            }

            return errorCode;
        }

        public uint WriteMultiCoreMailbox(ulong data, byte command, byte param1, byte param2, ulong affinity)
        {
            return 0;
        }

        public uint ReadMailboxForCompletionCode(byte command, byte param1, byte param2)
        {
            return 0;
        }

        /// <summary>
        /// Overrides the SMI value of the BIOS row with the matching id. It is only effective
        /// before the first ReadValues call, which is when the SMI cache is seeded from these
        /// values.
        /// </summary>
        private void OverloadSmi(SmiOverload smi)
        {
            if (inputItems != null)
            {
                var item = inputItems.FirstOrDefault(p => p.Id == smi.ActualId);
                if (item != null)
                {
                    item.SmiActiveValue = (int)smi.ActualValue;
                }
            }
        }

        /// <summary>
        /// Resolves a field name, case-insensitively, to its MSR address, bit offset and length,
        /// then replaces just those bits in the single raw MSR row at that address. Unknown names
        /// are logged and skipped.
        /// </summary>
        private void OverloadMsr(MsrOverload curItem)
        {
            if (rawMsrItems == null)
            {
                Log.LogError("Raw msr items were null when overloads were found");
                return;
            }

            if (msrFieldMap == null)
            {
                msrFieldMap = new Dictionary<string, MsrFieldId>();
                foreach (var val in Enum.GetValues(typeof(MsrFieldId)))
                {
                    msrFieldMap.Add(val.ToString().ToUpper(), (MsrFieldId)val);
                }
            }

            if (!msrFieldMap.ContainsKey(curItem.Field.ToUpper()))
            {
                Log.LogInformation("No MSR found for: " + curItem.Field);
                return;
            }

            var msrField = msrFieldMap[curItem.Field.ToUpper()];
            var fieldInfo = msrResolver.Fields.FirstOrDefault(p => p.Id == msrField);
            if (fieldInfo != null)
            {
                try
                {
                    // Single throws when no row or several rows have the field's address; the
                    // catch below logs that and leaves the table unchanged.
                    var msr = rawMsrItems.Single(p => p.ActualAddress == fieldInfo.Address);
                    // The field mask is 2^Length - 1 shifted to Offset. For length 4 and offset 8
                    // the mask is 0xF00, so old value 0x1234 with overload 0x5 becomes 0x1034 |
                    // 0x500 = 0x1534.
                    var clearMask = (ulong)(Math.Pow(2, fieldInfo.Length) - 1) << fieldInfo.Offset;
                    var insertValue = curItem.ActualValue << fieldInfo.Offset;
                    var newValue = msr.ActualValue;
                    newValue &= ~clearMask;
                    newValue |= insertValue;
                    msr.Value = newValue.ToString();
                }
                catch (Exception e)
                {
                    Log.LogError(e + "Exception setting msr item");
                }
            }
        }

        /// <summary>
        /// Derives a simulated core mask from the raw MSR at address 0x35. The low 16 bits give an
        /// exponent and bits 16 to 31 a base, and the result is base^count - 1. For example,
        /// 0x00020004 gives 2^4 - 1 = 15, which is 0b1111, so four cores are selected. An unloaded
        /// address reads as 0, giving 0^0 - 1 = 0, so no cores are selected.
        /// </summary>
        private ulong CalculateAffinity()
        {
            var threadCount = ReadRawMsr(0x35);
            var mask = (ulong)(Math.Pow(2, 16) - 1);
            var count = threadCount & mask;
            var affinity = (ulong)(Math.Pow((threadCount >> 16) & mask, count) - 1);
            return affinity;
        }

        /// <summary>
        /// Table row for [ACPIMONITORING]; GetSamplingPeriod reads only its first row.
        /// </summary>
        public class RawAcpiMonitoringParameters
        {
            public uint SamplingPeriod { get; set; }
        }

        /// <summary>
        /// Table row for [SMIADDRESS]; GetSmiCommandValue returns this value as a uint.
        /// </summary>
        public class RawSmiAddress
        {
            public int Address { get; set; }
        }

        /// <summary>
        /// This and the watchdog properties below read only the first watchdog row, and throw when
        /// no [WATCHDOG] rows are loaded.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return watchdogItems[0].Enabled;
            }
        }

        public bool IsRunning
        {
            get
            {
                return watchdogItems[0].Running;
            }
        }

        public bool IsPostSupportEnabled
        {
            get
            {
                return watchdogItems[0].PostEnabled;
            }
        }

        public bool Failed
        {
            get
            {
                return watchdogItems[0].Failed;
            }
        }

        public TimeSpan CurrentCountdownTime
        {
            get
            {
                // The row values are whole seconds; for example, 90 becomes a TimeSpan of 1 minute
                // 30 seconds.
                return new TimeSpan(0, 0, watchdogItems[0].CountdownTime);
            }
        }

        public TimeSpan MaximumTimeoutPeriod
        {
            get
            {
                return new TimeSpan(0, 0, watchdogItems[0].MaximumTimeout);
            }
        }

        public TimeSpan MinimumTimeoutPeriod
        {
            get
            {
                return new TimeSpan(0, 0, watchdogItems[0].MinimumTimeout);
            }
        }

        public TimeSpan TimeoutResolution
        {
            get
            {
                return new TimeSpan(0, 0, watchdogItems[0].TimeoutResolution);
            }
        }

        /// <summary>
        /// The watchdog control calls are no-ops, so the watchdog row never changes and the
        /// properties keep reporting the loaded state.
        /// </summary>
        public void Clear()
        {
        }

        public void Lock()
        {
        }

        public void Ping()
        {
        }

        public void Start(TimeSpan timeout)
        {
        }

        public void StartAtBoot(TimeSpan timeout)
        {
        }

        public void Stop()
        {
        }

        public void Unlock()
        {
        }
    }
}
