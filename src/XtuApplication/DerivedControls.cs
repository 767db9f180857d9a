using System;
using System.Collections.Generic;
using System.Linq;
using BravaRex.Common;
using BravaRex.HardwareAccess;

namespace BravaRex.XtuApplication
{
    /// <summary>
    /// Class used to track derived controls.  This includes providing
    /// a default list of derived controls and allowing for controls to
    /// be added and removed.
    /// </summary>
    public class DerivedControls : IDerivedControls
    {
        /// <summary>
        /// Provide a list of default derived controls
        /// </summary>
        private List<ProposableTuningControl> derivedControls = new List<ProposableTuningControl>();

        /// <summary>
        /// Provides a list of delegates to call when updating the
        /// derived controls during a refresh.  This list can be
        /// updated by anything that needs to add derived control
        /// functionality
        /// </summary>
        private List<Func<IEnumerable<ProposableTuningControl>, IXmpDataAccess, IPlatformInformation, ProposableTuningControl>> derivedGenerators =
            new List<Func<IEnumerable<ProposableTuningControl>, IXmpDataAccess, IPlatformInformation, ProposableTuningControl>> {
                MaximumNonTurboClockSpeed,
                MemoryFrequency,
                MaxTurboFrequency,
                QpiDataRate,
                MaxGraphicsTurboFrequency,
            };

        public IEnumerable<ProposableTuningControl> AvailableControls { get { return derivedControls; } }

        public IEnumerable<ProposableTuningControl> UpdateDerivedControls(IEnumerable<ProposableTuningControl> tuningControls, IXmpDataAccess xmpAccess, IPlatformInformation platformInfo)
        {
            Contract.Assert(tuningControls != null, "tuningControls parameter must not be null");
            Contract.Assert(derivedGenerators != null, "derivedGenerators must not be null");

            // Got all of the latest tuning control objects, so now update
            // each of the derived controls
            List<ProposableTuningControl> generatedControls = new List<ProposableTuningControl>();
            // Each generator receives the same inputs and may return null when its source controls
            // are absent; nulls are dropped on the next line so callers only see controls that
            // could be computed.
            derivedGenerators.ForEach((v) => generatedControls.Add(v(tuningControls, xmpAccess, platformInfo)));
            generatedControls.RemoveAll((v) => v == null);

            // Collect the controls that have been updated
            List<ProposableTuningControl> updatedControls = new List<ProposableTuningControl>();
            foreach (var ctrl in generatedControls)
            {
                // A generated control counts as changed unless a stored control has the same id
                // and equal Proposed, Active, Default and AtBoot values; a control with a new id
                // is always reported as changed.
                if (derivedControls.FirstOrDefault(v => v.ControlId == ctrl.ControlId && v.Proposed.Equals(ctrl.Proposed) && v.Active.Equals(ctrl.Active) && v.Default.Equals(ctrl.Default) && v.AtBoot.Equals(ctrl.AtBoot)) == null)
                {
                    updatedControls.Add(ctrl);
                }
            }

            // A generator that returned a value earlier and null now would shrink the list; this
            // check only compares counts, so a control that disappears while another appears is
            // not caught.
            Contract.Assert(generatedControls.Count >= derivedControls.Count, "After updating the derived controls, one or more control has disappeared. This is not supported.");

            // Keep the updated list of derived controls
            derivedControls = generatedControls;
            
            // Return a listing of the derived controls that have changed
            return updatedControls;
        }

        /// <summary>
        /// Derived controls are always read-only, hence Settable is false.
        /// </summary>
        static internal ProposableTuningControl CreateDerivedControlData(uint controlId, decimal proposedValue, decimal activeValue, decimal defaultValue, decimal bootValue)
        {
            return new ProposableTuningControl()
            {
                Settable = false,
                ControlId = controlId,
                Proposed = proposedValue,
                Active = activeValue,
                Default = defaultValue,
                AtBoot = bootValue,
            };
        }

        /// <summary>
        /// Determines and returns the QPI Data rate based on the current controls and XMP
        /// </summary>
        internal static ProposableTuningControl QpiDataRate(IEnumerable<ProposableTuningControl> tuningControls, IXmpDataAccess xmpAccess, IPlatformInformation platformInfo)
        {
            var multiplier = tuningControls.FirstOrDefault(v => v.ControlId == 20); // QPIRatio
            var baseClock = tuningControls.FirstOrDefault(v => v.ControlId == 1); // HostClockFrequency
            var referenceClockRatio = GetReferenceClockRatio(tuningControls);

            if (baseClock != null && referenceClockRatio != null && multiplier != null)
            {
                return CreateDerivedControlData(0xD0000003, baseClock.Proposed * referenceClockRatio.Proposed * multiplier.Proposed, baseClock.Active * referenceClockRatio.Active * multiplier.Active, baseClock.Default * referenceClockRatio.Default * multiplier.Default, baseClock.AtBoot * referenceClockRatio.AtBoot * multiplier.AtBoot);
            }

            return null;
        }

        /// <summary>
        /// Determines and returns the Maximum Graphics Turbo Boost Frequency based
        /// on the current controls and XMP
        /// </summary>
        internal static ProposableTuningControl MaxGraphicsTurboFrequency(IEnumerable<ProposableTuningControl> tuningControls, IXmpDataAccess xmpAccess, IPlatformInformation platformInfo)
        {
            var multiplier = tuningControls.FirstOrDefault(v => v.ControlId == 1);
            var graphicsMultiplier = tuningControls.FirstOrDefault(v => v.ControlId == 59); // Graphics Turbo Ratio
            var referenceClockRatio = GetReferenceClockRatio(tuningControls);

            if (multiplier != null && referenceClockRatio != null && graphicsMultiplier != null)
            {
                return CreateDerivedControlData(0xD0000004, multiplier.Proposed * referenceClockRatio.Proposed * graphicsMultiplier.Proposed, multiplier.Active * referenceClockRatio.Active * graphicsMultiplier.Active, multiplier.Default * referenceClockRatio.Default * graphicsMultiplier.Default, multiplier.AtBoot * referenceClockRatio.AtBoot * graphicsMultiplier.AtBoot);
            }

            return null;
        }

        /// <summary>
        /// Determines and returns the Maximum Turbo Boost Frequency based
        /// on the current controls and XMP
        /// </summary>
        static internal ProposableTuningControl MaxTurboFrequency(IEnumerable<ProposableTuningControl> tuningControls, IXmpDataAccess xmpAccess, IPlatformInformation platformInfo)
        {
            // The turbo figure is reported only when the platform both supports turbo and has it
            // enabled; otherwise no control is produced.
            bool turboEnabled = platformInfo.IsTurboCapable && platformInfo.TurboIsEnabled;
            var multiplier = tuningControls.FirstOrDefault(v => v.ControlId == 1);
            var maxTurboBoost = tuningControls.FirstOrDefault(v => v.ControlId == ControlIdHelper.CoreMaxTurboRatio[0]); // CoreMaxTurboRatio1 , core 0
            // When the per-core turbo ratio control is missing, control 63 is used in its place.
            if (maxTurboBoost == null)
                maxTurboBoost = tuningControls.FirstOrDefault(v => v.ControlId == (uint)TuningControlId.ProcessorERuntimeTurboOverride);
            var referenceClockRatio = GetReferenceClockRatio(tuningControls);

            if (turboEnabled && multiplier != null && referenceClockRatio != null && maxTurboBoost != null)
            {
                return CreateDerivedControlData(0xD0000002, multiplier.Proposed * referenceClockRatio.Proposed * maxTurboBoost.Proposed, multiplier.Active * referenceClockRatio.Active * maxTurboBoost.Active, multiplier.Default * referenceClockRatio.Default * maxTurboBoost.Default, multiplier.AtBoot * referenceClockRatio.AtBoot * maxTurboBoost.AtBoot);
            }

            return null;
        }

        internal static decimal ExtendMemoryClockRatio(decimal memoryClockRatio)
        {
            // Ratios from 1.3 up to but not including 1.34 are widened to a longer 4/3 decimal so
            // that, for example, 100 x 1.33 does not show 133 where 133.33 is meant; all other
            // ratios pass through unchanged.
            if (memoryClockRatio >= 1.3m && memoryClockRatio < 1.34m)
            {
                return 1.33333333333333m;
            }
            else
            {
                return memoryClockRatio;
            }
        }

        /// <summary>
        /// Determines and returns the Memory frequency based
        /// on the current controls and XMP
        /// </summary>
        static internal ProposableTuningControl MemoryFrequency(IEnumerable<ProposableTuningControl> tuningControls, IXmpDataAccess xmpAccess, IPlatformInformation platformInfo)
        {
            // With no controls at all there is nothing to derive, so null is returned rather than
            // going on to query the platform.
            if (tuningControls.Count() == 0)
            {
                // When showing the XTU monitor, it is possible that topology and therefore
                // tuning controls will not be properly setup for an included plugin. In
                // this case, XTU is designed to fail gracefully rather than crash
                return null;
            }

            var multiplier = tuningControls.FirstOrDefault(v => v.ControlId == 1); // ClockRatio
            var memoryMultiplier = GetMemoryMultiplier(tuningControls, xmpAccess);
            var xmpProfile = tuningControls.FirstOrDefault(v => v.ControlId == 6); // XmpProfile
            var referenceClockRatio = GetReferenceClockRatio(tuningControls);
            var memoryClockMultiplier = GetMemoryClockMultiplier(tuningControls, xmpAccess);

            // Check if we are using the DDR Ratio | MemoryDefaultRatio-Info Tuning XML control, which was added for SNB.
            // Calculation should be "Proposed Ratio" * "Ratio" * "DDR Ratio"
            // In HSW and later generations, the calculation should change by calculating the proposed memory ratio equation
            // by taking into account the Memory clock's Active ratio that depends on 
            // the psuedo ratio being set or the key GearMode used.
            bool newPolicyAndControlsAreAvailable = (
                platformInfo.ProcessorFamily == ProcessorFamily.Processor ||
                platformInfo.ProcessorFamily == ProcessorFamily.ProcessorE ||
                platformInfo.ProcessorFamily == ProcessorFamily.ProcessorCeleron ||
                platformInfo.ProcessorFamily == ProcessorFamily.ProcessorXeon ||
                (
                    ( tuningControls.Any(v => v.ControlId == 73) ) &&
                    ( tuningControls.Any(v => v.ControlId == (uint)TuningControlId.MemoryRatio) )
                )
            );
            // Without the newer policy or its controls, memory frequency falls back to the value
            // of control 6 directly, and to null when that is also absent.
            if (newPolicyAndControlsAreAvailable && multiplier != null && referenceClockRatio != null && memoryMultiplier != null)
            {
                // Proposed frequency is the product of four factors, for example 1 x 1 x 10 x
                // 1.33333333333333 gives about 13.33.
                var proposedMemoryRatioEquation = multiplier.Proposed * referenceClockRatio.Proposed * memoryMultiplier.Proposed * ExtendMemoryClockRatio(memoryClockMultiplier.Proposed);

                //Checking to make sure the XMP Profile's selected where populated
                //If they are we need to use the Active to calculate the DDR speed
                //because we will adjust the timings instead of DDR speed.

                bool xmpProposed = false;
                bool xmpFrequencyAvailable = false;
                FrequencyAvailableInProposedXmp(tuningControls, xmpAccess, out xmpProposed, out xmpFrequencyAvailable);
                // If XMP Profile is valid in the proposed state and the null test above was not satisfied, we need to find the value from the active state
                if (xmpProposed && !xmpFrequencyAvailable)
                {
                    proposedMemoryRatioEquation = multiplier.Active * referenceClockRatio.Active * memoryMultiplier.Active * ExtendMemoryClockRatio(memoryClockMultiplier.Active);
                }

                return CreateDerivedControlData(0xD0000001, proposedMemoryRatioEquation, multiplier.Active * referenceClockRatio.Active * memoryMultiplier.Active * ExtendMemoryClockRatio(memoryClockMultiplier.Active), multiplier.Default * referenceClockRatio.Default * memoryMultiplier.Default * ExtendMemoryClockRatio(memoryClockMultiplier.Default), multiplier.AtBoot * referenceClockRatio.AtBoot * memoryMultiplier.AtBoot * ExtendMemoryClockRatio(memoryClockMultiplier.AtBoot));
            }
            else if (xmpProfile != null)
            {
                return CreateDerivedControlData(0xD0000001, xmpProfile.Proposed, xmpProfile.Active, xmpProfile.Default, xmpProfile.AtBoot);
            }

            // when on hardware that doesn't support XMP or DDR Ratio display nothing
            return null;
        }

        /// <summary>
        /// Both outputs are true only when control 64 has a pending change to 2 or 3; any other
        /// case, including no pending change, leaves both false.
        /// </summary>
        static internal void FrequencyAvailableInProposedXmp(IEnumerable<ProposableTuningControl> tuningControls, IXmpDataAccess xmpAccess, out bool xmpProposed, out bool xmpFrequencyAvailable)
        {
            // Since the frequency is reported within the active TuningValues, we need to
            // check to see if the Proposal was made against either of the two XMP profiles
            // to assure that it will be properly displayed **after** confirmation.
            var xmpProfileValue = tuningControls.FirstOrDefault(v => v.ControlId == 64); // XmpProfile
            //Check if it was a proposal change
            if (xmpProfileValue == null)
            {
                xmpProposed = false;
                xmpFrequencyAvailable = false;
                return;
            }
            // No pending change to the profile selection means nothing needs to be checked against
            // the XMP profiles.
            if (!xmpProfileValue.Active.Equals(xmpProfileValue.Proposed))
            {
                if (xmpProfileValue.Proposed.Equals(2))
                {
                    xmpProposed = true;
                    //Check that the profile holds both memory ratio controls
                    xmpFrequencyAvailable = xmpAccess?.Profile1Values != null && xmpAccess.Profile1Values.Any(v => v.ControlId == 73)
                        && xmpAccess.Profile1Values.Any(v => v.ControlId == (uint)TuningControlId.MemoryRatio);
                    return;
                }
                else if (xmpProfileValue.Proposed.Equals(3))
                {
                    xmpProposed = true;
                    //Check that the profile holds both memory ratio controls
                    xmpFrequencyAvailable = xmpAccess?.Profile2Values != null && xmpAccess.Profile2Values.Any(v => v.ControlId == 73)
                        && xmpAccess.Profile2Values.Any(v => v.ControlId == (uint)TuningControlId.MemoryRatio);
                    return;
                }
                else
                {
                    xmpProposed = false;
                    xmpFrequencyAvailable = false;
                    return;
                }
            }

            xmpProposed = false;
            xmpFrequencyAvailable = false;
        }

        /// <summary>
        /// Determines and returns the Maximum none-turbo clock speed based
        /// on the current controls and XMP
        /// </summary>
        static internal ProposableTuningControl MaximumNonTurboClockSpeed(IEnumerable<ProposableTuningControl> tuningControls, IXmpDataAccess xmpAccess, IPlatformInformation platformInfo)
        {
            var multiplier = tuningControls.FirstOrDefault(v => v.ControlId == 1);
            var baseClock = tuningControls.FirstOrDefault(v => v.ControlId == 0);
            var referenceClockRatio = GetReferenceClockRatio(tuningControls);

            if (multiplier != null && referenceClockRatio != null && baseClock != null)
            {
                return CreateDerivedControlData(0xD0000000, multiplier.Proposed * referenceClockRatio.Proposed * baseClock.Proposed, multiplier.Active * referenceClockRatio.Active * baseClock.Active, multiplier.Default * referenceClockRatio.Default * baseClock.Default, multiplier.AtBoot * referenceClockRatio.AtBoot * baseClock.AtBoot);
            }

            return null;
        }

        /// <summary>
        /// Retrieves the current memory multiplier set in the tuning controls. This
        /// multiplier is dependent upon XMP settings.
        /// </summary>
        static private ProposableTuningControl GetMemoryMultiplier(IEnumerable<ProposableTuningControl> tuningControls, IXmpDataAccess xmpAccess)
        {
            var xmpProfileValue = tuningControls.FirstOrDefault(v => v.ControlId == 64); // XmpProfile
            var memoryRatio = tuningControls.FirstOrDefault(v => v.ControlId == (uint)TuningControlId.MemoryRatio); // MemoryRatio
            if (memoryRatio == null)
                return null;
            if (xmpProfileValue != null && xmpAccess != null)
            {
                var modifiedMemoryRatio = MultiplexXmpProfileValue((uint)TuningControlId.MemoryRatio, xmpProfileValue.Proposed, memoryRatio.Default, memoryRatio.Proposed, xmpAccess);

                // The line right underneath is used to multiplex 0 values of 
                // xmp profile values active value because they are chosen to
                // be default, but if default mem ratio value is 0 and the xmp
                // multiplexing must return 0 instead of default value.
                if (modifiedMemoryRatio.Equals(0))
                {
                    return memoryRatio;
                }

                return CreateDerivedControlData((uint)TuningControlId.MemoryRatio, modifiedMemoryRatio, memoryRatio.Active, memoryRatio.Default, memoryRatio.AtBoot);
            }

            return memoryRatio;
        }

        static private decimal MultiplexXmpProfileValue(uint controlType, decimal profileSelection, decimal defaultValue, decimal customSelectionValue, IXmpDataAccess xmpAccess)
        {
            // Selections 0 and 1 return the given values as is; 2 and 3 read XMP profile 1 or 2,
            // and every other case returns 0, which callers treat as no override.
            if (profileSelection.Equals(0))
            {
                // Profile set to default
                return defaultValue;
            }
            else if (profileSelection.Equals(1))
            {
                // Profile set to Custom, return control value
                return customSelectionValue;
            }
            else if (profileSelection.Equals(2) && xmpAccess.Profile1Values != null)
            {
                // Profile set to XMP Profile 1, see if this control exists in profile 1
                var modifiedValue = xmpAccess.Profile1Values.FirstOrDefault(v => v.ControlId == controlType);

                if (modifiedValue != null)
                {
                    return modifiedValue.FormattedValue;
                }
            }
            else if (profileSelection.Equals(3) && xmpAccess.Profile2Values != null)
            {
                // Profile set to XMP Profile 2, see if this control exists in profile 2
                var modifiedValue = xmpAccess.Profile2Values.FirstOrDefault(v => v.ControlId == controlType);

                if (modifiedValue != null)
                {
                    return modifiedValue.FormattedValue;
                }
            }

            return 0;
        }

        /// <summary>
        /// Retrieves the memory clock multiplier set in the tuning controls. This
        /// multiplier is dependent upon XMP settings.
        /// </summary>
        static private ProposableTuningControl GetMemoryClockMultiplier(IEnumerable<ProposableTuningControl> tuningControls, IXmpDataAccess xmpAccess)
        {
            var xmpProfileValue = tuningControls.FirstOrDefault(v => v.ControlId == 64); // XmpProfile
            var memoryMultiplier = tuningControls.FirstOrDefault(v => v.ControlId == 73);
            // Without control 73 a neutral ratio of 1 is used in every state, so the product in
            // MemoryFrequency is unaffected and this method never returns null.
            if (memoryMultiplier == null)
            {
                //DDR Ratio
                memoryMultiplier =  new ProposableTuningControl { Proposed = 1, Active = 1, Default = 1, AtBoot = 1 };
            }

            Contract.Assert(memoryMultiplier != null, "GetMemoryClockMultiplier must never return null");

            if (xmpProfileValue != null && xmpAccess != null)
            {
                var modifiedDdrRatio = MultiplexXmpProfileValue(73, xmpProfileValue.Proposed, memoryMultiplier.Default, memoryMultiplier.Proposed, xmpAccess);
                // Only Proposed takes the XMP value; Active, Default and AtBoot stay as read from
                // the control.
                return modifiedDdrRatio.Equals(0) ? memoryMultiplier : CreateDerivedControlData(73, modifiedDdrRatio, memoryMultiplier.Active, memoryMultiplier.Default, memoryMultiplier.AtBoot);
            }

            return memoryMultiplier;
        }

        /// <summary>
        /// Requests the current Reference Clock Ratio in the tuning controls. This is a default
        /// value of 1, if not available
        /// </summary>
        static private ProposableTuningControl GetReferenceClockRatio(IEnumerable<ProposableTuningControl> tuningControls)
        {
            var referenceClockRatio = tuningControls.FirstOrDefault(v => v.ControlId == 69); // RefClkFrequency
            var refClk = new ProposableTuningControl { Proposed = 1, Active = 1, Default = 1, AtBoot= 1 };
            // Returning a ratio of 1 when control 69 is absent keeps every frequency product
            // unchanged, so callers' null checks on this value always pass.
            return referenceClockRatio ?? refClk;
        }
    }
}
