using System;

namespace MineMex.Common
{
    /// <summary>
    /// Public constants for standard service sided XTU values.
    /// DO NOT MODIFY presents a source of confusion.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The top uint values are reserved as sentinels: MaxValue means undefined, MaxValue - 1
        /// unlimited, MaxValue - 2 disabled. Real control values must stay below these.
        /// </summary>
        public static uint TuningControlUndefinedValue { get { return uint.MaxValue; } }
        /// <summary>
        /// Monitor values use int.MaxValue as their sentinel, so a real reading must never equal
        /// it.
        /// </summary>
        public static int MonitorUndefinedValue { get { return int.MaxValue; } }
        public static string MonitorUndefinedStringValue { get { return "Unavailable"; } }
        public static string TuningControlUndefinedDisplayValue { get { return "Multiple"; } }
        public static uint TuningControlUnlimitedValue { get { return uint.MaxValue - 1; } }
        public static uint TuningControlDisabledValue { get { return uint.MaxValue - 2; } }
        /// <summary>
        /// The processor platform id (IA32_PLATFORM_ID bits 52:50) of a Kaby Lake G part.
        /// </summary>
        public static ulong KblPlatFormIdG { get { return 1; } }

        public enum BclkDomain
        {
            Compute,
            SoC
        }

        public enum BclkSource
        {
            Internal,
            External
        }

        /// <summary>
        /// The numeric values are fixed because results are compared by value; do not reorder or
        /// renumber them.
        /// </summary>
        public enum SPEED_OPTIMIZER_RESULT
        {
            ISO_SUCCESS = 0,
            ISO_ALREADY_OPTIMIZED = 1,
            ISO_ALREADY_OPTIMIZED_EXTREME = 2,
            ISO_NOT_SUPPORTED = 3,
            ISO_TURBO_NON_TUNABLE = 4,
            ISO_NOT_OPTIMIZED = 5,
            ISO_ALREADY_OFF = 6,
            ISO_OPTIMIZED_PROCESSOR = 7,
            ISO_FAILED = 8,
            ISO_FAILED_UVP = 9
        }
    }
}
