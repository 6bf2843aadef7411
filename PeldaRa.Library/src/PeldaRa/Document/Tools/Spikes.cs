using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace PeldaRa.Document.Tools
{
    /// <summary>
    /// Removes spikes (narrow positive peaks such as cosmic rays) from a line of a frame by
    /// replacing them with the straight line between their borders.
    /// </summary>
    public static class Spikes
    {
        /// <summary>
        /// Removes the spike at xPos on line yPos when its half width (Math.GetHalfWidth) is at
        /// most maxHalfWidth pixels. Returns true when the spike was removed.
        /// </summary>
        public static bool RemoveSpike(Document doc, ref Frame frame, int xPos, int yPos, double maxHalfWidth)
        {
            List<Point> points = Math.GetPoints(frame, xPos, yPos);
            double? halfWidth = Math.GetHalfWidth(points);
            if (points == null || halfWidth == null || halfWidth > maxHalfWidth) return false;
            Interpolate(frame, (int)points.First().X, (int)points.Last().X, yPos);
            return true;
        }

        /// <summary>
        /// Repeats up to maxIterations times: every local maximum of line yPos that is a spike
        /// (see RemoveSpike) is removed. Stops early when a pass removes nothing.
        /// </summary>
        public static void RemoveSpikes(Document doc, ref Frame frame, int yPos, int maxIterations, double maxHalfWidth)
        {
            for (int i = 0; i < maxIterations; i++)
            {
                bool removed = false;
                foreach (Point peak in frame.SearchAllPeaks(yPos))
                    removed |= RemoveSpike(doc, ref frame, (int)peak.X, yPos, maxHalfWidth);
                if (!removed) break;
            }
        }

        /// <summary>
        /// Replaces the values of line yPos between the left and right edge of the area (given in
        /// the document's x-axis values) by the straight line between the edge pixels.
        /// </summary>
        public static void InterpolateArea(Document doc, ref Frame frame, Rect areaAxisCoordinates, int yPos)
        {
            double[] axis = doc.GetCalibrationArray();
            int left = (int)doc.xCalibration.GetPixelPositionFromValue(axis, areaAxisCoordinates.Left, doc.xCalibration.DisplayUnit) - 1;
            int right = (int)doc.xCalibration.GetPixelPositionFromValue(axis, areaAxisCoordinates.Right, doc.xCalibration.DisplayUnit) - 1;
            Interpolate(frame, System.Math.Min(left, right), System.Math.Max(left, right), yPos);
        }

        private static void Interpolate(Frame frame, int left, int right, int yPos)
        {
            if (left < 0 || right >= frame.xDim || right - left < 2) return;
            double start = frame.GetValueAt(left, yPos), end = frame.GetValueAt(right, yPos);
            for (int x = left + 1; x < right; x++)
                frame.SetValueAt(x, yPos, start + (end - start) * (x - left) / (right - left));
        }
    }
}
