using System;

namespace TorleTo.SensingDevices
{
    #region Enums

    /// <summary>
    /// Provides the access information describing a parameter.
    /// </summary>
    /// Serialization support: Do not serialize - Use Types instead of old scripting
    public enum ValueAccess
    {
        /// <summary>
        /// Zero is kept for an unset value, so a default-initialized field is never read as a real
        /// access level.
        /// </summary>
        UninitializedEnum = 0,

        /// <summary>
        /// Parameters identified with Read Only type can be used to query the laser accessory.
        /// </summary>
        ReadOnly = 1,

        /// <summary>
        /// A parameter identified with ReadWrite access can be used to control the laser accessory.
        /// </summary>
        ReadWrite = 2,

        /// <summary>
        /// A parameter identified with ReadWriteTrivial is a take on Read Write but should only have one available option. These are still settable parameters just they only can take one option.
        /// </summary>
        ReadWriteTrivial = 3
    }

    /// <summary>
    /// Specifies the dynamics of a Setting which it may exhibit at any time. 
    /// </summary>
    /// Serialization support: Do not serialize - Use Types instead of old scripting
    [Flags]
    public enum SettingDynamics
    {
        /// <summary>
        /// The setting has no dynamics.
        /// </summary>
        None = 0,

        /// <summary>
        /// The attribute of Value has dynamics.
        /// </summary>
        Value = 1,

        /// <summary>
        /// The attribute of ValueAccess has dynamics.
        /// </summary>
        ValueAccess = 2,

        /// <summary>
        /// The attribute of IsRelevant has dynamics.
        /// </summary>
        IsRelevant = 4,

        /// <summary>
        /// The attribute of Constraint has dynamics.
        /// </summary>
        Constraint = 8
    }

    /// <summary>
    /// Provides the nvram sections in the detector.
    /// </summary>
    public enum NvramSection
    {
        /// <summary>
        /// The numbers map to driver sections, so existing values must not be renumbered.
        /// </summary>
        UninitializedEnum = 0,
        General = 1,
        FactoryTables = 2,
        Absolute = 3,
        Control = 4,
        Code = 5,
        FactoryTablesFooter = 6,
        EMGainCalibrationTables = 7,
        CameraInformation = 8,
        IntrapixelCodes = 9,
        TimingGeneratorCalibrationTables = 10,
        SubNanosecondCalibrationTables = 11,
        DefectTables = 12,
        RFModulationCalibrationTables = 13
    }

    /// <summary>
    /// Provides a description of when a constraint is validated. 
    /// </summary>
    public enum ConstraintScope
    {
        /// <summary>
        /// Zero marks an unset scope.
        /// </summary>
        UninitializedEnum = 0,

        /// <summary>
        /// Constraint is validated when the unit is connected.
        /// </summary>
        Independent = 1,

        /// <summary>
        /// Constraint is validated at every set change.
        /// </summary>
        Dependent = 2,
    }

    /// <summary>
    /// Indicates the severity of a constraint being violated.
    /// </summary>
    public enum ConstraintSeverity
    {
        /// <summary>
        /// Zero marks an unset severity.
        /// </summary>
        UninitializedEnum = 0,

        /// <summary>
        /// Indicates the constraint must be respected and the parameter will not be set with a violating configuration.
        /// </summary>
        Error = 1,

        /// <summary>
        /// Indicates the constraint should be respected and the parameter is able to respond with a suggestion which is not violating.
        /// </summary>
        Warning = 2
    }

    /// <summary>
    /// Provides the numeric values of older cameras' registers at which commands and parameters with that type are defined. 
    /// </summary>
    public enum RegisterAccess
    {
        /// <summary>
        /// Zero marks unset. Read and Write are bit values, so All equals 3.
        /// </summary>
        UninitializedEnum = 0,

        /// <summary>
        /// Provides that a register can be read using a command.
        /// </summary>
        Read = 1,

        /// <summary>
        /// Provides that a register can be written using a command.
        /// </summary>
        Write = 2,

        /// <summary>
        /// Provides that a register can be both read and written using commands.
        /// </summary>
        All = Read | Write
    }

    /// <summary>
    /// Provides the type of value a diagnostic command or parameter contains. 
    /// </summary>
    public enum DiagnosticType
    {
        /// <summary>
        /// Zero marks an unset type.
        /// </summary>
        UninitializedEnum = 0,

        /// <summary>
        /// The command does not utilize any files and only has success or failure as a result.
        /// </summary>
        SimpleCommand = 1,

        /// <summary>
        /// The command utilizes an input file.
        /// </summary>
        InputFileCommand = 2,

        /// <summary>
        /// The command creates an output file.
        /// </summary>
        OutputFileCommand = 3,

        /// <summary>
        /// The command utilizes an input and creates an output file.
        /// </summary>
        InputOutputFileCommand = 4,

        /// <summary>
        /// A parameter containing a 32 bit signed integer value.
        /// </summary>
        IntegerParameter = 5,

        /// <summary>
        /// A parameter containing a 32 bit signed integer value of zero or one.
        /// </summary>
        BooleanParameter = 6,

        /// <summary>
        /// A parameter containing a double floating point value.
        /// </summary>
        FloatingPointParameter = 7,

        /// <summary>
        /// A parameter value on a defined range or enumerated values of 32 bit signed integers.
        /// </summary>
        EnumerationParameter = 8,
    }

    /// <summary>
    /// Provides the access information describing a diagnostic.
    /// </summary>
    public enum DiagnosticAccess
    {
        /// <summary>
        /// Zero marks unset. Unlike ValueAccess, ReadOnly here is 2 and ReadWrite is 3, so the two
        /// enums must not be cast into each other.
        /// </summary>
        UninitializedEnum = 0,

        /// <summary>
        /// Provides that the access portion of the info structure is not relevant to the behavior of the diagnostic.
        /// </summary>
        NotApplicable = 1,

        /// <summary>
        /// A diagnostic parameter that provides the Read Only access type can be used to query the camera but cannot be used to modify the camera nor can commands be executed.
        /// </summary>
        ReadOnly = 2,

        /// <summary>
        /// A diagnostic parameter that provides the Read Write access type can be used to query the state of and change the value of the camera but commands cannot be executed.
        /// </summary>
        ReadWrite = 3
    }

    /// <summary>
    /// Specifies how a camera V2 register will be configured or logged.
    /// </summary>
    public enum RegisterLogType
    {
        /// <summary>
        /// Zero marks an unset mode.
        /// </summary>
        UninitializedEnum = 0,

        /// <summary>
        /// A register that is configured or logged in Buffered mode stores its value until a commit event occurs. In that mode, the value 
        /// written to the register must be committed to the camera's hardware.
        /// </summary>
        Buffered = 1,

        /// <summary>
        /// A register that is configured or logged in Real Time mode applies its value immediately. In that mode, the value previously written 
        /// to the register is compared with the new value written and the necessary commands are called automatically in order for the value 
        /// to be applied to the camera's hardware.
        /// </summary>
        RealTime = 2,

        /// <summary>
        /// A register that is configured or logged in Dump mode is not applied or committed to the camera's hardware. In that mode, the 
        /// value written to the register is logged and stored but not applied to the camera's hardware regardless of any commit events.
        /// </summary>
        Dump = 3,
    }

    /// <summary>
    /// Specifies the constraints on region of interest collections.
    /// </summary>
    [Flags]
    public enum RegionsOfInterestConstraintRules
    {
        /// <summary>
        /// No constraints on regions of interest.
        /// </summary>
        None = 0,

        /// <summary>
        /// If specified, the width of every region of interest must be a multiple of its associated X Binning.
        /// </summary>
        XBinningAlignment = 1,

        /// <summary>
        /// If specified, the height of every region of interest must be a multiple of its associated Y Binning.
        /// </summary>
        YBinningAlignment = 2,

        /// <summary>
        /// If specified, each region of interest must be horizontally symmetric within its associated symmetry bounds at its associated X Binning.
        /// </summary>
        HorizontalSymmetry = 4,

        /// <summary>
        /// If specified, each region of interest must be vertically symmetric within its associated symmetry bounds at its associated Y Binning.
        /// </summary>
        VerticalSymmetry = 8,

        /// <summary>
        /// If specified, the width of the symmetry bounds of every region of interest must be a multiple of its associated X Binning and the height 
        /// of the symmetry bounds of every region of interest must be a multiple of its associated Y Binning.
        /// </summary>
        SymmetryBoundsBinning = 16
    }
    #endregion
}
