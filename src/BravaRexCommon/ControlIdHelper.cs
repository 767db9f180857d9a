namespace BravaRex.Common
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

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
        public static IReadOnlyList<uint> CoreMaxTurboRatio { get; } = Range(0xC0000000, 16);

        /// <summary>Gets the per-core ratio limits, one per physical core.</summary>
        public static IReadOnlyList<uint> ProcessorCoreRatioLimit { get; } = Range(0xC0000100, 16);

        /// <summary>Gets the per-core voltage modes, one per physical core.</summary>
        public static IReadOnlyList<uint> ProcessorCoreVoltageMode { get; } = Range(0xC0000200, 16);

        /// <summary>Gets the per-core voltage offsets, one per physical core.</summary>
        public static IReadOnlyList<uint> ProcessorCoreVoltageOffset { get; } = Range(0xC0000300, 16);

        /// <summary>Gets the per-core voltage overrides, one per physical core.</summary>
        public static IReadOnlyList<uint> ProcessorCoreVoltageOverride { get; } = Range(0xC0000400, 16);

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

        /// <summary>
        /// First id of the generated XMP controls: base | dimm &lt;&lt; 16 | profile &lt;&lt; 8 | control.
        /// </summary>
        private const uint XmpControlBase = 0xA0000000u;

        /// <summary>
        /// First id of the per SAGV point memory timings: base | point &lt;&lt; 8 | timing.
        /// </summary>
        private const uint MemoryPointTimingBase = 0xB0000000u;

        /// <summary>
        /// The number of SAGV points.
        /// </summary>
        private const uint SagvPointCount = 4;

        /// <summary>
        /// Gets the package voltage domains.
        /// </summary>
        public static IReadOnlyList<VoltageControlIds> PackageVoltageControls { get; } = new List<VoltageControlIds> { new VoltageControlIds(34) };

        /// <summary>
        /// Gets the performance core voltage domains.
        /// </summary>
        public static IReadOnlyList<VoltageControlIds> PerformanceCoreVoltageControls { get; } = new List<VoltageControlIds> { new VoltageControlIds(10003) };

        /// <summary>
        /// Gets the efficient core voltage domains.
        /// </summary>
        public static IReadOnlyList<VoltageControlIds> EfficientCoreVoltageControls { get; } = new List<VoltageControlIds> { new VoltageControlIds(32003) };

        /// <summary>
        /// Gets the Thermal Velocity Boost temperature controls (0 shows as "Disable").
        /// </summary>
        public static IReadOnlyList<uint> TvbTemperatureControls { get; } = new List<uint> { 251, 252 };

        /// <summary>
        /// Gets every per SAGV point memory timing control.
        /// </summary>
        public static IReadOnlyList<uint> MemoryPointTimingControls { get; } =
            (from point in Enumerable.Range(0, (int)SagvPointCount)
             from RealTimeMemoryControls timing in System.Enum.GetValues(typeof(RealTimeMemoryControls))
             select MemoryPointTimingBase | ((uint)point << 8) | (uint)timing).ToList();

        /// <summary>
        /// Gives the id of one XMP control of one DIMM's profile.
        /// </summary>
        /// <param name="control">The XMP control.</param>
        /// <param name="dimmIndex">The DIMM (0 to 7).</param>
        /// <param name="profileIndex">The profile (0 to 4).</param>
        /// <returns>The control id.</returns>
        public static uint GetXmpControlId(XmpControls control, uint dimmIndex, uint profileIndex)
        {
            return XmpControlBase | (dimmIndex << 16) | (profileIndex << 8) | (uint)control;
        }

        /// <summary>
        /// Tells whether an id is a per SAGV point memory timing.
        /// </summary>
        /// <param name="id">The control id.</param>
        /// <returns>True when it is one.</returns>
        public static bool IsMemoryPointTimingControl(uint id)
        {
            return MemoryPointTimingControls.Contains(id);
        }

        /// <summary>
        /// Splits a per SAGV point memory timing id into its timing and point.
        /// </summary>
        /// <param name="id">The control id.</param>
        /// <param name="control">The timing.</param>
        /// <param name="sagvPoint">The SAGV point.</param>
        public static void ParseMemoryPointTimingControlId(uint id, out RealTimeMemoryControls control, out uint sagvPoint)
        {
            control = (RealTimeMemoryControls)(id & 0xFFu);
            sagvPoint = (id >> 8) & 0xFFu;
        }

        /// <summary>
        /// Tells whether an id is a Thermal Velocity Boost temperature control.
        /// </summary>
        /// <param name="id">The control id.</param>
        /// <returns>True when it is one.</returns>
        public static bool IsTvbTemperatureControl(uint id)
        {
            return TvbTemperatureControls.Contains(id);
        }

        /// <summary>
        /// Reads a public static property of this class by name, as the metadata names id lists.
        /// </summary>
        /// <typeparam name="T">The property's type.</typeparam>
        /// <param name="name">The property name.</param>
        /// <returns>The value, or default when there is no such property of that type.</returns>
        public static T GetStaticPropertyByName<T>(string name)
        {
            return typeof(ControlIdHelper).GetProperty(name, BindingFlags.Public | BindingFlags.Static)?.GetValue(null) is T value ? value : default(T);
        }
    }
}
