/*
 * Identifies the machine's platform family, processor family and desktop/mobile type by reading
 * Plug and Play entities through WMI and matching Intel PCI device IDs against fixed tables of
 * known IDs. The constructor does all the work once. It fills a static, process-wide WMI result
 * set and extracts candidate device IDs, noting along the way whether one of the Gt4DeviceID
 * strings is present. It then takes the first ID found in the tables and scans the same result set
 * for an Intel display-class device. The public properties only return fields set during
 * construction, so their values never change afterwards. WMI errors are logged rather than thrown,
 * leaving the Unknown/false defaults in place.
 */
namespace PlatformDetection
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Management;

    using BravaRex.Common;

    /// <summary>
    /// WMI class for detecting platform and processor specific information.
    /// </summary>
    public class PlatformDetect : IPlatformDetect
    {
        // Bloomfield PQ
        private static readonly ushort[] bloomfieldDevices = new ushort[]
        {
            0x3400, 0x3401, 0x3402, 0x3403, 0x3404, 0x3405, 0x3406, 0x3407,
            0x3408, 0x3409, 0x340a, 0x340b, 0x340c, 0x340d, 0x340e, 0x340f
        };

        // LynnfieldClarkfield
        private static readonly ushort[] lynnClarksfieldDevices = new ushort[]
        {
            0xd130, 0xd131, 0xd132, 0xd133, 0xd134, 0xd135, 0xd136, 0xd137,
            0xd138, 0xd139, 0xd13a, 0xd13b, 0xd13c, 0xd13d, 0xd13e, 0xd13f
        };

        // Clarkdale
        private static readonly ushort[] clarkdaleDevices = new ushort[]
        {
            0x0040, 0x0041, 0x0042, 0x0043
        };

        // Sandybridge desktop
        private static readonly ushort[] sandybridgeDesktopDevices = new ushort[]
        {
            0x0000010c,
            0x00000108
        };

        // Sandybridge mobile
        private static readonly ushort[] sandybridgeMobileDevices = new ushort[]
        {
            0x00000100,
            0x00000104
        };
        
        // Sandybridge-E desktop
        private static readonly ushort[] sandybridgeEDesktopDevices = new ushort[]
        {
            0x00003C00,
            0x00003C01
        };

        // IvyBridge
        private static readonly ushort[] ivybridgeDevices = new ushort[]
        {
            0x00000150,
            0x00000154
        };

        /// <summary>
        /// Each ID array holds 16-bit PCI device IDs that the constructor pairs with a platform,
        /// processor and type. An ID added to one array must not also appear in any other array,
        /// because the SingleOrDefault lookup throws on more than one match.
        /// </summary>
        private static readonly ushort[] haswellUltDevices = new ushort[]
        {
            0x00000A00,
            0x00000A04
        };

        private static readonly ushort[] haswellDevices = new ushort[]
        {
            0x00000C00,
            0x00000C04,
            0x00000C08
        };

        private static readonly ushort[] crystalWellDevices = new ushort[]
        {
            0x00000D00,
            0x00000D04
        };

        private static readonly ushort[] haswellEDevices = new ushort[]
        {
            0x00002F00
        };

        private static readonly ushort[] ivytownDevices = new ushort[]
        {
            0x00000E00
        };

        private static readonly ushort[] broadwellDevices = new ushort[]
        {
            0x00001600,
            0x00001604,
            0x00001610,
            0x00001614
        };
       
        /// <summary>
        /// Empty, so its lookup entry can never match until IDs are added here.
        /// </summary>
        private static readonly ushort[] broadwellUltDevices = new ushort[] { };

        /// <summary>
        /// Empty as well; any IDs placed here would report Broadwell.
        /// </summary>
        private static readonly ushort[] brystalWellDevices = new ushort[] { };

        private static readonly ushort[] broadwellEDevices = new ushort[]
        {
            0x00001608,
            0x00001618,
            0x00006f00
        };

        private static readonly ushort[] skylakeDevices = new ushort[]
        {
            0x0000190c,
            0x00001904,
            0x00001910,
            0x0000190f,
            0x0000191f,
            0x00001908,
            0x00001918
        };

        private static readonly ushort[] KabylakeDevices = new ushort[]
        {
            0x00005900,
            0x00005904,
            0x00005908,
            0x0000590C,
            0x0000590F,
            0x00005910,
            0x00005918,
            0x0000591F
        };

        private static readonly ushort[] skylakeEDevices = new ushort[]
        {
            0x00002020,
            0x00002030
        };

        /// <summary>
        /// Compared as exact, case-sensitive strings against the hex text after DEV_ in a device
        /// instance ID, before that text is converted to a number.
        /// </summary>
        private static readonly string[] Gt4DeviceID = new string[] { "193B", "1932" };
        private const string WmiNamespace = @"\root\cimv2";
        /// <summary>
        /// Only these two properties are read later: DeviceID feeds the platform match and
        /// HardwareID feeds the graphics check.
        /// </summary>
        private const string WqlQuery = "Select HardwareID, DeviceID from Win32_PnPEntity";
        /// <summary>
        /// Static, so the WMI query runs once per process and every later PlatformDetect instance
        /// reuses that result. If the query failed, the field stays null and the query is tried
        /// again on the next construction.
        /// </summary>
        private static ManagementObjectCollection wmiObjectList;

        /// <summary>
        /// These initial values are what the properties report when no device ID matches or WMI
        /// yields nothing.
        /// </summary>
        private PlatformName platformName = PlatformName.Unknown;
        private ProcessorName procName = ProcessorName.Unknown;

        private PlatformType platformType = PlatformType.Unknown;

        private bool graphicsSupported;
        private bool xtuSupported;
        private bool gfxT4Enabled;
        /// <summary>
        /// Initializes a new instance of the PlatformDetect class and obtains platform hardware information.
        /// </summary>
        public PlatformDetect()
        {
              Log.LogImportant("Initializing WMI Based Platform Detection");
            //// Initialize list of devices to match IDs to platforms
            var platDeviceList = new List<Tuple<ushort[], PlatformName, ProcessorName, PlatformType, bool>>
                {
                    new Tuple<ushort[], PlatformName, ProcessorName, PlatformType, bool>(bloomfieldDevices, PlatformName.Nehalem, ProcessorName.Bloomfield, PlatformType.Unknown, true),
                };

            // Each tuple is (ID array, platform, processor, type, XTU flag), and every entry here
            // carries true, so any match also reports XTU support. Several Haswell and Broadwell
            // arrays map to the same names, so the result cannot tell them apart.
            platDeviceList.Add(new Tuple<ushort[], PlatformName, ProcessorName, PlatformType, bool>(lynnClarksfieldDevices, PlatformName.Nehalem, ProcessorName.LynnfieldClarkfield, PlatformType.Unknown, true));
            platDeviceList.Add(new Tuple<ushort[], PlatformName, ProcessorName, PlatformType, bool>(clarkdaleDevices, PlatformName.Nehalem, ProcessorName.Clarkdale, PlatformType.Unknown, true));
            platDeviceList.Add(new Tuple<ushort[], PlatformName, ProcessorName, PlatformType, bool>(sandybridgeDesktopDevices, PlatformName.SandyBridge, ProcessorName.SandyBridge, PlatformType.Desktop, true));
            platDeviceList.Add(new Tuple<ushort[], PlatformName, ProcessorName, PlatformType, bool>(sandybridgeMobileDevices, PlatformName.SandyBridge, ProcessorName.SandyBridge, PlatformType.Mobile, true));
            platDeviceList.Add(new Tuple<ushort[], PlatformName, ProcessorName, PlatformType, bool>(sandybridgeEDesktopDevices, PlatformName.SandyBridgeE, ProcessorName.SandyBridgeE, PlatformType.Desktop, true));
            platDeviceList.Add(new Tuple<ushort[], PlatformName, ProcessorName, PlatformType, bool>(ivybridgeDevices, PlatformName.IvyBridge, ProcessorName.IvyBridge, PlatformType.Unknown, true));
            platDeviceList.Add(new Tuple<ushort[], PlatformName, ProcessorName, PlatformType, bool>(haswellDevices, PlatformName.Haswell, ProcessorName.Haswell, PlatformType.Unknown, true));
            platDeviceList.Add(new Tuple<ushort[], PlatformName, ProcessorName, PlatformType, bool>(haswellUltDevices, PlatformName.Haswell, ProcessorName.Haswell, PlatformType.Unknown, true));
            platDeviceList.Add(new Tuple<ushort[], PlatformName, ProcessorName, PlatformType, bool>(crystalWellDevices, PlatformName.Haswell, ProcessorName.Haswell, PlatformType.Unknown, true));
            platDeviceList.Add(new Tuple<ushort[], PlatformName, ProcessorName, PlatformType, bool>(haswellEDevices, PlatformName.HaswellE, ProcessorName.HaswellE, PlatformType.Unknown, true));
            platDeviceList.Add(new Tuple<ushort[], PlatformName, ProcessorName, PlatformType, bool>(ivytownDevices, PlatformName.IvyBridgeE, ProcessorName.IvyBridgeE, PlatformType.Unknown, true));
            platDeviceList.Add(new Tuple<ushort[], PlatformName, ProcessorName, PlatformType, bool>(broadwellDevices, PlatformName.Broadwell, ProcessorName.Broadwell, PlatformType.Unknown, true));
            platDeviceList.Add(new Tuple<ushort[], PlatformName, ProcessorName, PlatformType, bool>(broadwellUltDevices, PlatformName.Broadwell, ProcessorName.Broadwell, PlatformType.Unknown, true));
            platDeviceList.Add(new Tuple<ushort[], PlatformName, ProcessorName, PlatformType, bool>(brystalWellDevices, PlatformName.Broadwell, ProcessorName.Broadwell, PlatformType.Unknown, true));                      
            platDeviceList.Add(new Tuple<ushort[], PlatformName, ProcessorName, PlatformType, bool>(broadwellEDevices, PlatformName.BroadwellE, ProcessorName.BroadwellE, PlatformType.Unknown, true));
            platDeviceList.Add(new Tuple<ushort[], PlatformName, ProcessorName, PlatformType, bool>(skylakeDevices, PlatformName.Skylake, ProcessorName.Skylake, PlatformType.Unknown, true));
            platDeviceList.Add(new Tuple<ushort[], PlatformName, ProcessorName, PlatformType, bool>(KabylakeDevices, PlatformName.Kabylake, ProcessorName.Kabylake, PlatformType.Unknown, true));
            platDeviceList.Add(new Tuple<ushort[], PlatformName, ProcessorName, PlatformType, bool>(skylakeEDevices, PlatformName.SkylakeE, ProcessorName.SkylakeE, PlatformType.Unknown, true));
            //// Get combined device object list for other devices
            GetObjectCollection();

            // Get the platform ID from WMI and match it to a platform/CPU
            var deviceIds = GetPlatformId();

            // Candidate IDs are tried in WMI enumeration order, and the first one found in any
            // table wins. For example, DEV_1604 yields 0x1604, which lies in broadwellDevices and
            // sets Broadwell/Broadwell/Unknown with XTU supported.
            foreach (ushort id in deviceIds)
            {
                // SingleOrDefault throws InvalidOperationException if two arrays contain the same
                // ID, and this call sits outside any try, so such an exception would leave the
                // constructor.
                Tuple<ushort[], PlatformName, ProcessorName, PlatformType, bool> matchedEntry =
                    platDeviceList.SingleOrDefault(p => p.Item1.Contains(id));

                if (matchedEntry != null)
                {
                    platformName = matchedEntry.Item2;
                    procName = matchedEntry.Item3;
                    platformType = matchedEntry.Item4;
                    xtuSupported = matchedEntry.Item5;
                    Log.LogImportant("Successfully matched device ID to list of supported platforms: {0}", procName.ToString());
                    break;
                }
                else
                {
                    // A miss only restores the values already set by the field initializers. If
                    // the ID list is empty, the loop does not run and those initial values stand.
                    platformName = PlatformName.Unknown;
                    platformType = PlatformType.Unknown;
                    procName = ProcessorName.Unknown;
                    xtuSupported = false;
                }
            }
            
            // Get graphics information
            GetGraphicsInfo();
        }

        /// <summary>
        /// Gets a value indicating whether IntelXTU is available for the current platform.
        /// </summary>
        public bool IsXtuSupported
        {
            get { return xtuSupported; }
        }

        /// <summary>
        /// Gets a value indicating whether integrated graphics device is present.
        /// </summary>
        public bool IsiGfxPresent
        {
            get { return graphicsSupported; }
        }

        /// <summary>
        /// Set inside GetPlatformId when any Intel PCI device ID equals an entry of Gt4DeviceID,
        /// whether or not the platform itself was matched.
        /// </summary>
        public bool IsGt4Enable
        {
            get { return gfxT4Enabled; }
        }

        /// <summary>
        /// Gets the type of platform (i.e. desktop/mobile) on the system.
        /// </summary>
        public PlatformType TypeOfPlatform
        {
            get { return platformType; }
        }

        /// <summary>
        /// Gets the platform on the system.
        /// </summary>
        public PlatformName Platform
        {
            get { return platformName; }
        }

        /// <summary>
        /// Gets the processor family on the system.
        /// </summary>
        public ProcessorName Processor
        {
            get { return procName; }
        }

        /// <summary>
        /// Gets the system Memory architecture information.
        /// </summary>
        public string MemoryInfoString
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Gets the Platform and Processor information.
        /// </summary>
        public string PlatformInfoString
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Gets the Motherboard information.
        /// </summary>
        public string MotherboardInfoString
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Gets the Processor/CPU information.
        /// </summary>
        public string CpuInfoString
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Runs the WMI query only while the shared collection is still null. The searcher is
        /// disposed after Get, but the returned collection is kept in the static field and
        /// enumerated later by GetPlatformId and GetGraphicsInfo.
        /// </summary>
        private static void GetObjectCollection()
        {
            //// Initialize the object search by passing a query
            try
            {
                if (wmiObjectList == null)
                {
                    Log.LogInformation("Creating WMI Object Searcher - Namespace = {0} Query = \"{1}\"", WmiNamespace, WqlQuery);
                    var connOps = new ConnectionOptions();
                    var scope = new ManagementScope(WmiNamespace, connOps);
                    var q = new ObjectQuery(WqlQuery);

                    using (var searcher = new ManagementObjectSearcher(scope, q))
                    {
                        wmiObjectList = searcher.Get();
                    }

                    Log.LogInformation("Search Object Created - Object List Retrieved");
                }
            }
            catch (Exception e)
            {
                // The exception is logged and not rethrown, so wmiObjectList stays null for the
                // two scans that follow.
                Log.LogError(e + "Exception thrown while retrieving WMI object collection for query: " + WqlQuery);
            }
        }
        
        /// <summary>
        /// Collects, in enumeration order, the numeric device ID of every Intel PCI entity whatever
        /// its class, so the list can hold many candidates and repeats. It also resets and sets
        /// gfxT4Enabled, which is why IsGt4Enable is only meaningful after this has run.
        /// </summary>
        private List<ushort> GetPlatformId()
        {
            // Created before the try so that IDs parsed before an exception are still returned.
            var deviceIds = new List<ushort>();
            gfxT4Enabled = false;
            //// Look for platform ID
            try
            {
                Contract.Assert(wmiObjectList != null, "WMI object collection must not be null.");

                Log.LogInformation("Searching object list for platform ID");

                foreach (var item in wmiObjectList)
                {
                    // A DeviceID such as PCI\VEN_8086&DEV_1604&SUBSYS_...\... splits on backslash
                    // into the bus name, the vendor/device part and the instance part.
                    var deviceInstanceId = (string)item["DeviceID"];
                    var deviceIdSplit = deviceInstanceId.Split('\\');
                    string[] subDevId = null;
                    ushort id = 0;
                    
                    if (deviceIdSplit.Length > 0)
                    {
                        if (deviceIdSplit[0] == "PCI")
                        {
                            subDevId = deviceIdSplit[1].Split('&');
                            // Requires at least the vendor and device fields and an exact VEN_8086
                            // first field, so entities on other buses or from other vendors add
                            // nothing.
                            if (subDevId.Length >= 2 && subDevId[0] == "VEN_8086")
                            {
                                // For DEV_1604, splitting on '_' gives "1604", and that text is
                                // checked against Gt4DeviceID before it is converted.
                                string deviceid = subDevId[1].Split('_')[1];
                                if (Gt4DeviceID.Contains(deviceid))
                                {
                                    gfxT4Enabled = true;
                                }
                                // Parses the text as base 16, so "1604" becomes 0x1604 (5636).
                                // Text that is not hex or exceeds 0xFFFF throws, which ends the
                                // whole scan through the catch below.
                                id = Convert.ToUInt16(subDevId[1].Split('_')[1], 16);
                                deviceIds.Add(id);
                                Log.LogInformation("Found possible platform ID on system: " + subDevId[1].Split('_')[1]);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogError("Failed to get platform device Id via WMI.");
                Log.LogError(e.ToString());
            }

            Log.LogInformation("Found {0} possible Platform ID(s)", deviceIds.Count);
            return deviceIds;
        }

        /// <summary>
        /// Scans the same cached collection for any Intel PCI hardware ID whose class code starts
        /// with 03, the PCI base class for display controllers, and sets graphicsSupported on the
        /// first hit. It does not depend on the platform match, so an unmatched platform can still
        /// report integrated graphics.
        /// </summary>
        private void GetGraphicsInfo()
        {
            graphicsSupported = false;
            try
            {
                Contract.Assert(wmiObjectList != null, "WMI object collection must not be null.");

                Log.LogInformation("Searching object list for integrated graphics devices");

                foreach (var item in wmiObjectList)
                {
                    // HardwareID is read as a string array for each entity, and entities where it
                    // is null are skipped.
                    var hwIds = (string[])item["HardwareID"];

                    if (hwIds != null)
                    {
                        foreach (var hwIdFull in hwIds)
                        {
                            var hwIdSplit = hwIdFull.Split('\\');
                            string[] subDevId = null;
                            
                            if (hwIdSplit.Length > 0)
                            {
                                if (hwIdSplit[0] == "PCI")
                                {
                                    subDevId = hwIdSplit[1].Split('&');

                                    if (subDevId.Length >= 2 && subDevId[0] == "VEN_8086")
                                    {
                                        // Every &-separated field is examined, so a CC_ field is
                                        // found in any position after the vendor field.
                                        for (int j = 0; j < subDevId.Length; j++)
                                        {
                                            var subDevSplit = subDevId[j].Split('_');
                                            if (subDevSplit.Length >= 2 && subDevSplit[0] == "CC")
                                            {
                                                // Takes the first two hex digits of the class code:
                                                // CC_0300 gives "03", which is 3 and matches, while
                                                // CC_0604 gives 6 and is ignored. A code shorter
                                                // than two characters throws and ends the scan
                                                // through the catch.
                                                uint subClassCodesId = Convert.ToUInt32(subDevSplit[1].Substring(0, 2), 16);
                                                if (subClassCodesId == 3)
                                                {
                                                    Log.LogImportant("Platform detection found integrated graphics device");
                                                    graphicsSupported = true;
                                                    // Returning here skips the closing warning, which is
                                                    // otherwise logged both when nothing matches and
                                                    // after an exception.
                                                    return;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogError("Failed to obtain integrated graphics information via WMI.");
                Log.LogError(e.ToString());
            }

            Log.LogWarning("Platform detection did not find an integrated graphics device.");
        }
    }
}
