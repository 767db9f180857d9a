// Stand-in for Prism's navigation parameters: named values, null for a name not given.
namespace Prism.Regions
{
    using System.Collections.Generic;

    /// <summary>
    /// Named values passed with a navigation request.
    /// </summary>
    public class NavigationParameters
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        /// <summary>
        /// Gets the value given under a name, or null when none was given.
        /// </summary>
        /// <param name="key">The parameter's name.</param>
        /// <returns>The value or null.</returns>
        public object this[string key]
        {
            get { return this.values.TryGetValue(key, out var value) ? value : null; }
        }

        /// <summary>
        /// Adds a named value.
        /// </summary>
        /// <param name="key">The parameter's name.</param>
        /// <param name="value">The value.</param>
        public void Add(string key, object value)
        {
            this.values.Add(key, value);
        }
    }
}
