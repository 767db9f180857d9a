/*
 * Holds the description of one tuning control: its id, default, active, proposed and boot values,
 * display metadata and a list of supported values, with setters open only inside this assembly.
 * The min and max helpers read the first and last supported entries, so they rely on that list
 * being in ascending order. Controls compare by Id.
 */
using System.Collections.Generic;

using System;

namespace MineMex.Tuning
{
    public class ClientTuningControl : IComparable
    {
        public uint Id { get; internal set; }
        public decimal DefaultValue { get; internal set; }
        public decimal ActiveValue { get; internal set; }
        public decimal ProposedValue { get; internal set; }
        public decimal BootValue { get; internal set; }
        public bool RequiresReboot { get; internal set; }
        public List<decimal> SupportedValues { get; internal set; }
        public bool IsFavoredCore { get; internal set; }
        public bool ReadOnly { get; internal set; }
        public bool Enabled { get; internal set; }
        public string Name { get; internal set; }
        public string Category { get; internal set; }
        public string ShowDisabled { get; internal set; }
        public string Description { get; internal set; }
        public string Units { get; internal set; }
        public string ControlType { get; internal set; }
        public string Enumeration { get; internal set; }
        public int CategoryOrder { get; internal set; }
        public decimal Ratio { get; internal set; }
        public uint TrailLength { get; internal set; }

        /// <summary>
        /// Formats the first supported value with invariant culture, so the separator is always
        /// '.'; for [0.5, 1, 2] it gives "0.5". A null or empty list gives an empty string.
        /// </summary>
        public string GetMinPossibleValue()
        {
            if (SupportedValues != null && SupportedValues.Count > 0)
            {
                return SupportedValues[0].ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            return string.Empty;
        }
        /// <summary>
        /// Same rules using the last entry; [0.5, 1, 2] gives "2".
        /// </summary>
        public string GetMaxPossibleValue()
        {
            if (SupportedValues != null && SupportedValues.Count > 0)
            {
                return SupportedValues[SupportedValues.Count - 1].ToString(System.Globalization.CultureInfo.InvariantCulture);
            }

            return string.Empty;
        }

        #region IComparable implementation

        public int CompareTo(object obj)
        {
            if (obj is ClientTuningControl)
                return Id.CompareTo(((ClientTuningControl)obj).Id);

            // Any other object, null included, makes this control sort first.
            return -1;
        }

        #endregion
    }
}
