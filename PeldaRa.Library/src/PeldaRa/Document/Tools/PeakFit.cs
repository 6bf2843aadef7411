/*
 * Fits a Lorentz or Gauss curve, described by offset, location, width and height, to one row of
 * one frame of a Document by stepping one parameter at a time. SearchBestFit records the target
 * pixel and document in fields and seeds the parameters from a smoothed copy of the frame in
 * GetInitValues. It then alternates location and width searches with shrinking steps. Every error
 * evaluation finds the peak region again through GetPeakBorders and GetPoints on that copy. The
 * private helpers read those fields, so a public entry point must set them first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using PeldaRa.Library.Math.Curves;

namespace PeldaRa.Document.Tools
{
    public class PeakFit
    {
		public PeakFit()
		{
		}

        /// <summary>
        /// The stored document is replaced by the one passed to SearchBestFit or
        /// SearchBestLocation, and by a non-null one passed to CalcError or CalcErrorDetailed.
        /// </summary>
        public PeakFit(Document document)
        {
            _document = document;
        }

        public PeakFit(PeakFitParameters FitParameters)
        {
            _parameters = FitParameters;
        }

        /// <summary>
        /// These values only start FitParameters; SearchBestFit and SearchBestLocation overwrite
        /// all four through GetInitValues.
        /// </summary>
        public PeakFit(double yOffset, double xLocation, double Width, double Height)
        {
			_parameters = new PeakFitParameters(yOffset, xLocation, Width, Height);
        }

        private Document _document;
        private int _xPos;
        private int _yPos;
        private int _zPos;

        // make a local copy, to avoid to change the original input data
        Frame _data;

        /// <summary>
        /// The search methods update this object in place and return this same instance, so a later
        /// search on the same PeakFit changes an earlier result.
        /// </summary>
        private PeakFitParameters _parameters = new PeakFitParameters();
        /// <summary>
        /// Curve shape used by GetCurve. It is set only by the SearchBestFit overload that takes a
        /// CurveType and is kept for later calls.
        /// </summary>
        private CurveType Type = CurveType.Lorentz;

        /// <summary>
        /// Starting guess: the location is the given pixel, height the raw value there, offset the
        /// smallest smoothed value in the given row, and width the measured half width unless one is given.
        /// </summary>
        private bool GetInitValues(double? halfwidth  = null)
		{
			_parameters.Location = _xPos;
			_parameters.Height = _document.Frames[_zPos].GetValueAt(_xPos, _yPos, Double.NaN);
			Frame source = _document.Frames[_zPos].Clone();
            _data = _document.Frames[_zPos].Clone();
            _data.Smoothing(transform: 0, windowsize2D: 5, iteration: 3, filter: false);
            _parameters.Offset = Double.MaxValue;
			for (int i = 0; i < _document.xDim; i++)
			{
				double val = _data.GetValueAt(i, _yPos, Double.NaN);
				if (val < _parameters.Offset) _parameters.Offset = val;
			}

            // Math here is this namespace's Tools.Math. A caller-supplied half width skips the
            // measurement; if measuring returns null, the fit is abandoned.
            if (halfwidth == null)
                halfwidth = Math.GetHalfWidth(_data, _xPos, _yPos);
            if (halfwidth == null) return false;

            _parameters.Width = (double)halfwidth;
			return true;
		}

        /// <summary>
        /// The arguments are not read. The borders are the first and last samples GetPoints returns
        /// from the fields, and every error evaluation rebuilds a Document and repeats the peak
        /// search here.
        /// </summary>
        private List<Point> GetPeakBorders(Frame frame, int peakPosition, int yPos = 0, int zPos = 0)
        {
            List<Point> points = GetPoints();
            if (points == null || points.Count < 2) return null;

            List<Point> borders = new List<Point>();
            borders.Add(points[0]);
            borders.Add(points[points.Count - 1]);

            return borders;
        }

        private List<Point> GetPoints()
        {
            List<Point> points = new List<Point>();

            int i;
            double currValue;
            double value;

            Document document = new Document(_data);

            // The peak is searched near _xPos, and the walks start from the found peak.
            int actPeakPosition = document.SearchPeak(_xPos, _yPos, 0, maxCounts: 5);

            // A negative result is treated as no peak.
            if (actPeakPosition < 0) return null;

            value = _data.GetValueAt(actPeakPosition, _yPos, Double.NaN);

            int leftHalfWidth = 0;


            // Border on left side
            currValue = value;

            // increase starting index to centerposition to get limited by the borders of the measurement
            for (i = 1; i < actPeakPosition; i++)
            {
                // The walk reaches down to pixel 1. If values keep falling all the way,
                // leftHalfWidth stays 0 and the method returns null. Unlike Math.GetPoints, the
                // first rise always stops the walk.
                if (!(actPeakPosition - i > 0))
                {
                    break;
                }

                double val = _data.GetValueAt(actPeakPosition - i, _yPos, Double.NaN);

                double diffAbs = System.Math.Abs(currValue - val);
                double ratioLin = val / currValue;
                double ratioRel = System.Math.Abs(currValue - val) / System.Math.Max(currValue, val);

                if (val > currValue)
                {
                    leftHalfWidth = i - 1;
                    break;
                }
                else currValue = val;


            }

            //Border on right side
            int rightHalfWidth = 0;
            currValue = value;
            for (i = 1; i < _document.xDim - actPeakPosition; i++)
            {
                // The right walk reads up to pixel xDim-2 of the document width, and falling all
                // the way also yields null.
                if (!(actPeakPosition + i < _document.xDim - 1))
                {
                    break;
                }
                double val = _data.GetValueAt(actPeakPosition + i, _yPos, Double.NaN);
                double diffAbs = System.Math.Abs(currValue - val);
                double ratioLin = val / currValue;

                if (val > currValue)
                {
                    rightHalfWidth = i - 1;
                    break;
                }
                else currValue = val;

            }

            if ((leftHalfWidth < 1) || (rightHalfWidth < 1)) return null;

            // The samples are (pixel, smoothed value) pairs from _data, including both borders.
            for (i = (actPeakPosition - leftHalfWidth); i <= (actPeakPosition + rightHalfWidth); i++)
            {
                points.Add(new System.Windows.Point(i, _data.GetValueAt(i, _yPos, Double.NaN)));
            }

            return points;
        }

        /// <summary>
        /// Compares the error one step below and above and moves toward the lower side, or upward
        /// on a tie. It keeps stepping until the error rises, then returns true with the offset
        /// left at the value that rose. If no rise comes within maxIterations, the original offset
        /// is restored and false is returned. A null error from a missing peak region also returns
        /// false.
        /// </summary>
        private bool GetBestOffsetValue(double step = 0.01, int maxIterations = 1000)
        {
            double orgOffsetValue = _parameters.Offset;

            ICurve curve = GetCurve(_parameters.Offset, _parameters.Location, _parameters.Width, _parameters.Height);
            double? initVal = CalcError(curve);
            if (initVal == null) return false;

            curve = GetCurve(_parameters.Offset - step, _parameters.Location, _parameters.Width, _parameters.Height);
            double? minVal = CalcError(curve);

            curve = GetCurve(_parameters.Offset + step, _parameters.Location, _parameters.Width, _parameters.Height);
            double? maxVal = CalcError(curve);

            if ((minVal == null)|| (maxVal == null)) return false;


            // For example, errors of 3.0 below and 3.4 above make the step -0.01.
            if ((minVal < maxVal) && (minVal != null) && (maxVal != null)) step *= -1;

            for (int i = 0; i < maxIterations; i++)
            {
                _parameters.Offset += step;

                // done
                curve = GetCurve(_parameters.Offset, _parameters.Location, _parameters.Width, _parameters.Height);

                double? newVal = CalcError(curve);

                if (newVal == null) return false;

                if ((newVal > initVal) && (newVal != null) && (initVal != null))
                {
                    return true;
                }

                initVal = newVal;
            }

            _parameters.Offset = orgOffsetValue;
            return false;
        }

        /// <summary>
        /// Same stepping search as GetBestOffsetValue, applied to Location.
        /// </summary>
        private bool GetBestLocationValue(double step = 0.01, int maxIterations=1000)
        {
            double orgLocationValue = _parameters.Location;

            ICurve curve = GetCurve(_parameters.Offset, _parameters.Location, _parameters.Width, _parameters.Height);
            double? initVal = CalcError(curve);
            if (initVal == null) return false;

            curve = GetCurve(_parameters.Offset, _parameters.Location - step, _parameters.Width, _parameters.Height);
            double? minVal = CalcError(curve);

            curve = GetCurve(_parameters.Offset, _parameters.Location + step, _parameters.Width, _parameters.Height);
            double? maxVal = CalcError(curve);

			if ((minVal == null) || (maxVal == null)) return false;

			if ((minVal < maxVal) && (minVal != null) && (maxVal != null)) step *= -1;

            for (int i = 0; i < maxIterations; i++)
            {
                _parameters.Location += step;

                // done
                curve = GetCurve(_parameters.Offset, _parameters.Location, _parameters.Width, _parameters.Height);

				// Inside the loop the compared value is the smaller of the two mean squared side
				// errors from CalcErrorDetailed. The starting value and the two probes use the
				// summed absolute error from CalcError.
				var res = CalcErrorDetailed(curve);
				var newVal = new Double?(System.Math.Min(res.LeftError, res.RightError));

				if (newVal == null) return false;

				if ((newVal > initVal) && (newVal != null) && (initVal != null))
                {
                    return true;
                }

                initVal = newVal;
            }

            _parameters.Location = orgLocationValue;
            return false;
        }

        /// <summary>
        /// Same stepping search for Width, with the same mix of error measures as
        /// GetBestLocationValue.
        /// </summary>
        private bool GetBestWidthValue(double step = 0.01, int maxIterations = 1000)
        {
            double orgWidthValue = _parameters.Width;

            ICurve curve = GetCurve(_parameters.Offset, _parameters.Location, _parameters.Width, _parameters.Height);
            double? initVal = CalcError(curve);
            if (initVal == null) return false;

            curve = GetCurve(_parameters.Offset, _parameters.Location, _parameters.Width - step, _parameters.Height);
            double? minVal = CalcError(curve);

            curve = GetCurve(_parameters.Offset, _parameters.Location, _parameters.Width + step, _parameters.Height);
            double? maxVal = CalcError(curve);

			if ((minVal == null) || (maxVal == null)) return false;

			if ((minVal < maxVal) && (minVal != null) && (maxVal != null)) step *= -1;

            for (int i = 0; i < maxIterations; i++)
            {
                _parameters.Width += step;

                // done
                curve = GetCurve(_parameters.Offset, _parameters.Location, _parameters.Width, _parameters.Height);

				var res = CalcErrorDetailed(curve);
				var newVal = new Double?(System.Math.Min(res.LeftError, res.RightError));

				if (newVal == null) return false;

				if ((newVal > initVal) && (newVal != null) && (initVal != null))
                {
                    return true;
                }

                initVal = newVal;
            }

            _parameters.Width = orgWidthValue;
            return false;
        }

        /// <summary>
        /// Sums the absolute differences between the row of _data and the curve at every pixel from
        /// the left to the right border inclusive; it returns null when no peak region is found.
        /// </summary>
        private double? CalcError(ICurve curve)
        {
            var bounds = GetPeakBorders(_data, _xPos, _yPos, _zPos);
           
            

            if (bounds == null) return null;

            double error = 0;
            for (int i = (int)bounds[0].X; i <= bounds[1].X; i++)
            {
                error += System.Math.Abs(_data.GetValueAt(i, _yPos, Double.NaN) - curve.ValueAt(i));
            }

            return error;
        }

		/// <summary>
		/// Splits the error at the brightest pixel: both sides use squared differences, the left over
		/// pixels before it, the right over pixels after it.
		/// </summary>
		private PeakFitResult CalcErrorDetailed(ICurve curve)
		{
			var res = new PeakFitResult();
			var bounds = GetPeakBorders(_data, _xPos, _yPos, _zPos);
			if (bounds == null) return null;
			res.LeftBorder = bounds[0];
			res.RightBorder = bounds[1];

			// The brightest pixel is the first maximum within the borders.
			int maxPixel = 0;
			double maxPixelValue = double.MinValue;
			for (int i = (int)bounds[0].X; i <= (int)bounds[1].X; i++)
			{
				if (_data.GetValueAt(i, _yPos, Double.NaN) > maxPixelValue)
				{
					maxPixel = i;
					maxPixelValue = _data.GetValueAt(i, _yPos, Double.NaN);
				}
			}
			res.MaxPixel = new Point(maxPixel, maxPixelValue);

			double leftError = 0;
			for (int i = (int)bounds[0].X; i < maxPixel; i++)
			{
				double x = (double)_data.GetValueAt(i, _yPos, Double.NaN);
				double c = (double)curve.ValueAt(i);
				double error = System.Math.Abs(x - c);
				error *= error;
				leftError += error;
			}
			// With borders 1 and 5 and the maximum at 3, the left sum over pixels 1 and 2 is
			// divided by 2 and the right sum over pixels 4 and 5 by 3. A maximum on the left
			// border divides zero by zero and gives NaN.
			res.LeftError = leftError / (maxPixel - (int)bounds[0].X);

			double rightError = 0;
			for (int i = maxPixel + 1; i <= (int)bounds[1].X; i++)
			{
				double error = System.Math.Abs((double)_data.GetValueAt(i, _yPos, Double.NaN) - curve.ValueAt(i));
				error *= error;
				rightError += error;
			}
			res.RightError = rightError / ((int)bounds[1].X - maxPixel + 1);

			// Error is the total of both sums before division.
			res.Error = leftError + rightError;


			return res;
		}

		public PeakFitParameters FitParameters
        {
            get
            {
                return _parameters;
            }
        }

        public ICurve GetCurve(double offset, double location, double width, double height)
        {

            ICurve curve = null;

            // A CurveType other than Lorentz or Gauss leaves curve null.
            switch (Type)
            {
                case CurveType.Lorentz:
                    curve = new LorentzCurve(offset, location, width, height);
                    break;
                case CurveType.Gauss:
                    curve = new GaussCurve(offset, location, width, height);
                    break;
            }

            return curve;

        }


        public PeakFitParameters SearchBestFit(CurveType type, Document document, int xPos, int yPos, int zPos, double? halfwidth = null)
        {
            Type = type;
            return SearchBestFit(document, xPos, yPos, zPos,halfwidth);
        }

        public PeakFitParameters SearchBestFit(Document document, int xPos, int yPos, int zPos, double? halfwidth = null)
        {
           
            _xPos = xPos;
            _yPos = yPos;
            _zPos = zPos;
            _document = document;

            // A null document or any index outside it returns null, after only the stored position
            // and document have changed.
            if (!(_document != null && _xPos >= 0 && _xPos < _document.xDim && _yPos >= 0 && _yPos < _document.yDim && _zPos >= 0 && _zPos < _document.zDim)) return null;

            DateTime st = DateTime.Now;
            if (!GetInitValues(halfwidth)) return null;

			// Nine rounds use steps 0.1, 0.05 and so on down to about 0.011. Each round first
			// clamps a negative offset to zero, then runs location and width; a final pass at
			// 0.001 follows. The offset keeps its initial value apart from that clamp.
			for (double div = 1; div < 10; div++)
			{
				if (_parameters.Offset < 0) _parameters.Offset = 0;
				GetBestLocationValue(0.1 / div);
				GetBestWidthValue(0.1 / div);
			}
			GetBestLocationValue(0.001);
			GetBestWidthValue(0.001);

            TimeSpan duration = DateTime.Now.Subtract(st);

            return _parameters;

        }

		/// <summary>
		/// Location-only variant: width and offset come from GetInitValues, then location steps by
		/// 0.3/div for div 1 to 9, with a final pass at 0.001.
		/// </summary>
		public PeakFitParameters SearchBestLocation(Document document, int xPos, int yPos, int zPos)
        {

			_xPos = xPos;
            _yPos = yPos;
            _zPos = zPos;
            _document = document;

            if (!(_document != null && _xPos >= 0 && _xPos < _document.xDim && _yPos >= 0 && _yPos < _document.yDim && _zPos >= 0 && _zPos < _document.zDim)) return null;

            DateTime st = DateTime.Now;
            if (!GetInitValues()) return null;

            for (double div = 1; div < 10; div++)
			{
				GetBestLocationValue(0.3 / div);
			}
			GetBestLocationValue(0.001);

			TimeSpan duration = DateTime.Now.Subtract(st);

            return _parameters;

        }




        public double? CalcError(Document document, int xPos, int yPos, int zPos, ICurve curve)
        {
            // With a null document, the previous document and _data are reused. Otherwise _data
            // becomes an unsmoothed copy of frame zPos, so errors here differ from those seen
            // during SearchBestFit, which works on a smoothed copy.
            if (document != null)
                _document = document;
            if (document != null)
                _data = _document.Frames[zPos].Clone();

			_xPos = xPos;
            _yPos = yPos;
            _zPos = zPos;
            return CalcError(curve);
        }

		/// <summary>
		/// Same setup as the public CalcError, returning the per-side breakdown.
		/// </summary>
		public PeakFitResult CalcErrorDetailed(Document document, int xPos, int yPos, int zPos, ICurve curve)
        {
            if (document != null)
                _document = document;
            if (document != null)
                _data = _document.Frames[zPos].Clone();

			_xPos = xPos;
			_yPos = yPos;
			_zPos = zPos;
			return CalcErrorDetailed(curve);
        }
    }

    /// <summary>
    /// Class to store all Peak fit parameter
    /// </summary>
    public class PeakFitParameters
    {
        /// <summary>
        /// Location is in pixel units along the row, and Width starts from the measured half width
        /// in pixels.
        /// </summary>
        public double Offset = 0;
        public double Location = 0;
        public double Width = 0;
        public double Height = 0;

        public PeakFitParameters()
        {
            
        }
        public PeakFitParameters(double offset, double location, double width, double height)
        {
            Offset = offset;
            Location = location;
            Width = width;
            Height = height;
        }
    }

    /// <summary>
    /// Class to store the result of a peak fit
    /// </summary>
    public class PeakFitResult
    {
        /// <summary>
        /// The borders and MaxPixel are (pixel, value) points from the compared row.
        /// </summary>
        public Point LeftBorder = new Point();
        public Point RightBorder = new Point();
        public Point MaxPixel = new Point();
        /// <summary>
        /// LeftError and RightError are per-side averages of squared differences, while Error is
        /// the sum of the two undivided totals.
        /// </summary>
        public double LeftError = 0;
        public double RightError = 0;

        public double Error = 0;
    }

}
