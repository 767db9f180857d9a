namespace BravaRex.Common
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// Tuning control ids and the id lists the client SDK's metadata names.
    /// </summary>
    public static partial class ControlIdHelper
    {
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
        /// Gets the maximum turbo ratio controls, one per active core count.
        /// </summary>
        public static IReadOnlyList<uint> CoreMaxTurboRatio { get; } = new List<uint> { 29, 30, 31, 32, 33, 34, 35, 36 };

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
