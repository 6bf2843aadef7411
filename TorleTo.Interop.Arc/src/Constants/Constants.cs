namespace TorleTo.Interop.Arc.Constants
{
    #region ARC_Constants
    /// <summary>
    /// Numeric values follow declaration order from SPNone = 0, so inserting or reordering members
    /// changes the integers exchanged with native code.
    /// </summary>
    public enum MonochromatorType
    {
        SPNone = 0,
        SP150,
        SPx00i,
        SPx004i,
        SP300i,
        SP320i,
        SP500i,
        SP750i,
        SP275,
        SP500,
        SP750,
        VM502,
        VM502i,
        VM504,
        VM504i,
        VM748,
        VM503,
        VM505,
        VM506,
        VM507,
        VM510,
        VM511,
        VM512,
        VM521,
        VM523,
        INS300,
        GIMS551,
        ArcNcl,
        ArcFilter,
        ArcSample,
        ArcUnknown,
        ArcIntel2,
        SpectraHub,
        /// <summary>
        /// Append new models after the last member to keep existing values stable.
        /// </summary>
        SPv6x
    }

    /// <summary>
    /// Implicit values 0 to 2; reordering changes the meaning of stored or exchanged numbers.
    /// </summary>
    public enum DetectorUnit
    {
        RawCounts = 0,
        CountsSec,
        DetectorUnits
    }

    /// <summary>
    /// Codes are grouped in ranges: 0 to 2 general, 1000s instrument, 3000s filter, 5000s
    /// monochromator, 7000s readout and 9000s common. Members without an explicit value count up
    /// from the last explicit one.
    /// </summary>
    public enum ErrorCode
    {
        /// <summary>
        /// This is the code returned to denote there is no error.
        /// </summary>
        NoError = 0,

        /// <summary>
        /// This is the code that gets returned if some feature has not been converted from the ACL version.
        /// </summary>
        NotPorted = 1,

        /// <summary>
        /// This is the code that gets returned if some feature does not exist on the currently controlled monochromator.
        /// </summary>
        NotSupportedOnThisModel = 2,

        //ARC_Instrument Errors
        /// <summary>
        /// This is the code that gets returned if there is a low level communications problem for ARC instruments. 
        /// Other information returned to the user determines the exact nature of the error.
        /// </summary>
        LowLevelCom = 1000,            

        /// <summary>
        /// This is the code that gets returned if a ARC instrument cannot be opened. 
        /// Other information returned to the user determines the exact nature of the error.
        /// </summary>
        FailedToOpen,

        /// <summary>
        /// This is the code that gets returned if an ARC instrument has not been opened.
        /// </summary>
        NotConnected,

        /// <summary>
        /// This is the code that gets returned if a function is passed a NULL pointer and no info is given.
        /// </summary>
        NoInfoToSend,

        /// <summary>
        /// This is the code that gets returned if a low level communication command to a ARC instrument has timed out or failed.
        /// </summary>
        CommandTimeout,

        /// <summary>
        /// This is the code that gets returned if a low level communication command to a ARC instrument has been rejected by the instrument.
        /// </summary>
        CommandRejected,
        
        /// <summary>
        /// This is the code that gets returned if we are unable to identify a connected ARC instrument.
        /// </summary>
        UnableToIdentifyInstrument,
        
        /// <summary>
        /// This is the code that gets returned if the ARC library is unable to create a valid instrument using the given COM port.
        /// </summary>
        ComNotAvail,
        
        /// <summary>
        /// This is the code that gets returned if an invalid enum code is passed to ARC_Instrument library.
        /// </summary>
        InvalidEnum,
        
        /// <summary>
        /// This is the code that gets returned if the ARC library is unable to create a valid instrument using the given serial number.
        /// </summary>
        UnableToFindInstrument,

        //External Filter database errors
        /// <summary>
        /// This is the code that gets returned if there is a filter level error for ARC instruments. 
        /// Other information returned to the user determines the exact nature of the error.
        /// </summary>
        FilterLevel = 3000,
        /// <summary>
        /// This is the code that gets returned if you try to access the filter wheel interface on a ARC instrument that does not have an filter wheel.
        /// </summary>
        NotAFilter,
        
        /// <summary>
        /// This is the code that gets returned if a filter wheel command to a ARC instrument has been rejected by the instrument.
        /// </summary>
        FilterCommandRejected,
        
        /// <summary>
        /// This is the code that gets returned if a filter wheel command to a ARC instrument does not respond correctly to the command.
        /// </summary>
        FilterDataConvert,
        

        //ARC_Monochromator errors
        /// <summary>
        /// This is the code that gets returned if there is a Monochromator level error for ARC instruments. 
        /// Other information returned to the user determines the exact nature of the error.
        /// </summary>
        MonoLevel = 5000,
        
        /// <summary>
        /// This is the code that gets returned if you try to access the monochromator interface on a ARC instrument that does not have an monochromator.
        /// </summary>
        NotAMono,
        
        /// <summary>
        /// This is the code that gets returned if you try to access the monochromator interface on a ARC instrument that does not have an v6 monochromator.
        /// </summary>
        NotAV6Mono,

        /// <summary>
        /// This is the code that gets returned if a monochromator command to a ARC instrument has been rejected by the instrument.
        /// </summary>
        MonoCommandRejected,
        
        /// <summary>
        /// This is the code that gets returned if a monochromator command to a ARC instrument does not respond correctly to the command.
        /// </summary>
        MonoDataConvert,
        
        /// <summary>
        /// This is the code that gets returned if a monochromator command to a ARC instrument has an error reading the eeprom.
        /// </summary>
        MonoEEpromRead,
        
        /// <summary>
        /// This is the code that gets returned if a monochromator command to a ARC instrument has an invalid grating.
        /// </summary>
        MonoInvalidGrating,
        
        /// <summary>
        /// This is the code that gets returned if we try to identify what another code means. In other words just a unknown.
        /// </summary>
        MonoInvalidFeature,
        
        
        //ARC_Readout errors
        /// <summary>
        /// This is the code that gets returned if there is a readout level error for ARC instruments. 
        /// Other information returned to the user determines the exact nature of the error.
        /// </summary>
        ReadoutLevel = 7000,
        /// <summary>
        /// This is the code that gets returned if you try to access the readout interface on a ARC instrument that does not have an control electronics.
        /// </summary>
        NotAReadout,
        
        /// <summary>
        /// This is the code that gets returned if a readout command to a ARC instrument has been rejected by the instrument.
        /// </summary>
        ReadoutCommandRejected,
        
        /// <summary>
        /// This is the code that gets returned if a readout command to a ARC instrument does not respond correctly to the command.
        /// </summary>
        ReadoutDataConvert,
        
        /// <summary>
        /// This is the code that gets returned if a readout command to a ARC instrument has an error reading the eeprom.
        /// </summary>
        ReadoutEEpromRead,
        
        /// <summary>
        /// This is the code that gets returned if we try to identify what another code means. In other words just a unknown.
        /// </summary>
        ReadoutInvalidFeature,
        
        /// <summary>
        /// This is the code that gets returned when trying to access a feature or model that has not been setup correctly. 
        /// </summary>
        ReadoutFeatureNotSetup,

        /// <summary>
        /// This is the code that gets returned when one of the query message is out of range, such as filter, shutter. 
        /// </summary>
        ReadoutFeatureOutOfRange,

        //Arc_Instrument_Common errors
        /// <summary>
        /// When convert enum number to wavelength of optical port, it returned can't support.
        /// </summary>
        InvalidWavelengthConvert = 9001,

        /// <summary>
        /// Calculate Wavelength using calibration parameters failed.
        /// </summary>
        InvalidMonochromatorParameters,

        /// <summary>
        /// Get the Neighborhood peak pixel positions failed
        /// </summary>
        NotEnoughPixels,
        /// <summary>
        /// Pinned explicitly to 9004 so it stays fixed if entries above it change.
        /// </summary>
        InvalidCode = 9004,
    }

    /// <summary>
    /// EntranceMirror and ExitMirror are fixed at 1 and 2, and the slave mirrors continue
    /// implicitly at 3 and 4.
    /// </summary>
    public enum MirrorLocation
    {
        None = 0,
        EntranceMirror = 1,
        ExitMirror = 2,
        SlaveEntranceMirror,
        SlaveExitMirror
    };

    public enum ReadoutType
    {
        NoReadout = 0,
        Current = 1,
        Voltage = 2,
        Photon = 3
    };

    /// <summary>
    /// Values are explicit, so the slave positions 5 to 8 mirror the master positions 1 to 4 in the
    /// same order.
    /// </summary>
    public enum SlitPosition
    {
        None = 0,
        SideEntrance = 1,
        FrontEntrance = 2,
        FrontExit = 3,
        SideExit = 4,
        SlaveSideEntrance = 5,
        SlaveFrontEntrance = 6,
        SlaveFrontExit = 7,
        SlaveSideExit = 8
    };

    /// <summary>
    /// Explicit values; None is 0 here as it is in the other device enumerations.
    /// </summary>
    public enum SlitType
    {
        NoSlit = 0,
        Manual = 1,
        FixedWidth = 2,
        FocalPlane = 3,
        Motorized = 4,
        FiberAdapter = 5,
        Indexable = 6
    }
    #endregion
}
