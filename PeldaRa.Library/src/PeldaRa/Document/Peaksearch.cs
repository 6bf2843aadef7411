/*
 * Finds strict local maxima and minima in an ordered list of points by their Y values. Calc first
 * removes each point whose Y equals the Y of the point before it, so a flat top counts as one
 * point. It then compares every interior point with its two neighbours, and finally measures the X
 * distances between consecutive maxima and between consecutive minima.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace PeldaRa.Document {
    /// <summary>
    /// Zusammenfassung für Peaksearch.
    /// </summary>
    public class Peaksearch {
        /// <summary>
        /// Holds the input points in order; Calc removes entries from it during deduplication.
        /// </summary>
        List<Point> list = new List<Point>();
        List<Point> listMaxima = new List<Point>();
        List<Point> listMinima = new List<Point>();

        /// <summary>
        /// Berechnet die Maxima und Minima.
        /// </summary>
        public void Calc() {
            //Doppelte Punkte löschen
            for (int i = list.Count - 2; i >= 0; i--) {
                // Walking backwards keeps the indices still to be visited valid after RemoveAt.
                // Example: Y values 1, 3, 3, 2 become 1, 3, 2, so that 3 is then found as a
                // maximum.
                Point previous = list[i];
                Point current = list[i + 1];
                if (previous.Y == current.Y)
                    list.RemoveAt(i + 1);
            }

            //für Maxima
            for (int i = 1; i < list.Count - 1; i++) {
                // The first and last points have only one neighbour and are never reported.
                Point prev = list[i - 1];
                Point curr = list[i];
                Point next = list[i + 1];
                if (IsMaximum(prev, curr, next))
                    listMaxima.Add(curr);
            }

            //für Minima
            for (int i = 1; i < list.Count - 1; i++) {
                Point prev = list[i - 1];
                Point curr = list[i];
                Point next = list[i + 1];
                if (IsMinimum(prev, curr, next))
                    listMinima.Add(curr);
            }
            
            //calculate average distance between two adjacent peaks
            Point[] maxCoords = listMaxima.ToArray();
            Point[] minCoords = listMinima.ToArray();
            double[] stepLengthListMax = null;
            if (maxCoords.Length > 1) {
                // Holds n-1 gaps for n maxima; for example, maxima at X 2, 5 and 9 give 3 and 4.
                stepLengthListMax = new double[maxCoords.Length - 1];
                for (int i = 1; i < maxCoords.Length; i++) {
                    stepLengthListMax[i - 1] = Math.Abs(maxCoords[i].X - maxCoords[i - 1].X);
                }
            }
            double[] stepLengthListMin = null;
            if (minCoords.Length > 1) {
                stepLengthListMin = new double[minCoords.Length - 1];
                for (int i = 1; i < minCoords.Length; i++) {
                    stepLengthListMin[i - 1] = Math.Abs(minCoords[i].X - minCoords[i - 1].X);
                }
            }

        }

        private static bool IsMaximum(Point prev, Point curr, Point next) {
            // The comparisons are strict, and after deduplication a point never has the same Y as
            // its neighbours.
            if (curr.Y > prev.Y && curr.Y > next.Y)
                return true;
            else
                return false;
        }

        private static bool IsMinimum(Point prev, Point curr, Point next) {
            if (curr.Y < prev.Y && curr.Y < next.Y)
                return true;
            else
                return false;
        }
    }
}
