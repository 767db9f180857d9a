namespace BravaRex.Common
{
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// Names the control ids, which are the public static uint properties of this class.
    /// </summary>
    public static class ControlIdHelper
    {
        /// <summary>
        /// Returns the name of the property that holds the id, or the id in hex when none does.
        /// </summary>
        /// <param name="id">The control id.</param>
        /// <returns>The name.</returns>
        public static string ControlIdToString(uint id)
        {
            var property = typeof(ControlIdHelper).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(p => p.PropertyType == typeof(uint) && (uint)p.GetValue(null) == id);
            return property != null ? property.Name : string.Format("0x{0:X8}", id);
        }
    }
}
