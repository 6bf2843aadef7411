using PrincetonInstruments;

using System.ComponentModel;



namespace TorleTo.DataAcquisition
{
    // Specifies one of the possible modes that CameraControl::Acquire can run in

    public enum AcquisitionModeTypes : int
    {
        /// <summary>
        /// Value zero, which is the default of an unset field. It is hidden from the editor so that
        /// callers never choose it as a real mode.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        UninitializedEnum,

        Normal,

        BackgroundSubtraction,

        FlatfieldCorrection,

        MonochromatorCalibration,

        ROISelection,

        GenericHook,

        NormalSyncAcquire,
    }
}
