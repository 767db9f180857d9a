namespace BravaRex.Common
{
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// Names the monitor ids, which are the public static uint properties of this class.
    /// </summary>
    public static class MonitorIdHelper
    {
        /// <summary>
        /// Returns the name of the property that holds the id, or the id in hex when none does.
        /// </summary>
        /// <param name="id">The monitor id.</param>
        /// <returns>The name.</returns>
        public static string MonitorIdToString(uint id)
        {
            var property = typeof(MonitorIdHelper).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(p => p.PropertyType == typeof(uint) && (uint)p.GetValue(null) == id);
            return property != null ? property.Name : string.Format("0x{0:X8}", id);
        }

        /// <summary>
        /// Reads a public static property of this class by name, as the metadata names id lists.
        /// </summary>
        /// <typeparam name="T">The property's type.</typeparam>
        /// <param name="name">The property name.</param>
        /// <returns>The value, or default when there is no such property of that type.</returns>
        public static T GetStaticPropertyByName<T>(string name)
        {
            return typeof(MonitorIdHelper).GetProperty(name, BindingFlags.Public | BindingFlags.Static)?.GetValue(null) is T value ? value : default(T);
        }
    }
}
