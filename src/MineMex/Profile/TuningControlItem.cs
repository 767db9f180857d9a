/*
 * Holds one tuning control as profiles present it: a text id, descriptive fields, four TuningValue
 * slots and the list of allowed values. The copy constructor takes scalar and string fields as
 * they are but builds new TuningValue objects, so changing the copy's values leaves the original's
 * untouched.
 */
using System.Collections.Generic;
using System.Linq;

namespace MineMex.Profile
{
    /// <summary>
    /// A tuning control as profiles show it: ids as text, values with their display text.
    /// </summary>
    public class TuningControlItem
    {
        /// <summary>
        /// Creates an empty control.
        /// </summary>
        public TuningControlItem()
        {
        }

        /// <summary>
        /// Copies a control; the values are copied, so the copy's values can change alone.
        /// </summary>
        /// <param name="copy">The control to copy.</param>
        public TuningControlItem(TuningControlItem copy)
        {
            // Strings are shared by reference, and since strings are immutable the two controls
            // cannot affect each other through them.
            this.Id = copy.Id;
            this.Name = copy.Name;
            this.Category = copy.Category;
            this.Description = copy.Description;
            this.Units = copy.Units;
            this.Enumeration = copy.Enumeration;
            this.Ratio = copy.Ratio;
            this.TrailLength = copy.TrailLength;
            this.ControlType = copy.ControlType;
            this.TuningOrder = copy.TuningOrder;
            this.ShowDisabled = copy.ShowDisabled;
            this.IsDisplayedInDap = copy.IsDisplayedInDap;
            this.IsEnabled = copy.IsEnabled;
            this.IsSettable = copy.IsSettable;
            this.IsRebootRequired = copy.IsRebootRequired;
            // The TuningValue copy constructor turns a null source into Value 0 with a null
            // Display, so each value slot of the copy is non-null even when the original's is
            // null.
            this.ActiveValue = new TuningValue(copy.ActiveValue);
            this.ProposedValue = new TuningValue(copy.ProposedValue);
            this.BootValue = new TuningValue(copy.BootValue);
            this.DefaultValue = new TuningValue(copy.DefaultValue);
            // A null list stays null. Otherwise a new list of copied values is built, so adding,
            // removing or editing entries does not affect the original.
            this.PossibleValues = copy.PossibleValues?.Select(v => new TuningValue(v)).ToList();
        }

        /// <summary>
        /// The id is text; isImportResolutionItem parses it with uint.TryParse, so a non-numeric id
        /// never counts as a voltage control.
        /// </summary>
        public string Id { get; set; }
        public string Name { get; set; }
        public string Category { get; set; }
        public string Description { get; set; }
        public string Units { get; set; }
        public string Enumeration { get; set; }
        public decimal Ratio { get; set; }
        public uint TrailLength { get; set; }
        public ControlType ControlType { get; set; }
        public int TuningOrder { get; set; }
        public bool ShowDisabled { get; set; }
        public bool IsDisplayedInDap { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsSettable { get; set; }
        public bool IsRebootRequired { get; set; }
        public TuningValue ActiveValue { get; set; }
        public TuningValue ProposedValue { get; set; }
        public TuningValue BootValue { get; set; }
        public TuningValue DefaultValue { get; set; }
        public List<TuningValue> PossibleValues { get; set; }
    }
}
