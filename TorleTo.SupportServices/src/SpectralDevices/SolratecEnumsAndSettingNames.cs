/*
 * Defines the enumerations for spectrometer hardware states and the dotted string keys that name
 * device settings, grouped into static classes by device prefix. Each enum reserves 0 as a hidden
 * UninitializedEnum member, so a field that was never set, or a cast from 0, differs from every
 * real choice. Member values are assigned explicitly and several are out of listing order, so a
 * value's meaning comes from its number, not its position. The key classes hold only C# constants,
 * and the compiler copies those into every assembly built against them, so a changed key reaches
 * those assemblies only when they are rebuilt.
 */
namespace TorleTo.SpectralDevices {
    
    /// <summary>
    /// None is 6, the highest value, even though it is listed first.
    /// </summary>
    public enum CalibrationLightSource {
        
        /// <summary>
        /// default(CalibrationLightSource) and any new field of this type hold 0, which lands here
        /// rather than on None. The Never browsable state only hides the member from editor
        /// completion; it can still be named, assigned and compared.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        UninitializedEnum = 0,
        
        None = 6,
        
        /// <summary>
        /// PIMercury and PINeAr take the odd values 1 and 3, while Mercury and Neon take 2 and 4,
        /// so sorting by value interleaves the two pairs.
        /// </summary>
        PIMercury = 1,
        
        PINeAr = 3,
        
        Mercury = 2,
        
        Neon = 4,
        
        /// <summary>
        /// SecondaryEmissionFile at 5 is the largest real source below None, so the next free value
        /// is 7, since None already holds 6.
        /// </summary>
        SecondaryEmissionFile = 5,
    }
    
    /// <summary>
    /// The models run consecutively from 1 to 5 in listing order, with 0 reserved as in every enum
    /// here.
    /// </summary>
    public enum CalibrationMonochromatorModel {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        UninitializedEnum = 0,
        
        LS785 = 1,
        
        SP2150 = 2,
        
        SP2300 = 3,
        
        SP2500 = 4,
        
        SP2750 = 5,
    }
    
    /// <summary>
    /// These keys have no prefix. SpectrometerSettingNames repeats them with "Spectrometer." in
    /// front, so a change here has to be matched there.
    /// </summary>
    public static class FilterWheelSettingNames {
        
        /// <summary>
        /// This differs from FilterNames only by the trailing s, so mixing up the two still yields
        /// a valid-looking key that names a different setting.
        /// </summary>
        public const string FilterName = "FilterWheel.Filter.Name";
        
        public const string FilterNames = "FilterWheel.Filter.Names";
        
        public const string FilterNumber = "FilterWheel.Filter.Number";
    }
    
    /// <summary>
    /// Only two real states exist, so a test that compares only against Faulted lets an unset 0
    /// through as well as Functional.
    /// </summary>
    public enum GratingStatus {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        UninitializedEnum = 0,
        
        Functional = 1,
        
        Faulted = 2,
    }
    
    /// <summary>
    /// Keys are dotted paths in the form device, group, property.
    /// </summary>
    public static class IntensityCalibrationLampSettingNames {
        
        /// <summary>
        /// Age and LifeExpectancy share the Lifetime group, so a prefix match on
        /// "IntensityCalibrationLamp.Lifetime." finds both of them and neither LightSource key.
        /// </summary>
        public const string LifetimeAge = "IntensityCalibrationLamp.Lifetime.Age";
        
        public const string LifetimeLifeExpectancy = "IntensityCalibrationLamp.Lifetime.LifeExpectancy";
        
        public const string LightSourceEnabled = "IntensityCalibrationLamp.LightSource.Enabled";
        
        public const string LightSourceStabilized = "IntensityCalibrationLamp.LightSource.Stabilized";
    }
    
    /// <summary>
    /// Exit values are swapped against the listing: FrontExit is 4 and SideExit is 5.
    /// </summary>
    public enum OpticalPortLocation {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        UninitializedEnum = 0,
        
        /// <summary>
        /// None is 1 here, while CalibrationLightSource gives None 6, so None has no shared number
        /// across these enums.
        /// </summary>
        None = 1,
        
        SideEntrance = 2,
        
        FrontEntrance = 3,
        
        SideExit = 5,
        
        FrontExit = 4,

        /// <summary>
        /// Left through ExitSlitAssembly continue the sequence from 6 to 9, after the entrance and
        /// exit values fill 2 to 5.
        /// </summary>
        Left = 6,

        Right = 7,

        EntranceSlitAssembly = 8,

        ExitSlitAssembly = 9,
    }
    
    public enum OpticalPortShutterStatus {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        UninitializedEnum = 0,
        
        /// <summary>
        /// NotConnected is 1 and Connected is 2, so an unset 0 counts as neither.
        /// </summary>
        NotConnected = 1,
        
        Connected = 2,
    }
    
    /// <summary>
    /// VincentDSS10 is 4 and ProntorMagnetic0 is 3, out of listing order.
    /// </summary>
    public enum OpticalPortShutterType {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        UninitializedEnum = 0,
        
        /// <summary>
        /// None is 1, so the three named shutter types hold the values 2 to 4.
        /// </summary>
        None = 1,
        
        VincentCS25 = 2,
        
        VincentDSS10 = 4,
        
        ProntorMagnetic0 = 3,
    }
    
    /// <summary>
    /// This is not a flags enum, so the combined kinds 8 and 9 are values of their own. For
    /// example, ManualSlit | FiberAdapter is 2 | 6 = 6, which is FiberAdapter, not 8.
    /// </summary>
    public enum OpticalPortType {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        UninitializedEnum = 0,
        
        OpenSpace = 1,
        
        ManualSlit = 2,
        
        FixedWidthSlit = 3,
        
        FocalPlane = 4,
        
        ContinuouslyMotorizedSlit = 5,
        
        FiberAdapter = 6,
        
        DiscretelyMotorizedSlit = 7,
        
        /// <summary>
        /// This member is hidden from completion like UninitializedEnum, yet it is still a valid
        /// value that can be assigned or parsed by name. A switch over this enum therefore still
        /// has to handle 8 and 9.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        ManualSlitAndFiberAdapter = 8,
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        ContinuouslyMotorizedSlitAndFiberAdapter = 9,
    }
    
    public enum ShutterAccessoryTimingMode {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        UninitializedEnum = 0,
        
        /// <summary>
        /// The modes run 1 to 3, and 0 is left for the unset case.
        /// </summary>
        Automatic = 1,
        
        AlwaysClosed = 2,
        
        AlwaysOpen = 3,
    }
    
    /// <summary>
    /// Every key starts with "Spectrometer.". The optical port keys follow Direction.Side.Property,
    /// with Direction being Entrance or Exit and Side being Front or Side.
    /// </summary>
    public static class SpectrometerSettingNames {
        
        /// <summary>
        /// The CalibrationInformation keys are three segments deep. The optical port keys run from
        /// four segments for Selected to six for the Shutter keys.
        /// </summary>
        public const string CalibrationInformationDetectorAngle = "Spectrometer.CalibrationInformation.DetectorAngle";
        
        public const string CalibrationInformationFocalLength = "Spectrometer.CalibrationInformation.FocalLength";
        
        public const string CalibrationInformationInclusionAngle = "Spectrometer.CalibrationInformation.InclusionAngle";
        
        /// <summary>
        /// This equals the matching FilterWheelSettingNames key with "Spectrometer." in front. The
        /// two are distinct strings, so a lookup by one never finds an entry stored under the
        /// other.
        /// </summary>
        public const string FilterWheelFilterName = "Spectrometer.FilterWheel.Filter.Name";
        
        public const string FilterWheelFilterNames = "Spectrometer.FilterWheel.Filter.Names";
        
        public const string FilterWheelFilterNumber = "Spectrometer.FilterWheel.Filter.Number";
        
        public const string GratingCenterWavelength = "Spectrometer.Grating.CenterWavelength";
        
        public const string GratingSelected = "Spectrometer.Grating.Selected";
        
        public const string GratingStatus = "Spectrometer.Grating.Status";
        
        public const string GratingTurret = "Spectrometer.Grating.Turret";
        
        public const string MicrometersFocusing = "Spectrometer.Micrometers.Focusing";
        
        public const string MicrometersGrating = "Spectrometer.Micrometers.Grating";
        
        /// <summary>
        /// Shutter.Status and Shutter.Type form a Shutter subgroup, so the prefix
        /// "Spectrometer.OpticalPort.Entrance.Front.Shutter." matches both of them. The V1 forms
        /// below do not match that prefix, because they have no dot after Shutter.
        /// </summary>
        public const string OpticalPortEntranceFrontShutterStatus = "Spectrometer.OpticalPort.Entrance.Front.Shutter.Status";
        
        public const string OpticalPortEntranceFrontShutterType = "Spectrometer.OpticalPort.Entrance.Front.Shutter.Type";
        
        public const string OpticalPortEntranceFrontType = "Spectrometer.OpticalPort.Entrance.Front.Type";
        
        public const string OpticalPortEntranceFrontWidth = "Spectrometer.OpticalPort.Entrance.Front.Width";
        
        /// <summary>
        /// Selected sits one level above Front and Side, so there is one selected-entrance key
        /// rather than one for each side. The Exit group has the same shape.
        /// </summary>
        public const string OpticalPortEntranceSelected = "Spectrometer.OpticalPort.Entrance.Selected";
        
        public const string OpticalPortEntranceSideShutterStatus = "Spectrometer.OpticalPort.Entrance.Side.Shutter.Status";
        
        public const string OpticalPortEntranceSideShutterType = "Spectrometer.OpticalPort.Entrance.Side.Shutter.Type";
        
        public const string OpticalPortEntranceSideType = "Spectrometer.OpticalPort.Entrance.Side.Type";
        
        public const string OpticalPortEntranceSideWidth = "Spectrometer.OpticalPort.Entrance.Side.Width";
        
        public const string OpticalPortExitFrontShutterStatus = "Spectrometer.OpticalPort.Exit.Front.Shutter.Status";
        
        public const string OpticalPortExitFrontShutterType = "Spectrometer.OpticalPort.Exit.Front.Shutter.Type";
        
        public const string OpticalPortExitFrontType = "Spectrometer.OpticalPort.Exit.Front.Type";
        
        public const string OpticalPortExitFrontWidth = "Spectrometer.OpticalPort.Exit.Front.Width";
        
        public const string OpticalPortExitSelected = "Spectrometer.OpticalPort.Exit.Selected";
        
        public const string OpticalPortExitSideShutterStatus = "Spectrometer.OpticalPort.Exit.Side.Shutter.Status";
        
        public const string OpticalPortExitSideShutterType = "Spectrometer.OpticalPort.Exit.Side.Shutter.Type";
        
        public const string OpticalPortExitSideType = "Spectrometer.OpticalPort.Exit.Side.Type";
        
        public const string OpticalPortExitSideWidth = "Spectrometer.OpticalPort.Exit.Side.Width";
        
        /// <summary>
        /// TimingMode is the only shutter key outside the OpticalPort group, and it is not split by
        /// entrance or exit.
        /// </summary>
        public const string ShutterTimingMode = "Spectrometer.Shutter.TimingMode";
        
        /// <summary>
        /// V1 keys spell the last part as the single segment "ShutterStatus" or "ShutterType"
        /// instead of "Shutter.Status" or "Shutter.Type". The two forms are different strings and
        /// never match.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.ObsoleteAttribute("Use OpticalPortEntranceFrontShutterStatus instead.")]
        public const string OpticalPortEntranceFrontShutterStatusV1 = "Spectrometer.OpticalPort.Entrance.Front.ShutterStatus";
        
        /// <summary>
        /// Referencing any of these V1 constants compiles with a warning carrying the attribute's
        /// message, not an error, since no error flag is passed to the attribute.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.ObsoleteAttribute("Use OpticalPortEntranceFrontShutterType instead.")]
        public const string OpticalPortEntranceFrontShutterTypeV1 = "Spectrometer.OpticalPort.Entrance.Front.ShutterType";
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.ObsoleteAttribute("Use OpticalPortEntranceSideShutterStatus instead.")]
        public const string OpticalPortEntranceSideShutterStatusV1 = "Spectrometer.OpticalPort.Entrance.Side.ShutterStatus";
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.ObsoleteAttribute("Use OpticalPortEntranceSideShutterType instead.")]
        public const string OpticalPortEntranceSideShutterTypeV1 = "Spectrometer.OpticalPort.Entrance.Side.ShutterType";
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.ObsoleteAttribute("Use OpticalPortExitFrontShutterStatus instead.")]
        public const string OpticalPortExitFrontShutterStatusV1 = "Spectrometer.OpticalPort.Exit.Front.ShutterStatus";
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.ObsoleteAttribute("Use OpticalPortExitFrontShutterType instead.")]
        public const string OpticalPortExitFrontShutterTypeV1 = "Spectrometer.OpticalPort.Exit.Front.ShutterType";
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.ObsoleteAttribute("Use OpticalPortExitSideShutterStatus instead.")]
        public const string OpticalPortExitSideShutterStatusV1 = "Spectrometer.OpticalPort.Exit.Side.ShutterStatus";
        
        /// <summary>
        /// The V1 set pairs one to one with the eight Shutter.Status and Shutter.Type keys above,
        /// covering entrance and exit for each of front and side.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.ObsoleteAttribute("Use OpticalPortExitSideShutterType instead.")]
        public const string OpticalPortExitSideShutterTypeV1 = "Spectrometer.OpticalPort.Exit.Side.ShutterType";
    }
    
    /// <summary>
    /// Holds a CalibrationLightSource selection under the WavelengthCalibrationLamp prefix.
    /// </summary>
    public static class WavelengthCalibrationLampSettingNames {
        
        /// <summary>
        /// Only the Selected property exists under LightSource here, while the intensity lamp's
        /// LightSource group holds Enabled and Stabilized instead.
        /// </summary>
        public const string LightSourceSelected = "WavelengthCalibrationLamp.LightSource.Selected";
    }
}
