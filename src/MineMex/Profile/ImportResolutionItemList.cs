using System;
using System.Collections.Generic;

namespace MineMex.Profile
{
    /// <summary>
    /// The controls whose values profiles show in volts while the service takes millivolts, so a
    /// profile's value is scaled back before it is proposed.
    /// </summary>
    public static class ImportResolutionItemList
    {
        /// <summary>
        /// The voltage controls ProfileHelperMethods shows in volts.
        /// </summary>
        public static readonly List<uint> Items = new List<uint>() { 34, 79, 83, 85, 112, 10003, 32003 };

        /// <summary>
        /// Tells whether a control is one of them.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <returns>True when its value is shown in volts.</returns>
        public static bool isImportResolutionItem(TuningControlItem control)
        {
            return control != null && uint.TryParse(control.Id, out uint id) && Items.Contains(id);
        }
    }
}
