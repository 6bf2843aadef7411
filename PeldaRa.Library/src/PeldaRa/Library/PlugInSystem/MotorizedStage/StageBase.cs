/*
 * Provides the base that motorized-stage drivers derive from: identity, XML persistence, lookups
 * in the global stage list, unit conversion and a software autofocus. Derived classes supply the
 * axes and hardware calls, and Init must run once the axes exist so each axis gets this stage as
 * parent. Position events come both from axis setters and from a low-priority polling thread,
 * which LockStage stops and UnLockStage starts. SetPositions and DoAutofocus run their work in a
 * task while the calling thread pumps application events until it ends. Autofocus keeps state
 * between calls: InitAutofocus fixes detector, settings and a reduced exposure, and the
 * parameterless DoAutofocus decides per mode whether to scan again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using PeldaRa.Document;
using System.Threading;
using System.Threading.Tasks;
using PeldaRa.Hardware.Detector;
using Newtonsoft.Json;

namespace PeldaRa.Library.PlugInSystem.MotorizedStage
{
	#region Events

	/// <summary>
	/// Carries the position read by GetPositions when OnPositionChanged is raised.
	/// </summary>
	public class StagePositionChangedArgs : EventArgs
	{
		public Point3D Position = new Point3D();

		public StagePositionChangedArgs(Point3D newPosition)
		{
			Position = newPosition;
		}
	}

	public delegate void StagePositionChangedEventHandler(StagePositionChangedArgs e);

	/// <summary>
	/// Reports one autofocus step. zPosition is the z just measured and zPositionMax is the z of
	/// the highest peak so far in the current scan, both in millimeters, each with its peak value.
	/// </summary>
	public class AutofocusPositionChangedArgs : EventArgs
	{
		public double zPosition;
		public double PeakValue;
		public double zPositionMax;
		public double PeakValueMax;

		public AutofocusPositionChangedArgs(double zPosition, double peakValue, double zPositionMax, double peakValueMax)
		{
			this.zPosition = zPosition;
			PeakValue = peakValue;
			this.zPositionMax = zPositionMax;
			PeakValueMax = peakValueMax;
		}
	}

	public delegate void AutofocusPositionChangedEventHandler(AutofocusPositionChangedArgs e);

	#endregion
	#region SettingsAutofocus

	/// <summary>
	/// Read by DoAutofocus. Mode_Index is cast to AutofocusMode, ModeAfterFramesValue counts calls
	/// between scans, ModeTimeValue is minutes between scans, and ExposureTimePercent scales the
	/// exposure passed to InitAutofocus.
	/// </summary>
	public class SettingsAutofocus
	{
		public bool IsEnabled = false;
		public int Mode_Index = 0;
		public int ModeAfterFramesValue = 10;
		public int ModeTimeValue = 20;
		public int Range1_Value = 20;
		public int Range1_Points = 5;
		public bool Range2_IsEnabled = false;
		public int Range2_Value = 10;
		public int Range2_Points = 5;
		/// <summary>
		/// When true, the second scan stops after Range2_CheckValuesLowerThenMaxValue consecutive
		/// peaks below its running maximum.
		/// </summary>
		public bool Range2_CheckValuesLowerThenMax = false;
		public int Range2_CheckValuesLowerThenMaxValue = 3;
		public int Peaksearch_CursorPosition = 0;
		public int Peaksearch_RangePixel = 0;
		public int Peaksearch_Integral = 0;
		public int ExposureTimePercent = 10;
		public bool TakeLastFocusPosition = false;
		public bool SkipFirstFrame = false;
		public MultiLayerPeakItem[] MultiLayerPeakItems = null;
	}

	/// <summary>
	/// One scan sample: the point returned by Frame.SearchPeak and the z position, in micrometers,
	/// where the frame was taken.
	/// </summary>
	internal class AutoFocusResult
	{
		public Point Result = new Point();
		public double zPosition = 0;
	}
	#endregion
	public class StageBase
	{
		public event VoidDelegate OnStageIsLocked;
		public event VoidDelegate OnStageIsUnLocked;
		public event StagePositionChangedEventHandler OnPositionChanged;
        public event AutofocusPositionChangedEventHandler OnAutofocusPositionChanged;
        public bool IsControlOpen = false;

		/// <summary>
		/// Empty until ReadXml or Init assigns it. ByID and GetStageFromGUID find stages by this
		/// value.
		/// </summary>
		public Guid GUID = Guid.Empty;
		public string Model = "Model";
		public string Serialnumber = "serial";
		public string DriverName ="";
		public string Name = "Name";

		public StageBase()
		{
			ShowButton = true;
		}

        /// <summary>
        /// Override in derived class to show information about the stage
        /// </summary>
        public virtual System.Windows.Controls.Control SettingsControl
        { get { return null; } }

        private string connectionString = "";


		public bool IsLocked = false;
		public bool IsInFocus = false;
		public bool IsAdFoConEnabled = false;
		public AFCState AdFoConState = AFCState.None;
		public AFCMode AdFoConMode = AFCMode.Whitelight;


		#region properties
        /// <summary>
        /// X-Axis of the stage
        /// </summary>
        public virtual StageAxisBase xAxis
		{
			get { return null; }
		}

        /// <summary>
        /// Y-Axis of the stage
        /// </summary>
        public virtual StageAxisBase yAxis
		{
			get { return null; }
		}

        /// <summary>
        /// Z-Axis of the stage
        /// </summary>
        public virtual StageAxisBase zAxis
		{
			get { return null; }
		}

		public virtual string Manufacturer
		{
			get { return "Manufacturer"; }
		}


		public virtual string ControllerName
		{
			get { return "Name"; }
		}

		public string ConnectionString
		{
			get { return connectionString; }
			set { connectionString = value; }
		}

		List<Point3D> pointList = new List<Point3D>();
		public List<Point3D> PointList
		{
			get { return pointList; }
			set { pointList = value; }
		}


		public bool IsDemoMode { get; set; }

		public bool IsOpen { get; set; }


		public virtual bool ShowButton { get; set; }

		public virtual bool ShowWobbleButton { get; set; }


        [JsonIgnore]
        public virtual List<AcquisitionMode> AvailableModes
		{
			get
			{
				List<AcquisitionMode> modes = new List<AcquisitionMode>();
				return modes;
			}
		}

        [JsonIgnore]
        public virtual List<AcquisitionMode> AvailableFastModes
		{
			get
			{
				List<AcquisitionMode> modes = new List<AcquisitionMode>();
				return modes;
			}
		}


		public virtual bool IsTriggerModeAvailable { get; set; }

		public virtual int TriggerDelayTimeMicroseconds { get; set; }

		public virtual bool PowerSwitchesAvailable { get; set; }

		public virtual bool AutofocusAvailable { get; set; }

		public virtual bool AFCAvailable { get; set; }

		public virtual string AFC_IP { get; set; }

		public virtual bool IsControllerPowerEnabled
		{
			get
			{
				return true;
			}
		}

		#endregion

		#region Stage Static Functions

		/// <summary>
		/// Compares text forms, so guid must match the default lowercase hyphenated output of
		/// Guid.ToString. ByID(Guid) compares values instead.
		/// </summary>
		public static StageBase GetStageFromGUID(string guid)
		{
			foreach (StageBase stage in Global.Hardware.MotorizedStages)
			{
				if (stage.GUID.ToString() == guid) return stage;
			}

			return null;
		}
		#endregion

		#region XML Load Save
		/// <summary>
		/// Writes one MotorizedStage element whose attribute names ReadXml reads back.
		/// </summary>
		public void WriteXml(System.Xml.XmlTextWriter xmlOut)
		{

			xmlOut.WriteStartElement("MotorizedStage");
			xmlOut.WriteAttributeString("GUID", GUID.ToString());
			xmlOut.WriteAttributeString("DriverName", DriverName);
			xmlOut.WriteAttributeString("Name", Name);
			xmlOut.WriteAttributeString("ConnectionString", ConnectionString);
			xmlOut.WriteAttributeString("Serialnumber", Serialnumber);
			xmlOut.WriteAttributeString("ShowButton", PeldaRa.Library.Tools.XML.ConvertToString(ShowButton));
			xmlOut.WriteAttributeString("AutofocusAvailable", PeldaRa.Library.Tools.XML.ConvertToString(AutofocusAvailable));
			xmlOut.WriteAttributeString("AFCAvailable", PeldaRa.Library.Tools.XML.ConvertToString(AFCAvailable));
			
			xmlOut.WriteEndElement();

		}

		public void ReadXml(System.Xml.XmlTextReader xmlIn)
		{
			string strID = PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "GUID", "");
			// A missing or empty GUID attribute gives the stage a new GUID on every load. A
			// malformed one makes the Guid constructor throw.
			if (strID == "") GUID = Guid.NewGuid(); else GUID = new Guid(strID);

			DriverName = PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "DriverName", "");
			Name = PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "Name", "");
			ConnectionString = PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "ConnectionString", "");
			Serialnumber = PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "Serialnumber", "");
			// Absent attributes fall back to the defaults given here: ShowButton true, the
			// availability flags false.
			ShowButton = (bool)PeldaRa.Library.Tools.XML.ConvertFromString(typeof(bool), PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "ShowButton", "True"));

			IsTriggerModeAvailable = (bool)PeldaRa.Library.Tools.XML.ConvertFromString(typeof(bool), PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "IsTriggerModeAvailable", "False"));
			AutofocusAvailable = (bool)PeldaRa.Library.Tools.XML.ConvertFromString(typeof(bool), PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "AutofocusAvailable", "False"));
			AFCAvailable = (bool)PeldaRa.Library.Tools.XML.ConvertFromString(typeof(bool), PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "AFCAvailable", "False"));
		}
		#endregion

		#region virtual functions
		/// <summary>
		/// The axes must already exist when this runs. Only axes returned non-null here get this
		/// stage as parent, and so notify it when their position is set.
		/// </summary>
		public virtual bool Init(Guid id)
		{
			
			GUID = id;
			
			if (xAxis != null) xAxis.parent =this;
			if (yAxis != null) yAxis.parent = this;
			if (zAxis != null) zAxis.parent = this;
		
			return true;
		}

		public virtual bool Open()
		{
			return true;
		}

		public virtual bool Close()
		{
			return true;
		}

		public virtual bool Stop()
		{
			return true;
		}

		public virtual bool SetControllerPower(bool mode)
		{
			return true;
		}

		public virtual bool SetPositions(double x)
		{
			return true;
		}

		public virtual bool SetPositions(double x, double y)
		{
			return true;
		}

		public virtual bool SetPositions(double x, double y, double z)
		{
			return true;
		}

		/// <summary>
		/// Demo mode returns true without moving. Otherwise X, Y and Z are set in that order, in
		/// millimeters. With useOwnTask the sets run on a task while this thread pumps application
		/// events, and any exception ends in the catch, which logs it and returns false.
		/// </summary>
		public virtual bool SetPositions(Point3D position, bool useOwnTask = true)
		{
			try
			{
				if (IsDemoMode == true) return true;
				bool isFinished = false;
				if (useOwnTask)
				{
					Task task = Task.Factory.StartNew(() =>
						{
							xAxis.PositionInMillimeter = position.X;
							yAxis.PositionInMillimeter = position.Y;
							zAxis.PositionInMillimeter = position.Z;
							isFinished = true;
						});
					// Both flags are checked because isFinished stays false when an axis setter
					// throws, while IsCompleted still becomes true.
					do
					{
						Global.application.DoEvents();
					} while (isFinished == false && task.IsCompleted == false);
					// Task.Exception is an AggregateException. Rethrowing its inner exception puts
					// the axis error's own message into the log.
					if (task.Exception != null) throw task.Exception.InnerException;
				}
				else
				{
					xAxis.PositionInMillimeter = position.X;
					yAxis.PositionInMillimeter = position.Y;
					zAxis.PositionInMillimeter = position.Z;
				}
				return true;
			}
			catch (Exception ex)
			{
				Logfile.AddString(ControllerName + " failed to set position: " + ex.Message);
				return false;
			}
		}

		public virtual Point3D GetPositions()
		{
			return new Point3D();
		}

		public virtual bool SendCommand(string command)
		{
			return true;
		}


		#endregion

		#region functions

		/// <summary>
		/// Lock the stage to prevent manually control
		/// </summary>
		public void LockStage()
		{
			// Polling is stopped first, so the thread raises no position event after the stage
			// reports itself locked.
			StopThread();
			IsLocked = true;
			if (OnStageIsLocked != null) OnStageIsLocked();
		}

		/// <summary>
		/// Unlock the stage
		/// </summary>
		public void UnLockStage()
		{
			StartThread();
			IsLocked = false;
			if (OnStageIsUnLocked != null) OnStageIsUnLocked();
		}

		/// <summary>
		/// Linear search of AvailableModes. With the base class's empty list, every mode is
		/// reported unavailable.
		/// </summary>
		public bool IsModeAvailable(AcquisitionMode mode)
		{
			List<AcquisitionMode> modes = this.AvailableModes;
			foreach (AcquisitionMode md in modes)
			{
				if (md == mode) return true;
			}
			return false;
		}

		public void SetMessage(string message)
		{
			Global.application.UserInterface.AddMessage(this.ControllerName, message, "Stage-Control");
		}

		public void SetErrorMessage(string message)
		{
			Global.application.UserInterface.AddErrorMessage(this.ControllerName, message, "Stage-Control");
		}

		/// <summary>
		/// Event Handler to send an event if stage position has changed
		/// </summary>
		public void PositionChanged()
		{
			// Each event reads a fresh position. The base GetPositions returns (0,0,0).
			Point3D pos = GetPositions();
			if (OnPositionChanged != null) OnPositionChanged(new StagePositionChangedArgs(pos));
		}

		/// <summary>
		/// Polling thread and loop flag, shared by StartThread, StopThread and ThreadWorker.
		/// </summary>
		Thread thread = null;
		bool threadLoop = false;

		public bool StartThread()
		{
			// An already running thread gives true, and a live thread in any state other than
			// Running or WaitSleepJoin gives false. Otherwise a new lowest-priority worker is
			// created and started.
			if (thread != null && thread.IsAlive && thread.ThreadState == ThreadState.Running) return true;
			else
				if (thread != null && thread.IsAlive == true)
				{
					if (thread.ThreadState != ThreadState.WaitSleepJoin) return false;
				}

			thread = new Thread(new ParameterizedThreadStart(ThreadWorker));
			thread.Priority = ThreadPriority.Lowest;
			thread.Start();

			return true;
		}

		public void StopThread()
		{
			// Clearing the flag ends the worker loop. The wait below pumps application events
			// until the thread has exited, then the field is cleared so StartThread creates a new
			// thread.
			threadLoop = false;
			if (thread != null) thread.Abort();
			while ((thread != null) && (thread.IsAlive == true))
			{
				Global.application.DoEvents();
			}

			thread = null;
		}

		void ThreadWorker(object onlyOnce)
		{
			threadLoop = true;
			// Raises OnPositionChanged about every 20 ms, plus the time for pumping events and
			// reading positions, until threadLoop is cleared.
			while (threadLoop == true)
			{
				Global.application.DoEvents();
				Thread.Sleep(20);
				PositionChanged();
			}
		}
		#endregion


		#region static functions
		/// <summary>
		/// An empty id gives null. Any other text is parsed as a Guid, which throws for a malformed
		/// string, and is then matched by value.
		/// </summary>
		public static StageBase ByID(string id)
		{
			if (id == "") return null;
			return ByID(new Guid(id));
		}
		public static StageBase ByID(Guid id)
		{
			foreach (StageBase device in Global.Hardware.MotorizedStages)
			{
				if (device.GUID == id) return device;
			}
			return null;
		}

		#endregion

		#region unit convert
		/// <summary>
		/// Units other than micrometer and millimeter give an empty string.
		/// </summary>
		public static string MicroscopeAxisUnitToString(MicroscopeAxisUnit unit)
		{
			switch (unit)
			{
				case MicroscopeAxisUnit.microm: return "µm";
				case MicroscopeAxisUnit.mm: return "mm";
			}
			return "";
		}

		/// <summary>
		/// Micrometers are divided by 1000, so 1500 µm gives 1.5 mm. An unhandled unit yields 0.
		/// </summary>
		public static double ToMillimeter(double value, MicroscopeAxisUnit sourceUnit)
		{
			switch (sourceUnit)
			{
				case MicroscopeAxisUnit.microm: return value / 1000;
				case MicroscopeAxisUnit.mm: return value;
			}
			return 0;
		}

		/// <summary>
		/// Inverse of ToMillimeter: 1.5 mm gives 1500 µm. An unhandled unit yields 0.
		/// </summary>
		public static double ToMicrometer(double value, MicroscopeAxisUnit sourceUnit)
		{
			switch (sourceUnit)
			{
				case MicroscopeAxisUnit.microm: return value;
				case MicroscopeAxisUnit.mm: return value * 1000;
			}
			return 0;
		}
		#endregion

		#region Autofocus

		/// <summary>
		/// State kept between calls of the parameterless DoAutofocus and reset by InitAutofocus.
		/// </summary>
		DetectorBase detectorAutofocus = null;
		SettingsAutofocus settingsAutofocus = null;

		int autofocusFrameCounter = 0;
		DateTime? autofocusNextTime = null;
		double? autofocusMaxIntensityPosition = null;
		double? autofocusLastPosition = null; // Return the Last calculated focus Z Position
        public bool InitAutofocus(DetectorBase detector, SettingsAutofocus settings, double exposureTimeMs)
        {
		 	// Detector and settings are cleared first, so a call with a null argument leaves
		 	// autofocus without them and returns false.
		 	detectorAutofocus = null;
			settingsAutofocus = null;

			if ((detector == null) || (settings == null)) return false;
			detectorAutofocus = detector;
			settingsAutofocus = settings;

			autofocusInitialExposureTime = exposureTimeMs;
			autofocusFrameCounter = 0;
			autofocusNextTime = null;
			autofocusMaxIntensityPosition = null;
			autofocusLastPosition = null; // Return the Last calculated focus Z Position
			// Scan exposure example: 50 ms at ExposureTimePercent 10 gives 5 ms. The unscaled
			// value is kept so the detector can be restored afterwards.
			autofocusExposureTime = exposureTimeMs * (double)settings.ExposureTimePercent / 100.0;

			return true;
		}

		double autofocusExposureTime = 0;
		double autofocusInitialExposureTime = 0;

        public double? DoAutofocus(double zStartPos = 0)
		{
			// take last position for autofocus; zStartPos and the last position are in millimeters,
			// like the returned position, and the scan works in micrometers
			if (settingsAutofocus.TakeLastFocusPosition && autofocusLastPosition.HasValue == true) zStartPos = autofocusLastPosition.Value;
			zStartPos = ToMicrometer(zStartPos, MicroscopeAxisUnit.mm);

			// Each branch stores its scan result in autofocusMaxIntensityPosition. A call that
			// does not scan leaves the previous result there and returns it again.
			switch ((AutofocusMode)settingsAutofocus.Mode_Index)
			{
					// execut eachtime
				case AutofocusMode.EachPosition:
					autofocusMaxIntensityPosition = DoAutofocus(detectorAutofocus, settingsAutofocus, autofocusExposureTime, zStartPos);
					break;

					// execut after x frames
				case AutofocusMode.AfterNumberOfFrames:
					// Scans on the first call, after any call whose result was null, and whenever
					// the counter reaches ModeAfterFramesValue. With 10, a scan resets the counter
					// to 0 and the increment makes it 1, so scans happen on calls 1, 11, 21 and so
					// on.
					if ((autofocusFrameCounter >= settingsAutofocus.ModeAfterFramesValue) || !autofocusLastPosition.HasValue)
					{
						autofocusMaxIntensityPosition = DoAutofocus(detectorAutofocus, settingsAutofocus, autofocusExposureTime, zStartPos);
						autofocusFrameCounter = 0;
					}
					++autofocusFrameCounter;
					break;

					// execut after x Minutes
				case AutofocusMode.AfterTime:
					// The first call always scans, and each scan sets the next one ModeTimeValue
					// minutes later.
					if ((autofocusNextTime.HasValue == false) || (DateTime.Now >= autofocusNextTime.Value))
					{
						autofocusMaxIntensityPosition = DoAutofocus(detectorAutofocus, settingsAutofocus, autofocusExposureTime, zStartPos);
						autofocusNextTime = DateTime.Now.AddMinutes(settingsAutofocus.ModeTimeValue);
					}
					break;
			}
			// Feeds TakeLastFocusPosition on the next call and the null check in the frame-count
			// mode.
			autofocusLastPosition = autofocusMaxIntensityPosition;
			// The detector returns to the exposure given to InitAutofocus whether or not this call
			// scanned.
			detectorAutofocus.SetParameterValue(eParameters.ExposureTimeMilliseconds, autofocusInitialExposureTime, true);

			return autofocusMaxIntensityPosition;
		}

		/// <summary>
        /// Makes a autofocus and returns the z position with the best peak. if no detector or settings are given or no z axis is available then returns null
        /// </summary>
		/// <param name="detector">Detecctor to get the intensity values</param>
		/// <param name="settings">Settings object</param>
		/// <param name="exposureTimeMs">exposure time in Ms</param>
		/// <param name="zStartPos">z start position</param>
		/// <returns>z position with the best peak</returns>
		public double? DoAutofocus(DetectorBase detector, SettingsAutofocus settings, double exposureTimeMs, double zStartPos = 0)
		{
			// zPos is the result, in millimeters. Position lists and AutoFocusResult.zPosition are
			// in micrometers.
			double? zPos = null;
            bool isFinished = false;
             
            // The scan runs on a worker task while this thread pumps events in the loop below. The
            // continuation sets isFinished whether the task returns early, completes or fails.
            Task.Factory.StartNew(() =>
				{ 
					Frame frame = null;
					Point? searchPos;
					List< AutoFocusResult> results = new List<AutoFocusResult>();
					int sameValueCountLowerMax = 0;
					double localMax = Double.MinValue;
					double localPos = 0;
				
					// Returning here leaves zPos null, which is the result for a missing detector,
					// disabled settings or an unavailable z axis.
					if ((detector == null) || (settings.IsEnabled == false) || (zAxis.IsAvailable == false)) return; // without z axis no automatic focus can be make
					try
					{
						detector.SetParameterValue(eParameters.ExposureTimeMilliseconds, exposureTimeMs, true);
						if (settings.SkipFirstFrame == true) frame = detector.AcquireFrame(); //skip first frame?
																						
						// make first scan
						AutoFocusResult bestPos = new AutoFocusResult() { zPosition = zStartPos };
						detector.SetParameterValue(eParameters.ExposureTimeMilliseconds, exposureTimeMs, true);
						results.Clear();
						// With no first-range points this scan is skipped and bestPos stays at
						// zStartPos, so the second scan builds its list from the start position.
						// If the second scan is off too, the result stays null.
						if (settings.Range1_Points > 0)
						{
							double[] list = Tools.Arrays.CreatePositionList(zStartPos, settings.Range1_Value, settings.Range1_Points).ToArray();
							// loop for all positions
							for (int pos = 0; pos < list.Length; pos++)
							{
								zPos = ToMillimeter(list[pos], MicroscopeAxisUnit.microm);
								zAxis.PositionInMillimeter = zPos;

								// acquire a frame
								frame = detector.AcquireFrame();
								if ((frame == null) || (frame.Data == null) || (frame.Data.Length == 0)) throw new Exception("Autofocus: Error get frame from detector!");
								searchPos = frame.SearchPeak(settings.Peaksearch_CursorPosition, 0, settings.Peaksearch_RangePixel, settings.Peaksearch_Integral);
								if (searchPos == null) throw new Exception("Autofocus: Error searching peak!");
								// The running best feeds only the progress event. Dividing by 1000
								// converts micrometers to millimeters, as ToMillimeter does.
								if (searchPos.Value.Y > localMax)
								{
									localMax = searchPos.Value.Y;
									localPos = list[pos] / 1000;
								}
								results.Add(new AutoFocusResult() { Result = searchPos.Value, zPosition = list[pos] });

								if (this.OnAutofocusPositionChanged != null)
									this.OnAutofocusPositionChanged(new AutofocusPositionChangedArgs(zPos.Value, searchPos.Value.Y, localPos, localMax));
							}
							// The stage moves to the sample with the highest peak Y, and zPos
							// becomes that position in millimeters.
							bestPos = Tools.Arrays.MaxBy<AutoFocusResult, double>(results, x => x.Result.Y);
							zAxis.PositionInMillimeter = ToMillimeter(bestPos.zPosition, MicroscopeAxisUnit.microm);
							zPos = ToMillimeter(bestPos.zPosition, MicroscopeAxisUnit.microm);
						}
					
						// make second scan
						results.Clear();
						// Maximum and counter are reset so the second scan is judged only on its
						// own samples.
						sameValueCountLowerMax = 0;
						localMax = Double.MinValue;
						localPos = 0;
						if (settings.Range2_IsEnabled == true)
						{
							double[] list = Tools.Arrays.CreatePositionList(bestPos.zPosition, settings.Range2_Value, settings.Range2_Points).ToArray();

							// loop for all positions
							for (int pos = 0; pos < list.Length; pos++)
							{
								zPos = ToMillimeter(list[pos], MicroscopeAxisUnit.microm);
								zAxis.PositionInMillimeter = zPos;

								// acquire a frame
								frame = detector.AcquireFrame();
								if ((frame == null) || (frame.Data == null) || frame.Data.Length == 0) throw new Exception("Autofocus: Error get frame from detector in Range2!");
								searchPos = frame.SearchPeak(settings.Peaksearch_CursorPosition, 0, settings.Peaksearch_RangePixel, settings.Peaksearch_Integral);
								if (searchPos == null) throw new Exception("Autofocus: Error searching peak in Range2 !");

								if (searchPos.Value.Y > localMax)
								{
									localMax = searchPos.Value.Y;
									localPos = list[pos] / 1000;
								}

								// Counts consecutive samples below the running maximum, and a
								// sample at or above it resets the count. With a limit of 3, the
								// third lower sample in a row ends the scan before it is added to
								// results.
								if (settings.Range2_CheckValuesLowerThenMax == true)
								{
									if (searchPos.Value.Y < localMax)
									{
										sameValueCountLowerMax++;
										if (sameValueCountLowerMax >= settings.Range2_CheckValuesLowerThenMaxValue)
										{
											break;
										}
									}
									else sameValueCountLowerMax = 0;
								}

								results.Add(new AutoFocusResult() { Result = searchPos.Value, zPosition = list[pos] });

								if (this.OnAutofocusPositionChanged != null)
                                    this.OnAutofocusPositionChanged(new AutofocusPositionChangedArgs(zPos.Value, searchPos.Value.Y, localPos, localMax));
							}
							// Chooses only among second-scan samples. The first scan's best is not
							// compared again.
							bestPos = Tools.Arrays.MaxBy<AutoFocusResult, double>(results, x => x.Result.Y);
							zPos = ToMillimeter(bestPos.zPosition, MicroscopeAxisUnit.microm);
							zAxis.PositionInMillimeter = zPos;
						}
					}
					catch (Exception ex)
					{
						// A frame or peak failure makes the result null, even if the first scan
						// had already found a position.
						Logfile.AddString("DoAutofocus: " + ex.Message);
						isFinished = true;
						zPos = null;
					}
				})
				.ContinueWith(t => { isFinished = true; }, TaskScheduler.Default);


			// Pumping application events here keeps the interface responsive while the task runs.
			while (isFinished == false)
			{
				Global.application.DoEvents();
			}
		
            return zPos;
		

		}
		#endregion
		#region virtual functions
		/// <summary>
        /// get the user control for the stage. If the control is null then no settings are available.
        /// </summary>
        /// <returns></returns>
        public virtual System.Windows.Controls.Control GetControl()
		{
			return null;
		}

		/// <summary>
        /// open the user control for the stage in a new window
        /// </summary>
        /// <returns></returns>
        public virtual bool OpenControl()
		{
			return false;
		}

		/// <summary>
        /// send a command to enable the adaptive focuscontrol system from the olympus
        /// </summary>
        /// <param name="currentZPosition"></param>
        /// <param name="laserWavelength"></param>
        /// <param name="mode"></param>
        /// <param name="failureMode"></param>
        /// <param name="currentObjectiveMagnification"></param>
		public virtual void EnableAFC(double currentZPosition, double laserWavelength, AFCMode mode, AFCFailureMode failureMode, double currentObjectiveMagnification)
		{
			// The base version only stores the mode in AdFoConMode.
			AdFoConMode = mode;
		}

		/// <summary>
        /// send a command to disable the adaptive focuscontrol system from the olympus
        /// </summary>
		public virtual void DisableAFC()
		{

		}

		/// <summary>
        /// change the waitmode for the afc system
        /// </summary>
        /// <param name="mode"></param>
		public virtual void SetWaitMode(AFCWaitMode mode)
		{
	
		}

		/// <summary>
        /// is the process for the external afc system finished and the system can continue
        /// </summary>
		public virtual void ContinueAfterExternal()
		{
			
		}

		/// <summary>
        /// set the new position after the external afc system has finished
        /// </summary>
		public virtual void StagePositionChanged()
		{
			
		}

		#endregion
	}
}
