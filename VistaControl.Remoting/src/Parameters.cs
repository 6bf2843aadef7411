using System;
using System.Collections.Generic;
using PeldaRa.Document.Serializable;

namespace VistaControl.Remoting
{
    /// <summary>
    /// State of the acquisition window; the members follow the acquisition control's own states in
    /// order, Idle standing for its None.
    /// </summary>
    public enum AcquisitionState { Idle, InProgress, NewFrameAvailable, Finished, Error }

    /// <summary>
    /// Detector settings exchanged with a remote client; a null field is left unchanged when set.
    /// </summary>
    public class AcquisitionParameters
    {
        public double? exposureTimeMS;
        public bool? useShutterClosed;
        public bool isTriggerModeAvailable;
        public bool? useTriggerMode;
        public AcquisitionParametersFrames Frames = new AcquisitionParametersFrames();
        public AcquisitionParametersAccumulations Accumulations = new AcquisitionParametersAccumulations();
    }

    public class AcquisitionParametersFrames
    {
        public int? noOfFrames;
        public double? timeBetweenTwoFrames;
    }

    public class AcquisitionParametersAccumulations
    {
        public int? noOfAccumulations;
        public bool? inBackground;
        public bool? calcAverage;
    }

    /// <summary>
    /// The slits of each spectrometer stage of the selected setup, in the setup's order.
    /// </summary>
    public class SpectrometerParameters
    {
        public List<SpectrometerParametersStage> Stages = new List<SpectrometerParametersStage>();
    }

    public class SpectrometerParametersStage
    {
        public int StageNumber;
        public SpectrometerParametersSlit EntranceSlit = new SpectrometerParametersSlit();
        public SpectrometerParametersSlit ExitSlit = new SpectrometerParametersSlit();
    }

    public class SpectrometerParametersSlit
    {
        public bool IsMotorized;
        public int MaxValue;
        public int Value;
    }

    /// <summary>
    /// A spectrum or image sent to a remote client: data row by row, the axes and the file info.
    /// </summary>
    public class Frame
    {
        public string SetupName;
        public DateTime RecordTime;
        public int NoOfFrame;
        public int NoOfFrames;
        public double[] data;
        public FrameAxis xAxis = new FrameAxis();
        public FrameAxis yAxis = new FrameAxis();
        public FrameAxis zAxis = new FrameAxis();
        public Info FileInfo;
    }

    public class FrameAxis
    {
        public int dimension;
        public double[] calibrationData;
        public string label;
    }
}
