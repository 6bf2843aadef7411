/*
 * Finds local extrema in a single pass with a state machine that alternates between seeking a
 * maximum and seeking a minimum. It then annotates each extremum with its differences to the
 * neighbouring extrema. SearchMaxima smooths the data with Arrays.SmoothingArray first and keeps
 * maxima above a percentage of the smoothed peak.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace VistaControl.Library.Math
{
    public class MinimaMaxima
    {
        public static MinMaxItem[] SearchMinimaMaxima(double[] data)
        {
            // state names the extremum sought next: a rise seeks a maximum and a fall seeks a
            // minimum. Flat stretches change nothing, so a plateau extremum is reported at its
            // last index, and the first and last samples are never reported. Example: {1, 3, 2, 4}
            // yields a maximum at 1 and a minimum at 2.
            MinMaxType state = MinMaxType.Unknown;
            Point PointPrevious = new Point(0, data[0]);
            List<MinMaxItem> Extremas = new List<MinMaxItem>();
            for (int i = 0; i < data.Length - 1; i++)
            {
                switch (state)
                {
                    case MinMaxType.Unknown:
                        if (data[i + 1] > data[i]) state = MinMaxType.Maxima;
                        if (data[i + 1] < data[i]) state = MinMaxType.Minima;
                        break;
                    case MinMaxType.Minima:
                        if (data[i + 1] > data[i])
                        {
                            //Add as Minima!
                            Extremas.Add(new MinMaxItem() { PixelPosition = i, Type = MinMaxType.Minima, Value = data[i] });
                            PointPrevious = new Point(i, data[i]);
                            state = MinMaxType.Maxima;
                        }
                        break;
                    case MinMaxType.Maxima:
                        if (data[i + 1] < data[i])
                        {
                            //Add as Maxima!
                            Extremas.Add(new MinMaxItem() { PixelPosition = i, Type = MinMaxType.Maxima, Value = data[i] });
                            PointPrevious = new Point(i, data[i]);
                            state = MinMaxType.Minima;
                        }
                        break;
                }
            }
            // Types alternate, so diffLeft and diffRight (this value minus its neighbours') are
            // positive for maxima and negative for minima. maxDiff takes the larger one, or the
            // only one at either end; a lone extremum keeps NaN in all three.
            for (int i = 0; i < Extremas.Count; i++)
            {
                if (i > 0) Extremas[i].diffLeft = Extremas[i].Value - Extremas[i - 1].Value;
                if (i < Extremas.Count - 1) Extremas[i].diffRight = Extremas[i].Value - Extremas[i + 1].Value;
                if (double.IsNaN(Extremas[i].diffLeft)) Extremas[i].maxDiff = Extremas[i].diffRight;
                else
                if (double.IsNaN(Extremas[i].diffRight)) Extremas[i].maxDiff = Extremas[i].diffLeft;
                else
                    Extremas[i].maxDiff = System.Math.Max(Extremas[i].diffLeft, Extremas[i].diffRight);
            }
            return Extremas.ToArray();
        }

        /// <summary>
        /// Positions refer to the smoothed array, which has the same length as data. With the
        /// default 10 percent, a smoothed peak of 200 gives a cut-off of 20. A SmoothingRadius of 0
        /// makes SmoothingArray return null, and Max then throws.
        /// </summary>
        public static MinMaxItem[] SearchMaxima (double[] data, int SmoothingRadius = 3, int SmoothingIterations = 3, double thresholdPercent = 10)
        {
            double[] smoothed = Arrays.SmoothingArray(data, SmoothingRadius, SmoothingIterations);
            double threshold = smoothed.Max() * thresholdPercent / 100;
            MinMaxItem[] minMax = SearchMinimaMaxima(smoothed);
            List<MinMaxItem> maxima = new List<MinMaxItem>();
            foreach (var x in minMax)
            {
                if (x.Type == MinMaxType.Maxima && x.Value >= threshold)
                    maxima.Add(x);
            }
            return maxima.ToArray();
        }
    }

    /*****************************************/
    /* Minima / Maxima detection             */
    /*****************************************/

    public class MinMaxItem
    {
        public override string ToString()
        {
            return Type.ToString() + ";" + PixelPosition.ToString() + ";" + Value.ToString() + ";" + diffLeft.ToString() + ";" + diffRight.ToString() + ";" + maxDiff.ToString();
        }

        public MinMaxType Type = MinMaxType.Unknown;
        public int PixelPosition = 0;
        public double Value = 0;
        /// <summary>
        /// NaN stands for no neighbouring extremum on this side.
        /// </summary>
        public double diffLeft = Double.NaN;
        public double diffRight = Double.NaN;
        public double maxDiff = Double.NaN;
    }
}
