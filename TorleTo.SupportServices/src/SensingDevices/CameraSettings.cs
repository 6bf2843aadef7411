/*
 * Declares the enumerations that camera setting values are expressed in. Plain enumerations
 * reserve 0 for a hidden UninitializedEnum, so default(T) can be told apart from any real choice.
 * Those marked Flags instead use powers of two, with None or Normal as 0, so several options
 * combine with bitwise OR. Values are not always declared in numeric order.
 */
using System;
using System.ComponentModel;

namespace TorleTo.SensingDevices
{
    public enum CenterWavelengthStatus
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        UninitializedEnum = 0,
        Moving = 1,
        Stationary = 2,
        Faulted = 3,
    }

    /// <summary>
    /// Each characteristic is a separate bit from 1 to 256, so a sensor that is both
    /// BackIlluminated and DeepDepleted holds 3; test a bit with HasFlag or a mask rather than with
    /// equality.
    /// </summary>
    [Flags]
    public enum CcdCharacteristics
    {
        None = 0,
        BackIlluminated = 1,
        DeepDepleted = 2,
        OpenElectrode = 4,
        UVEnhanced = 8,
        ExcelonEnabled = 16,
        SecondaryMask = 32,
        Multiport = 64,
        AdvancedInvertedMode = 128,
        HighResistivity = 256,
    }

    public enum CoolingFanStatus
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        UninitializedEnum = 0,
        Off = 1,
        On = 2,
        ForcedOn = 3,
    }

    /// <summary>
    /// Delay and Width can both be set, giving 3; None means neither is tracked.
    /// </summary>
    [Flags]
    public enum GateTracking
    {
        None = 0,
        Delay = 1,
        Width = 2,
    }

    /// <summary>
    /// Disabled is 4 although it is declared first, so comparing modes by order or treating
    /// declaration position as the value gives the wrong mode; Enum.GetValues lists it last, after
    /// Custom.
    /// </summary>
    public enum GatingMode
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        UninitializedEnum = 0,
        Disabled = 4,
        Repetitive = 1,
        Sequential = 2,
        Custom = 3,
    }

    public enum GatingSpeed
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        UninitializedEnum = 0,
        Fast = 1,
        Slow = 2,
    }

    public enum GratingCoating
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        UninitializedEnum = 0,
        Al = 1,
        /// <summary>
        /// AlMgF2 takes 4, after Ag and Au, so the declared order again differs from the numeric
        /// one.
        /// </summary>
        AlMgF2 = 4,
        Ag = 2,
        Au = 3,
    }

    public enum GratingType
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        UninitializedEnum = 0,
        Ruled = 1,
        HolographicVis = 2,
        HolographicNir = 3,
        HolographicUV = 4,
        Mirror = 5,
    }

    [Flags]
    public enum IntensifierOptions
    {
        None = 0,
        McpGating = 1,
        SubNanosecondGating = 2,
        Modulation = 4,
    }

    public enum IntensifierStatus
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        UninitializedEnum = 0,
        PoweredOff = 1,
        PoweredOn = 2,
    }

    public enum EMIccdGainControlMode
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        UninitializedEnum =0,
        Optimal = 1,
        Manual = 2,
    }

    public enum LightSource
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        UninitializedEnum = 0,
        Disabled = 1,
        Hg = 2,
        NeAr = 3,
        Qth = 4,
    }

    public enum LightSourceStatus
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        UninitializedEnum = 0,
        Unstable = 1,
        Stable = 2,
    }

    /// <summary>
    /// These are four independent bits; for example, Frequency and Phase together hold 6.
    /// </summary>
    [Flags]
    public enum ModulationTracking
    {
        None = 0,
        Duration = 1,
        Frequency = 2,
        Phase = 4,
        OutputSignalFrequency = 8,
    }

    /// <summary>
    /// Members are listed by name, not by number; together they take each value from 1 to 15
    /// exactly once, with 0 left to UninitializedEnum.
    /// </summary>
    public enum OutputSignal
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        UninitializedEnum = 0,
        Acquiring = 6,
        AlwaysHigh = 5,
        AlwaysLow = 4,
        AuxOutput = 14,
        Busy = 3,
        EffectivelyExposing = 9,
        EffectivelyExposingAlternation = 15,
        Exposing = 8,
        Gate = 13,
        InternalTriggerT0 = 12,
        NotReadingOut = 1,
        ReadingOut = 10,
        ShiftingUnderMask = 7,
        ShutterOpen = 2,
        WaitingForTrigger = 11,
       }

    public enum PhosphorType
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        UninitializedEnum = 0,
        P43 = 1,
        P46 = 2,
    }

    /// <summary>
    /// Values run from 1 to 10 without repeats but out of declared order, so SuperRed is 7 and
    /// SolarBlind is 10.
    /// </summary>
    public enum PhotocathodeSensitivity
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        UninitializedEnum = 0,
        RedBlue = 1,
        SuperRed = 7,
        SuperBlue = 2,
        UV = 3,
        SolarBlind = 10,
        Unigen2Filmless = 4,
        InGaAsFilmless = 9,
        HighQEFilmless = 5,
        HighRedFilmless = 8,
        HighBlueFilmless = 6,
    }

    /// <summary>
    /// Modes use each value from 1 to 8 once; Kinetics is 3 although it is declared after Interline
    /// (5) and RollingShutter (8).
    /// </summary>
    public enum ReadoutControlMode
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        UninitializedEnum =0,
        FullFrame = 1,
        FrameTransfer = 2,
        Interline = 5,
        RollingShutter = 8,
        Kinetics = 3,
        SpectraKinetics = 4,
        Dif = 6,
        SeNsR = 7,
    }

    /// <summary>
    /// Normal is 0, meaning neither flip; both flips together give 3, which no named member covers.
    /// </summary>
    [Flags]
    public enum ReadoutOrientation
    {
        Normal = 0,
        FlippedHorizontally = 1,
        FlippedVertically = 2,
    }

    public enum RegionsOfInterestSelection
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        UninitializedEnum = 0,
        FullSensor = 1,
        BinnedSensor = 2,
        LineSensor = 3,
        CustomRegions = 4,
    }

    public enum SensorTemperatureStatus
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        UninitializedEnum = 0,
        Unlocked = 1,
        Locked = 2,
        Faulted = 3,
    }

    public enum SensorType
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        UninitializedEnum = 0,
        Ccd = 1,
        InGaAs = 2,
        Cmos = 3,
    }

    public enum ShutterStatus
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        UninitializedEnum = 0,
        NotConnected = 1,
        Connected = 2,
        Overheated = 3,
    }

    public enum ShutterTimingMode
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        UninitializedEnum = 0,
        Normal = 1,
        AlwaysClosed = 2,
        AlwaysOpen = 3,
        OpenBeforeTrigger = 4,
    }

    /// <summary>
    /// Types use each value from 1 to 9 once; None is 1, an explicit member that is distinct from
    /// the hidden default of 0.
    /// </summary>
    public enum ShutterType
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        UninitializedEnum = 0,
        None = 1,
        VincentCS25 = 2,
        VincentCS45 = 3,
        VincentCS90 = 9,
        VincentDSS10 = 8,
        VincentVS25 = 4,
        VincentVS35 = 5,
        ProntorMagnetic0 = 6,
        ProntorMagneticE40 = 7,
    }

    /// <summary>
    /// Both stamps can be requested at once as 3.
    /// </summary>
    [Flags]
    public enum TimeStamps
    {
        None = 0,
        ExposureStarted = 1,
        ExposureEnded = 2,
    }

    public enum TriggerCoupling
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        UninitializedEnum = 0,
        AC = 1,
        DC = 2,
    }

}
