using MineMex.Common.Database;
using MineMex.ServiceInfo;
using MineMex.Tuning;
using BravaRex.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;
using Constants = MineMex.Common.Constants;


namespace MineMex.Profile
{
    /// <summary>
    /// This class acts as a bridge between XTU Tuning Library and the clients that use it.
    /// </summary>
    public class ProfileHelperMethods : IProfileHelperMethods
    {
        /// <summary>
        /// Stores the last supported value read for controls 47 and 48.
        /// </summary>
        private static decimal lastValue;

        /// <summary>
        /// Stores the most recently read instance of this class.
        /// </summary>
        private static ProfileHelperMethods instance = null;

        /// <summary>
        /// Lock object.
        /// </summary>
        private static object instanceLocker = new object();

        /// <summary>
        /// Defines the processor family for the current session.
        /// </summary>
        private string _processorFamily;

        /// <summary>
        /// Defines the processor model for the current session.
        /// </summary>
        private string _processorModel;

        /// <summary>
        /// Accessor for the Xtu Tuning Library.
        /// </summary>
        private ITuningLibrary tuningLib = TuningLibrary.Instance;

        /// <summary>
        /// Accessor for ServiceInfo library
        /// </summary>
        private IServiceInfoLibrary serviceInfoLibrary = ServiceInfoLibrary.Instance;

        /// <summary>
        /// A local copy of the controls that we're tracking.
        /// </summary>
        private List<TuningControlItem> tuningControls = new List<TuningControlItem>();

        /// <summary>
        /// Set of voltage controls with overrides not in the traditional Range/Enum set. May eventually be vestigial once 
        /// all extended controls converted to modern
        /// </summary>
        private static readonly IEnumerable<uint> VoltageOverrideControls = ControlIdHelper.PackageVoltageControls.Select(x => x.OverrideId)
            .Concat(ControlIdHelper.PerformanceCoreVoltageControls.Select(x => x.OverrideId))
            .Concat(ControlIdHelper.EfficientCoreVoltageControls.Select(x => x.OverrideId)).ToList();

        /// <summary>
        /// List of controls that are changed to Ratio Limit within NativeStub. May eventually be vestigial once 
        /// all extended controls converted to modern
        /// </summary>
        private static readonly List<uint> RatioLimitControls = (new List<uint>() { 59, 76 }.Concat(ControlIdHelper.CoreMaxTurboRatio)).ToList();

        /// <summary>
        /// Set of voltage controls native to modern tuning library
        /// </summary>
        private static readonly List<uint> VoltageControls = new List<uint>() { 34, 79, 83, 85, 112, 10003, 32003 };

        /// <summary>
        /// Creates a new instance of this class after construction.
        /// </summary>
        private ProfileHelperMethods()
        {
            // The control cache is filled before anything else so that GetTuningControls returns
            // the tuning library's controls as soon as the instance exists; the family and model
            // read below are kept only for this session.
            this.tuningControls = GetCurrentControls();
            GetHardware();
            this._processorFamily = this.serviceInfoLibrary.Processor.ProcessorFamily();
            this._processorModel = this.serviceInfoLibrary.Processor.ProcessorModel();
        }


        /// <summary>
        /// Gets the instance of the singleton.
        /// </summary>
        public static ProfileHelperMethods Instance
        {
            // The lock makes sure only one thread constructs the instance, so the tuning library
            // is queried once even when several callers arrive together; the read inside the lock
            // sees the instance stored, which ResetInstance cannot clear in between.
            get
            {
                lock (instanceLocker)
                {
                    if (instance == null)
                    {
                        instance = new ProfileHelperMethods();
                    }

                    return instance;
                }
            }
            
        }
        /// <summary>
        /// Clearing the field makes the next Instance read build a new object and re-read controls
        /// and hardware. A caller racing with Instance may still get the old object.
        /// </summary>
        public static void ResetInstance()
        {
            lock (instanceLocker)
            {
                instance = null;
            }
        }

        /// <summary>
        /// Refreshes the local control cache.  This is performed automatically on construction.
        /// </summary>
        /// <returns>List of profile controls.</returns>
        public List<TuningControlItem> RefreshControlCacheFromTuningLibrary()
        {
            // The cached list is replaced rather than edited in place, so a list handed out
            // earlier by GetTuningControls keeps the old controls.
            this.tuningControls = GetCurrentControls();
            
            return this.tuningControls;
        }

        /// <summary>
        /// Provides a handle to the cached profile controls. Warning: This does not refresh controls when called. 
        /// For calls that need to guarantee controls are updated, use RefreshControlCacheFromTuningLibrary.
        /// </summary>
        /// <returns>List of profile controls.</returns>
        public List<TuningControlItem> GetTuningControls()
        {
            // Callers get the cached list itself, not a copy, so changes they make to items show
            // up for every later caller until the next refresh.
            return this.tuningControls;
        }

        /// <summary>
        /// Retrieves the hardware information list library supported for the session.
        /// </summary>
        /// <returns>List of SystemHardwareItems.</returns>
        public List<MineMex.ServiceInfo.ClientSystemInfoItem> GetAvailableSystemInfo()
        {
            return ClientSystemInfo.GetAvailableSystemInfo();
        }

        /// <summary>
        /// Get the current hardware info that matches the profile.
        /// </summary>
        /// <returns>list of current hardware items requried for profile.</returns>
        public List<SystemHardwareItem> GetHardware()
        {
            List<SystemHardwareItem> hardwareList = new List<SystemHardwareItem>();
            List<ClientSystemInfoItem> systemInfo = this.GetAvailableSystemInfo();
            foreach (ClientSystemInfoItem item in systemInfo)
            {
                // The session id entry is left out so that saved hardware lists describe the
                // machine rather than a single run.
                if (item.Name != "XTU Session Id")
                {
                    SystemHardwareItem sysItem = new SystemHardwareItem();
                    sysItem.Name = item.Name;
                    sysItem.Value = item.Value;
                    sysItem.Category = item.Category;
                    sysItem.Id = item.Id;
                    hardwareList.Add(sysItem);
                }
            }
            SystemHardwareItem processorFamilyItem = new SystemHardwareItem();
            string family = this.serviceInfoLibrary.Processor.ProcessorFamily();
            // A null family becomes "Unknown", so the Family entry is always present and its value
            // is never null.
            family = family ?? "Unknown";
            processorFamilyItem.Name = "Family";
            processorFamilyItem.Value = family;
            processorFamilyItem.Category = "Processor";
            processorFamilyItem.Id = "ProcessorFamily";
            hardwareList.Add(processorFamilyItem);

            return hardwareList;
        }

        /// <summary>
        /// This ensures that we produce a ratio limit value that is the ratio multiplier and has the right 
        /// number of trailing numbers generated by the frequency that was passed in originally
        /// </summary>
        /// <param name="id"></param>
        /// <param name="value"></param>
        /// <param name="units"></param>
        /// <param name="enumeration"></param>
        /// <param name="ratio"></param>
        /// <param name="trailLength"></param>
        /// <param name="convertmVToV">Indicates whether display should be formatted in V for values in mV</param>
        /// <returns></returns>
        public static TuningValue CreateTuningValue(uint id, decimal value, string units, string enumeration, decimal ratio, uint trailLength, bool convertmVToV = true)
        {
            // A ratio of zero means the value is already in display units; otherwise it is scaled
            // first, for example 40 with ratio 100 gives 4000.
            if (!ratio.Equals(0))
            {
                value = value * ratio;
            }

            if (convertmVToV)
            {
                // The undefined marker is left as it is so that later display formatting can still
                // recognise it.
                if (VoltageControls.Contains(id) && (value != (decimal)Constants.TuningControlUndefinedValue))
                {
                    // Millivolts become volts, and at least three decimals are kept so nothing is
                    // lost: 1250 mV becomes 1.250.
                    value /= 1000;
                    trailLength = trailLength < 3 ? 3 : trailLength;
                }
            }

            // The unit label is changed whether or not the value was scaled above, so a control in
            // mV always shows "V".
            if (units == "mV")
                units = "V";

            string display = ProfileHelperMethods.FormatDisplayValue(id, units, enumeration, ratio, trailLength, value);

            return new TuningValue() { Value = value, Display = display };
        }

        public static TuningValue CreateTuningValue(ClientTuningControl control, decimal value, bool convertmVToV = true)
        {
            TuningValue tuningValue = new TuningValue()
            {
                Value = value,
                Display = string.Empty
            };

            if (control != null)
            {
                // A null control returns the raw value with an empty display string instead of
                // throwing.
                tuningValue = CreateTuningValue(control.Id, value: value, units: control.Units, enumeration: control.Enumeration, ratio: control.Ratio, trailLength: control.TrailLength, convertmVToV);
            }
            return tuningValue;
        }

        /// <summary>
        /// Performs a check on the minimum requirements for XTU to run. This consists of:
        /// 1. CPU is unlocked
        /// 2. EIST is enabled in the BIOS
        /// 3. Turbo is enabled in the BIOS
        /// </summary>
        /// <returns>True if the minimum requirements are met.</returns>
        public bool CheckMinimumRequirements()
        {
            // The checks run in a fixed order and stop at the first one that fails, so later
            // processor queries are skipped once an earlier one fails.
            if (!this.serviceInfoLibrary.Processor.IsSystemUnlocked())
            {
                return false;
            }
            else if (!this.serviceInfoLibrary.Processor.IsEistIsEnabled())
            {
                return false;
            }
            else if (!this.serviceInfoLibrary.Processor.IsTurboEnabled())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the current tuning values on the system in the format that the UI expects.
        /// </summary>
        /// <returns></returns>
        public XtuTuningChangeList GetActiveProfileChangeList()
        {
            XtuTuningChangeList profile = new XtuTuningChangeList();
            List<TuningControlItem> controls = this.RefreshControlCacheFromTuningLibrary();

            profile.ProposedValues = new List<TuningItem>();
            foreach (TuningControlItem control in controls)
            {
                // The TuningValue is copied from the active value, so the scaling below does not
                // change the cached control.
                TuningValue values = new TuningValue(control.ActiveValue);
                // For import-resolution controls, values under the disabled marker are multiplied
                // by 1000, which undoes the mV to V conversion applied when the cache was built.
                // Markers at or above the disabled value are left as they are.
                if ((ImportResolutionItemList.isImportResolutionItem(control) && (control.ActiveValue.Value < (decimal)Constants.TuningControlDisabledValue)))
                {
                    values.Value = control.ActiveValue.Value * 1000;
                }
                TuningItem item = new TuningItem(control.Id, values, control.IsEnabled, control.IsRebootRequired);
                profile.ProposedValues.Add(item);
            }
            
            return profile;
        }

        /// <summary>
        /// Sends all cached changes down to the tuning providers to validate and modify values it thinks need changing.
        /// </summary>
        /// <param name="profile">Profile to use.</param>
        /// <param name="newProfile">Modified profile values.</param>
        /// <param name="containsInvalidItems">Profile contains blacklisted items.</param>
        /// <returns>TRUE on success.</returns>
        public bool ProposeChange(XtuTuningChangeList profile, out XtuTuningChangeList newProfile, out bool containsInvalidItems)
        {
            containsInvalidItems = false;
            List<ClientTuningProposal> proposals = new List<ClientTuningProposal>();
            List<ClientTuningProposalResult> proposalResults;
            foreach (TuningItem curItem in profile.ProposedValues)
            {
                uint controlId = Convert.ToUInt32(curItem.ControlId);
                ClientTuningProposal curProposal = new ClientTuningProposal
                {
                    Id = controlId,
                    Value = curItem.ProposedValue.Value
                };

                // Items with no cached control, or whose cached control is read-only, are dropped
                // without a log entry, so the proposal can hold fewer items than the profile.
                var curControl = GetTuningControls().FirstOrDefault(p => p.Id == curItem.ControlId);
                if (curControl != null)
                {
                    if (curControl.IsSettable)
                    {
                        proposals.Add(curProposal);
                    }
                }
            }

            bool rebootRequired = false;
            newProfile = new XtuTuningChangeList();
            // Only the library's overall result decides the return value. On failure newProfile
            // stays an empty change list with a null ProposedValues, and containsInvalidItems is
            // never set to true here.
            if ((bool)tuningLib.ProposeChange(proposals, out proposalResults, out rebootRequired, false, false))
            {
                newProfile.RebootRequired = rebootRequired;
                newProfile.ProposedValues = new List<TuningItem>();
                if (proposalResults != null)
                {
                    foreach (ClientTuningProposalResult curItem in proposalResults)
                    {
                        TuningControlItem controlForUnits = GetTuningControls().FirstOrDefault(p => p.Id == curItem.Id.ToString());
                        // A result whose control is not in the cache cannot be formatted, because
                        // units and ratio come from the cache, so it is logged and left out of
                        // newProfile.
                        if (controlForUnits is null)
                        {
                            Log.LogError($"Unable to find control from proposal result for id: {curItem.Id}");
                            continue;
                        }
                        TuningValue tuningValue = CreateTuningValue(curItem.Id, curItem.Value, controlForUnits.Units, controlForUnits.Enumeration, controlForUnits.Ratio, controlForUnits.TrailLength);
                        newProfile.ProposedValues.Add(new TuningItem(curItem.Id.ToString(), tuningValue, curItem.Enabled, curItem.RebootRequired));
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Applies all cached changes.
        /// </summary>
        /// <param name="forceRestart">Indicates whether(after applying) to restart</param>
        /// <param name="activeProfile">Allows for the user to be notified when restart will occur under circumstances when restart is otherwise not forced/indicated</param>
        /// <returns>True on success.</returns>
        public bool Apply(bool forceRestart, out XtuTuningChangeList activeProfile)
        {
            activeProfile = null;
            // The changes are applied before the controls are re-read, so the cache is updated
            // with the values after the apply even when the apply reports failure.
            TuningResult result = tuningLib.ApplyChanges(forceRestart);

            List<ClientTuningControl> curControls = tuningLib.GetAvailableControls();
            foreach (ClientTuningControl curControl in curControls)
            {
                TuningControlItem controlForUnits = GetTuningControls().FirstOrDefault(p => p.Id == curControl.Id.ToString());
                if (controlForUnits != null && !string.IsNullOrEmpty(controlForUnits.Name))
                {
                    // Only controls whose raw active value differs from the cached value are
                    // re-formatted. The cached value is in display units, for example volts, so
                    // voltage controls will usually compare as changed.
                    if (!curControl.ActiveValue.Equals(controlForUnits.ActiveValue.Value))
                    {
                        controlForUnits.ActiveValue = CreateTuningValue(curControl.Id, curControl.ActiveValue, controlForUnits.Units, controlForUnits.Enumeration, controlForUnits.Ratio, controlForUnits.TrailLength, true);
                    }
                }
                else
                {
                    Log.LogError($"Unable to find control after apply for id: {curControl.Id}");
                }
            }
            return (bool)result;
        }

        /// <summary>
        /// Converts a profile to XtuProfile format, which is easier to parse for UI.
        /// </summary>
        /// <param name="profile"></param>
        /// <returns>XtuTuningProfile.</returns>
        public XtuTuningProfile GetTuningProfile(DatabaseProfile profile)
        {
            XtuTuningProfile newProfile = new XtuTuningProfile();
            
            newProfile.ProfileId = profile.Id.ToString();
            newProfile.ProfileName = profile.Name;
            newProfile.BenchmarkVersion = profile.BenchmarkVersion;
            newProfile.BenchmarkScore = profile.Score;
            newProfile.MaxPcoreFrequency = profile.MaxPcoreFrequency;
            newProfile.MaxEcoreFrequency = profile.MaxEcoreFrequency;
            newProfile.HighestCPUTemperature = profile.HighestCPUTemperature;
            newProfile.DisplayOrder = profile.Order;
            newProfile.TuningProfile = new XtuTuningChangeList();
            newProfile.IsUserVisible = profile.IsUserVisible;
            newProfile.CreationDate = profile.CreationDate;
            newProfile.ModifiedDate = profile.ModifiedDate;
            newProfile.PreventExport = profile.PreventExport;
            newProfile.OverclockingRestricted = profile.OverclockingRestricted;
            newProfile.EngineeringSample = profile.EngineeringSample;
            newProfile.PowerSourceChange = profile.PowerSourceChange;
            newProfile.PowerPlanChange = profile.PowerPlanChange;

            foreach (DatabaseProfile.HardwareSetting control in profile.HardwareSettings)
            {
                SystemHardwareItem tmpHardware = new SystemHardwareItem(control.Name, control.Value, control.Category, control.Id);
                newProfile.Hardware.Add(tmpHardware);
            }

            //we look for the CultureInfo that was saved when profile was created and there
            //is a special case for Default profile where regional settings however have to be converted to user
            //running current session...
            CultureInfo info;
            // The Default profile's numbers are parsed with the current user's culture. Every
            // other profile is parsed with the invariant culture, matching the way
            // GetDatabaseProfile writes values.
            if (profile.Name == "Default")
            {
                info = CultureInfo.CurrentCulture;
            }
            else
            {
                info = CultureInfo.InvariantCulture;
            }

            foreach (DatabaseProfile.ControlSetting controlSetting in profile.ControlSettings)
            {
                // SingleOrDefault throws if two cached controls share an id, so the cache must
                // hold each control id at most once.
                TuningControlItem tmpControl = GetTuningControls().SingleOrDefault(p => p.Id.ToString() == controlSetting.Id.ToString());
                if (tmpControl != null)
                {
                    // The stored display text is used as it is and is not rebuilt for this
                    // system's formatting.
                    TuningValue tmpValue = new TuningValue() { Display = controlSetting.DisplayValue, Value = Convert.ToDecimal(controlSetting.Value, info) };
                    TuningItem tmpItem = new TuningItem(controlSetting.Id.ToString(CultureInfo.InvariantCulture), tmpValue, tmpControl.IsEnabled, tmpControl.IsRebootRequired);
                    newProfile.TuningProfile.ProposedValues.Add(tmpItem);

                    TuningControlItem tmpNewProfileControl = new TuningControlItem(tmpControl) { ProposedValue = tmpValue };
                    newProfile.Controls.Add(tmpNewProfileControl);
                }
                else
                {
                    Log.LogWarning("Profile {0} contains control id {1}, which is not supported on this system. It will be ignored.", profile.Name, controlSetting.Id);
                }

            }

            return newProfile;
        }

        /// <summary>
        /// Converts an XtuTuningProfile to the database schema
        /// </summary>
        /// <param name="profile">Profile to convert</param>
        /// <returns>Database profile.</returns>
        public DatabaseProfile GetDatabaseProfile(XtuTuningProfile profile, bool isRename = false)
        {
            var dbProfile = new DatabaseProfile()
            {
                Name = profile.ProfileName,
                BenchmarkVersion = profile.BenchmarkVersion,
                Score = profile.BenchmarkScore,
                MaxPcoreFrequency = profile.MaxPcoreFrequency,
                MaxEcoreFrequency = profile.MaxEcoreFrequency,
                HighestCPUTemperature = profile.HighestCPUTemperature,
                ModifiedDate = profile.ModifiedDate,
                IsUserVisible = profile.IsUserVisible,
                Order = profile.DisplayOrder,
                PreventExport = profile.PreventExport,
                OverclockingRestricted = profile.OverclockingRestricted,
                CreationDate = profile.CreationDate,
                EngineeringSample = profile.EngineeringSample,
                PowerSourceChange = profile.PowerSourceChange,
                PowerPlanChange = profile.PowerPlanChange,
                Id = (profile.ProfileId == null) ? new Guid() : new Guid(profile.ProfileId)
            };

            if (MineMex.Common.IntelOcSdkConstants.IsHWBOTSupported)
            {
                if (profile.Hardware != null)
                {
                    foreach (SystemHardwareItem item in profile.Hardware)
                    {
                        string value = item.Value;
                        // Date items are rewritten from the current culture into short US format
                        // so the stored form does not depend on the user's region. A rename keeps
                        // the value as it is, and an unparsable date throws.
                        if (item.Name.EndsWith(" Date"))
                        {
                            if (String.IsNullOrEmpty(item.Value))
                            {
                                value = string.Empty;
                            }
                            else if (!isRename)
                            {
                                value = Convert.ToDateTime(item.Value, CultureInfo.CurrentCulture).ToString("d", new CultureInfo("en-US"));
                            }
                        }
                        var hw = new DatabaseProfile.HardwareSetting(item.Name, value, item.Category, item.Id);

                        dbProfile.HardwareSettings.Add(hw);
                    }
                }
            }

            List<ClientTuningControl> curControls = this.tuningLib.GetAvailableControls();


            foreach (TuningItem item in profile.TuningProfile.ProposedValues)
            {
                // Proposed values for controls this system does not expose are logged and left out
                // of the saved profile.
                var curControl = curControls.SingleOrDefault(p => p.Id.ToString() == item.ControlId);
                if (curControl != null)
                {
                    var newSetting = new DatabaseProfile.ControlSetting();
                    if (!curControl.Category.Equals("SSD"))
                    {
                        newSetting.Name = curControl.Name;
                    }
                    else
                    {
                        newSetting.Name = GetDriveControlName(curControl);
                    }
                    newSetting.Id = Convert.ToUInt32(item.ControlId);
                    // The value is written with the invariant culture so GetTuningProfile can read
                    // it back on any locale.
                    newSetting.Value = item.ProposedValue.Value.ToString(CultureInfo.InvariantCulture);
                    newSetting.DisplayValue = CreateTuningValue(curControl, item.ProposedValue.Value, true).Display;
                    newSetting.Units = curControl.Units;
                    newSetting.Min = curControl.GetMinPossibleValue();
                    newSetting.Max = curControl.GetMaxPossibleValue();
                    newSetting.Enabled = curControl.Enabled;
                    newSetting.Category = curControl.Category;
                    newSetting.TrailLength = curControl.TrailLength;
                    newSetting.RebootRequired = curControl.RequiresReboot;

                    // A control with one or no supported values cannot be changed, so it is always
                    // saved as read-only.
                    if (curControl.SupportedValues.Count > 1)
                    {
                        newSetting.ReadOnly = curControl.ReadOnly;
                    }
                    else
                    {
                        newSetting.ReadOnly = true;
                    }
                    newSetting.ControlType = curControl.ControlType;
                    dbProfile.ControlSettings.Add(newSetting);


                }
                else
                {
                    Log.LogInformation(String.Format("Unable to read control {0} setting for profile ID {1}", item.ControlId, profile.ProfileId));
                }
            }

            return dbProfile;
        }

        /// <summary>
        /// Format code for displaying tuning values with trailing numbers and what have you
        /// </summary>
        /// <param name="id"></param>
        /// <param name="units"></param>
        /// <param name="enumeration"></param>
        /// <param name="ratio"></param>
        /// <param name="trailLength"></param>
        /// <returns></returns>
        private static string FormatDisplayValue(uint id, string units, string enumeration, decimal ratio, uint trailLength, decimal value)
        {
            string display = String.Empty;
            // A zero value on override, ratio-limit, 0xD0000000-flagged, memory timing, or control
            // 1 or 190 ids shows as "Default". This check runs before any other, so such a zero
            // never reaches the enumeration lookup.
            if (value.Equals(0) &&
                (VoltageOverrideControls.Contains(id) ||
                RatioLimitControls.Contains(id) ||
                (id & 0xD0000000u) == 0xD0000000u ||
                ControlIdHelper.MemoryPointTimingControls.Contains(id) ||
                id == 1 ||
                id == 190))
            {
                display = "Default";
            }
            else if (enumeration is not null && enumeration.Contains("|"))
            {
                string[] choices = enumeration.Split('|');
                // An index outside the enumeration's choices shows the undefined text, so a bad
                // value never indexes past the array.
                if (value >= 0 && value < choices.Length)
                {
                    display = choices[(int)value];
                }
                else
                {
                    display = Constants.TuningControlUndefinedDisplayValue;
                }
            }
            else if (value.Equals((decimal)Constants.TuningControlUnlimitedValue) ||
                ((id == (uint)TuningControlId.PackageShortTdpLimit || id == (uint)TuningControlId.PackageTdpLimit) && value > 1000.0m))
            {
                display = "Unlimited";
            }
            else if (value >= (decimal)Constants.TuningControlDisabledValue)
            {

                if (value.Equals((decimal)Constants.TuningControlDisabledValue))
                    display = "Disable";
                else if (value.Equals((decimal)Constants.TuningControlUndefinedValue) && ControlIdHelper.IsMemoryPointTimingControl(id))
                    display = "Unknown";
                else if (value.Equals((decimal)Constants.TuningControlUndefinedValue))
                    display = Constants.TuningControlUndefinedDisplayValue;
                else if (value.Equals(decimal.MaxValue))
                    display = "Auto";
            }
            else if (value.Equals((decimal)Constants.TuningControlUndefinedValue))
            {
                display = Constants.TuningControlUndefinedDisplayValue;
            }
            else if (value.Equals((decimal)Constants.TuningControlUnlimitedValue))
            {
                display = "Unlimited";
            }
            else if (value.Equals(0) &&
                (VoltageOverrideControls.Contains(id) ||
                RatioLimitControls.Contains(id) ||
                (id & 0xD0000000u) == 0xD0000000u ||
                ControlIdHelper.MemoryPointTimingControls.Contains(id) ||
                id == 1))
            {
                display = "Default";
            }
            else if (value.Equals(0) && ControlIdHelper.IsTvbTemperatureControl(id))
            {
                display = "Disable";
            }
            else
            {
                // Ratio controls always show three decimals; others are rounded half-to-even to
                // trailLength places, so 1.2345 with a trailLength of 3 gives 1.234.
                if (!ratio.Equals(0))
                {
                    display = value.ToString("F3");
                }
                else
                {
                    display = Math.Round(value, (int)trailLength, MidpointRounding.ToEven).ToString("F" + trailLength);
                }

                if (units != null && units.Length > 0)
                {
                    // "x" is appended without a space, for example 45.000x, and cycle units are
                    // never shown.
                    if (units == "x") display += units;
                    else if (units != "Cycles" && units != "1024 Cycles") display += " " + units;
                }
            }
            return display;
        }

        /// <summary>
        /// Convert hardware item to a reasonable name for the UI.
        /// </summary>
        /// <param name="control">Control to convert</param>
        /// <returns></returns>
        private string GetDriveControlName(ClientTuningControl control)
        {
            return control.Name;
        }

        /// <summary>
        /// Builds a local copy of the controls from the tuning library.
        /// </summary>
        private List<TuningControlItem> GetCurrentControls()
        {
            // Controls that fail conversion or have no name are left out, so the cache holds only
            // displayable controls.
            List<TuningControlItem> newControls = new List<TuningControlItem>();
            List<ClientTuningControl> curControls = tuningLib.GetAvailableControls();

            foreach (ClientTuningControl curControl in curControls)
            {
                TuningControlItem newControl = CreateControl(curControl);
                if (newControl != null && !string.IsNullOrEmpty(newControl.Name))
                {
                    newControls.Add(newControl);
                }
            }

            return newControls;
        }

        /// <summary>
        /// Create a TuningControl object from the value passed in, containing all of the data needed by UI to have a displayable object.
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        private TuningControlItem CreateControl(ClientTuningControl control)
        {
            try
            {
                if (control != null)
                {
                    // The static lastValue is shared by 47 and 48, so whichever of them is read
                    // last wins; an empty supported list gives zero.
                    if (control.Id == (uint)TuningControlId.PackageShortTdpLimit || control.Id == (uint)TuningControlId.PackageTdpLimit)
                        lastValue = control.SupportedValues.LastOrDefault(); 

                    TuningControlItem newControl = new TuningControlItem();
                    newControl.Id = control.Id.ToString();
                    string units = control.Units;
                    newControl.Units = units;

                    string enumeration = control.Enumeration;
                    newControl.Enumeration = enumeration;
                    newControl.Ratio = control.Ratio;
                    newControl.TrailLength = control.TrailLength;
                    newControl.ActiveValue = CreateTuningValue(control.Id, control.ActiveValue, units, enumeration, control.Ratio, newControl.TrailLength, true);
                    newControl.ProposedValue = CreateTuningValue(control.Id, control.ProposedValue, units, enumeration, control.Ratio, newControl.TrailLength, true);
                    newControl.BootValue = CreateTuningValue(control.Id, control.BootValue, units, enumeration, control.Ratio, newControl.TrailLength, true);
                    newControl.DefaultValue = CreateTuningValue(control.Id, control.DefaultValue, units, enumeration, control.Ratio, newControl.TrailLength, true);
                    newControl.Category = control.Category;
                    // ShowDisabled is true only for the exact lowercase text "true".
                    newControl.ShowDisabled = (control.ShowDisabled != null && control.ShowDisabled.Equals("true")) ? true : false;
                    newControl.Name = control.Name;


                    // A control whose name or category is empty or only whitespace returns null
                    // and is left out of the cache.
                    if ((!string.IsNullOrEmpty(newControl.Name)) && (!string.IsNullOrEmpty(newControl.Category)) &&
                        (!string.IsNullOrEmpty(newControl.Name.Trim())) && (!string.IsNullOrEmpty(newControl.Category.Trim())))
                    {
                        switch (control.ControlType)
                        {
                            case "Range":
                                newControl.ControlType = ControlType.Range;
                                break;
                            case "Toggle":
                                newControl.ControlType = ControlType.OnOff;
                                break;
                            case "ReadOnly":
                                newControl.ControlType = ControlType.ReadOnly;
                                break;
                            case "DriveRange":
                                newControl.ControlType = ControlType.DriveRange;
                                break;
                            case "DriveOnOff":
                                newControl.ControlType = ControlType.DriveOnOff;
                                break;
                            case "DriveThreeWay":
                                newControl.ControlType = ControlType.DriveThreeWay;
                                break;
                            case "ThreeWayToggle":
                                newControl.ControlType = ControlType.ThreeWayToggle;
                                break;
                        }

                        newControl.TuningOrder = control.CategoryOrder;
                        newControl.Description = control.Description;
                        newControl.IsDisplayedInDap = true;
                        newControl.IsEnabled = control.Enabled;
                        newControl.IsSettable = !control.ReadOnly;
                        newControl.IsRebootRequired = control.RequiresReboot;
                        newControl.PossibleValues = new List<TuningValue>();

                        control.SupportedValues.ForEach(p => newControl.PossibleValues.Add(CreateTuningValue(control.Id, p, units, enumeration, control.Ratio, newControl.TrailLength, true)));
                        // OnOff controls must offer exactly 2 or 3 supported values; any other
                        // count drops the control.
                        if (newControl.ControlType == ControlType.OnOff && control.SupportedValues.Count != 2 && !(control.SupportedValues.Count == 3))
                        {
                            Log.LogError(String.Format("On off control did not have 2 values. Id: {0}, Values Found: {1}", control.Id, control.SupportedValues.Count));
                            return null;
                        }

                        if (newControl.ControlType == ControlType.ThreeWayToggle && !(control.SupportedValues.Count == 3))
                        {
                            Log.LogError(String.Format("Three way toggle control did not have 3 values. Id: {0}, Values Found: {1}", control.Id, control.SupportedValues.Count));
                            return null;
                        }

                        return newControl;
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure while converting drops the control, so one bad control does not stop
                // the whole cache from being built.
                Log.LogError(e.ToString() + " Failed to read profile control ID " + control.Id);
            }
            return null;
        }
    }

    /// <summary>
    /// Compares control items first by category then by ID
    /// </summary>
    class TuningControlCategoryComparer : Comparer<TuningControlItem>
    {
        [SuppressMessage("Microsoft.Globalization", "CA1307:SpecifyStringComparison", MessageId = "System.String.CompareTo(System.String)", Justification = "Method override")]
        public override int Compare(TuningControlItem x, TuningControlItem y)
        {
            if (x != null && y != null)
            {
                // Categories are compared with the current culture, and then ids are compared as
                // numbers, so "9" comes before "10". A null category or an id that is not numeric
                // throws.
                int ret = x.Category.CompareTo(y.Category);
                if (ret == 0)
                {
                    ret = (Convert.ToUInt32(x.Id)).CompareTo(Convert.ToUInt32(y.Id));
                }
                return ret;

            }
            else
            {
                // Null items are rejected, so callers must not sort lists that contain null
                // entries.
                throw new ArgumentNullException();
            }
        }
    }
}
