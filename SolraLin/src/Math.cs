/*
 * Array helpers for the sensor profile: summing bins, a moving average and finding the largest
 * sample.
 */
using System;
using System.Windows;

namespace SolraLin
{
	public static class Math
	{
		/// <summary>
		/// Sums each group rather than averaging it, so 128 samples with xBin 4 give 32 sums; a
		/// length not divisible by xBin returns the input unchanged.
		/// </summary>
		public static double[] Binning (double[] data, int xBin)
		{
			if (xBin < 2)
				return data;

			int lenData = data.Length;

			int lenArray = lenData / xBin;

			int index = 0;
			if (lenArray * xBin != lenData)
				return data;

			double[] resData = new double[lenArray];

			for (int i = 0; i < lenArray; i++)
				for (int j = 0; j < xBin; j++)
				{
					if (index < data.Length)
						resData[i] += data[index++];
				}
			return resData;
		}

		/// <summary>
		/// Each output averages the in-range samples from i - range to i + range - 1; if the array
		/// is not longer than 2 * range, a zero-filled array is returned.
		/// </summary>
		public static double[] Smoothing (double[] data, int range)
		{
			if (data == null)
				return data;

			int dataLen = data.Length;
			double[] resData = new double[dataLen];

			if (dataLen > range * 2)
			{
				for (int i = 0; i < dataLen; i++)
				{
					int count = 0;
					double sum = 0;

					for (int j = i - range; j < i + range; j++)
					{
						if (j >= 0 && j < dataLen)
						{
							sum += data[j];
							count++;
						}
					}

					if (count > 1)
					{
						resData[i] = sum / count;
					}
				}
			}
			return resData;
		}

		// return: Point.X = Index, Point.Y = Value
		public static Point? SearchMaxPeakPosition (double[] data)
		{
			if (data == null)
				return null;

			// Starting at double.MinValue lets any value win; on ties the first index is kept.
			Point pt = new Point(0, double.MinValue);

			for (int i = 0; i < data.Length; i++)
			{
				if (data[i] > pt.Y)
					pt = new Point(i, data[i]);
			}
			return pt;
		}
	}
}
