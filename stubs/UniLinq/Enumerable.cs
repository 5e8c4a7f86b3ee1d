// Working replacement for UniLinq (LINQ to objects for Unity), handing on to System.Linq.
using System;
using System.Collections.Generic;

namespace UniLinq
{
    /// <summary>
    /// UniLinq has all of LINQ's operators; this gives only three.
    /// </summary>
    public static class Enumerable
    {
        public static IEnumerable<T> Where<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            return System.Linq.Enumerable.Where(source, predicate);
        }

        public static IEnumerable<TR> Select<T, TR>(this IEnumerable<T> source, Func<T, TR> selector)
        {
            return System.Linq.Enumerable.Select(source, selector);
        }

        public static T FirstOrDefault<T>(this IEnumerable<T> source)
        {
            return System.Linq.Enumerable.FirstOrDefault(source);
        }
    }
}
