/*
 * Merges the tuning controls reported by every hardware access device into one list of control
 * entries, and lets callers read and write controls through that list. Initialize must run before
 * Write or GetTuningControlByID, because it records the devices and builds the list. First,
 * InitializeHardwareControl merges each device control into the list. Next, when control 49 is
 * present, package power limit values are reconciled between the MsrTuning and SmiTuning devices,
 * which may write a platform power limit MSR. Finally, the control filter may replace the list.
 * Write checks a value against the merged entry, sends it to the devices that carry the control,
 * and on success stores it as the entry's Active value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BravaRex.Common;
using BravaRex.HardwareAccessInterfaces;
using Unity;

namespace BravaRex.XtuApplication
{
    /// <summary>
    /// Aggregates tuning controls from contained hardware access devices and exposes unified operations.
    /// </summary>
    public class TuningAggregation : ITuningAggregation
    {
        /// <summary>
        /// Merged control entries, at most one per control ID as built by
        /// InitializeHardwareControl. Entries are new objects, so changing them does not change the
        /// devices' own TuningControlData instances. The whole list is replaced by the control
        /// filter's output at the end of Initialize.
        /// </summary>
        private IList<TuningControlData> tuningControls = new List<TuningControlData>();
        /// <summary>
        /// List of the devices passed to Initialize. It is null until Initialize runs, and both
        /// Write and GetTuningControlByID read it.
        /// </summary>
        private IEnumerable<IHardwareAccessDevice> hardwareAccessDevices;

        private IControlFilter controlFilter;
        /// <summary>
        /// Used only during Initialize, to write the platform power limit MSR in the control-49
        /// reconciliation.
        /// </summary>
        private IMsrAccess msrAccess;

        /// <summary>
        /// Initializes a new instance of the <see cref="TuningAggregation"/> class.
        /// </summary>
        /// <param name="controlFilter">Control filter interface reference.</param>
        /// <param name="access">MSR access interface reference.</param>
        public TuningAggregation(IControlFilter controlFilter, IMsrAccess access)
        {
            // Only controlFilter is asserted; access is stored as given.
            BravaRex.Common.Contract.Assert(
                controlFilter != null,
                "controlFilter must not be null");

            this.controlFilter = controlFilter;
            this.msrAccess = access;
        }

        /// <summary>
        /// Gets the tuning controls.
        /// </summary>
        /// <value>
        /// The tuning controls.
        /// </value>
        public IEnumerable<TuningControlData> TuningControls
        {
            // Returns the live list, so callers see later Active updates made by Write.
            get { return this.tuningControls; }
        }

        /// <summary>
        /// IoC Injected initialization method allows the unit to initialize its state after all hardware access
        /// devices have been resolved through IoC.
        /// </summary>
        [InjectionMethod]
        public void Initialize()
        {
            // Because of InjectionMethod, Unity calls this after construction. The devices
            // returned by IoC.TryResolveAll are passed to the overload below, which does all the
            // work.
            this.Initialize(IoC.TryResolveAll<IHardwareAccessDevice>());
        }

        /// <summary>
        /// Takes the first device whose ToString equals the OcMailboxTuning name and returns that
        /// device's reading for controlID; the aggregate list is not consulted. This needs
        /// Initialize to have stored the device list, and needs such a device to be present.
        /// </summary>
        public decimal GetTuningControlByID(uint controlID)
        {
            return (from items in this.hardwareAccessDevices.ToList()
                    where items.ToString() == "BravaRex.HardwareAccess.OcMailboxTuning"
                    select items).FirstOrDefault().GetTuningControlByID(controlID);
        }

        /// <summary>
        /// Dependency injection allows constructor-free initialization of an instance. This method provides
        /// the initialization routine.
        /// </summary>
        /// <param name="hardwareDevices">Hardware access devices for aggregation.</param>
        public void Initialize(IEnumerable<IHardwareAccessDevice> hardwareDevices)
        {
            BravaRex.Common.Contract.Assert(
                hardwareDevices != null,
                "hardwareDevices must not be null");

            // The three phases below are independent try blocks, so a failure in one still lets
            // the later phases run.
            Log.LogImportant("Initializing tuning aggregation");

            // Perform a two-phase initialization: first aggregate all child device control collections;
            // second, pass the aggregate to the control filter to be modified as necessary
            this.hardwareAccessDevices = hardwareDevices.ToList();

            // Phase one. Any exception that escapes this loop stops aggregation for the remaining
            // devices. It is logged, and initialization moves on to the later phases with whatever
            // has been merged so far.
            try
            {
                // Populate the tuning controls collection by iterating the connected hardware
                // access devices, aggregating them into the collection as we go.
                foreach (var hardwareDevice in this.hardwareAccessDevices)
                {
                    BravaRex.Common.Contract.Assert(
                        hardwareDevice.TuningControls != null,
                        "Tuning controls collection must not be null");


                    Log.LogInformation(
                        "Aggregating tuning controls from {0} hardware device",
                        hardwareDevice);


                    // Devices are merged in enumeration order, and the order matters. A later
                    // real-time device overwrites Active, and a later default-supplying device
                    // overwrites Default. A non-real-time dynamic-mode control replaces whatever
                    // entry was there before.
                    foreach (TuningControlData control in hardwareDevice.TuningControls)
                    {
                        this.InitializeHardwareControl(control, hardwareDevice.IsRealTimeDevice, hardwareDevice.SuppliesDefaultValue);
                        Log.LogInformation("controls count - {0}, in  tuningControls List",this.tuningControls.Count);
                    }
                }

                
            }
            catch (Exception ex)
            {
                Log.LogError(ex.Message + " Error while Tuning Aggregation Initialize");
            }

            // Phase two runs after merging, so its Active values override the merged ones, and
            // before filtering, so the filter sees them. It runs only when control 49 is in the
            // merged list. It reads the raw, unmerged controls of the MsrTuning and SmiTuning
            // devices, which are found by their ToString names in the hardwareDevices argument.
            try
            {
                if (this.tuningControls != null)
                {
                    if (this.tuningControls.Contains(x => x.ControlId == 49u))
                    {
                        Log.LogInformation("Filtering MSRTuning and SMITuning file");
                        // Each device lookup takes the first device whose ToString matches the
                        // given name.
                        IEnumerable<TuningControlData> msrTuningControls = (from items in hardwareDevices.ToList()
                                                                            where items.ToString() == "BravaRex.HardwareAccess.MsrTuning"
                                                                            select items).FirstOrDefault().TuningControls;
                        IEnumerable<TuningControlData> smiTuningControls = (from items in hardwareDevices.ToList()
                                                                            where items.ToString() == "BravaRex.HardwareAccess.SmiTuning"
                                                                            select items).FirstOrDefault().TuningControls;


                        // Phase two does nothing unless the MSR device has controls, the SMI
                        // device has controls, and the MSR device lists control 49.
                        if (msrTuningControls != null)
                        {
                            Log.LogInformation("Filtering TurboPackageTdpShortEnable control.");
                            // The MSR device's own control 49, not the merged entry, picks the
                            // branch. An Active of 0 copies SMI values into the aggregate. Any
                            // other value acts only when the MSR device's short limit reads 0.125.
                            TuningControlData msrEnableControl = (from item in msrTuningControls
                                                                  where item.ControlId == 49u
                                                                  select item).FirstOrDefault();

                            if (smiTuningControls != null && msrEnableControl != null)
                            {
                                if (msrEnableControl.Active == 0)
                                {
                                    Log.LogInformation("Filtering TurboPackageTdpExtended and TurboPackageTdpExtended control.");
                                    TuningControlData smiTdpControl = (from item in smiTuningControls
                                                                       where item.ControlId == (uint)TuningControlId.PackageTdpLimit
                                                                       select item).FirstOrDefault();

                                    // The aggregate entry is updated in place. If either the SMI
                                    // entry or the aggregate entry is missing, nothing changes.
                                    TuningControlData aggregateTdpControl = (from item in this.tuningControls
                                                                               where item.ControlId == (uint)TuningControlId.PackageTdpLimit
                                                                               select item).FirstOrDefault();

                                    if (smiTdpControl != null && aggregateTdpControl != null)
                                    {
                                        Log.LogInformation("Updating turboModePowerExtendedMaxControl active value.");
                                        aggregateTdpControl.Active = smiTdpControl.Active;
                                    }

                                    Log.LogInformation("Filtering turboModePowerShortMaxSmiControl and turboModePowerShortMaxControl control.");
                                    TuningControlData smiPl2Control = (from item in smiTuningControls
                                                                         where item.ControlId == (uint)TuningControlId.PackageShortTdpLimit
                                                                         select item).FirstOrDefault();

                                    TuningControlData aggregatePl2Control = (from item in this.tuningControls
                                                                         where item.ControlId == (uint)TuningControlId.PackageShortTdpLimit
                                                                         select item).FirstOrDefault();
                                    // The MSR write and the Active copy both need the SMI
                                    // short-limit entry and the aggregate short-limit entry to
                                    // exist.
                                    if (smiPl2Control != null && aggregatePl2Control != null)
                                    {
                                        try
                                        {
                                            // The SMI value is multiplied by 8 and cast to ulong,
                                            // which drops any fraction: an Active of 12.3 becomes
                                            // 98.4, then 98. A failed write is only logged, and
                                            // the aggregate Active is still updated below.
                                            this.msrAccess.WriteMsr(MsrFieldId.PlatformPowerLimit1, (ulong)(smiPl2Control.Active * 8m));
                                            Log.LogInformation("Writing SMI value to MSR when PL2 is disabled");
                                        }
                                        catch (Exception ex)
                                        {
                                            Log.LogError(ex.Message);
                                        }
                                        Log.LogInformation("Updating turboModePowerShortMaxControl active value.");
                                        aggregatePl2Control.Active = smiPl2Control.Active;
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        // This reads the short limit from the MSR device's raw
                                        // controls, not from the merged entry.
                                        TuningControlData controlDataSetting = (from item in msrTuningControls
                                                                                where item.ControlId == (uint)TuningControlId.PackageShortTdpLimit
                                                                                select item).FirstOrDefault();

                                        if (controlDataSetting != null)
                                        {
                                            Log.LogInformation("Active value of PL2 from MSR - {0}", controlDataSetting.Active);

                                            // Decimal Equals compares by value, so 0.125m and
                                            // 0.1250m both match. Any other MSR reading leaves the
                                            // MSR and the aggregate unchanged.
                                            if (controlDataSetting.Active.Equals(0.125m))
                                            {
                                                TuningControlData smiControlDataValue = (from item in smiTuningControls
                                                                                         where item.ControlId == (uint)TuningControlId.PackageShortTdpLimit
                                                                                         select item).FirstOrDefault();

                                                if (smiControlDataValue != null)
                                                {
                                                    Log.LogInformation("Active value of PL2 from SMI - {0}", smiControlDataValue.Active);

                                                    Log.LogInformation("SMI value converted to the MSR value - {0}", (ulong)(smiControlDataValue.Active * 8m));

                                                    // Uses the same scaling by 8 and truncation as the
                                                    // other branch. Because the write and the Active
                                                    // update below share one try block, an exception
                                                    // here skips that update.
                                                    this.msrAccess.WriteMsr(MsrFieldId.PlatformPowerLimit1, (ulong)(smiControlDataValue.Active * 8m));

                                                    Log.LogInformation("Writing SMI value to MSR when PL2 is enabled and is Active value from MSR is set to 1");

                                                    TuningControlData SmiMsrPl2 = (from item in this.tuningControls
                                                                                   where item.ControlId == (uint)TuningControlId.PackageShortTdpLimit
                                                                                   select item).FirstOrDefault();

                                                    // Sets the aggregate short-limit entry to the SMI
                                                    // value, so the exposed list matches what was just
                                                    // written.
                                                    SmiMsrPl2.Active = smiControlDataValue.Active;
                                                }
                                            }
                                        }

                                    }
                                    catch (Exception ex)
                                    {
                                        Log.LogError(ex.Message);
                                    }
                                }

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex.Message);
            }

            try
            {
                Log.LogInformation("Running controls aggregate through the control filter");
                // Phase three: the filter's result replaces the merged list. If the filter throws,
                // the unfiltered list is kept.
                this.tuningControls = controlFilter.FilterControlList(this.tuningControls);
            }
            catch (Exception ex)
            {
                Log.LogError(ex.Message);
            }

            BravaRex.Common.Contract.Assert(
                this.hardwareAccessDevices != null,
                "Hardware access devices enumeration must not be null");

            Log.LogInformation("Tuning aggregation initialization completed");

        }

        /// <summary>
        /// Issue a write for the specified setting to all hardware access devices supporting the target setting control ID.
        /// </summary>
        /// <param name="controlId">Control ID to write.</param>
        /// <param name="value">Value to write.</param>
        /// <param name="skipRealTime">Control whether or not to include devices that respond on a real-time basis.</param>
        /// <returns>
        /// A boolean status indicating overall success for the write operation. A successful write is defined as
        /// any response from a hardware access device that is not an exceptional failure.
        /// </returns>
        public bool Write(uint controlId, decimal value, bool skipRealTime)
        {
            string controlIdString = ControlIdHelper.ControlIdToString(controlId);
            List<WriteResult> responses = new List<WriteResult>();


            Log.LogImportant("Write Aggregation Started: Control ID = {0}, Value = {1}, SkipRealTimeDevices = {2}",
                controlIdString,
                value,
                skipRealTime);

            // Broadcast controls skip validation and device selection. Every device gets a write
            // of 0 whatever the value argument is. The results are not examined, and true is
            // returned without changing any Active value.
            if (ControlIdHelper.IsBroadcastControl(controlId))
            {
                Log.LogImportant(
                    "Broadcasting indicator control ID {0} to all hardware devices",
                    ControlIdHelper.ControlIdToString(controlId));

                foreach (IHardwareAccessDevice hardwareDevice in this.hardwareAccessDevices)
                {
                    hardwareDevice.Write(controlId, 0);
                }

                return true;
            }

            // Validation uses the merged entry, whose SupportedValues may be an intersection
            // across several devices.
            TuningControlData aggControl =
                this.tuningControls.FirstOrDefault(v => v.ControlId == controlId);

            if (aggControl == null)
            {
                Log.LogError(
                    "Write aggregation validation failed: control id {0} is not registered",
                    controlIdString);

                return false;
            }

            // Membership must be exact and nothing is aligned: with supported values 1, 2 and 3, a
            // value of 2.5 is rejected rather than rounded.
            if (!aggControl.SupportedValues.Contains(value))
            {
                Log.LogError(
                    "Write aggregation validation failed: control id {0} does not contain {1} as a valid supported value",
                    controlIdString,
                    value);

                return false;
            }

            // Promiscuous listeners are always chosen. Other devices must list the control. When
            // skipRealTime is true, the device's own entry must also have RebootRequired set, so
            // controls that apply without a reboot are left out. The query is lazy and is
            // evaluated by the loop below.
            IEnumerable<IHardwareAccessDevice> selectedDevices =
                this.hardwareAccessDevices.Where(
                    v =>
                    v.PromiscuousListener ||
                    v.TuningControls.Contains(
                        t => t.ControlId == controlId && (skipRealTime ? t.RebootRequired : true)));

            foreach (IHardwareAccessDevice hardwareDevice in selectedDevices)
            {
                string hardwareDeviceName = hardwareDevice.ToString();
                WriteResult response;


                // For a dynamic-mode control, each chosen device must list the control itself with
                // SupportsDynamicMode set. This excludes promiscuous listeners that lack the
                // control. Skipped devices add no response, so they cannot make the write fail.
                if (aggControl.SupportsDynamicMode)
                {
                    // SingleOrDefault expects the device to list the control at most once.
                    var deviceTuningControl = hardwareDevice.TuningControls.SingleOrDefault(v => v.ControlId == controlId);

                    if (deviceTuningControl == null)
                    {
                        Log.LogImportant(
                            ">> Skipping write operation on hardware device {0} for control {1}. Could not verify dynamic control mode support.",
                            hardwareDevice,
                            ControlIdHelper.ControlIdToString(controlId));

                        continue;
                    }

                    if (!deviceTuningControl.SupportsDynamicMode)
                    {
                        Log.LogImportant(
                            ">> Skipping write operation on hardware device {0} for control {1}. The hardware device reports this control does not support dynamic control mode.",
                            hardwareDevice,
                            ControlIdHelper.ControlIdToString(controlId));

                        continue;
                    }
                }

                Log.LogImportant(
                    ">> Writing to hardware device {0}",
                    hardwareDeviceName);

                // An exception is recorded as Failed, so one throwing device does not stop writes
                // to the other devices.
                try
                {
                    response = hardwareDevice.Write(controlId, value);
                }
                catch (Exception ex)
                {
                    Log.LogError(
                        "Exceptional failure during write to hardware device {0}",
                        hardwareDeviceName);

                    Log.LogError(ex.ToString());

                    response = WriteResult.Failed;
                }

                Log.LogImportant(
                    "<< Write from hardware device {0} reported {1}",
                    hardwareDeviceName,
                    response);

                responses.Add(response);
            }

            // Success means no Failed response; every other WriteResult counts as success. If no
            // devices were selected, the list is empty and the result is true. Only on success
            // does the merged entry's Active take the new value.
            bool returnValue = !responses.Contains(WriteResult.Failed);

            if (returnValue)
            {
                aggControl.Active = value;
            }
            return returnValue;
        }

        /// <summary>
        /// Returns the smallest supported value at or above targetValue, or the largest value when
        /// all are below it. With 10, 20 and 30, a target of 15 gives 20, 35 gives 30, and 5 gives
        /// 10. Sorting a copy leaves the caller's collection in its original order. An empty
        /// collection gives 0.
        /// </summary>
        internal static decimal AlignToSupportedValues(
            IEnumerable<decimal> supportedValues,
            decimal targetValue)
        {
            decimal currentValue = 0m;
            List<decimal> sortedValues = supportedValues.ToList();
            sortedValues.Sort();
            foreach (decimal value in sortedValues)
            {
                if (value >= targetValue)
                {
                    return value;
                }

                currentValue = value;
            }

            return currentValue;
        }

        /// <summary>
        /// Merges one device control into the aggregate list. An existing entry with the same ID is
        /// merged field by field, or replaced when the incoming control is a non-real-time
        /// dynamic-mode one; otherwise a copy is added. Active and Default are then aligned to the
        /// final supported values. Any exception, including SingleOrDefault finding two entries
        /// with one ID, is logged and leaves the entry partly merged.
        /// </summary>
        private void InitializeHardwareControl(
            TuningControlData controlData,
            bool realTimeDevice,
            bool suppliesDefaultValue)
        {
            try
            {
                BravaRex.Common.Contract.Assert(
                    controlData != null,
                    "Provided control data must not be null");

                TuningControlData aggregateControl =
                    this.tuningControls.SingleOrDefault(v => v.ControlId == controlData.ControlId);

                if (aggregateControl != null)
                {
                    // A real-time device cannot change a dynamic-mode entry at all, not even its
                    // Active value.
                    if (realTimeDevice && aggregateControl.SupportsDynamicMode)
                    {
                        Log.LogImportant(
                               "- A real-time control was found for {0}; this will be ignored because dynamic mode controls only support non-real-time.",
                               ControlIdHelper.ControlIdToString(controlData.ControlId));

                        // Skip dynamic adjustments on non-dynamic mode controls
                        return;
                    }
                    else if (!realTimeDevice && controlData.SupportsDynamicMode)
                    {
                        Log.LogImportant(
                               "- A dynamic mode non-real-time control was found for {0}. Only the non-real-time control will be exposed.",
                               ControlIdHelper.ControlIdToString(controlData.ControlId));

                        // The supplied control does support dynamic mode. Discard the existing control from the aggregation
                        // to ensure that dynamic mode is the only supported control header.
                        this.tuningControls.Remove(aggregateControl);
                        // Clearing the reference sends control to the copy branch below, so the
                        // incoming control becomes a fresh entry.
                        aggregateControl = null;
                    }
                }

                if (aggregateControl != null)
                {
                    BravaRex.Common.Contract.Assert(aggregateControl.SupportedValues != null,
                        "Aggregate control supported values collection must not be null");

                    // Supported values change only when the incoming control is settable. A
                    // non-settable incoming control can still update Active and Default further
                    // down.
                    if (controlData.Settable)
                    {
                        //
                        // There are a few scenarios to consider here:
                        //   1) Since we are mutating a control which is not settable, there are no constraints on the supported values. We can safely use the supplied method.
                        //   2) There is more than 1 supported value (switches or selectors); since we are a switch or selector we cannot expand the list.
                        //   3) This is a continuous control which is being overlaid on itself, a third device supplying range data. We must do a proper intersection here.
                        //   4) This is a continuous control which is requiring reboot - not all of the new values provided are able to be set and read without reboot, so we must intersect here.

                        // RebootRequired
                        aggregateControl.RebootRequired = aggregateControl.RebootRequired & controlData.RebootRequired;

                        // Uses the previous Settable flag and the RebootRequired value after the
                        // AND. Settable entries intersect: 1 to 10 with 5 to 15 gives 5 to 10,
                        // which is kept. Switch values 0 and 1 with 1 and 2 give only 1, which is
                        // dropped unless RebootRequired is set, so 0 and 1 remain. A non-settable
                        // entry adopts the incoming values outright.
                        if (aggregateControl.Settable)
                        {
                            List<decimal> intersection = aggregateControl.SupportedValues.Intersect(controlData.SupportedValues).ToList();

                            if (intersection.Count > 1 || aggregateControl.RebootRequired == true)
                            {
                                aggregateControl.SupportedValues = intersection;
                            }
                        }
                        else
                        {
                            aggregateControl.SupportedValues = controlData.SupportedValues.ToList();
                        }
                    }


                    // Settable
                    aggregateControl.Settable = aggregateControl.Settable | controlData.Settable;

                    // Active
                    if (realTimeDevice)
                    {
                        // Active comes only from real-time devices, so a non-real-time device's
                        // reading never replaces it.
                        aggregateControl.Active = controlData.Active;
                    }

                    // Default
                    if (suppliesDefaultValue)
                    {
                        // Default comes only from devices that declare SuppliesDefaultValue, and
                        // the last such device wins.
                        aggregateControl.Default = controlData.Default;
                    }
                }
                else
                {
                    // Make a copy of the control data so we don't modify the supplied collection
                    aggregateControl = new TuningControlData
                    {
                        ControlId = controlData.ControlId,
                        RebootRequired = controlData.RebootRequired,
                        Settable = controlData.Settable,
                        Active = controlData.Active,
                        Default = controlData.Default,
                        SupportsDynamicMode = controlData.SupportsDynamicMode,
                        SupportedValues = controlData.SupportedValues.ToList()
                    };

                    // New entries, including replacements, keep the incoming RebootRequired,
                    // Active and Default values until the alignment below.
                    this.tuningControls.Add(aggregateControl);
                }

                // Supported values - must be done at the end of the aggregation operation to ensure the Active and
                // Default values used for validation are the final values
                if (aggregateControl.SupportedValues.Count() > 0)
                {
                    if (!aggregateControl.SupportedValues.Contains(aggregateControl.Active))
                    {
                        // An out-of-range value snaps through AlignToSupportedValues: with
                        // supported values 10, 20 and 30, an Active of 25 becomes 30, and an
                        // Active of 40 also becomes 30.
                        decimal alignedActiveValue = AlignToSupportedValues(aggregateControl.SupportedValues, aggregateControl.Active);

                        Log.LogImportant(
                            "- Active value of {0} for control {1} is not in the supported values collection. It is being adjusted to {2}, which is the closest appropriate supported value.",
                            aggregateControl.Active,
                            ControlIdHelper.ControlIdToString(aggregateControl.ControlId),
                            alignedActiveValue);

                        aggregateControl.Active = alignedActiveValue;
                    }

                    if (!aggregateControl.SupportedValues.Contains(aggregateControl.Default))
                    {
                        decimal alignedDefaultValue = AlignToSupportedValues(aggregateControl.SupportedValues, aggregateControl.Default);

                        Log.LogImportant(
                            "- Default value of {0} for control {1} is not in the supported values collection. It is being adjusted to {2}, which is the closest appropriate supported value.",
                            aggregateControl.Default,
                            ControlIdHelper.ControlIdToString(aggregateControl.ControlId),
                            alignedDefaultValue);

                        aggregateControl.Default = alignedDefaultValue;
                    }
                }
                else
                {
                    Log.LogImportant(
                        "- Control {0} now has zero supported values, and is being marked Settable = false",
                        ControlIdHelper.ControlIdToString(aggregateControl.ControlId));

                    // The list can be empty after a reboot-required intersection with nothing in
                    // common, or when a device reports no values. With nothing to align to, the
                    // control is made read-only instead.
                    aggregateControl.Settable = false;
                }
            }
            catch(Exception ex)
            {
                // Errors are logged at information level only, and the caller moves on to the next
                // control.
                Log.LogInformation(ex.Message);
            }
        }
    }
}
