/*
 * Declares twelve int-backed calibration states, numbered 0 to 11 in declaration order.
 */
using PrincetonInstruments;



namespace TorleTo.Calibrate
{
    public enum IntellicalStates : int
    {
        AutoExposingUpdate,

        BeginningAcquire,

        ChangedCenterWave,

        ChangingCenterWave,

        CenterFound,

        PeekFindingError,

        RMSComputed,

        UpdateData,

        UpdateReference,

        /// <summary>
        /// This is not a flags union: All is simply the value 9.
        /// </summary>
        All,

        BroadPercentCompleted,

        UpdateStandardCalibration,
    }


}
