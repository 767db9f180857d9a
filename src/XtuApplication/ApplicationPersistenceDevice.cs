using System;
using System.Collections.Generic;
using System.Linq;
using BravaRex.Common;
using BravaRex.HardwareAccessInterfaces;
using System.IO;
using System.Security.AccessControl;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace BravaRex.XtuApplication
{
    /// <summary>
    /// The application persistence device is the record of all the
    /// _control-level_ changes this application has made to the platform.
    /// It also contains a list of platform settings to be persistently
    /// recorded to disk which supercede and are influenced by the simple cache.
    /// </summary>
    public class ApplicationPersistenceDevice : IHardwareAccessDevice, IAppPersistenceDevice
    {
        /// <summary>
        /// Values loaded from the settings file when the hardware key matches; empty when no file,
        /// no match or a load failure. CommitChanges overwrites the file's boot list from the
        /// current tuning state.
        /// </summary>
        private List<TuningSetting> bootValueCache = new List<TuningSetting>();
        /// <summary>
        /// Control changes recorded by Write while unlocked; the only controls whose boot values
        /// CommitChanges saves.
        /// </summary>
        private List<TuningSetting> controlValueCache = new List<TuningSetting>();
        /// <summary>
        /// Starts locked, so every Write is ignored until UnlockWriteChanges is called.
        /// </summary>
        private bool writeChangesLocked = true;
        /// <summary>
        /// Control IDs that Write never records, so they never reach the cache or the settings
        /// file.
        /// </summary>
        private static uint[] doNotPersistTheseControls = {
			192u, 193u, 195u, 196u, 197u, 198u, 199u, 200u, 201u, 202u, 203u, 204u, 205u,
			206u, 207u, 208u, 209u, 210u, 211u, 212u, 213u, 214u, 215u, 216u, 217u,
			3489660933u
        };


        /// <summary>
        /// Construct the XTU persistence device
        /// </summary>
        public ApplicationPersistenceDevice()
        { }

        #region IHardwareAccessDevice implementation
        /// <summary>
        /// Does this device provide a default value for controls this device supports?
        /// </summary>
        public bool SuppliesDefaultValue
        {
            get { return false; }
        }


        /// <summary>
        /// Is this device live or static?
        /// </summary>
        public bool IsRealTimeDevice
        {
            get { return false; }
        }


        /// <summary>
        /// Is this device a listener of all tuning control change events? (Is it promiscuous?)
        /// </summary>
        public bool PromiscuousListener
        {
            get { return true; }
        }


        /// <summary>
        /// Get all tuning controls (and their properties) offered by this device.
        /// None as this implementaion doesn't provide a candidate tuning control
        /// to accept change broadcasts of any kind.
        /// </summary>
        public IEnumerable<TuningControlData> TuningControls
        {
            // A fresh empty list on every read, so this device never offers a control to receive
            // broadcasts.
            get { return new List<TuningControlData>(); }
        }


        /// <summary>
        /// Presently changed platform-level tuning control settings, this is lost on
        /// profile switching or non-persistence.
        /// </summary>
        public IEnumerable<TuningProposal> PlatformChanges
        {
            // Projects to new proposals, so callers cannot change cached settings through the
            // returned items.
            get { return this.controlValueCache.Select(v => new TuningProposal() { ControlId = v.ControlId, ProposedValue = v.Value }).ToList(); }
        }
        #endregion


        #region IPlatformPersistence implementation

        /// <summary>
        /// Boot values are saved values that we normalize off the top of
        /// all proposed changes against the device. Only proposals (broadcast through
        /// the system) that are found in this list might be applied to the platform.
        /// This smooths the platform experience by omitting saved setting broadcasts
        /// that would otherwise set something to its out-of-box value. They can be settled
        /// into the ready set off the boot list.
        /// </summary>
        public IEnumerable<TuningProposal> BootValues
        {
            get { return this.bootValueCache.Select(v => new TuningProposal() { ControlId = v.ControlId, ProposedValue = v.Value }).ToList(); }
        }

       
        /// <summary>
        /// Public locations of the platform settings database of persistent settings to be cached
        /// and applied ahead of other system hardware operations.
        /// </summary>
        private static string PersistencePath
        {
            // Fixed file name under the application data directory; load and save both use it, so
            // changing it loses settings saved before.
            get { return Path.Combine(FileSystemCommon.XtuDataDirectory, "PerformanceSettings.bin"); }
        }


        /// <summary>
        ///  Procedure for loading in settings saved to the settings database.
        /// </summary>
        /// <param name="hardwareKey">The current platform's hardware key. If one is found in the database, it must match.</param>
        public void LoadSettings(string hardwareKey)
        {
            Log.LogInformation("Loading Application Persistence settings from file {0} with hardware key of \"{1}\"", PersistencePath, hardwareKey);

            // Replaces both caches together. On a key mismatch, empty or missing file, or any load
            // failure, both become empty lists, never null.
            this.controlValueCache = LoadPlatformSettings(PersistencePath, hardwareKey, out this.bootValueCache);
        }


        /// <summary>
        /// This is the implementation of the "apply with persistence" operation. We are demanded
        /// to look at every completed tuning control and then decide whether it should be
        /// considered the default for this platform, or discardable as a transient value
        /// that should not be persisted.
        /// </summary>
        public void CommitChanges(string hardwareKey, IEnumerable<ProposableTuningControl> tuningState)
        {
            // Assumes Contract.Assert stops here on null; otherwise the Where below would throw on
            // a null sequence.
            Contract.Assert(tuningState != null, "tuningState must not be null");
            Log.LogInformation("Comitting Changes to file {0} with hardware key of \"{1}\"", PersistencePath, hardwareKey);
			
            // force disappearance of any proposals from this list
            // the only values that should be saved are those that refer
            // to an actual difference from the out-of-box definition
            List<TuningSetting> sanitizedValues = tuningState
                .Where(t => this.controlValueCache.Contains(s => s.ControlId == t.ControlId))
                .Select(v => new TuningSetting() { ControlId = v.ControlId, Value = v.AtBoot }).ToList();

            // The boot list written is each recorded control's AtBoot value, not its cached value.
            // A control in the cache but absent from tuningState is saved in the platform list but
            // gets no boot entry.
            SavePlatformSettings(PersistencePath, this.controlValueCache, hardwareKey, sanitizedValues);
        }


        /// <summary>
        /// The code that writes a platform setting value to the platform (device) should
        /// typically call this first.
        /// </summary>
        public void LockWriteChanges()
        {
            Log.LogInformation("Application persistence device locking write changes");
            // From here Write returns without recording anything until UnlockWriteChanges runs.
            this.writeChangesLocked = true;
        }


        /// <summary>
        /// The code that writes a platform setting value to the platform (device) should
        /// typically call this after completing the platform write sequence.
        /// </summary>
        public void UnlockWriteChanges()
        {
            Log.LogInformation("Application persistence device unlocking write changes");
            this.writeChangesLocked = false;
        }


        /// <summary>
        /// Remove all applied platform changes. Invoked in a "cancel" scenario and
        /// also on profile switching.
        /// </summary>
        public void ClearChanges()
        {
            Log.LogInformation("Application persistence device clearing platform changes database");
            // Only recorded changes are dropped; boot values loaded from disk stay until the next
            // LoadSettings.
            this.controlValueCache.Clear();
        }


        /// <summary>
        /// Remove a changed control value from the database.
        /// </summary>
        public void RemoveChange(uint controlId)
        {
            Log.LogInformation("Application persistence device: change removal request for Control ID {0}", ControlIdHelper.ControlIdToString(controlId));
            // Removes every entry with this ID; no entry is not an error.
            this.controlValueCache.RemoveAll(v => v.ControlId == controlId);
        }


        /// <summary>
        /// Record a new platform setting value
        /// </summary>
        public WriteResult Write(uint controlId, decimal value)
        {
            // Broadcast and excluded controls report no device change and skip logging.
            if (ControlIdHelper.IsBroadcastControl(controlId))
            {
                return WriteResult.OperationCompletedNoDeviceChange;
            }

            if (doNotPersistTheseControls.Contains(controlId))
            {
                return WriteResult.OperationCompletedNoDeviceChange;
            }

            Log.LogInformation("Application Persistence Write Control (Locked = {2}) {0} -> {1}", ControlIdHelper.ControlIdToString(controlId), value, this.writeChangesLocked);

            // While locked, the value is logged but neither cached nor counted as a device change.
            if (!this.writeChangesLocked)
            {
                // At most one cache entry per control ID; a repeated write overwrites the earlier
                // value.
                TuningSetting cacheItem = this.controlValueCache.FirstOrDefault(v => v.ControlId == controlId);
                if (cacheItem == null)
                {
                    cacheItem = new TuningSetting() { ControlId = controlId, Value = value };
                    this.controlValueCache.Add(cacheItem);
                }
                else
                {
                    cacheItem.Value = value;
                }

                return WriteResult.OperationCompletedWithDeviceChange;
            }

            return WriteResult.OperationCompletedNoDeviceChange;
        }

        public decimal GetTuningControlByID(uint controlID)
        {
            // Always zero whatever the ID; this device gives no live readings.
            return decimal.Zero;
        }

        #endregion

        #region platform setting database methods
        /// <summary>
        /// Save platform values to the bin file. This takes the list of altered platform/control
        /// settings and the list of values to be re-applied at this system's next boot,
        /// together with the current hardware key.
        /// </summary>
        private static void SavePlatformSettings(string settingsDatabase, List<TuningSetting> platformSettings, string hardwareKey, List<TuningSetting> bootValues)
        {
            // Every failure is logged and swallowed, so a failed save leaves the previous file
            // state unknown but never reaches the caller.
            try
            {
                HardwareKey hk = new HardwareKey() { Key = hardwareKey };
                CommonSetting informationSource = new CommonSetting { PlatformInfo = platformSettings, Boot = bootValues, HardwareKey = hk };

                try
                {
                    // FileMode.Create truncates any existing file before writing, so a failed
                    // serialize can leave the file empty or partial; a zero-length file later
                    // loads as no settings.
                    using (Stream fileStream = File.Open(settingsDatabase, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                    {
                        BinaryFormatter binaryFormatter = new BinaryFormatter();
                        // Writes the platform list, boot list and hardware key as one object;
                        // LoadPlatformSettings reads the same shape back.
                        binaryFormatter.Serialize(fileStream, informationSource);
                    }

                    // The settings are written before everyone is given read access, so a host
                    // without access control (Mono) still keeps them; there only this step fails.
                    DirectoryInfo dInfo = new DirectoryInfo(settingsDatabase);
                    DirectorySecurity dSecurity = dInfo.GetAccessControl();
                    dSecurity.AddAccessRule(new FileSystemAccessRule("everyone", FileSystemRights.Read, InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit, PropagationFlags.NoPropagateInherit, AccessControlType.Allow));
                    dInfo.SetAccessControl(dSecurity);
                }
                catch (Exception e)
                {
                    Log.LogError("Failed to write platform settings to bin file: " + e.Message);
                }
            }
            catch (Exception e)
            {
                Log.LogError(e + "Failed to save platform setting values");
            }

            return;
        }


        /// <summary>
        /// Load platform settings from the database up into the service cache. They are
        /// committed to the platform at first Apply operation (when an actual change occurs)
        /// or by a profile switch operation (in which case the profile is loaded and then
        /// a broadcast occurs causing the platform to be configured to match.
        /// </summary>
        private static List<TuningSetting> LoadPlatformSettings(string settingsDatabase, string hardwareKey, out List<TuningSetting> bootValues)
        {
            try
            {
                using (Stream fileStream = File.Open(settingsDatabase, FileMode.Open, FileAccess.Read))
                {
                    // A zero-length file is treated as no settings rather than a deserialization
                    // error.
                    if (fileStream != null && fileStream.Length > 0)
                    {
                        BinaryFormatter binaryFormatter = new BinaryFormatter();
                        // The binder limits which types the file can produce; any other type
                        // throws and the load falls back to empty lists.
                        binaryFormatter.Binder = new PlatformSettingsBinder();

                        CommonSetting informationHost = (CommonSetting)binaryFormatter.Deserialize(fileStream);
                        // Settings saved on other hardware are ignored entirely: neither platform
                        // values nor boot values are used.
                        if (informationHost.HardwareKey.Key != hardwareKey)
                        {
                            Log.LogInformation("Unrecognized hardware key in platform setting values: \"{0}\". Current Key is \"{1}\"", informationHost.HardwareKey.Key, hardwareKey);
                        }
                        else
                        {
                            // The lists may be null if the file stored nulls, since only the
                            // object graph is restored.
                            bootValues = informationHost.Boot;
                            return informationHost.PlatformInfo;
                        }
                    }
                    else
                    {
                        Log.LogInformation("No settings found in " + settingsDatabase);
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogError("Failed to load persisted platform setting values: " + e.Message);
            }

            // Shared fallback for a missing, empty, mismatched or unreadable file.
            bootValues = new List<TuningSetting>();
            return new List<TuningSetting>();
        }


        /// <summary>
        /// Restricts deserialization of the settings database to the setting types it holds.
        /// </summary>
        private sealed class PlatformSettingsBinder : SerializationBinder
        {
            /// <summary>
            /// Any type added to the persisted classes must also be listed here, or files holding
            /// it fail to load.
            /// </summary>
            private static readonly Type[] allowedTypes =
            {
                typeof(CommonSetting),
                typeof(TuningSetting),
                typeof(TuningSetting[]),
                typeof(HardwareKey),
                typeof(List<TuningSetting>)
            };

            public override Type BindToType(string assemblyName, string typeName)
            {
                foreach (Type allowedType in allowedTypes)
                {
                    if (allowedType.FullName == typeName)
                    {
                        return allowedType;
                    }
                }

                // Generic list names carry the element's assembly-qualified name, e.g.
                // List`1[[TuningSetting type, assembly...]], so they are matched by prefix rather
                // than exact FullName.
                if (typeName != null && typeName.StartsWith("System.Collections.Generic.List`1[[" + typeof(TuningSetting).FullName + ",", StringComparison.Ordinal))
                {
                    return typeof(List<TuningSetting>);
                }

                // Throwing here aborts the whole deserialize; LoadPlatformSettings catches it and
                // returns empty lists.
                throw new SerializationException("Unexpected type in platform settings: " + typeName);
            }
        }
        #endregion



        #region HardwareKey and TuningSetting and CommonSetting classes
        /// <summary>
        /// This is a container for a platform's Hardware Key. It also subclassed to stabilize serialization behavior.
        /// </summary>
        [Serializable]
        private class HardwareKey
        {
            /// <summary>
            /// the key (as a string)
            /// </summary>
            public string Key
            {
                get;
                set;
            }       
        }


        /// <summary>
        /// This is the base class for all platform settings, whether saved to the
        /// cache, the boot list, or to the saved setting database on disk. Additionally
        /// we keep the same record of each settled setting in the service cache.
        /// </summary>
        [Serializable]
        private class TuningSetting
        {
            /// <summary>
            /// The control id
            /// </summary>
            public uint ControlId
            {
                get;
                set;
            }


            /// <summary>
            /// The actual setting value
            /// </summary>
            public decimal Value
            {
                get;
                set;
            }


            /// <summary>
            /// Persist as string; this field or the value should be used exclusively
            /// in code except in serialize/deserialize methods.
            /// </summary>
            public string StringValue
            {
                // Round-trips through the current culture's decimal format, so text from one
                // culture may not parse under another.
                get
                {
                    return this.Value.ToString();
                }

                set
                {
                    this.Value = decimal.Parse(value);
                }
            }
        }


        /// <summary>
        /// This is the base class for the platform settings database to and from which
        /// we read and write platform setting objects.
        /// </summary>
        [Serializable]
        private class CommonSetting
        {
            /// <summary>
            /// Serialized form of cached control/states after last call to CommitChanges().
            /// </summary>
            public List<TuningSetting> PlatformInfo
            {
                get;
                set;
            }


            /// <summary>
            /// Serialized form of cached control/states after last call to CommitChanges()
            /// which are the system's current best guess of the actual Boot settings.
            /// </summary>
            public List<TuningSetting> Boot
            {
                get;
                set; 
            }


            /// <summary>
            /// Hardware Key from the platform associated with these serialized values. If the
            /// key doesn't match when we load up again, the values are *not* treated as the
            /// Boot values.
            /// </summary>
            public HardwareKey HardwareKey
            {
                get;
                set;
            }
        }
        #endregion
    }
}
