/*
 * Fits a set of peak curves plus a constant offset to one spectrum of the active document and
 * shows the fit as overlay documents. The list box holds the user's curve entries and at most one
 * baseline. GenerateItemList copies them into Items, Calc turns each curve into a position, width
 * and height triple with fixed flags and bounds, Optimize runs LMFit.Solve through the residual
 * Function, and CreateDocumentsFromCalculation builds a document for each curve, their sum and the
 * remainder. UpdateDocumentsView then attaches those documents to the active document control.
 * Items, docResults, the calibration array and offset are shared between these steps, so a fit
 * must run before its documents are shown.
 */
using ActiproSoftware.Windows.Controls.ProgressIndication;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Serialization;
using System.IO;

using PeldaRa.Controls;
using PeldaRa.Controls.Document;
using PeldaRa.Controls.Document.Views;
using PeldaRa.Library;
using PeldaRa.Library.Math;
using PeldaRa.Library.Math.Curves;
using PeldaRa.Library.Math.NumericalMethods;
using VistaControl.Math.NumericalMethods.MPFit;
using mp_func = PeldaRa.Library.Math.NumericalMethods.mp_func;
using PeldaRa.Library.Tools;


namespace PeldaRa.Math.CurveFitting
{
	/// <summary>
	/// Interaction logic for SearchCurvesControl.xaml
	/// </summary>
	public partial class SearchCurvesControl : UserControl
	{
		private object dataLock = "";

		/// <summary>
		/// Parameter vector of the last Optimize call: index 0 is the offset, followed by position,
		/// width and height for each curve in list order.
		/// </summary>
		private double[] p;

		private List<ListBoxItemCurve> listBoxItemCurves = new List<ListBoxItemCurve>();
		/// <summary>
		/// Overlay documents from the last fit (sum, remainder and one per curve); SearchNext also
		/// keeps the smoothed remainder here to look for the next peak.
		/// </summary>
		public DocumentsResult docResults = new DocumentsResult();
		/// <summary>
		/// Nanometre value per pixel, refreshed by each Calc; used to turn stored wavelengths into
		/// pixel positions and fitted pixels back into wavelengths.
		/// </summary>
		private double[] xCalibrationWavelengthArray = null;
		/// <summary>
		/// Fitted constant term (peaks[0]) of the last Calc, added back onto the summed curve when
		/// the result documents are built.
		/// </summary>
		private double offset = 0;

		/// <summary>
		/// Snapshot of the list box; it is rebuilt by GenerateItemList and GenerateItemsFromListBox
		/// and replaced when a file is opened.
		/// </summary>
		public Items Items = new Items();

		public SearchCurvesControl()
		{
			InitializeComponent();
			// In design mode the list is not cleared and no Loaded handler is attached, so the
			// designer shows the XAML content as it is.
			if(!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
			{
				this.listBox.Items.Clear();
				this.Loaded += new RoutedEventHandler(Control_Loaded);
			}
		}

		private void GenerateItemList()
		{
			// The curve type is the selected index of ctrlCurveForm cast to CurveType, so the
			// entries of that selector must be in the enum's order.
			CurveType curveType = (CurveType)((Selector)this.ctrlCurveForm).SelectedIndex;
			this.Items = new Items();
			foreach(var item in this.listBox.Items)
			{
				// Only one baseline is expected; if the list held more, the last one would win.
				if(item is ListBoxItemBaseline)
					this.Items.BaselineItem = new ItemBaseline { Value = ((ListBoxItemBaseline)item).Value };
				else if(item is ListBoxItemCurve)
				{
					double height = ((ListBoxItemCurve)item).CurveHeight;
					double widthPixels = ((ListBoxItemCurve)item).CurveWidthInPixels;
					// A curve without a height (1 or less) takes the data value at its pixel and a
					// width of 10 pixels.
					if(height <= 1)
					{
						height = Document.Frames[(int)DocumentControl.CursorPosition.Z].GetValueAt((int)((ListBoxItemCurve)item).xPosPixel, (int)DocumentControl.CursorPosition.Y, double.NaN);
						widthPixels = 10;
					}

					this.Items.CurveItems.Add(new ItemCurve
					{
						PositionWavelength = ((ListBoxItemCurve)item).PositionWavelength,
						PixelPosition = ((ListBoxItemCurve)item).xPosPixel,
						IsPositionFixed = ((ListBoxItemCurve)item).IsPositionFixed,
						PositionUseLimits = ((ListBoxItemCurve)item).PositionUseLimits,
						PositionLimits = ((ListBoxItemCurve)item).PositionLimits,

						Height = height,
						IsHeightFixed = ((ListBoxItemCurve)item).IsHeightFixed,
						HeightUseLimits = ((ListBoxItemCurve)item).HeightUseLimits,
						HeightLimits = ((ListBoxItemCurve)item).HeightLimits,

						WidthPixels = widthPixels,
						IsWidthFixed = ((ListBoxItemCurve)item).IsWidthFixed,
						WidthUseLimits = ((ListBoxItemCurve)item).WidthUseLimits,
						WidthLimits = ((ListBoxItemCurve)item).WidthLimits,

						CurveType = curveType
					});
				}
			}
		}

		/// <summary>
		/// Unlike GenerateItemList, this copies only position, the position-fixed flag, height and
		/// width, skips baseline entries and takes heights of 1 or less unchanged.
		/// </summary>
		public void GenerateItemsFromListBox()
		{
			CurveType curveType = (CurveType)((Selector)this.ctrlCurveForm).SelectedIndex;
			this.Items = new Items();
			foreach(var item in this.listBox.Items)
			{
				if(item is ListBoxItemCurve)
				{
					this.Items.CurveItems.Add(new ItemCurve
					{
						PositionWavelength = ((ListBoxItemCurve)item).PositionWavelength,
						PixelPosition = ((ListBoxItemCurve)item).xPosPixel,
						IsPositionFixed = ((ListBoxItemCurve)item).IsPositionFixed,

						Height = ((ListBoxItemCurve)item).CurveHeight,
						WidthPixels = ((ListBoxItemCurve)item).CurveWidthInPixels,

						CurveType = curveType
					});
				}
			}
		}

		private void SearchNext()
		{
			int xPos = (int)DocumentControl.CursorPosition.X;
			int yPos = (int)DocumentControl.CursorPosition.Y;
			int zPos = (int)DocumentControl.CursorPosition.Z;
			int xDim = Document.xDim;
			int yDim = Document.yDim;
			int zDim = Document.zDim;

			// The first search builds a smoothed copy of the current frame; later searches reuse
			// DocumentRest, which CreateDocumentsFromCalculation replaces with the fit remainder,
			// so each search looks at what earlier curves did not explain.
			if(this.docResults.DocumentRest == null)
			{
				this.docResults.DocumentRest = new PeldaRa.Document.Document(Document.Frames[zPos].Clone());
				this.docResults.DocumentRest.xCalibration = this.Document.xCalibration.Clone();
				((PeldaRa.Document.Calibration)this.docResults.DocumentRest.xCalibration).document = this.docResults.DocumentRest;
				this.docResults.DocumentRest.SpectraColor = System.Windows.Media.Colors.Yellow;

				this.docResults.DocumentRest.FirstFrame.Smoothing(null, 5, 3);
			}

			// Highest peak of the remainder inside the fit range; when none is found no curve is
			// added, but the fit below still runs.
			Point? p = this.docResults.DocumentRest.FirstFrame.SearchMaxPeakPosition(ctrlRangeFrom.Value, ctrlRangeTo.Value);

			if(p != null)
			{
				// The new curve is fixed in position, so Calc ignores its 50 pixel limit; its
				// height is read from the original document at the peak column, not from the
				// smoothed remainder.
				this.listBox.Items.Add(new ListBoxItemCurve
				{
					document = this.Document,

					xPosPixel = p.Value.X,
					IsPositionFixed = true,
					PositionUseLimits = true,
					PositionLimits = 50,
					HeightUseLimits = false,
					HeightLimits = 100,
					WidthUseLimits = false,
					WidthLimits = 100,

					CurveHeight = Document.GetDataValue((int)p.Value.X, (int)DocumentControl.CursorPosition.Y, (int)DocumentControl.CursorPosition.Z) - 0,
					CurveWidthInPixels = 10,

					PositionLaserWavelength = ((PeldaRa.Document.Calibration)Document.xCalibration).LaserWave,
					PositionUnit = ((PeldaRa.Document.Calibration)Document.xCalibration).DisplayUnit,
					PositionWavelength = Document.xCalibration.GetValueAtPositionInNanometer((int)p.Value.X).Value
				});
			}

			// Refits every curve, the new one included, and redraws the overlays.
			Calc();
			UpdateDocumentsView();
		}

		/// <summary>
		/// Returns the fitted vector, or null without a document; offset is subtracted from every
		/// data value before fitting.
		/// </summary>
		private double[] Optimize(PeldaRa.Document.Frame frame, double offset, List<double[]> parameters, mp_par[] pars, CurveType curveType = CurveType.Lorentz)
		{
			if(Document == null)
				return null;

			int xStart = ctrlRangeFrom.Value;
			int xEnd = ctrlRangeTo.Value;

			double[] x = new double[Document.xDim];
			double[] y = new double[Document.xDim];
			double[] dy = new double[Document.xDim];
			double max = double.MinValue;

			// Only the first row of the frame is fitted; every point gets the same error of 0.5.
			for(int i = 0; i < Document.xDim; i++)
			{
				x[i] = i + 1;
				y[i] = frame.GetValueAt(i, 0, double.NaN) - offset;
				if(y[i] > max)
					max = y[i];

				dy[i] = 0.5;
			}

			CustomUserVariable fitVars = new CustomUserVariable();
			fitVars.X = x;
			fitVars.Y = y;
			fitVars.Ey = dy;
			fitVars.xStart = xStart;
			fitVars.xEnd = xEnd;
			fitVars.type = curveType;

			// Layout is 1 + 3n entries: for two curves p = [offset, pos1, width1, height1, pos2,
			// width2, height2], with the offset starting at 0.
			p = new double[parameters.Count * 3 + 1];

			int id = 0;
			p[id++] = 0; // Offset
			for(int i = 0; i < parameters.Count; i++)
			{
				double[] parameter = parameters[i];
				p[id++] = parameter[1];
				p[id++] = parameter[2];
				p[id++] = parameter[3];
			}

			var result = new mp_result(p.Length);

			DateTime start = DateTime.Now;
			mp_config config = mp_config.FromDefault();
			config.maxiter = 400;
			// Solve receives xDim data points and at most 400 iterations; the array returned below
			// is the same p passed in, so the fitted values must be written into it.
			int iterations = LMFit.Solve(new mp_func(Function), Document.xDim, p.Length, p, pars, config, fitVars, ref result);
			TimeSpan timeSpan = DateTime.Now.Subtract(start);

			return p;
		}

		/// <summary>
		/// Residual for the solver: for each index i in [xStart, xEnd) it writes y[i] minus the
		/// offset minus every curve evaluated at i, so positions are 0-based pixel indices and xEnd
		/// itself is not fitted.
		/// </summary>
		static int Function(double[] p, double[] dy, IList<double>[] dvec, object vars, CurveType Type)
		{
			CustomUserVariable uservars = (CustomUserVariable)vars;
			double[] y = uservars.Y;

			for(int i = uservars.xStart; i < uservars.xEnd; i++)
			{
				dy[i] = y[i] - p[0];

				// Curve count follows from the vector length, e.g. (7 - 1) / 3 = 2.
				int n_peaks = (p.Length - 1) / 3;
				for(int l = 0; l < n_peaks; l++)
				{
					int id = l * 3 + 1;
					dy[i] -= Methods.GetValue(i, p[id], p[id + 1], p[id + 2], uservars.type);
				}
			}

			return 0;
		}

		/// <summary>
		/// Null when the active control is not a DocumentControl; Calc and the button handlers test
		/// this before using document data.
		/// </summary>
		public PeldaRa.Document.Document Document
		{
			get
			{
				if(DocumentControl != null)
					return DocumentControl.Document;

				return null;
			}
		}

		/// <summary>
		/// Read from the global application on every access, so two calls can return different
		/// controls if the active one changes.
		/// </summary>
		public DocumentControl DocumentControl
		{
			get
			{
				if(PeldaRa.Library.Global.application.Document.ActiveDocumentControl is DocumentControl)
					return PeldaRa.Library.Global.application.Document.ActiveDocumentControl as DocumentControl;

				return null;
			}
		}

		public CurveType SelectedCurveType
		{
			get
			{
				return (CurveType)((Selector)this.ctrlCurveForm).SelectedIndex;
			}
		}

		/// <summary>
		/// Fits the frame under the cursor's Z position and returns the fitted curves, or null
		/// without a document control or without a graph view.
		/// </summary>
		public Items Calc()
		{
			if(Document == null || DocumentControl == null)
				return null;

			ViewGraph viewGraph = this.DocumentControl.CurrentView as ViewGraph;
			if(viewGraph == null)
				return null;

			this.xCalibrationWavelengthArray = this.Document.GetCalibrationArray(Unit.Nanometer);
			double[] xCalibration = ((PeldaRa.Document.Calibration)this.Document.xCalibration).ValueArray;

			GenerateItemList();

			// Old overlays are dropped before the new ones are built.
			this.docResults.Reset();

			int curveXPos = (int)DocumentControl.CursorPosition.X;
			int xPos = (int)DocumentControl.CursorPosition.X;
			int yPos = (int)DocumentControl.CursorPosition.Y;
			int zPos = (int)DocumentControl.CursorPosition.Z;

			int xDim = Document.xDim;
			int yDim = Document.yDim;
			int zDim = Document.zDim;

			// A clone is fitted so subtracting the baseline leaves the document's data unchanged.
			PeldaRa.Document.Frame frame = Document.Frames[zPos].Clone();

			if(this.Items.BaselineItem != null)
				frame.SubtractValue(this.Items.BaselineItem.Value);

			// One solver setting per parameter in the same layout as p; index 0 (the offset) keeps
			// its defaults.
			mp_par[] pars = new mp_par[this.Items.CurveItems.Count * 3 + 1];
			for(int i = 0; i < pars.Length; i++)
			{
				pars[i] = new mp_par();
			}

			double baselineValue = 0;
			if(this.Items.BaselineItem != null)
				baselineValue = this.Items.BaselineItem.Value;

			List<double[]> parameters = new List<double[]>();
			for(int i = 0; i < this.Items.CurveItems.Count; i++)
			{
				ItemCurve item = this.Items.CurveItems[i];
				parameters.Add(new double[4]);
				parameters[i][0] = 0;

				// The stored wavelength is mapped to an array position through the calibration, so
				// a curve keeps its wavelength even if its pixel changed.
				double pos = Arrays.GetCorrectArrayPosition(this.xCalibrationWavelengthArray, item.PositionWavelength);
				parameters[i][1] = pos;
				// A fixed flag wins over limits; with limits, pos 200 and limit 50 give bounds
				// [150, 250].
				if(item.IsPositionFixed)
					pars[i * 3 + 1].isFixed = 1;
				else if(item.PositionUseLimits)
				{
					pars[i * 3 + 1].useLimits[0] = 1;
					pars[i * 3 + 1].useLimits[1] = 1;
					pars[i * 3 + 1].limits[0] = pos - item.PositionLimits;
					pars[i * 3 + 1].limits[1] = pos + item.PositionLimits;
				}

				parameters[i][2] = item.WidthPixels;
				if(item.IsWidthFixed)
					pars[i * 3 + 2].isFixed = 1;
				else if(item.WidthUseLimits)
				{
					pars[i * 3 + 2].useLimits[0] = 1;
					pars[i * 3 + 2].useLimits[1] = 1;
					// Both width bounds are clamped to at least 1: width 10 with limit 15 gives
					// [1, 25].
					pars[i * 3 + 2].limits[0] = System.Math.Max(1, item.WidthPixels - item.WidthLimits);
					pars[i * 3 + 2].limits[1] = System.Math.Max(1, item.WidthPixels + item.WidthLimits);
				}
				else
				{
					// Without fixing or user limits the width is still kept within [0, 100]
					// pixels.
					pars[i * 3 + 2].useLimits[0] = 1;
					pars[i * 3 + 2].limits[0] = 0;
					pars[i * 3 + 2].useLimits[1] = 1;
					pars[i * 3 + 2].limits[1] = 100;

				}

				// Height is measured above the baseline because the frame had the baseline
				// removed: height 500 over baseline 120 starts at 380, and a limit of 100 gives
				// [280, 480].
				double height = item.Height - baselineValue;
				parameters[i][3] = height;
				if(item.IsHeightFixed)
					pars[i * 3 + 3].isFixed = 1;
				else if(item.HeightUseLimits)
				{
					pars[i * 3 + 3].useLimits[0] = 1;
					pars[i * 3 + 3].useLimits[1] = 1;
					pars[i * 3 + 3].limits[0] = height - item.HeightLimits;
					pars[i * 3 + 3].limits[1] = height + item.HeightLimits;
				}
				else
				{
					pars[i * 3 + 3].useLimits[0] = 0;
					pars[i * 3 + 3].useLimits[1] = 0;
				}
			}

			// The offset argument is 0 because the baseline was already subtracted from the frame.
			double[] peaks = Optimize(frame, 0, parameters, pars, (CurveType)((Selector)this.ctrlCurveForm).SelectedIndex);
			this.offset = peaks[0];

			Items items = new Items();
			// The returned baseline holds only the fitted offset, not the baseline taken from the
			// list.
			items.BaselineItem = new ItemBaseline { Value = this.offset };

			// The fitted values are written into the same ItemCurve objects held by this.Items, so
			// both collections share them; wavelengths are interpolated back from the fitted pixel
			// positions.
			for(int i = 0; i < this.Items.CurveItems.Count; i++)
			{
				int offset = i * 3;
				ItemCurve item = this.Items.CurveItems[i];
				item.PixelPosition = peaks[i * 3 + 1];
				item.PositionWavelength = Arrays.GetInterpolatedValue(this.xCalibrationWavelengthArray, item.PixelPosition);
				item.WidthPixels = peaks[i * 3 + 2];
				item.Height = peaks[i * 3 + 3];
				items.CurveItems.Add(item);
			}

			CreateDocumentsFromCalculation(frame, items);

			return items;
		}

		/// <summary>
		/// Same fit as Calc but on the frame at the given index, and with other defaults: an
		/// unconstrained width gets only a lower bound of 0, and an unconstrained height a lower
		/// bound of 0 instead of none.
		/// </summary>
		public Items Calc(int zPos)
		{
			if(Document == null || DocumentControl == null)
				return null;

			ViewGraph viewGraph = this.DocumentControl.CurrentView as ViewGraph;
			if(viewGraph == null)
				return null;

			this.xCalibrationWavelengthArray = this.Document.GetCalibrationArray(Unit.Nanometer);
			double[] xCalibration = ((PeldaRa.Document.Calibration)this.Document.xCalibration).ValueArray;

			GenerateItemList();

			this.docResults.Reset();

			int curveXPos = (int)DocumentControl.CursorPosition.X;
			int xPos = (int)DocumentControl.CursorPosition.X;
			int yPos = (int)DocumentControl.CursorPosition.Y;

			int xDim = Document.xDim;
			int yDim = Document.yDim;
			int zDim = Document.zDim;

			PeldaRa.Document.Frame frame = Document.Frames[zPos].Clone();

			if(this.Items.BaselineItem != null)
				frame.SubtractValue(this.Items.BaselineItem.Value);

			mp_par[] pars = new mp_par[this.Items.CurveItems.Count * 3 + 1];
			for(int i = 0; i < pars.Length; i++)
			{
				pars[i] = new mp_par();
			}

			double baselineValue = 0;
			if(this.Items.BaselineItem != null)
				baselineValue = this.Items.BaselineItem.Value;

			List<double[]> parameters = new List<double[]>();
			for(int i = 0; i < this.Items.CurveItems.Count; i++)
			{
				ItemCurve item = this.Items.CurveItems[i];
				parameters.Add(new double[4]);
				parameters[i][0] = 0;

				double pos = Arrays.GetCorrectArrayPosition(this.xCalibrationWavelengthArray, item.PositionWavelength);
				parameters[i][1] = pos;
				if(item.IsPositionFixed)
					pars[i * 3 + 1].isFixed = 1;
				else if(item.PositionUseLimits)
				{
					pars[i * 3 + 1].useLimits[0] = 1;
					pars[i * 3 + 1].useLimits[1] = 1;
					pars[i * 3 + 1].limits[0] = pos - item.PositionLimits;
					pars[i * 3 + 1].limits[1] = pos + item.PositionLimits;
				}

				parameters[i][2] = item.WidthPixels;
				if(item.IsWidthFixed)
					pars[i * 3 + 2].isFixed = 1;
				else if(item.WidthUseLimits)
				{
					pars[i * 3 + 2].useLimits[0] = 1;
					pars[i * 3 + 2].useLimits[1] = 1;
					pars[i * 3 + 2].limits[0] = System.Math.Max(1, item.WidthPixels - item.WidthLimits);
					pars[i * 3 + 2].limits[1] = System.Math.Max(1, item.WidthPixels + item.WidthLimits);
				}
				else
				{
					// Only a lower width bound of 0 is set here, no upper bound.
					pars[i * 3 + 2].useLimits[0] = 1;
					pars[i * 3 + 2].limits[0] = 0;
				}

				double height = item.Height - baselineValue;
				parameters[i][3] = height;
				if(item.IsHeightFixed)
					pars[i * 3 + 3].isFixed = 1;
				else if(item.HeightUseLimits)
				{
					pars[i * 3 + 3].useLimits[0] = 1;
					pars[i * 3 + 3].useLimits[1] = 1;
					pars[i * 3 + 3].limits[0] = height - item.HeightLimits;
					pars[i * 3 + 3].limits[1] = height + item.HeightLimits;
				}
				else
				{
					// Free heights are kept at 0 or above, so the fit cannot produce negative
					// peaks.
					pars[i * 3 + 3].useLimits[0] = 1;
					pars[i * 3 + 3].limits[0] = 0;
				}
			}

			double[] peaks = Optimize(frame, 0, parameters, pars, (CurveType)((Selector)this.ctrlCurveForm).SelectedIndex);
			this.offset = peaks[0];

			Items items = new Items();
			items.BaselineItem = new ItemBaseline { Value = this.offset };

			for(int i = 0; i < this.Items.CurveItems.Count; i++)
			{
				int offset = i * 3;
				ItemCurve item = this.Items.CurveItems[i];
				item.PixelPosition = peaks[i * 3 + 1];
				item.PositionWavelength = Arrays.GetInterpolatedValue(this.xCalibrationWavelengthArray, item.PixelPosition);
				item.WidthPixels = peaks[i * 3 + 2];
				item.Height = peaks[i * 3 + 3];
				items.CurveItems.Add(item);
			}

			CreateDocumentsFromCalculation(frame, items);

			return items;
		}

		/// <summary>
		/// Builds the sum, per-curve and remainder documents in docResults from a fit result;
		/// returns false when there is no document, no control or no result.
		/// </summary>
		public bool CreateDocumentsFromCalculation(PeldaRa.Document.Frame frame, Items result)
		{
			if(Document == null || DocumentControl == null || result == null)
				return false;

			int xPos = (int)DocumentControl.CursorPosition.X;
			int yPos = (int)DocumentControl.CursorPosition.Y;
			int zPos = (int)DocumentControl.CursorPosition.Z;

			int xDim = Document.xDim;
			int yDim = Document.yDim;
			int zDim = Document.zDim;

			// The source spectrum is drawn at half alpha so the overlays stand out.
			Document.SpectraAlpha = 128;

			// The cursor frame and calibration serve as a template; the data is replaced with the
			// curve sum further down.
			docResults.DocumentCalculated = new PeldaRa.Document.Document(Document.Frames[zPos].Clone());
			docResults.DocumentCalculated.xCalibration = Document.xCalibration.Clone();
			((PeldaRa.Document.Calibration)docResults.DocumentCalculated.xCalibration).document = docResults.DocumentCalculated;
			docResults.DocumentCalculated.SpectraColor = System.Windows.Media.Colors.Red;

			List<PeldaRa.Document.Frame> frames = new List<PeldaRa.Document.Frame>();
			foreach(var item in result.CurveItems)
			{
				// Each curve is sampled at xDim points, one per pixel.
				PeldaRa.Document.Frame curveFrame = new PeldaRa.Document.Frame(item.CalculateCurveArray(Document.xDim));
				frames.Add(curveFrame);
			}

			double[] value = new double[xDim];
			foreach(var f in frames)
			{
				for(int i = 0; i < xDim; i++)
				{
					value[i] += f.GetValueAt(i, 0, double.NaN);
				}

				// Each curve document is cloned from the template and shifted by the fitted
				// offset, so single curves sit at the same level as the sum.
				PeldaRa.Document.Document doc = docResults.DocumentCalculated.Clone();
				doc.SpectraColor = System.Windows.Media.Colors.Blue;
				doc.Frames[0].Data = f.Data;
				doc.Frames[0].AddValue(result.BaselineItem.Value);

				docResults.DocumentsCurve.Add(doc);
			}

			// The sum plus the fitted offset is the model shown in bold red.
			docResults.DocumentCalculated.FirstFrame.Data = value;
			docResults.DocumentCalculated.FirstFrame.AddValue(this.offset);
			docResults.DocumentCalculated.SpectraColor = System.Windows.Media.Colors.Red;
			docResults.DocumentCalculated.SpectraLineBold = true;

			docResults.DocumentRest = docResults.DocumentCalculated.Clone();
			docResults.DocumentRest.SpectraColor = System.Windows.Media.Colors.Gray;

			// Remainder per pixel is the baseline-subtracted frame minus the curve sum plus the
			// fitted offset: 300 - 250 + 5 = 55.
			for(int i = 0; i < docResults.DocumentCalculated.xDim; i++)
			{
				double rest = frame.GetValueAt(i, 0, double.NaN) - value[i];
				rest += result.BaselineItem.Value;
				docResults.DocumentRest.Frames[0].SetValueAt(i, 0, rest);
			}

			// The remainder is smoothed after it is built; SearchNext searches this smoothed
			// remainder for the next peak.
			docResults.DocumentRest.Frames[0].Smoothing(null, 5, 2);

			return true;
		}

		public void UpdateDocumentsView()
		{
			if(DocumentControl == null)
				return;

			// All overlays are removed and re-added, so toggling a checkbox only needs this call.
			DocumentControl.ClearChildDocuments();

			if(((ToggleButton)this.ctrlShowCurves).IsChecked.Value)
			{
				foreach(var doc in this.docResults.DocumentsCurve)
					DocumentControl.Documents.Add(doc);
			}

			// The summed fit is shown whenever it exists; curves and remainder depend on their
			// toggle buttons.
			if(this.docResults.DocumentCalculated != null)
				DocumentControl.Documents.Add(this.docResults.DocumentCalculated);

			if(this.docResults.DocumentRest != null && ((ToggleButton)this.ctrlShowRest).IsChecked.Value)
				DocumentControl.Documents.Add(this.docResults.DocumentRest);

			DocumentControl.CurrentView.UpdateData();
		}

		private void Control_Loaded(object sender, RoutedEventArgs e)
		{
			// Settings are loaded here so the curve defaults read by the add-curve button are in
			// place; the fit range starts as the full spectrum.
			Global.LoadSettings();

			if(this.Document != null)
			{
				this.ctrlRangeFrom.Value = 0;
				this.ctrlRangeTo.Value = this.Document.xDim - 1;
			}
		}

		/// <summary>
		/// One handler serves every button and dispatches on the sender.
		/// </summary>
		private void button_Click(object sender, RoutedEventArgs e)
		{
			// Without a document control, New only clears the list and results; with one it also
			// runs a fit, which with an empty list fits only the offset.
			if(sender == this.buttonNew && DocumentControl == null)
			{
				this.docResults.Reset();
				this.listBox.Items.Clear();
			}
			else if(DocumentControl == null)
			{
				MessageBox.Show("There is no document-control opened!", "Info", MessageBoxButton.OK, MessageBoxImage.Asterisk);
			}
			else if(sender == this.buttonNew)
			{
				this.docResults.Reset();
				this.listBox.Items.Clear();
				this.Calc();
				this.UpdateDocumentsView();
			}
			else if(sender == this.buttonAddBaseline)
			{
				if(Document != null)
				{
					foreach(var item in this.listBox.Items)
					{
						if(item is ListBoxItemBaseline)
						{
							MessageBox.Show("Only one Baseline is allowed!", "Info", MessageBoxButton.OK, MessageBoxImage.Asterisk);
							return;
						}
					}

					// The baseline starts at the minimum of the cursor's row in the current frame.
					double baselineValue = Document.Frames[(int)DocumentControl.CursorPosition.Z].GetMinMax((int)DocumentControl.CursorPosition.Y).MinValue;
					this.listBox.Items.Add(new ListBoxItemBaseline { Value = baselineValue });
				}
			}
			else if(sender == this.buttonAddCurve)
			{
				if(Document != null)
				{
					GenerateItemList();

					double baselineValue = 0;
					if(this.Items.BaselineItem != null)
						baselineValue = this.Items.BaselineItem.Value;

					// The curve is placed at the peak found within 10 pixels around the cursor, not at
					// the cursor column itself.
					int xPosPixel = Document.SearchPeak((int)DocumentControl.CursorPosition.X, (int)DocumentControl.CursorPosition.Y, (int)DocumentControl.CursorPosition.Z, 10); ;

					// Fixed flags, limits and start width come from the default search settings;
					// the height is the data value at the found peak.
					this.listBox.Items.Add(new ListBoxItemCurve
					{
						document = this.Document,

						xPosPixel = xPosPixel,
						IsPositionFixed = Global.Settings.CurveFittingDefaultSearchSettings.Position.isFixed,
						PositionUseLimits = Global.Settings.CurveFittingDefaultSearchSettings.Position.useLimits,
						PositionLimits = Global.Settings.CurveFittingDefaultSearchSettings.Position.LimitValue,

						IsHeightFixed = Global.Settings.CurveFittingDefaultSearchSettings.Height.isFixed,
						HeightUseLimits = Global.Settings.CurveFittingDefaultSearchSettings.Height.useLimits,
						HeightLimits = Global.Settings.CurveFittingDefaultSearchSettings.Height.LimitValue,
						CurveHeight = Document.GetDataValue(xPosPixel, (int)DocumentControl.CursorPosition.Y, (int)DocumentControl.CursorPosition.Z),

						IsWidthFixed = Global.Settings.CurveFittingDefaultSearchSettings.Width.isFixed,
						WidthUseLimits = Global.Settings.CurveFittingDefaultSearchSettings.Width.useLimits,
						WidthLimits = Global.Settings.CurveFittingDefaultSearchSettings.Width.LimitValue,
						CurveWidthInPixels = Global.Settings.CurveFittingDefaultSearchSettings.Width.StartValue,

						PositionLaserWavelength = ((PeldaRa.Document.Calibration)Document.xCalibration).LaserWave,
						PositionUnit = ((PeldaRa.Document.Calibration)Document.xCalibration).DisplayUnit,
						PositionWavelength = Document.xCalibration.GetValueAtPositionInNanometer(xPosPixel).Value
					});
				}
			}
			else if(sender == this.buttonSearchNext)
			{
				SearchNext();
			}
			else if(sender == this.buttonSearchSettings)
			{
				SearchSettingsDialog settingsDialog = new SearchSettingsDialog();
				settingsDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
				settingsDialog.Owner = (Window)(object)PeldaRa.Library.Global.application;
				settingsDialog.Topmost = true;
				settingsDialog.ShowDialog();
			}
			else if(sender == this.buttonRemove)
			{
				// Removes by SelectedIndex; Items is not updated until the next GenerateItemList.
				if(this.listBox.SelectedItem != null)
					this.listBox.Items.RemoveAt(this.listBox.SelectedIndex);
			}
		}

		private void ctrlShowCurves_Click(object sender, RoutedEventArgs e)
		{
			UpdateDocumentsView();
		}

		private void buttonFile_Click(object sender, RoutedEventArgs e)
		{
			if(sender == this.buttonOpen)
			{
				try
				{
					// The path goes straight to the serializer, and any exception from the dialog
					// or deserializing is swallowed, leaving Items and the list unchanged.
					string path = FileDialogs.OpenFileDialog("", "*.xml", "XML-File");

					{
						this.Items = XmlSerializationHelper.Deserialize<Items>(path);

						this.listBox.Items.Clear();
						// Only curve entries are rebuilt in the list; a saved baseline stays in
						// Items but gets no list entry, so the next GenerateItemList drops it.
						foreach(var c in this.Items.CurveItems)
						{
							this.listBox.Items.Add(new ListBoxItemCurve
							{
								document = this.Document,

								xPosPixel = c.PixelPosition,
								CurveHeight = c.Height,

								IsHeightFixed = c.IsHeightFixed,
								HeightUseLimits = c.HeightUseLimits,
								HeightLimits = c.HeightLimits,
								CurveWidthInPixels = c.WidthPixels,

								WidthLimits = c.WidthLimits,
								WidthUseLimits = c.WidthUseLimits,

								PositionLaserWavelength = ((PeldaRa.Document.Calibration)Document.xCalibration).LaserWave,
								PositionUnit = ((PeldaRa.Document.Calibration)Document.xCalibration).DisplayUnit,
								PositionWavelength = c.PositionWavelength,
								PositionUseLimits = c.PositionUseLimits,
								PositionLimits = c.PositionLimits,
								IsPositionFixed = c.IsPositionFixed
							});
						}

					}
				}
				catch
				{

				}
			}
			else if(sender == this.buttonSave)
			{
				try
				{
					// Items is rebuilt from the list before saving, so the file holds what is
					// shown.
					GenerateItemList();

					// Exceptions from the dialog or serializing are swallowed, so a failed save
					// shows no message.
					string path = FileDialogs.SaveFileDialog("", "*.xml", "XML-File");
					XmlSerializationHelper.Serialize<Items>(path, this.Items);
				}
				catch
				{

				}
			}
		}

		private void btnRangeFromSelection_Click(object sender, RoutedEventArgs e)
		{
			if(this.DocumentControl == null) return;
			if(!(this.DocumentControl.CurrentView is ViewGraph)) return;

			ViewGraph viewGraph = this.DocumentControl.CurrentView as ViewGraph;

			// A valid selection sets the range to its pixel left and right; otherwise the range
			// falls back to the whole first frame.
			if(this.DocumentControl.SelectedRectangle.IsValid)
			{
				ctrlRangeFrom.Value = (int)this.DocumentControl.SelectedRectangle.RectanglePixelCoordinates.Left;
				ctrlRangeTo.Value = (int)this.DocumentControl.SelectedRectangle.RectanglePixelCoordinates.Right;
			}
			else
			{
				ctrlRangeFrom.Value = 0;
				ctrlRangeTo.Value = this.DocumentControl.Document.FirstFrame.xDim - 1;
			}
		}
	}
}
