using System;
using System.Linq;
using System.Collections.Generic;
using BravaRex.Common;
using BravaRex.HardwareAccess;
using BravaRex.HardwareAccessInterfaces;

namespace BravaRex.XtuApplication
{
    public class ControlFilter : IControlFilter
    {
        /// <summary>
        /// Sandy Bridge maximum core turbo ratio
        /// </summary>
        private static readonly decimal SandyBridgeMaxRatio = 59;                   // 0x3B

        /// <summary>
        /// Sandy Bridge-EP maximum core turbo ratio
        /// </summary>
        private static readonly decimal SandyBridgeEMaxRatio = 57;                   // 0x39

        /// <summary>
        /// Ivy Bridge maximum core turbo ratio
        /// </summary>
        private static readonly decimal IvyBridgeMaxRatio = 63;                   // 0x3F

        private readonly IPlatformInformation platformInfo;

        private readonly IMsrAccess msraccess;

        public ControlFilter( IPlatformInformation platformInformation, IMsrAccess msrAccess )
        {
            Contract.Assert(platformInformation != null, "platformInformation must not be null");

            this.platformInfo = platformInformation;
            this.msraccess = msrAccess;            
        }

        /// <summary>
        /// Based on the platform information and support, produce control supported value lists
        /// reflecting the platform's capabilities.
        /// </summary>
        /// <param name="controlList">List of tuning control data to adjust for platform</param>
        /// <returns>adjusted list of tuning control data (some values may be excluded)</returns>
        public IList<TuningControlData> FilterControlList( IList<TuningControlData> controlList )
        {

            Console.WriteLine("inside control filter");
            // Copies the list but not its items: the SupportedValues and boot changes below alter
            // the caller's control objects too.
            List<TuningControlData> filteredControlList = controlList.ToList();

            // Set number of turbo bins based on ocmailbox response at service startup.
            if (platformInfo.NumAllowedOCTurboBins > -1)
            {
                // ID 63 is limited along with the turbo ratio controls, here and in the
                // maximum-ratio pass below.
                foreach (TuningControlData ratioControl in filteredControlList.Where(v => ControlIdHelper.IsTurboRatioControl(v.ControlId) || v.ControlId == (uint)TuningControlId.ProcessorERuntimeTurboOverride))
                {          
                    // Depends on the enum's numeric order: only families numbered at or below HSW
                    // get the bin limit.
                    if (platformInfo.ProcessorFamily <= ProcessorFamily.HSW)
                    {
                        List<decimal> allowedOcValues = ratioControl.SupportedValues.ToList();
                        // Caps each ratio at its default plus the allowed bins, e.g. default 40
                        // with 4 bins keeps values up to 44.
                        allowedOcValues.RemoveAll(v => v > ratioControl.Default + platformInfo.NumAllowedOCTurboBins);
                        ratioControl.SupportedValues = allowedOcValues;
                    }
                }
            }

            // decimal.MaxValue for unlisted families, so the pass below removes nothing for them.
            decimal maximumTurboRatio = GetMaximumTurboRatio(this.platformInfo.ProcessorFamily);

            // remove all ratios over the allowed maximum
            foreach (var ratioControl in filteredControlList.Where(v => ControlIdHelper.IsTurboRatioControl(v.ControlId) || v.ControlId == (uint)TuningControlId.ProcessorERuntimeTurboOverride))
            {
                List<decimal> allowedValues = ratioControl.SupportedValues.ToList();
                allowedValues.RemoveAll(v => v > maximumTurboRatio);
                ratioControl.SupportedValues = allowedValues;
            }

            //core ratio limit (legacy)
            TuningControlData coreratiolimit = filteredControlList.FirstOrDefault(v => v.ControlId == 76u);
            // Reads the max-turbo control after the passes above, so its Max reflects the already
            // trimmed list.
            TuningControlData coreMaxTurboRatio = filteredControlList.FirstOrDefault(v => v.ControlId == ControlIdHelper.CoreMaxTurboRatio[0]);

            if (coreratiolimit != null)
            {
                List<decimal> supportedratios = coreratiolimit.SupportedValues.ToList();

                if (coreMaxTurboRatio != null)
                {
                    // Max throws if this control has no supported values left after trimming.
                    decimal maxRatio = coreMaxTurboRatio.SupportedValues.Max();

                    supportedratios.RemoveAll(v => v > maxRatio);
                }

                coreratiolimit.SupportedValues = supportedratios;
            }

            //core ratio limit (1.7)
            TuningControlData coreratiolimit17 = filteredControlList.FirstOrDefault(v => v.ControlId == 0u);

            if (coreratiolimit17 != null && coreMaxTurboRatio != null)
            {
                // A read-only limit above the max turbo ratio is lowered to match it, for both the
                // boot and active values.
                if (!coreratiolimit17.Settable && coreratiolimit17.Active > coreMaxTurboRatio.Active)
                {
					coreratiolimit17.AtBoot = coreMaxTurboRatio.AtBoot;
					coreratiolimit17.Active = coreMaxTurboRatio.Active;
                }
            }

            if (coreratiolimit17 != null && coreratiolimit17.Settable)
            {
                foreach (var ratioControl in filteredControlList.Where(v => ControlIdHelper.IsTurboRatioControl(v.ControlId)))
                {
                    // When the limit is settable, turbo ratios below its smallest supported value
                    // are removed; Min throws if its list is empty.
                    var minimumCoreRatioLimit = coreratiolimit17.SupportedValues.Min();
                    List<decimal> allowedValues = ratioControl.SupportedValues.ToList();
                    allowedValues.RemoveAll(v => v < minimumCoreRatioLimit);
                    ratioControl.SupportedValues = allowedValues;
                }
            }

            TuningControlData turboRatioLimitEnable = filteredControlList.FirstOrDefault(v => v.ControlId == 46u);
            
            // Read on every call before turbo capability is checked, and needs a non-null MSR
            // accessor.
            decimal readMsrResult = msraccess.ReadMsr(MsrFieldId.MISC_PWR_MGMT_18_20);

            // Turbo controls go only when the CPU reports no turbo and the MSR field reads zero.
            if (!platformInfo.IsTurboCapable && readMsrResult == 0)
            {
                filteredControlList.RemoveAll(v => v.ControlId == (uint)TuningControlId.TurboModeEnable);
                filteredControlList.RemoveAll(v => ControlIdHelper.IsTurboRatioControl(v.ControlId));
                filteredControlList.RemoveAll(v => v.ControlId == 46u);
            }

            // Check TurboRatioLimitEnable based on CPU capabilities. If CPU doesn't support turbo or if CPU supports turbo but BIOS has disabled it AND TurboRatioLimitEnable is not Settable, removing it from the applicable control list.
            if (!platformInfo.IsTurboCapable || !platformInfo.TurboIsEnabled)
            {
                // Control 46 is kept when settable even with turbo unavailable or disabled.
                if (turboRatioLimitEnable != null && !turboRatioLimitEnable.Settable)
                {
                    filteredControlList.RemoveAll(v => v.ControlId == 46u);
                }
            }

            //Removing MP_TurboRati0Limit control from the data list.
            filteredControlList.RemoveAll(v => v.ControlId == 72u);

            return filteredControlList;
        }

        private static decimal GetMaximumTurboRatio(ProcessorFamily procFamily)
        {
            switch (procFamily)
            {
                case ProcessorFamily.SandyBridgeClient:
                    // Haswell shares the Ivy Bridge ceiling of 63.
                    return SandyBridgeMaxRatio;

                case ProcessorFamily.SandyBridgeE:
                    return SandyBridgeEMaxRatio;

                case ProcessorFamily.IVB:
                    return IvyBridgeMaxRatio;

                case ProcessorFamily.HSW:
                    return IvyBridgeMaxRatio;

                default:
                    return decimal.MaxValue;
            }
        }
    }
}
