/*
 * Holds one saved tuning profile as plain settable properties. The benchmark and frequency figures
 * are kept as strings, not numbers. The three collection properties start out empty rather than
 * null, so a profile made with new can be read or added to before anything is assigned.
 */
using System;
using System.Collections.Generic;

namespace MineMex.Profile
{
    /// <summary>
    /// A named tuning profile: its control values, the controls they belong to, the hardware it
    /// was made on and its benchmark results.
    /// </summary>
    public class XtuTuningProfile
    {
        public string ProfileId { get; set; }
        public string ProfileName { get; set; }
        public string BenchmarkVersion { get; set; }
        public string BenchmarkScore { get; set; }
        public string MaxPcoreFrequency { get; set; }
        public string MaxEcoreFrequency { get; set; }
        public string MaxProcFrequency { get; set; }
        public string HighestCPUTemperature { get; set; }
        public int DisplayOrder { get; set; }
        public bool IsUserVisible { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime ModifiedDate { get; set; }
        public bool PreventExport { get; set; }
        public bool OverclockingRestricted { get; set; }
        public bool EngineeringSample { get; set; }
        public bool PowerSourceChange { get; set; }
        public bool PowerPlanChange { get; set; }
        /// <summary>
        /// Starts as an empty change list with RebootRequired false, so ProposedValues can be
        /// enumerated on a freshly created profile.
        /// </summary>
        public XtuTuningChangeList TuningProfile { get; set; } = new XtuTuningChangeList();
        /// <summary>
        /// Empty by default. The hardware entries are only held here and are never compared or
        /// checked by this type.
        /// </summary>
        public List<SystemHardwareItem> Hardware { get; set; } = new List<SystemHardwareItem>();
        /// <summary>
        /// Empty by default. Control entries sit beside TuningProfile's values but are not linked
        /// to them by this type.
        /// </summary>
        public List<TuningControlItem> Controls { get; set; } = new List<TuningControlItem>();
    }
}
