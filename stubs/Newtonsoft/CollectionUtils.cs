// Stand-in for the AddRange extension of Newtonsoft.Json.Utilities, which the served Newtonsoft.Json keeps internal.
using System.Collections.Generic;

namespace Newtonsoft.Json.Utilities
{
    public static class CollectionUtils
    {
        /// <summary>Adds every item; a null collection adds nothing.</summary>
        public static void AddRange<T>(this IList<T> initial, IEnumerable<T> collection)
        {
            if (collection == null) return;
            foreach (var item in collection) initial.Add(item);
        }
    }
}
