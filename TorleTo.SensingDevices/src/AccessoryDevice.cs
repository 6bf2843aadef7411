using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

using TorleTo.ExperimentControl;
using TorleTo.Interop.PI;
using TorleTo.SupportServices.Threading;

namespace TorleTo.SensingDevices
{
	/// <summary>
	/// Wraps one accessory by its identification. The native handle is nonzero only while the
	/// accessory is open, and most members pass that handle straight to the interop layer.
	/// </summary>
	public class AccessoryDevice : IDisposable
	{
		#region Public Functions
		/// <summary>
		/// Attempt to open the accessory
		/// </summary>
		public bool Open()
		{
			// Opening again while already open does not reopen the device; it only reruns settings
			// initialization, which itself does nothing after the first time.
			return OpenAccessory();
		}

		/// <summary>
		/// Attempt to close a connected accessory
		/// </summary>
		public bool Close()
		{
			if (!IsOpen)
			{
				// Closing an accessory that is not open counts as success, so Close can be called
				// repeatedly.
				return true;
			}
			else
			{
				return CloseAccessory();
			}
		}


        /// <summary>
        /// Reads a single register(32 bit value) from the requested address. 
        /// A C# UInt32 value is returned which is unsigned 32 bit
        /// </summary>
        /// <param name="address">Registry is read from this address</param>
        [CLSCompliant(false)]
        public uint ReadRegister(uint address)
        {
            uint value;
            // Any native error becomes an IOException through handleError, so the returned value
            // is only reached when the read succeeded.
            var err = internalAccess.ReadRegister(Handle, address, out value);
            if (err != PicamError.None)
            {
                handleError("ReadRegister Failed", err);
            }

            return value;
        }

        /// <summary>
        /// Writes a single 32-bit registry to the requested address
        /// </summary>
        /// <param name="address">Registry is written to this address</param>
        /// <param name="value">UInt32 value is written</param>
        [CLSCompliant(false)]
        public void WriteRegister(uint address, uint value)
        {
            var err = internalAccess.WriteRegister(Handle, address, value);
            if (err != PicamError.None)
            {
                handleError("WriteRegister Failed", err);
            }
        }

        /// <summary>
        /// Reads a byte array from the requested NVRAM section of the given length(count).
        /// </summary>
        /// <param name="section"> requested NVRAM section </param>
        /// <param name="offset"> C# UInt32 value for the offset in NvRAM section. Data is read from this offset</param>
        /// <param name="buffer">byte array of the same length as count is populated</param>
        /// <param name="count">Length of the buffer array</param>
        [CLSCompliant(false)]
        public void ReadNvram(NvramSection section, UInt32 offset, ref byte[] buffer, int count)
        {
            // The buffer is passed by reference, so the interop layer may replace the array the
            // caller passed in. Count is forwarded unchecked against the buffer length.
            PicamError ret = internalAccess.ReadNVRAM(Handle, (InteropNvramSection)section, offset, ref buffer, count);
            if (ret != PicamError.None)
            {
                handleError("ReadNvram Failed", ret);
            }
        }


        /// <summary>
        /// Writes the byte array of the length(count) to the requested Nvram section 
        /// </summary>
        /// <param name="section"> requested NVRAM section </param>
        /// <param name="offset"> C# UInt32 value for the offset in NvRAM section. Data is written to this offset</param>
        /// <param name="buffer">byte array of the same length as count is populated</param>
        /// <param name="count">Length of the buffer array</param>
        [CLSCompliant(false)]
        public void WriteNvram(NvramSection section, UInt32 offset, Byte[] buffer, int count)
        {
            // Count is forwarded unchecked; the caller must keep it within the buffer length.
            PicamError ret = internalAccess.WriteNVRAM(Handle, (InteropNvramSection)section, offset, buffer, count);
            if (ret != PicamError.None)
            {
                handleError("WriteNvram Failed", ret);
            }
        }

        /// <summary>
        /// Reads a byte array from the requested RAM address of the given length(count).
        /// This is only supported in the Gen II Controllers
        /// </summary>
        /// <param name="address"> C# UInt32 value for the RAM address. Data is read from this address</param>
        /// <param name="buffer">byte array of the same length as count is populated</param>
        /// <param name="count">Length of the buffer array</param>
        [CLSCompliant(false)]
        public void ReadRam(UInt32 address, ref byte[] buffer, int count)
        {
            // The buffer is passed by reference and may be replaced by the interop layer, as with
            // ReadNvram.
            PicamError ret = internalAccess.ReadRam(Handle, address, ref buffer, count);
            if (ret != PicamError.None)
            {
                handleError("ReadRam Failed", ret);
            }
        }

        /// <summary>
        /// Writes the byte array of the length(count) to the requested RAM Address 
        /// This is only supported in the Gen II Controllers
        /// </summary>
        /// <param name="address"> requested RAM Address. Data is written to this address</param>
        /// <param name="buffer">byte array of the same length as count is populated</param>
        /// <param name="count">Length of the buffer array</param>
        [CLSCompliant(false)]
        public void WriteRam(UInt32 address, Byte[] buffer, int count)
        {
            PicamError ret = internalAccess.WriteRam(Handle, address, buffer, count);
            if (ret != PicamError.None)
            {
                handleError("WriteRam Failed", ret);
            }
        }


        /// <summary>
        /// Executes a reset of the accessory
        /// </summary>
        public void ResetAccessory()
        {
            // Reset goes through the accessory interop, not the internal-access object used for
            // register and memory calls.
            PicamError ret = InteropAccessory.ResetAccessory(Handle);
            if (ret != PicamError.None)
            {
                handleError("ResetAccessory Failed", ret);
            }
        }

        /// <summary>
        /// Returns the full file path to the process-wide allowed register access XML file.
        /// </summary>
        public string FindTotalRegisterProtectionFileName()
        {
            string file_name;
            // On a native error handleError throws, so the returned path is never the value left
            // behind by a failed call.
            PicamError ret = internalAccess.FindTotalRegisterProtectionFilePath(Handle, out file_name);
            if (ret != PicamError.None)
            {
                handleError("FindTotalRegisterProtectionFileName Failed", ret);
            }
            return file_name;
        }

        /// <summary>
        /// Protect a list of register ranges from erroneous arbitrary access
        /// </summary>
        /// <param name="range">list of register ranges to protect</param>
        /// <exception cref="ArgumentNullException">if null input for customProtectionFileName</exception>
        public void ProtectRegisters(List<CameraDeviceRegisterRange> range, string customProtectionFileName)
        {
            // An empty name is allowed and selects the generated temp file; only null is rejected.
            if (customProtectionFileName == null)
            {
                throw new ArgumentNullException("customProtectionFileName can not be null");
            }

            string parse_errors_file_path;

            // An empty range list passes an empty path to the native layer instead of writing a
            // file, and the custom file name is ignored.
            if (range.Count == 0)
            {
                ProtectRegisters(string.Empty, out parse_errors_file_path);
                return;
            }

            // The generated file name is fixed per instance, so each call overwrites the previous
            // protection file.
            string protectionFileName = (customProtectionFileName == string.Empty) ? generatedProtectionFileName_ : customProtectionFileName;

            using (StreamWriter sw = new StreamWriter(protectionFileName))
            {
                foreach (var r in range)
                {
                    // Read and All ranges carry a fourth field, the value returned on read, for
                    // example "r 0x10-0x1F 0x0". Write-only ranges have no read value.
                    if (r.Access != RegisterAccess.Write)
                    {
                        sw.WriteLine("{0} 0x{1:X}-0x{2:X} 0x{3:X}", ConvertAccess(r.Access), r.StartAddress, r.EndAddress, r.ValueForRead); 
                    } else {
                        sw.WriteLine("{0} 0x{1:X}-0x{2:X}", ConvertAccess(r.Access), r.StartAddress, r.EndAddress);
                    }
                }
            }

            // The file must be closed by the using block before the native layer parses it.
            ProtectRegisters(protectionFileName, out parse_errors_file_path);
        }


        void ProtectRegisters(string input_file_path, out string parse_errors_file_path)
        {
            PicamError ret = internalAccess.ProtectRegisters(Handle, input_file_path, out parse_errors_file_path);
            // Parse errors are checked before the return code, so a file with parse errors throws
            // FileErrorDetailsException even when the call also returned an error code.
            if (!String.IsNullOrEmpty(parse_errors_file_path))
            {
                throw new FileErrorDetailsException(string.Format("ProtectRegisters failed using: {0}", input_file_path), parse_errors_file_path);
            }
            if (ret != PicamError.None) {
                handleError("ProtectRegisters Failed", ret);
            }
        }


        /// <summary>
        /// Log access to a list of register ranges
        /// </summary>
        /// <param name="range">list of register ranges to log</param>
        ///
        /// <exception cref="ArgumentNullException">if null input for customLogFileName</exception>
        public string LogRegisters(List<CameraDeviceRegisterRange> range, string customLogFileName)
        {
            if (customLogFileName == null)
            {
                throw new ArgumentNullException("customLogFileName can not be null");
            }

            // As with protection, an empty range list passes an empty path and ignores the custom
            // file name.
            if (range.Count == 0)
            {
                return LogRegisters(string.Empty);
            }

            string logFileName = (customLogFileName == string.Empty) ? generatedLogFileName_ : customLogFileName;
            using (StreamWriter sw = new StreamWriter(logFileName))
            {
                // The log type is read from the device, and the first line records it as "T b", "T
                // d" or "T r". An unknown type writes no type line.
                switch (RegisterLogType)
                {
                    case RegisterLogType.Buffered:
                        sw.WriteLine("T b");
                        break;
                    case RegisterLogType.Dump:
                        sw.WriteLine("T d");
                        break;
                    case RegisterLogType.RealTime:
                        sw.WriteLine("T r");
                        break;
                    default:
                        break;
                }
                foreach (var r in range)
                {
                    // Logged ranges never carry a read value, whatever their access.
                    sw.WriteLine("{0} 0x{1:X}-0x{2:X}", ConvertAccess(r.Access), r.StartAddress, r.EndAddress);
                }
            }
            return LogRegisters(logFileName);
        }


        string LogRegisters(string input_file_path)
        {
            string parse_errors_file_path;
            string results;
            PicamError ret = internalAccess.LogRegisters(Handle, input_file_path, out parse_errors_file_path, out results);
            // Parse errors take precedence over the return code, as in ProtectRegisters.
            if (!String.IsNullOrEmpty(parse_errors_file_path))
            {
                throw new FileErrorDetailsException(string.Format("LogRegisters failed using: {0}", input_file_path), parse_errors_file_path);
            }
            if (ret != PicamError.None)
            {
                handleError("LogRegisters Failed", ret);
            }
            return results;
        }


        /// <summary>
        /// Forces a flush of the current register log queue
        /// </summary>
        public void FlushRegisterLog()
        {
            PicamError ret = internalAccess.FlushRegisterLog(Handle);
            if (ret != PicamError.None)
            {
                handleError("FlushRegisterLog Failed", ret);
            }
        }

        /// <summary>
        /// Gets or sets the register logging mode
        /// </summary>
        public RegisterLogType RegisterLogType
        {
            get {
                InteropRegisterLogType log_type;
                PicamError ret = internalAccess.GetRegisterLogType(Handle, out log_type);
                if (ret != PicamError.None)
                {
                    handleError("GetRegisterLogType Failed", ret);
                }

                // The cast relies on the interop and public enums sharing numeric values.
                return (RegisterLogType)log_type;
            }
            set {
                PicamError ret = internalAccess.SetRegisterLogType(Handle, (InteropRegisterLogType)value);
                if (ret != PicamError.None)
                {
                    handleError("SetRegisterLogType Failed", ret);
                }
            }
        }

		#endregion

		#region Implementing IDisposeable

		void IDisposable.Dispose()
		{
			// Dispose on a closed object returns before setting disposed_, so a closed accessory
			// is never marked disposed and CheckDisposed will not throw for it.
			if (!IsOpen)
				return;

			if (!disposed_)
			{
				Close();
			}

			disposed_ = true;
		}
		void CheckDisposed()
		{
			if (disposed_)
				throw new ObjectDisposedException(GetType().ToString());
		}
		#endregion

        #region Public Properties

        /// <summary>
        /// A dictionary of setting object constructed specifically for a given camera device.
        /// </summary>
        /// <exception cref="ObjectDisposedException"/>
        public Dictionary<string, Setting> Settings
        {
            get
            {
                CheckDisposed();

                // Returns a copy, so callers cannot add or remove entries in the internal
                // dictionary.
                return new Dictionary<string, Setting>(settings_);
            }
        }

        /// <summary>
        /// A readonly collection of accessory settings that were unavailable during the construction 
        /// of a device specific version.This list should be empty during normal operation.This may be 
        /// the result of communication errors during construction that may require explicit querying of settings 
        /// for value and constraints.
        /// </summary>
        /// <exception cref="ObjectDisposedException"></exception>
        public ReadOnlyCollection<string> UnavailableSettings
        {
            get
            {
                CheckDisposed();
                return new ReadOnlyCollection<string>(missingSettings_);
            }
        }

        /// <summary>
        /// Provides a straightforward means of discovering whether the accessory this object
        /// wraps is the same as a given detected accessory.
        /// </summary>
        public bool IsIdentifiedAs(AccessoryIdentification deviceToCheck)
        {
            return identification_.EqualsIdentification(deviceToCheck);
        }

        #endregion

		#region Construction
		/// <summary>
		/// Initialize the camera settings. This is meant to be called as part of the 
		/// camera opening routine when the device handle and detector capabilities
		/// can be determined.
		/// </summary>
		internal void InitializeAccessorySettings()
		{
			// Runs only once per open; DestroyAccessorySettings clears the flag so the next open
			// rebuilds the settings.
			if (!deviceSettingsInitialized_)
			{
				settings_ = new Dictionary<string, Setting>();
				missingSettings_ = new Collection<string>();

				BuildAccessorySettings();

				deviceSettingsInitialized_ = true;
			}
		}

		/// <summary>
		/// Creation and assemply of the individual accessory settings must be dictated by the
		/// hardware capabilities. This function encapsulates that creation.
		/// </summary>
		internal void BuildAccessorySettings()
		{
			// The factory receives the live settings dictionary and missing-settings collection.
			// The created objects are not kept in locals for any later use, so the factory must
			// record them there.
			CameraComponentFactory factory = new CameraComponentFactory(deviceHandle_, settings_, missingSettings_, threadDispatcher_);

			var AccessoryLampLightSourceSelected = (CollectionSetting<LightSource>)factory.CreateObject(ParameterName.LightSource,
																													   "Accessory.Lamp.LightSource.Selected",
																													   typeof(LightSource),
																													   typeof(WrapperCollectionSetting<>),
																													   typeof(ReadWriteIntStrategy<>));
			var AccessoryLampLightSourceStatus = (ReadOnlySetting<LightSourceStatus>)factory.CreateObject(ParameterName.LightSourceStatus,
																													   "Accessory.Lamp.LightSource.Status",
																													   typeof(LightSourceStatus),
																													   typeof(WrapperReadOnlySetting<>),
																													   typeof(ReadIntStrategy<>));

			var AccessoryLaserOutputMode = (CollectionSetting<LaserOutputMode>)factory.CreateObject(ParameterName.LaserOutputMode,
																											   "Accessory.Laser.OutputMode",
																									   typeof(LaserOutputMode),
																									   typeof(WrapperCollectionSetting<>),
																									   typeof(ReadWriteIntStrategy<>));
			var AccessoryLaserPower = (RangeSetting<double>)factory.CreateObject(ParameterName.LaserPower,
																				 "Accessory.Laser.Power",
																		 typeof(double),
																		 typeof(WrapperRangeSetting<>),
																		 typeof(ReadWriteDoubleStrategy<>));
			var AccessoryLifetimeAge = (ReadOnlySetting<double>)factory.CreateObject(ParameterName.Age,
																					"Accessory.Lifetime.Age",
																					typeof(double),
																					typeof(WrapperReadOnlySetting<>),
																					typeof(ReadDoubleStrategy<>));
			var AccessoryLifetimeLifeExpectancy = (ReadOnlySetting<double>)factory.CreateObject(ParameterName.LifeExpectancy,
																					"Accessory.Lifetime.LifeExpectancy",
																					typeof(double),
																					typeof(WrapperReadOnlySetting<>),
																					typeof(ReadDoubleStrategy<>));
			var AccessoryLaserStatus = (ReadOnlySetting<LaserStatus>)factory.CreateObject(ParameterName.LaserStatus,
																					"Accessory.Laser.Status",
																					typeof(LaserStatus),
																					typeof(WrapperReadOnlySetting<>),
																					typeof(ReadIntStrategy<>));
			var AccessoryTriggerInputStatus = (ReadOnlySetting<TriggerStatus>)factory.CreateObject(ParameterName.InputTriggerStatus,
																					"Accessory.Trigger.InputStatus",
																					typeof(TriggerStatus),
																					typeof(WrapperReadOnlySetting<>),
																					typeof(ReadIntStrategy<>));


		}
		/// <summary>
		/// Destruction of the set of accessory settings associated with this camera. There is
		/// no device communication associated with this function and is strictly for reclaiming
		/// resources.
		/// </summary>
		internal void DestroyAccessorySettings()
		{
			// The missing-settings collection is left as is here; it is only replaced on the next
			// initialization.
			if (deviceSettingsInitialized_)
			{
				settings_ = new Dictionary<string, Setting>();

				deviceSettingsInitialized_ = false;
			}
		}

		#endregion

		#region Accessor
		/// <summary>
		/// Checks to see if there's an opened camera associated with this object
		/// </summary>
		public bool IsOpen
		{
			get
			{
				// Zero is the value meaning no handle; CloseAccessory resets the handle to it.
				if (deviceHandle_ != 0)
				{
					return true;
				}

				return false;
			}
		}
		// support classes need access to the handle for making there native calls
		internal long Handle
		{
			get
			{
				return deviceHandle_;
			}
		}
		/// <summary>
		/// Dispatcher to make any calls to the camera the calling thread
		/// </summary>
		internal SynchronizingDispatcher ThreadDispatcher
		{
			get
			{
				CheckDisposed();
				return threadDispatcher_;
			}
		}
		/// <summary>
		/// Returns the identity of the device
		/// </summary>
		public AccessoryIdentification Identification
		{
			get
			{
				return identification_;
			}
		}

		#endregion

		#region Camera Interaction Routines

        /// <summary>
        /// Attempt to restore the accessory to its default parameter values
        /// </summary>
        public void RestoreToDefault()
        {
            PicamError ret = InteropAccessory.RestoreParametersToDefault(Handle);
            if (ret != PicamError.None)
            {
                handleError("RestoreToDefault Failed", ret);
            }
        }

		internal void handleError(string errStr, PicamError retCode)
		{
			string msgStr = string.Format("{0} Error {1}",
										  errStr,
										  retCode.ToString());
			System.IO.IOException ex = new System.IO.IOException(msgStr);
			throw ex;
		}
		#endregion


		public bool IsConnected
		{
			get
			{
				int is_connected;
				// Asks by accessory ID rather than handle, so this works whether or not this
				// object has the accessory open.
				PicamError ret = InteropAccessory.IsAccessoryIDConnected(Identification.AccessoryId, out is_connected);
				return ((ret == PicamError.None) && Convert.ToBoolean(is_connected));
			}
		}
		public bool IsAccessoryIDOpenElsewhere()
		{
			int iaoe;
			PicamError ret = InteropAccessory.IsAccessoryIDOpenElsewhere(Identification.AccessoryId, out iaoe);
			return ((ret == PicamError.None) && Convert.ToBoolean(iaoe));
		}

		protected bool OpenAccessory()
		{
			if (deviceHandle_.Equals(0L))
			{
				// The handle is written directly through the out parameter. handleError always
				// throws, so the return false after it is never reached.
				var ret = InteropAccessory.OpenAccessory(identification_.AccessoryId, out deviceHandle_);
				if (ret != PicamError.None)
				{
					handleError("InteropCamera.OpenAccessory - failed", ret);
					return false;
				}
			}

			InitializeAccessorySettings();
			return true;
		}
		protected bool CloseAccessory()
		{
			if (IsOpen)
			{
				// On failure handleError throws before the settings are destroyed or the handle
				// cleared, so the object stays marked open.
				var ret = InteropAccessory.CloseAccessory(deviceHandle_);
				if (ret != PicamError.None)
				{
					handleError("InteropCamera.CloseAccessory - failed", ret);
					return false;
				}
			}

			// Destroy the settings because we have a new handle to the device
			DestroyAccessorySettings();
			// Clearing the handle is what makes IsOpen false; it must come after the native close
			// succeeds.
			deviceHandle_ = 0;
			return true;
		}

		#region Private Data

		private long deviceHandle_;
        private readonly InteropInternalAccess internalAccess = new InteropInternalAccess();
        private AccessoryIdentification identification_;
		private SynchronizingDispatcher threadDispatcher_;

		internal bool disposed_ = false;
		bool deviceSettingsInitialized_ = false;
		private Dictionary<string, Setting> settings_;
		private Collection<string> missingSettings_;
		private readonly ReadOnlyCollection<FirmwareDetail> firmwareDetails_;

        #endregion

        public ReadOnlyCollection<FirmwareDetail> FirmwareDetails
        {
            get { return firmwareDetails_; }
        }

        private string generatedLogFileName_;
        private string generatedProtectionFileName_;

        internal AccessoryDevice(AccessoryIdentification accessoryId, SynchronizingDispatcher threadDispatcher)
        {
            TorleTo.Interop.PI.FirmwareDetailStruct[] firmwareDetails;
            // The return code is ignored; a null array yields an empty details collection.
            InteropAccessory.GetFirmwareDetails(accessoryId.AccessoryId, out firmwareDetails);
            var firmwareDetailInitData = firmwareDetails == null ? Enumerable.Empty<FirmwareDetail>() : 
                firmwareDetails.Select(d => new FirmwareDetail(d.name, d.detail));
            firmwareDetails_ = new ReadOnlyCollection<FirmwareDetail>(firmwareDetailInitData.ToArray());

            // Both names are fresh GUID-based paths in the temp directory, so they never collide
            // with each other or with another instance.
            generatedLogFileName_ = GetTempFilePathWithExtension(".txt");
            generatedProtectionFileName_ = GetTempFilePathWithExtension(".txt");

            identification_ = accessoryId;
            threadDispatcher_ = threadDispatcher;
            missingSettings_ = new Collection<string>();
            settings_ = new Dictionary<string, Setting>();
        }

        string GetTempFilePathWithExtension(string extension)
        {
            string path = Path.GetTempPath();
            string fileName = Guid.NewGuid() + extension;
            return Path.Combine(path, fileName);
        }

		/// <summary>
		/// Convert the Interop Register Access enum to the Interop method format
		/// </summary>
		/// <param name="access">Interop Register Access enum for register</param>
		/// <returns>Equivalent Interop acess character</returns>
		char ConvertAccess(RegisterAccess access)
		{
			switch (access)
			{
				case RegisterAccess.All:
					return 'a';
				case RegisterAccess.Read:
					return 'r';
				case RegisterAccess.Write:
					return 'w';
				default:
					// Any value other than All, Read or Write throws here, part-way through
					// writing the range file.
					throw new ArgumentException("Unsupported access type");
			}
		}
	}
}
