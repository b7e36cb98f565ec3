using System;
using System.Collections.Generic;
using System.Linq;

namespace Utilities
{
    public static class CollectionExtensions
    {
        public static bool ContainsAll<T>(this IEnumerable<T> source, IEnumerable<T> items)
        {
            return items.All(i => source.Contains(i));
        }

        /// <summary>
        /// Returns the first generator(i), for i = 1, 2, ..., that no item matches.
        /// </summary>
        public static string GetUniqueID<T>(this IEnumerable<T> items, Func<int, string> generator, Func<T, string, bool> match)
        {
            for (int i = 1; ; i++)
            {
                string id = generator(i);
                if (!items.Any(item => match(item, id)))
                    return id;
            }
        }

        /// <summary>
        /// Joins the selected texts of the items with the separator.
        /// </summary>
        public static string ToString<T>(this IEnumerable<T> items, Func<T, string> selector, string separator)
        {
            return string.Join(separator, items.Select(selector));
        }

        /// <summary>
        /// Adds to the collection the items it does not hold yet.
        /// </summary>
        public static void MergeIn<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                if (!collection.Contains(item))
                    collection.Add(item);
            }
        }
    }
}
