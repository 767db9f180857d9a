/*
 * Gathers a string-keyed snapshot of processor, watchdog, platform, service and BIOS facts once,
 * at construction, resolving each hardware interface from the IoC container. The constructor seeds
 * the dictionary from ObtainCPUInfo and then lets each Append method write further keys into it,
 * with a later write replacing an earlier one under the same key. ObtainCPUInfo also stores the
 * CPUID brand string in a field that two properties expose. The CPUID and mailbox reads sit in a
 * try block, so a failure there is logged and the keys already written are still returned.
 */
using BravaRex.Common;
using BravaRex.HardwareAccess;
using BravaRex.HardwareAccessInterfaces;
using PlatformDetection;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace BravaRex.XtuApplication
{
    public class ServiceInformation : IServiceInformation
    {
        public ServiceInformation()
        {
            // ObtainCPUInfo must run first, because it creates the dictionary and sets
            // processorBrandString.
            Dictionary<string, string> tempSvcInformation = ObtainCPUInfo();

            AppendWatchdogInfo(ref tempSvcInformation);
            AppendPlatformInfo(ref tempSvcInformation);
            AppendServiceInfo(ref tempSvcInformation);
            AppendBiosInfo(ref tempSvcInformation);

            // The field is assigned only after every Append call has finished.
            this.serviceInformation = tempSvcInformation;
        }

        /// <summary>
        /// Returns the same value as ProcessorBrandString: empty when the brand read failed, and
        /// null when the try block in ObtainCPUInfo failed before reaching it.
        /// </summary>
        public string SystemHardwareFingerprint
        {
            get { return processorBrandString; }
        }

        public string ProcessorBrandString
        {
            get { return processorBrandString; }
        }

        /// <summary>
        /// A null dictionary is skipped without resolving the watchdog; otherwise the three keys
        /// are written or replaced.
        /// </summary>
        public static void AppendWatchdogInfo(ref Dictionary<string, string> info)
        {
            if (info != null)
            {
                IWatchdogAccess watchdog = IoC.Resolve<IWatchdogAccess>();

                info["WatchdogPresent"] = watchdog.WatchdogPresent.ToString();
                info["WatchdogFailed"] = watchdog.Failed.ToString();
                info["WatchdogRunning"] = watchdog.Running.ToString();
            }
        }

        public static void AppendPlatformInfo(ref Dictionary<string, string> info)
        {
            if (info != null)
            {
                IPlatformDetect platformDetect = IoC.Resolve<IPlatformDetect>();
                // A bool always formats as "True" or "False", so this matches the other entries.
                info["IsIntegratedGraphicsPresent"] = platformDetect.IsiGfxPresent.ToString(CultureInfo.InvariantCulture);
            }
        }

        public static void AppendBiosInfo(ref Dictionary<string, string> info)
        {
            if (info != null)
            {
                IAcpiHwInit acpi = IoC.Resolve<IAcpiHwInit>();

                info["BiosSupported"] = acpi.BiosSupported.ToString();
            }
        }

        public Dictionary<string, string> ObtainCPUInfo()
        {
            Dictionary<string, string> cpuInfo = new Dictionary<string, string>();

            IPlatformInformation platInfo = IoC.Resolve<IPlatformInformation>();

            cpuInfo["IsUnlockedPart"] = platInfo.IsUnlockedPart.ToString();

            // This key exists only for unlocked parts, so readers must allow for it to be missing.
            if (platInfo.IsUnlockedPart) { cpuInfo["NumAllowedOCTurboBins"] = platInfo.NumAllowedOCTurboBins.ToString(); }

            cpuInfo["NumPhysicalCpuCores"] = platInfo.NumPhysicalCpuCores.ToString();
            cpuInfo["NumLogicalCpuCores"] = platInfo.NumLogicalCpuCores.ToString();

            // The SDK reads the performance-core count and the cores under these names; every
            // physical core here is a performance core.
            cpuInfo["NumPhysicalCpuPCores"] = cpuInfo["NumPhysicalCpuCores"];
            // One CoreInformation per physical core, with indexes running from zero; for example,
            // 8 cores serialize indexes 0 through 7.
            cpuInfo["SerializedPlatformCores"] = XmlSerializationHelper.SerializeObject(
                Enumerable.Range(0, (int)platInfo.NumPhysicalCpuCores).Select(i => new CoreInformation { Index = i }).ToList());
            cpuInfo["ProcessorModel"] = platInfo.ProcessorModel.ToString();
            // IsClient is the negation of the server flag.
            cpuInfo["IsClient"] = (!platInfo.ProcessorConstants.IsServer).ToString();
            cpuInfo["ProcessorFamily"] = platInfo.ProcessorFamily.ToString();
            // TurboOverclockable repeats IsUnlockedPart.
            cpuInfo["TurboOverclockable"] = platInfo.IsUnlockedPart.ToString();
            cpuInfo["MicrocodeUpdate"] = platInfo.MicrocodeUpdate.ToString();
            cpuInfo["EistIsEnabled"] = platInfo.EistIsEnabled.ToString();
            cpuInfo["IsTurboCapable"] = platInfo.IsTurboCapable.ToString();
            cpuInfo["TurboIsEnabled"] = platInfo.TurboIsEnabled.ToString();
            cpuInfo["OverclockingIsEnabled"] = platInfo.OverclockingIsEnabled.ToString();
            cpuInfo["IsEngineeringSample"] = platInfo.IsEngineeringSample.ToString();
            cpuInfo["FavoredCoreSupported"] = platInfo.FavoredCoreSupported.ToString();
            cpuInfo["HwpEnabled"] = platInfo.HwpEnabled.ToString();
            cpuInfo["TVBMsrData"] = platInfo.TVBMsrData.ToString();

            try
            {
                // Reads CPUID leaf 1, whose registers SetProcessorFeatureFlags turns into flag
                // sets.
                List<uint> cpuInfoQueryResult = IoC.Resolve<IMsrAccess>().ReadCpuInfo(1);
                IOcMailboxAccess mailboxAccess = IoC.Resolve<IOcMailboxAccess>();

                byte exFamily;
                CpuIdWrapper.ProcessorInstructionSets instructionSets;
                CpuIdWrapper.EcxProcessorFeatureFlags ecxFlags;
                CpuIdWrapper.EdxProcessorFeatureFlags edxFlags;
                CpuIdWrapper.SetProcessorFeatureFlags(cpuInfoQueryResult, out instructionSets, out ecxFlags, out edxFlags, out exFamily);

                // The ECX list loses its leading separator but the EDX list keeps its own, so "A,
                // B" plus ", C" gives "A, B, C".
                cpuInfo["FeatureFlags"] = GetEcxFlags(ecxFlags) + GetEdxFlags(edxFlags);

                cpuInfo["InstructionSets"] = GetProcessorInstructions(instructionSets);


                //Read Processor Brand String
                processorBrandString = ReadProcessorBrandString() ?? String.Empty;
                cpuInfo["BrandString"] = processorBrandString;

                // Each of the three entries asks the overclocking mailbox whether ratio changes
                // are supported in one domain.
                bool ia2OCEnabled = mailboxAccess.RatioSupported(MailboxDomain.IA2);
                cpuInfo["ProcessorIACoreOCEnabled"] = ia2OCEnabled.ToString();

                bool clrOCEnabled = mailboxAccess.RatioSupported(MailboxDomain.Fused);
                cpuInfo["ProcessorClrOCEnabled"] = clrOCEnabled.ToString();

                bool graOCEnabled = mailboxAccess.RatioSupported(MailboxDomain.Graphics);
                cpuInfo["ProcessorGfxOCEnabled"] = graOCEnabled.ToString();
            }
            catch (Exception e)
            {
                Log.LogError($"{e}Exception reading cpu info");
            }

            return cpuInfo;
        }

        /// <summary>
        /// Asks the watchdog on each call rather than reading the snapshot taken at construction.
        /// </summary>
        public bool IsWatchdogRunning()
        {
            IWatchdogAccess watchdog = IoC.Resolve<IWatchdogAccess>();
            return watchdog.Running;
        }

        /// <returns>The information collected at construction time.</returns>
        public Dictionary<string, string> GetServiceInformation()
        {
            // Returns the same instance each time, so a caller's change is seen by every later
            // caller.
            return serviceInformation;
        }


        /// <summary>
        /// Obtains the Processor Brand String from the CPUID instruction.
        /// </summary>
        /// <returns>A string if it can be read from the processor; Otherwise, null.</returns>
        static string ReadProcessorBrandString()
        {
            var msrAccess = IoC.Resolve<IMsrAccess>();
            List<uint> result = null;
            // Three CPUID leaves, each with four 4-byte registers, give a buffer of 48 bytes.
            byte[] rawProcessorNameBytes = new byte[3 * 4 * 4];

            uint rawProcessorNameByteOffset = 0;
            var queries = new List<CpuInfoFunctionId>();
            string brandString = null;

            queries.Add(CpuInfoFunctionId.ProcessorBrandString_Part1);
            queries.Add(CpuInfoFunctionId.ProcessorBrandString_Part2);
            queries.Add(CpuInfoFunctionId.ProcessorBrandString_Part3);

            try
            {
                // EAX of the maximum extended-function leaf holds the highest supported extended
                // leaf, and all three brand-string leaves must be at or below it.
                result = msrAccess.ReadCpuInfo((uint)CpuInfoFunctionId.ExtendedFunctionMaximum);

                if (result[0] >= (uint)CpuInfoFunctionId.ProcessorBrandString_Part3)
                {
                    foreach (var f in queries)
                    {
                        result = msrAccess.ReadCpuInfo((uint)f);

                        Log.LogInformation("CPUID 0x{0:x}:  EAX={1:x8} EBX={2:x8} ECX={3:x8} EDX={4:x8}",
                                                f, result[0], result[1], result[2], result[3]);

                        for (int blocknum = 0; blocknum < 4; blocknum++)
                        {
                            // Copies EAX, EBX, ECX and EDX in that order, in the machine's byte
                            // order, so the text stays in sequence across the three leaves.
                            BitConverter.GetBytes(result[blocknum]).CopyTo(rawProcessorNameBytes, rawProcessorNameByteOffset);
                            rawProcessorNameByteOffset += 4;
                        }
                    }

                    // Decodes the first 47 bytes, leaving out the last one, and then trims NUL
                    // padding from both ends.
                    brandString = Encoding.UTF8.GetString(rawProcessorNameBytes, 0, (rawProcessorNameBytes.Length - 1));
                    brandString = brandString.Trim(new char[] { '\0' });

                    Log.LogInformation("Brand String: {0}", brandString);
                }
                else
                {
                    Log.LogCritical($"The current processor does not support retrieval of the Processor Brand string.");
                }
            }
            catch (Exception e)
            {
                Log.LogError($"Error retrieving the processor brand string: {e}");
            }


            // Null when the processor lacks the brand leaves or when a read threw.
            return brandString;
        }


        /// <summary>
        /// Joins the names of the set instruction-set flags with ", ", spelling the two SSE4
        /// members with a dot.
        /// </summary>
        static string GetProcessorInstructions(CpuIdWrapper.ProcessorInstructionSets instructions)
        {
            StringBuilder instructionString = new StringBuilder();

            foreach (CpuIdWrapper.ProcessorInstructionSets instr in Enum.GetValues(typeof(CpuIdWrapper.ProcessorInstructionSets)))
            {
                if ((instructions & instr) == instr)
                {
                    switch (instr)
                    {
                        case CpuIdWrapper.ProcessorInstructionSets.SSE41:
                            instructionString.Append(", SSE4.1");
                            break;
                        case CpuIdWrapper.ProcessorInstructionSets.SSE42:
                            instructionString.Append(", SSE4.2");
                            break;
                        default:
                            instructionString.Append(", " + instr.ToString());
                            break;
                    }
                }
            }

            // Drops the leading separator when anything was added; for example, ", SSE4.1, SSE4.2"
            // becomes "SSE4.1, SSE4.2".
            if (instructionString.Length > 2)
            {
                instructionString.Remove(0, 2);
            }

            return instructionString.ToString();
        }


        /// <summary>
        /// Keeps its leading separator, because the result is appended after the ECX list.
        /// </summary>
        static string GetEdxFlags(CpuIdWrapper.EdxProcessorFeatureFlags edxFlags)
        {
            StringBuilder processorFeatures = new StringBuilder();

            foreach (CpuIdWrapper.EdxProcessorFeatureFlags flag in Enum.GetValues(typeof(CpuIdWrapper.EdxProcessorFeatureFlags)))
            {
                if ((edxFlags & flag) == flag)
                {
                    switch (flag)
                    {
                        case CpuIdWrapper.EdxProcessorFeatureFlags.PSE36:
                            processorFeatures.Append(", PSE-36");
                            break;
                        default:
                            processorFeatures.Append(", " + flag.ToString());
                            break;
                    }
                }
            }

            return processorFeatures.ToString();
        }
        /// <summary>
        /// Returns the ECX flag names with the leading separator removed, so this list comes first
        /// in FeatureFlags.
        /// </summary>
        static string GetEcxFlags(CpuIdWrapper.EcxProcessorFeatureFlags ecxFlags)
        {
            StringBuilder processorFeatures = new StringBuilder();

            foreach (CpuIdWrapper.EcxProcessorFeatureFlags flag in Enum.GetValues(typeof(CpuIdWrapper.EcxProcessorFeatureFlags)))
            {
                if ((ecxFlags & flag) == flag)
                {
                    processorFeatures.Append(", " + flag.ToString());
                }
            }

            if (processorFeatures.Length > 2)
            {
                processorFeatures.Remove(0, 2);
            }

            return processorFeatures.ToString();
        }

        static void AppendServiceInfo(ref Dictionary<string, string> info)
        {
            if (info != null)
            {
                // A new GUID is made for each construction, so each instance gets its own session
                // id.
                info["ServiceSessionId"] = Guid.NewGuid().ToString();
                info["ServiceVersion"] = BravaRex.Common.VersionInformation.Version;
                // The client version is reported with the same value as the service version.
                info["ClientVersion"] = BravaRex.Common.VersionInformation.Version;
                info["ServiceInterfaceLevel"] = SERVICEINTERFACELEVEL;

                // The SDK's Initialize refuses any other value; the service runs here, so no flag is set.
                info["SystemCompatibilityFlags"] = ((ulong)SystemCompatibility.Ok).ToString();
            }
        }
        
        private const string SERVICEINTERFACELEVEL = "3";
        private Dictionary<string, string> serviceInformation;
        private string processorBrandString;
    }
}
