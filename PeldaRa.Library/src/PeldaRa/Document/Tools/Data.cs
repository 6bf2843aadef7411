/*
 * Finds the smallest and largest value in a 3D or 1D array of doubles with one pass over every
 * element.
 */
using System;

namespace PeldaRa.Document.Tools
{
    public static class Data
    {
        public static void GetMinMax(double[,,] data, out double min, out double max)
        {
            int xDim = data.GetLength(0);
            int yDim = data.GetLength(1);
            int zDim = data.GetLength(2);
            // Starting from opposite extremes lets the first element set both results. An empty
            // array leaves min at Double.MaxValue and max at Double.MinValue, and NaN elements
            // fail both comparisons, so they are ignored.
            min = Double.MaxValue;
            max = Double.MinValue;

            //Function for searching min and max
            double currentValue = 0;
            // Loop order only affects memory access, since every element is visited once.
            for (int z = 0; z < zDim; z++)
            {
                for (int y = 0; y < yDim; y++)
                {
                    for (int x = 0; x < xDim; x++)
                    {
                        currentValue = data[x, y, z];
                        if (currentValue < min) min = currentValue;
                        if (currentValue > max) max = currentValue;
                    }
                }
            }
        }

        public static void GetMinMax(double[] data, out double min, out double max)
        {
            int yDim = data.GetLength(0);
            min = Double.MaxValue;
            max = Double.MinValue;

            //Function for searching min and max
            double currentValue = 0;

            for (int y = 0; y < yDim; y++)
            {
                currentValue = data[y];
                if (currentValue < min) min = currentValue;
                if (currentValue > max) max = currentValue;
            }
        }
    }
}
