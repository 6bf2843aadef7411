using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using PeldaRa.Document;
using PeldaRa.Document.Serializable;
using PeldaRa.Hardware.Detector;
using PeldaRa.Hardware.Setup;
using PeldaRa.Hardware.Spectrometer;
using PeldaRa.Library.PlugInSystem;

namespace PeldaRa.Library.Acquisition
{
	/// <summary>
	/// Steps the spectrometer center wavelength across a range so that neighbouring spectra overlap
	/// by a set percentage. The collected spectra can then be offset-matched and merged into one
	/// document.
	/// </summary>
	public class StepGlue
	{
		#region Members
		private Setup setup = null;
		private double from;
		private double to;
		private double step;
		private int overlap;
		private int skipLeft;
		private int skipRight;
		#endregion

		#region Callbacks & events
		public event AcquisitionEventHandler DataAcquired;
		#endregion

		#region Constructor & destructor
		#endregion

		#region Interface
		private List<double> specPositions = new List<double>();
		private int specPositionCnt = 0;
		private List<Document.Document> documents = new List<Document.Document>();

		/// <summary>
		/// Returns false without a setup or detector, when the setup needs a reset, or when the
		/// computed positions are unusable. From and To may be given in either order. SkipLeft and
		/// SkipRight are pixel counts dropped at each detector edge.
		/// </summary>
		public bool Init(Setup setup, double FromWavelength, double ToWavelength, int Overlap, int SkipLeft, int SkipRight)
		{
			if (setup == null)
				return false;
			if (setup.Detector == null)
				return false;
			if (setup.SetupShouldReset)
				return false;

			this.from = FromWavelength;
			this.to = ToWavelength;
			this.overlap = Overlap;
			this.skipLeft = SkipLeft;
			this.skipRight = SkipRight;
			this.setup = setup;

			#region Calc the way the complete spectrometer center-wavelength has to travel by using calibration
			// Reconsider from/to wavelength, because for dispersion-depending grating-changes, we have to set a range, where the lowest and the highest
			// wavelength are to be set correctly. We will calculate from inner to the outer area to in using a while-loop.
			double newFrom = from;
			double newTo = to;

			// Swap so that newFrom is never greater than newTo.
			if (newFrom > newTo)
			{
				double temp = newFrom;
				newFrom = newTo;
				newTo = temp;
			}

			// The calculation wavelength is the midpoint of the range, e.g. 500 and 700 give 600.
			setup.WavelengthCalculation = newFrom + ((newTo - newFrom) / 2.0);
			double cwl = newFrom;
			CalibrationBase calib = setup.Calibration;
			calib.Init();
			calib.CenterWavelength = newFrom;
			double? calFrom = calib.GetValue(skipLeft);
			int cntWhile = 0;
			// Raise the center wavelength by 0.1 until the first usable pixel (skipLeft) reaches
			// newFrom. The 10000-pass cap limits the walk to 1000 nm. A null calibration value
			// stops the walk.
			while (calFrom != null && calFrom < newFrom && cntWhile < 10000)
			{
				cwl += 0.1;
				calib.Init();
				calib.CenterWavelength = cwl;
				cntWhile++;
				calFrom = calib.GetValue(skipLeft);
			}

			newFrom = cwl;
			cwl = newTo;
			calib.Init();
			calib.CenterWavelength = newTo;
			// The last usable pixel is width / binning - skipRight, e.g. 1024 wide, binning 2 and
			// skipRight 5 give pixel 507.
			double? calTo = calib.GetValue((int)(setup.Detector.Size.Width / (double)calib.BinningX) - skipRight);
			cntWhile = 0;
			// Lower the center wavelength by 0.1 until the last usable pixel comes down to newTo,
			// with the same cap.
			while (calTo != null && calTo > newTo && cntWhile < 10000)
			{
				cwl -= 0.1;
				calib.Init();
				calib.CenterWavelength = cwl;
				cntWhile++;
				calTo = calib.GetValue((int)(setup.Detector.Size.Width / (double)calib.BinningX) - skipRight);
			}
			newTo = cwl;

			// This happens when the range is narrower than one detector window. The message is
			// added through the UI dispatcher.
			if (newTo < newFrom)
			{
				Application.Current.Dispatcher.Invoke(
					new Action(() =>
					{
						Global.application.UserInterface.AddMessage(System.Drawing.SystemIcons.Error, "End-position is less then start-position. Acquisition makes no sense!");
					}));
				return false;
			}

			calib.Init();
			calib.CenterWavelength = newFrom;
			calFrom = calib.GetValue(skipLeft);
			calTo = calib.GetValue((int)(setup.Detector.Size.Width / (double)calib.BinningX) - skipRight);

			if (calFrom == null || calTo == null)
				return false;

			double fpcov = setup.FocalPlaneCoverageAsNanometer;
			fpcov = calTo.Value - calFrom.Value;
			// Overlap is a percentage of the covered span, e.g. 40 nm coverage at 25% overlap
			// gives 10 nm overlap and a 30 nm step.
			double ovl = (fpcov * overlap) / 100.0;
			double stp = fpcov - ovl;
			// A zero step would keep the position loop from advancing. It occurs when the coverage
			// is zero or the overlap is 100%.
			if (stp == 0)
			{
				MessageBox.Show("The step-size is zero. Maybe there is a problem with the setup or the overlap is zero! " +
								"Normally this happens if the focalplane coverage could not be calculated (check setup)",
								"Error", MessageBoxButton.OK, MessageBoxImage.Hand);
				return false;
			}

			specPositions.Clear();
			// Coverage and step are re-evaluated from the calibration at each position, so the
			// steps can differ along the range.
			for (double cur = newFrom; cur < newTo; cur += stp)
			{
				specPositions.Add(cur);
				calib.Init();
				calib.CenterWavelength = cur;
				calFrom = calib.GetValue(skipLeft);
				calTo = calib.GetValue((int)(setup.Detector.Size.Width / (double)calib.BinningX) - skipRight);
				if (calTo == null)
				{
					Global.application.UserInterface.AddMessage(System.Drawing.SystemIcons.Error, "Right value is null!",
																"Please check the correct detector in System-Settings", "Step&Glue");
					return false;
				}
				fpcov = calTo.Value - calFrom.Value;
				ovl = (fpcov * overlap) / 100.0;
				stp = fpcov - ovl;
			}
			// The end position is always appended, so the last spectrum is centred on newTo even
			// when the previous step fell short of it.
			specPositions.Add(newTo);
			#endregion

			// Each successful Init starts a new run with no positions consumed and no spectra
			// kept.
			specPositionCnt = 0;
			documents.Clear();

			return true;
		}
		/// <summary>
		/// Moves to each position from Init and acquires one frame there, on a background task.
		/// Returns null when no setup was stored or when moving or acquiring fails.
		/// </summary>
		public Document.Document DoAcquisition()
		{
			if (setup == null)
				return null;

			// Thread handling
			setup.Detector.StopThread();

			// Set up parameter and disable possibilities - no overwriting of readonly-parameter possible!
			setup.Detector.SetParameterValue(eParameters.ExposureNoOfFrames, 1, true);
			setup.Detector.SetParameterValue(eParameters.ExposureAccumulationInBackground, true, true);
			setup.Detector.SetParameterValue(eParameters.ExposureNoOfFramesDelayTimeMilliSeconds, 0.0, true);

			bool isFinished = false;
			bool failure = false;
			List< double > data = new List< double >();

			// The continuation runs on the UI thread's context, also when this runs on the
			// acquisition thread, which has none.
			TaskScheduler uiScheduler = null;
			Application.Current.Dispatcher.Invoke(new Action(() => { uiScheduler = TaskScheduler.FromCurrentSynchronizationContext(); }));

			// The flags are written by the task and its continuation and read by the polling loop
			// below.
			Task.Factory.StartNew( () =>
			{
				int SpecPosCnt = 0;
				int SpecPosCntMax = specPositions.Count;

				for( int i = 0; i < specPositions.Count; i++ )
				{
					setup.Wavelength = specPositions[ i ];
					// Set Wavelength to spectrometer - use returnvalue to indicate problems
					if( setup.SetWavelength( specPositions[ i ], true, false ) == false )
					{
						failure = true;
						// Returning ends the task early. The continuation still runs, so the
						// polling loop still stops.
						return;
					}

					// Aquire the actual spectra
					Document.Frame frame = setup.Detector.AcquireFrame();
					if( frame == null )
					{
						failure = true;
						return;
					}

					// Create document from frame
					Document.Document doc = new Document.Document( frame );
					CalibrationBase calib = setup.Calibration;

					// Create calibration object
					doc.xCalibration = calib.CreateCalibration( setup, setup.Detector, doc ); 

					// Add document to the list of documents
					documents.Add( doc );

                    // Raised from inside the task, not on the calling thread.
                    if (DataAcquired != null)
                    {
                        DataAcquired(new AcquisitionEventArgs(SpecPosCntMax, SpecPosCnt));
                    }

                    SpecPosCnt++;
				}
			}).ContinueWith( ( t ) =>
			{
					// The continuation is scheduled on the UI thread's synchronization context.
					isFinished = true;

				}, uiScheduler );

			// Events are pumped while polling so that, on the UI thread, the continuation posted to
			// its context can run. Without DoEvents there, isFinished would never be set.
			while( isFinished == false )
				Global.application.DoEvents( false );

			if( failure == true )
				return null;
			return CalcEntireDocument();
		}
		#endregion

		#region Implementation
		/// <summary>
		/// Shifts each spectrum so the mean of its left overlap pixels equals the mean of the
		/// previous spectrum's right overlap pixels, then merges all spectra. Needs at least one
		/// document (First throws on empty). The overlap must round to at least one pixel, e.g.
		/// 1024 pixels at 20% give 204.
		/// </summary>
		private Document.Document CalcEntireDocument()
		{
			int xdim = documents.First().xDim;
			int Overlap = (xdim * overlap) / 100;

			double avg = 0;
			for (int i = 0; i < documents.Count; i++)
			{
				// Calc avg of left calibration value, if is first document
				if (i == 0)
				{
					// Mean of the rightmost Overlap pixels of the first spectrum.
					for (int cali = xdim - Overlap; cali < xdim; cali++)
						avg += documents[0].GetDataValue(cali, 0, 0);
					avg /= Overlap;

				}
				else
				{
					// Calc avg of right cakibration value and offset for actual document
					double avgRight = 0;
					// Mean of the leftmost Overlap pixels of the current spectrum.
					for (int cali = 0; cali < Overlap; cali++)
						avgRight += documents[i].GetDataValue(cali, 0, 0);
					avgRight /= Overlap;

					// Correct offset and calculate avg again, if is not first document
					double SubValue = avgRight - avg;
					// Moves the whole spectrum, e.g. a previous mean of 120 and a current mean of
					// 150 subtract 30.
					documents[i].Subtract(SubValue);

					// The right-edge mean is taken after the shift, so the next spectrum is
					// matched to corrected values.
					avg = 0;
					for (int cali = xdim - Overlap; cali < xdim; cali++)
						avg += documents[i].GetDataValue(cali, 0, 0);
					avg /= Overlap;
				}
			}

			// Merge documents to one document
			Document.Document doc = Document.Document.MergeDocuments(documents);

			// Fill info
			doc.Info = new PeldaRa.Document.Serializable.Info();
			PeldaRa.Document.Serializable.Group experiment = doc.Info.AddGroup("Experiment");
			if (experiment != null)
			{
				experiment.AddItem("Mode:", "Step & Glue", true);
				experiment.AddItem("From (nm)", from.ToString("#0.000"), true);
				experiment.AddItem("To (nm)", to.ToString("#0.000"), true);
				experiment.AddItem("Overlap (%)", overlap.ToString(), true);
				experiment.AddItem("Skipped Pixel Left", skipLeft.ToString(), true);
				experiment.AddItem("Skipped Pixel Right", skipRight.ToString(), true);
				PeldaRa.Document.Serializable.Info.AddGroupsFromSetup(doc.Info, setup, setup.Detector);
			}

			return doc;
		}
		#endregion
	}
}
