/*
 * Replaces each element of a 1D array by the sum of its neighbours up to Radius-1 positions away
 * on either side, counting positions outside the array as zero. The pass is repeated Iterations
 * times, each time on the previous result. The nested ProcessData class builds all-ones weight
 * vectors, and GetArray uses its middle one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PeldaRa.Document.Tools
{
    public static class Integral
    {
        /// <summary>
        /// Array length of the latest GetArray call, shared by all calls because it is static.
        /// </summary>
        static int xDim;

        public static double[] GetArray(double[] docData, int Radius=5, int Iterations = 1)
        {
            xDim = docData.Length;

            // A radius below one gives no window, so null is returned. Iterations of zero or less
            // return an unchanged copy.
            if (Radius < 1) return null;

            double[] ret = (double[])docData.Clone();
            
            //Creating Lookup Table
            ProcessData p = new ProcessData(Radius);

            for (int i = 0; i < Iterations; i++)
            {
                // Each pass reads a snapshot of the previous result, so sums written earlier in
                // the pass do not feed later positions.
                double[] src = (double[])ret.Clone();
                for (int x = 0; x < xDim; x++)
                {
                    double yVal = 0;
                    double divisor = 0;

                    //Calculating (zero padding)

                    int vectorPos = p.data.Count()/2;
                    // The window holds 2*Radius-1 ones centred on x. With Radius 2, one pass turns
                    // [1,2,3] into [3,6,5], and Radius 1 leaves the input unchanged.
                    double[] idt = p.data[vectorPos];
                    if (idt != null)
                    {
                        int len = idt.Length;

                        int xOffset = x - len / 2;

                        for (int xp = 0; xp < len; xp++)
                        {
                            int pos = xOffset + xp;
                            double coef = idt[xp];

                            if (pos >= 0 && pos < xDim)
                            {
                                yVal += src[pos] * (double)coef;
                                divisor += coef;
                            }
                        }
                    }


                    //Writing values
                    ret[x] = yVal;
                }

                
            }



            return ret;
        }

        private static bool IsPositionValid(int xPos)
        {
            if ((xPos < 0) || (xPos >= xDim)) return false;
            else return true;
        }

        private class ProcessData
        {
            public List<double[]> data = new List<double[]>();

            public double[] dataProcess = null;

            public ProcessData(int radius)
            {
                dataProcess = buildProcessData(radius);

                // dataProcess is all ones, so each scaled radius equals radius and data receives
                // 2*radius-1 identical vectors.
                for (int i = 0; i < dataProcess.Length; i++)
                {
                    int r = (int)(dataProcess[i] * (double)radius);
                    data.Add(buildProcessData(r));
                }
            }

            private double[] buildProcessData(int radius)
            {
                if (radius == 0) return null;
                double sum = 0;
                double[] vector = new double[radius * 2 - 1];
                for (int i = 0; i < vector.Length; i++)
                {
                    vector[i] = (double)1;
                    sum += vector[i];
                }

                if (vector.Length == 0)return null;
                else return vector;
            }
        }
    }
}
