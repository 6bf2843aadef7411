/*
 * Measures how wide a peak in one row of a Frame is at half its height. GetPoints walks outward
 * from a pixel while values keep falling, tolerating maxFails rises, and returns the samples
 * between the two stopping points as (pixel, value) pairs. GetHalfWidth and GetHalfWidthValues
 * take the highest sample, place the half height midway between it and the mean of the two end
 * samples, and linearly interpolate where the samples cross that level on each side. GetHalfHeight
 * returns only that level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace PeldaRa.Document.Tools
{
    public static class Math
    {
        /// <summary>
        /// Uses maxFails 0, so each side stops at its first rise.
        /// </summary>
        public static double? GetHalfWidth(Frame frame, int peakPosition, int yPos = 0)
        {
            return GetHalfWidth(GetPoints(frame, peakPosition, yPos));
        }

        public static List<Point> GetPoints(Frame frame, int peakPosition, int yPos = 0, int maxFails = 0)
        {
            List<Point> points = new List<Point>();

            int i;
            // fails counts every rise over the whole walk of one side and is not reset when values
            // fall again.
            int fails = 0;
            double currValue;
            double value;

            value = GetDataValue(frame, peakPosition, yPos);

            int leftHalfWidth = 0;

           
            // Border on left side
            currValue = value;
            // Each side walks at most 249 pixels. If no stopping rise appears, the half width
            // stays 0 and the method returns null. Reads past the left edge repeat pixel 0, so a
            // row that keeps falling to the edge also gives null.
            for (i = 1; i < 250; i++)
            {
                double val = GetDataValue(frame, peakPosition - i, yPos);

                double diffAbs = System.Math.Abs(currValue - val);
                double ratioLin = val / currValue;
                double ratioRel = System.Math.Abs(currValue - val)/System.Math.Max(currValue, val);

                if (val > currValue)
                {
                    fails++;
                    if (fails> maxFails)
                    {
                        // The border is the last pixel before the rise. A rise does not update
                        // currValue, so later samples are compared with the last accepted lower
                        // value.
                        leftHalfWidth = i - 1;
                        break;
                    }
                }
                else currValue = val;

            }

            //Border on right side
            int rightHalfWidth = 0;
            fails = 0;
            currValue = value;
            for (i = 1; i < 250; i++)
            {
                double val = GetDataValue(frame, peakPosition + i, yPos);
                double diffAbs = System.Math.Abs(currValue - val);
                double ratioLin = val / currValue;

                if (val > currValue)
                {
                    fails++;
                    if (fails > maxFails)
                    {
                        rightHalfWidth = i - 1;
                        break;
                    }
                }
                else currValue = val;

            }
            
            // For the row [2,1,3,5,4,2,3] and peak 3, the left walk sees 2 after 1 at i=3 and the
            // right walk sees 3 after 2 at i=3. Both widths become 2, so the points cover pixels 1
            // to 5.
            if ((leftHalfWidth<1)||(rightHalfWidth<1)) return null;

            for (i = (peakPosition - leftHalfWidth); i <= (peakPosition + rightHalfWidth); i++)
            {
                points.Add(new System.Windows.Point(i, GetDataValue(frame, i, yPos)));
            }

            return points;
        }

        public static double? GetHalfWidth(List<Point> pointList)
        {
            if (pointList == null)return null;

            double halfWidth;
            double halfHeight;
            int peakBorder = 0;

            // The search stops before the last point and keeps the last of equal maxima.
            // peakBorder is a list index, not a pixel, and an empty list throws at pointList[0]
            // below.
            Point maxPoint = new Point(0, double.MinValue);
            // Find maximum
            for (int i = 0; i < pointList.Count - 1; i++)
            {
                // >= : Finds last maximum point
                if (pointList[i].Y >= maxPoint.Y)
                {
                    maxPoint.X = i;
                    maxPoint.Y = pointList[i].Y;
                    peakBorder = i;
                }
            }

            Point supportPoint1 = default(Point);
            Point supportPoint2 = default(Point);
            Point supportPoint3 = default(Point);
            Point supportPoint4 = default(Point);

            Point peakPoint = pointList[peakBorder];
            Point border1 = pointList[0];
            // For the points above, the peak is 5 and the end mean (1+2)/2 is 1.5, so the half
            // height is 3.25.
            Point border2 = pointList[pointList.Count - 1];

            // lower border
            double borderHeight = (border1.Y + border2.Y) / 2;
            // upper border
            halfHeight = (peakPoint.Y + borderHeight) / 2;    // Here starts halfheight

            // Search left supporting points
            for (int i = 0; i < peakBorder; i++)
            {
                // Keeps the last pair rising through the level before the peak, which is the
                // crossing nearest the peak; in the example that is (2,3) and (3,5).
                if ((halfHeight>= pointList[i].Y)&& (halfHeight <= pointList[i + 1].Y))
                {
                    supportPoint1 = pointList[i];
                    supportPoint2 = pointList[i + 1];
                }
                else continue;
             }

            // Search right supporting points
            for (int i = peakBorder; i < pointList.Count - 1; i++)
            {
                // Keeps the last pair falling through the level, the crossing farthest along the
                // list, with the lower point first, e.g. (5,2) then (4,4).
                if ((halfHeight <= pointList[i].Y) && (halfHeight >= pointList[i + 1].Y))
                {
                    supportPoint3 = pointList[i+1];
                    supportPoint4 = pointList[i ];
                }
                else continue;
            }

            // The crossings 2.125 and 4.375 give a half width of 2.25 pixels. If a side found no
            // pair, its points stay (0,0); for a level above zero the interpolation then returns
            // null, so the result is null.
            double? left = GetInterpolatedXPositionFromYPosition(supportPoint1, supportPoint2, halfHeight);
            double? right = GetInterpolatedXPositionFromYPosition(supportPoint3, supportPoint4, halfHeight);

            if ((left == null) || (right == null))
            {
                halfWidth = Double.NaN;
                return null;
            }

            halfWidth = (double)right - (double)left;

            return halfWidth;
        }

        /// <summary>
        /// Same computation as GetHalfWidth on a point list, also returning the two crossing
        /// positions. All three values are null together.
        /// </summary>
        public static (double? halfWidth, double? left, double? right) GetHalfWidthValues(List<Point> pointList)
        {
            if (pointList == null) return (null, null, null);

            double halfWidth;
            double halfHeight;
            int peakBorder = 0;

            Point maxPoint = new Point(0, double.MinValue);
            // Find maximum
            for (int i = 0; i < pointList.Count - 1; i++)
            {
                // >= : Finds last maximum point
                if (pointList[i].Y >= maxPoint.Y)
                {
                    maxPoint.X = i;
                    maxPoint.Y = pointList[i].Y;
                    peakBorder = i;
                }
            }

            Point supportPoint1 = default(Point);
            Point supportPoint2 = default(Point);
            Point supportPoint3 = default(Point);
            Point supportPoint4 = default(Point);

            Point peakPoint = pointList[peakBorder];
            Point border1 = pointList[0];
            Point border2 = pointList[pointList.Count - 1];

            // lower border
            double borderHeight = (border1.Y + border2.Y) / 2;
            // upper border
            halfHeight = (peakPoint.Y + borderHeight) / 2;    // Here starts halfheight

            // Search left supporting points
            for (int i = 0; i < peakBorder; i++)
            {
                if ((halfHeight >= pointList[i].Y) && (halfHeight <= pointList[i + 1].Y))
                {
                    supportPoint1 = pointList[i];
                    supportPoint2 = pointList[i + 1];
                }
                else continue;
            }

            // Search right supporting points
            for (int i = peakBorder; i < pointList.Count - 1; i++)
            {
                if ((halfHeight <= pointList[i].Y) && (halfHeight >= pointList[i + 1].Y))
                {
                    supportPoint3 = pointList[i + 1];
                    supportPoint4 = pointList[i];
                }
                else continue;
            }

            double? left = GetInterpolatedXPositionFromYPosition(supportPoint1, supportPoint2, halfHeight);
            double? right = GetInterpolatedXPositionFromYPosition(supportPoint3, supportPoint4, halfHeight);

            if ((left == null) || (right == null))
            {
                halfWidth = Double.NaN;
                return (null, null, null);
            }

            halfWidth = (double)right - (double)left;

            return (halfWidth, left, right);
        }
        /// <summary>
        /// Returns only the level, using the same peak and end-sample rule as GetHalfWidth.
        /// </summary>
        public static double? GetHalfHeight(List<Point> pointList)
        {
            if (pointList == null) return null;

            double halfHeight;
            int peakBorder = 0;

            Point maxPoint = new Point(0, double.MinValue);
            // Find maximum
            for (int i = 0; i < pointList.Count - 1; i++)
            {
                // >= : Finds last maximum point
                if (pointList[i].Y >= maxPoint.Y)
                {
                    maxPoint.X = i;
                    maxPoint.Y = pointList[i].Y;
                    peakBorder = i;
                }
            }

            Point peakPoint = pointList[peakBorder];
            Point border1 = pointList[0];
            Point border2 = pointList[pointList.Count - 1];

            // lower border
            double borderHeight = (border1.Y + border2.Y) / 2;
            // upper border
            halfHeight = (peakPoint.Y + borderHeight) / 2;    // Here starts halfheight

            return halfHeight;
            
        }

        private static double GetDataValue(Frame frame, int xPos, int yPos = 0)
        {
            // Clamping makes reads past either end repeat the edge pixel.
            if (xPos < 0) xPos = 0;
            if (xPos >= frame.xDim) xPos = frame.xDim - 1;
            
            return frame.GetValueAt(xPos, yPos, double.NaN);
        }

        private static void SetDataValue(ref Frame frame, double val, int xPos, int yPos = 0)
        {
            // Out-of-range writes are dropped rather than clamped.
            if (xPos < 0) return;
            if (xPos >= frame.xDim) return;

            frame.SetValueAt(xPos, yPos, val);
        }

        /// <summary>
        /// Expects p1 to be the lower point. It returns null when the level is above both points,
        /// or between them with p1 the higher one. A level equal to either Y returns that point's
        /// X.
        /// </summary>
        private static double? GetInterpolatedXPositionFromYPosition(Point p1, Point p2, double yPos)
        {
            //Check if crossing y=yPos is possible with the current points
            if ((yPos < p1.Y) && (yPos > p2.Y)) return null;
            if ((yPos > p1.Y) && (yPos > p2.Y)) return null;

            if (yPos == p1.Y) return p1.X;
            if (yPos == p2.Y) return p2.X;


            //Search for the crossing
            if (p1.X > p2.X)
            {
                //Points are reverse, turn them
                var t = p1;
                p1 = p2;
                p2 = t;
            }

            // The crossing is p1.X plus the X span scaled by |p1.Y - yPos| / |dy|. For (2,3),(3,5)
            // at 3.25 this gives 2 + 0.125 = 2.125. The pair (5,2),(4,4) is first swapped to
            // (4,4),(5,2), giving 4 + 0.375 = 4.375.
            double yDif = p1.Y - yPos;
            var xy = Point.Subtract(p2, p1);

            double relTmp = System.Math.Abs(yDif / xy.Y);

            double xTmp = xy.X * relTmp + p1.X;

            return xTmp;
        }

    }
}
