/*
 * Works out how one tuning proposal affects the rest of the tuning controls. The constructor reads
 * platform facts once into static fields: core count, server flag, MSR lock fields and per-domain
 * ratio support. ResolveDependencies snapshots each control, re-enables the controls, runs every
 * rule in dependencyResolvers in list order against the same control objects, and returns only the
 * controls whose Proposed or Enabled value changed. Rules share helpers: SetDisabled and
 * SetDisabledDefault lock a control at a value, and ApplyDependencyResolution snaps a wanted value
 * to a supported one. Because later rules see what earlier rules wrote, list order decides which
 * rule wins on a shared control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BravaRex.Common;
using BravaRex.HardwareAccess;
using BravaRex.HardwareAccessInterfaces;
using MineMex.Common;
using Log = BravaRex.Common.Log;

namespace BravaRex.XtuApplication
{
    /// <summary>
    /// The instance holds only the two hardware interfaces. Almost all other state is static, so
    /// each constructor call overwrites the shared ratio id arrays, voltage id arrays, MSR lock
    /// values and domain lock table that every rule reads.
    /// </summary>
    internal class DependencyResolution : IDependencyResolution
    {
        // Constants
        private static readonly decimal EnabledValue = 1.0M;
        /// <summary>
        /// On/off controls are compared against EnabledValue (1) and DisabledValue (0) with decimal
        /// Equals. A proposed 1.0 and 1 therefore compare equal, while a value such as 0.5 matches
        /// neither and triggers neither branch of a rule.
        /// </summary>
        private static readonly decimal DisabledValue = 0.0M;
        /// <summary>
        /// A memory clock ratio counts as the 100 base when it lies in [0.9, 1.1] inclusive, and as
        /// the 133 base when it lies in [1.23, 1.4]. The ranges do not overlap, so at most one of
        /// at100/at133 is true. A ratio such as 1.15 is in neither range and causes no memory
        /// adjustment.
        /// </summary>
        private static readonly decimal MemoryRatio100LowerTolerance = 0.9M;
        private static readonly decimal MemoryRatio100UpperTolerance = 1.1M;
        private static readonly decimal MemoryRatio133LowerTolerance = 1.23M;
        private static readonly decimal MemoryRatio133UpperTolerance = 1.4M;
        /// <summary>
        /// Multiplier limits per base: a multiplier below 14 is not reachable at the 100 base, and
        /// one above 20 (27 when IsKblG is true) is not reachable at the 133 base.
        /// ProposeValidMemoryMultiplier and ProposeValidMemoryClockRatio use these limits to move
        /// one memory control when the other is proposed.
        /// </summary>
        private static readonly decimal LowestMultiplierAvailableAt100 = 14M;
        private static readonly decimal HighestMultiplierAvailableAt133 = 20M;
        private static readonly decimal HighestMultiplierAvailableAt133KblG = 27M;

        // TDP lock values read once from the MSRs.
        private static ulong coreIaTdpLockValue;
        /// <summary>
        /// coreGfxTdpLockValue holds 2 when no integrated graphics is detected.
        /// SandybridgeGfxCoreLock only tests for a value above zero, so it treats that value the
        /// same as a set lock.
        /// </summary>
        private static ulong coreGfxTdpLockValue;
        /// <summary>
        /// These Nehalem fields are read from MSRs once in the constructor. A zero value makes
        /// NehalemTdpEnable disable the TDP control. For TDC, the MSR value decides only when no
        /// NehalemCpuTdcAssert control exists.
        /// </summary>
        private static ulong nhmTdpEnable;
        private static ulong nhmTdcEnable;

        // Dictionary that returns whether a mailbox domain's ratio is locked.
        private static Dictionary<MailboxDomain, bool> domainRatioLocked = new Dictionary<MailboxDomain, bool>();

        /// <summary>
        /// Array of control ids that are dependent on Turbo being enabled.
        /// </summary>
        private static uint[] turboDependentItems = new uint[]
        {
            (uint)TuningControlId.NehalemCpuTdc,
            (uint)TuningControlId.NehalemCpuTdp,
            (uint)TuningControlId.NehalemCpuTdcAssert,
            ControlIdHelper.TurboLoadLine,
            (uint)TuningControlId.ProcessorERuntimeTurboOverride,
            (uint)TuningControlId.ProcessorVrIcc,
            (uint)TuningControlId.AGTActiveCoreOverclockFrequencyRatio,
            (uint)TuningControlId.ProcessorIccMaxOvervoltageMode
        }.Concat(ControlIdHelper.CoreMaxTurboRatio).ToArray();

        /// <summary>
        /// Array of control ideas that represent the ratios used for turbo core.
        /// </summary>
        private static uint[] turboCoreRatios = ControlIdHelper.CoreMaxTurboRatio.ToArray();

        /// <summary>
        /// This is the only per-instance state. ResolveDependencies passes both interfaces to every
        /// rule, and the rules are static and read nothing else from the instance.
        /// </summary>
        private IPlatformInformation platformInformation;
        private IOcMailboxAccess mailboxAccess;

        /// <summary>
        /// Controls that we can filter out using IsServer and Processor Family for dependency checks
        /// </summary>
        private static uint[] perCoreRatios = ControlIdHelper.ProcessorCoreRatioLimit.ToArray();
        /// <summary>
        /// Per-domain voltage override, target and mode ids, listed in Core, Graphics, Ring,
        /// SystemAgent order. SameAddressVRDependency matches a proposal against these lists, and
        /// ProposeSameVRControl links the members that report the same mailbox value. The
        /// constructor drops the Ring entries on server parts of the SkylakeProcessor family or
        /// later.
        /// </summary>
        private static uint[] voltageOverride = { (uint)TuningControlId.CoreVoltageOverride, (uint)TuningControlId.GraphicsVoltageOverride, (uint)TuningControlId.RingVoltageOverride, (uint)TuningControlId.SystemAgentVoltageOverride };
        private static uint[] voltageTargets = { (uint)TuningControlId.CoreVoltageTarget, (uint)TuningControlId.GraphicsVoltageTarget, (uint)TuningControlId.RingVoltageTarget, (uint)TuningControlId.SystemAgentVoltageTarget };
        private static uint[] voltageModes = { (uint)TuningControlId.CoreVoltageMode, (uint)TuningControlId.GraphicsVoltageMode, (uint)TuningControlId.RingVoltageMode, (uint)TuningControlId.SystemAgentVoltageMode };

        /// <summary>
        /// These are the ICC max controls linked by IccMaxDependency. On SkylakeXProcessor or later
        /// with overclocking off, that rule locks the whole list at defaults.
        /// </summary>
        private static uint[] iccMaxValue = { (uint)TuningControlId.PldmIccMax, (uint)TuningControlId.ProcessorLongIccMax, (uint)TuningControlId.ProcessorShortIccMax, (uint)TuningControlId.GraphicsSlowSlewRateIccMax, (uint)TuningControlId.GraphicsDf3IccMax };

        /// <summary>
        /// SetAllEnabled skips these controls. Their Enabled flag keeps whatever value the caller
        /// supplied instead of being forced on at the start of each resolution.
        /// </summary>
        private static uint[] realTimeMemoryControls =
        {
            (uint)TuningControlId.MemoryTiming1RealTimeSetting,
            (uint)TuningControlId.MemoryTiming2RealTimeSetting,
            (uint)TuningControlId.MemoryTiming4RealTimeSetting,
            (uint)TuningControlId.MemoryTiming5RealTimeSetting,
            (uint)TuningControlId.MemoryTimingCas2RealTimeSetting,
            (uint)TuningControlId.MemoryTimingCas3RealTimeSetting,
            (uint)TuningControlId.MemoryTimingCas4RealTimeSetting,
            (uint)TuningControlId.MemoryTimingCas5RealTimeSetting,
            (uint)TuningControlId.MemoryTimingCas6RealTimeSetting,
            (uint)TuningControlId.MemoryTimingCas7RealTimeSetting,
            (uint)TuningControlId.MemoryTimingCas8RealTimeSetting,
            (uint)TuningControlId.MemoryTimingCas12RealTimeSetting,
            (uint)TuningControlId.MemoryTimingCas13RealTimeSetting,
            (uint)TuningControlId.MemoryTimingCas14RealTimeSetting,
            (uint)TuningControlId.MemoryTimingCas16RealTimeSetting,
            (uint)TuningControlId.MemoryTimingCpcRealTimeSetting,
            (uint)TuningControlId.MemoryTimingCpdRealTimeSetting,
            (uint)TuningControlId.MemoryTimingCwd1RealTimeSetting,
            (uint)TuningControlId.MemoryTimingCwd2RealTimeSetting,
            (uint)TuningControlId.MemoryTimingTfawaRealTimeSetting,
            (uint)TuningControlId.MemoryTimingTrrd1RealTimeSetting,
            (uint)TuningControlId.MemoryTimingTrrd2RealTimeSetting,
            (uint)TuningControlId.MemoryTimingTrrd3RealTimeSetting,
            (uint)TuningControlId.MemoryTimingTrrd4RealTimeSetting,
            (uint)TuningControlId.MemoryTimingTwtrRealTimeSetting

        };

        /// <summary>
        /// Dependency rules applied in order for each proposal.
        /// </summary>
        private List<Action<IEnumerable<ProposableTuningControl>, IEnumerable<TuningProposal>, IPlatformInformation, IOcMailboxAccess>> dependencyResolvers = new List<Action<IEnumerable<ProposableTuningControl>, IEnumerable<TuningProposal>, IPlatformInformation, IOcMailboxAccess>>
        {
            TurboRatios,
            RefClockRatioEnable,
            RefClockRatioDisable,
            MemoryMultiplierLimits,
            SameAddressVRDependency,
            HaswellVoltageDefaultMode,
            PackagePowerLimitValues,
            HaswellGraphicsRatioLimit,
            IccMaxDependency,
            AvxControls,
            TurboEnable,
            TurboVoltageOverride,
            SandybridgeIACoreLock,
            SandybridgeIACoreEnable,
            SandybridgeGfxCoreLock,
            SandybridgeGfxCoreEnable,
            SandybridgePackageShortEnable,
            NehalemTdcEnable,
            NehalemTdpEnable,
            SandybridgeERuntimeTurboEnable,
            ConfigurableTdpEnable,
            HaswellSvidControlDisable,
            PerCoreRatiosAffectActiveCoreRatios,
            ActiveCoreRatiosAffectPerCoreRatios,
            ActiveCoreRatiosAffectNoviceTuning,
            NoviceRatioAffectsOtherRatios,
            AVXRatio,
            PackageModeVoltageAffectsPerCoreVoltage,
            PerCoreVoltageAffectsPackageModeVoltage,
            PutActiveCoreRatiosInToBuckets
        };

        /// <summary>
        /// All four dependencies must be non-null, which is asserted. The constructor's work lands
        /// in static fields. It cuts the active-core and per-core id arrays to the physical core
        /// count and drops Ring voltage ids on server parts. It reads the MSR lock fields and, from
        /// HaswellProcessor on, records each mailbox domain's ratio support. A later instance
        /// replaces the values an earlier one set.
        /// </summary>
        public DependencyResolution(IPlatformInformation platformInformation, IMsrAccess msrAccess, PlatformDetection.IPlatformDetect platformDetection, IOcMailboxAccess mailboxAccess)
        {
            Contract.Assert(platformInformation != null, "platformInformation must not be null");
            Contract.Assert(msrAccess != null, "msrAccess must not be null");
            Contract.Assert(platformDetection != null, "platformDetection must not be null");
            Contract.Assert(mailboxAccess != null, "mailboxAccess must not be null");

            this.platformInformation = platformInformation;
            this.mailboxAccess = mailboxAccess;


            //Decoupling the control ids passed from SWBUS class from that of used internally in Dependency Resolution class.
            try
            {
                //Filter out unwanted PerCore/Turbo Ratio Controls
                turboCoreRatios = ControlIdHelper.CoreMaxTurboRatio.Take((int)this.platformInformation.NumPhysicalCpuCores).ToArray();

                // Take keeps the first NumPhysicalCpuCores ids: 6 cores against 8 ids keeps 6, and
                // a count above the list length keeps the whole list. PopulateRatioArray,
                // ProposeRatioArray, TurboRatios and PutActiveCoreRatiosInToBuckets index into the
                // trimmed arrays, so their length bounds every ratio array built later.
                perCoreRatios = ControlIdHelper.ProcessorCoreRatioLimit.Take((int)this.platformInformation.NumPhysicalCpuCores).ToArray(); // Filter Active/ Per Core Controls based on platform info
            }
            catch (Exception e)
            {
                // A failure is only logged and construction continues. Whichever assignment did
                // not complete keeps its previous contents, which on a first construction is the
                // full list.
                BravaRex.Common.Log.LogInformation("Error filtering out unwanted Active cores/ Per Cores, Voltage Offset and Voltage Target controls from pre defined array list " + e.Message);

            }

            // Remove some controls if running on server.
            if (this.platformInformation.ProcessorConstants.IsServer && this.platformInformation.ProcessorFamily >= ProcessorFamily.SkylakeProcessor)
            {
                // Except also removes duplicates and works on the current static array, so
                // repeating it on later constructions leaves the lists unchanged.
                voltageOverride = voltageOverride.Except(new[] { (uint)TuningControlId.RingVoltageOverride }).ToArray();
                voltageTargets = voltageTargets.Except(new[] { (uint)TuningControlId.RingVoltageTarget }).ToArray();
                voltageModes = voltageModes.Except(new[] { (uint)TuningControlId.RingVoltageMode }).ToArray();
            }


            // Only read the TDP locks once as they will not change.
            coreIaTdpLockValue = msrAccess.ReadMsr(MsrFieldId.CoreIaTdpLock);

            // Graphics option is not available on Haswell-E.
            coreGfxTdpLockValue = 2;
            // The Nehalem TDC and TDP enable fields are read on every platform, and the rules only
            // test them against zero.
            nhmTdcEnable = msrAccess.ReadMsr(MsrFieldId.NehalemTdcEnable);
            nhmTdpEnable = msrAccess.ReadMsr(MsrFieldId.NehalemTdpEnable);

            // Graphics option is not available on Skylake-X.
            if (platformDetection.IsiGfxPresent)
            {
                // Replaces the placeholder value 2 only when integrated graphics is present.
                coreGfxTdpLockValue = msrAccess.ReadMsr(MsrFieldId.CoreGfxTdpLock);
            }

            // Determine if each of the mailbox domains support ratio and save the result.
            if (this.platformInformation.ProcessorFamily >= ProcessorFamily.HaswellProcessor)
            {
                // Enum.GetValues covers every MailboxDomain, so the assertion in
                // HaswellVoltageDefaultMode holds after a HaswellProcessor-or-later construction.
                // On older families the table is not filled, but that rule returns early there.
                // The static table is never cleared, only overwritten entry by entry.
                foreach (var domain in Enum.GetValues(typeof(MailboxDomain)) as MailboxDomain[])
                {
                    // A domain counts as locked when the mailbox reports no ratio support for it.
                    // HaswellVoltageDefaultMode then pins that domain's voltage override control
                    // at 1 and disables it.
                    domainRatioLocked[domain] = !mailboxAccess.RatioSupported(domain);
                }
            }
        }

        /// <summary>
        /// tuningState must yield the same control objects each time it is enumerated. The rules
        /// change those objects in place, and the final comparison looks them up again by
        /// ControlId. The result holds only controls present both in the snapshot and in the
        /// current state whose Proposed or Enabled value differs.
        /// </summary>
        public IEnumerable<DependencyItem> ResolveDependencies(IEnumerable<ProposableTuningControl> tuningState, IEnumerable<TuningProposal> tuningProposal)
        {
            List<DependencyItem> result = new List<DependencyItem>();

            // Copy the comparable properties in to new tuning controls for later comparison.
            List<ProposableTuningControl> originalControls = tuningState.Select(v => CopyComparableTuningControls(v)).ToList();

            // Print the proposals
            Log.LogInformation("Resolving dependencies for the following tuning proposal:");
            // Proposals are only logged here. Each rule reads tuningProposal itself to decide
            // whether it applies and which user-proposed controls to leave alone.
            foreach (TuningProposal proposal in tuningProposal)
            {
                Log.LogInformation(" {0} : {1}", proposal.ControlId, proposal.ProposedValue);
            }

            // All tuning controls are enabled except readonly one's. Rules may disable some of these.
            SetAllEnabled(tuningState);

            // Apply dependency resolution rules that are needed for this proposal.
            foreach (var resolver in dependencyResolvers)
            {
                // Rules run in list order on shared state. TurboRatios runs first and
                // PutActiveCoreRatiosInToBuckets last. RefClockRatioDisable may re-enable the
                // turbo load line, and TurboEnable or TurboVoltageOverride can then disable it
                // again in the same pass.
                resolver(tuningState, tuningProposal, this.platformInformation, this.mailboxAccess);
            }

            // Compare the original state for any that changed and add them to the result.
            foreach (ProposableTuningControl originalControl in originalControls)
            {
                // Lookup by ControlId takes the first match, so with duplicate ids only the first
                // control is compared. A control missing from the current state produces no item.
                ProposableTuningControl control = tuningState.FirstOrDefault(v => v.ControlId == originalControl.ControlId);

                if (control != null)
                {
                    // Settable is copied into the snapshot but not compared. A rule that changes
                    // only Settable, such as the Sandybridge lock rules, yields no DependencyItem
                    // for that control.
                    if (control.Proposed != originalControl.Proposed || control.Enabled != originalControl.Enabled)
                    {
                        result.Add(new DependencyItem { ControlId = control.ControlId, Value = control.Proposed, Enabled = control.Enabled });
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Copies the comparable properties of control into a new control.
        /// </summary>
        internal static ProposableTuningControl CopyComparableTuningControls(ProposableTuningControl control)
        {
            // The copy holds its own field values. That is what lets ResolveDependencies compare
            // before and after once the rules have changed the original objects.
            return new ProposableTuningControl
            {
                ControlId = control.ControlId,
                Default = control.Default,
                Proposed = control.Proposed,
                Enabled = control.Enabled,
                Settable = control.Settable,
            };
        }

        /// <summary>
        /// Set all tuning controls to enabled.
        /// </summary>
        /// <param name="tuningState"></param>
        internal static void SetAllEnabled(IEnumerable<ProposableTuningControl> tuningState)
        {
            // Enabled is reset to true, so a control disabled in a previous resolution becomes
            // writable again unless a rule disables it in this pass.
            foreach (var control in tuningState)
            {
                // Exclude real time memory tuning controls so that power user doesn't mess with customer but rather boot with a BIOS profile that has what the power user set
                if (!realTimeMemoryControls.Contains(control.ControlId))
                {
                    control.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Set a tuning control to the specified value and disable it so it will not be written.
        /// </summary>
        /// <param name="tuningState"></param>
        /// <param name="controlId">Control to set</param>
        /// <param name="newValue">Value to set to</param>
        internal static void SetDisabled(IEnumerable<ProposableTuningControl> tuningState, uint controlId, decimal newValue)
        {
            // A missing control id is ignored, which lets rules name controls that a given
            // platform does not expose.
            ProposableTuningControl control = tuningState.FirstOrDefault(v => v.ControlId == controlId);
            if (control != null)
            {
                control.Proposed = newValue;
                control.Enabled = false;
            }
        }

        /// <summary>
        /// Set tuning controls to default and disable them so they will not be written.
        /// </summary>
        /// <param name="tuningState"></param>
        /// <param name="controlIds">Controls to set</param>
        internal static void SetDisabledDefault(IEnumerable<ProposableTuningControl> tuningState, IEnumerable<uint> controlIds)
        {
            // Each id goes through the single-id overload, so any id missing from tuningState is
            // skipped without affecting the others.
            foreach (var controlId in controlIds)
            {
                SetDisabledDefault(tuningState, controlId);
            }
        }

        /// <summary>
        /// Set a tuning control to default and disable it so it will not be written.
        /// </summary>
        /// <param name="tuningState"></param>
        /// <param name="controlId">Control to set</param>
        internal static void SetDisabledDefault(IEnumerable<ProposableTuningControl> tuningState, uint controlId)
        {
            ProposableTuningControl control = tuningState.FirstOrDefault(v => v.ControlId == controlId);
            if (control != null)
            {
                // Any user value for the control is discarded. With Enabled false, the control is
                // reported as disabled at its default.
                control.Proposed = control.Default;
                control.Enabled = false;
            }
        }

        /// <summary>
        /// Populates the ratio array from the tuning controls.
        /// </summary>
        /// <param name="tuningState"></param>
        internal static decimal[] PopulateRatioArray(IEnumerable<ProposableTuningControl> tuningState)
        {
            // Collects the proposed values of the trimmed active-core ratio controls in order,
            // stopping at the first id not present in tuningState. With 8 ids and only the first 6
            // present, the result has 6 entries. A missing first id gives an empty array, which
            // TurboRatios treats as nothing to do.
            decimal[] ratioArray = new decimal[turboCoreRatios.Length];
            int ratioCount = 0;

            for (ratioCount = 0; ratioCount < turboCoreRatios.Length; ratioCount++)
            {
                ProposableTuningControl ratio = tuningState.FirstOrDefault(v => v.ControlId == turboCoreRatios[ratioCount]);
                if (ratio == null)
                {
                    break;
                }

                ratioArray[ratioCount] = ratio.Proposed;
            }

            // Copies out only the filled prefix, so the returned length equals the number of
            // ratios found.
            decimal[] newArray = new decimal[ratioCount];
            Array.Copy(ratioArray, newArray, ratioCount);
            return newArray;
        }

        internal static void ProposeRatioArray(IEnumerable<ProposableTuningControl> tuningState, decimal[] ratioArray)
        {
            // Writes ratioArray[i] to the control at turboCoreRatios[i], so the array must be in
            // the order PopulateRatioArray produced. A value not in SupportedValues becomes the
            // largest supported value, not the nearest: with supported 40 to 45, both 47 and 38
            // become 45.
            for (int i = 0; i < ratioArray.Length; i++)
            {
                ProposableTuningControl currentControl = tuningState.FirstOrDefault(v => v.ControlId == turboCoreRatios[i]);
                if (currentControl != null)
                {
                    List<decimal> supportedValues = currentControl.SupportedValues.ToList();
                    if (supportedValues != null)
                    {
                        if (supportedValues.Contains(ratioArray[i]))
                        {
                            currentControl.Proposed = ratioArray[i];
                        }
                        else
                        {
                            currentControl.Proposed = supportedValues.Max();
                        }
                    }
                }
            }
        }

        internal static void ProposeRatioArrayRebootProperty(IEnumerable<ProposableTuningControl> tuningState, decimal[] ratioArray)
        {
            // Sets RebootRequired when a ratio's proposed value exceeds its value at boot, and
            // clears it otherwise. With AtBoot 45, Proposed 47 sets it and Proposed 45 clears it.
            // Only the array's length is used, not its contents.
            for (int i = 0; i < ratioArray.Length; i++)
            {
                ProposableTuningControl currentControl = tuningState.FirstOrDefault(v => v.ControlId == turboCoreRatios[i]);
                if (currentControl != null)
                {
                    if (currentControl.Proposed > currentControl.AtBoot)
                    {
                        currentControl.RebootRequired = true;
                    }
                    else
                    {
                        currentControl.RebootRequired = false;
                    }
                }
            }
        }

        /// <summary>
        /// Ensures the ratio array has ratios that are in descending order. 
        /// </summary>
        /// <param name="ratioArray">An array of ratios.</param> 
        /// <param name="lowestProposed">The lowest proposed index</param>
        internal static bool EnforceRatioArray(decimal[] ratioArray, uint lowestProposed)
        {
            // Don't do anything if there aren't enough items in the array.
            if (ratioArray.Length < 2)
            {
                return false;
            }

            // Makes the array non-increasing while holding the value at lowestProposed fixed. The
            // first loop raises earlier entries that are below their right neighbour; the second
            // lowers later entries that exceed their left neighbour. With lowestProposed 1, [45,
            // 46, 44, 47] becomes [46, 46, 44, 44] and the method returns true.
            bool perturbed = false;

            // Bring all the bins greater than or equal to the lowest proposed bin down to the lower bins.
            // Start at the lowest proposed bin so that the proposal is respected.
            for (uint i = lowestProposed; i > 0; i--)
            {
                if (ratioArray[i - 1] < ratioArray[i])
                {
                    ratioArray[i - 1] = ratioArray[i];
                    perturbed = true;
                }
            }

            // Bring all the bins lower than the lowest proposed bin down to the higher bins.
            // Start at the lowest proposed bin so that the proposal is respected.
            for (uint i = lowestProposed; i < ratioArray.Length - 1; i++)
            {
                if (ratioArray[i + 1] > ratioArray[i])
                {
                    ratioArray[i + 1] = ratioArray[i];
                    perturbed = true;
                }
            }

            // Tells the caller whether any entry moved. TurboRatios writes the array back only
            // when this is true.
            return perturbed;
        }

        internal static void PerCoreRatiosAffectActiveCoreRatios(IEnumerable<ProposableTuningControl> tuningState, IEnumerable<TuningProposal> tuningProposal, IPlatformInformation platformInfo, IOcMailboxAccess mailboxReader)
        {
            // Acts only when per-core or favored-core ratios are supported and at least one
            // per-core ratio limit is in the proposal.
            if (!platformInfo.ProcessorConstants.SupportsPerCoreRatios && !platformInfo.ProcessorConstants.SupportsFavoredCoreRatio)
            {
                return;
            }

            IEnumerable<TuningProposal> perCoreProposals = tuningProposal.Where(tp => ControlIdHelper.ProcessorCoreRatioLimit.Contains(tp.ControlId));
            if (perCoreProposals.Count() == 0)
            {
                return;
            }

            Dictionary<uint, decimal> activeCoreRatioResolution = new Dictionary<uint, decimal>();
            // This takes the highest per-core ratio, combining proposed per-core
            // values with the current values of per-core controls not being proposed. Every
            // active-core ratio is then driven to it. Example: per-core values 45, 47 and 46 set
            // all active-core ratios to 47, snapped down to each control's supported values.
            decimal maximumCoreRatio = perCoreProposals.Select(tp => tp.ProposedValue)
                .Concat(tuningState.Where(ptc => ControlIdHelper.ProcessorCoreRatioLimit.Contains(ptc.ControlId) && !tuningProposal.Select(tp => tp.ControlId).Contains(ptc.ControlId)).Select(ptc => ptc.Proposed))
                .Max();

            // Filters by the full CoreMaxTurboRatio list rather than the trimmed turboCoreRatios.
            // Every active-core ratio control present in tuningState gets the same target,
            // including ids beyond the physical core count.
            foreach (ProposableTuningControl ratio in tuningState.Where(ptc => ControlIdHelper.CoreMaxTurboRatio.Contains(ptc.ControlId)))
            {
                activeCoreRatioResolution[ratio.ControlId] = maximumCoreRatio;
            }

            // With respectUserTuningProposals true, an active-core ratio that is itself proposed
            // keeps the user's value. The rest are snapped down to their supported values.
            ApplyDependencyResolution(tuningState, tuningProposal.Select(x => x.ControlId), activeCoreRatioResolution, true);
        }

        internal static void PackageModeVoltageAffectsPerCoreVoltage(IEnumerable<ProposableTuningControl> tuningState, IEnumerable<TuningProposal> tuningProposal, IPlatformInformation platformInfo, IOcMailboxAccess mailboxReader)
        {
            // Needs per-core voltage support. Copies the package-level mode, offset and override
            // values down to every per-core control of the same kind.
            if (!platformInfo.ProcessorConstants.SupportsPerCoreVoltage)
            {
                return;
            }

            // Check that per core voltage mode, offset or override are going to be proposed.
            TuningProposal modeProposal = tuningProposal.FirstOrDefault(x => x.ControlId == (uint)TuningControlId.PackageCoreVoltageMode);
            TuningProposal offsetProposal = tuningProposal.FirstOrDefault(x => x.ControlId == (uint)TuningControlId.PackageCoreVoltageOffset);
            TuningProposal overrideProposal = tuningProposal.FirstOrDefault(x => x.ControlId == (uint)TuningControlId.PackageCoreVoltageOverride);
            // A zero sum of the three proposal ControlIds is taken to mean no package voltage
            // proposal is present, and the rule stops.
            if ((modeProposal.ControlId + offsetProposal.ControlId + overrideProposal.ControlId) == 0)
            {
                return;
            }

            // The values copied come from the package controls' current Proposed values in
            // tuningState, not from the proposal entries. Each kind is copied only when it is not
            // TuningControlUndefinedValue.
            Dictionary<uint, decimal> controlResolution = new Dictionary<uint, decimal>();

            // Check each if value is being proposed and generate a resolution dictionary.
            ProposableTuningControl packageVoltageMode = tuningState.FirstOrDefault(x => x.ControlId == (uint)TuningControlId.PackageCoreVoltageMode);
            ProposableTuningControl packageVoltageOffset = tuningState.FirstOrDefault(x => x.ControlId == (uint)TuningControlId.PackageCoreVoltageOffset);
            ProposableTuningControl packageVoltageOverride = tuningState.FirstOrDefault(x => x.ControlId == (uint)TuningControlId.PackageCoreVoltageOverride);

            // Check if per-core voltage mode is being proposed.
            decimal perCoreVoltageModeProposal = packageVoltageMode.Proposed;
            if (!perCoreVoltageModeProposal.Equals(Constants.TuningControlUndefinedValue))
            {
                Log.LogInformation("Per-Core Mode proposed to: {0}", packageVoltageMode.Proposed);
                foreach (ProposableTuningControl control in tuningState.Where(x => ControlIdHelper.ProcessorCoreVoltageMode.Contains(x.ControlId)))
                {
                    controlResolution[control.ControlId] = packageVoltageMode.Proposed;
                }
            }

            // Check if per-core voltage offset is being proposed.
            decimal perCoreVoltageOffsetProposal = packageVoltageOffset.Proposed;
            if (!perCoreVoltageOffsetProposal.Equals(Constants.TuningControlUndefinedValue))
            {
                Log.LogInformation("Per-Core Offs proposed to: {0}", packageVoltageOffset.Proposed);
                foreach (ProposableTuningControl control in tuningState.Where(x => ControlIdHelper.ProcessorCoreVoltageOffset.Contains(x.ControlId)))
                {
                    // Package offsets are divided by 1000 and rounded to three decimals for the
                    // per-core controls, so a package offset of -50 becomes -0.05 on every core.
                    // PerCoreVoltageAffectsPackageModeVoltage multiplies by 1000 for the opposite
                    // direction.
                    controlResolution[control.ControlId] = Math.Round(packageVoltageOffset.Proposed / 1000, 3);
                }
            }

            // Check if per-core voltage override is being proposed.
            decimal perCoreOverrideVoltageProposal = packageVoltageOverride.Proposed;
            if (!perCoreOverrideVoltageProposal.Equals(Constants.TuningControlUndefinedValue))
            {
                Log.LogInformation("Per-Core Over proposed to: {0}", packageVoltageOverride.Proposed);
                foreach (ProposableTuningControl control in tuningState.Where(x => ControlIdHelper.ProcessorCoreVoltageOverride.Contains(x.ControlId)))
                {
                    controlResolution[control.ControlId] = packageVoltageOverride.Proposed;
                }
            }

            // Apply the control resolution.
            ApplyDependencyResolution(tuningState, tuningProposal.Select(x => x.ControlId), controlResolution, true);
        }

        internal static void ApplyDependencyResolution(IEnumerable<ProposableTuningControl> tuningState, IEnumerable<uint> tuningProposalIds, Dictionary<uint, decimal> resolutionValues, bool respectUserTuningProposals = true)
        {
            // A wanted value is skipped when its control is itself proposed and
            // respectUserTuningProposals is true, or when the control is absent. Otherwise it is
            // snapped: at or below the smallest supported value it becomes that smallest value,
            // else the largest supported value not above it. With supported 40, 42 and 44, 43
            // becomes 42, 39 becomes 40 and 50 becomes 44.
            foreach (var resolution in resolutionValues)
            {
                if (tuningProposalIds.Contains(resolution.Key) && respectUserTuningProposals)
                {
                    Log.LogInformation("Rejecting dependency proposal {0} : {1} because {0} is already being proposed.", resolution.Key, resolution.Value);
                    continue;
                }

                ProposableTuningControl control = tuningState.FirstOrDefault(tc => tc.ControlId == resolution.Key);
                if (control != null)
                {
                    Log.LogInformation("Apply dependency proposal {0} : {1}", resolution.Key, resolution.Value);

                    decimal resolvedValue;
                    decimal minimumSupportedValue = control.SupportedValues.Min();

                    // If below min supported value, use the min supported value.
                    if (resolution.Value <= minimumSupportedValue)
                    {
                        resolvedValue = minimumSupportedValue;
                    }
                    else
                    {
                        // Otherwise get the nearest supported value
                        resolvedValue = control.SupportedValues.Where(x => x <= resolution.Value).Max();
                    }

                    if (!resolvedValue.Equals(resolution.Value))
                    {
                        Log.LogInformation("Value adjusted to {0}", resolvedValue);
                    }

                    // Only Proposed is written. A control an earlier rule disabled keeps its
                    // disabled flag while taking the new value.
                    control.Proposed = resolvedValue;
                }
                else
                {
                    Log.LogInformation("Rejecting dependency proposal {0} : {1} because {0} is null.", resolution.Key, resolution.Value);
                }

            }
        }

        internal static void PerCoreVoltageAffectsPackageModeVoltage(IEnumerable<ProposableTuningControl> tuningState, IEnumerable<TuningProposal> tuningProposal, IPlatformInformation platformInfo, IOcMailboxAccess mailboxReader)
        {
            // Reverse of PackageModeVoltageAffectsPerCoreVoltage. When any per-core voltage mode,
            // offset or override is proposed, each package control takes the per-core value all
            // cores share. If the per-core values of that kind differ, it takes
            // TuningControlUndefinedValue.
            if (!platformInfo.ProcessorConstants.SupportsPerCoreVoltage)
            {
                return;
            }

            IEnumerable<uint> perCoreControlIds = ControlIdHelper.ProcessorCoreVoltageMode
                .Concat(ControlIdHelper.ProcessorCoreVoltageOffset)
                .Concat(ControlIdHelper.ProcessorCoreVoltageOverride);

            bool perCoreVoltageModeBeingProposed = tuningProposal.Contains(x => perCoreControlIds.Contains(x.ControlId));
            if (!perCoreVoltageModeBeingProposed)
            {
                return;
            }

            Dictionary<uint, decimal> controlResolution = new Dictionary<uint, decimal>();

            // Check if all per core voltage are the same and set package mode to that value.
            // Voltage mode.
            IEnumerable<decimal> perCoreVoltageModeProposals = tuningState.Where(x => ControlIdHelper.ProcessorCoreVoltageMode.Contains(x.ControlId)).Select(x => x.Proposed).Distinct();
            // Distinct collapses equal per-core values, so exactly one distinct value means all
            // cores agree. Per-core modes 1, 1, 1 give 1, while 1, 0, 1 give the undefined value.
            // Having no per-core controls at all also gives the undefined value.
            decimal voltageMode = perCoreVoltageModeProposals.Count() == 1 ? perCoreVoltageModeProposals.First() : Constants.TuningControlUndefinedValue;
            ProposableTuningControl voltageModeControl = tuningState.FirstOrDefault(x => x.ControlId == (uint)TuningControlId.PackageCoreVoltageMode);
            if (voltageModeControl != null)
            {
                controlResolution[voltageModeControl.ControlId] = voltageMode;
                // The log shows the package control's value before resolution, because
                // ApplyDependencyResolution has not run yet.
                Log.LogInformation("Package Mode proposed to: {0}", voltageModeControl.Proposed);
            }

            // Voltage offset.
            IEnumerable<decimal> perCoreVoltageOffsetProposals = tuningState.Where(x => ControlIdHelper.ProcessorCoreVoltageOffset.Contains(x.ControlId)).Select(x => x.Proposed).Distinct();
            // Per-core offsets are scaled by 1000 back to package units, so all cores at -0.05
            // give a package offset of -50.
            decimal voltageOffset = perCoreVoltageOffsetProposals.Count() == 1 ? (perCoreVoltageOffsetProposals.First() * 1000) : Constants.TuningControlUndefinedValue;
            ProposableTuningControl voltageOffsetControl = tuningState.FirstOrDefault(x => x.ControlId == (uint)TuningControlId.PackageCoreVoltageOffset);
            if (voltageOffsetControl != null)
            {
                controlResolution[voltageOffsetControl.ControlId] = voltageOffset;
                Log.LogInformation("Package Offs proposed to: {0}", voltageOffsetControl.Proposed);
            }

            // Voltage override.
            IEnumerable<decimal> perCoreVoltageOverrideProposals = tuningState.Where(x => ControlIdHelper.ProcessorCoreVoltageOverride.Contains(x.ControlId)).Select(x => x.Proposed).Distinct();
            decimal voltageOverride = perCoreVoltageOverrideProposals.Count() == 1 ? perCoreVoltageOverrideProposals.First() : Constants.TuningControlUndefinedValue;
            ProposableTuningControl voltageOverrideControl = tuningState.FirstOrDefault(x => x.ControlId == (uint)TuningControlId.PackageCoreVoltageOverride);
            if (voltageOverrideControl != null)
            {
                controlResolution[voltageOverrideControl.ControlId] = voltageOverride;
                Log.LogInformation("Package Over proposed to: {0}", voltageOverrideControl.Proposed);
            }

            // Package controls that are themselves proposed keep their proposed values. Like any
            // other value, the undefined value is snapped to a supported value.
            ApplyDependencyResolution(tuningState, tuningProposal.Select(x => x.ControlId), controlResolution, true);
        }

        internal static void PutActiveCoreRatiosInToBuckets(IEnumerable<ProposableTuningControl> tuningState, IEnumerable<TuningProposal> tuningProposal, IPlatformInformation platformInfo, IOcMailboxAccess mailboxReader)
        {
            // Applies only to server parts of the CometlakeProcessor family or later. It also
            // requires a per-core limit, an active-core ratio or
            // PackageForceSyncHTFreqRatiosToPackageMode to be in the proposal.
            if (!(platformInfo.ProcessorConstants.IsServer && platformInfo.ProcessorFamily >= ProcessorFamily.CometlakeProcessor))
            {
                return;
            }

            if (!tuningProposal.Contains(x => ControlIdHelper.ProcessorCoreRatioLimit.Contains(x.ControlId) || ControlIdHelper.CoreMaxTurboRatio.Contains(x.ControlId) || (uint)TuningControlId.PackageForceSyncHTFreqRatiosToPackageMode == x.ControlId))
            {
                return;
            }

            try {
                // Get the active core ratios.
                List<decimal> activeCoreRatios = new List<decimal>();
                // Reads the current proposed values of the trimmed active-core ratios in order. A
                // missing control throws here; the catch below logs it and the rule ends without
                // applying anything.
                foreach (uint control in turboCoreRatios)
                {
                    ProposableTuningControl proposal = tuningState.FirstOrDefault(v => v.ControlId == control);
                    activeCoreRatios.Add(proposal.Proposed);
                }

                // Note: calculating bins based upon a "power" of 2 method:
                // In the lowest case, 2 active core turbo ratios, the offset bins (counting from 0) will be [0, 255, 255, 255, 255, 255, 255, 255, 2], number of unique ratios = 1
                // In the case of 4 active core turbo ratios, the offset bins (counting from 0) will be: [0, 1, 3, 3, 3, 3, 3, 3, 4], number of unique ratios = 2
                // In the case of 8 active core turbo ratios, the offset bins (counting from 0) will be: [0, 1, 2, 3, 5, 5, 5, 5, 8], number of unique ratios = 4
                // In the case of 16 active core turbo ratios, the offset bins (counting from 0) will be: [0, 1, 2, 3, 4, 5, 6, 7, 16], number of unique ratios = 8

                int numberofCpuCores = (int)platformInfo.NumPhysicalCpuCores;
                // binOffsetValue[k] is the last core number (counting from 1) of bin k. Each point
                // where adjacent ratios differ closes a bin at that core number, and the last bin
                // closes at the core count. With 4 cores and ratios 50, 50, 48, 48, the change at
                // i = 2 gives [2, 4, 255, ...]: cores 1-2 form bin 1 and cores 3-4 form bin 2.
                int[] binOffsetValue = new int[10] { 1, byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue };
                int position = 0;
                // At most seven change points are recorded. On the seventh, the eighth bin closes
                // at the core count, so any later changes fold into that last bin.
                for (int i = 1; i <= numberofCpuCores - 1; i++)
                {
                    if (activeCoreRatios[i - 1] != activeCoreRatios[i])
                    {
                        binOffsetValue[position] = i;
                        position++;

                        // if determined we passed the last bin, set the binOffsetValue to the max number of CPU cores and break out of the method
                        if (position == 7)
                        {
                            binOffsetValue[position] = numberofCpuCores;
                            break;
                        }
                    }
                }

                // Closes the bin after the last change at the core count. With no changes at all,
                // bin 0 becomes the core count and every core lands in one bin.
                binOffsetValue[position] = numberofCpuCores;

                // Get the unique ratios from the list of active cores.  This is not a 1:1 between the active core ratio and the bin, rather the # of unique active core
                // ratios should equal the # of bins.

                List<decimal> filteredList = new List<decimal>();
                // filteredList keeps one entry per run of equal adjacent ratios, in order, so
                // entry k is the ratio for bin k+1. For example, 50, 50, 48, 48 gives 50, 48.
                // Equal values in separate runs, such as 50, 48, 50, appear twice.
                for (int i = 0; i < activeCoreRatios.Count; i++)
                {
                    if (i == 0)
                    {
                        filteredList.Add(activeCoreRatios[i]);
                    }
                    else
                    {
                        if (activeCoreRatios[i - 1] != activeCoreRatios[i])
                        {
                            filteredList.Add(activeCoreRatios[i]);
                        }
                    }
                }


                // Put the list of filtered ratios into the new bins
                Dictionary<uint, decimal> bucketResolution = new Dictionary<uint, decimal>();
                // Walks cores 1 up to the core count. Each core in a bin gets that bin's ratio,
                // snapped down to its control's supported values. firstCpu carries over, so each
                // bin starts after the previous one ends. In the 50, 50, 48, 48 example, cores 1-2
                // get 50, cores 3-4 get 48, and bin 3 stops because firstCpu exceeds 4.
                int firstCpu = 1;
                for (int bin = 1; bin <= 8; bin++)
                {
                    if (firstCpu > platformInfo.NumPhysicalCpuCores)
                    {
                        break;
                    }

                    // Starting with the first CPU core, assign the TCMAXRATIO according to the max supportedvalue of filteredList
                    for (int cpu = firstCpu; cpu <= binOffsetValue[bin - 1]; cpu++)
                    {
                        uint controlId = ControlIdHelper.CoreMaxTurboRatio[cpu - 1];
                        ProposableTuningControl control = tuningState.FirstOrDefault(v => v.ControlId == controlId);
                        // The value is already snapped here. The apply below passes
                        // respectUserTuningProposals false, so these bucket values replace
                        // active-core ratios even when the user proposed them. This rule runs last
                        // in the list, so no later rule changes them.
                        bucketResolution[controlId] = control.SupportedValues.Where(v => v <= filteredList[bin - 1]).Max();
                        firstCpu++;
                    }
                }

                // Apply dependency resolution.
                ApplyDependencyResolution(tuningState, tuningProposal.Select(x => x.ControlId), bucketResolution, false);
            }
            catch (Exception e)
            {
                // Any exception, such as a missing control or an index past the end of a list, is
                // logged. Resolution continues with whatever the rule had written before the
                // exception.
                BravaRex.Common.Log.LogInformation("Error while TRL dependency" + e.Message);

            }
        }

        internal static void ActiveCoreRatiosAffectPerCoreRatios(IEnumerable<ProposableTuningControl> tuningState, IEnumerable<TuningProposal> tuningProposal, IPlatformInformation platformInfo, IOcMailboxAccess mailboxReader)
        {
            if (!platformInfo.ProcessorConstants.SupportsPerCoreRatios && !platformInfo.ProcessorConstants.SupportsFavoredCoreRatio)
            {
                return;
            }

            Dictionary<uint, decimal> resolutionControl = new Dictionary<uint, decimal>();

            // Check if active core ratios were changed.
            bool activeRatiosChanged = false;
            // Looks for any proposed active-core ratio whose value differs from the control's
            // Active value or whose control is missing. Proposals that only restate the active
            // value do not count.
            foreach (TuningProposal proposal in tuningProposal)
            {
                if (ControlIdHelper.CoreMaxTurboRatio.Contains(proposal.ControlId))
                {
                    ProposableTuningControl control = tuningState.FirstOrDefault(ts => ts.ControlId == proposal.ControlId);
                    if (control != null && control.Active.Equals(proposal.ProposedValue))
                    {
                        continue;
                    }

                    activeRatiosChanged = true;
                    break;
                }
            }

            // If active core ratios were changed perform the resolution.
            if (activeRatiosChanged)
            {
                // Active core1 ratio is the ceiling for the per core ratios.
                ProposableTuningControl coreOneTurboRatio = tuningState.FirstOrDefault(v => v.ControlId == ControlIdHelper.CoreMaxTurboRatio[0]);
                // The first active-core ratio's proposed value becomes the floor for the per-core
                // limits of the first NumPhysicalCpuCores cores. Each limit below it is raised to
                // the largest supported value not above it. With active core 1 at 50 and a
                // per-core limit at 47 whose supported values end at 48, the limit becomes 48.
                if (coreOneTurboRatio != null)
                {
                    decimal activeCore1Value = coreOneTurboRatio.Proposed;

                    // Adjust all per core ratios that are below the active core 1 limit.
                    foreach (uint perCoreId in ControlIdHelper.ProcessorCoreRatioLimit.Take((int)platformInfo.NumPhysicalCpuCores))
                    {
                        ProposableTuningControl control = tuningState.FirstOrDefault(v => v.ControlId == perCoreId);
                        // Per-core limits already at or above the first active ratio are left
                        // alone.
                        if (control.Proposed < activeCore1Value)
                        {
                            resolutionControl[control.ControlId] = control.SupportedValues.Where(v => v <= activeCore1Value).Max();
                        }
                    }
                }
            }

            // Also called when nothing changed; the dictionary is then empty and no control is
            // touched. Per-core limits that are themselves proposed keep the user's value.
            ApplyDependencyResolution(tuningState, tuningProposal.Select(x => x.ControlId), resolutionControl, true);
        }


        internal static void ActiveCoreRatiosAffectNoviceTuning(IEnumerable<ProposableTuningControl> tuningState, IEnumerable<TuningProposal> tuningProposal, IPlatformInformation platformInfo, IOcMailboxAccess mailboxReader)
        {
            // Runs on every resolution. AGTActiveCoreOverclockFrequencyRatio is set to the lowest
            // proposed active-core ratio (active ratios 50, 49, 47 give 47) unless it is itself
            // proposed.
            Dictionary<uint, decimal> resolutionControl = new Dictionary<uint, decimal>();

            // Minimum TRL value is adjusting star
            IEnumerable<decimal> activeCores = tuningState
                .Where(tc => ControlIdHelper.CoreMaxTurboRatio.Contains(tc.ControlId))
                .Select(tc => tc.Proposed);

            if (activeCores.Count() > 0)
            {
                decimal minimumCoreRatio = activeCores.Min();
                resolutionControl[(uint)TuningControlId.AGTActiveCoreOverclockFrequencyRatio] = minimumCoreRatio;
                ApplyDependencyResolution(tuningState, tuningProposal.Select(x => x.ControlId), resolutionControl, true);
            }
        }

        internal static void HaswellSvidControlDisable(IEnumerable<ProposableTuningControl> tuningState, IEnumerable<TuningProposal> tuningProposal, IPlatformInformation platformInfo, IOcMailboxAccess mailboxReader)
        {
            // When the SVID control is proposed as 0, VMode is locked at its default.
            ProposableTuningControl haswellSvidCntrl = tuningState.FirstOrDefault(v => v.ControlId == ControlIdHelper.SvidCtrl);
                       
            if (haswellSvidCntrl != null)
            {
                     
                if (haswellSvidCntrl.Proposed.Equals(DisabledValue))
                {
                    // Disable Vmode when the SVID control is set to false.
                    SetDisabledDefault(tuningState, ControlIdHelper.VMode);
                }
            }
        }

        internal static void HaswellVoltageDefaultMode(IEnumerable<ProposableTuningControl> tuningState, IEnumerable<TuningProposal> tuningProposal, IPlatformInformation platformInfo, IOcMailboxAccess mailboxReader)
        {
            // Acts from HaswellProcessor on. Per domain, targetControl is the *VoltageMode control
            // and modeControl is the *VoltageOverride control, going by the ids placed in
            // modeTargets.
            if (platformInfo.ProcessorFamily >= ProcessorFamily.HaswellProcessor)
            {
                var modeTargets = new[] { 
                    new { Domain = MailboxDomain.Core, Target = (uint)TuningControlId.CoreVoltageMode, Mode = (uint)TuningControlId.CoreVoltageOverride }, 
                    new { Domain = MailboxDomain.Gpu, Target = (uint)TuningControlId.GraphicsVoltageMode, Mode = (uint)TuningControlId.GraphicsVoltageOverride }, 
                    new { Domain = MailboxDomain.Ring, Target = (uint)TuningControlId.RingVoltageMode, Mode = (uint)TuningControlId.RingVoltageOverride }, 
                    new { Domain = MailboxDomain.SystemAgent, Target = (uint)TuningControlId.SystemAgentVoltageMode, Mode = (uint)TuningControlId.SystemAgentVoltageOverride } 
                };

                var fixedTargets = new[] { 
                    new { Domain = MailboxDomain.Core, Target = (uint)TuningControlId.CoreVoltageMode, Mode = (uint)TuningControlId.CoreVoltageTarget }, 
                    new { Domain = MailboxDomain.Gpu, Target = (uint)TuningControlId.GraphicsVoltageMode, Mode = (uint)TuningControlId.GraphicsVoltageTarget }, 
                    new { Domain = MailboxDomain.Ring, Target = (uint)TuningControlId.RingVoltageMode, Mode = (uint)TuningControlId.RingVoltageTarget }, 
                    new { Domain = MailboxDomain.SystemAgent, Target = (uint)TuningControlId.SystemAgentVoltageMode, Mode = (uint)TuningControlId.SystemAgentVoltageTarget } 
                };
                foreach (var item in modeTargets)
                {
                    ProposableTuningControl targetControl = tuningState.FirstOrDefault(v => v.ControlId == item.Target);
                    ProposableTuningControl modeControl = tuningState.FirstOrDefault(v => v.ControlId == item.Mode);
                    
                    // With overclocking off, both the override and the mode controls are locked at
                    // defaults unless the override is already waiting on a reboot.
                    if (modeControl != null && !(modeControl.RebootRequired) && (platformInfo.OverclockingIsEnabled ==false))
                    {
                      SetDisabledDefault(tuningState, item.Mode);
                      SetDisabledDefault(tuningState, item.Target);
                    }
                    else if (targetControl != null && modeControl != null)
                    {
                        // Adaptive mode.
                        if (targetControl.Proposed.Equals(DisabledValue))
                        {
                            // Mode 0 locks the override at 0 and disables it.
                            modeControl.Enabled = false;
                            modeControl.Proposed = DisabledValue;
                            SetDisabled(tuningState, item.Mode, modeControl.Proposed);
                        }
                        // Override/OC mode.
                        else if (targetControl.Proposed.Equals(EnabledValue) && !platformInfo.TurboIsEnabled)
                        {
                            // With mode 1 and turbo off, the override is locked at 1. SetDisabled
                            // clears the Enabled flag set just before, so the control ends
                            // disabled.
                            modeControl.Enabled = true;
                            SetDisabled(tuningState, item.Mode, EnabledValue);
                        }
                        else
                        {
                            // In every other case, the override is locked at 1 only when the
                            // constructor recorded the domain's ratio as locked. Otherwise it
                            // stays enabled with its proposed value.
                            Contract.Assert(domainRatioLocked.ContainsKey(item.Domain), "Domain ratio locked collection must contain a value for the provided domain");
                            
                            if (domainRatioLocked[item.Domain])
                            {
                                SetDisabled(tuningState, item.Mode, EnabledValue);
                            }              
                        }
                    }
                }

                // The per-domain voltage target controls follow the same reboot and overclocking
                // rule, whatever the mode value.
                foreach (var item in fixedTargets)
                {
                    ProposableTuningControl modeControl = tuningState.FirstOrDefault(v => v.ControlId == item.Mode);

                    if (modeControl != null && !(modeControl.RebootRequired) && (platformInfo.OverclockingIsEnabled ==false))
                    {
                      SetDisabledDefault(tuningState, item.Mode);
                    }
                }
            }
        }

        internal static void HaswellGraphicsRatioLimit(IEnumerable<ProposableTuningControl> tuningState, IEnumerable<TuningProposal> tuningProposal, IPlatformInformation platformInfo, IOcMailboxAccess mailboxReader)
        {
          // With overclocking off, the graphics voltage offset is locked at its default unless it
          // awaits a reboot. The graphics ratio limit is locked at its default whatever its reboot
          // state.
          ProposableTuningControl gpuVoltageOffsetControl = tuningState.FirstOrDefault(v => v.ControlId == (uint)TuningControlId.GraphicsVoltageOffset);

          ProposableTuningControl gpuRatio = tuningState.FirstOrDefault(v => v.ControlId == ControlIdHelper.GraphicsRatioLimit);

          if (gpuVoltageOffsetControl != null && !gpuVoltageOffsetControl.RebootRequired && (platformInfo.OverclockingIsEnabled ==false))
          {
            SetDisabledDefault(tuningState, gpuVoltageOffsetControl.ControlId);
          }

          if (gpuRatio != null && (platformInfo.OverclockingIsEnabled ==false))
          {
            SetDisabledDefault(tuningState, gpuRatio.ControlId);
          }

        }

        internal static void ConfigurableTdpEnable(IEnumerable<ProposableTuningControl> tuningState, IEnumerable<TuningProposal> tuningProposal, IPlatformInformation platformInfo, IOcMailboxAccess mailboxReader)
        {
            // When CtdpRatioOffset is proposed as 1, CtdpRatio and CtdpTdp are locked at their
            // defaults.
            ProposableTuningControl ctdpEnable = tuningState.FirstOrDefault(v => v.ControlId == ControlIdHelper.CtdpRatioOffset);
            if (ctdpEnable != null)
            {
                // Check if enabled.
                if (ctdpEnable.Proposed.Equals(EnabledValue))
                {
                    SetDisabledDefault(tuningState, ControlIdHelper.CtdpRatio);
                    SetDisabledDefault(tuningState, ControlIdHelper.CtdpTdp);
                }
            }
        }

        internal static void TurboVoltageOverride(IEnumerable<ProposableTuningControl> tuningState, IEnumerable<TuningProposal> tuningProposal, IPlatformInformation platformInfo, IOcMailboxAccess mailboxReader)
        {
            // A core voltage override proposed at anything other than its default locks
            // TurboLoadLine at its default.
            ProposableTuningControl coreOverride = tuningState.FirstOrDefault(v => v.ControlId == (uint)TuningControlId.CoreVoltageOverride);
            if (coreOverride != null)
            {
     
                // Check if override voltage is not default.
                if (!coreOverride.Proposed.Equals(coreOverride.Default))
                {
                    SetDisabledDefault(tuningState, ControlIdHelper.TurboLoadLine);
                }
            }
        }

        internal static void RefClockRatioEnable(IEnumerable<ProposableTuningControl> tuningState, IEnumerable<TuningProposal> tuningProposal, IPlatformInformation platformInfo, IOcMailboxAccess mailboxReader)
        {
            // This rule and RefClockRatioDisable split on whether RefClkRatioCtrl differs from its
            // default, so exactly one of them acts when the control exists. When it differs,
            // TurboLoadLine and CoreVoltageTarget are locked at defaults. A multiplier below 1 is
            // raised, and the core voltage override is re-enabled.
            uint[] disableRatioDependentItems = { ControlIdHelper.TurboLoadLine, (uint)TuningControlId.CoreVoltageTarget };
            ProposableTuningControl RefClockRatioControl = tuningState.FirstOrDefault(v => v.ControlId == (uint)TuningControlId.RefClkRatioCtrl);
            if (RefClockRatioControl != null)
            {
                if (!RefClockRatioControl.Proposed.Equals(RefClockRatioControl.Default))
                {
                    SetDisabledDefault(tuningState, disableRatioDependentItems);
                    ProposableTuningControl refClockMultiplier = tuningState.FirstOrDefault(v => v.ControlId == (uint)TuningControlId.RefClkMultiplier);
                    if (refClockMultiplier != null)
                    {
                        if (refClockMultiplier.Proposed < EnabledValue)
                        {
                            if (refClockMultiplier.SupportedValues != null)
                            {
                                refClockMultiplier.Enabled = true;
                                // FirstOrDefault follows the order of SupportedValues and yields 0
                                // when no supported value is at least 1.
                                refClockMultiplier.Proposed = refClockMultiplier.SupportedValues.FirstOrDefault(v => v >= EnabledValue);
                            }
                        }
                    }
                    ProposableTuningControl coreOverride = tuningState.FirstOrDefault(v => v.ControlId == (uint)TuningControlId.CoreVoltageOverride);
                    if (coreOverride != null)
                        coreOverride.Enabled = true;
                }
            }
            
        }

        internal static void RefClockRatioDisable(IEnumerable<ProposableTuningControl> tuningState, IEnumerable<TuningProposal> tuningProposal, IPlatformInformation platformInfo, IOcMailboxAccess mailboxReader)
        {
            // When RefClkRatioCtrl is at its default, RefClkMultiplier is locked at its default,
            // and TurboLoadLine and CoreVoltageTarget are marked enabled. Later rules such as
            // TurboEnable and TurboVoltageOverride can disable the load line again.
            uint[] disableRatioDependentItems = { ControlIdHelper.TurboLoadLine, (uint)TuningControlId.CoreVoltageTarget };
            ProposableTuningControl RefClockRatioControl = tuningState.FirstOrDefault(v => v.ControlId == (uint)TuningControlId.RefClkRatioCtrl);
            if (RefClockRatioControl != null)
            {
                if (RefClockRatioControl.Proposed.Equals(RefClockRatioControl.Default))
                {
                    SetDisabledDefault(tuningState, ControlIdHelper.RefClkMultiplier);
                    foreach (uint control in disableRatioDependentItems)
                    {
                        ProposableTuningControl dependentControl = tuningState.FirstOrDefault(v => v.ControlId == control);
                        if (dependentControl != null)
                        {
                            dependentControl.Enabled = true;
                        }
                    }
                }
            }
        }

        internal static bool IsKblG(IPlatformInformation platformInfo)
        {
            // Logs on every call. Returns true only for the KabylakeProcessor family with the
            // AgateCanyon model and platform id KblPlatFormIdG.
            BravaRex.Common.Log.LogInformation("ProcessorFamily {0} ProcessorModel {1}", platformInfo.ProcessorFamily.ToString(), platformInfo.ProcessorModel.ToString());
            if (platformInfo.ProcessorFamily == ProcessorFamily.KabylakeProcessor && platformInfo.ProcessorModel == ProcessorModel.AgateCanyon && platformInfo.ProcessorPlatformId == Constants.KblPlatFormIdG)
            {
                BravaRex.Common.Log.LogInformation("KBL-G platform");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Used when the memory clock ratio is proposed; it moves the multiplier into the range the
        /// base allows. At the 100 base, a multiplier below 14 becomes the smallest supported value
        /// of at least 14. At the 133 base, one above the limit becomes the largest supported value
        /// not above it. For example, ratio 1.0 with multiplier 12 and supported 10 to 30 gives 14.
        /// If no supported value qualifies, the multiplier is unchanged.
        /// </summary>
        internal static void ProposeValidMemoryMultiplier(ProposableTuningControl memoryClockRatioControl, ProposableTuningControl memoryMultiplierControl, IPlatformInformation platformInfo)
        {
            IEnumerable<decimal> acceptableValues = null;
            var maxMemoryMultiplierAt133 = IsKblG(platformInfo) ? HighestMultiplierAvailableAt133KblG : HighestMultiplierAvailableAt133;
            bool at100 = (memoryClockRatioControl.Proposed >= MemoryRatio100LowerTolerance) && (memoryClockRatioControl.Proposed <= MemoryRatio100UpperTolerance);
            bool at133 = (memoryClockRatioControl.Proposed >= MemoryRatio133LowerTolerance) && (memoryClockRatioControl.Proposed <= MemoryRatio133UpperTolerance);

            // Adjust multiplier if clock ratio is at base 100 and the proposed value of the multiplier is lower than what's available
            if (at100 && (memoryMultiplierControl.Proposed < LowestMultiplierAvailableAt100))
            {
                acceptableValues = memoryMultiplierControl.SupportedValues.Where(v => v >= LowestMultiplierAvailableAt100);
                if (acceptableValues.Any())
                {
                    memoryMultiplierControl.Proposed = acceptableValues.Min();
                }
            }
            // Adjust multiplier if clock ratio is gearing to 133 and the proposed value of the multiplier isn't supported at 133
            if (at133 && (memoryMultiplierControl.Proposed > maxMemoryMultiplierAt133))
            {
                acceptableValues = memoryMultiplierControl.SupportedValues.Where(v => v <= maxMemoryMultiplierAt133);
                if (acceptableValues.Any())
                {
                    memoryMultiplierControl.Proposed = acceptableValues.Max();
                }
            }
        }

        /// <summary>
        /// Used when the multiplier is proposed; it moves the clock ratio instead. A multiplier
        /// below 14 at the 100 base moves the ratio to the first supported value in the 133 range.
        /// One above the 133 limit at the 133 base moves it to the first supported value in the 100
        /// range. For example, ratio 1.33 with multiplier 24 and limit 20 picks the first supported
        /// ratio within 0.9 to 1.1.
        /// </summary>
        internal static void ProposeValidMemoryClockRatio(ProposableTuningControl memoryClockRatioControl, ProposableTuningControl memoryMultiplierControl, IPlatformInformation platformInfo)
        {
            IEnumerable<decimal> acceptableValues = Enumerable.Empty<decimal>();
            var maxMemoryMultiplierAt133 = IsKblG(platformInfo) ? HighestMultiplierAvailableAt133KblG : HighestMultiplierAvailableAt133;
            bool at100 = (memoryClockRatioControl.Proposed >= MemoryRatio100LowerTolerance) && (memoryClockRatioControl.Proposed <= MemoryRatio100UpperTolerance);
            bool at133 = (memoryClockRatioControl.Proposed >= MemoryRatio133LowerTolerance) && (memoryClockRatioControl.Proposed <= MemoryRatio133UpperTolerance);

            // Adjust clock ratio if the proposed value of the multiplier is lower than what's available at 100 Mhz
            if (at100 && (memoryMultiplierControl.Proposed < LowestMultiplierAvailableAt100))
            {
                // Adjust memory clock ratio to be in the range to where we can get a proper multiplier.
                acceptableValues = memoryClockRatioControl.SupportedValues.Where(v => v >= MemoryRatio133LowerTolerance && v <= MemoryRatio133UpperTolerance);
            }

            // Adjust clock ratio if the proposed value of the multiplier is higher than what's available at 133 Mhz
            if (at133 && (memoryMultiplierControl.Proposed > maxMemoryMultiplierAt133))
            {
                // Adjust memory clock ratio to be in the range to where we can get a proper multiplier.
                acceptableValues = memoryClockRatioControl.SupportedValues.Where(v => v >= MemoryRatio100LowerTolerance && v <= MemoryRatio100UpperTolerance);
            }

            // We can potentially set a new clock ratio
            if (acceptableValues.Any())
            {
                memoryClockRatioControl.Proposed = acceptableValues.First();
            }
        }

        internal static void MemoryMultiplierLimits(IEnumerable<ProposableTuningControl> tuningState, IEnumerable<TuningProposal> tuningProposal, IPlatformInformation platformInfo, IOcMailboxAccess mailboxReader)
        {
            // Needs both the MemoryRatio and IrmCurrentTimingIndex controls, and both must be
            // settable. If both are proposed, the multiplier is adjusted first and the ratio check
            // then sees the adjusted multiplier.
            ProposableTuningControl memoryClockRatioControl = tuningState.FirstOrDefault(v => v.ControlId == (uint)TuningControlId.MemoryRatio);
            ProposableTuningControl memoryMultiplierControl = tuningState.FirstOrDefault(v => v.ControlId == (uint)TuningControlId.IrmCurrentTimingIndex);

            if ((memoryMultiplierControl == null) || (memoryClockRatioControl == null))
            {
                return;
            }

            // Both these controls can't be changed simultaneously without some unexpected results
            if (!memoryMultiplierControl.Settable || !memoryClockRatioControl.Settable)
            {
                return;
            }

            if (tuningProposal.Any(v => v.ControlId == (uint)TuningControlId.MemoryRatio))
            {
                ProposeValidMemoryMultiplier(memoryClockRatioControl, memoryMultiplierControl, platformInfo);
            }

            if (tuningProposal.Any(v => v.ControlId == (uint)TuningControlId.IrmCurrentTimingIndex))
            {
                ProposeValidMemoryClockRatio(memoryClockRatioControl, memoryMultiplierControl, platformInfo);
            }
        }
        internal static void NehalemTdpEnable(IEnumerable<ProposableTuningControl> tuningState, IEnumerable<TuningProposal> tuningProposal, IPlatformInformation platformInfo, IOcMailboxAccess mailboxReader)
        {
            uint[] tdpControl = { (uint)TuningControlId.NehalemCpuTdp };
            // Decided only by the MSR value read at construction, never by a proposal.
            if (nhmTdpEnable == 0)
            {
                SetDisabledDefault(tuningState, tdpControl);
            }
        }

        internal static void NehalemTdcEnable(IEnumerable<ProposableTuningControl> tuningState, IEnumerable<TuningProposal> tuningProposal, IPlatformInformation platformInfo, IOcMailboxAccess mailboxReader)
        {
            uint[] disableTdcControl = { (uint)TuningControlId.NehalemCpuTdc };
            // When the TDC assert control exists, its proposed value alone decides: 0 disables
            // TDC. The MSR field is consulted only when that control is absent.
            ProposableTuningControl NehalemCpuTdcAssert = tuningState.FirstOrDefault(v => v.ControlId == (uint)TuningControlId.NehalemCpuTdcAssert);
            bool disable = false;
            if (NehalemCpuTdcAssert != null)
            {
                disable = NehalemCpuTdcAssert.Proposed.Equals(DisabledValue);
            }
            else
            if (nhmTdcEnable == 0)
            {
                disable = true;
            }
            if (disable)
            {
                SetDisabledDefault(tuningState, disableTdcControl);
            }
        }
        internal static void SandybridgeGfxCoreLock(IEnumerable<ProposableTuningControl> tuningState, IEnumerable<TuningProposal> tuningProposal, IPlatformInformation platformInfo, IOcMailboxAccess mailboxReader)
        {
            uint[] disableGfxControl = { (uint)TuningControlId.SandybridgeGfxMaxOverclockRatio,
                                         (uint)TuningControlId.SandybridgeGfxMinOverclockRatio };
            // With the MSR override control present, the lock counts as resolved when its Active
            // value is 1. Without it, a nonzero lock value locks the graphics min and max
            // overclock ratios at defaults. The placeholder 2 used when there is no integrated
            // graphics counts as nonzero.
            ProposableTuningControl sandybridgeGfxMSROverride = tuningState.FirstOrDefault(v => v.ControlId == (uint)TuningControlId.SandybridgeGfxMSROverride);
            bool dependencyResolved = false;
            if (sandybridgeGfxMSROverride != null)
            {
                dependencyResolved = sandybridgeGfxMSROverride.Active.Equals(EnabledValue);
            }
            else if (coreGfxTdpLockValue > 0)
            {
                dependencyResolved = true;
                SetDisabledDefault(tuningState, disableGfxControl);
            }
            // If multi-control ID is resolved, we need to let it settable ONLY IF it was not locked and fully readonly 
            if (dependencyResolved && sandybridgeGfxMSROverride != null)
            {
                // If either graphics overclock ratio is proposed away from its active value, the
                // override is proposed as 0, made settable, and the rule stops. If none differ,
                // Settable is left as it was. When the lock is not resolved, the override is made
                // not settable.
                foreach (uint control in disableGfxControl)
                {
                    ProposableTuningControl gfxControl = tuningState.FirstOrDefault(v => v.ControlId == control);
                    if (gfxControl != null)
                    {
                        if (!gfxControl.Proposed.Equals(gfxControl.Active))
                        {
                            sandybridgeGfxMSROverride.Proposed = DisabledValue;
                            sandybridgeGfxMSROverride.Settable = true;
                            return;
                        }
                    }
                }
                
            }
            else if (sandybridgeGfxMSROverride != null) sandybridgeGfxMSROverride.Settable = false;
        }

        internal static void SandybridgeGfxCoreEnable(IEnumerable<ProposableTuningControl> tuningState, IEnumerable<TuningProposal> tuningProposal, IPlatformInformation platformInfo, IOcMailboxAccess mailboxReader)
        {
            // A graphics max overclock ratio proposed as 0 locks the min ratio at its default.
            uint[] gfxControl = { (uint)TuningControlId.SandybridgeGfxMinOverclockRatio };
            ProposableTuningControl graphicsOverclockingRatioMax = tuningState.FirstOrDefault(v => v.ControlId == (uint)TuningControlId.SandybridgeGfxMaxOverclockRatio);
            if (graphicsOverclockingRatioMax != null)
            {
                if (graphicsOverclockingRatioMax.Proposed.Equals(DisabledValue))
                {
                    SetDisabledDefault(tuningState, gfxControl);
                }
            }
        }


        /// <summary>
        /// Same scheme as SandybridgeGfxCoreLock, applied to the IA min and max overclock ratios.
        /// It is keyed on coreIaTdpLockValue, which is always read from the MSR.
        /// </summary>
        internal static void SandybridgeIACoreLock(IEnumerable<ProposableTuningControl> tuningState, IEnumerable<TuningProposal> tuningProposal, IPlatformInformation platformInfo, IOcMailboxAccess mailboxReader)
        {
            uint[] disableIaControl = { (uint)TuningControlId.SandybridgeIAMaxOverclockRatio,
                                         (uint)TuningControlId.SandybridgeIAMinOverclockRatio };
            ProposableTuningControl sandybridgeIAMSROverride = tuningState.FirstOrDefault(v => v.ControlId == (uint)TuningControlId.SandybridgeIAMSROverride);
            bool dependencyResolved = false;
            if (sandybridgeIAMSROverride != null)
            {
                dependencyResolved = sandybridgeIAMSROverride.Active.Equals(EnabledValue);
            }
            else if (coreIaTdpLockValue > 0)
            {
                dependencyResolved = true;
                SetDisabledDefault(tuningState, disableIaControl);
            }
            // If multi-control ID is resolved, we need to let it settable ONLY IF it was not locked and fully readonly 
            if (dependencyResolved && sandybridgeIAMSROverride != null)
            {
                foreach (uint control in disableIaControl)
                {
                    ProposableTuningControl iaControl = tuningState.FirstOrDefault(v => v.ControlId == control);
                    if (iaControl != null)
                    {
                        if (!iaControl.Proposed.Equals(iaControl.Active))
                        {
                            sandybridgeIAMSROverride.Proposed = DisabledValue;
                            sandybridgeIAMSROverride.Settable = true;
                            return;
                        }
                    }
                }
            }
            else if (sandybridgeIAMSROverride != null) sandybridgeIAMSROverride.Settable = false;
        }

        internal static void SandybridgeIACoreEnable(IEnumerable<ProposableTuningControl> tuningState, IEnumerable<TuningProposal> tuningProposal, IPlatformInformation platformInfo, IOcMailboxAccess mailboxReader)
        {
            // An IA max overclock ratio proposed as 0 locks the IA min ratio at its default.
            uint[] iaControl = { (uint)TuningControlId.SandybridgeIAMinOverclockRatio };

            ProposableTuningControl iaMaxOcRatio = tuningState.FirstOrDefault(v => v.ControlId == (uint)TuningControlId.SandybridgeIAMaxOverclockRatio);
            if (iaMaxOcRatio != null)
            {
                if (iaMaxOcRatio.Proposed.Equals(DisabledValue))
                {
                    SetDisabledDefault(tuningState, iaControl);
                }
            }

        }

        /// <summary>
        /// Acts when either package power limit is proposed and keeps PackageShortTdpLimit at or
        /// below PackageTdpLimit. packageShortPowerLimit holds PackageTdpLimit and
        /// packageExtendedPowerLimit holds PackageShortTdpLimit. If PackageTdpLimit is proposed or
        /// disabled, the short-term limit is lowered; otherwise PackageTdpLimit is raised. With
        /// PackageTdpLimit proposed at 90, a short limit of 120 and supported steps of 5, the short
        /// limit becomes 90.
        /// </summary>
        internal static void PackagePowerLimitValues(IEnumerable<ProposableTuningControl> tuningState, IEnumerable<TuningProposal> tuningProposal, IPlatformInformation platformInfo, IOcMailboxAccess mailboxReader)
        {
            if (tuningProposal.Contains(v => v.ControlId == (uint)TuningControlId.PackageTdpLimit) ||
               tuningProposal.Contains(v => v.ControlId == (uint)TuningControlId.PackageShortTdpLimit))
            {
                {
                    ProposableTuningControl packageShortPowerLimit = tuningState.FirstOrDefault(v => v.ControlId == (uint)TuningControlId.PackageTdpLimit);
                    ProposableTuningControl packageExtendedPowerLimit = tuningState.FirstOrDefault(v => v.ControlId == (uint)TuningControlId.PackageShortTdpLimit);
                    
                    if (packageShortPowerLimit != null && packageExtendedPowerLimit != null)
                    {
                        // When only the short-term limit is proposed, PackageTdpLimit becomes the
                        // first supported value at or above it. That depends on the order of
                        // SupportedValues, and gives 0 when none qualifies.
                        if (packageShortPowerLimit.Proposed < packageExtendedPowerLimit.Proposed)
                        {
                            if (tuningProposal.Contains(v => v.ControlId == (uint)TuningControlId.PackageTdpLimit) ||
                                packageShortPowerLimit.Enabled == false)
                            {
                                // Bring the extended power limit down to the short power limit.
                                packageExtendedPowerLimit.Proposed = packageExtendedPowerLimit.SupportedValues.Where(v => v <= packageShortPowerLimit.Proposed).Max();
                            }
                            else
                            {
                                // Bring the short power limit up as close as it can be to the extended power limit.
                                packageShortPowerLimit.Proposed = packageShortPowerLimit.SupportedValues.FirstOrDefault(v => v >= packageExtendedPowerLimit.Proposed);
                            }
                        }

                    }
                }
            }
        }

        internal static void SandybridgePackageShortEnable(IEnumerable<ProposableTuningControl> tuningState, IEnumerable<TuningProposal> tuningProposal, IPlatformInformation platformInfo, IOcMailboxAccess mailboxReader)
        {
            // PackageTdpLimitEnable proposed as 0 locks PackageTdpLimit and its window at
            // defaults. This runs after PackagePowerLimitValues, so it replaces any value that
            // rule raised.
            uint[] disablePackageShortControl = { (uint)TuningControlId.PackageTdpLimit, (uint)TuningControlId.PackageTdpLimitWindow };
            ProposableTuningControl packageLongPowerLimitEnable = tuningState.FirstOrDefault(v => v.ControlId == (uint)TuningControlId.PackageTdpLimitEnable);
            if (packageLongPowerLimitEnable != null)
            {
                if (packageLongPowerLimitEnable.Proposed.Equals(DisabledValue))
                {
                    SetDisabledDefault(tuningState, disablePackageShortControl);
                }
            }
        }

        internal static void SandybridgeERuntimeTurboEnable(IEnumerable<ProposableTuningControl> tuningState, IEnumerable<TuningProposal> tuningProposal, IPlatformInformation platformInfo, IOcMailboxAccess mailboxReader)
        {
            // ProcessorERuntimeTurboOverride proposed as 0 locks ProcessorVrIcc at its default.
            // TurboEnable, earlier in the list, also locks ProcessorVrIcc when turbo is off.
            uint[] eRuntimeControl = { (uint)TuningControlId.ProcessorVrIcc };
            ProposableTuningControl eRuntimeTurboOverride = tuningState.FirstOrDefault(v => v.ControlId == (uint)TuningControlId.ProcessorERuntimeTurboOverride);
            if (eRuntimeTurboOverride != null)
            {
                if (eRuntimeTurboOverride.Proposed.Equals(DisabledValue))
                {
                    SetDisabledDefault(tuningState, eRuntimeControl);
                }
            }
        }

        /// <summary>
        /// Keeps the active-core ratios consistent and ties the first one to MaxNonTurboOcRatio. It
        /// reads the ratios, stops if there are none or frequency ranges are specified, and finds
        /// the anchor index. It then flattens the array, enforces order, or leaves it, and writes
        /// it back. It also adjusts per-core limits on server parts, updates reboot flags, and
        /// finally reconciles the first ratio with MaxNonTurboOcRatio.
        /// </summary>
        internal static void TurboRatios(IEnumerable<ProposableTuningControl> tuningState, IEnumerable<TuningProposal> tuningProposal, IPlatformInformation platformInfo, IOcMailboxAccess mailboxReader)
        {
            // Whenever a turbo core ratio is changed enforce the rule that the active core ratios have to be in descending order.
            // If that constraint is not satisfied a higher ratio can be overwritten with the ratio of an adjacent core.
            decimal[] ratioArray = PopulateRatioArray(tuningState);
            if (!ratioArray.Any())
            {
                return;
            }

            // Get the active core ratios among the proposals.
            IEnumerable<uint> proposedRatioIds = tuningProposal
                .Where(v => turboCoreRatios.Contains(v.ControlId))
                .Select(s => s.ControlId);

            ProposableTuningControl mnTurboRatio = tuningState.FirstOrDefault(v => v.ControlId == (uint)TuningControlId.MaxNonTurboOcRatio);
            ProposableTuningControl turboRatio = tuningState.FirstOrDefault(v => v.ControlId == ControlIdHelper.CoreMaxTurboRatio[0]);

            bool perturbed = false;

            ProposableTuningControl pointerSpecifyFrequencyRanges = tuningState.FirstOrDefault(v => v.ControlId == (uint)TuningControlId.EnableSpecifyFrequencyRanges);
            ProposableTuningControl turboEnableControl = tuningState.FirstOrDefault(v => v.ControlId == (uint)TuningControlId.TurboModeEnable);
            uint lowestProposed = 0;

            // If specify frequency ranges is enabled, disable range check.
            if (pointerSpecifyFrequencyRanges != null && pointerSpecifyFrequencyRanges.Proposed.Equals(EnabledValue))
            {
                return;
            }

            // Get the index of the lowest ratio among the proposals.
            if (proposedRatioIds.Any())
            {
                // lowestProposed is the position in turboCoreRatios of the proposed ratio control
                // with the smallest control id. With no ratio proposals it stays 0. The value at
                // this index is the one held fixed below.
                lowestProposed = (uint)turboCoreRatios.ToList().IndexOf(proposedRatioIds.Min());
            }

            // comparedIndex is the second ratio checked against the max non-turbo ratio: index 0
            // when the anchor is elsewhere, index 1 when the anchor is 0.
            uint comparedIndex = lowestProposed != 0 ? 0u : 1u;

            // Check if any ratio has been disabled due to another control being changed.  Specifically this is an issue when intially setting 
            // an active core turbo ratio and MNTR is less than that.
            if ((mnTurboRatio != null && ratioArray.Length > 1 && (ratioArray[lowestProposed] < mnTurboRatio.Proposed || ratioArray[comparedIndex] < mnTurboRatio.Proposed)) || !platformInfo.OverclockingIsEnabled)
            {
                // Flattening happens when the anchor or compared ratio is below the max non-turbo
                // ratio, or whenever overclocking is off; every entry then takes the anchor's
                // value. With ratios 48, 47, 46, anchor 0 and MNTR 49, the array becomes 48, 48,
                // 48, and ProposeRatioArray snaps each entry to a supported value.
                for (int i = 0; i < ratioArray.Count(); i++)
                {
                    ratioArray[i] = ratioArray[lowestProposed];
                }

                ProposeRatioArray(tuningState, ratioArray);
                perturbed = true;
            }
            // Check if active core ratios need enforcement.
            else if (EnforceRatioArray(ratioArray, lowestProposed))
            {
                // Enforcement is required therefore propose new values.
                ProposeRatioArray(tuningState, ratioArray);
                perturbed = true;
            }

            // After a change, on server parts of the SkylakeProcessor family or later: if the
            // first active ratio now differs from its active value, each trimmed per-core limit is
            // set to the largest supported value not above that ratio.
            if (perturbed)
            {
                // If we changed an Active Core Ratio, we should also up our TRL to not adversely impact consumer perf score.
                if (!turboRatio.Active.Equals(turboRatio.Proposed))
                {
                    if (platformInfo.ProcessorConstants.IsServer && platformInfo.ProcessorFamily >= ProcessorFamily.SkylakeProcessor)
                    {
                        foreach (uint control in perCoreRatios)
                        {
                            ProposableTuningControl pcTurboRatio = tuningState.FirstOrDefault(v => v.ControlId == control);
                            pcTurboRatio.Proposed = pcTurboRatio.SupportedValues.Where(v => v <= turboRatio.Proposed).Max();
                        }
                    }
                }
            }

            // Reboot flags are updated only when the family is not SandybridgeProcessor, turbo is
            // on, overclocking is off and the turbo enable control is settable.
            if ((platformInfo.ProcessorFamily != ProcessorFamily.SandybridgeProcessor) && 
                  platformInfo.TurboIsEnabled && !(platformInfo.OverclockingIsEnabled) &&
                  turboEnableControl != null && turboEnableControl.Settable
              )
            {
                 ProposeRatioArrayRebootProperty(tuningState, ratioArray);
            }

            // If we change one the turbo active core ratios, we should make sure the MNTR still works.
            if (!(mnTurboRatio?.Settable ?? true))
            {
                return;
            }

            // An absent MaxNonTurboOcRatio control counts as settable above, and this lifted
            // comparison is then false, so nothing more happens. When the first active ratio is
            // below MNTR and ratio proposals exist, MNTR is lowered to the largest supported value
            // not above that ratio. Without ratio proposals, the first ratio is raised to the
            // first supported value at or above MNTR, and every ratio is set to it.
            if (turboRatio.Proposed < mnTurboRatio?.Proposed)
            {
                // Round proposed down.
                if (proposedRatioIds.Any())
                {
                    mnTurboRatio.Proposed = mnTurboRatio.SupportedValues.Where(v => v <= turboRatio.Proposed).Max();
                    return;
                }

                // Round active up.
                turboRatio.Proposed = turboRatio.SupportedValues.FirstOrDefault(v => v >= mnTurboRatio.Proposed);

                for (int i = 0; i < ratioArray.Count(); i++)
                {
                    ratioArray[i] = turboRatio.Proposed;
                }

                ProposeRatioArray(tuningState, ratioArray);
            }
        }

        /// <summary>
        /// The factor between the memory and uncore ratios is 2.0 for BroadwellEP, 1.5 for
        /// SkylakeServer, SkylakeClient and CoffeeLake, and 1.0 otherwise. Only one side moves:
        /// uncore is raised to memory × factor, or memory is lowered to uncore ÷ factor. At 1.5,
        /// memory 20 forces uncore to at least 30, and uncore 24 caps memory at 16. Results are not
        /// snapped to supported values.
        /// </summary>
        internal static void EnforceUncoreToMemoryMultiplierRatio(ProposableTuningControl uncoreMultiplier, ProposableTuningControl memoryMultiplier, bool useMemoryMultiplier, ProcessorModel processorModel)
        {
            decimal ratioMultiplier = 1.0M;

            // Determine the ratio multiplier based off of the memory controller.
            switch (processorModel)
            {
                case ProcessorModel.BroadwellEP:
                    {
                        ratioMultiplier = 2.0M;
                        break;
                    }

                case ProcessorModel.SkylakeServer:
                case ProcessorModel.SkylakeClient:
                case ProcessorModel.CoffeeLake:
                    {
                        ratioMultiplier = 1.5M;
                        break;
                    }
            }

            // If memory multiplier changed.
            if (useMemoryMultiplier)
            {
                decimal newUncoreRatio = memoryMultiplier.Proposed * ratioMultiplier;

                // The uncore ratio got too low, adjust it.
                if (uncoreMultiplier.Proposed < newUncoreRatio)
                {
                    uncoreMultiplier.Proposed = newUncoreRatio;
                }
            }
            else // Uncore multiplier changed first.
            {

                decimal newMemoryRatio = uncoreMultiplier.Proposed * (1.0M / ratioMultiplier);
                if (memoryMultiplier.Proposed > newMemoryRatio)
                {
                    memoryMultiplier.Proposed = newMemoryRatio;
                }
            }
        }

        internal static void UncoreToMemoryMultiplier(IEnumerable<ProposableTuningControl> tuningState, IEnumerable<TuningProposal> tuningProposal, IPlatformInformation platformInfo)
        {
            ProposableTuningControl uncoreMultiplier = tuningState.FirstOrDefault(v => v.ControlId == (uint)TuningControlId.UncoreRatio);
            ProposableTuningControl memoryMultiplier = tuningState.FirstOrDefault(v => v.ControlId == (uint)TuningControlId.IrmCurrentTimingIndex);

            if (uncoreMultiplier != null && memoryMultiplier != null)
            {
                // The last proposal naming either control decides which side leads. If it is
                // UncoreRatio, the memory multiplier is adjusted; otherwise the uncore ratio is.
                TuningProposal lastProposal = tuningProposal.LastOrDefault(v => (v.ControlId == (uint)TuningControlId.UncoreRatio) || (v.ControlId == (uint)TuningControlId.IrmCurrentTimingIndex));

                if (lastProposal.ControlId == (uint)TuningControlId.UncoreRatio)
                {
                    EnforceUncoreToMemoryMultiplierRatio(uncoreMultiplier, memoryMultiplier, false, platformInfo.ProcessorModel);
                }
                else
                {
                    EnforceUncoreToMemoryMultiplierRatio(uncoreMultiplier, memoryMultiplier, true, platformInfo.ProcessorModel);
                }
            }
        }

        internal static void TurboEnable(IEnumerable<ProposableTuningControl> tuningState, IEnumerable<TuningProposal> tuningProposal, IPlatformInformation platformInfo, IOcMailboxAccess mailboxReader)
        {
            // Proposed values take precedence over the platform's current EIST and turbo flags.
            // With EIST off, TurboModeEnable is locked at 0. With turbo off, every turbo-dependent
            // item is locked at its default, including the full list of active-core ratios.
            ProposableTuningControl turboProposal = tuningState.FirstOrDefault(v => v.ControlId == (uint)TuningControlId.TurboModeEnable);
            ProposableTuningControl eistProposal = tuningState.FirstOrDefault(v => v.ControlId == (uint)TuningControlId.Eist);

            bool turboEnable = platformInfo.TurboIsEnabled;
            bool eistEnable = platformInfo.EistIsEnabled;

            if (eistProposal != null)
            {
                eistEnable = eistProposal.Proposed.Equals(EnabledValue);
            }
            if (turboProposal != null)
            {
                turboEnable = turboProposal.Proposed.Equals(EnabledValue);
            }

            // Whole control set is dependent on EIST.
            if (!eistEnable)
            {
                SetDisabled(tuningState, (uint)TuningControlId.TurboModeEnable, DisabledValue);
                turboEnable = false;
            }

            if (!turboEnable)
            {
                SetDisabledDefault(tuningState, turboDependentItems);
            }

        }

        /// <summary>
        /// Acts from SkylakeXProcessor on; with overclocking off, every ICC max control is locked
        /// at its default. Otherwise each proposed ICC max value is copied, unsnapped, to every
        /// other ICC max control whose mailbox reading equals the proposed control's reading. For
        /// example, if PldmIccMax and ProcessorLongIccMax both read 140 and the latter is proposed
        /// at 160, PldmIccMax also gets 160.
        /// </summary>
        internal static void IccMaxDependency(IEnumerable<ProposableTuningControl> tuningState, IEnumerable<TuningProposal> tuningProposal, IPlatformInformation platformInfo, IOcMailboxAccess mailboxReader)
        {
            // If older than Skylake-X, nothing to do.
            if (platformInfo.ProcessorFamily < ProcessorFamily.SkylakeXProcessor)
            {
                return;
            }

            // Not overclockable.
            if(!platformInfo.OverclockingIsEnabled)
            {
                SetDisabledDefault(tuningState, iccMaxValue);
                return;
            }
             

            // Get existing proposals.
            Dictionary<uint, uint> controlId_value = new Dictionary<uint, uint>();
            // These mailbox reads happen on every resolution that reaches this point, whether or
            // not an ICC max control is proposed.
            controlId_value.Add((uint)TuningControlId.PldmIccMax,    mailboxReader.ReadMailboxValue((uint)MailboxCommand.PldmIccMax));
            controlId_value.Add((uint)TuningControlId.ProcessorLongIccMax,  mailboxReader.ReadMailboxValue((uint)MailboxCommand.ProcessorLongIccMax));
            controlId_value.Add((uint)TuningControlId.ProcessorShortIccMax,  mailboxReader.ReadMailboxValue((uint)MailboxCommand.ProcessorShortIccMax));
            controlId_value.Add((uint)TuningControlId.GraphicsSlowSlewRateIccMax,     mailboxReader.ReadMailboxValue((uint)MailboxCommand.GraphicsSlowSlewRateIccMax));
            controlId_value.Add((uint)TuningControlId.GraphicsDf3IccMax, mailboxReader.ReadMailboxValue((uint)MailboxCommand.GraphicsDf3IccMax));

            // Resolve dependencies.
            foreach (TuningProposal proposal in tuningProposal)
            {
                if (iccMaxValue.Contains(proposal.ControlId))
                {
                    uint proposalIccMaxOverride = controlId_value.FirstOrDefault(v => v.Key == proposal.ControlId).Value;
                    foreach (uint control in iccMaxValue)
                    {
                        // Generic set new value via. control Id.
                        uint existingValue = controlId_value.FirstOrDefault(v => v.Key == control).Value;
                        var tuningControl = tuningState.FirstOrDefault(v => v.ControlId == control);
                        if (tuningControl != null &&
                            proposal.ControlId != control &&
                            existingValue == proposalIccMaxOverride &&
                            platformInfo.OverclockingIsEnabled)
                        {
                            tuningControl.Proposed = proposal.ProposedValue;
                        }
                    }
                }
            }
        }


        internal static void NoviceRatioAffectsOtherRatios(IEnumerable<ProposableTuningControl> tuningState, IEnumerable<TuningProposal> tuningProposal, IPlatformInformation platformInfo, IOcMailboxAccess mailboxReader)
        {
            // Acts only when the novice ratio control is proposed. Every active-core ratio and
            // per-core limit present gets its value, snapped to supported values, except controls
            // that are themselves proposed. It runs after ActiveCoreRatiosAffectNoviceTuning,
            // which leaves the proposed novice value in place.
            if (!tuningProposal.Contains(x => x.ControlId == (uint)TuningControlId.AGTActiveCoreOverclockFrequencyRatio))
            {
                return;
            }

            Dictionary<uint, decimal> controlResolution = new Dictionary<uint, decimal>();
            decimal noviceProposed = tuningProposal.FirstOrDefault(x => x.ControlId == (uint)TuningControlId.AGTActiveCoreOverclockFrequencyRatio).ProposedValue;

            // Get TRLx for each core
            IEnumerable<ProposableTuningControl> trlControls = ControlIdHelper.CoreMaxTurboRatio.Select(x => tuningState.FirstOrDefault(v => v.ControlId == x)).Where(tc => tc != null);
            // Get PCLx for each core
            IEnumerable<ProposableTuningControl> plcControls = ControlIdHelper.ProcessorCoreRatioLimit.Select(x => tuningState.FirstOrDefault(v => v.ControlId == x)).Where(tc => tc != null);

            foreach (ProposableTuningControl control in trlControls.Concat(plcControls))
            {
                controlResolution[control.ControlId] = noviceProposed;
            }

            // Apply dependency resolution.
            ApplyDependencyResolution(tuningState, tuningProposal.Select(x => x.ControlId), controlResolution, true);
        }

        /// <summary>
        /// Acts from BroadwellProcessor on. It reads one mailbox value per domain. Each proposed
        /// voltage override, target or mode control is then linked to the other domains' controls
        /// of the same kind that report the same mailbox value.
        /// </summary>
        internal static void SameAddressVRDependency(IEnumerable<ProposableTuningControl> tuningState, IEnumerable<TuningProposal> tuningProposal, IPlatformInformation platformInfo, IOcMailboxAccess mailboxReader)
        {
            // Only do this for broadwell onwards.
            if (platformInfo.ProcessorFamily < ProcessorFamily.BroadwellProcessor)
            {
                return;
            }

            // Get existing proposals.
            Dictionary<MailboxDomain, uint> existingValue_domain = new Dictionary<MailboxDomain, uint>();
            existingValue_domain.Add(MailboxDomain.Core, mailboxReader.ReadMailboxValue((uint)MailboxCommand.CoreRatioOffsetBeforeLogicVoltageId));
            existingValue_domain.Add(MailboxDomain.Gpu, mailboxReader.ReadMailboxValue((uint)MailboxCommand.GraphicsRatioOffsetBeforeLogicVoltageId));
            existingValue_domain.Add(MailboxDomain.Ring, mailboxReader.ReadMailboxValue((uint)MailboxCommand.RingRatioOffsetBeforeLogicVoltageId));
            existingValue_domain.Add(MailboxDomain.SystemAgent, mailboxReader.ReadMailboxValue((uint)MailboxCommand.SystemAgentRatioOffsetBeforeLogicVoltageId));

            // Resolve dependencies.
            foreach (TuningProposal proposal in tuningProposal)
            {
                if (voltageOverride.Contains(proposal.ControlId))
                {
                    ProposeSameVRControl(tuningState, proposal, existingValue_domain, voltageOverride);
                }
                else if (voltageTargets.Contains(proposal.ControlId))
                {
                    ProposeSameVRControl(tuningState, proposal, existingValue_domain, voltageTargets);
                }
                else if (voltageModes.Contains(proposal.ControlId))
                {
                    ProposeSameVRControl(tuningState, proposal, existingValue_domain, voltageModes);
                }
                else
                {
                    // A proposal that is not a voltage override, target or mode control is
                    // skipped; the voltage proposals after it are still linked.
                    continue;
                }
            }
        }

        internal static void AvxControls(IEnumerable<ProposableTuningControl> tuningState, IEnumerable<TuningProposal> proposal, IPlatformInformation platformInfo, IOcMailboxAccess mailboxReader)
        {
            // Applies only to server parts of the SkylakeProcessor family or later, or to
            // KabylakeProcessor. With overclocking off, ProcessorOverclockRatio and
            // PackageAvxRatioOffset are locked at defaults.
            if(!((platformInfo.ProcessorConstants.IsServer && platformInfo.ProcessorFamily >= ProcessorFamily.SkylakeProcessor) ||
               (platformInfo.ProcessorFamily == ProcessorFamily.KabylakeProcessor)))
            {
                return;
            }

            // Disable the overclock ratio and AVX ratio offset if overclocking is not enabled
            if(!platformInfo.OverclockingIsEnabled)
            {
                SetDisabledDefault(tuningState, (uint)TuningControlId.ProcessorOverclockRatio);
                SetDisabledDefault(tuningState, (uint)TuningControlId.PackageAvxRatioOffset);
            }
        }

        internal static void AVXRatio(IEnumerable<ProposableTuningControl> tuningState, IEnumerable<TuningProposal> tuningProposal, IPlatformInformation platformInfo, IOcMailboxAccess mailboxReader)
        {
            // When the offset is proposed and ends below the overclock ratio, the overclock ratio
            // is lowered to the largest supported value not above the proposed offset. When the
            // overclock ratio is proposed and exceeds the offset, the offset becomes the largest
            // supported value not above the proposed ratio. For example, an overclock ratio
            // proposed at 48 with offset 45 moves the offset to 48 if 48 is supported.
            foreach (TuningProposal currentProposal in tuningProposal)
            {
                if (currentProposal.ControlId == (uint)TuningControlId.PackageAvxRatioOffset)
                {
                    ProposableTuningControl currentAvxRatioOffsetProposal = tuningState.FirstOrDefault(v => v.ControlId == (uint)TuningControlId.PackageAvxRatioOffset);
                    ProposableTuningControl processorOverclockRatioProposal = tuningState.FirstOrDefault(v => v.ControlId == (uint)TuningControlId.ProcessorOverclockRatio);

                    if ((processorOverclockRatioProposal != null) && (currentAvxRatioOffsetProposal != null) && (currentAvxRatioOffsetProposal.Proposed < processorOverclockRatioProposal.Proposed))
                    {
                        processorOverclockRatioProposal.Proposed = processorOverclockRatioProposal.SupportedValues.Where(v => v <= currentProposal.ProposedValue).Max();
                    }
                }

                if (currentProposal.ControlId == (uint)TuningControlId.ProcessorOverclockRatio)
                {
                    ProposableTuningControl currentAvxRatioOffsetProposal = tuningState.FirstOrDefault(v => v.ControlId == (uint)TuningControlId.PackageAvxRatioOffset);
                    ProposableTuningControl processorOverclockRatioProposal = tuningState.FirstOrDefault(v => v.ControlId == (uint)TuningControlId.ProcessorOverclockRatio);

                    if ((processorOverclockRatioProposal != null) && (currentAvxRatioOffsetProposal != null) && (processorOverclockRatioProposal.Proposed > currentAvxRatioOffsetProposal.Proposed))
                    {
                        currentAvxRatioOffsetProposal.Proposed = currentAvxRatioOffsetProposal.SupportedValues.Where(v => v <= currentProposal.ProposedValue).Max();
                    }
                }
            }
        }

        private static void ProposeSameVRControl(IEnumerable<ProposableTuningControl> tuningState, TuningProposal proposal, Dictionary<MailboxDomain, uint> dictionary, IEnumerable<uint> voltageControlArray)
        {
            // Controls are grouped by the mailbox value read for their domain. Any control in
            // voltageControlArray whose domain reads the same value as the proposal's domain is
            // treated as sharing its voltage regulator.
            MailboxDomain domain = GetControlMailboxDomain(proposal.ControlId);

            // The existing value the proposed control has
            uint proposal_existingValue = dictionary.FirstOrDefault(v => v.Key == domain).Value;
            decimal largestValue = 0.0m;

            // Test the existing value of proposed control in a control array: are they the same?
            // If they have same existing value, they are considered as being on a same domain? Using existing value makes sure the order of proposals wouldn't matter for the same domain tuning
            bool sameDomain = true;
            // If every group member's Proposed value still equals its AtBoot value, the group
            // takes the largest of those values. As soon as one member differs, the scan stops,
            // and the proposal's own value is copied to the other members instead. For example,
            // Core and Ring both read 5 and Gpu reads 7. If Core's Proposed 1.25 differs from its
            // AtBoot 1.20, Ring gets 1.25 and Gpu is untouched.
            foreach (uint item in voltageControlArray)
            {
                ProposableTuningControl tuningControl = tuningState.FirstOrDefault(v => v.ControlId == item);
                if (tuningControl != null && dictionary.FirstOrDefault(v => v.Key == GetControlMailboxDomain(item)).Value == proposal_existingValue)
                {
                    // Record the largest proposed value in the current control array
                    largestValue = Math.Max(largestValue, tuningControl.Proposed);
                    if (!tuningControl.AtBoot.Equals(tuningControl.Proposed))
                    {
                        sameDomain = false;
                        break;
                    }
                }
            }

            if (sameDomain == true)
            {
                // As long as a proposal has changed the proposed value, apply the value to the whole same-VR based control array for the user
                foreach (uint item in voltageControlArray)
                {
                    ProposableTuningControl tuningControl = tuningState.FirstOrDefault(v => v.ControlId == item);
                    if (tuningControl != null && dictionary.FirstOrDefault(v => v.Key == GetControlMailboxDomain(item)).Value == proposal_existingValue)
                    {
                        // largestValue starts at 0, so the group takes the larger of 0 and the
                        // largest member value.
                        tuningControl.Proposed = largestValue;
                    }
                }
            }
            else
            {
                foreach (uint control in voltageControlArray)
                {
                    MailboxDomain controlIdDomain = GetControlMailboxDomain(control);
                    uint existingValue = dictionary.FirstOrDefault(v => v.Key == controlIdDomain).Value;

                    // Generic set new value via. control Id.
                    ProposableTuningControl tuningControl = tuningState.FirstOrDefault(v => v.ControlId == control);
                    if (tuningControl != null && proposal.ControlId != control && existingValue == proposal_existingValue)
                    {
                        tuningControl.Proposed = proposal.ProposedValue;
                    }
                }
            }
        }



        /// <summary>
        /// Maps each voltage override, target and mode id to its domain. Any other id maps to Core.
        /// </summary>
        private static MailboxDomain GetControlMailboxDomain(uint controlId)
        {
            switch (controlId)
            {
                case (uint)TuningControlId.CoreVoltageOverride:
                case (uint)TuningControlId.CoreVoltageTarget:
                case (uint)TuningControlId.CoreVoltageMode:
                    return MailboxDomain.Core;

                case (uint)TuningControlId.GraphicsVoltageOverride:
                case (uint)TuningControlId.GraphicsVoltageTarget:
                case (uint)TuningControlId.GraphicsVoltageMode:
                    return MailboxDomain.Gpu;

                case (uint)TuningControlId.RingVoltageOverride:
                case (uint)TuningControlId.RingVoltageTarget:
                case (uint)TuningControlId.RingVoltageMode:
                    return MailboxDomain.Ring;

                case (uint)TuningControlId.SystemAgentVoltageOverride:
                case (uint)TuningControlId.SystemAgentVoltageTarget:
                case (uint)TuningControlId.SystemAgentVoltageMode:
                    return MailboxDomain.SystemAgent;

                default:
                    return MailboxDomain.Core;
            }
        }
    }
}
