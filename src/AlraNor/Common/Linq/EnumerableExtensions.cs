using System;
using System.Collections.Generic;
using System.Linq;

namespace AlraNor.Common.Linq
{
    /// <summary>
    /// Sequence helpers that .NET Framework 4.8 lacks.
    /// </summary>
    internal static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (T item in source)
            {
                action(item);
            }
        }

        /// <summary>
        /// The first element of each key, in order.
        /// </summary>
        public static IEnumerable<T> DistinctBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
        {
            HashSet<TKey> seen = new HashSet<TKey>();
            foreach (T item in source)
            {
                if (seen.Add(keySelector(item)))
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// The largest element, or the default value of T for an empty sequence.
        /// </summary>
        public static T MaxOrDefault<T>(this IEnumerable<T> source)
        {
            return source.DefaultIfEmpty().Max();
        }
    }
}
