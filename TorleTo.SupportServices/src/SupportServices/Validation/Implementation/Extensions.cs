/*
 * Adds a lazy operator that yields items up to and including the first one the predicate accepts.
 */
namespace TorleTo.SupportServices.Validation.Implementation
{
    #region Namespace Imports

    using System;
    using System.Collections.Generic;

    #endregion

    internal static class Extensions
    {
        #region Public Methods

        public static IEnumerable<T> TakeUntilInclusive<T>(this IEnumerable<T> items, Predicate<T> predicate)
        {
            foreach (T item in items)
            {
                // Yielding before the test keeps the matching item, so 1, 2, 3 with x == 2 gives
                // 1, 2.
                yield return item;

                if (predicate(item))
                {
                    yield break;
                }
            }
        }

        #endregion
    }
}
