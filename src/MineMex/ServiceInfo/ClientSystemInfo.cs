/*
 * Gathers hardware, firmware, operating system, processor and service details into a flat list of
 * ClientSystemInfoItem rows, each tagged with a category, id, display name, value, instance number
 * and order. GetAvailableSystemInfo fills the list on its first call. It queries WMI classes
 * through GetSystemInfoClass and GetSystemInfoProperty, registry device subkeys through
 * GetGraphicsMemoryInfo, and the static serviceInfoLibrary for watchdog, processor and version
 * data. The two formatter helpers turn raw WMI byte counts and timestamps into display text. The
 * list is kept in a static field, so later calls hand back that same list without querying
 * anything again.
 */
using BravaRex.Common;

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Management;
using System.Reflection;
using Microsoft.Win32;

namespace MineMex.ServiceInfo
{
    internal class ClientSystemInfo
    {
        /// <summary>
        /// Supplies the watchdog, processor, service session and IPF values read in the second half
        /// of GetAvailableSystemInfo; it is assigned once by the static field initializer.
        /// </summary>
        private static IServiceInfoLibrary serviceInfoLibrary = ServiceInfoLibrary.Instance;

        // These fields cache the system info so that they can be easily reused between sessions.
        private static List<ClientSystemInfoItem> _cachedSystemInfo = null;

        // These category names are not visible to the user, so they can be changed at any time.
        internal static class SystemInfoCategory
        {
            /// <summary>
            /// Category text for the service and client version rows; those rows pass the same text
            /// "XTU" as a literal rather than this constant.
            /// </summary>
            public const string Xtu = "XTU";
            /// <summary>
            /// Category used by the three IPF version rows at the end of GetAvailableSystemInfo.
            /// </summary>
            public const string Ipf = "IPF";
        }

        /// <summary>
        /// Private so the class cannot be instantiated; every member is static.
        /// </summary>
        private ClientSystemInfo()
        {
        }

        /// <summary>
        /// Uses public APIs to read information about the system
        /// </summary>
        /// <returns>ClientSystemInfoItem list </returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1502: Reduce cyclomatic complexity to 25.", Justification = "Reducing complexity from 26 to 25 is not necessary.")]
        public static List<ClientSystemInfoItem> GetAvailableSystemInfo()
        {
            // Null only before the first call. Once the list exists it is returned unchanged and
            // nothing is queried again, even if an exception in the try block below left it partly
            // filled.
            if (_cachedSystemInfo == null)
            {
                // The list is created before any query, so every later call returns this same
                // object; callers that modify it change what later calls see.
                _cachedSystemInfo = new List<ClientSystemInfoItem>();

                // Memory Information
                ulong totalMemory = 0;
                int numBanks;
                // numBanks receives the number of memory module instances. When the query fails or
                // finds nothing, it is 0 and wmiMemoryObjects is null, so the loop does not run.
                ManagementObjectCollection wmiMemoryObjects = GetSystemInfoClass("Win32_PhysicalMemory", out numBanks);

                // Each bank yields five rows sharing InstanceId bank + 1, so modules are numbered
                // from 1 while the total row below uses 0; Order 1 to 5 ranks the rows within a
                // bank.
                for (int bank = 0; (bank < numBanks) && (wmiMemoryObjects != null); bank++)
                {
                    // Each GetSystemInfoProperty call enumerates the whole collection again to
                    // reach position bank.
                    _cachedSystemInfo.Add(new ClientSystemInfoItem("Memory", "MemoryBankLabel" + bank, "Bank Label", GetSystemInfoProperty(wmiMemoryObjects, "BankLabel", bank), string.Empty, bank + 1, 1));
                    _cachedSystemInfo.Add(new ClientSystemInfoItem("Memory", "MemoryDeviceLocator" + bank, "Device Locator", GetSystemInfoProperty(wmiMemoryObjects, "DeviceLocator", bank), string.Empty, bank + 1, 2));

                    // Comes back as "N/A" when the module reports no configured speed or the read
                    // throws.
                    string defaultSpeed = GetSystemInfoProperty(wmiMemoryObjects, "ConfiguredClockSpeed", bank);
                    // Appends the unit only to real readings: a speed of 3200 becomes "3200 MT/s",
                    // while "N/A" passes through without a unit.
                    _cachedSystemInfo.Add(new ClientSystemInfoItem("Memory", "MemoryDefault Speed" + bank, "Default Speed", (defaultSpeed != "N/A") ? defaultSpeed + " MT/s" : defaultSpeed, string.Empty, bank + 1, 3));

                    string capacity = GetSystemInfoProperty(wmiMemoryObjects, "Capacity", bank);
                    // A bank without a Capacity value adds nothing to the total and shows "N/A".
                    ulong memoryCapacity = (capacity != "N/A") ? Convert.ToUInt64(capacity) : 0;
                    // Summed in bytes as read from Capacity; two modules of 8589934592 bytes give
                    // 17179869184.
                    totalMemory += memoryCapacity;
                    // WmiMemoryFormatter leaves "N/A" as it is, because it does not parse as a
                    // number.
                    _cachedSystemInfo.Add(new ClientSystemInfoItem("Memory", "MemoryCapacity" + bank, "Capacity", WmiMemoryFormatter(capacity), string.Empty, bank + 1, 4));

                    _cachedSystemInfo.Add(new ClientSystemInfoItem("Memory", "MemoryManufacturer" + bank, "Manufacturer", GetSystemInfoProperty(wmiMemoryObjects, "Manufacturer", bank), string.Empty, bank + 1, 5));
                }

                // Skipped when no bank reported a capacity, so the total never shows zero.
                if (totalMemory != 0)
                {
                    // InstanceId 0 and Order 0 keep it apart from the per-bank rows; a total of
                    // 17179869184 formats as "16.00 GB".
                    _cachedSystemInfo.Add(new ClientSystemInfoItem("Memory", "MemoryTotalInstalledMemory", "Total Installed Memory", WmiMemoryFormatter(totalMemory.ToString()), string.Empty, 0, 0));
                }

                // Graphics Information
                List<long> graphicsMemory = GetGraphicsMemoryInfo();

                numBanks = 0;
                // numBanks is reused for the number of video controllers; unlike memory, graphics
                // rows use the zero-based instance number as InstanceId.
                ManagementObjectCollection wmiGraphicsObjects = GetSystemInfoClass("Win32_VideoController", out numBanks);
                for (int graphicsInstance = 0; (graphicsInstance < numBanks) && (wmiGraphicsObjects != null); graphicsInstance++)
                {
                    _cachedSystemInfo.Add(new ClientSystemInfoItem("Graphics", "GraphicsName" + graphicsInstance, "Name", GetSystemInfoProperty(wmiGraphicsObjects, "Name", graphicsInstance), string.Empty, graphicsInstance, 1));

                    // Use numbers from the registry (they are better). Otherwise, use those from WMI.
                    // AdapterRAM is uint32 so the registry numbers are needed for Intel>4GB HDGraphics
                    if ((graphicsMemory != null) && (graphicsInstance < graphicsMemory.Count) && (graphicsMemory[graphicsInstance] > 0))
                    {
                        // The nth registry value is paired with the nth WMI controller by position
                        // alone; the registry value is used only when it is greater than zero.
                        _cachedSystemInfo.Add(new ClientSystemInfoItem("Graphics", "GraphicsRAM" + graphicsInstance, "RAM", WmiMemoryFormatter(graphicsMemory[graphicsInstance].ToString()), string.Empty, graphicsInstance, 3));
                    }
                    else
                    {
                        // Used when the registry list is null because its read failed, is shorter
                        // than this instance number, or holds 0 or less at this position.
                        _cachedSystemInfo.Add(new ClientSystemInfoItem("Graphics", "GraphicsRAM" + graphicsInstance, "RAM", WmiMemoryFormatter(GetSystemInfoProperty(wmiGraphicsObjects, "AdapterRAM", graphicsInstance)), string.Empty, graphicsInstance, 3));
                    }

                    _cachedSystemInfo.Add(new ClientSystemInfoItem("Graphics", "GraphicsDACType" + graphicsInstance, "DAC Type", GetSystemInfoProperty(wmiGraphicsObjects, "AdapterDACType", graphicsInstance), string.Empty, graphicsInstance, 4));
                    _cachedSystemInfo.Add(new ClientSystemInfoItem("Graphics", "GraphicsDriverVersion" + graphicsInstance, "Driver Version", GetSystemInfoProperty(wmiGraphicsObjects, "DriverVersion", graphicsInstance), string.Empty, graphicsInstance, 5));
                    // DriverDate arrives as a WMI datetime string and is reduced to a short date;
                    // a missing value stays "N/A".
                    _cachedSystemInfo.Add(new ClientSystemInfoItem("Graphics", "GraphicsDriverDate" + graphicsInstance, "Driver Date", WmiDateTimeFormatter(GetSystemInfoProperty(wmiGraphicsObjects, "DriverDate", graphicsInstance)), string.Empty, graphicsInstance, 6));
                }

                // BIOS Information
                numBanks = 0;
                ManagementObjectCollection wmiBiosObjects = GetSystemInfoClass("Win32_BIOS", out numBanks);

                // The BIOS, operating system, motherboard and enclosure blocks read only the first
                // instance through the two-argument GetSystemInfoProperty, so any further
                // instances are ignored.
                if (numBanks > 0 && (wmiBiosObjects != null))
                {
                    _cachedSystemInfo.Add(new ClientSystemInfoItem("BIOS", "BIOSManufacturer", "Manufacturer", GetSystemInfoProperty(wmiBiosObjects, "Manufacturer"), string.Empty, 0, 1));
                    _cachedSystemInfo.Add(new ClientSystemInfoItem("BIOS", "BIOSVersion", "Version", GetSystemInfoProperty(wmiBiosObjects, "SMBIOSBIOSVersion"), string.Empty, 0, 2));
                    _cachedSystemInfo.Add(new ClientSystemInfoItem("BIOS", "BIOSReleaseDate", "Release Date", WmiDateTimeFormatter(GetSystemInfoProperty(wmiBiosObjects, "ReleaseDate")), string.Empty, 0, 3));
                }

                // Operating System Information
                numBanks = 0;
                ManagementObjectCollection wmiOsObjects = GetSystemInfoClass("Win32_OperatingSystem", out numBanks);

                if (numBanks > 0 && (wmiOsObjects != null))
                {
                    _cachedSystemInfo.Add(new ClientSystemInfoItem("Operating System", "OperatingSystemManufacturer", "Manufacturer", GetSystemInfoProperty(wmiOsObjects, "Manufacturer"), string.Empty, 0, 1));
                    _cachedSystemInfo.Add(new ClientSystemInfoItem("Operating System", "OperatingSystemName", "Name", GetSystemInfoProperty(wmiOsObjects, "Caption"), string.Empty, 0, 2));
                    _cachedSystemInfo.Add(new ClientSystemInfoItem("Operating System", "OperatingSystemVersion", "Version", GetSystemInfoProperty(wmiOsObjects, "Version"), string.Empty, 0, 3));
                    _cachedSystemInfo.Add(new ClientSystemInfoItem("Operating System", "OperatingSystemBuildNumber", "Build Number", GetSystemInfoProperty(wmiOsObjects, "BuildNumber"), string.Empty, 0, 4));

                    string servicePack = GetSystemInfoProperty(wmiOsObjects, "CSDVersion");
                    // When CSDVersion is absent or unreadable, the service pack row is left out
                    // rather than shown as "N/A".
                    if (!String.Equals(servicePack, "N/A"))
                        _cachedSystemInfo.Add(new ClientSystemInfoItem("Operating System", "OperatingSystemServicePack", "Service Pack", servicePack, string.Empty, 0, 5));

                    _cachedSystemInfo.Add(new ClientSystemInfoItem("Operating System", "OperatingSystemSystemName", "System Name", GetSystemInfoProperty(wmiOsObjects, "CSName"), string.Empty, 0, 6));
                    _cachedSystemInfo.Add(new ClientSystemInfoItem("Operating System", "OperatingSystemBootDevice", "Boot Device", GetSystemInfoProperty(wmiOsObjects, "BootDevice"), string.Empty, 0, 7));
                }

                // Motherboard Information
                numBanks = 0;
                ManagementObjectCollection wmiMotherboardObjects = GetSystemInfoClass("Win32_BaseBoard", out numBanks);

                if (numBanks > 0 && (wmiMotherboardObjects != null))
                {
                    _cachedSystemInfo.Add(new ClientSystemInfoItem("Motherboard", "MotherboardManufacturer", "Manufacturer", GetSystemInfoProperty(wmiMotherboardObjects, "Manufacturer"), string.Empty, 0, 1));
                    _cachedSystemInfo.Add(new ClientSystemInfoItem("Motherboard", "MotherboardModel", "Model", GetSystemInfoProperty(wmiMotherboardObjects, "Product"), string.Empty, 0, 2));
                    _cachedSystemInfo.Add(new ClientSystemInfoItem("Motherboard", "MotherboardVersion", "Version", GetSystemInfoProperty(wmiMotherboardObjects, "Version"), string.Empty, 0, 3));
                    _cachedSystemInfo.Add(new ClientSystemInfoItem("Motherboard", "MotherboardSerialNumber", "Serial Number", GetSystemInfoProperty(wmiMotherboardObjects, "SerialNumber"), string.Empty, 0, 4));
                }

                // Enclosure Information
                numBanks = 0;
                ManagementObjectCollection wmiEnclosureObjects = GetSystemInfoClass("Win32_SystemEnclosure", out numBanks);

                if (numBanks > 0 && (wmiEnclosureObjects != null))
                {
                    // The asset tag comes from a separate WMI class but joins the Motherboard
                    // category, taking Order 5 after the four board rows.
                    _cachedSystemInfo.Add(new ClientSystemInfoItem("Motherboard", "MotherboardAssetTag", "Asset Tag", GetSystemInfoProperty(wmiEnclosureObjects, "SMBIOSAssetTag"), string.Empty, 0, 5));
                }

                // Everything from here on comes from serviceInfoLibrary or the assembly. A failure
                // in any call logs and skips the rest of this section, while rows already added
                // stay in the cached list.
                try
                {
                    // Convert.ToString on a bool yields "True" or "False".
                    string watchdogPresent = serviceInfoLibrary.WatchdogTimer.IsWatchdogTimerPresent() ? Convert.ToString(true) : Convert.ToString(false);
                    _cachedSystemInfo.Add(new ClientSystemInfoItem("Watchdog", "WatchdogWatchdogPresent", "Watchdog Present", watchdogPresent, string.Empty, 0, 0));

                    string hasWatchdogFailed = watchdogPresent == "Not supported" ? "Not applicable" : serviceInfoLibrary.WatchdogTimer.HasWatchdogTimerFailed().ToString();
                    _cachedSystemInfo.Add(new ClientSystemInfoItem("Watchdog", "WatchdogFailed", "Failed", hasWatchdogFailed, string.Empty, 0, 0));

                    // Processor Information
                    string brandString = serviceInfoLibrary.Processor.GetBrandString();
                    // Processor strings are added only when the library returns a value; null
                    // means there is nothing to show.
                    if (brandString != null)
                    {
                        _cachedSystemInfo.Add(new ClientSystemInfoItem("Processor", "ProcessorBrandString", "Brand String", brandString, string.Empty, 0, 0));
                    }

                    string family = serviceInfoLibrary.Processor.ProcessorFamily();
                    if (family != null)
                    {
                        _cachedSystemInfo.Add(new ClientSystemInfoItem("Processor", "ProcessorFamilyString", "Family", family, string.Empty, 0, 0));
                    }

                    string model = serviceInfoLibrary.Processor.ProcessorModel();
                    // The text "None" is treated like null, and the model row is left out.
                    if (model != null && model != "None")
                    {
                        _cachedSystemInfo.Add(new ClientSystemInfoItem("Processor", "ProcessorModelString", "Model", model, string.Empty, 0, 0));
                    }

                    string physicalCpuCoreCount = serviceInfoLibrary.Processor.GetPhysicalCpuCoreCount().ToString();
                    // Order values here do not follow the add order. Instructions take 1, feature
                    // flags 2, turbo overclockable 3, turbo bins 4, logical and physical P-cores 5
                    // and 6, E-cores 7 and 8, Turbo Boost Max 9 and Speed Shift 10; the remaining
                    // processor rows use 0.
                    _cachedSystemInfo.Add(new ClientSystemInfoItem("Processor", "ProcessorPhysicalCpuCores", "Physical CPU P-Cores", (physicalCpuCoreCount), string.Empty, 0, 6));

                    string logicalCpuCoreCount = serviceInfoLibrary.Processor.GetLogicalCpuCoreCount().ToString();
                    _cachedSystemInfo.Add(new ClientSystemInfoItem("Processor", "ProcessorLogicalCpuCores", "Logical CPU P-Cores", (logicalCpuCoreCount), string.Empty, 0, 5));
                    string physicalCpuEfficientCoreCount = serviceInfoLibrary.Processor.GetPhysicalCpuEfficientCoreCount().ToString();
                    // The four flags are read up front, so each of these library calls runs
                    // whether or not the hybrid rows are added.
                    bool hybridArchitecture = serviceInfoLibrary.Processor.IsHybridArchitecture();
                    bool avxDisabled = serviceInfoLibrary.Processor.IsAVXDisabled();
                    bool avx512Disabled = serviceInfoLibrary.Processor.IsAVX512Disabled();
                    bool underVoltProtectionEnabled = serviceInfoLibrary.Processor.IsUnderVoltProtectionEnabled();
                    // E-core rows appear only on hybrid processors; the hybrid flag itself is
                    // reported as Yes or No further down in either case.
                    if (hybridArchitecture)
                    {
                        _cachedSystemInfo.Add(new ClientSystemInfoItem("Processor", "ProcessorPhysicalCpuECores", "Physical CPU E-Cores", (physicalCpuEfficientCoreCount), string.Empty, 0, 8));
                        _cachedSystemInfo.Add(new ClientSystemInfoItem("Processor", "ProcessorLogicalCpuECores", "Logical CPU E-Cores", (physicalCpuEfficientCoreCount), string.Empty, 0, 7));
                    }


                    // 7 or -1 indicates no limit, 0 indicates not overclockable
                    int allowedBins = Convert.ToInt32(serviceInfoLibrary.Processor.NumAllowedOCTurboBins());

                    // Any other count is shown as its number, so 4 stays "4" and 0 shows "0".
                    string possibleTurboBins = allowedBins.ToString();
                    if (allowedBins == 7 || allowedBins == -1)
                    {
                        possibleTurboBins = "Unlimited";
                    }

                    _cachedSystemInfo.Add(new ClientSystemInfoItem("Processor", "ProcessorOverclockableTurboBins", "Possible Turbo Bins", possibleTurboBins, string.Empty, 0, 4));
                    // bool.ToString gives "True" or "False" for the row value.
                    string turboOverclockable = serviceInfoLibrary.Processor.TurboOverclockable().ToString();
                    _cachedSystemInfo.Add(new ClientSystemInfoItem("Processor", "ProcessorTurboOverclockable", "Turbo Overclockable", turboOverclockable, string.Empty, 0, 3));

                    string cpuFlags = serviceInfoLibrary.Processor.GetCpuFeatureFlags();
                    if (cpuFlags != null)
                    {
                        _cachedSystemInfo.Add(new ClientSystemInfoItem("Processor", "ProcessorFeatureFlags", "Feature Flags", cpuFlags, string.Empty, 0, 2));
                    }

                    string cpuInstructions = serviceInfoLibrary.Processor.GetSupportedCpuInstructions();
                    if (cpuInstructions != null)
                    {
                        _cachedSystemInfo.Add(new ClientSystemInfoItem("Processor", "ProcessorInstructions", "Instructions", cpuInstructions, string.Empty, 0, 1));
                    }

                    string favoredCoreSupported = serviceInfoLibrary.Processor.IsFavoredCoreSupported().ToString();
                    _cachedSystemInfo.Add(new ClientSystemInfoItem("Processor", "ProcessorFavoredCoreSupported", "Intel® Turbo Boost Max", favoredCoreSupported, string.Empty, 0, 9));

                    string hwpEnabled = serviceInfoLibrary.Processor.IsHwpEnabled().ToString();
                    _cachedSystemInfo.Add(new ClientSystemInfoItem("Processor", "ProcessorHwpEnabled", "Intel® Speed Shift", hwpEnabled, string.Empty, 0, 10));

                    long microcodeUpdateVersion = serviceInfoLibrary.Processor.GetMicrocodeUpdateVersion();
                    // A negative version is taken as unavailable and adds no row; otherwise it is
                    // shown in uppercase hex, so 47 becomes "0x2F".
                    if (microcodeUpdateVersion >= 0)
                    {
                        _cachedSystemInfo.Add(new ClientSystemInfoItem("Processor", "ProcessorMicrocodeUpdate", "Microcode Update", string.Format("0x{0:X}", microcodeUpdateVersion), string.Empty, 0, 0));
                    }

                    _cachedSystemInfo.Add(new ClientSystemInfoItem("Processor", "ProcessorIsHybridArchitecture", "Hybrid Core Architecture", (hybridArchitecture ? "Yes" : "No"), string.Empty, 0, 0));
                    // The disabled flags are inverted so each row answers whether the instructions
                    // are available: avxDisabled true shows "No".
                    _cachedSystemInfo.Add(new ClientSystemInfoItem("Processor", "AVXInstructions", "AVX/AVX2 instructions", (avxDisabled ? "No" : "Yes"), string.Empty, 0, 0));
                    _cachedSystemInfo.Add(new ClientSystemInfoItem("Processor", "AVX512Instructions", "AVX512 instructions", (avx512Disabled ? "No" : "Yes"), string.Empty, 0, 0));
                    _cachedSystemInfo.Add(new ClientSystemInfoItem("Processor", "ProcessorIsUnderVoltProtectionEnabled", "Undervolt Protection", (underVoltProtectionEnabled ? "Yes" : "No"), string.Empty, 0, 0));

                    // XTU Information
                    string serviceVersion = serviceInfoLibrary.ServiceInfo.GetOverclockingServiceVersion();
                    // Null means the service version is unavailable, and the row is left out.
                    if (serviceVersion != null)
                    {
                        _cachedSystemInfo.Add(new ClientSystemInfoItem("XTU", "XtuServiceVersion", "Service Version", serviceVersion, string.Empty, 0, 0));
                    }

                    // The four-part version of the assembly running this code, written as a.b.c.d.
                    string clientVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                    if (clientVersion != null)
                    {
                        _cachedSystemInfo.Add(new ClientSystemInfoItem("XTU", "XtuClientVersion", "Client Version", clientVersion, string.Empty, 0, 0));
                    }

                    // The session id is converted to text, and the row is added only when that
                    // text is non-empty.
                    string sessionId = serviceInfoLibrary.ServiceInfo.GetOverclockingServiceSessionId().ToString();
                    if (!string.IsNullOrEmpty(sessionId))
                    {
                        _cachedSystemInfo.Add(new ClientSystemInfoItem("XTU", "XtuServiceSessionId", "XTU Session Id", sessionId, string.Empty, 0, 0));
                    }

                    // IPF Information
                    string installedIpfVersion = serviceInfoLibrary.GetInstalledIpfVersion();
                    // Each IPF row is skipped when its value is null or empty.
                    if (!string.IsNullOrEmpty(installedIpfVersion))
                    {
                        _cachedSystemInfo.Add(new ClientSystemInfoItem(SystemInfoCategory.Ipf, "InstalledIpfVersion", "Installed IPF Version", installedIpfVersion, string.Empty, 0, 0));
                    }

                    string minSupportedIpfVersion = serviceInfoLibrary.GetMinSupportedIpfVersion();
                    if (!string.IsNullOrEmpty(minSupportedIpfVersion))
                    {
                        _cachedSystemInfo.Add(new ClientSystemInfoItem(SystemInfoCategory.Ipf, "MinimumSupportedIpfVersion", "Minimum Supported IPF Version", minSupportedIpfVersion, string.Empty, 0, 0));
                    }

                    string ipfProviderVersion = serviceInfoLibrary.GetProviderVersion();
                    if (!string.IsNullOrEmpty(ipfProviderVersion))
                    {
                        _cachedSystemInfo.Add(new ClientSystemInfoItem(SystemInfoCategory.Ipf, "ProviderVersion", "Provider Version", ipfProviderVersion, string.Empty, 0, 0));
                    }
                }
                catch (Exception ex)
                {
                    // The message is the exception text followed by a fixed suffix; nothing is
                    // rethrown, so the caller still gets whatever rows were gathered.
                    Log.LogError(ex?.ToString() + "Exception reading client system info");
                }
            }

            // The same list object is returned on every call.
            return _cachedSystemInfo;
        }

        /// <summary>
        /// Collects a memory size from each numbered device subkey that has one, in subkey order,
        /// or returns null if any registry read throws.
        /// </summary>
        private static List<long> GetGraphicsMemoryInfo()
        {
            List<long> graphicsMemory = new List<long>();
            try
            {
                // Device class key under ControlSet001; its subkeys are named with four digits
                // starting at 0000.
                string registryPath = @"SYSTEM\ControlSet001\Control\Class\{4d36e968-e325-11ce-bfc1-08002be10318}\";

                // Get the graphics memory info which is stored in the registry. We have to check for device info in this key until we reach an invalid key
                for (int deviceNum = 0; ; deviceNum++)
                {
                    // The "0000" format pads the number to four digits, so 3 opens subkey "0003".
                    RegistryKey deviceKey = Registry.LocalMachine.OpenSubKey(registryPath + deviceNum.ToString("0000"));

                    if (deviceKey == null)
                    {
                        // The first missing number ends the scan, so a gap in the numbering hides
                        // any later subkeys.
                        break;
                    }

                    var memory = deviceKey.GetValue("HardwareInformation.qwMemorySize");
                    // The key is closed once its value has been read; only the value is needed
                    // afterwards.
                    deviceKey.Close();
                    if (memory != null)
                    {
                        // Subkeys without the value are skipped, so list positions can drift from
                        // subkey numbers. The unboxing cast throws if the value is not stored as a
                        // long, which lands in the catch and returns null.
                        graphicsMemory.Add((long)memory);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex?.ToString() + "Exception thrown while retrieving memory object");
                // Null makes the caller fall back to the WMI AdapterRAM value for every
                // controller.
                return null;
            }

            return graphicsMemory;
        }

        /// <summary>
        /// Converts a WMI datetime string into the current culture's short date; text that does not
        /// parse is returned with any offset already stripped.
        /// </summary>
        private static string WmiDateTimeFormatter(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return string.Empty;
            }

            // WMI datetimes end in a sign followed by a minute offset; cutting at the first '+' or
            // '-' leaves the yyyyMMddHHmmss.ffffff part that the parse format expects.
            int offsetIndex = input.IndexOfAny(new char[] { '+', '-' });
            if (offsetIndex >= 0)
            {
                input = input.Substring(0, offsetIndex);
            }

            DateTimeOffset dt;
            // if the date is parsable return the Universal SortableDateTimePattern, if not just print the original string
            if (DateTimeOffset.TryParseExact(input, "yyyyMMddHHmmss.FFFFFF", CultureInfo.CurrentUICulture,
                DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite | DateTimeStyles.AllowInnerWhite | DateTimeStyles.AssumeUniversal,
                out dt))
            {
                // The stripped offset is never applied. AssumeUniversal treats the time as UTC,
                // only the date part is kept, and it is formatted by the current culture.
                return dt.ToUniversalTime().Date.ToShortDateString();
            }
            else
            {
                // For example, "N/A" contains no sign, fails the parse and comes back unchanged.
                return input;
            }
        }

        /// <summary>
        /// Turns a byte count given as text into a two-decimal size with a binary unit; empty input
        /// gives an empty string.
        /// </summary>
        private static string WmiMemoryFormatter(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return string.Empty;
            }

            string[] memoryUnits = { "Bytes", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };
            decimal memorySize = 0;

            if (decimal.TryParse(input, out memorySize))
            {
                // A reported size of zero is shown as "Not Reported" instead of "0.00 Bytes".
                if (memorySize.Equals(decimal.Zero))
                {
                    return "Not Reported";
                }
                else
                {
                    int memoryUnitIndex = 0;

                    // Divides by 1024 until the value is below 1024. For example, 4294967296
                    // becomes 4194304 KB, then 4096 MB, then 4 GB and prints "4.00 GB"; 1536
                    // prints "1.50 KB".
                    while (memorySize >= 1024)
                    {
                        memoryUnitIndex++;
                        memorySize /= 1024;
                    }

                    // Both the parse and the F2 formatting follow the current culture, so the
                    // decimal separator varies with locale.
                    return string.Format("{0:F2} {1}", memorySize, memoryUnits[memoryUnitIndex]);
                }
            }
            else
            {
                // Text that is not a number, such as "N/A", is returned unchanged.
                return input;
            }
        }

        /// <summary>
        /// Runs SELECT * on the named WMI class and returns the result collection with its instance
        /// count, or null with a count of 0 when the query yields nothing.
        /// </summary>
        private static ManagementObjectCollection GetSystemInfoClass(string wmiClass, out int count)
        {
            using (var mgmtClass = new ManagementObjectSearcher(string.Format("SELECT * FROM {0}", wmiClass)))
            {
                count = 0;
                ManagementObjectCollection mgmtObjects = null;
                try
                {
                    mgmtObjects = mgmtClass.Get();
                }
                catch (NotImplementedException)
                {
                    // Mono implements no WMI: the class reads as having no instances.
                }

                // A null collection, left by the caught exception, counts as 0.
                count = mgmtObjects?.Count ?? 0;
                if (count > 0)
                {
                    return mgmtObjects;
                }

                // An empty class is logged as an error and reported as null, so callers check both
                // the count and null.
                Log.LogError("No WMI objects retrieved for class " + wmiClass);
                return null;
            }
        }

        /// <summary>
        /// Reads the property from the first instance.
        /// </summary>
        private static string GetSystemInfoProperty(ManagementObjectCollection wmiClassObjects, string property)
        {
            return GetSystemInfoProperty(wmiClassObjects, property, 0);
        }

        /// <summary>
        /// Returns the property of the instance at position index as text. It returns "N/A" when
        /// that instance's value is null, the index is past the end, or enumeration throws.
        /// </summary>
        private static string GetSystemInfoProperty(ManagementObjectCollection wmiClassObjects, string property, int index)
        {
            try
            {
                int count = 0;
                foreach (ManagementObject obj in wmiClassObjects)
                {
                    // The counter advances on every instance, so a null value at position index is
                    // never matched by a later instance; the loop runs out and "N/A" is returned.
                    if (obj.GetPropertyValue(property) != null && count == index)
                    {
                        // The property is fetched a second time here for the string conversion.
                        return obj.GetPropertyValue(property).ToString();
                    }

                    count++;
                }

                return "N/A";
            }
            catch (Exception ex)
            {
                Log.LogError(ex?.ToString() + "Exception thrown while retrieving property: "
                    + property);
                return "N/A";
            }
        }
    }
}
