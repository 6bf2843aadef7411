/*
 * Drives a single-channel meter over a serial line with short text commands, or fakes it in demo
 * mode when the port name is "Demo". Open probes the port, accepts it only if the model reply
 * matches, reads the serial number, and then loads the per-device XML settings whose file name
 * depends on that number. SetupAcquisition pushes shutter, channel, input signal, polarity, range
 * and integration time to the device, re-sending each value only when the device's query reply
 * differs. AcquireFrame then sums NoOfAccumulations readings into a one-pixel frame. The Settings
 * object is shared with SettingsControl, which edits it between these calls.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Reflection;

using PeldaRa.Hardware.Detector;
using PeldaRa.Document;
using PeldaRa.Library.Tools;
using System.Runtime.InteropServices;
using PeldaRa.Library;
using System.Windows;
using System.IO;
using PeldaRa.Document.Serializable;
using PeldaRa.Library.IO.ArduinoPort;
using File = System.IO.File;
using FileInfo = System.IO.FileInfo;
using Parameter = PeldaRa.Hardware.Detector.Parameter;

namespace Detector
{
	public class Detector : DetectorBase
	{
		/// <summary>
		/// Set by SaveParameterValue when the exposure time changes; ReadValue then re-sends the
		/// integration time before its next read and clears this flag.
		/// </summary>
		internal Boolean paramIsChanged = false;
		/// <summary>
		/// Set by the driver before Open. The value "Demo" turns on demo mode, and the name also
		/// becomes part of Name as "ncl_&lt;port&gt;".
		/// </summary>
		internal string ComPort = "";
		/// <summary>
		/// Created in Open and closed and disposed in Close; it is never created in demo mode.
		/// </summary>
		internal Port SerialPort = null;
		/// <summary>
		/// Replaced by LoadSettings or SetSettingsFromString, and edited in place by
		/// SettingsControl.
		/// </summary>
		internal DetectorSettings Settings = new DetectorSettings();

		Document document = null;
		// Channel names       
		private string[] channels = new string[] { "Channel 1" };
		/// <summary>
		/// When true, the setup methods skip all port commands and ReadValue returns random
		/// numbers.
		/// </summary>
		public Boolean DemoMode = false;

		public Random random = new Random();

		public Detector()
		{
			SetDefaultParameters();
			this.DetectorType = eDetectorType.otNCL;
		}

		/// <summary>
		/// Button to load detector settings
		/// </summary>
		public override Boolean LoadSettings()
		{
            // The file name is the assembly path with ".dll" replaced by
            // "_<Name>_<SerialNumber>.xml". For example, "Detector.NCL.dll" with Name "ncl_COM3"
            // and serial "1234" gives "Detector.NCL_ncl_COM3_1234.xml". Open sets both parts
            // before calling this.
            SerialNumber = Settings.Serialnumber;
            String Filename = Assembly.GetExecutingAssembly().Location.Replace(".dll", "_" + Name + "_" + SerialNumber + ".xml");

			// A set SettingsFilename overrides the built name, but only its file name part is used
			// below.
			if (!String.IsNullOrEmpty(SettingsFilename))
				Filename = SettingsFilename;

            FileInfo Fi = new FileInfo(Filename);
            // A settings file found at the old location is moved into the settings folder. Full
            // paths are compared case-insensitively, so a file that already sits in that folder is
            // not deleted.
            if (File.Exists(Filename) && !String.Equals(System.IO.Path.GetFullPath(Filename), System.IO.Path.GetFullPath(PeldaRa.Library.Global.SettingsCamerasPath + Fi.Name), StringComparison.OrdinalIgnoreCase))
            {
                String path = PeldaRa.Library.Global.SettingsCamerasPath + Fi.Name;
                // A file already in the settings folder is kept; the old copy is deleted.
                if (!File.Exists(path))
                    File.Move(Filename, path);
                // After a successful move the old file is gone, so this delete only runs when the
                // folder already held a file of that name.
                if (File.Exists(Filename))
                {
                    File.Delete(Filename);
                }
            }

            Filename = PeldaRa.Library.Global.SettingsCamerasPath + Fi.Name;

			// When there is no file, the current Settings stay as they are and false is returned.
			if (File.Exists(Filename))
			{
				this.Settings = PeldaRa.Library.Tools.XmlSerializationHelper.Deserialize<DetectorSettings>(Filename);
                return true;
			}
			return false;
		}

		/// <summary>
		/// Button to save detector settings
		/// </summary>
		public override void SaveSettings()
		{
            // Nothing is written while the detector is not open. The file lands in the settings
            // folder under the same naming rule as LoadSettings.
            if (IsOpen)
            {
                String Filename = Assembly.GetExecutingAssembly().Location.Replace(".dll", "_" + Name + "_" + SerialNumber + ".xml");

                if (!String.IsNullOrEmpty(SettingsFilename))
                    Filename = SettingsFilename;

                FileInfo Fi = new FileInfo(Filename);
                Filename = PeldaRa.Library.Global.SettingsCamerasPath + Fi.Name;
                PeldaRa.Library.Tools.XmlSerializationHelper.Serialize<DetectorSettings>(Filename, this.Settings);
            }
		}

		/// <summary>
		/// Called by Driver.SearchDetectors after Open. It copies the serial number that Open read
		/// from the device, plus the port and type, into Settings so that they are saved with them.
		/// </summary>
		internal void ReadoutProperties()
		{     
			GUID = new Guid();
			Name = "ncl_" + ComPort;
			DisplayName = Name;
			DetectorType = eDetectorType.otNCL;
			Size = new System.Windows.Size(1, 1);
            OpenAtStartup = false;

            SerialNumber = Settings.Serialnumber;
			Size = new System.Windows.Size(1, 1);
            Settings.ComPort = ComPort;
			Settings.Serialnumber = SerialNumber;
			Settings.Type = DetectorType.ToString();
		}

		/// <summary>
		/// Returns the raw reply to "?CH", or "0" on any error such as a timeout. "0" matches none
		/// of the channel digits that SetupAcquisition checks, so the channel command is then
		/// re-sent.
		/// </summary>
		internal String GetChannel()
		{
			try
			{
				SerialPort.WriteLine("?CH");
				String Rep = SerialPort.ReadLine();
				return Rep;
			}
			catch (Exception e)
			{
				string Error = e.Message;
				return "0";
			}
		}

		/// <summary>
		/// Returns "none" on error. That matches none of "voltage", "current" or "photon", so
		/// SetupAcquisition then re-sends the input command.
		/// </summary>
		internal String GetInput()
		{
			try
			{
				SerialPort.WriteLine("?INPUT");
				String Rep = SerialPort.ReadLine();
				return Rep;
			}
			catch (Exception e)
			{
				string Error = e.Message;
				return "none";
			}
		}
		/// <summary>
		/// Returns "ncl" only when the reply contains "ARCNCL". Any other reply or error gives "not
		/// available", which Open treats as a foreign device.
		/// </summary>
		internal String GetModel()
		{
			try
			{
				SerialPort.WriteLine("MODEL");
				String Rep = SerialPort.ReadLine();
				if (Rep.Contains("ARCNCL"))
				{
					return "ncl";
				}
				else throw new Exception();
			}
			catch (Exception e)
			{
				string Error = e.Message;
				return "not available";
			}
		}

		/// <summary>
		/// The reply must contain "SERIAL" and split on spaces into at least three tokens; the
		/// second token is returned. For example, "SERIAL 1234 ok" gives "1234".
		/// </summary>
		internal String GetSerialnumber()
		{
			try
			{
				SerialPort.WriteLine("SERIAL");
				String Rep = SerialPort.ReadLine();
				if (!Rep.Contains("SERIAL")) throw new Exception();
				String[] SplittedRep = Rep.Split(new char[] { ' ' });
				if (SplittedRep.Length < 3) throw new Exception();
				return SplittedRep[1];
			}
			catch (Exception e)
			{
				string Error = e.Message;
				return "not available";
			}
		}

		/// <summary>
		/// Queries "?polarity" and reads up to the ok. Index 0 sends "unipolar" unless the reply
		/// contains "0", and index 1 sends "bipolar" unless it contains "1"; other indexes send
		/// nothing. Failures throw, and SetupAcquisition catches them.
		/// </summary>
		internal Boolean SetPolarity()
		{
			if (DemoMode) return true;

			String Rep = "";

			SerialPort.WriteLine("?polarity");
			Rep = SerialPort.ReadToOk();
			if (!Rep.Contains("ok")) throw new Exception(Rep);

			switch (Settings.PolarityIndex)
			{
				case 0: // unipolar
					if (!Rep.Contains("0"))
					{
						SerialPort.WriteLine("unipolar");
						Rep = SerialPort.ReadToOk();
						if (!Rep.Contains("ok")) throw new Exception("error command: uni-polar (" + Rep + ")");
					}
					break;
				case 1: // bipolar
					if (!Rep.Contains("1"))
					{
						SerialPort.WriteLine("bipolar");
						Rep = SerialPort.ReadToOk();
						if (!Rep.Contains("ok")) throw new Exception("error command: bi-polar (" + Rep + ")");
					}
					break;
			}
			return true;
		}

		internal Boolean SetRange()
		{
			if (DemoMode) return true;

			String Rep = "";

			SerialPort.WriteLine("?range");
			Rep = SerialPort.ReadToOk();
			if (!Rep.Contains("ok")) throw new Exception(Rep);

			// The lowercased reply is searched for "?range <index>". For example, RangeIndex 2
			// looks for "?range 2"; if it is absent, "2 range" is sent.
			if (!Rep.ToLower().Contains("?range " + Settings.RangeIndex.ToString()))
			{
				SerialPort.WriteLine(Settings.RangeIndex.ToString() + " range");
				Rep = SerialPort.ReadToOk().ToLower();
				if (!Rep.Contains("ok")) throw new Exception(Rep);
			}
			return true;
		}

		internal Boolean SetITime()
		{
			if (DemoMode) return true;

			String Rep = "";

			SerialPort.WriteLine("?itime");
			Rep = SerialPort.ReadToOk();
			if (!Rep.Contains("ok")) throw new Exception(Rep);

			// The trailing space keeps a prefix from matching. With IntegrationTime 10, the reply
			// "?itime 100 ok" does not contain "?itime 10 ", so "10 itime" is sent.
			if (!Rep.ToLower().Contains("?itime " + Settings.IntegrationTime.ToString() + " "))
			{
				SerialPort.WriteLine(Settings.IntegrationTime.ToString() + " itime");
				Rep = SerialPort.ReadToOk(30000);
				if (!Rep.Contains("ok")) throw new Exception(Rep);
			}
			return true;
		}
		#region internal methods

		/// <summary>
		/// The base class stores the value first. Only an exposure-time change raises
		/// paramIsChanged.
		/// </summary>
		public override bool SaveParameterValue(eParameters param, object value)
		{
			Boolean Result = base.SaveParameterValue(param, value);
			switch (param)
			{
				case eParameters.ExposureTimeMilliseconds:
					{
						paramIsChanged = true;
					}
					break;
				default:
					break;
			}
			return Result;
		}

		/// <summary>
		/// Returns the Settings as an XML string, or "" if serialization throws.
		/// </summary>
		public override string GetSettingsString()
		{
			try
			{
				System.Xml.Serialization.XmlSerializer Serializer = new System.Xml.Serialization.XmlSerializer(typeof(DetectorSettings));
				TextWriter Textwriter = new StringWriter();
				Serializer.Serialize(Textwriter, this.Settings);
				Textwriter.Close();

				return Textwriter.ToString();
			}
			catch
			{
				return "";
			}
		}

		/// <summary>
		/// A null or empty string counts as success and changes nothing. Parsed settings are
		/// adopted only when their serial number equals the current one; a mismatch still returns
		/// true. Only a parse failure returns false.
		/// </summary>
		public override bool SetSettingsFromString(string settings)
		{
			if (string.IsNullOrEmpty(settings))
				return true;

			try
			{
				System.Xml.Serialization.XmlSerializer Deserializer = new System.Xml.Serialization.XmlSerializer(typeof(DetectorSettings));
				TextReader Textreader = new StringReader(settings);
				DetectorSettings NewSettings = (DetectorSettings)Deserializer.Deserialize(Textreader);
				Textreader.Close();

				// Check settings vs connected device
				if (this.Settings.Serialnumber == NewSettings.Serialnumber)
				{
					this.Settings = NewSettings;
				}

				return true;
			}
			catch
			{
				return false;
			}
		}
		#endregion

		#region overrides

		/// <summary>
		/// The getter is fixed to otNCL and the setter discards its value, so assignments to
		/// DetectorType elsewhere have no effect.
		/// </summary>
		public override eDetectorType DetectorType
		{
			get
			{ return eDetectorType.otNCL; }
			set
			{ }
		}

		public override Boolean Open()
		{
			// SettingsControl is created lazily on the first Open call.
			if (IsOpen) return true;

			if (SettingsControl == null)
				SettingsControl = new SettingsControl();

			try
			{
				// In demo mode, and when the port is already open, this returns true without
				// setting IsOpen, so SaveSettings writes nothing in that state.
				if (ComPort == "Demo") DemoMode = true;
				if (SerialPort != null && SerialPort.IsOpen || DemoMode == true) return true;

				SerialPort = new Port(ComPort);
				// Replies end in "\r". The 1000 ms timeout makes the flush reads below fail
				// quickly on ports with no device.
				SerialPort.ReadTimeout = 1000;
                SerialPort.NewLine = "\r";
				SerialPort.Open();

				if (SerialPort.IsOpen)
				{
					// Two empty command and read round trips flush the controller's input and
					// output before the model query. A timeout here goes to the catch block, which
					// closes the port.
					SerialPort.WriteLine("");
                    SerialPort.ReadLine();
                    SerialPort.WriteLine("");
                    SerialPort.ReadLine();

                    String Model = GetModel().ToLower();
					

					// Only a recognized model marks the detector open. The serial number is read
					// before LoadSettings because it is part of the settings file name. Any other
					// device is closed so that the driver's scan drops it.
					if (Model.Contains("ncl"))
					{
						IsOpen = true;

						Settings.Serialnumber = GetSerialnumber();

						Name = "ncl_" + ComPort;
						LoadSettings();
						return true;
					}
					else
					{
						this.Close();
						return false;
					}
				}
				else
					return false;
			}
			catch (Exception Ex)
			{
				string Error = Ex.Message;
				AddErrorMessage(Error, "");
				this.Close();
				return false;
			}
		}

		/// <summary>
		/// IsOpen is cleared first, even in demo mode. If the port was never created, the call
		/// throws and false is returned.
		/// </summary>
		public override Boolean Close()
		{
			IsOpen = false;
			if (DemoMode == true) return true;

			try
			{
				SerialPort.Close();
				SerialPort.Dispose();
				return true;
			}
			catch
			{
				return false;
			}
		}
		/// <summary>
		/// Saves the settings, then sets the device in a fixed order: shutter1 open, channel, input
		/// signal, polarity and range, then integration time. After that it clears pending
		/// parameter changes and publishes a single region. Any failure resets the timeout to 500
		/// ms, logs the error and returns false.
		/// </summary>
		public override Boolean SetupAcquisition()
		{
			String Rep = "";

			try
			{
				SaveSettings();

				if (!DemoMode)
				{
					SerialPort.WriteLine("shutter1 open");
					Rep = SerialPort.ReadToOk();
					if (!Rep.Contains("ok")) throw new Exception("error command: shutter1 open (" + Rep + ")");

                    // Queries after the shutter command get a 5000 ms read timeout.
                    SerialPort.ReadTimeout = 5000;
					Rep = GetChannel();
					// ChannelIndex 0, 1 and 2 map to "ch1", "ch2" and "ch3", checked by the digit
					// in the reply; other indexes send nothing.
					switch (Settings.ChannelIndex)
					{
						case 0:
							if (!Rep.ToLower().Contains("1"))
							{
								SerialPort.WriteLine("ch1");
								Rep = SerialPort.ReadToOk();
								if (!Rep.Contains("ok")) throw new Exception(Rep);
							}
							break;
						case 1:
							if (!Rep.ToLower().Contains("2"))
							{
								SerialPort.WriteLine("ch2");
								Rep = SerialPort.ReadToOk();
								if (!Rep.Contains("ok")) throw new Exception(Rep);
							}
							break;
						case 2:
							if (!Rep.ToLower().Contains("3"))
							{
								SerialPort.WriteLine("ch3");
								Rep = SerialPort.ReadToOk();
								if (!Rep.Contains("ok")) throw new Exception(Rep);
							}
							break;
					}


					Rep = GetInput();
					switch (Settings.InputSignalIndex)
					{
						case 0: // voltage
							if (!Rep.ToLower().Contains("voltage"))
							{
								SerialPort.WriteLine("voltage");
								Rep = SerialPort.ReadToOk();
								if (!Rep.Contains("ok")) throw new Exception(Rep);
							}

							// Polarity and range are checked for voltage and current input and
							// re-sent when they differ. Photon mode has neither.
							SetPolarity();
							SetRange();
							break;
						case 1: // current
							if (!Rep.ToLower().Contains("current"))
							{
								SerialPort.WriteLine("current");
								Rep = SerialPort.ReadToOk();
								if (!Rep.Contains("ok")) throw new Exception(Rep);
							}

							SetPolarity();
							SetRange();
							break;
						case 2: // Photon
							if (!Rep.ToLower().Contains("photon"))
							{
								SerialPort.WriteLine("photon");
								Rep = SerialPort.ReadToOk();
								if (!Rep.Contains("ok")) throw new Exception(Rep);
							}
							break;
					}

					// integration time
					SetITime();
					// The read timeout becomes twice the integration time with a floor of 1000 ms.
					// For example, 10 gives 1000 and 800 gives 1600.
					SerialPort.ReadTimeout = Math.Max(1000, Settings.IntegrationTime * 2);
				}

				ChangedParameters.Clear();
				List<RegionDefinition> RoisToSend = new List<RegionDefinition>();
				RoisToSend.Add(new RegionDefinition(0, 0, 1, 0, 0, 1));
				SetParameterValue(eParameters.ExposureRegionOfInterests, RoisToSend, true);

				return true;
			}
			catch (Exception Ex)
			{
                SerialPort.ReadTimeout = 500;
                string Error = Ex.Message;
				AddErrorMessage(Error, "");
				return false;
			}
		}

		/// <summary>
		/// Sums NoOfAccumulations readings. If any read fails, null is returned and the partial sum
		/// is dropped. Three readings of 1.5, 2.0 and 2.5 give a frame value of 6.0, while
		/// NoOfAccumulations 0 gives a frame holding 0.
		/// </summary>
		public override Frame AcquireFrame()
		{
			Frame newFrame = null;
			double? accumulatedValue = 0;
			for (int i = 0; i < Settings.NoOfAccumulations; i++)
			{
				double? Value = ReadValue();
				if (Value != null)
				{
					accumulatedValue = accumulatedValue + Value;
				}
				else return null;
			}

			if (accumulatedValue != null)
			{
				newFrame = new Frame(1, 1);
				for (int j = 0; j < 1; j++)
					newFrame.Data[j] = (double)accumulatedValue;
				return newFrame;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// The list holds either one frame or none.
		/// </summary>
		public override List<Frame> AcquireFrames()
		{
			List<Frame> newFrames = new List<Frame>();

			Frame newFrame = AcquireFrame();
			if (newFrame != null) newFrames.Add(newFrame);

			return newFrames;
		}

		/// <summary>
		/// Demo mode returns a uniform random value in [0, IntegrationTime). Otherwise it applies a
		/// pending exposure-time change, sends ".read", and parses the value from the reply. Errors
		/// are logged and return null.
		/// </summary>
		double? ReadValue()
		{
			String Rep = "";

			if (DemoMode)
			{
				return ((random.NextDouble() * (double)Settings.IntegrationTime));
			}
			else
			{
				double ReadValue; 
				try
				{
                    // The exposure-time parameter is read with Settings.IntegrationTime passed as
                    // the default.
                    double IntegrationTime = (double)GetParameterValue(eParameters.ExposureTimeMilliseconds, (double)Settings.IntegrationTime);

					lock (ChangedParametersLock)
					{
						foreach (Parameter param in ChangedParameters)
						{
							switch (param.Type)
							{
								case eParameters.ExposureTimeMilliseconds:
									{
									}
									break;
							}
						}
						// The pending change list is emptied under its lock on every read;
						// exposure-time changes are tracked through paramIsChanged instead.
						ChangedParameters.Clear();
					}

					if (paramIsChanged)
					{
						// The time is truncated to whole numbers. A value of zero or less sends
						// nothing, but the flag is still cleared.
						Int32 Ta = (Int32)IntegrationTime;
						if (Ta > 0)
						{
							SerialPort.WriteLine("?itime");
							Rep = SerialPort.ReadToOk();
							if (!Rep.Contains("ok")) throw new Exception();
							if (!Rep.ToLower().Contains("?itime " + Ta.ToString() + " "))
							{
								SerialPort.ReadTimeout = 5000;
								SerialPort.WriteLine(Ta.ToString() + " itime");
								Rep = SerialPort.ReadToOk();
								if (!Rep.Contains("ok")) throw new Exception();
								SerialPort.ReadTimeout = Math.Max(1000, Ta * 2);
							}
						}

						paramIsChanged = false;
					}


					// If the first reply lacks "read", one more reply is taken. The reply must
					// have at least four space-separated tokens, and the last must contain "ok".
					// The second token is parsed as the value under the current culture; for
					// example, "read 0.123 2 ok" gives 0.123.
					SerialPort.WriteLine(".read");
					Rep = SerialPort.ReadToOk();
                    if (!Rep.ToLower().Contains("read"))
                        Rep = SerialPort.ReadToOk();

					if (Rep == "") throw new Exception();
					String[] SplittedRep = Rep.Split(new char[] { ' ' });
					if (SplittedRep.Length < 4) throw new Exception();
					if (!SplittedRep[SplittedRep.Length - 1].Contains("ok")) throw new Exception();

					String Sensitivity = SplittedRep[2];

					ReadValue = double.Parse(SplittedRep[1]);
					return ReadValue;
				}
				catch (Exception Ex)
				{
					string Error = Ex.Message;
					AddErrorMessage(Error, "");
					return null;
				}
			}
		}

		public override void Abort()
		{
		}

		/// <summary>
		/// Registers the parameters with their defaults: exposure time 0.0, one frame, one
		/// accumulation, 1.0 pixel size and an empty region list.
		/// </summary>
		public override void SetDefaultParameters()
		{
			base.AddParameter(eParameters.PropertyXPixelSize, "Pixel-Size in µm", 1.0);
			base.AddParameter(eParameters.PropertyYPixelSize, "Pixel-Size in µm", 1.0);
			base.AddParameter(eParameters.ExposureTimeMilliseconds, "Exposure Time in Milliseconds", 0.0);
        
			base.AddParameter(eParameters.ExposureNoOfFrames, "No Of Frames", 1);
			base.AddParameter(eParameters.ExposureNoOfFramesDelayTimeDisplay, "Time from one to the other frame", 0.0);
			base.AddParameter(eParameters.ExposureNoOfFramesDelayTimeDisplayUnit, "Time Unit for delay", "msec");
			base.AddParameter(eParameters.ExposureNoOfFramesDelayTimeMilliSeconds, "Time from one to the other frame in Milliseconds", 1.0);

			base.AddParameter(eParameters.ExposureNoOfAccumulations, "No Of Accumulations", 1);
			base.AddParameter(eParameters.ExposureAccumulationInBackground, "Accumulations in Background", false);

			base.AddParameter(eParameters.ExposureRegionOfInterests, "Region of Interests", new List<RegionDefinition>());
		}
        #endregion

        /// <summary>
        /// Builds a "Detector" group with the name, serial number, the shown texts for input,
        /// polarity and range, and the integration time. High-voltage items are added only when
        /// UseHighVoltage is set.
        /// </summary>
        public override PeldaRa.Document.Serializable.Group GetSerializableInfo()
        {
			PeldaRa.Document.Serializable.Group containerGroup = new PeldaRa.Document.Serializable.Group("Detector", true);

            containerGroup.AddItem("Name", Name);
            containerGroup.AddItem("Serialnumber", SerialNumber);

            containerGroup.AddItem("Input_Signal", this.Settings.InputSignalString);
            containerGroup.AddItem("Polarity", this.Settings.PolarityString);
            containerGroup.AddItem("Range", this.Settings.RangeString);

            containerGroup.AddItem("Integration_Time", this.Settings.IntegrationTime.ToString());

            if (Settings.UseHighVoltage)
            {
                var grouphv = containerGroup.AddGroup("High_Voltage", true);
                containerGroup.AddItem("Use_High_Voltage", "Yes");
                containerGroup.AddItem("Voltage", this.Settings.Voltage.ToString());
            }
			
            

            return containerGroup;
        }
	}

}
