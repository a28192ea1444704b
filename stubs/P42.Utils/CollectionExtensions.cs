// Stand-in for P42.Utils: the one collection helper the app calls.
using System.Collections.Generic;

namespace P42.Utils
{
    public static class CollectionExtensions
    {
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                collection.Add(item);
            }
        }
    }
}
