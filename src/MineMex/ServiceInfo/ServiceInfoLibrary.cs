/*
 * Gives client code lazily built views of processor, memory-slot, watchdog and version data that a
 * local Windows service reports over a named-pipe WCF connection. Initialize must succeed first.
 * DoInitialize opens the connection and stores it in a static field that every nested class
 * shares, and it refuses to finish unless the service reports a compatible system. Most queries
 * then go through TryLookupItem, which asks the service for a string item by key and turns
 * failures into false, so callers get defaults such as null, false or zero instead of exceptions.
 * Reset drops the lazily built objects and the initialized flag, so the next Initialize
 * reconnects.
 */
using BravaRex.Common;
using BravaRex.Core;
using MineMex.Common;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using System.ServiceProcess;
using Log = MineMex.Common.Log;

namespace MineMex.ServiceInfo
{
    /// <summary>
    /// Singleton class for the Intel(R) Overclocking SDK Service Info Library.
    /// </summary>
    public sealed class ServiceInfoLibrary : IServiceInfoLibrary
    {
        /*** Instance Variables ***/
        private static IXtuServiceInfo serviceInfoConnection;
        private static IWatchdogTimerInfo wdtInfo;
        private static IProcessorInfo processorInfo;
        private static IOverclockingServiceInfo serviceInfo;

        // used for the singleton class
        private static ServiceInfoLibrary instance = null;
        private Tuning.ITuningLibrary _tuningLib;
        /// <summary>
        /// Null means the slots are not loaded yet. Unlike the static objects, this is per instance
        /// and uses null rather than a flag to mark loading.
        /// </summary>
        private IEnumerable<DIMMSlot> _dimmSlots = null;

        /// <summary>
        /// Each flag records that its matching lazy object has been built. The getters set the flag
        /// before building, and Reset clears the flags together with the objects.
        /// </summary>
        private static bool boolwdtInfo = false;
        private static bool boolProcessorInfo = false;
        private static bool boolserviceInfo = false;
        private static bool initialized = false;
        /// <summary>
        /// Set once a connection object was obtained. GetSystemCompatibilityFlags uses it to choose
        /// between asking the service and checking the Windows service state.
        /// </summary>
        private static bool connectionAvailable = false;
        private static object instanceLocker = new object();

        private ServiceInfoLibrary()
        {
            _tuningLib = Tuning.TuningLibrary.Instance;
        }

        /*** Public Properties ***/

        /// <summary>
        /// Gets the singleton instance of the Intel Overclocking Library
        /// </summary>
        public static ServiceInfoLibrary Instance
        {
            get
            {
                // Creation happens under the lock, so concurrent first callers share one instance;
                // every later call still takes the lock.
                lock (instanceLocker)
                {
                    if (instance == null)
                    {
                        instance = new ServiceInfoLibrary();
                    }

                    return instance;
                }
            }
        }

        /// <summary>
        /// Gets the watch-dog timer class
        /// </summary>
        public IWatchdogTimerInfo WatchdogTimer
        {
            get
            {
                if (!boolwdtInfo)
                {
                    boolwdtInfo = true;
                    wdtInfo = new WatchdogTimerInfoImpl();
                }

                return wdtInfo;
            }
        }

        /// <summary>
        /// Gets the processor information
        /// </summary>
        public IProcessorInfo Processor
        {
            get
            {
                if (!boolProcessorInfo)
                {
                    boolProcessorInfo = true;
                    // Reads the serialized core list straight from the connection, so this needs
                    // Initialize to have connected first. The flag is set beforehand, so the
                    // lookup runs only once.
                    var serializedPlatformCores = serviceInfoConnection.LookupItem("SerializedPlatformCores");
                    var coreInformation = new List<CoreInformation>();
                    try
                    {
                        coreInformation = XmlSerializationHelper.DeserializeObject<List<CoreInformation>>(serializedPlatformCores);
                    }
                    catch (Exception e)
                    {
                        // A malformed payload is logged and the empty list is kept, so Processor
                        // reports no cores rather than throwing.
                        Log.LogError("Failed to deserialize Core information. " + e.Message);
                    }

                    processorInfo = new ProcessorInfoImpl(coreInformation);
                }

                return processorInfo;
            }
        }

        /// <summary>
        /// Gets a list of SPD slots with populated with SPD information
        /// </summary>
        public IEnumerable<IDIMMSlot> SpdInfo
        {
            get
            {
                // Loaded once per instance. An empty list from a failed lookup is not null, so it
                // is kept and not retried.
                if (_dimmSlots == null)
                {
                    var serializedSpd = serviceInfoConnection.LookupItem("SerializedSpd");
                    var spdSlots = new List<SerializableSPDSlot>();
                    try
                    {
                        spdSlots = XmlSerializationHelper.DeserializeObject<List<SerializableSPDSlot>>(serializedSpd);
                    }
                    catch (Exception e)
                    {
                        Log.LogError("Failed to deserialize SPD information. " + e.Message);
                    }

                    // ToList builds the DIMMSlot wrappers once, so every enumeration returns the
                    // same objects.
                    _dimmSlots = spdSlots.Select(x => new DIMMSlot(x)).ToList();
                }

                return _dimmSlots;
            }
        }

        /// <summary>
        /// Gets the overclocking service information class
        /// </summary>
        public IOverclockingServiceInfo ServiceInfo
        {
            get
            {
                if (!boolserviceInfo)
                {
                    boolserviceInfo = true;
                    serviceInfo = new OverclockingServiceInfoImpl();
                }

                return serviceInfo;
            }
        }

        /// <summary>
        /// Turns any failure from DoInitialize into false, whether there is no connection or the
        /// system is incompatible; the reason is only in the log.
        /// </summary>
        public bool Initialize()
        {
            try
            {
                DoInitialize();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        [Obsolete("InitializeCheck will be removed in future releases. Please use Initialize instead.")]
        public bool InitializeCheck()
        {
            return Initialize();
        }

        public bool GetXtuRebootOption(XtuRebootOption rebootOption)
        {
            // Calls the connection directly, without TryLookupItem's guard, so it needs a prior
            // connect and channel exceptions reach the caller.
            return serviceInfoConnection.GetXtuRebootOption(rebootOption);
        }

        public void SetXtuRebootOption(XtuRebootOption rebootOption, bool val)
        {
            serviceInfoConnection.SetXtuRebootOption(rebootOption, val);
        }

        private static void DoInitialize()
        {
            // After one success, later calls return at once. After a failure, initialized stays
            // false, so the next call tries to connect again.
            if (!initialized)
            {
                // The helper gets the named-pipe address and a callback that calls Connect; a null
                // return is treated as a failed connection.
                serviceInfoConnection = ConnectionHelper.ConnectToServiceEndpoint<IXtuServiceInfo>("Service Info Library", "net.pipe://localhost/ExtremeTuningUtility/ServiceInfo", x => x.Connect());

                if (serviceInfoConnection == null)
                {
                    initialized = false;
                    connectionAvailable = false;
                    Log.LogError("Failed to initialize IServiceInfoLibrary - connection to XTU server failed");
                    throw new Exception("Failed to initialize IServiceInfoLibrary - connection to XTU server failed");
                }

                // Must be set before GetSystemCompatibilityFlags runs, because that method only
                // asks the service when this flag is true. Without it, the check would fall back
                // to the Windows service state and report an IPC error or a stopped service.
                connectionAvailable = true;

                var systemCompatibilityFlags = GetSystemCompatibilityFlags();
                if (systemCompatibilityFlags != SystemCompatibility.Ok)
                {
                    var error = "Failed to initialize IServiceInfoLibrary - incompatible windows features: ";
                    // The service's issue names are joined with commas into the exception text;
                    // for example, two issues A and B end the message with "A, B".
                    var incompatibleList = serviceInfoConnection.GenerateFeatureIssueList();
                    error += string.Join(", ", incompatibleList.ToArray());

                    Log.LogError(error);
                    // The connection and connectionAvailable stay set here, so
                    // ListPlatformCompatibilityIssues can still ask the service which features are
                    // at fault.
                    initialized = false;
                    throw new Exception(error);
                }

                initialized = true;

                Log.LogImportant("Service Info Library initialized successfully");
            }
        }

        void IServiceInfoLibrary.Reset()
        {
            // Clears the lazy objects and their flags so the getters rebuild them. Clearing
            // initialized makes the next Initialize run DoInitialize again and open a new
            // connection. _dimmSlots and serviceInfoConnection are left as they are.
            initialized = false;
            wdtInfo = null;
            boolwdtInfo = false;
            processorInfo = null;
            boolProcessorInfo = false;
            serviceInfo = null;
            boolserviceInfo = false;
            connectionAvailable = false;
        }

        List<string> IServiceInfoLibrary.ListPlatformCompatibilityIssues()
        {
            var response = new List<string>();
            // With a connection, the service supplies the list. Without one, only a stopped
            // service yields a message, and an IPC error gives an empty list.
            if (serviceInfoConnection != null)
            {
                response = serviceInfoConnection.GenerateFeatureIssueList();
            }
            else
            {
                if (GetSystemCompatibilityFlags().HasFlag(SystemCompatibility.XtuServiceNotRunning))
                {
                    response = new List<string> { "XTU service is not running" };
                }

                Log.LogError("System info connection was null");
            }

            return response;
        }

        SystemCompatibility IServiceInfoLibrary.GetSystemCompatibilityFlags()
        {
            return GetSystemCompatibilityFlags();
        }

        string IServiceInfoLibrary.GetMinSupportedIpfVersion()
        {
            // A failed or empty lookup gives null rather than the empty string TryLookupItem
            // leaves in result; the two version getters below follow the same rule.
            if (TryLookupItem("MinSupportedIpfVersion", out string result))
            {
                return result;
            }

            return null;
        }

        string IServiceInfoLibrary.GetInstalledIpfVersion()
        {
            if (TryLookupItem("InstalledIpfVersion", out string result))
            {
                return result;
            }

            return null;
        }

        string IServiceInfoLibrary.GetProviderVersion()
        {
            if (TryLookupItem("ProviderVersion", out string result))
            {
                return result;
            }

            return null;
        }

        // Checks if the environment is compatible and if not returns flags indicating the error.
        private static SystemCompatibility GetSystemCompatibilityFlags()
        {
            if (connectionAvailable)
            {
                if (TryLookupItem("SystemCompatibilityFlags", out string result))
                {
                    // The service sends the flags as a decimal unsigned integer, which is cast to
                    // the enum. A non-numeric value throws from Convert.ToUInt64; inside
                    // DoInitialize, that makes Initialize return false.
                    return (SystemCompatibility)Convert.ToUInt64(result);
                }
                // An empty or failed lookup while connected yields Unknown rather than an
                // exception.
                return SystemCompatibility.Unknown;
            }

            // If IPC to the service is broken, we need to check if the service is running
            if (IsXtuServiceRunning())
            {
                return SystemCompatibility.IpcError;
            }

            // Service is not running
            return SystemCompatibility.XtuServiceNotRunning;
        }

        /// <summary>
        /// Method that consolidates the exception handling
        /// </summary>
        private static bool TryLookupItem(string itemId, out string value)
        {
            try
            {
                // Assigned first because an out parameter must be set on every path. On a false
                // return, value holds the empty string, or null if the service returned null.
                value = string.Empty;

                if (serviceInfoConnection == null)
                {
                    Log.LogError("System info connection was null");
                    return false;
                }

                value = serviceInfoConnection.LookupItem(itemId);
                // A null or empty reply counts as a failed lookup, so callers cannot tell it apart
                // from a missing item.
                return !string.IsNullOrEmpty(value);
            }
            catch (Exception ex)
            {
                // Any exception from the channel is logged and reported as a failed lookup.
                value = string.Empty;
                Log.LogError("Service cannot be used for communication because it is in faulted state: " + ex.ToString());
            }

            return false;
        }

        private static bool IsXtuServiceRunning()
        {
            ServiceController xtuService = null;
            try
            {
                // Compares service names without regard to case by upper-casing both sides with
                // the invariant culture; the first match wins.
                xtuService = ServiceController.GetServices().FirstOrDefault(p => p.ServiceName.ToUpper(CultureInfo.InvariantCulture) == "XtuService".ToUpper(CultureInfo.InvariantCulture));
            }
            catch (NotImplementedException)
            {
                // Mono lists no services on Unix: the service reads as not found.
            }

            if (xtuService == null)
            {
                Log.LogError("Could not find XTU service.");
                return false;
            }

            Log.LogImportant(string.Format("XTU Service is {0}", xtuService.Status));
            // Any state other than Running, such as StartPending or Paused, counts as not running.
            return xtuService.Status == ServiceControllerStatus.Running;
        }

        /*** Private Types ***/
        private class WatchdogTimerInfoImpl : IWatchdogTimerInfo
        {
            public bool IsWatchdogTimerPresent()
            {
                // Only the exact text "True" counts; "true", "1" or a failed lookup all give
                // false. The other two watchdog checks use the same rule.
                if (TryLookupItem("WatchdogPresent", out string result))
                {
                    if (result == "True")
                    {
                        return true;
                    }
                }

                return false;
            }

            public bool IsWatchdogTimerRunning()
            {
                if (TryLookupItem("WatchdogRunning", out string result))
                {
                    if (result == bool.TrueString)
                    {
                        return true;
                    }
                }

                return false;
            }

            public bool HasWatchdogTimerFailed()
            {
                if (TryLookupItem("WatchdogFailed", out string result))
                {
                    if (result == bool.TrueString)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        private class ProcessorInfoImpl : IProcessorInfo
        {
            public IEnumerable<CoreInformation> Cores
            {
                get;
                private set;
            }

            /// <summary>
            /// Raw strings stored by key. Only successful lookups are stored, so a missing item is
            /// asked for again on every call.
            /// </summary>
            private Dictionary<string, string> _cache = new Dictionary<string, string>();
            private bool _isOverclockSupported = false;
            private bool _isOverclockSupportedInitialized = false;

            public ProcessorInfoImpl(IEnumerable<CoreInformation> coreInformation)
            {
                // Each core is passed to a new CoreInformation built from it, and the results go
                // into a list, so the set of cores is fixed when the object is built.
                Cores = coreInformation.Select(core => new CoreInformation(core)).ToList();
            }

            /// <summary>
            /// Returns the cached raw string if present. Otherwise it looks up the key, caches the
            /// string and converts it; on failure it returns defaultValue and caches nothing. The
            /// conversion runs on every call and is not guarded, so a cached value that Convert
            /// cannot parse, such as "yes" for a bool, throws FormatException each time.
            /// </summary>
            private T GetConstantValue<T>(string key, Func<string, T> conversionFunction, T defaultValue)
            {
                if (_cache.TryGetValue(key, out string value))
                {
                    return conversionFunction(value);
                }

                var output = defaultValue;
                if (TryLookupItem(key, out string cachedValue))
                {
                    _cache[key] = cachedValue;
                    output = conversionFunction(cachedValue);
                }

                return output;
            }

            public string GetBrandString()
            {
                if (TryLookupItem("BrandString", out string result))
                {
                    return result;
                }

                return null;
            }

            private bool IsIntelSpeedOptimizerEnabledInRegistry()
            {
                // Only a string value of exactly "1" enables this. A DWORD value is not a string,
                // so the as-cast yields null and the result is false. Errors opening or reading
                // the key are logged and also give false.
                string userKeyName = "SpeedOptimizer";
                bool flag = false;

                try
                {
                    Microsoft.Win32.RegistryKey SpeedOpKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("SOFTWARE\\Intel\\XTU");

                    if (SpeedOpKey != null)
                    {
                        if (SpeedOpKey.GetValue(userKeyName) as string == "1")
                        {
                            flag = true;
                        }
                        else
                        {
                            Log.LogInformation("Speed Optimizer is not enabled in registry");
                        }
                        SpeedOpKey.Close();
                    }
                    else
                    {
                        Log.LogError("XTU Registry folder is null");
                    }

                }
                catch (Exception e)
                {
                    Log.LogError("Exception while Checking Speed Optimizer registry: " + e.ToString());
                }
                return flag;
            }

            public bool IsIntelSpeedOptimizerSupported()
            {
                return IsIntelSpeedOptimizerSupported(IsoType.Linear);
            }

            public bool IsIntelSpeedOptimizerSupported(IsoType isoType)
            {
                // This first lookup only decides whether to ask the service to check again; result
                // matters only when it is exactly "False".
                TryLookupItem(isoType.ToServiceInformationKey(), out string result);

                if (result == bool.FalseString)
                {
                    if (IsIntelSpeedOptimizerEnabledInRegistry())
                    {
                        // Asks the service to re-evaluate support using the registry setting, so
                        // the second lookup can change from False to True.
                        serviceInfoConnection.CheckForIsoSupportWithRegistryKey();
                    }
                }

                // Not cached: each call makes at least two lookups and returns true only for the
                // exact text "True".
                return TryLookupItem(isoType.ToServiceInformationKey(), out string updatedResult) && updatedResult == bool.TrueString;
            }

            public bool IsOptimizedProcessor()
            {
                return GetConstantValue("IsOptimizedProcessor", Convert.ToBoolean, false);
            }

            public uint GetPhysicalCpuCoreCount()
            {
                return GetConstantValue("NumPhysicalCpuPCores", Convert.ToUInt32, 0u);
            }

            public uint GetPhysicalCpuEfficientCoreCount()
            {
                return GetConstantValue("NumPhysicalCpuECores", Convert.ToUInt32, 0u);
            }

            public uint GetLogicalCpuCoreCount()
            {
                return GetConstantValue("NumLogicalCpuCores", Convert.ToUInt32, 0u);
            }

            public uint GetMemoryChannelCount()
            {
                return GetConstantValue("NumMemoryChannels", Convert.ToUInt32, 0u);
            }

            /// <summary>
            /// Defaults to one point, not zero, when the service gives no value.
            /// </summary>
            public uint GetMemoryFrequencyPointCount()
            {
                return GetConstantValue("NumFrequencyPoints", Convert.ToUInt32, 1u);
            }

            public int GetOverclockableTurboBins()
            {
                return GetConstantValue("NumAllowedOCTurboBins", Convert.ToInt32, 0);
            }

            public bool IsSystemUnlocked()
            {
                return GetConstantValue("OverclockingIsEnabled", Convert.ToBoolean, false);
            }

            public bool IsOverclockSupported()
            {
                if (!_isOverclockSupportedInitialized)
                {
                    try
                    {
                        // Reads the bin count as a string, then converts it. A missing item gives
                        // null, which Convert.ToInt32 turns into 0. A non-numeric value throws and
                        // lands in the catch.
                        var NumberOfAllowedOCTurboBins = Convert.ToInt32(NumAllowedOCTurboBins());

                        // True when the bin count is positive or exactly -1; for example, 3 and -1
                        // pass, while 0 and -2 fail.
                        bool is_OC_Supported_with_CPU_ID = (!(NumberOfAllowedOCTurboBins <= 0 &&
                                                                NumberOfAllowedOCTurboBins != -1) ||
                                                            NumberOfAllowedOCTurboBins == 7
                                                            );

                        var ovclkEnabled = GetConstantValue("ProcessorIACoreOCEnabled", Convert.ToBoolean, false);
                        // All three must hold. IsSystemUnlocked and the IA core flag come through
                        // GetConstantValue, so they share its cache.
                        _isOverclockSupported = is_OC_Supported_with_CPU_ID &&
                                              IsSystemUnlocked() &&
                                              ovclkEnabled;
                    }
                    catch (Exception)
                    {
                        _isOverclockSupported = false;
                    }

                    // The result is fixed for the life of this object, including a false caused by
                    // an exception. Only Reset, which drops this object, allows a new answer.
                    _isOverclockSupportedInitialized = true;
                }

                return _isOverclockSupported;
            }

            public bool IsTurboBoostTechnologyEnabled()
            {
                return GetConstantValue("TurboIsEnabled", Convert.ToBoolean, false);
            }

            public string GetCpuFeatureFlags()
            {
                return GetConstantValue<string>("FeatureFlags", x => x, null);
            }

            public string GetSupportedCpuInstructions()
            {
                return GetConstantValue<string>("InstructionSets", x => x, null);
            }

            public long GetMicrocodeUpdateVersion()
            {
                return GetConstantValue("MicrocodeUpdate", Convert.ToInt64, 0L);
            }

            public bool IsIntegratedGraphicsPresent()
            {
                return GetConstantValue("IsIntegratedGraphicsPresent", Convert.ToBoolean, false);
            }

            public string ProcessorFamily()
            {
                return GetConstantValue<string>("ProcessorFamily", x => x, null);
            }

            public string ProcessorModel()
            {
                return GetConstantValue<string>("ProcessorModel", x => x, null);
            }

            public string NumAllowedOCTurboBins()
            {
                return GetConstantValue<string>("NumAllowedOCTurboBins", x => x, null);
            }

            public bool TurboOverclockable()
            {
                return GetConstantValue("TurboOverclockable", Convert.ToBoolean, false);
            }

            public bool IsFIVRSupported()
            {
                return GetConstantValue("FIVRSupported", Convert.ToBoolean, false);
            }

            public bool IsEistIsCapable()
            {
                // Only checks that the item has a non-empty value, whatever it says, and bypasses
                // the cache; IsEistIsEnabled parses the same item.
                return TryLookupItem("EistIsEnabled", out _);
            }

            public bool IsEistIsEnabled()
            {
                return GetConstantValue("EistIsEnabled", Convert.ToBoolean, false);
            }

            public bool IsTurboEnabled()
            {
                return GetConstantValue("TurboIsEnabled", Convert.ToBoolean, false);
            }

            public bool IsProcessorGfxOCEnabled()
            {
                return GetConstantValue("ProcessorGfxOCEnabled", Convert.ToBoolean, false);
            }

            public bool IsProcessorIACoreOCEnabled()
            {
                return GetConstantValue("ProcessorIACoreOCEnabled", Convert.ToBoolean, false);
            }

            public bool IsProcessorClrOCEnabled()
            {
                return GetConstantValue("ProcessorClrOCEnabled", Convert.ToBoolean, false);
            }

            public bool IsFavoredCoreSupported()
            {
                return GetConstantValue("FavoredCoreSupported", Convert.ToBoolean, false);
            }

            public bool IsHwpEnabled()
            {
                return GetConstantValue("HwpEnabled", Convert.ToBoolean, false);
            }

            //Note: this just gives that the processor has cores of different types
            public bool IsHybridArchitecture()
            {
                return GetConstantValue("ProcessorIsHybrid", Convert.ToBoolean, false);
            }

            public bool IsAVXDisabled()
            {
                return GetConstantValue("AVXIsDisabled", Convert.ToBoolean, false);
            }

            public bool IsAVX512Disabled()
            {
                return GetConstantValue("AVX512IsDisabled", Convert.ToBoolean, false);
            }

            public bool IsUnderVoltProtectionEnabled()
            {
                return GetConstantValue("UnderVoltProtectionIsEnabled", Convert.ToBoolean, false);
            }

            public bool IsClient()
            {
                return GetConstantValue("IsClient", Convert.ToBoolean, false);
            }

            public bool IsVFCurveSupported()
            {
                return GetConstantValue("IsVFCurveSupported", Convert.ToBoolean, false);
            }

            public int MaxMemoryFrequencyPoints()
            {
                return GetConstantValue("MaxMemoryFrequencyPoints", Convert.ToInt32, 0);
            }

            public int MaxMemoryChannels()
            {
                return GetConstantValue("MaxMemoryChannels", Convert.ToInt32, 0);
            }

            public bool IsFllOcMode()
            {
                // Returns true without asking the service.
                return true;
            }
        }

        private class OverclockingServiceInfoImpl : IOverclockingServiceInfo
        {
            public string GetOverclockingServiceVersion()
            {
                try
                {
                    if (TryLookupItem("ServiceVersion", out string result))
                    {
                        return result;
                    }
                    // When the service gives no version, the version is read from the service's
                    // executable instead.
                    return GetXtuVersionFromExeAssembly();
                }
                catch (Exception)
                {
                    return GetXtuVersionFromExeAssembly();
                }
            }

            /*
             * Gets the version from the XtuService exe located in the service folder. Used when the version
             * cannot be obtained through the service, to prevent a mismatch between the Client binaries and
             * Service binaries.
             */
            public string GetXtuVersionFromExeAssembly()
            {
                string xtuprogram_filesservice_directory = BravaRex.Common.FileSystemCommon.XtuProgramFilesServiceDirectory;
                string exePath = System.IO.Path.Combine(xtuprogram_filesservice_directory, "XtuService.exe");
                // Returned unchanged when the executable is missing or its assembly name cannot be
                // read, for example when GetAssemblyName throws BadImageFormatException for a file
                // that is not a .NET assembly.
                string xtu_version = "0.0.0.0";

                if (System.IO.File.Exists(exePath))
                {
                    try
                    {
                        System.Reflection.AssemblyName assemblyName = System.Reflection.AssemblyName.GetAssemblyName(exePath);
                        xtu_version = assemblyName.Version.ToString();
                        BravaRex.Common.Log.LogImportant(" Read ServiceVersion from XtuService.exe: " + xtu_version);
                    }
                    catch (Exception e)
                    {
                        BravaRex.Common.Log.LogError(" Failed to read version from XtuService.exe - exception: " + e.Message);
                    }
                }
                else
                {
                    BravaRex.Common.Log.LogError(" Failed to get XtuService.exe - directory: " + xtuprogram_filesservice_directory + "\n and exePath: " + exePath);
                }
                return xtu_version;
            }

            public string GetOverclockingClientVersion()
            {
                if (TryLookupItem("ClientVersion", out string result))
                {
                    return result;
                }

                return null;
            }

            public string GetOverclockingSdkVersion()
            {
                // Reads the same ClientVersion item as GetOverclockingClientVersion, so both
                // return the same string.
                return TryLookupItem("ClientVersion", out string result) ? result : null;
            }

            [Obsolete("XTU no longer has a driver",true)]
            public string GetOverclockingDriverVersion()
            {
                return null;
            }

            public Guid GetOverclockingServiceSessionId()
            {
                try
                {
                    if (TryLookupItem("ServiceSessionId", out string result))
                    {
                        // Text that is not a valid GUID makes the constructor throw; that is
                        // caught and gives Guid.Empty, as does a failed lookup.
                        return new Guid(result);
                    }
                }
                catch (Exception)
                {
                    return Guid.Empty;
                }

                return Guid.Empty;
            }

            public string IsEngineeringSample()
            {
                if (TryLookupItem("IsEngineeringSample", out string result))
                {
                    return result;
                }

                return null;
            }

            public List<ClientSystemInfoItem> GetAvailableSystemInfo()
            {
                return ClientSystemInfo.GetAvailableSystemInfo();
            }

            public uint GetInterfaceLevel()
            {
                if (!TryLookupItem("ServiceInterfaceLevel", out var rawInterfaceLevel))
                {
                    rawInterfaceLevel = "0"; // if we don't get a response, assume that the service is very old
                }

                // Text that is not a non-negative integer, such as "-1" or "abc", fails
                // uint.TryParse and gives 0, while "3" gives 3.
                if (!uint.TryParse(rawInterfaceLevel, out var interfaceLevel))
                {
                    interfaceLevel = 0;
                }

                return interfaceLevel;
            }
        }
    }
}
