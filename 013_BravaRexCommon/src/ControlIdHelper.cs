namespace BravaRex.Common
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Control ids that the tuning rules treat as groups, and the questions asked about an id.
    /// </summary>
    public static class ControlIdHelper
    {
        /// <summary>The turbo load-line control.</summary>
        public const uint TurboLoadLine = 400;

        /// <summary>The SVID control, whose disabling needs a reboot.</summary>
        public const uint SvidCtrl = 75;

        /// <summary>The voltage mode control that SVID switches off.</summary>
        public const uint VMode = 401;

        /// <summary>The graphics ratio limit.</summary>
        public const uint GraphicsRatioLimit = 402;

        /// <summary>The configurable-TDP ratio.</summary>
        public const uint CtdpRatio = 403;

        /// <summary>The configurable-TDP ratio offset, which enables the other two.</summary>
        public const uint CtdpRatioOffset = 404;

        /// <summary>The configurable-TDP power.</summary>
        public const uint CtdpTdp = 405;

        /// <summary>The reference clock multiplier.</summary>
        public const uint RefClkMultiplier = (uint)TuningControlId.RefClkMultiplier;

        /// <summary>The first id of the broadcast indicator range.</summary>
        private const uint BroadcastControlBase = 0xE0000000;

        /// <summary>
        /// Gets the maximum turbo ratios by number of active cores: the first entry is one active core.
        /// </summary>
        public static IReadOnlyList<uint> CoreMaxTurboRatio { get; } = Range(0xB0000000, 16);

        /// <summary>Gets the per-core ratio limits, one per physical core.</summary>
        public static IReadOnlyList<uint> ProcessorCoreRatioLimit { get; } = Range(0xB0000100, 16);

        /// <summary>Gets the per-core voltage modes, one per physical core.</summary>
        public static IReadOnlyList<uint> ProcessorCoreVoltageMode { get; } = Range(0xB0000200, 16);

        /// <summary>Gets the per-core voltage offsets, one per physical core.</summary>
        public static IReadOnlyList<uint> ProcessorCoreVoltageOffset { get; } = Range(0xB0000300, 16);

        /// <summary>Gets the per-core voltage overrides, one per physical core.</summary>
        public static IReadOnlyList<uint> ProcessorCoreVoltageOverride { get; } = Range(0xB0000400, 16);

        /// <summary>
        /// Gives the name of a control id for the log: its TuningControlId name, else its place in
        /// one of the lists, else its hexadecimal value.
        /// </summary>
        /// <param name="controlId">The control id.</param>
        /// <returns>The name.</returns>
        public static string ControlIdToString(uint controlId)
        {
            string name = Enum.GetName(typeof(TuningControlId), controlId);
            if (name == null)
            {
                name = ListName(controlId, nameof(CoreMaxTurboRatio), CoreMaxTurboRatio)
                    ?? ListName(controlId, nameof(ProcessorCoreRatioLimit), ProcessorCoreRatioLimit)
                    ?? ListName(controlId, nameof(ProcessorCoreVoltageMode), ProcessorCoreVoltageMode)
                    ?? ListName(controlId, nameof(ProcessorCoreVoltageOffset), ProcessorCoreVoltageOffset)
                    ?? ListName(controlId, nameof(ProcessorCoreVoltageOverride), ProcessorCoreVoltageOverride);
            }

            return name == null ? string.Format("0x{0:X8}", controlId) : string.Format("{0} (0x{1:X8})", name, controlId);
        }

        /// <summary>
        /// Tells whether the id is a broadcast indicator: one of the 0xE000000x ids that activation
        /// splices in, which every device receives and no device registers.
        /// </summary>
        /// <param name="controlId">The control id.</param>
        /// <returns>True for a broadcast indicator.</returns>
        public static bool IsBroadcastControl(uint controlId)
        {
            return (controlId & 0xFFFFFF00u) == BroadcastControlBase;
        }

        /// <summary>
        /// Tells whether the id is a core frequency control: the core ratio (1), a turbo ratio or a
        /// per-core ratio limit.
        /// </summary>
        /// <param name="controlId">The control id.</param>
        /// <returns>True for a performance control.</returns>
        public static bool IsPerformanceControl(uint controlId)
        {
            return controlId == 1u || IsTurboRatioControl(controlId) || ProcessorCoreRatioLimit.Contains(controlId);
        }

        /// <summary>
        /// Tells whether the id is one of the maximum turbo ratios.
        /// </summary>
        /// <param name="controlId">The control id.</param>
        /// <returns>True for a turbo ratio.</returns>
        public static bool IsTurboRatioControl(uint controlId)
        {
            return CoreMaxTurboRatio.Contains(controlId);
        }

        private static IReadOnlyList<uint> Range(uint first, int count)
        {
            return Enumerable.Range(0, count).Select(i => first + (uint)i).ToList().AsReadOnly();
        }

        private static string ListName(uint controlId, string listName, IReadOnlyList<uint> list)
        {
            int index = list.ToList().IndexOf(controlId);
            return index < 0 ? null : string.Format("{0}{1}", listName, index + 1);
        }
    }
}
