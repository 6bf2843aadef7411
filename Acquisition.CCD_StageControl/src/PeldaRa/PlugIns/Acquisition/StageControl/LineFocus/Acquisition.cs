/*
 * Drives stage line scans in which the detector is triggered by a moving axis. Init opens the
 * stage, builds the point grid and the list of lines from the point-by-point settings, and picks
 * the trigger axis. For each line, BeginAcquire parks the stage one step before the line start,
 * sets the scan speed, arms trigger mode and moves to the line end. EndAcquire then copies the
 * returned frames into the document from the line's first point and moves to the next line start,
 * cancelling after the last. pointListIndex is the cursor into PointsMovement shared by both
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PeldaRa.Library.PlugInSystem;
using PeldaRa.PlugIns.Acquisition.StageControl.MultiLayer;
using PeldaRa.Hardware.Detector;

using System.Windows.Media.Media3D;

namespace PeldaRa.PlugIns.Acquisition.StageControl.LineFocus
{
	class Acquisition
	{
		#region PARAMETERS

		public enum AutofocusMode
			{
			EachLine,
			AfterNumberOfLines,
			}

		SettingsPointByPoint settings = null;

		/// <summary>
		/// Every scan point in acquisition order; its count must equal the document's frame count
		/// for positions to be stamped.
		/// </summary>
		public List<Point3D> PointList = new List<Point3D>();
		public int pointListIndex = 0;
		/// <summary>
		/// One entry per straight line along the trigger axis: a single entry in line-scan modes,
		/// one per row in mapping modes.
		/// </summary>
		public List<PointsFromTo> PointsMovement = new List<PointsFromTo>();

		public MotorizedStage.StageBase Stage = null;
		public PlugInControl parentControl = null;
		public double ExposureTime = 0;

		private double? maxIntensityPosition = null;
		private Point3D? autofocusLastPosition = null;
		private DateTime autofocusNextTime = new DateTime();
		private int autofocusFrameCounter = 0;
		PeldaRa.Library.PlugInSystem.MotorizedStage.StageAxisBase triggerStage = null;

		#endregion

		#region POINTS LIST

		/// <summary>
		/// Each loop runs while the coordinate is below To plus half a step, so To itself is
		/// included despite floating drift. For example, From 0, To 1, Step 0.5 yields 0, 0.5 and
		/// 1, stopping at 1.5. Step must be positive for a loop to end, and Last() needs at least
		/// one point. Axes not being scanned keep the stage's current coordinate.
		/// </summary>
		private bool GeneratePointList()
			{
			triggerStage = null;
			if (Stage == null)
				return false;

			settings = Global.Settings.PointByPoint;
			PointList.Clear();
			PointsMovement.Clear();

			Point3D currentPosition = Stage.GetPositions();

			double xPosition, yPosition, zPosition;
			PointsFromTo pointTmp = null;

			// A mode not listed here leaves triggerStage null, which Init rejects.
			switch (Global.Settings.FastMode.AcquisitionMode)
				{
				case MotorizedStage.AcquisitionMode.LineScanX:
					pointTmp = new PointsFromTo() {From = new Point3D(settings.xAxis.From, currentPosition.Y, currentPosition.Z)};
					for (xPosition = settings.xAxis.From; xPosition < settings.xAxis.To + settings.xAxis.Step / 2; xPosition += settings.xAxis.Step)
						{
						PointList.Add(new Point3D(xPosition, currentPosition.Y, currentPosition.Z));
						}
					pointTmp.To = PointList.Last();
					pointTmp.Step = settings.xAxis.Step;
					PointsMovement.Add(pointTmp);
					triggerStage = Stage.xAxis;
					break;
				case MotorizedStage.AcquisitionMode.LineScanY:
					pointTmp = new PointsFromTo() {From = new Point3D(currentPosition.X, settings.yAxis.From, currentPosition.Z)};
					for (yPosition = settings.yAxis.From; yPosition < settings.yAxis.To + settings.yAxis.Step / 2; yPosition += settings.yAxis.Step)
						{
						PointList.Add(new Point3D(currentPosition.X, yPosition, currentPosition.Z));
						}
					pointTmp.To = PointList.Last();
					pointTmp.Step = settings.yAxis.Step;
					PointsMovement.Add(pointTmp);
					triggerStage = Stage.yAxis;
					break;
				case MotorizedStage.AcquisitionMode.LineScanZ:
					pointTmp = new PointsFromTo() {From = new Point3D(currentPosition.X, currentPosition.Y, settings.zAxis.From)};
					for (zPosition = settings.zAxis.From; zPosition < settings.zAxis.To + settings.zAxis.Step / 2; zPosition += settings.zAxis.Step)
						{
						PointList.Add(new Point3D(currentPosition.X, currentPosition.Y, zPosition));
						}
					pointTmp.To = PointList.Last();
					pointTmp.Step = settings.zAxis.Step;
					PointsMovement.Add(pointTmp);
					triggerStage = Stage.zAxis;
					break;
				case MotorizedStage.AcquisitionMode.MappingXY:
					// y is the outer loop and x the inner one, so each row's points are
					// consecutive and x is the trigger axis in every mapping mode.
					for (yPosition = settings.yAxis.From; yPosition < settings.yAxis.To + settings.yAxis.Step / 2; yPosition += settings.yAxis.Step)
						{
						pointTmp = new PointsFromTo() {From = new Point3D(settings.xAxis.From, yPosition, currentPosition.Z)};
						for (xPosition = settings.xAxis.From; xPosition < settings.xAxis.To + settings.xAxis.Step / 2; xPosition += settings.xAxis.Step)
							{
							PointList.Add(new Point3D(xPosition, yPosition, currentPosition.Z));
							}
						pointTmp.To = PointList.Last();
						pointTmp.Step = settings.xAxis.Step;
						PointsMovement.Add(pointTmp);
						}
					triggerStage = Stage.xAxis;
					break;
				case MotorizedStage.AcquisitionMode.MappingXYZ:
					// z is outermost, then y, then x, so each (y, z) pair forms one line along x.
					for (zPosition = settings.zAxis.From; zPosition < settings.zAxis.To + settings.zAxis.Step / 2; zPosition += settings.zAxis.Step)
						{
						for (yPosition = settings.yAxis.From; yPosition < settings.yAxis.To + settings.yAxis.Step / 2; yPosition += settings.yAxis.Step)
							{
							pointTmp = new PointsFromTo() {From = new Point3D(settings.xAxis.From, yPosition, zPosition)};
							for (xPosition = settings.xAxis.From; xPosition < settings.xAxis.To + settings.xAxis.Step / 2; xPosition += settings.xAxis.Step)
								{
								PointList.Add(new Point3D(xPosition, yPosition, zPosition));
								}
							pointTmp.To = PointList.Last();
							pointTmp.Step = settings.xAxis.Step;
							PointsMovement.Add(pointTmp);
							}
						}
					triggerStage = Stage.xAxis;
					break;
				case MotorizedStage.AcquisitionMode.MappingXZ:
					for (zPosition = settings.zAxis.From; zPosition < settings.zAxis.To + settings.zAxis.Step / 2; zPosition += settings.zAxis.Step)
						{
						pointTmp = new PointsFromTo() {From = new Point3D(settings.xAxis.From, currentPosition.Y, zPosition)};
						for (xPosition = settings.xAxis.From; xPosition < settings.xAxis.To + settings.xAxis.Step / 2; xPosition += settings.xAxis.Step)
							{
							PointList.Add(new Point3D(xPosition, currentPosition.Y, zPosition));
							}
						pointTmp.To = PointList.Last();
						pointTmp.Step = settings.xAxis.Step;
						PointsMovement.Add(pointTmp);
						}
					triggerStage = Stage.xAxis;
					break;
				}

			if (PointList == null || PointList.Count <= 0)
				return false;

			return true;
			}
		/// <summary>
		/// Requires a stage that opens and a parent with an acquisition control. Data updates are
		/// switched to manual, and EndAcquire is what writes frame data into the document. Resets
		/// the line cursor and autofocus counter, schedules the next autofocus ModeTimeValue
		/// minutes ahead, and returns all three axes to default speed.
		/// </summary>
		public bool Init()
			{
			if (Stage == null || !Stage.Open() || parentControl == null || parentControl.acqControl == null)
				return false;

		parentControl.acqControl.UpdateDataManually = true;
		settings = Global.Settings.PointByPoint;
			if (!GeneratePointList() || triggerStage == null)
				return false;

			pointListIndex = 0;
			autofocusFrameCounter = 0;
			autofocusNextTime = DateTime.Now.AddMinutes(Global.Settings.Autofocus.ModeTimeValue);
			Stage.OnAutofocusPositionChanged += new MotorizedStage.AutofocusPositionChangedEventHandler(Stage_OnAutofocusPositionChanged);

			Stage.xAxis.Speed = Stage.xAxis.DefaultSpeed;
			Stage.yAxis.Speed = Stage.yAxis.DefaultSpeed;
			Stage.zAxis.Speed = Stage.zAxis.DefaultSpeed;

			return true;
			}
		#endregion
		public void BeginAcquire(AcquireBeginEventArgs e)
			{
			double detTime = 0;
			double detLen = 0;
			double onChipReadoutTime = (double)e.Detector.GetParameterValue(eParameters.DET_ON_CHIP_ACQ_TIME, -1.0);
			double actualTemperature = (double)e.Detector.GetParameterValue(eParameters.PropertyTemperature, -1.0);
			double actualAdcSpeed = (double)e.Detector.GetParameterValue(eParameters.PropertyADCRateResolution, -1.0);

			Point3D tempPosition;
			switch (triggerStage.Name.ToLower())
				{
				// Parks the stage one step before the line start on the trigger axis.
				case "x"://AcquisitionMode.LineScanX
					tempPosition = PointsMovement[pointListIndex].From;
					tempPosition.X -= PointsMovement[pointListIndex].Step;
					Stage.SetPositions(tempPosition, true);

					// Both budgets cover the point count plus two: time in readout periods, length
					// in steps.
					detTime = (Global.Settings.PointByPoint.xAxis.NoOfPoints + 2) * onChipReadoutTime;
					detLen = (Global.Settings.PointByPoint.xAxis.NoOfPoints + 2) * Global.Settings.PointByPoint.xAxis.Step;
					break;
				case "y"://AcquisitionMode.LineScanY
					tempPosition = PointsMovement[pointListIndex].From;
					tempPosition.Y -= PointsMovement[pointListIndex].Step;
					Stage.SetPositions(tempPosition, true);

					detTime = (Global.Settings.PointByPoint.yAxis.NoOfPoints + 2) * onChipReadoutTime;
					detLen = (Global.Settings.PointByPoint.yAxis.NoOfPoints + 2) * Global.Settings.PointByPoint.yAxis.Step;
					break;
				case "z"://AcquisitionMode.LineScanZ
					tempPosition = PointsMovement[pointListIndex].From;
					tempPosition.Z -= PointsMovement[pointListIndex].Step;
					Stage.SetPositions(tempPosition, true);

					detTime = (Global.Settings.PointByPoint.zAxis.NoOfPoints + 2) * onChipReadoutTime;
					detLen = (Global.Settings.PointByPoint.zAxis.NoOfPoints + 2) * Global.Settings.PointByPoint.zAxis.Step;
					break;
				}

			double step = PointsMovement[pointListIndex].Step;
			// The stored speed is scaled by 1000 relative to the speed given to the axis. In
			// automatic mode speed is length over time divided by 3. For example, 10 points, step
			// 0.01 and readout 0.05 give 0.12 / 0.6 / 3 ≈ 0.0667, stored as 66.7.
			double scanSpeed = Global.Settings.FastMode.Speed / 1000d;
			if (!Global.Settings.FastMode.UseManualSpeed)
				{
				scanSpeed = detLen / detTime / 3d;
				Global.Settings.FastMode.Speed = scanSpeed * 1000;
				// Invoke runs the display update on the UI thread and waits for it.
				System.Windows.Application.Current.Dispatcher.Invoke(new Action(delegate()
					{
					parentControl.ctrlSpeed.Value = Global.Settings.FastMode.Speed;
					}));
				}

			Point3D endPosition = PointsMovement[pointListIndex].To;

			//start moving
			triggerStage.Speed = scanSpeed;
			// Trigger mode is armed with the step size before the move to the line end. Afterwards
			// the axis returns to default speed and trigger mode is cleared, so the following
			// repositioning moves are neither slow nor triggering.
			triggerStage.StartTriggerMode(step);
			Stage.SetPositions(endPosition, true);

			switch (triggerStage.Name.ToLower())
				{
				case "x"://AcquisitionMode.LineScanX
					triggerStage.Speed = Stage.xAxis.DefaultSpeed;
					break;
				case "y"://AcquisitionMode.LineScanY
					triggerStage.Speed = Stage.yAxis.DefaultSpeed;
					break;
				case "z"://AcquisitionMode.LineScanZ
					triggerStage.Speed = Stage.zAxis.DefaultSpeed;
					break;
				}
			triggerStage.ClearTriggerMode();
			}

		public void EndAcquire(AcquireEventArgs e)
			{
			// Past the last line, nothing is written.
			if (pointListIndex >= PointsMovement.Count)
				return;

			if (parentControl != null && parentControl.acqControl != null && parentControl.acqControl.Document != null)
				{
				PeldaRa.Document.Document document = parentControl.acqControl.Document;
				// On the first line only, and only if the document has one frame per point, every
				// frame is tagged with its position scaled by 1000.
				if (pointListIndex == 0)
					{
					if(document.Frames.Count == PointList.Count)
						{
						for (int tempI = 0; tempI < PointList.Count; ++tempI)
							{
							document.Frames[tempI].Type = PeldaRa.Document.FrameType.Position;
							document.Frames[tempI].ValuePosition = new Point3D(PointList[tempI].X * 1000, PointList[tempI].Y * 1000, PointList[tempI].Z * 1000);
							}
						}
					}
				// Finds the frame whose stamped position equals this line's start, using exact
				// equality of values computed the same way; with no match the copy starts at frame
				// 0. With five points per row, the third line starts at frame 10.
				Point3D listOfPointFrom = new Point3D(PointsMovement[pointListIndex].From.X * 1000, PointsMovement[pointListIndex].From.Y * 1000, PointsMovement[pointListIndex].From.Z * 1000);
				int index = 0;
				for (int i = 0; i < document.Frames.Count; ++i)
					{
					if (document.Frames[i].ValuePosition.HasValue && document.Frames[i].ValuePosition.Value == listOfPointFrom)
						{
						index = i;
						break;
						}
					}
				// Each returned frame's data is cloned into consecutive document frames; frames
				// that would run past the document's end are dropped.
				for (int i = 0; i < e.Data.Frames.Count; ++i)
					{
					if (index + i < document.Frames.Count)
						{
						document.Frames[index + i].Data = (double[])e.Data.Frames[i].Data.Clone();
						}
					}
				}

			//Move stage
			pointListIndex++;
			// After the last line, Cancel ends the acquisition; otherwise the stage moves to the
			// next line start, ready for the next BeginAcquire.
			if (pointListIndex >= PointsMovement.Count)
				e.Cancel = true;
			else
				Stage.SetPositions(PointsMovement[pointListIndex].From, true);
			}

		private void Stage_OnAutofocusPositionChanged(MotorizedStage.AutofocusPositionChangedArgs e)
			{
			}
		}
	/// <summary>
	/// Start, end and step of one straight stage move.
	/// </summary>
	class PointsFromTo
		{
		public Point3D From = new Point3D();
		public Point3D To = new Point3D();
		public double Step = 0.0;
		}

	}
