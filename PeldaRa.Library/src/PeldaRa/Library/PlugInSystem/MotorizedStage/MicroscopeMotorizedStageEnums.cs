/*
 * Motorized microscope stage options: axis units, autofocus states and behaviour, limit-switch
 * wiring, stage motion status, scan modes and a record for multilayer peaks. None of these enums
 * has explicit numbers, so reordering members changes their stored values.
 */
using System.ComponentModel;

namespace PeldaRa.Library.PlugInSystem.MotorizedStage
{


    public enum MicroscopeAxisUnit
    {
        microm,
        mm,
        cm,
    }

    /// <summary>
    /// Covers states of an autofocus search, from running states to failure states such as
    /// ReferenceNotFound and OutOfRange.
    /// </summary>
    public enum AFCState
    {
        None,
        InFocus,
        Searching,
        SearchingFine,
        SearchReference,
        ReferenceNotFound,
        OutOfRange,
        NotFound,
        Stop,
        StartSearching,
        LostFocusExternal,
        ManualIntervention,
    }

    /// <summary>
    /// Tells the autofocus what to do when it fails: search for a reference, stop, or move to the
    /// middle.
    /// </summary>
    public enum AFCFailureMode
    {
        Reference,
        Stop,
        MoveToMiddle,
    }

    public enum AFCMode
    {
        Whitelight,
        Raman,
        Up
    }

    public enum AFCWaitMode
    {
        None,
        WaitForExternal,
    }

    /// <summary>
    /// NormallyClosed and NormallyOpened give the switch wiring; Available only says that switches
    /// exist.
    /// </summary>
    public enum MicroscopeLimitSwitchType
    {
        None,
        Available,
        NormallyClosed,
        NormallyOpened,
    }

    public enum LimitSwitchStatus
    {
        None,
        LimitSwitch1,
        LimitSwitch2,
    }

    public enum StageStatus
    {
        None,
        IsMoving,
        IsReached,
        IsStopped,
        Error
    }

    /// <summary>
    /// Only the first eight members carry Description labels. Numbers run in order, so LineScanX is
    /// 0, PointMapping 7, None 8 and Forward 9. Adding a member before the end shifts every later
    /// value.
    /// </summary>
    public enum AcquisitionMode
    {
        [Description("Line-Scan-X")]
        LineScanX,
        [Description("Line-Scan-Y")]
        LineScanY,
        [Description("Line-Scan-Z")]
        LineScanZ,
        [Description("XY-Mapping")]
        MappingXY,
        [Description("XZ-Mapping")]
        MappingXZ,
        [Description("YZ-Mapping")]
        MappingYZ,
        [Description("XYZ-Mapping")]
        MappingXYZ,
        [Description("Point-Mapping")]
        PointMapping,
        None,
        // the scan modes the custom and PI stages offer
        Forward, Reverse, FastForward, FastReverse, Wobbling, Bidirectional, FastBidirectional, Snake,
        Single, Image2D, Image3D, ImageAuto, Mos, Wavelength, WavelengthAuto,
        // the modes the Tango stage offers
        DiscreteMode, LivingCellMode, RectangularWrapMode, MeanderWrapMode, Free, AutofocusSingle, AutofocusContinuos, JoystickMode
    }

    /// <summary>
    /// Chooses when autofocus runs: at every position, after a set number of frames, or after a set
    /// time.
    /// </summary>
    public enum AutofocusMode
    {
        EachPosition,
        AfterNumberOfFrames,
        AfterTime,
        AdFoCon,
    }

    /// <summary>
    /// Peak entry: pixelPosition gives where the peak lies, calibValueString holds its calibrated
    /// value as text and integral its area.
    /// </summary>
    public struct MultiLayerPeakItem
    {
        public int pixelPosition;
        public string calibValueString;
        public int integral;
    }
}
