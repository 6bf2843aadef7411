using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Diagnostics;

using TorleTo.ExperimentControl;
using TorleTo.Interop.PI;
using TorleTo.SupportServices;
using TorleTo.SupportServices.Threading;

namespace TorleTo.SensingDevices {
    /// <summary>
    /// Wraps nicely the camera and its associated data.
    /// </summary>
    public class CameraDevice : Camera, IDisposable {

        //----------------------------------------------
        #region Construction
        //----------------------------------------------

        internal CameraDevice( Identification cameraId, SynchronizingDispatcher threadDispatcher ) : base( cameraId, true, threadDispatcher ) {
            // Cleared on every construction so that Open and the model and diagnostics getters
            // start usable; Dispose is the only place that sets it.
            this.disposed_ = false;
            FirmwareDetailStruct[] details;
            // A fresh native wrapper is used because the instance fields are not needed for this
            // one query; a null details array means no firmware entries.
            new NativeMethods().GetFirmwareDetails( cameraId.CameraIDStruc, out details );
            IEnumerable<FirmwareDetail> firmware = details != null
                ? from d in details select new FirmwareDetail( d.name, d.detail )
                : Enumerable.Empty<FirmwareDetail>();
            // Copied into an array so the read-only collection does not depend on a lazy query
            // over the native structs.
            this.firmwareDetails_ = new ReadOnlyCollection<FirmwareDetail>( firmware.ToArray() );
            // Both temp names are fixed once per device, so each call with an empty custom name
            // overwrites the same file rather than creating a new one.
            this.generatedLogFileName_ = this.GetTempFilePathWithExtension( ".txt" );
            this.generatedProtectionFileName_ = this.GetTempFilePathWithExtension( ".txt" );
        }
        /// <summary>
        /// Returns a path in the user temp folder with a new GUID name, so two devices never share
        /// a generated file.
        /// </summary>
        private string GetTempFilePathWithExtension( string extension ) {
            string path = Path.GetTempPath();  //Get the path to the temporary folder 
            string fileName = Guid.NewGuid().ToString() + extension;  //Get a random file name
            return Path.Combine( path, fileName );  // Return the full path
        }
        /// <summary>
        /// Maps the access kind to the single letter written as the first field of each line in a
        /// protection or logging file.
        /// </summary>
        private char ConvertAccess( RegisterAccess access ) {
            switch( access ) {
                case RegisterAccess.All:
                    return 'a';
                case RegisterAccess.Read:
                    return 'r';
                case RegisterAccess.Write:
                    return 'w';
                default:
                    // Any value outside All, Read and Write stops the file write partway, leaving
                    // a partly written file behind.
                    throw new ArgumentException( "Unsupported access type" );
            }
        }
        private InteropCamera interopCamera = new InteropCamera();
        private InteropInternalAccess internalAccess = new InteropInternalAccess();
        private InteropCameraParameterSetting interopSetting_ = new InteropCameraParameterSetting();

        private readonly ReadOnlyCollection<FirmwareDetail> firmwareDetails_;

        #endregion Construction


        //----------------------------------------------
        #region Properties
        //----------------------------------------------

        /// <summary>
        /// Gets the firmware details of this camera.
        /// </summary>
        /// <value>A read-only collection of all the firmware details for this camera.</value>
        public ReadOnlyCollection<FirmwareDetail> FirmwareDetails {
            get { return this.firmwareDetails_; }
        }

        #endregion Properties


        //----------------------------------------------
        #region DifferentFeaturesAvailable
        //----------------------------------------------

        readonly object featuresLock_ = new object();

        /// <summary>
        /// Gets whether features of ICCD Camera that are different from the PI
        /// Spec camera are available.  All of these features must still be enabled
        /// to be used; this indicates only that they are available on the camera
        /// but still in a "disabled" state.
        /// </summary>
        /// <remarks>
        /// This method is thread-safe.  This method is owned by <see cref="ThreadRank.User"/>.
        /// This method signals the <see cref="DifferentFeaturesAvailableChanged"/> event if
        /// the status has changed.
        /// </remarks>
        /// <value>
        /// <see langword="true"/> if any features of ICCD Camera that are different from the PI Spec camera
        /// are available on this camera (regardless of whether any of these features are
        /// currently enabled); otherwise, <see langword="false"/>.
        /// </value>
        public bool DifferentFeaturesAvailable {
            // Locked so the caller sees the value as it stands before or after a shutter update,
            // never one taken partway through.
            get {
                lock ( featuresLock_ ) {
                    return differentFeaturesAvailable_;
                }
            }
        }


        /// <summary>
        /// Raised when the value of the <see cref="DifferentFeaturesAvailable" /> property changes.
        /// </summary>
        /// <remarks>
        /// If this event is raised in reaction to another event, this event should be raised
        /// <b>after</b> the other event.
        /// </remarks>
        public event EventHandler<PropertyChangedEventArgs<bool>> DifferentFeaturesAvailableChanged;

        bool differentFeaturesAvailable_;

        /// <summary>
        /// Records the shutter connection state at open time as the baseline. Later changes are
        /// compared against this baseline, so this must run once per open, before any change is
        /// handled.
        /// </summary>
        private void InitializeDifferentFeaturesAvailable() {
            lock( featuresLock_ ) {
                var internalShutterStatus = ShutterTiming.InternalShutterStatus;
                if( internalShutterStatus != null ) {
                    // Opened and current start equal, so features are reported unavailable until a
                    // shutter's connection state moves away from its open-time value.
                    openedInternalShutterConnected_ = currentInternalShutterConnected_
                        = internalShutterStatus.Value != ShutterStatus.NotConnected;
                    // Subscribes inside the lock so a change raised right away waits for the
                    // baseline to be stored before it is compared.
                    internalShutterStatus.TypedValueChangedExtrinsically
                        += this.OnShutterStatusValueChangedExtrinsically;
                }
                var externalShutterStatus = ShutterTiming.ExternalShutterStatus;
                if( externalShutterStatus != null ) {
                    openedExternalShutterConnected_ = currentExternalShutterConnected_
                        = externalShutterStatus.Value != ShutterStatus.NotConnected;
                    externalShutterStatus.TypedValueChangedExtrinsically
                        += this.OnShutterStatusValueChangedExtrinsically;
                }
            }
        }

        /// <summary>
        /// Null means the shutter has no status parameter or the camera is closed; two nulls
        /// compare equal, so that shutter never makes features available.
        /// </summary>
        bool? openedInternalShutterConnected_, currentInternalShutterConnected_;
        bool? openedExternalShutterConnected_, currentExternalShutterConnected_;

        /// <summary>
        /// Called when a shutter status changes extrinsically.
        /// </summary>
        private void UpdateDifferentFeaturesAvailable( ShutterStatus? internalShutterStatus, ShutterStatus? externalShutterStatus ) {
            // Gets the baseline, current state and flag under the lock, then raises the event
            // outside it so a handler can read the property without deadlock.
            bool newValue;
            EventHandler<PropertyChangedEventArgs<bool>> localEvent;
            lock( featuresLock_ ) {
                // Only the shutter that changed is passed in; a null argument leaves that
                // shutter's last known state as it was.
                if( internalShutterStatus.HasValue ) {
                    currentInternalShutterConnected_
                        = internalShutterStatus != ShutterStatus.NotConnected;
                }
                if( externalShutterStatus.HasValue ) {
                    currentExternalShutterConnected_
                        = externalShutterStatus != ShutterStatus.NotConnected;
                }
                // True while either shutter's connection state differs from its state at open.
                // Example: internal was NotConnected at open and is now connected, so this
                // is true even if external is unchanged.
                newValue = currentInternalShutterConnected_ != openedInternalShutterConnected_
                    || currentExternalShutterConnected_ != openedExternalShutterConnected_
                    ;
                bool valueChanged = newValue != differentFeaturesAvailable_;
                differentFeaturesAvailable_ = newValue;
                // The event fires only on a real transition, not on every shutter update.
                if( !valueChanged ) return;
                // The delegate is copied inside the lock so that a handler removed concurrently is
                // not called after removal on another thread.
                localEvent = DifferentFeaturesAvailableChanged;
            }
            if( localEvent != null )
                localEvent( this, new PropertyChangedEventArgs<bool>( newValue ) );
        }

        /// <summary>
        /// Runs on close: unsubscribes both shutters, resets every state to null and forces the
        /// flag to false. It raises the event once, and only if the flag was true.
        /// </summary>
        private void ClearDifferentFeaturesAvailable() {
            bool oldValue;
            lock( featuresLock_ ) {
                var internalShutterStatus = ShutterTiming.InternalShutterStatus;
                if( internalShutterStatus != null ) {
                    // Reset before unsubscribing, so the next Open takes a fresh baseline instead
                    // of comparing against stale states.
                    openedInternalShutterConnected_ = currentInternalShutterConnected_ = null;
                    internalShutterStatus.TypedValueChangedExtrinsically
                        -= this.OnShutterStatusValueChangedExtrinsically;
                }
                var externalShutterStatus = ShutterTiming.ExternalShutterStatus;
                if( externalShutterStatus != null ) {
                    openedExternalShutterConnected_ = currentExternalShutterConnected_ = null;
                    externalShutterStatus.TypedValueChangedExtrinsically
                        -= this.OnShutterStatusValueChangedExtrinsically;
                }
                oldValue = differentFeaturesAvailable_;
                differentFeaturesAvailable_ = false;
            }
            if( oldValue ) {
                var localEvent = DifferentFeaturesAvailableChanged;
                if( localEvent != null )
                    localEvent( this, new PropertyChangedEventArgs<bool>( false ) );
            }
        }

        private void OnShutterStatusValueChangedExtrinsically( object sender, PropertyChangedEventArgs<ShutterStatus> e ) {
            ShutterStatus? internalShutterStatus = null;
            ShutterStatus? externalShutterStatus = null;
            // Reference equality tells which shutter raised the change; a sender that is neither
            // one throws.
            if( sender == ShutterTiming.InternalShutterStatus )
                internalShutterStatus = e.Value;
            else if( sender == ShutterTiming.ExternalShutterStatus )
                externalShutterStatus = e.Value;
            else
                throw new NotSupportedException();
            UpdateDifferentFeaturesAvailable( internalShutterStatus, externalShutterStatus );
        }

        #endregion DifferentFeaturesAvailable


        //----------------------------------------------
        #region Diagnostics / Pixel Defect Map
        //----------------------------------------------

        private PixelDefectMap pixelDefectMap_;
        private ReadOnlyCollection<Diagnostic> diagnostics_;
        private string generatedLogFileName_;
        private string generatedProtectionFileName_;

        /// <summary>
        /// Gets the pixel defect map for this camera.
        /// </summary>
        public PixelDefectMap PixelDefectMap {
            get {
                // After Dispose the getters for the defect map, diagnostics and model throw, even
                // though the fields still hold their values.
                if( disposed_ ) throw new ObjectDisposedException( GetType().ToString() );
                return pixelDefectMap_;
            }
        }

        /// <summary>
        /// Gets the diagnostic overrides for this camera.  If the number of overrides reported
        /// by the camera is 0, this may be <see langword="null"/>.
        /// </summary>
        public ReadOnlyCollection<Diagnostic> Diagnostics {
            get {
                if( disposed_ ) throw new ObjectDisposedException( GetType().ToString() );
                // Read from the camera lazily on first access and cached until the object goes
                // away; a later ResetCamera does not refresh it.
                if( diagnostics_ == null ) {
                    diagnostics_ = new ReadOnlyCollection<Diagnostic>( Diagnostic.GetDiagnostics( this ) );
                }
                return diagnostics_;
            }
        }

        #endregion Diagnostics / Pixel Defect Map


        //----------------------------------------------
        #region IsFaulted
        //----------------------------------------------

        /// <summary>
        /// Gets whether this camera is faulted.  If this camera
        /// is faulted, it should no longer be used.  The most
        /// likely solution if the camera is faulted is to close
        /// and reopen the camera.
        /// </summary>
        /// <remarks>
        /// This method will return <see langword="false"/> if the camera
        /// is not open.
        /// </remarks>
        public bool IsFaulted {
            get {
                // A closed camera has no valid handle, so it reports false instead of asking the
                // native layer.
                if( !this.IsOpen ) return false;
                int retVal = 0;
                PicamError ret = interopCamera.IsCameraFaulted( this.Handle, out retVal );
                if( ret != PicamError.None )
                    handleError( "IsCameraFaulted Failed", ret );
                return retVal != 0;
            }
        }

        #endregion IsFaulted


        //----------------------------------------------
        #region Open() / Close() methods
        //----------------------------------------------
        public bool Open() {
            bool isOpen = false;
            // Reopening after Dispose is allowed: the disposed flag is cleared before any open
            // attempt.
            this.disposed_ = false;
            isOpen = OpenCamera();
            if( isOpen ) {
                long modelHandle;
                // The model settings, the shutter baseline and the defect map all need a live
                // handle, so they are set up only after a successful open, and in this order.
                interopCamera.GetModelHwnd( this.Handle, out modelHandle );
                Model.InitializeCameraSettingsAs( modelHandle );
                InitializeDifferentFeaturesAvailable();
                // The shutter tracking is set up before the defect map read, so if that read
                // throws, the subscriptions are already in place.
                pixelDefectMap_ = ReadDefectMap();
            }
            return isOpen;
        }

        /// <summary>
        /// Reads the pixel defect map from the camera.
        /// </summary>
        private PixelDefectMap ReadDefectMap() {
            // Each defect list may come back null from the native side, and a null list becomes an
            // empty sequence. Example: a map with 3 point defects and no row or column defects
            // yields empty row and column lists.
            PixelDefectMapStruct rawMap;
            var interopCamera = new NativeMethods();
            PicamError ret = interopCamera.GetPixelDefectMap( this.Handle, out rawMap );
            if( ret != PicamError.None ) handleError( "InteropCamera.GetPixelDefectMap - failed", ret );

            IEnumerable<ColumnDefect> columnDefects = Enumerable.Empty<ColumnDefect>();
            if( rawMap.columnDefects != null ) {
                var cdefs = new ColumnDefect[rawMap.columnDefects.Length];
                for( int i = 0; i < cdefs.Length; ++i )
                    cdefs[i] = new ColumnDefect( rawMap.columnDefects[ i ].start.x, rawMap.columnDefects[ i ].start.y, rawMap.columnDefects[ i ].height );
                columnDefects = cdefs;
            }
            IEnumerable<RowDefect> rowDefects = Enumerable.Empty<RowDefect>();
            if( rawMap.rowDefects != null ) {
                var rdefs = new RowDefect[rawMap.rowDefects.Length];
                for( int i = 0; i < rdefs.Length; ++i )
                    rdefs[i] = new RowDefect( rawMap.rowDefects[ i ].start.x, rawMap.rowDefects[ i ].start.y, rawMap.rowDefects[ i ].width );
                rowDefects = rdefs;
            }
            IEnumerable<PointDefect> pointDefects = Enumerable.Empty<PointDefect>();
            if( rawMap.pointDefects != null ) {
                var pdefs = new PointDefect[rawMap.pointDefects.Length];
                for( int i = 0; i < pdefs.Length; ++i )                    
                    pdefs[ i ] = new PointDefect( rawMap.pointDefects[ i ].x, rawMap.pointDefects[ i ].y );
                pointDefects = pdefs;
            }
            return new PixelDefectMap( columnDefects, rowDefects, pointDefects );
        }

        public bool Close() {
            // Closing an already closed camera succeeds at once and does not touch the model
            // settings or the shutter state.
            if( !this.IsOpen )
                return true;
            Debug.WriteLine( string.Format( "Close CameraDevice, Handle {0}", this.Handle ) );

            bool isClosed = false;
            // Shutter subscriptions and model settings are torn down while the handle is still
            // valid, before the camera itself is closed.
            ClearDifferentFeaturesAvailable();
            Model.CloseModelCameraSettings();
            isClosed = CloseCamera();
            return isClosed;
        }

        #endregion // Close() methods

        #region Model
        private CameraModel model_;

        /// <summary>
        /// Gets the model of the connected camera.
        /// </summary>
        public CameraModel Model {
            get {
                if( disposed_ )
                    throw new ObjectDisposedException( GetType().ToString() );
                return model_;
            }
            internal set {
                // Set-once rule: a second assignment throws, and so does null.
                if( model_ != null )
                    throw new InvalidOperationException( "Cannot set the model more than once." );
                if( value == null )
                    throw new ArgumentNullException( "value" );
                model_ = value;
            }
        }
        #endregion
        #region public methods
        /// <summary>
        /// Restore(Reset) Parameters to factory default
        /// </summary>
        public void RestoreToDefault() {
            PicamError ret = interopSetting_.RestoreParametersToDefault( this.Handle );
            if( ret != PicamError.None )
                handleError( "RestoreToDefault Failed", ret );

        }

        public bool IsAddressable {
            get {
                int isAddressable;
                PicamError ret = internalAccess.IsAddressable(this.Handle, out isAddressable );
                if( ret != PicamError.None )
                    handleError( "IsAddressable Failed", ret );
                // Any non-zero native result counts as addressable.
                return !( isAddressable == 0 );
            }
        }

        [CLSCompliant( false )]
        public uint ReadRegister( uint address ) {
            uint value;
            PicamError ret = internalAccess.ReadRegister( this.Handle, address, out value );
            if( ret != PicamError.None )
                handleError( "ReadRegister Failed", ret );
            return value;
        }

        [CLSCompliant( false )]
        public void WriteRegister( uint address, uint value ) {
            PicamError ret = internalAccess.WriteRegister( this.Handle, address, value );
            if( ret != PicamError.None )
                handleError( "WriteRegister Failed", ret );
        }

        [CLSCompliant( false )]
        public void ReadNvram( NvramSection section, uint offset, ref byte[] buffer, int count ) {
            PicamError ret = internalAccess.ReadNVRAM( this.Handle, (InteropNvramSection)section, offset, ref buffer, count );
            if( ret != PicamError.None )
                handleError( "ReadNvram Failed", ret );
        }

        [CLSCompliant( false )]
        public void WriteNvram( NvramSection section, uint offset, byte[] buffer, int count ) {
            PicamError ret = internalAccess.WriteNVRAM( this.Handle, (InteropNvramSection)section, offset, buffer, count );
            if( ret != PicamError.None ) {
                // A failing write never raises NvramUpdated; the handler is expected to throw, and
                // the return stops the event either way.
                handleError( "WriteNvram Failed", ret );
                return;
            }
            // Because SDK does not call back, we generate an event here.
            // Do NOT do more than the minimum in an event handler...
            var nvramUpdated = NvramUpdated;
            if( nvramUpdated != null )
                nvramUpdated( this, new NvramUpdatedEventArgs( section, offset, buffer, count ) );
        }



        [CLSCompliant( false )]
        public void ReadRam( uint address, ref byte[] buffer, int count ) {
            PicamError ret = internalAccess.ReadRam( this.Handle, address, ref buffer, count );
            if( ret != PicamError.None )
                handleError( "ReadRam Failed", ret );
        }

        [CLSCompliant( false )]
        public void WriteRam( uint address, byte[] buffer, int count ) {
            PicamError ret = internalAccess.WriteRam( this.Handle, address, buffer, count );
            if( ret != PicamError.None )
                handleError( "WriteRam Failed", ret );
        }

        /// <summary>
        /// Occurs when an NVRAM write access has completed.
        /// </summary>
        /// <remarks>
        /// Note that this event is owned by <see cref="ThreadRank.User"/> and may
        /// be raised during an <see cref="LibraryCall"/> as well.
        /// </remarks>
        public event EventHandler<NvramUpdatedEventArgs> NvramUpdated;

        /// <summary>
        /// Reset camera via firmware command
        /// </summary>
        public void ResetCamera() {
            PicamError ret = internalAccess.ResetCamera(this.Handle);
            if( ret != PicamError.None )
                handleError( "ResetCamera Failed", ret );
            // The defect map is read again after a reset because the reset may change it; the
            // diagnostics cache is not refreshed.
            pixelDefectMap_ = ReadDefectMap();
        }

        public int CameraPlatform {
            get {
                int retVal = 0;
                PicamError ret = internalAccess.GetCameraPlatform( this.Handle, out retVal );
                if( ret != PicamError.None )
                    handleError( "GetCameraPlatform Failed", ret );
                return retVal;
            }
        }

        public int LightSensingType {
            get {
                int retVal = 0;
                PicamError ret = internalAccess.GetLightSensingType( this.Handle, out retVal );
                if( ret != PicamError.None )
                    handleError( "GetLightSensingType Failed", ret );
                return retVal;
            }
        }

        public bool CanEraseResidual {
            get {
                int retVal = 0;
                PicamError ret = internalAccess.CanEraseResidual( this.Handle, out retVal );
                if( ret != PicamError.None )
                    handleError( "CanEraseResidual Failed", ret );
                // Any non-zero native result means residual erase is supported.
                if( retVal == 0 )
                    return false;
                return true;
            }
        }

        /// <summary>
        /// like pressing the erase residual button on camera Erase FPGA accumulations
        /// </summary>
        public void EraseResidual() {

            PicamError ret = internalAccess.EraseResidual( this.Handle );
            if( ret != PicamError.None )
                handleError( "EraseResidual Failed", ret );
        }
        #endregion

        #region register protection
        /// <summary>
        /// Find a total register protection file name with full path.
        /// This information can be used to save file that made by users.
        /// ProtectRegisters( CameraDeviceRegisterRange )
        /// </summary>
        public string FindTotalRegisterProtectionFileName() {
            string name;
            PicamError ret = internalAccess.FindTotalRegisterProtectionFilePath( this.Handle, out name );
            if( ret != PicamError.None )
                handleError( "FindTotalRegisterProtectionFileName Failed",ret );
            return name;
        }

        /// <summary>
        /// Activates register protection using a custom list of registers (CameraDeviceRegisterRange)
        /// </summary>
        public void ProtectRegisters( List<CameraDeviceRegisterRange> range, string customProtectionFileName ) {
            // Null is rejected, while an empty name selects the generated temp file.
            if( customProtectionFileName == null )
                throw new ArgumentNullException( "customProtectionFileName can not be null" );
            // An empty range list calls the native routine with an empty path and writes no file;
            // any parse-error path it reports is still turned into an exception.
            if( range.Count == 0 ) {
                string errString;
                ProtectRegisters( string.Empty, out errString );
                return;
            }
            string fileName =(customProtectionFileName == string.Empty)?generatedProtectionFileName_
                :customProtectionFileName;

            // Each line holds the access letter and a hex address range. Non-write entries also
            // get the value for reads. Example: Read, 0x10 to 0x1F, value 0 gives "r 0x10-0x1F
            // 0x0".
            using( StreamWriter tempFile = new StreamWriter( fileName ) ) {
                foreach( CameraDeviceRegisterRange temp in range ) {
                    if( temp.Access != RegisterAccess.Write ) 
                         tempFile.WriteLine( string.Format( "{0} 0x{1:X}-0x{2:X} 0x{3:X}", ConvertAccess( temp.Access ), temp.StartAddress, temp.EndAddress, temp.ValueForRead ) );
                    else
                        tempFile.WriteLine( string.Format( "{0} 0x{1:X}-0x{2:X}", ConvertAccess( temp.Access ), temp.StartAddress, temp.EndAddress ) );
                }
            }
            string parseError;
            // The file is closed by the using block before the native call reads it.
            ProtectRegisters( fileName, out parseError );
        }

        /// <summary>
        /// Activates register protection using a supplied protection file check detail in User_Manual.pdf 
        /// and ngc_sdk_users_manual.pdf
        /// </summary>
        void  ProtectRegisters( string input_file_path, out string parse_errors_file_path ) {
            // The parse-error file is checked before the return code, so when a path comes back
            // the caller gets the file detail, not a generic error.
            PicamError ret = internalAccess.ProtectRegisters( this.Handle, input_file_path, out parse_errors_file_path );
            if( !string.IsNullOrEmpty( parse_errors_file_path ) ) {
                throw new FileErrorDetailsException( String.Format( "ProtectRegisters failed using: {0}", input_file_path ), parse_errors_file_path );
            }
            if( ret != PicamError.None )
                handleError( "ProtectRegisters Failed", ret );
        }

        #endregion

        /// <summary>
        /// Begins camera register logging using a custom list of registers (CameraDeviceRegisterRange)
        /// </summary>
        public string LogRegisters( List<CameraDeviceRegisterRange> range, string customLogFileName ) {
            // Same rules as ProtectRegisters: null throws, an empty name uses the generated temp
            // file, and an empty range list writes no file.
            if( customLogFileName == null)
                throw new ArgumentNullException( "customLogFileName can not be null" );
            if( range.Count==0)
                return LogRegisters( string.Empty );
            string fileName =(customLogFileName == string.Empty)?generatedLogFileName_
                :customLogFileName;
            using( StreamWriter tempFile = new StreamWriter( fileName ) ) {
                foreach( CameraDeviceRegisterRange temp in range ) {
                    // Log lines never carry a read value; even Read entries use only "letter
                    // start-end".
                    tempFile.WriteLine( string.Format ( "{0} 0x{1:X}-0x{2:X}",ConvertAccess( temp.Access ), temp.StartAddress, temp.EndAddress ));
                }
            }

            return LogRegisters( fileName);
        }

        /// <summary>
        /// Begins camera register logging using a supplied register logging file check detail in User_Manual.pdf 
        /// and ngc_sdk_users_manual.pdf
        /// </summary>
        string LogRegisters( string input_file_path ) {
            string log_file_path;
            string parse_errors_file_path;
            PicamError ret = internalAccess.LogRegisters( this.Handle, input_file_path,out parse_errors_file_path, out log_file_path );

            // A parse-error path takes precedence over the return code, as in ProtectRegisters.
            if(!string.IsNullOrEmpty(parse_errors_file_path )) {
                throw new FileErrorDetailsException(String.Format( "LogRegisters failed using: {0}", input_file_path ), parse_errors_file_path );
            }
            if( ret != PicamError.None )
                handleError( "LogRegisters Failed", ret );
            // The path of the log file produced by the native side, not the input file.
            return log_file_path;
        }

        public void FlushRegisterLog() {
            PicamError ret = internalAccess.FlushRegisterLog( this.Handle );
            if( ret != PicamError.None )
                handleError( "FlushRegisterLog Failed", ret );           
        }

        public RegisterLogType RegisterLogType {
            set {
                PicamError ret = internalAccess.SetRegisterLogType( this.Handle, (InteropRegisterLogType)value );
                if( ret != PicamError.None )
                    handleError( "SetRegisterLogType Failed", ret );
            }
            get {
                InteropRegisterLogType retVal;
                PicamError ret = internalAccess.GetRegisterLogType( this.Handle, out retVal );
                if( ret != PicamError.None )
                    handleError( "GetRegisterLogType Failed", ret );
                return (RegisterLogType)retVal;
            }
        }

        #region IDisposable interface methods
        /// <summary>
        /// Perform cleanup of managed and unmanaged resources.
        /// </summary>
        void IDisposable.Dispose() {

            // A device that was never opened or is already closed returns early and is not marked
            // disposed, so its getters keep working.
            if( !this.IsOpen )
                return;
            // Close runs only on the first Dispose of an open camera; the disposed flag is then
            // set so the getters throw.
            if( !this.disposed_ ) 
                this.Close();
            this.disposed_ = true;

        }
        #endregion
    }
}
