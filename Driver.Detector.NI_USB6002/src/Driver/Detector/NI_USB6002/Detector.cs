using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using NationalInstruments.DAQmx;
using PeldaRa.Document;
using PeldaRa.Document.Serializable;
using PeldaRa.Hardware.Detector;
using PeldaRa.Library;
using PeldaRa.Library.Tools;
using File = System.IO.File;
using FileInfo = System.IO.FileInfo;

namespace Driver.Detector.NI_USB6002
{
	/// <summary>
	/// One analog input of a DAQmx device, exposed as a data-acquisition detector that delivers a 1
	/// x 1 frame.
	/// </summary>
	public class Detector : DetectorBase // base class for all detectors
	{
		#region Members
		internal bool paramIsChanged = false;

		internal string DevID = "";

		internal NationalInstruments.DAQmx.Device device = null;
		internal AnalogMultiChannelReader deviceReader = null;
		internal AIChannel deviceChannel = null;
		internal Task deviceTask = null;

		internal DetectorSettings Settings = new DetectorSettings();


		Document document = null;

		string[] channels = new string[] { "Channel 1" };

		public bool DemoMode = false;

		public System.Random random = new System.Random();
		#endregion

		#region Constructor
		public Detector()
		{
			this.SetDefaultParameters();

			this.DetectorType = eDetectorType.DataAcquisition;
		}
		#endregion

		#region (un-) Load settings
		
		public override bool LoadSettings()
		{
			this.SerialNumber = this.Settings.Serialnumber;
			// The default file name is the assembly path with ".dll" replaced by
			// "_<Name>_<SerialNumber>.xml"; SettingsFilename overrides it when set.
			string path = Assembly.GetExecutingAssembly().Location.Replace(".dll", "_" + this.Name + "_" + this.SerialNumber + ".xml");
			if(!string.IsNullOrEmpty(this.SettingsFilename))
				path = this.SettingsFilename;

			var fn = new FileInfo(path);

			// check whether to move file to new location ( in settings folder)
			if(File.Exists(path) && !string.Equals(System.IO.Path.GetFullPath(path), System.IO.Path.GetFullPath(PeldaRa.Library.Global.SettingsCamerasPath + fn.Name), StringComparison.OrdinalIgnoreCase))
			{
				// A settings file found beside the assembly is moved into the camera settings
				// folder, and only the folder copy is read afterwards.
				var newPath = PeldaRa.Library.Global.SettingsCamerasPath + fn.Name;
				// A file already in the settings folder is kept; the old copy is deleted.
				if(!File.Exists(newPath))
					File.Move(path, newPath);

				if(File.Exists(path))
					File.Delete(path);
			}

			// from settings folder
			path = PeldaRa.Library.Global.SettingsCamerasPath + fn.Name;

			if(File.Exists(path))
			{
				// The whole settings object is replaced, so values missing from the file take the
				// DetectorSettings defaults.
				this.Settings = XmlSerializationHelper.Deserialize<DetectorSettings>(path);
				return true;
			}

			return false;
		}

		public override void SaveSettings()
		{
			// Nothing is written until Open has succeeded, so an unopened detector leaves the file
			// untouched.
			if(!this.IsOpen)
				return;

			string path = Assembly.GetExecutingAssembly().Location.Replace(".dll", "_" + this.Name + "_" + this.SerialNumber + ".xml");
			if(!string.IsNullOrEmpty(this.SettingsFilename))
				path = this.SettingsFilename;

			var fn = new FileInfo(path);
			path = PeldaRa.Library.Global.SettingsCamerasPath + fn.Name;

			XmlSerializationHelper.Serialize<DetectorSettings>(path, this.Settings);
		}
		#endregion
		
		internal void ReadoutProperties()
		{
			this.GUID = new Guid();
			this.Name = "NI_USB6002_" + this.DevID;
			this.DetectorType = eDetectorType.DataAcquisition;
			this.Size = new Size(1, 1);
			this.OpenAtStartup = false;


			// The serial number is assigned before the settings fields copied from the device
			// below.
			this.SerialNumber = this.GetSerialnumber(); // needs to be set before

			this.Size = new Size(1, 1);

			this.Settings.ComPort = this.DevID;
			this.Settings.Serialnumber = this.device.SerialNumber.ToString();
			this.Settings.Type = this.DetectorType.ToString();
		}


		internal string GetModel()
		{
			try
			{
				return this.device.ProductType;
			}
			catch(Exception)
			{
				return "not available";
			}
		}

		internal string GetSerialnumber()
		{
			try
			{
				Int64 serial = this.device.SerialNumber;
				return serial.ToString();
			}
			catch(Exception ex)
			{
				string errMsg = ex.Message;
				return "not available";
			}
		}
		

		#region Implements PeldaRa's DetectorBase class
		public override eDetectorType DetectorType
		{
			get
			{
				// device is a DataAcquisition device
				return eDetectorType.DataAcquisition;
			}

			set // set is not allowed to set => PeldaRa controls values of this read only property
			{
				// has no meaning - cannot be set
				// do not delete for serialization and documentication
			}
		}

		// Open detector
		public override bool Open()
		{
			// no need to open when it is already opened
			if(this.IsOpen)
				return true;

			if(this.SettingsControl == null)
				this.SettingsControl = new SettingsControl();

			try
			{
				// GetModel is called only for its side effects, because any device error there is
				// caught and turns into "not available".
				string model = this.GetModel().ToLower();
				// IsOpen is set before LoadSettings because SaveSettings, which runs during
				// loading, returns early while the detector is closed.
				this.IsOpen = true;
				this.Settings.Serialnumber = this.GetSerialnumber();
				this.Name = "NI_USB6002_" + this.DevID;
				// The name has to be set first because the settings file name is built from Name
				// and SerialNumber.
				LoadSettings();
				return true;
			}
			catch(Exception ex)
			{
				string errMsg = ex.Message;
				AddErrorMessage(errMsg);
				return false;
			}
		}

		public override bool Close()
		{
			// save settings for next open
			SaveSettings();


			this.IsOpen = false;

			try
			{
				if(this.deviceTask != null)
				{
					this.deviceTask.Dispose();
					this.deviceTask = null;
				}
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		///     Method to prepare a new acquisition 
		/// </summary>
		/// <returns></returns>
		public override bool SetupAcquisition()
		{
			try
			{
				// store settings
				this.SaveSettings();

				this.ChangedParameters.Clear();

				// A new task is created on every call, so each "Apply Settings" builds a fresh
				// channel from the current settings.
				if(this.deviceTask != null)
					this.deviceTask.Dispose();
				this.deviceTask = new Task();
				switch (Settings.InputSignalIndex) {
					// InputChannelIndex is an index into the device's physical channel list, and
					// the minimum and maximum set the input range in volts.
					case 0:	this.deviceChannel = this.deviceTask.AIChannels.CreateVoltageChannel(device.AIPhysicalChannels[this.Settings.InputChannelIndex], "", AITerminalConfiguration.Default, this.Settings.VoltageMinimumValue, this.Settings.VoltageMaximumValue, AIVoltageUnits.Volts);
							this.deviceReader = new AnalogMultiChannelReader(this.deviceTask.Stream); break;
					// For current the range is given in amps, and the shunt resistor value in ohms
					// converts the measured voltage into current.
					case 1:	this.deviceChannel = this.deviceTask.AIChannels.CreateCurrentChannel(device.AIPhysicalChannels[this.Settings.InputChannelIndex], "", AITerminalConfiguration.Default, this.Settings.CurrentMinimumValue, this.Settings.CurrentMaximumValue, this.Settings.CurrentShuntResistor, AICurrentUnits.Amps);
							this.deviceReader = new AnalogMultiChannelReader(this.deviceTask.Stream); break;
				}

		
				// define a ROI and set it
				List<RegionDefinition> roisNew = new List<RegionDefinition>();
				// A single region covering the one pixel of the 1 x 1 frame.
				roisNew.Add(new RegionDefinition(0, 0, 1, 0, 0, 1));
				SetParameterValue(eParameters.ExposureRegionOfInterests, roisNew, true);

				return true;
			}
			catch(Exception ex)
			{
				string errMsg = ex.Message;
				AddErrorMessage(errMsg);
				return false;
			}
		}

		public override Frame AcquireFrame()
		{
			Frame resultFrame = null;
			// sum holds just one reading; a failed read returns null before any frame is built.
			double? sum = 0;

			// acquire data
			double? serialValue = this.ReadValue();
			if(serialValue != null)
				sum += serialValue;
			else
				return null;

			if(sum != null)
			{
				// create resulting empty(!) frame
				resultFrame = new Frame(1, 1);

				// put value to each pixel in resulting frame
				for(int c = 0; c < 1; c++)
					resultFrame.Data[c] = sum.Value;

				return resultFrame;
			}
			else
			{
				// no frame acquired => stop
				return null;
			}
		}

		public override List<Frame> AcquireFrames()
		{
			// AcquireFrames always works with a List of frames.
			// In this case we got only one => so create new list add the acquired frame
			List<Frame> newList = new List<Frame>();
			Frame frame = AcquireFrame();
			if(frame != null)
				newList.Add(frame);

			return newList;
		}

		private double? ReadValue()
		{
			try
			{
				// The reader holds a single channel, so element 0 is that channel's sample.
				double[] serial = this.deviceReader.ReadSingleSample();
				return serial[0];
			}
			catch(Exception ex)
			{
				string errMsg = ex.Message;
				AddErrorMessage(errMsg);
				return null;
			}
		}


		public override void Abort()
		{
		}

		public override void SetDefaultParameters()
		{
			// default value of parameter_x1
			this.AddParameter(eParameters.PropertyXPixelSize, "Pixel-Size in µm", 1.0);

			// default value of parameter_y1
			this.AddParameter(eParameters.PropertyYPixelSize, "Pixel-Size in µm", 1.0);

			// regions
			this.AddParameter(eParameters.ExposureRegionOfInterests, "Region of Interests", new List<RegionDefinition>());
		}

		public override bool SaveParameterValue(eParameters param, object value)
		{
			bool result = base.SaveParameterValue(param, value);
			switch(param)
			{
				// decides which Frame when Y  should changed before 
				case eParameters.MaxHeight:
					this.paramIsChanged = true;
					break;
			}
			return result;
		}
		#endregion

		#region Settings save and load to ini-file
		public override string GetSettingsString() // is used to get settings string that should be STORED to settings file
		{
			try
			{
				var serializer = new System.Xml.Serialization.XmlSerializer(typeof(DetectorSettings));
				System.IO.TextWriter writer = new StringWriter();
				serializer.Serialize(writer, this.Settings);
				writer.Close();

				return writer.ToString();
			}
			catch
			{
			}
			return "";
		}

		public override bool SetSettingsFromString(string settings) // used when settings string LOADED from settings file
		{
			if(string.IsNullOrEmpty(settings))
				return true;

			try
			{
				var serializer = new System.Xml.Serialization.XmlSerializer(typeof(DetectorSettings));
				System.IO.TextReader reader = new StringReader(settings);
				DetectorSettings newSettings = (DetectorSettings)serializer.Deserialize(reader);
				reader.Close();

				// A settings string is taken only when its serial number matches this device, so
				// settings from other devices are ignored.
				if(this.Settings.Serialnumber == newSettings.Serialnumber) // in case all data files are in the same directory
				{
					this.Settings = newSettings;
				}

				return true;
			}
			catch
			{
				return false;
			}
		}

		#endregion Settings save and load to ini-file

		public override Group GetSerializableInfo()
		{
			var group = new Group("Detector", true);
			group.AddItem("Name", this.Name, true);
			group.AddItem("Serialnumber", this.SerialNumber, true);
			return group;
		}
	}
}
