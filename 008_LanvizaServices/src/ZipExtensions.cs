/*
 * Zip extension methods walk two to five sequences in lockstep, yielding a tuple, or for one
 * overload a selector result, per position. Every overload stops at the end of the shortest
 * sequence, and since each is an iterator, no sequence is enumerated until the result is.
 */
using System;
using System.Collections.Generic;

namespace Lanviza.Services
{
    public static class ZipExtensions
    {
        /// <summary>
        /// Tuple Zip for C#7:
        /// Stash in a extension util file and add using to access the extension
        /// From SO: https://stackoverflow.com/questions/30605589/is-there-a-net-zip-method-for-more-than-2-sequences 
        /// </summary>
        public static IEnumerable<(T1 first, T2 second)> Zip<T1, T2>(this IEnumerable<T1> first,
        IEnumerable<T2> second)
        {
            // The enumerators are created on first iteration and disposed when the loop ends or
            // when the consumer disposes the result early.
            using (var iterator1 = first.GetEnumerator())
            using (var iterator2 = second.GetEnumerator())
            {
                // && short-circuits, so once the first sequence ends the second is not advanced
                // again; for a first of 2 items and a second of 5, two pairs are yielded and the
                // second has been advanced only twice.
                while (iterator1.MoveNext() && iterator2.MoveNext())
                {
                    yield return (iterator1.Current, iterator2.Current);
                }
            }
        }

        /// <summary>
        /// Same lockstep rule with three sequences; the tuple elements are named first, second and
        /// third.
        /// </summary>
        public static IEnumerable<(TFirst first, TSecond second, TThird third)> Zip<TFirst, TSecond, TThird>(
            this IEnumerable<TFirst> first, IEnumerable<TSecond> second, IEnumerable<TThird> third)
        {
            using (var iterator1 = first.GetEnumerator())
            using (var iterator2 = second.GetEnumerator())
            using (var iterator3 = third.GetEnumerator())
            {
                while (iterator1.MoveNext() && iterator2.MoveNext() && iterator3.MoveNext())
                {
                    yield return (iterator1.Current, iterator2.Current, iterator3.Current);
                }
            }
        }

        /// <summary>
        /// 4-way-zip
        /// From SO: https://stackoverflow.com/a/68058286
        /// </summary>
        public static IEnumerable<(T1, T2, T3, T4)> Zip<T1, T2, T3, T4>(
        this IEnumerable<T1> t1,
        IEnumerable<T2> t2,
        IEnumerable<T3> t3,
        IEnumerable<T4> t4)
        {
            using (var i1 = t1.GetEnumerator())
            using (var i2 = t2.GetEnumerator())
            using (var i3 = t3.GetEnumerator())
            using (var i4 = t4.GetEnumerator())
            {
                // Checks run left to right, so any sequence after one that has ended is not
                // advanced for that final step.
                while (i1.MoveNext() && i2.MoveNext() && i3.MoveNext() && i4.MoveNext())
                {
                    yield return (i1.Current, i2.Current, i3.Current, i4.Current);
                }
            }
        }

        /// <summary>
        /// 4-way-zip with selector
        /// From SO: https://stackoverflow.com/a/68058286
        /// </summary>
        public static IEnumerable<O> Zip<T1, T2, T3, T4, O>(
        this IEnumerable<T1> t1,
        IEnumerable<T2> t2,
        IEnumerable<T3> t3,
        IEnumerable<T4> t4,
        Func<T1, T2, T3, T4, O> selector)
        {
            using (var i1 = t1.GetEnumerator())
            using (var i2 = t2.GetEnumerator())
            using (var i3 = t3.GetEnumerator())
            using (var i4 = t4.GetEnumerator())
            {
                while (i1.MoveNext() && i2.MoveNext() && i3.MoveNext() && i4.MoveNext())
                {
                    // The selector runs once per complete position, only as the result is
                    // iterated, so its side effects happen while the caller enumerates.
                    yield return selector(i1.Current, i2.Current, i3.Current, i4.Current);
                }
            }
        }

        // Overload to support 5 sequences
        /// <summary>
        /// This extension uses C# tuple support
        /// </summary>
        public static IEnumerable<(T1, T2, T3, T4, T5)> Zip<T1, T2, T3, T4, T5>(
        this IEnumerable<T1> t1,
        IEnumerable<T2> t2,
        IEnumerable<T3> t3,
        IEnumerable<T4> t4,
        IEnumerable<T5> t5)
        {
            using (var i1 = t1.GetEnumerator())
            using (var i2 = t2.GetEnumerator())
            using (var i3 = t3.GetEnumerator())
            using (var i4 = t4.GetEnumerator())
            using (var i5 = t5.GetEnumerator())
            {
                // The result length equals the shortest of the five; for example, lengths 3, 4, 3,
                // 7 and 5 give three tuples.
                while (i1.MoveNext() && i2.MoveNext() && i3.MoveNext() && i4.MoveNext() && i5.MoveNext())
                {
                    yield return (i1.Current, i2.Current, i3.Current, i4.Current, i5.Current);
                }
            }
        }
    }
}
