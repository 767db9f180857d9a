namespace BravaRex.Common
{
    using System.Reflection;

    /// <summary>
    /// Monitor ids and the id lists the client SDK's metadata names.
    /// </summary>
    public static partial class MonitorIdHelper
    {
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
