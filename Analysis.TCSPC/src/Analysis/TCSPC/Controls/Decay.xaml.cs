/*
 * Hosts a lifetime-decay fit of one measured curve: the assigned document is cloned into a working
 * copy, which is shown in docInput with optional IRF and fitted-curve overlays, while docRest
 * shows residuals. A fit runs CalcDecay, then CalcCurve, then CalcRest, then UpdateDocuments. Each
 * step reads the field the previous one wrote, so the order matters. IRF handlers fill irfDoc and
 * the static Calculation.IRFDocument, then recompute residuals. The component controls hold both
 * the starting values for a fit and the fitted results written back into them.
 */
using ActiproSoftware.Windows;
using Analysis.TCSPC.Calc;
using LightningChartLib.WPF.Charting.Axes;
using LightningChartLib.WPF.ChartingWPF.Axes;
using MathNet.Numerics.LinearAlgebra;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Controls.Document.Views;
using PeldaRa.Document;
using PeldaRa.Library;
using VistaControl.Library;
using VistaControl.Library.Math.CurveFitting;

namespace Analysis.TCSPC.Controls
{
	/// <summary>
	/// Interaction logic for Decay.xaml
	/// </summary>
	public partial class Decay : UserControl
	{
        public static readonly DependencyProperty Y0Property = DependencyProperty.Register(nameof(Y0), typeof(double), typeof(Decay), new UIPropertyMetadata(0.0));
        public double Y0
        {
            get { return (double)GetValue(Y0Property); }
            set
            {
                // Only writes through this CLR setter update ctrlY0; WPF bindings and direct
                // SetValue calls skip this code.
                SetValue(Y0Property, value);
                ctrlY0.Value = value;
            }
        }

        private PeldaRa.Document.Document document;
        public PeldaRa.Document.Document Document
		{
			get { return document; }
			set 
			{
                // nicht einsteigen vor IninitializeComponent --> docInput ist umbedingt nötig
                if (docInput == null) return;

                // The control works on a clone, so normalizing and renaming never touch the
                // caller's document; both calculators are rebuilt over that clone.
                document = value.Clone();
				document.Name = "Document";
				document.DisplayColor = System.Windows.Media.Colors.Gray;
				docInput.Document = document;
                calculation = new Calculation(document);
                calcNew = new Analysis.TCSPC.Calc.Base(document);
			}
		}

		/// <summary>
		/// Overlay and residual documents derived from the working copy; null means the overlay is
		/// not shown.
		/// </summary>
		private PeldaRa.Document.Document irfDoc = null;
		private PeldaRa.Document.Document restDoc = null;
		private PeldaRa.Document.Document decayCurveDoc = null;
        private PeldaRa.Document.Document curveDoc = null;
        
		private double irfMaxValue = 0.0;
		private double restMaxValue = 0.0;
        private double curveMaxValue = 0.0;
        
		private Calculation calculation = null;

        private Analysis.TCSPC.Calc.Base calcNew = null;

        public Decay()
		{
			InitializeComponent();
            Loaded += Decay_Loaded;
			irfControl.OnOpenIRF += CtrlIRF_OnOpenIRF;
			irfControl.OnCalculateIRF += CtrlIRF_OnCalculateIRF;
			irfControl.OnUpdateIRF += CtrlIRF_OnUpdateIRF;
			irfControl.OnClearIRF += CtrlIRF_OnClearIRF;
            docInput.ViewInitialized += CtrlDocInput_ViewInitialized;
            docRest.ViewInitialized += CtrlDocRest_ViewInitialized;
		}

		public ViewGraph SpectraControl
		{
			get { return docInput.CurrentView as ViewGraph; }
		}

		public ViewGraph ResidualControl
		{
			get { return docRest.CurrentView as ViewGraph; }
		}

		/// <summary>
		/// Rebuilds both viewers from the current fields: IRF and curve as children of the input
		/// view, restDoc as the residual view. It does nothing until the input view exists.
		/// </summary>
		public void UpdateDocuments()
		{
			if (SpectraControl == null) return;

			SpectraControl.MainDocumentInForeground = false;
			Document.DisplayDotted = false;
			
			// Child documents are cleared first so repeated calls don't stack duplicate overlays.
			docInput.ClearChildDocuments();

			if (irfDoc != null) docInput.Documents.Add(irfDoc);
			
			if (curveDoc != null)
			{	
				docInput.Documents.Add(curveDoc);
			}
			
			SpectraControl.UpdateData();

			docRest.Documents.Clear();
			if (restDoc != null) docRest.Document = restDoc;
			docRest.Update();

			(double xMin, double xMax) = SpectraControl.GetRangeX();
			ResidualControl.SetRangeX(xMin, xMax);

		}

		internal PeldaRa.Document.Document CalcDecay()
		{
            // Inputs longer than 32767 points are rejected before fitting; each caller shows the
            // same message.
            if (Document.xDim>32767)
            {
                MessageBox.Show("Document dimension is to large. Maximum is 32767 values. Reduce it maybe with binning function!");
                return null;
            }
            
            var result = Document.Clone();
			result.Name = "Residuals";
            var xValues = Document.xCalibration.ValueArray;
            // Without a loaded IRF frame, null is passed and the fit runs without an IRF.
            var irfValues = (irfDoc==null || irfDoc.FirstFrame==null) ? null : irfDoc.FirstFrame.Data;

			var decayFit = new VistaControl.Library.Math.CurveFitting.DecayFit(xValues, Document.FirstFrame.Data, irfValues);
			
			double[] decayData = null;

			// Index 0, 1 and 2 select one, two or three exponential components. The current
			// control values seed the fit, and the fitted values are written back, so the next fit
			// starts from the last result.
			switch (ctrlNumComponents.SelectedIndex)
			{
				case 0:
					{
						(var y0, var z1, var t1) = decayFit.SingleFit(ctrlY0.Value, component1.aValue, component1.tauValue);
						decayData = decayFit.CreateSingleOutputArray(xValues, y0, z1, t1);
						ctrlY0.Value = y0;
						component1.aValue = z1;
						component1.tauValue = t1;
					}
					break;

				case 1:
					{
						(var y0, var z1, var t1, var z2, var t2) = decayFit.DoubleFit(ctrlY0.Value, component1.aValue, component1.tauValue, component2.aValue, component2.tauValue);
						decayData = decayFit.CreateDoubleOutputArray(xValues, y0, z1, t1, z2, t2);
						ctrlY0.Value = y0;
						component1.aValue = z1;
						component1.tauValue = t1;
						component2.aValue = z2;
						component2.tauValue = t2;
					}
					break;

				case 2:
					{
						(var y0, var z1, var t1, var z2, var t2, var z3, var t3) = decayFit.TripleFit(ctrlY0.Value, component1.aValue, component1.tauValue, component2.aValue, component2.tauValue, 
							component3.aValue, component3.tauValue);
						decayData = decayFit.CreateTripleOutputArray(xValues, y0, z1, t1, z2, t2, z3, t3);
						ctrlY0.Value = y0;
						component1.aValue = z1;
						component1.tauValue = t1;
						component2.aValue = z2;
						component2.tauValue = t2;
						component3.aValue = z3;
						component3.tauValue = t3;
					}
					break;
			}

			// The fitted curve replaces the frame data of a clone, so it keeps the measurement's X
			// calibration.
			decayCurveDoc = Document.Clone();
			decayCurveDoc.FirstFrame.Data = decayData;
			decayCurveDoc.Name = "Decay";
			return decayCurveDoc;
		}

		/// <summary>
		/// Replaces irfDoc with a clone of the working copy whose data is the modelled IRF. If no
		/// IRF parameters are found, it returns early: irfDoc stays a plain clone of the
		/// measurement and docInput keeps no child documents.
		/// </summary>
		internal void CalcIRF()
		{
			if (Document == null) return;
			docInput.Documents.Clear();
			
            irfDoc = Document.Clone();
            var xvalues = Document.xCalibration.ValueArray;

			// A fresh Calculation over the working copy fits the IRF parameters again instead of
			// reusing the calculation field.
			var irfFit = new Calculation(Document);
			var irfResult = irfFit.CalcIRFValues();
			if (irfResult == null) return;
            var irfValues = irfFit.GetIRF_Document(irfResult.Value).FirstFrame.Data;
			irfDoc.FirstFrame.Data = irfValues;

			irfMaxValue = irfDoc.FirstFrame.MaxValue;
			irfDoc.Name = "IRF";
            
            // docInput.Document is set directly here, so the Document setter and its cloning are
            // not run.
            docInput.Document = Document;
			docInput.Documents.Add(irfDoc);
        }

        /// <summary>
        /// Needs decayCurveDoc from CalcDecay or the update button first. It makes a styled copy:
        /// magenta, thicker, drawn on top of the measurement.
        /// </summary>
        internal void CalcCurve()
        {
            curveDoc = decayCurveDoc.Clone();
            curveDoc.Name = "Decay";
            curveDoc.DisplayColor = System.Windows.Media.Colors.Magenta;
            curveDoc.LineWidth = 2.0f;
            curveDoc.IsTopMost = true;
        }

        /// <summary>
        /// Residual = working copy minus fitted curve. If no curve exists, the residual is just a
        /// copy of the measurement. Exceptions are swallowed, so restDoc keeps whatever state it
        /// had reached.
        /// </summary>
        private void CalcRest()
        {
            try
            {
                restDoc = document.Clone();

                restDoc.Name = "Residuals";
                if (curveDoc != null) restDoc.FirstFrame.SubtractFrame(curveDoc.FirstFrame);
                restMaxValue = restDoc.FirstFrame.MaxValue;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Starting amplitudes split the data maximum (1 without a document) evenly across the
        /// components. For example, a maximum of 900 with three components gives each a = 300. Tau
        /// seeds are 4; 4 and 8; or 2, 4 and 8. All bounds are reset and every parameter is
        /// unfixed.
        /// </summary>
        private void SetDefaultValues()
        {
            double a; 
            if (document == null) a = 1; else a = document.FirstFrame.MaxValue;
            switch (ctrlNumComponents.SelectedIndex)
            {
                case 0:
                    component1.aValue = a;
                    component1.aMinimum = 0;
                    component1.aMaximum = 20;
                    component1.aIsFixed = false;
                    component1.tauValue = 4;
                    component1.tauMinimum = 0;
                    component1.tauMaximum = 1000000;
                    component1.tauIsFixed = false;
                    break;

                case 1:
                    component1.aValue = a/2.0;
                    component1.aMinimum = 0;
                    component1.aMaximum = 20;
                    component1.aIsFixed = false;
                    component1.tauValue = 4;
                    component1.tauMinimum = 0;
                    component1.tauMaximum = 1000000;
                    component1.tauIsFixed = false;

					component2.aValue = a / 2.0;
					component2.aMinimum = 0;
					component2.aMaximum = 20;
					component2.aIsFixed = false;
					component2.tauValue = 8;
					component2.tauMinimum = 0;
					component2.tauMaximum = 1000000;
					component2.tauIsFixed = false;

					break;

                case 2:
					component1.aValue = a / 3.0;
					component1.aMinimum = 0;
					component1.aMaximum = 20;
					component1.aIsFixed = false;
					component1.tauValue = 2;
					component1.tauMinimum = 0;
					component1.tauMaximum = 1000000;
					component1.tauIsFixed = false;

					component2.aValue = a / 3.0;
					component2.aMinimum = 0;
					component2.aMaximum = 20;
					component2.aIsFixed = false;
					component2.tauValue = 4;
					component2.tauMinimum = 0;
					component2.tauMaximum = 1000000;
					component2.tauIsFixed = false;

					component3.aValue = a / 3.0;
					component3.aMinimum = 0;
					component3.aMaximum = 20;
					component3.aIsFixed = false;
					component3.tauValue = 8;
					component3.tauMinimum = 0;
					component3.tauMaximum = 1000000;
					component3.tauIsFixed = false;

					break;
            }
        }

        private void Decay_Loaded(object sender, RoutedEventArgs e)
        {
			// Selects the single-component model. When this changes the index,
			// ctrlNumComponents_SelectionChanged seeds the defaults.
			ctrlNumComponents.SelectedIndex = 0;
        }

        /// <summary>
        /// The chart exists only once the view is initialized, so cursor and axis handlers are
        /// attached here rather than in the constructor.
        /// </summary>
        private void CtrlDocInput_ViewInitialized(object sender, RoutedEventArgs e)
        {
            docInput.CursorPositionChanged += CtrlDocInput_CursorPositionChanged;
            docInput.ChartControl.ViewXY.XAxes.First().RangeChanged += Decay_RangeChanged;
            docInput.ChartControl.Title.Visible = false;
        }

        private void CtrlDocInput_CursorPositionChanged(object sender, RoutedEventArgs e)
        {
            if (ResidualControl == null) return;
            // Mirrors the input cursor onto the residual plot.
            docRest.CursorPosition = docInput.CursorPosition;
            ResidualControl.UpdateCursor();
        }

        private void Decay_RangeChanged(object sender, LightningChartLib.WPF.Charting.Axes.RangeChangedEventArgs e)
        {
            if (ResidualControl == null) return;
            // Zooming or panning the input chart applies the same X range to the residual chart.
            docRest.ChartControl.ViewXY.XAxes.First().SetRange(e.NewMin, e.NewMax);
        }

        private void CtrlDocRest_ViewInitialized(object sender, RoutedEventArgs e)
        {
            docRest.ChartControl.Title.Visible = false;
        }

        /// <summary>
        /// Reverse cursor sync: the residual cursor is copied onto the input plot.
        /// </summary>
        private void Ctrl_CursorPositionChanged(object sender, RoutedEventArgs e)
        {
            if (SpectraControl == null) return;
            docInput.CursorPosition = docRest.CursorPosition;
            SpectraControl.UpdateCursor();
        }

        /// <summary>
        /// Dispatches on the clicked button. Any exception from a branch is swallowed, so a failed
        /// step leaves the fields partly updated without a message.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
			{
                if (sender == btnComponentsRefresh)
                {
                    // Resets the parameters and drops the curve overlay; restDoc is kept.
                    SetDefaultValues();
                    curveDoc = null;
                    UpdateDocuments();
                }
                
                else if (sender == btnDecayCalc)
				{
					if (Document.xDim > 32767)
					{
						MessageBox.Show("Document dimension is to large. Maximum is 32767 values. Reduce it maybe with binning function!");
						return;
					}
					// Fit, then style the overlay, then compute residuals against it. CalcCurve
					// and CalcRest read what the previous step stored.
					var z = CalcDecay();
					CalcCurve();
					CalcRest();
                    UpdateDocuments();
                }
                
                else if (sender == btnDecayNormalize)
                {
                    // Normalizes the working copy in place. Residuals and overlays are discarded,
                    // and defaults are reseeded because the starting amplitudes come from the data
                    // maximum.
                    document.Normalize();
                    restDoc = null;
                    docInput.ClearChildDocuments();
                    docInput.Update(true);
                    SetDefaultValues();
                }
                
                else if (sender == btnDecayUpdate)
                {
                    // new decayCurveDoc with restDoc
                    restDoc = Document.Clone();
                    restDoc.Name = "Residuals";
                    if (restDoc == null) return;
                    // Builds a curve from the current parameter values without fitting, using the
                    // calculation field's model functions.
                    decayCurveDoc = restDoc.Clone();
                    decayCurveDoc.Name = "Decay";

                    var xValues = Vector<double>.Build.Dense(decayCurveDoc.xCalibration.ValueArray);
                    Vector<double> decayYValues = null;

                    switch (ctrlNumComponents.SelectedIndex)
                    {
                        case 0:
                            decayYValues = calculation.SingleModelWithIRF(Vector<double>.Build.Dense(new[] { 0.0, component1.aValue, component1.tauValue }), xValues);
                            break;

                        case 1:
                            decayYValues = calculation.DoubleModel(Vector<double>.Build.Dense(new[] { component1.aValue, component1.tauValue, component2.tauValue }), xValues);
                            break;

                        case 2:
                            decayYValues = calculation.TripleModel(Vector<double>.Build.Dense(new[] { component1.aValue, component1.tauValue, component2.aValue, component2.tauValue, 
                                component3.aValue, component3.tauValue }), xValues);
                            break;
                    }

                    // The frame is cleared and the model values are copied in from index 0.
                    decayCurveDoc.FirstFrame.Clear();

					double[] decayYData = decayYValues.ToArray();
					int n = (int)Document.FirstFrame.SearchMaxPeakPosition(0).Value.X;
					Arrays.CopyTo(decayYData, decayCurveDoc.FirstFrame.Data, 0);

                    // Scales the model curve into the range 0 to the measurement's maximum, so it
                    // overlays the data before subtraction.
                    decayCurveDoc.FirstFrame.Normalize(0.0, restDoc.FirstFrame.MaxValue);

                    // Residuals are subtracted here directly; CalcRest is not called in this
                    // branch.
                    restDoc.FirstFrame.SubtractFrame(decayCurveDoc.FirstFrame);

                    CalcCurve();
                    UpdateDocuments();
                }
                
                else if (sender == btnClear)
                {
                    // Removes only the curve overlay; the residual plot stays as it was.
                    curveDoc = null;
                    UpdateDocuments();
                }
			}
			catch (Exception)
			{
			}
		}

		private void CtrlIRF_OnOpenIRF(object sender, RoutedEventArgs e)
		{
			// If no file is returned, the IRF state is left unchanged.
			var z = PeldaRa.Library.Global.application.Document.OpenFile(false);
			if (z == null) return;
			irfDoc = z.FirstDocument;
			// Calculation.IRFDocument is static, so every Calculation instance sees the loaded
			// IRF.
			Calculation.IRFDocument = irfDoc;
			CalcRest();
			UpdateDocuments();
		}

		private void CtrlIRF_OnCalculateIRF(object sender, RoutedEventArgs e)
		{
            if (Document.xDim > 32767)
            {
                MessageBox.Show("Document dimension is to large. Maximum is 32767 values. Reduce it maybe with binning function!");
                return;
            }

            var z = calculation.CalcIRFValues();
			if (z.HasValue)
			{
				// Fitted IRF parameters are shown in the IRF control before the IRF curve is
				// rebuilt.
				irfControl.IRF_Center = z.Value.Center;
				irfControl.IRF_Height = z.Value.Height;
				irfControl.IRF_Width = z.Value.Width;
				irfControl.IRF_Offset = z.Value.Offset;

				// CalcIRF fits again on its own Calculation, then residuals and views are
				// refreshed.
				CalcIRF();
				CalcRest();
				UpdateDocuments();
			}
		}

		private void CtrlIRF_OnUpdateIRF(object sender, RoutedEventArgs e)
		{
			// Rebuilds the IRF curve and residuals without the dimension check used by the
			// calculate path.
			CalcIRF();
			CalcRest();
			UpdateDocuments();
        }

        private void CtrlIRF_OnClearIRF(object sender, RoutedEventArgs e)
		{
			// Both the shared static IRF and the local overlay are cleared.
			Calculation.IRFDocument = null;
			irfDoc = null;
			UpdateDocuments();
        }

		private void ctrlNumComponents_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
            // SelectionChanged can arrive while the XAML is still loading, before the component
            // controls exist.
            if (component1 == null || component2 == null || component3 == null) return;
            SetDefaultValues();
		}
	}
}
