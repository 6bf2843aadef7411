/*
 * Runs a point-by-point wavelength scan. Init checks the setup and stores the range, the step and
 * the integration half-width. DoAcquisition then moves the spectrometer to each wavelength on a
 * background task, reads one frame and reduces it to one number, while the caller's thread pumps
 * events until the task's continuation signals completion. The collected values become a one-row
 * document with a linear nanometer calibration. DoAcquisition returns null until an Init call has
 * succeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PeldaRa.Hardware.Detector;
using PeldaRa.Hardware.Setup;

namespace PeldaRa.Library.Acquisition
{
	public class Scanning
	{
		#region Members
		private Setup setup = null;
		private double from;
		private double to;
		private double step;
		private int integral = 0;
		#endregion

		#region Callbacks & events
		public event AcquisitionEventHandler DataAcquired;
		#endregion

		#region Constructor & destructor
		#endregion

		#region Interface
		/// <summary>
		/// Returns false and keeps any earlier settings when the setup or its detector is missing
		/// or a setup reset is pending.
		/// </summary>
		public bool Init(Setup setup, double FromWavelength, double ToWavelength, double StepSize, int Integral)
		{
			if (setup == null)
				return false;
			if (setup.Detector == null)
				return false;
			if (setup.SetupShouldReset)
				return false;

			this.from = FromWavelength;
			this.to = ToWavelength;
			this.step = StepSize;
			this.integral = Integral;
			this.setup = setup;

			return true;
		}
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
			List<double> data = new List<double>();

			Task.Factory.StartNew(() =>
			{
				int SpecPosCnt = 0;
				// Expected count for progress events; for example, from 500 to 510 with step 2
				// gives 5 + 1 = 6 positions.
				int SpecPosCntMax = (int)((to - from) / step) + 1;

				for (double cur = from; cur <= to; cur += step)
				{
					// Set Wavelength to spectrometer - use returnvalue to indicate problems
					if (setup.SetWavelength(cur, true, false) == false)
					{
						failure = true;
						return;
					}

					// Aquire the actual spectra
					Document.Frame frame = setup.Detector.AcquireFrame();
					if (frame == null)
					{
						failure = true;
						return;
					}

					double value = 0;
					// A single-pixel frame uses its one value. Wider frames sum the pixels from
					// the center minus integral to the center plus integral, so 1024 pixels with
					// integral 2 sum indices 510 to 514.
					if (frame.xDim == 1)
						value = frame.Data.First();
					else
						for (int cali = frame.Data.Length / 2 - integral; cali <= frame.Data.Length / 2 + integral && cali < frame.Data.Length; cali++)
							value += frame.Data[cali];

					data.Add(value);

					// Raised on the task's thread, not on the caller's, so handlers run off the UI
					// thread.
					if (DataAcquired != null)
					{
						DataAcquired(new AcquisitionEventArgs(SpecPosCntMax, SpecPosCnt));
					}

					SpecPosCnt++;
				}
			}).ContinueWith((t) =>
			{
				isFinished = true;

			}, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());

			// The continuation is queued on the calling thread's context, so DoEvents must run it
			// or isFinished stays false.
			while (isFinished == false)
				Global.application.DoEvents(false);

			if (failure == true)
				return null;

						// Create document from array with data
						Document.Document doc = new Document.Document(data.Count, 1, 1);
						doc.FirstFrame.Data = data.ToArray();
						Document.xCalibration cal = new Document.xCalibration(doc, Document.CalibType.ValueArray, Math.Unit.Nanometer);
						cal.DisplayUnit = Math.Unit.Nanometer;
						cal.LaserWave = setup.LaserWavelength;
						cal.InterpolationPointArray = new List<System.Windows.Point>();
						// These two points map pixel 1 to from and the last pixel to to, and the
						// linear value array is built from them.
						cal.InterpolationPointArray.Add(new System.Windows.Point(1, from));
						cal.InterpolationPointArray.Add(new System.Windows.Point(doc.xDim, to));
						cal.ValueArray = cal.GetLinearArray(true);
						doc.xCalibration = cal;
						return doc;
		}
		#endregion
	}
}
