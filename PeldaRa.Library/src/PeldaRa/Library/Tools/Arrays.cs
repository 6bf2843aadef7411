/*
 * Numeric and LINQ-style helpers: three ways to build evenly spaced position lists, first-wins
 * MaxBy/MinBy selectors, and ordering whose direction is chosen at runtime. Two array lookups are
 * inverses of each other: GetInterpolatedValue turns a fractional index into a linearly
 * interpolated value, and GetCorrectArrayPosition turns a value back into a fractional index
 * within an ascending array. The methods share no state and can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PeldaRa.Library.Tools
{

	public static class Arrays
	{
		#region Creation

		/// <summary>
		/// Steps from 'from' toward 'to' by repeated addition. A positive step includes 'to' when
		/// it is reached, e.g. (0, 1, 0.25) gives 0, 0.25, 0.5, 0.75, 1. A negative step stops
		/// before 'to', e.g. (1, 0, -0.25) gives 1, 0.75, 0.5, 0.25. A zero step returns null
		/// instead of looping forever.
		/// </summary>
		public static List<double> CreatePositionList(double from, double to, double step)
		{
			List<double> posList = new List<double>();

			if (step < 0)
			{
				for (double pos = from; pos > to; pos += step)
				{
					posList.Add(pos);
				}
			}
			else if (step > 0)
			{
				for (double pos = from; pos <= to; pos += step)
				{
					posList.Add(pos);
				}
			}
			else
				return null;

			return posList;
		}

		/// <summary>
		/// Spreads numPoints values evenly with both ends included: (0, 10, 5) gives step 2.5 and
		/// 0, 2.5, 5, 7.5, 10. The step divides by numPoints - 1, so a finite step needs at least
		/// two points; zero or fewer points give an empty list.
		/// </summary>
		public static List<double> CreatePositionList(double from, double to, int numPoints)
		{
			double step = (to - from) / (numPoints - 1);

			List<double> posList = new List<double>();

			for (int n = 0; n < numPoints; n++)
			{
				posList.Add(from + n * step);
			}

			return posList;
		}

		/// <summary>
		/// Covers center ± range with both ends included: center 5, range 2 and 5 points give from
		/// 3, step 1, and 3, 4, 5, 6, 7.
		/// </summary>
		public static List<double> CreatePositionList(double center, int range, int numPoints)
		{
			List<double> posList = new List<double>();

			double from = center - range;
			double step = range * 2.0 / (numPoints - 1);
			for (int n = 0; n < numPoints; n++)
			{
				posList.Add(from + step * n);
			}

			return posList;
		}

		#endregion

		public static TSource MaxBy<TSource, TKey>(
			this IEnumerable<TSource> source,
			Func<TSource, TKey> selector)
		{
			return MaxBy(source, selector, Comparer<TKey>.Default);
		}

		/// <summary>
		/// Makes one pass, keeping the element with the greatest key; the strict &gt; keeps the
		/// first of several equal keys. An empty sequence throws rather than returning a default.
		/// </summary>
		public static TSource MaxBy<TSource, TKey>(
			this IEnumerable<TSource> source,
			Func<TSource, TKey> selector,
			IComparer<TKey> comparer)
		{
			if (source == null) throw new ArgumentNullException("source");
			if (selector == null) throw new ArgumentNullException("selector");
			if (comparer == null) throw new ArgumentNullException("comparer");
			using (IEnumerator<TSource> sourceIterator = source.GetEnumerator())
			{
				if (!sourceIterator.MoveNext())
				{
					throw new InvalidOperationException("Sequence contains no elements");
				}
				TSource max = sourceIterator.Current;
				TKey maxKey = selector(max);
				while (sourceIterator.MoveNext())
				{
					TSource candidate = sourceIterator.Current;
					TKey candidateProjected = selector(candidate);
					if (comparer.Compare(candidateProjected, maxKey) > 0)
					{
						max = candidate;
						maxKey = candidateProjected;
					}
				}
				return max;
			}
		}
		public static TSource MinBy<TSource, TKey>(
			this IEnumerable<TSource> source,
			Func<TSource, TKey> selector)
		{
			return MinBy(source, selector, Comparer<TKey>.Default);
		}
		/// <summary>
		/// Mirrors MaxBy with a strict &lt;, so the first of several equal smallest keys is
		/// returned.
		/// </summary>
		public static TSource MinBy<TSource, TKey>(
			this IEnumerable<TSource> source,
			Func<TSource, TKey> selector,
			IComparer<TKey> comparer)
		{
			if (source == null) throw new ArgumentNullException("source");
			if (selector == null) throw new ArgumentNullException("selector");
			if (comparer == null) throw new ArgumentNullException("comparer");
			using (IEnumerator<TSource> sourceIterator = source.GetEnumerator())
			{
				if (!sourceIterator.MoveNext())
				{
					throw new InvalidOperationException("Sequence contains no elements");
				}
				TSource min = sourceIterator.Current;
				TKey minKey = selector(min);
				while (sourceIterator.MoveNext())
				{
					TSource candidate = sourceIterator.Current;
					TKey candidateProjected = selector(candidate);
					if (comparer.Compare(candidateProjected, minKey) < 0)
					{
						min = candidate;
						minKey = candidateProjected;
					}
				}
				return min;
			}
		}
		public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
		{
			if (source == null) throw new ArgumentNullException("source");
			if (action == null) throw new ArgumentNullException("action");

			foreach (T item in source)
			{
				action(item);
			}
		}

		/// <summary>
		/// A runtime flag picks OrderBy or OrderByDescending; the ThenBy overloads do the same for
		/// secondary keys.
		/// </summary>
		public static IOrderedEnumerable<T> OrderBy<T, TKey>(this IEnumerable<T> sequence, Func<T, TKey> keySelector, OrderByDirection direction)
		{
			return direction == OrderByDirection.Ascending ? sequence.OrderBy(keySelector) : sequence.OrderByDescending(keySelector);
		}

		public static IOrderedEnumerable<T> OrderBy<T, TKey>(this IEnumerable<T> sequence, Func<T, TKey> keySelector, IComparer<TKey> comparer, OrderByDirection direction)
		{
			return direction == OrderByDirection.Ascending ? sequence.OrderBy(keySelector, comparer) : sequence.OrderByDescending(keySelector, comparer);
		}

		public static IOrderedEnumerable<T> ThenBy<T, TKey>(this IOrderedEnumerable<T> sequence, Func<T, TKey> keySelector, OrderByDirection direction)
		{
			return direction == OrderByDirection.Ascending ? sequence.ThenBy(keySelector) : sequence.ThenByDescending(keySelector);
		}

		public static IOrderedEnumerable<T> ThenBy<T, TKey>(this IOrderedEnumerable<T> sequence, Func<T, TKey> keySelector, IComparer<TKey> comparer, OrderByDirection direction)
		{
			return direction == OrderByDirection.Ascending ? sequence.ThenBy(keySelector, comparer) : sequence.ThenByDescending(keySelector, comparer);
		}
        
		/// <summary>
		/// Reads arr at a fractional index by interpolating between the two neighbours: arr {10,
		/// 20, 40} at 1.25 gives index 1, remainder 0.25, and 20 + 20 * 0.25 = 25. Positions below
		/// 0, or at or beyond the last index, clamp to the end values; null or empty arrays give
		/// NaN.
		/// </summary>
		public static double GetInterpolatedValue(double[] arr, double pos)
        {
            if (arr == null || arr.Length == 0)
                return double.NaN;
            else if (pos < 0)
                return arr[0];
            else if (pos >= arr.Length - 1)
                return arr[arr.Length - 1];

            int index = (int)pos;
			double remainder = pos - index;

			double value1 = arr[index];
			double value2 = arr[index + 1];

			//interpolation
			double value = value1 + ((value2 - value1) * remainder);

            return value;
        }

		/// <summary>
		/// Inverse of GetInterpolatedValue for ascending arrays: finds the segment that holds value
		/// and returns its fractional index. For {10, 20, 40} and 30 the segment is n = 1, giving 1
		/// + 10 / 20 = 1.5. Values outside the first and last element give NaN, as does a value
		/// that no segment brackets.
		/// </summary>
		public static double GetCorrectArrayPosition(double[] arr, double value)
        {
            if (arr == null || arr.Length == 0 || value < arr[0] || value > arr[arr.Length - 1])
                return double.NaN;

			if (value == arr[0])
                return 0;           //first datapoint

			if (value == arr[arr.Length - 1])
				return arr.Length - 1;		//last datapoint

			for (int n = 0; n < arr.Length - 1; n++)       //-1 because the last element has no next one
			{
				double value1 = arr[n];
				double value2 = arr[n + 1];

				if (value == value1)
					return n;

				if (value == value2)
					return(n + 1);

				if (value > value1 && value < value2)
				{
					//interpolation
					double i1 = (double)(value - value1);
					double i2 = (double)(value2 - value1);
					double i3 =  i1 / i2;
					return n + i3;
				}

			}
			
			return double.NaN;
		}

		/// <summary>
		/// Index of the largest element, taking the first one on ties; -1 for null or empty input.
		/// </summary>
		public static int GetMaxPosition(double[] arr)
        {
            if (arr == null || arr.Length == 0)
                return -1;

            double maxValue = arr[0];
			int maxPosition = 0;
			for (int n = 1; n < arr.Length; n++)
			{
				if (arr[n] > maxValue)
				{
					maxValue = arr[n];
					maxPosition = n;
				}
			}

			return maxPosition;
		}
	}
}
