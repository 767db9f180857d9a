namespace BravaRex.Common
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Extensions on sequences.
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Tells whether any item of the sequence matches the predicate.
        /// </summary>
        /// <typeparam name="T">The item type.</typeparam>
        /// <param name="source">The sequence.</param>
        /// <param name="predicate">The predicate.</param>
        /// <returns>True when an item matches.</returns>
        public static bool Contains<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            return source.Any(predicate);
        }
    }
}
