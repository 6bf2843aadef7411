using System;
using System.ComponentModel;

namespace TorleTo.SensingDevices
{
    /// <summary>
    /// Provides the names of all named EvbeTiaGenICam2 <see cref="CameraSettings"/>.
    /// </summary>
    /// <remarks>
    /// To simplify usage of <see cref="CameraSettings"/>, all setting names are provided as member fields
    /// of this class. This provides a type-safe alternative to specifying a setting name as a string.
    /// </remarks>
    public static class CameraSettingNames
    {
        /// <summary>
        /// Name of the Acquisition.DisableDataFormatting setting expressed as a <see cref="bool"/>,
        /// which may be read but not written to; valid only for LightField 5.1 (and higher)
        /// </summary>
        public const string AcquisitionDisableDataFormatting = "Camera.Acquisition.DisableDataFormatting";
        /// <summary>
        /// Name of the Acquisition.ExactReadoutCountMaximum setting expressed as an <see cref="int"/>,
        /// which may be read but not written to
        /// </summary>
        public const string AcquisitionExactReadoutCountMaximum = "Camera.Acquisition.ExactReadoutCountMaximum";
        /// <summary>
        /// Name of the Acquisition.FrameRate setting expressed as a <see cref="double"/>,
        /// which may be read but not written to
        /// </summary>
        public const string AcquisitionFrameRate = "Camera.Acquisition.FrameRate";
        /// <summary>
        /// Name of the Acquisition.FrameSize setting expressed as an <see cref="int"/>,
        /// which may be read but not written to
        /// </summary>
        public const string AcquisitionFrameSize = "Camera.Acquisition.FrameSize";
        /// <summary>
        /// Name of the Acquisition.FrameStride setting expressed as an <see cref="int"/>,
        /// valid only for LightField 5.1 (and higher)
        /// </summary>
        public const string AcquisitionFrameStride = "Camera.Acquisition.FrameStride";
        /// <summary>
        /// Name of the Acquisition.FrameTracking.BitDepth setting expressed as an <see cref="int"/>,
        /// which may be read but not written to; valid only for LightField 5.1 (and higher)
        /// </summary>
        public const string AcquisitionFrameTrackingBitDepth = "Camera.Acquisition.FrameTracking.BitDepth";
        /// <summary>
        /// Name of the Acquisition.FrameTracking.Enabled setting expressed as a <see cref="bool"/>,
        /// which may be read but not written to; valid only for LightField 5.1 (and higher)
        /// </summary>
        public const string AcquisitionFrameTrackingEnabled = "Camera.Acquisition.FrameTracking.Enabled";
        /// <summary>
        /// Name of the Acquisition.FramesPerReadout setting expressed as an <see cref="int"/>,
        /// which may be read but not written to
        /// </summary>
        public const string AcquisitionFramesPerReadout = "Camera.Acquisition.FramesPerReadout";
        /// <summary>
        /// Name of the Acquisition.GateTracking setting expressed as a
        /// <see cref="GateTracking">enumeration of flags</see>,
        /// which may be read but not written to
        /// </summary>
        public const string AcquisitionGateTracking = "Camera.Acquisition.GateTracking";
        /// <summary>
        /// Name of the Acquisition.GateTracking.BitDepth setting expressed as an <see cref="int"/>,
        /// which may be read but not written to; valid only for LightField 5.1 (and higher)
        /// </summary>
        public const string AcquisitionGateTrackingBitDepth = "Camera.Acquisition.GateTracking.BitDepth";
        /// <summary>
        /// Name of the Acquisition.GateTracking.Enabled setting expressed as a <see cref="bool"/>;
        /// valid only for LightField 5.1 (and higher)
        /// </summary>
        public const string AcquisitionGateTrackingEnabled = "Camera.Acquisition.GateTracking.Enabled";
        /// <summary>
        /// Name of the Acquisition.GateTracking.Result setting expressed as a
        /// <see cref="GateTracking">enumeration of flags</see>,
        /// which may be read but not written to; valid only for LightField 5.1 (and higher)
        /// </summary>
        public const string AcquisitionGateTrackingResult = "Camera.Acquisition.GateTracking.Result";
        /// <summary>
        /// Name of the Acquisition.ModulationTracking setting expressed as a
        /// <see cref="ModulationTracking">enumeration of flags</see>,
        /// which may be read but not written to; valid only for LightField 5.1 (and higher)
        /// </summary>
        public const string AcquisitionModulationTracking = "Camera.Acquisition.ModulationTracking";
        /// <summary>
        /// Name of the Acquisition.ModulationTracking.BitDepth setting expressed as an <see cref="int"/>,
        /// which may be read but not written to; valid only for LightField 5.1 (and higher)
        /// </summary>
        public const string AcquisitionModulationTrackingBitDepth = "Camera.Acquisition.ModulationTracking.BitDepth";
        /// <summary>
        /// Name of the Acquisition.ModulationTracking.Enabled setting expressed as a <see cref="bool"/>,
        /// valid only for LightField 5.1 (and higher)
        /// </summary>
        public const string AcquisitionModulationTrackingEnabled = "Camera.Acquisition.ModulationTracking.Enabled";
        /// <summary>
        /// Name of the Acquisition.ModulationTracking.Result setting expressed as a
        /// <see cref="ModulationTracking">enumeration of flags</see>,
        /// which may be read but not written to; valid only for LightField 5.1 (and higher)
        /// </summary>
        public const string AcquisitionModulationTrackingResult = "Camera.Acquisition.ModulationTracking.Result";
        /// <summary>
        /// Name of the Acquisition.NormalizeOrientation setting expressed as a <see cref="bool"/>,
        /// which may be read but not written to; valid only for LightField 5.1 (and higher)
        /// </summary>
        public const string AcquisitionNormalizeOrientation = "Camera.Acquisition.NormalizeOrientation";
        /// <summary>
        /// Name of the Acquisition.OnlineReadoutRate setting expressed as a <see cref="double"/>,
        /// which may be read but not written to
        /// </summary>
        public const string AcquisitionOnlineReadoutRate = "Camera.Acquisition.OnlineReadoutRate";
        /// <summary>
        /// Name of the Acquisition.Orientation setting expressed as a
        /// <see cref="ReadoutOrientation">enumeration of flags</see>,
        /// which may be read but not written to; valid only for LightField 5.1 (and higher)
        /// </summary>
        public const string AcquisitionOrientation = "Camera.Acquisition.Orientation";
        /// <summary>
        /// Name of the Acquisition.PhotonDetection.Mode setting expressed as a
        /// <see cref="PhotonDetectionMode"/> enumeration value
        /// </summary>
        public const string AcquisitionPhotonDetectionMode = "Camera.Acquisition.PhotonDetection.Mode";
        /// <summary>
        /// Name of the Acquisition.PhotonDetection.Threshold setting expressed as an <see cref="int"/>
        /// </summary>
        public const string AcquisitionPhotonDetectionThreshold = "Camera.Acquisition.PhotonDetection.Threshold";
        /// <summary>
        /// Name of the Acquisition.PixelDepth setting expressed as an <see cref="int"/> value
        /// </summary>
        public const string AcquisitionPixelDepth = "Camera.Acquisition.PixelDepth";
        /// <summary>
        /// Name of the Acquisition.PixelFormat setting expressed as a
        /// <see cref="PixelFormat"/> enumeration value
        /// </summary>
        public const string AcquisitionPixelFormat = "Camera.Acquisition.PixelFormat";
        /// <summary>
        /// Name of the Acquisition.ReadoutCount setting expressed as an <see cref="int"/> value
        /// </summary>
        public const string AcquisitionReadoutCount = "Camera.Acquisition.ReadoutCount";
        /// <summary>
        /// Name of the Acquisition.ReadoutRate setting expressed as a <see cref="double"/>,
        /// which may be read but not written to
        /// </summary>
        public const string AcquisitionReadoutRate = "Camera.Acquisition.ReadoutRate";
        /// <summary>
        /// Name of the Acquisition.ReadoutStride setting expressed as an <see cref="int"/> value
        /// </summary>
        public const string AcquisitionReadoutStride = "Camera.Acquisition.ReadoutStride";
        /// <summary>
        /// Name of the Acquisition.TimeStamping.BitDepth setting expressed as an <see cref="int"/> value
        /// </summary>
        public const string AcquisitionTimeStampingBitDepth = "Camera.Acquisition.TimeStamping.BitDepth";
        /// <summary>
        /// Name of the Acquisition.TimeStamping.Resolution setting expressed as a <see cref="long"/> value
        /// </summary>
        public const string AcquisitionTimeStampingResolution = "Camera.Acquisition.TimeStamping.Resolution";
        /// <summary>
        /// Name of the Acquisition.TimeStamping.Stamps setting expressed as a
        /// <see cref="TimeStamps">enumeration of bit flags</see>
        /// </summary>
        public const string AcquisitionTimeStampingStamps = "Camera.Acquisition.TimeStamping.Stamps";
        /// <summary>
        /// Name of the Adc.AnalogGain setting
        /// </summary>
        public const string AdcAnalogGain = "Camera.Adc.AnalogGain";
        /// <summary>
        /// Name of the Adc.BitDepth setting expressed as an <see cref="int"/> value
        /// </summary>
        public const string AdcBitDepth = "Camera.Adc.BitDepth";
        /// <summary>
        /// Name of the Adc.CorrectPixelBias setting expressed as a <see cref="bool"/> value
        /// </summary>
        public const string AdcCorrectPixelBias = "Camera.Adc.CorrectPixelBias";
        /// <summary>
        /// Name of the Adc.EMGain setting expressed as an <see cref="int"/> value, which may be read but not written to;
        /// valid only for LightField 5.1 (and higher)
        /// </summary>
        public const string AdcEMGain = "Camera.Adc.EMGain";
        /// <summary>
        /// Name of the Adc.Quality setting
        /// </summary>
        public const string AdcQuality = "Camera.Adc.Quality";
        /// <summary>
        /// Name of the Adc.Speed setting expressed as a <see cref="double"/> value in megahertz (MHz)
        /// </summary>
        public const string AdcSpeed = "Camera.Adc.Speed";
        /// <summary>
        /// Name of the Gating.Dif.EndingGate setting expressed as a <see cref="double"/> value in nanoseconds
        /// </summary>
        public const string GatingDifEndingGate = "Camera.Gating.Dif.EndingGate";
        /// <summary>
        /// Name of the Gating.Dif.StartingGate setting expressed as a <see cref="double"/> value in nanoseconds
        /// </summary>
        public const string GatingDifStartingGate = "Camera.Gating.Dif.StartingGate";
        /// <summary>
        /// Name of the Gating.Mode setting expressed as a <see cref="TorleTo.SensingDevices.GatingMode"/> enumeration value
        /// </summary>
        public const string GatingMode = "Camera.Gating.Mode";
        /// <summary>
        /// Name of the Gating.RepetitiveGate setting expressed as a <see cref="double"/> value in nanoseconds
        /// </summary>
        public const string GatingRepetitiveGate = "Camera.Gating.RepetitiveGate";
        /// <summary>
        /// Name of the Gating.Sequential.EndingGate setting expressed as a <see cref="double"/> value in nanoseconds
        /// </summary>
        public const string GatingSequentialEndingGate = "Camera.Gating.Sequential.EndingGate";
        /// <summary>
        /// Name of the Gating.Sequential.GateStepCount setting expressed as an <see cref="int"/> value
        /// </summary>
        public const string GatingSequentialGateStepCount = "Camera.Gating.Sequential.GateStep.Count";
        /// <summary>
        /// Name of the Gating.Sequential.GateStepIterations setting expressed as an <see cref="int"/> value
        /// </summary>
        public const string GatingSequentialGateStepIterations = "Camera.Gating.Sequential.GateStep.Iterations";
        /// <summary>
        /// Name of the Gating.Sequential.StartingGate setting expressed as a <see cref="double"/> value in nanoseconds
        /// </summary>
        public const string GatingSequentialStartingGate = "Camera.Gating.Sequential.StartingGate";
        /// <summary>
        /// Name of the HardwareIO.AuxOutput.Enabled setting
        /// </summary>
        public const string HardwareIOAuxOutputEnabled = "Camera.HardwareIO.AuxOutput.Enabled";
        /// <summary>
        /// Name of the HardwareIO.AuxOutputGate setting expressed as a <see cref="double"/> value in nanoseconds
        /// </summary>
        public const string HardwareIOAuxOutputGate = "Camera.HardwareIO.AuxOutput.Gate";

        /// <summary>
        /// Name of the HardwareIO.InvertOutputSignal setting expressed as a <see cref="bool"/> value
        /// </summary>
        public const string HardwareIOInvertOutputSignal = "Camera.HardwareIO.InvertOutputSignal";
        /// <summary>
        /// Name of the HardwareIO.InvertOutputSignal2 setting expressed as a <see cref="bool"/> value
        /// </summary>
        public const string HardwareIOInvertOutputSignal2 = "Camera.HardwareIO.InvertOutputSignal2";
        /// <summary>
        /// Name of the HardwareIO.Modulation.OutputSignal.Amplitude setting expressed as a <see cref="double"/>
        /// value in Volts, which may be read but not written to; valid only for LightField 5.1 (and higher)
        /// </summary>
        public const string HardwareIOModulationOutputSignalAmplitude = "Camera.HardwareIO.Modulation.OutputSignal.Amplitude";
        /// <summary>
        /// Name of the HardwareIO.Modulation.OutputSignal.Enabled setting expressed as a <see cref="bool"/>
        /// value, which may be read but not written to; valid only for LightField 5.1 (and higher)
        /// </summary>
        public const string HardwareIOModulationOutputSignalEnabled = "Camera.HardwareIO.Modulation.OutputSignal.Enabled";
        /// <summary>
        /// Name of the HardwareIO.Modulation.OutputSignal.Frequency setting expressed as a <see cref="double"/>
        /// value in hertz, which may be read but not written to; valid only for LightField 5.1 (and higher)
        /// </summary>
        public const string HardwareIOModulationOutputSignalFrequency = "Camera.HardwareIO.Modulation.OutputSignal.Frequency";
        /// <summary>
        /// Name of the HardwareIO.OutputSignal setting expressed as a <see cref="OutputSignal"/> enumeration value
        /// </summary>
        public const string HardwareIOOutputSignal = "Camera.HardwareIO.OutputSignal";
        /// <summary>
        /// Name of the HardwareIO.OutputSignal2 setting expressed as a <see cref="OutputSignal"/> enumeration value
        /// </summary>
        public const string HardwareIOOutputSignal2 = "Camera.HardwareIO.OutputSignal2";
        /// <summary>
        /// Name of the HardwareIO.SyncMaster.Enabled setting expressed as a <see cref="bool"/> value
        /// </summary>
        public const string HardwareIOSyncMasterEnabled = "Camera.HardwareIO.SyncMaster.Enabled";
        /// <summary>
        /// Name of the HardwareIO.SyncMaster.SyncMaster2Delay setting expressed as a <see cref="double"/> value in nanoseconds,
        /// which may be read but not written to; provided for compatibilty with the Synchronization::SyncMaster2Delay setting in LightField;
        /// valid only for LightField 5.1 (and higher)
        /// </summary>
        public const string HardwareIOSyncMaster2Delay = "Camera.HardwareIO.SyncMaster.SyncMaster2Delay";
        /// <summary>
        /// Name of the HardwareIO.Trigger.AnticipateWithPreTrigger setting expressed as a <see cref="double"/> value in nanoseconds
        /// </summary>
        public const string HardwareIOTriggerAnticipateWithPreTrigger = "Camera.HardwareIO.Trigger.AnticipateWithPreTrigger";
        /// <summary>
        /// Name of the HardwareIO.Trigger.Coupling setting expressed as a <see cref="TriggerCoupling"/> enumeration value
        /// </summary>
        public const string HardwareIOTriggerCoupling = "Camera.HardwareIO.Trigger.Coupling";
        /// <summary>
        /// Name of the HardwareIO.Trigger.Delay setting expressed as a <see cref="double"/> value in nanoseconds
        /// </summary>
        public const string HardwareIOTriggerDelay = "Camera.HardwareIO.Trigger.Delay";
        /// <summary>
        /// Name of the HardwareIO.Trigger.DelayFromPreTrigger setting expressed as a <see cref="double"/> value in nanoseconds
        /// </summary>
        public const string HardwareIOTriggerDelayFromPreTrigger = "Camera.HardwareIO.Trigger.DelayFromPreTrigger";
        /// <summary>
        /// Name of the HardwareIO.Trigger.Determination setting expressed as a <see cref="bool"/> value,
        /// which replaces the deprecated HardwareIO.TriggerDetermination setting present in
        /// software version 1 applications
        /// </summary>
        public const string HardwareIOTriggerDetermination = "Camera.HardwareIO.Trigger.Determination";
        /// <summary>
        /// Name of the HardwareIO.Trigger.Frequency setting
        /// </summary>
        public const string HardwareIOTriggerFrequency = "Camera.HardwareIO.Trigger.Frequency";
        /// <summary>
        /// Name of the HardwareIO.Trigger.Response setting expressed as a <see cref="TriggerResponse"/> enumeration value,
        /// which replaces the deprecated HardwareIO.TriggerResponse setting present in
        /// software version 1 applications
        /// </summary>
        public const string HardwareIOTriggerResponse = "Camera.HardwareIO.Trigger.Response";
        /// <summary>
        /// Name of the HardwareIO.Trigger.Source setting expressed as a <see cref="TriggerSource"/> enumeration value
        /// </summary>
        public const string HardwareIOTriggerSource = "Camera.HardwareIO.Trigger.Source";
        /// <summary>
        /// Name of the HardwareIO.Trigger.Termination setting expressed as a <see cref="TriggerTermination"/> enumeration value
        /// </summary>
        public const string HardwareIOTriggerTermination = "Camera.HardwareIO.Trigger.Termination";
        /// <summary>
        /// Name of the HardwareIO.Trigger.Threshold setting expressed as a <see cref="double"/> value in volts
        /// </summary>
        public const string HardwareIOTriggerThreshold = "Camera.HardwareIO.Trigger.Threshold";
        /// <summary>
        /// Name of the Intensifier.EMIccd.Gain setting expressed as an <see cref="int"/> value
        /// </summary>
        public const string IntensifierEMIccdGain = "Camera.Intensifier.EMIccd.Gain";
        /// <summary>
        /// Name of the Intensifier.EMIccd.GainControlMode setting expressed as a <see cref="EMIccdGainControlMode"/> enumeration value
        /// </summary>
        public const string IntensifierEMIccdGainControlMode = "Camera.Intensifier.EMIccd.GainControlMode";
        /// <summary>
        /// Name of the Intensifier.Enabled setting expressed as a <see cref="bool"/> value
        /// </summary>
        public const string IntensifierEnabled = "Camera.Intensifier.Enabled";
        /// <summary>
        /// Name of the Intensifier.Gain setting expressed as a <see cref="int"/> value
        /// </summary>
        public const string IntensifierGain = "Camera.Intensifier.Gain";
        /// <summary>
        /// Name of the Intensifier.Gating.Bracketed setting expressed as a <see cref="bool"/> value, which may be read but not written to;
        /// valid only for software version 2 
        /// </summary>
        public const string IntensifierGatingBracketed = "Camera.Intensifier.Gating.Bracketed";
        /// <summary>
        /// Name of the Intensifier.Information.GatingSpeed setting expressed as a <see cref="GatingSpeed"/> enumeration value,
        /// which may be read but not written to
        /// </summary>
        public const string IntensifierInformationGatingSpeed = "Camera.Intensifier.Information.GatingSpeed";
        /// <summary>
        /// Name of the Intensifier.Information.IntensifierDiameter setting expressed as a <see cref="double"/> value, which may be read but not written to
        /// </summary>
        public const string IntensifierInformationIntensifierDiameter = "Camera.Intensifier.Information.IntensifierDiameter";
        /// <summary>
        /// Name of the Intensifier.Information.Options setting expressed as a
        /// <see cref="IntensifierOptions">enumeration of option flags</see>, which may be read but not written to;
        /// </summary>
        public const string IntensifierInformationOptions = "Camera.Intensifier.Information.Options";
        /// <summary>
        /// Name of the Intensifier.Information.PhosphorType setting expressed as a <see cref="PhosphorType"/> enumeration value,
        /// which may be read but not written to
        /// </summary>
        public const string IntensifierInformationPhosphorType = "Camera.Intensifier.Information.PhosphorType";
        /// <summary>
        /// Name of the Intensifier.Information.PhotocathodeSensitivity setting expressed as a <see cref="PhotocathodeSensitivity"/> enumeration value,
        /// which may be read but not written to
        /// </summary>
        public const string IntensifierInformationPhotocathodeSensitivity = "Camera.Intensifier.Information.PhotocathodeSensitivity";
        /// <summary>
        /// Name of the Intensifier.Modulation.CustomSequence setting expressed as a comma-separated <see cref="String"/> value
        /// </summary>
        public const string IntensifierModulationCustomSequence = "Camera.Intensifier.Modulation.CustomSequence";
        /// <summary>
        /// Name of the Intensifier.Modulation.Duration setting expressed as a <see cref="int"/> value in milliseconds
        /// </summary>
        public const string IntensifierModulationDuration = "Camera.Intensifier.Modulation.Duration";
        /// <summary>
        /// Name of the Intensifier.Modulation.Enabled setting expressed as a <see cref="bool"/> value
        /// </summary>
        public const string IntensifierModulationEnabled = "Camera.Intensifier.Modulation.Enabled";
        /// <summary>
        /// Name of the Intensifier.Modulation.Frequency setting expressed as a <see cref="double"/> value in hertz
        /// </summary>
        public const string IntensifierModulationFrequency = "Camera.Intensifier.Modulation.Frequency";
        /// <summary>
        /// Name of the Intensifier.Modulation.RepetitivePhase setting expressed as a <see cref="int"/> value in degrees
        /// </summary>
        public const string IntensifierModulationRepetitivePhase = "Camera.Intensifier.Modulation.RepetitivePhase";
        /// <summary>
        /// Name of the Intensifier.Modulation.Sequential.EndingPhase setting expressed as a <see cref="int"/> value in degrees
        /// </summary>
        public const string IntensifierModulationSequentialEndingPhase = "Camera.Intensifier.Modulation.Sequential.EndingPhase";
        /// <summary>
        /// Name of the Intensifier.Modulation.Sequential.StartingPhase setting expressed as a <see cref="int"/> value in degrees
        /// </summary>
        public const string IntensifierModulationSequentialStartingPhase = "Camera.Intensifier.Modulation.Sequential.StartingPhase";
        /// <summary>
        /// Name of the Intensifier.PhosphorDecayDelay setting expressed as a <see cref="double"/> value in nanoseconds
        /// </summary>
        public const string IntensifierPhosphorDecayDelay = "Camera.Intensifier.PhosphorDecayDelay";
        /// <summary>
        /// Name of the Intensifier.PhosphorDecayDelayResolution setting expressed as a <see cref="double"/> value in nanoseconds,
        /// which may be read but not written to
        /// </summary>
        public const string IntensifierPhosphorDecayDelayResolution = "Camera.Intensifier.PhosphorDecayDelayResolution";
        /// <summary>
        /// Name of the Intensifier.Status setting expressed as a <see cref="IntensifierStatus"/> enumeration value,
        /// which may be read but not written to
        /// </summary>
        public const string IntensifierStatus = "Camera.Intensifier.Status";
        /// <summary>
        /// Name of the ReadoutControl.Accumulations setting expressed as an <see cref="int"/> value
        /// </summary>
        public const string ReadoutControlAccumulations = "Camera.ReadoutControl.Accumulations";
        /// <summary>
        /// Name of the ReadoutControl.SeNsR.WindowHeight setting expressed as an <see cref="int"/> value
        /// </summary>
        public const string ReadoutControlSeNsRWindowHeight = "Camera.ReadoutControl.SeNsR.WindowHeight";
        /// <summary>
        /// Name of the ReadoutControl.Kinetics.WindowHeight setting expressed as an <see cref="int"/> value
        /// </summary>
        public const string ReadoutControlKineticsWindowHeight = "Camera.ReadoutControl.Kinetics.WindowHeight";
        /// <summary>
        /// Name of the ReadoutControl.Mode setting expressed as a <see cref="ReadoutControlMode"/> enumeration value
        /// </summary>
        public const string ReadoutControlMode = "Camera.ReadoutControl.Mode";
        /// <summary>
        /// Name of the ReadoutControl.NondestructiveReadout.Enabled setting expressed as a <see cref="bool"/> value
        /// </summary>
        public const string ReadoutControlNondestructiveReadoutEnabled = "Camera.ReadoutControl.NondestructiveReadout.Enabled";
        /// <summary>
        /// Name of the ReadoutControl.NondestructiveReadout.Period setting expressed as a <see cref="double"/> value in milliseconds
        /// </summary>
        public const string ReadoutControlNondestructiveReadoutPeriod = "Camera.ReadoutControl.NondestructiveReadout.Period";
        /// <summary>
        /// Name of the ReadoutControl.Orientation setting expressed as a
        /// <see cref="ReadoutOrientation">enumeration of flags</see>
        /// </summary>
        public const string ReadoutControlOrientation = "Camera.ReadoutControl.Orientation";
        /// <summary>
        /// Name of the ReadoutControl.PortsUsed setting expressed as an <see cref="int"/> value
        /// </summary>
        public const string ReadoutControlPortsUsed = "Camera.ReadoutControl.PortsUsed";
        /// <summary>
        /// Name of the ReadoutControl.RegionsOfInterest setting expressed as a
        /// <see cref="RegionOfInterest">.NET Framework Rectangle</see> enumeration (array) value
        /// </summary>
        public const string ReadoutControlRegionsOfInterest = "Camera.ReadoutControl.RegionsOfInterest";
        /// <summary>
        /// Name of the ReadoutControl.RegionsOfInterest.BinnedSensor.Result setting expressed as a
        /// <see cref="RegionsOfInterestBinnedSensorResult"/> enumeration (array) value; valid only for LightField 5.1 (and higher)
        /// </summary>
        public const string ReadoutControlRegionsOfInterestBinnedSensorResult = "Camera.ReadoutControl.RegionsOfInterest.BinnedSensor.Result";
        /// <summary>
        /// Name of the ReadoutControl.RegionsOfInterest.BinnedSensor.XBinning setting expressed as an <see cref="int"/> value
        /// </summary>
        public const string ReadoutControlRegionsOfInterestBinnedSensorXBinning = "Camera.ReadoutControl.RegionsOfInterest.BinnedSensor.XBinning";
        /// <summary>
        /// Name of the ReadoutControl.RegionsOfInterest.BinnedSensor.YBinning setting expressed as an <see cref="int"/> value
        /// </summary>
        public const string ReadoutControlRegionsOfInterestBinnedSensorYBinning = "Camera.ReadoutControl.RegionsOfInterest.BinnedSensor.YBinning";
        /// <summary>
        /// Name of the ReadoutControl.RegionsOfInterest.BinningProvider setting expressed as a
        /// <see cref="RegionOfInterestBinningProvider"/> enumeration value; valid only for LightField 5.1 (and higher)
        /// </summary>
        public const string ReadoutControlRegionsOfInterestBinningProvider = "Camera.ReadoutControl.RegionsOfInterest.BinningProvider";
        /// <summary>
        /// Name of the ReadoutControl.RegionsOfInterest.CustomRegions setting expressed as a
        /// <see cref="Rectangle"/> enumeration (array) value
        /// </summary>
        public const string ReadoutControlRegionsOfInterestCustomRegions = "Camera.ReadoutControl.RegionsOfInterest.CustomRegions";
        /// <summary>
        /// Name of the ReadoutControl.RegionsOfInterest.FullSensor
        /// <see cref="RegionOfInterestFullSensor"/> enumeration (array) value; valid only for LightField 5.1 (and higher)
        /// </summary>
        public const string ReadoutControlRegionsOfInterestFullSensor = "Camera.ReadoutControl.RegionsOfInterest.FullSensor";
        /// <summary>
        /// Name of the ReadoutControl.RegionsOfInterest.LineSensor.Result setting expressed as a
        /// <see cref="RegionsOfInterestLineSensorResult"/> enumeration (array) value; valid only for LightField 5.1 (and higher)
        /// </summary>
        public const string ReadoutControlRegionsOfInterestLineSensorResult = "Camera.ReadoutControl.RegionsOfInterest.LineSensor.Result";
        /// <summary>
        /// Name of the ReadoutControl.RegionsOfInterest.LineSensor.RowBinning setting expressed as an <see cref="int"/> value
        /// </summary>
        public const string ReadoutControlRegionsOfInterestLineSensorRowBinning = "Camera.ReadoutControl.RegionsOfInterest.LineSensor.RowBinning";
        /// <summary>
        /// Name of the ReadoutControl.RegionsOfInterest.Result setting expressed as a <see cref="RegionsOfInterestResult"/> enumeration
        /// (array) value; valid only for LightField 5.1 (and higher)
        /// </summary>
        public const string ReadoutControlRegionsOfInterestResult = "Camera.ReadoutControl.RegionsOfInterest.Result";
        /// <summary>
        /// Name of the ReadoutControl.RegionsOfInterest.Selection setting expressed as a
        /// <see cref="RegionsOfInterestSelection"/> enumeration value; valid only for LightField 5.1 (and higher)
        /// </summary>
        public const string ReadoutControlRegionsOfInterestSelection = "Camera.ReadoutControl.RegionsOfInterest.Selection";
        /// <summary>
        /// Name of the ReadoutControl.StorageShiftRate setting expressed as a <see cref="double"/> value in megahertz (MHz)
        /// </summary>
        public const string ReadoutControlStorageShiftRate = "Camera.ReadoutControl.StorageShiftRate";
        /// <summary>
        /// Name of the ReadoutControl.Time setting expressed as a <see cref="double"/> value in milliseconds
        /// </summary>
        public const string ReadoutControlTime = "Camera.ReadoutControl.Time";
        /// <summary>
        /// Name of the ReadoutControl.VerticalShiftRate setting expressed as a <see cref="double"/> value in microseconds
        /// </summary>
        public const string ReadoutControlVerticalShiftRate = "Camera.ReadoutControl.VerticalShiftRate";
        /// <summary>
        /// Name of the Sensor.Cleaning.CleanBeforeExposure setting expressed as a <see cref="bool"/> value
        /// </summary>
        public const string SensorCleaningCleanBeforeExposure = "Camera.Sensor.Cleaning.CleanBeforeExposure";
        /// <summary>
        /// Name of the Sensor.Cleaning.CleanSerialRegister setting expressed as a <see cref="bool"/> value
        /// </summary>
        public const string SensorCleaningCleanSerialRegister = "Camera.Sensor.Cleaning.CleanSerialRegister";
        /// <summary>
        /// Name of the Sensor.Cleaning.CleanUntilTrigger setting expressed as a <see cref="bool"/> value
        /// </summary>
        public const string SensorCleaningCleanUntilTrigger = "Camera.Sensor.Cleaning.CleanUntilTrigger";
        /// <summary>
        /// Name of the Sensor.Cleaning.CycleCount setting expressed as an <see cref="int"/> value
        /// </summary>
        public const string SensorCleaningCycleCount = "Camera.Sensor.Cleaning.CycleCount";
        /// <summary>
        /// Name of the Sensor.Cleaning.CycleHeight setting expressed as an <see cref="int"/> value
        /// </summary>
        public const string SensorCleaningCycleHeight = "Camera.Sensor.Cleaning.CycleHeight";
        /// <summary>
        /// Name of the Sensor.Cleaning.FinalSectionCount setting expressed as an <see cref="int"/> value
        /// </summary>
        public const string SensorCleaningFinalSectionCount = "Camera.Sensor.Cleaning.FinalSectionCount";
        /// <summary>
        /// Name of the Sensor.Cleaning.FinalSectionHeight setting expressed as an <see cref="int"/> value
        /// </summary>
        public const string SensorCleaningFinalSectionHeight = "Camera.Sensor.Cleaning.FinalSectionHeight";
        /// <summary>
        /// Name of the Sensor.Cleaning.StopCleaningOnPreTrigger setting expressed as a <see cref="bool"/> value
        /// </summary>
        public const string SensorCleaningStopCleaningOnPreTrigger = "Camera.Sensor.Cleaning.StopCleaningOnPreTrigger";
        /// <summary>
        /// Name of the Sensor.Information.ActiveArea.BottomMargin setting expressed as an <see cref="int"/> value,
        /// which may be read but not written to
        /// </summary>
        public const string SensorInformationActiveAreaBottomMargin = "Camera.Sensor.Information.ActiveArea.BottomMargin";
        /// <summary>
        /// Name of the Sensor.Information.ActiveArea.ExtendedHeight setting expressed as an <see cref="int"/> value,
        /// which may be read but not written to
        /// </summary>
        public const string SensorInformationActiveAreaExtendedHeight = "Camera.Sensor.Information.ActiveArea.ExtendedHeight";
        /// <summary>
        /// Name of the Sensor.Information.ActiveArea.Height setting expressed as an <see cref="int"/> value,
        /// which may be read but not written to
        /// </summary>
        public const string SensorInformationActiveAreaHeight = "Camera.Sensor.Information.ActiveArea.Height";
        /// <summary>
        /// Name of the Sensor.Information.ActiveArea.LeftMargin setting expressed as an <see cref="int"/> value,
        /// which may be read but not written to
        /// </summary>
        public const string SensorInformationActiveAreaLeftMargin = "Camera.Sensor.Information.ActiveArea.LeftMargin";
        /// <summary>
        /// Name of the Sensor.Information.ActiveArea.RightMargin setting expressed as an <see cref="int"/> value,
        /// which may be read but not written to
        /// </summary>
        public const string SensorInformationActiveAreaRightMargin = "Camera.Sensor.Information.ActiveArea.RightMargin";
        /// <summary>
        /// Name of the Sensor.Information.ActiveArea.TopMargin setting expressed as an <see cref="int"/> value,
        /// which may be read but not written to
        /// </summary>
        public const string SensorInformationActiveAreaTopMargin = "Camera.Sensor.Information.ActiveArea.TopMargin";
        /// <summary>
        /// Name of the Sensor.Information.ActiveArea.Width setting expressed as an <see cref="int"/> value,
        /// which may be read but not written to
        /// </summary>
        public const string SensorInformationActiveAreaWidth = "Camera.Sensor.Information.ActiveArea.Width";
        /// <summary>
        /// Name of the Sensor.Information.CcdCharacteristics setting expressed as a
        /// <see cref="CcdCharacteristics"/> enumeration of option flags, which may be read but not written to
        /// </summary>
        public const string SensorInformationCcdCharacteristics = "Camera.Sensor.Information.CcdCharacteristics";
        /// <summary>
        /// Name of the Sensor.Information.MaskedArea.BottomMargin setting expressed as an <see cref="int"/> value,
        /// which may be read but not written to
        /// </summary>
        public const string SensorInformationMaskedAreaBottomMargin = "Camera.Sensor.Information.MaskedArea.BottomMargin";
        /// <summary>
        /// Name of the Sensor.Information.MaskedArea.Height setting expressed as an <see cref="int"/> value,
        /// which may be read but not written to
        /// </summary>
        public const string SensorInformationMaskedAreaHeight = "Camera.Sensor.Information.MaskedArea.Height";
        /// <summary>
        /// Name of the Sensor.Information.MaskedArea.TopMargin setting expressed as an <see cref="int"/> value,
        /// which may be read but not written to
        /// </summary>
        public const string SensorInformationMaskedAreaTopMargin = "Camera.Sensor.Information.MaskedArea.TopMargin";
        /// <summary>
        /// Name of the Sensor.Information.Pixel.GapHeight setting expressed as a <see cref="double"/> value in cm,
        /// which may be read but not written to
        /// </summary>
        public const string SensorInformationPixelGapHeight = "Camera.Sensor.Information.Pixel.GapHeight";
        /// <summary>
        /// Name of the Sensor.Information.Pixel.GapWidth setting expressed as a <see cref="double"/> value in cm,
        /// which may be read but not written to
        /// </summary>
        public const string SensorInformationPixelGapWidth = "Camera.Sensor.Information.Pixel.GapWidth";
        /// <summary>
        /// Name of the Sensor.Information.Pixel.Height setting expressed as a <see cref="double"/> value in cm,
        /// which may be read but not written to
        /// </summary>
        public const string SensorInformationPixelHeight = "Camera.Sensor.Information.Pixel.Height";
        /// <summary>
        /// Name of the Sensor.Information.Pixel.Width setting expressed as a <see cref="double"/> value in cm,
        /// which may be read but not written to
        /// </summary>
        public const string SensorInformationPixelWidth = "Camera.Sensor.Information.Pixel.Width";
        /// <summary>
        /// Name of the Sensor.Information.Secondary.ActiveArea.Height setting expressed as an <see cref="int"/> value,
        /// which may be read but not written to
        /// </summary>
        public const string SensorInformationSecondaryActiveAreaHeight = "Camera.Sensor.Information.Secondary.ActiveArea.Height";
        /// <summary>
        /// Name of the Sensor.Information.Secondary.MaskedArea.Height setting expressed as an <see cref="int"/> value,
        /// which may be read but not written to
        /// </summary>
        public const string SensorInformationSecondaryMaskedAreaHeight = "Camera.Sensor.Information.Secondary.MaskedArea.Height";
        /// <summary>
        /// Name of the Sensor.Information.SensorName setting expressed as a <see cref="String"/> value,
        /// which may be read but not written to
        /// </summary>
        public const string SensorInformationSensorName = "Camera.Sensor.Information.SensorName";
        /// <summary>
        /// Name of the Sensor.Information.Type setting expressed as a <see cref="SensorType"/> enumeration value,
        /// which may be read but not written to
        /// </summary>
        public const string SensorInformationType = "Camera.Sensor.Information.Type";
        /// <summary>
        /// Name of the Sensor.Layout.ActiveArea.BottomMargin setting expressed as an <see cref="int"/> value
        /// </summary>
        public const string SensorLayoutActiveAreaBottomMargin = "Camera.Sensor.Layout.ActiveArea.BottomMargin";
        /// <summary>
        /// Name of the Sensor.Layout.ActiveArea.ExtendedHeight setting expressed as an <see cref="int"/> value
        /// </summary>
        public const string SensorLayoutActiveAreaExtendedHeight = "Camera.Sensor.Layout.ActiveArea.ExtendedHeight";
        /// <summary>
        /// Name of the Sensor.Layout.ActiveArea.Height setting expressed as an <see cref="int"/> value
        /// </summary>
        public const string SensorLayoutActiveAreaHeight = "Camera.Sensor.Layout.ActiveArea.Height";
        /// <summary>
        /// Name of the Sensor.Layout.ActiveArea.LeftMargin setting expressed as an <see cref="int"/> value
        /// </summary>
        public const string SensorLayoutActiveAreaLeftMargin = "Camera.Sensor.Layout.ActiveArea.LeftMargin";
        /// <summary>
        /// Name of the Sensor.Layout.ActiveArea.RightMargin setting expressed as an <see cref="int"/> value
        /// </summary>
        public const string SensorLayoutActiveAreaRightMargin = "Camera.Sensor.Layout.ActiveArea.RightMargin";
        /// <summary>
        /// Name of the Sensor.Layout.ActiveArea.TopMargin setting expressed as an <see cref="int"/> value
        /// </summary>
        public const string SensorLayoutActiveAreaTopMargin = "Camera.Sensor.Layout.ActiveArea.TopMargin";
        /// <summary>
        /// Name of the Sensor.Layout.ActiveArea.Width setting expressed as an <see cref="int"/> value
        /// </summary>
        public const string SensorLayoutActiveAreaWidth = "Camera.Sensor.Layout.ActiveArea.Width";
        /// <summary>
        /// Name of the Sensor.Layout.MaskedArea.BottomMargin setting expressed as an <see cref="int"/> value
        /// </summary>
        public const string SensorLayoutMaskedAreaBottomMargin = "Camera.Sensor.Layout.MaskedArea.BottomMargin";
        /// <summary>
        /// Name of the Sensor.Layout.MaskedArea.Height setting expressed as an <see cref="int"/> value
        /// </summary>
        public const string SensorLayoutMaskedAreaHeight = "Camera.Sensor.Layout.MaskedArea.Height";
        /// <summary>
        /// Name of the Sensor.Layout.MaskedArea.TopMargin setting expressed as an <see cref="int"/> value
        /// </summary>
        public const string SensorLayoutMaskedAreaTopMargin = "Camera.Sensor.Layout.MaskedArea.TopMargin";
        /// <summary>
        /// Name of the Sensor.Layout.Secondary.ActiveArea.Height setting expressed as an <see cref="int"/> value
        /// </summary>
        public const string SensorLayoutSecondaryActiveAreaHeight = "Camera.Sensor.Layout.Secondary.ActiveArea.Height";
        /// <summary>
        /// Name of the Sensor.Layout.Secondary.MaskedArea.Height setting expressed as an <see cref="int"/> value
        /// </summary>
        public const string SensorLayoutSecondaryMaskedAreaHeight = "Camera.Sensor.Layout.Secondary.MaskedArea.Height";
        /// <summary>
        /// Name of the Sensor.Temperature.CoolingFanStatus setting expressed as a
        /// <see cref="CoolingFanStatus"/> enumeration value, which may be read but not written to
        /// </summary>
        public const string SensorTemperatureCoolingFanStatus = "Camera.Sensor.Temperature.CoolingFanStatus";
        /// <summary>
        /// Name of the Sensor.Temperature.DisableCoolingFan setting expressed as a <see cref="bool"/> value;
        /// valid only for LightField 5.1 (and higher)
        /// </summary>
        public const string SensorTemperatureDisableCoolingFan = "Camera.Sensor.Temperature.DisableCoolingFan";
        /// <summary>
        /// Name of the Sensor.Temperature.EnableSensorWindowHeater setting expressed as a <see cref="bool"/> value;
        /// valid only for LightField 5.1 (and higher)
        /// </summary>
        public const string SensorTemperatureEnableSensorWindowHeater = "Camera.Sensor.Temperature.EnableSensorWindowHeater";
        /// <summary>
        /// Name of the Sensor.Temperature.Reading setting expressed as a <see cref="double"/> value in degrees Celsius
        /// </summary>
        public const string SensorTemperatureReading = "Camera.Sensor.Temperature.Reading";
        /// <summary>
        /// Name of the Sensor.Temperature.SetPoint setting expressed as a <see cref="double"/> value in degrees Celsius
        /// </summary>
        public const string SensorTemperatureSetPoint = "Camera.Sensor.Temperature.SetPoint";
        /// <summary>
        /// Name of the Sensor.Temperature.Status setting expressed as a
        /// <see cref="TorleTo.SensingDevices.SensorTemperatureStatus"/>  enumeration value, which may be read but not written to
        /// </summary>
        public const string SensorTemperatureStatus = "Camera.Sensor.Temperature.Status";
        /// <summary>
        /// Name of the Sensor.Temperature.VacuumStatus setting expressed as a
        /// <see cref="VacuumStatus"/>  enumeration value; valid only for LightField 5.1 (and higher)
        /// </summary>
        public const string SensorTemperatureVacuumStatus = "Camera.Sensor.Temperature.VacuumStatus";
        /// <summary>
        /// Name of the ShutterTiming.ClosingDelay setting expressed as a <see cref="double"/> value in milliseconds
        /// </summary>
        public const string ShutterTimingClosingDelay = "Camera.ShutterTiming.ClosingDelay";
        /// <summary>
        /// Name of the ShutterTiming.DelayResolution setting expressed as a <see cref="double"/> value in milliseconds,
        /// which may be read but not written to
        /// </summary>
        public const string ShutterTimingDelayResolution = "Camera.ShutterTiming.DelayResolution";
        /// <summary>
        /// Name of the ShutterTiming.ExposureTime setting expressed as a <see cref="double"/> value in milliseconds
        /// </summary>
        public const string ShutterTimingExposureTime = "Camera.ShutterTiming.ExposureTime";
        /// <summary>
        /// Name of the ShutterTiming.InactiveModeResult setting expressed as a <see cref="ShutterTimingInactiveModeResult"/>
        /// enumeration value, which may be read but not written to; valid only for LightField 5.1 (and higher)
        /// </summary>
        public const string ShutterTimingInactiveModeResult = "Camera.ShutterTiming.InactiveModeResult";
        /// <summary>
        /// Name of the ShutterTiming.Mode setting expressed as a <see cref="ShutterTimingMode"/> enumeration value
        /// </summary>
        public const string ShutterTimingMode = "Camera.ShutterTiming.Mode";
        /// <summary>
        /// Name of the ShutterTiming.OpeningDelay setting expressed as a <see cref="double"/> value in milliseconds
        /// </summary>
        public const string ShutterTimingOpeningDelay = "Camera.ShutterTiming.OpeningDelay";
        /// <summary>
        /// Name of the ShutterTiming.Shutter.Active setting expressed as a <see cref="int"/> value
        /// </summary>
        public const string ShutterTimingShutterActive = "Camera.ShutterTiming.Shutter.Active";
        /// <summary>
        /// Name of the ShutterTiming.Shutter.External.Status setting expressed as a
        /// <see cref="ShutterStatus"/> enumeration value, which may be read but not written to
        /// </summary>
        public const string ShutterTimingShutterExternalStatus = "Camera.ShutterTiming.Shutter.External.Status";
        /// <summary>
        /// Name of the ShutterTiming.Shutter.External.Type setting expressed as a
        /// <see cref="ShutterType"/> enumeration value, which may be read but not written to
        /// </summary>
        public const string ShutterTimingShutterExternalType = "Camera.ShutterTiming.Shutter.External.Type";

        /// <summary>
        /// Name of the ShutterTiming.Shutter.Internal.Status setting expressed as a
        /// <see cref="ShutterStatus"/> enumeration value, which may be read but not written to
        /// </summary>
        public const string ShutterTimingShutterInternalStatus = "Camera.ShutterTiming.Shutter.Internal.Status";
        /// <summary>
        /// Name of the ShutterTiming.Shutter.Internal.Type setting expressed as a
        /// <see cref="ShutterType"/> enumeration value, which may be read but not written to
        /// </summary>
        public const string ShutterTimingShutterInternalType = "Camera.ShutterTiming.Shutter.Internal.Type";
        /// <summary>
        /// Name of the Spectrograph.CalibrationInformation.FocalLength setting expressed as a <see cref="double"/> value in nanometers,
        /// which may be read but not written to
        /// </summary>
        public const string SpectrographCalibrationInformationFocalLength = "Camera.Spectrograph.CalibrationInformation.FocalLength";
        /// <summary>
        /// Name of the Spectrograph.CalibrationInformation.InclusionAngle setting expressed as a <see cref="double"/> value in degrees,
        /// which may be read but not written to
        /// </summary>
        public const string SpectrographCalibrationInformationInclusionAngle = "Camera.Spectrograph.CalibrationInformation.InclusionAngle";
        /// <summary>
        /// Name of the Spectrograph.CalibrationInformation.SensorAngle setting expressed as a <see cref="double"/> value in degrees,
        /// which may be read but not written to
        /// </summary>
        public const string SpectrographCalibrationInformationSensorAngle = "Camera.Spectrograph.CalibrationInformation.SensorAngle";
        /// <summary>
        /// Name of the Spectrograph.CenterWavelength.Reading setting expressed as a <see cref="double"/> value show units specified
        /// by the Spectrograph.Units setting, which may be read but not written to
        /// </summary>
        public const string SpectrographCenterWavelengthReading = "Camera.Spectrograph.CenterWavelength.Reading";
        /// <summary>
        /// Name of the Spectrograph.CenterWavelength.SetPoint setting expressed as a <see cref="double"/> value presented in
        /// units specified by the Spectrograph.Units setting
        /// </summary>
        public const string SpectrographCenterWavelengthSetPoint = "Camera.Spectrograph.CenterWavelength.SetPoint";
        /// <summary>
        /// Name of the Spectrograph.CenterWavelength.Status setting expressed as a
        /// <see cref="CenterWavelengthStatus"/> enumeration value, which may be read but not written to
        /// </summary>
        public const string SpectrographCenterWavelengthStatus = "Camera.Spectrograph.CenterWavelength.Status";

        /// <summary>
        /// Name of the Spectrograph.Grating.BlazingWavelength setting expressed as a
        /// <see cref="double"/> value in nanometers, which may be read but not written to
        /// </summary>
        public const string SpectrographGratingBlazingWavelength = "Camera.Spectrograph.Grating.BlazingWavelength";
        /// <summary>
        /// Name of the Spectrograph.Grating.Coating setting expressed as a
        /// <see cref="GratingCoating"/> enumeration value, which may be read but not written to
        /// </summary>
        public const string SpectrographGratingCoating = "Camera.Spectrograph.Grating.Coating";
        /// <summary>
        /// Name of the Spectrograph.Grating.GrooveDensity setting expressed as an <see cref="int"/> value
        /// in grooves per millimeter, which may be read but not written to
        /// </summary>
        public const string SpectrographGratingGrooveDensity = "Camera.Spectrograph.Grating.GrooveDensity";

        /// <summary>
        /// Name of the Spectrograph.Grating.Type setting expressed as a
        /// <see cref="GratingType"/> enumeration value, which may be read but not written to
        /// </summary>
        public const string SpectrographGratingType = "Camera.Spectrograph.Grating.Type";

        /// <summary>
        /// Deprecated; name of the HardwareIO.AuxOutput setting
        /// </summary>
        [Obsolete("Use HardwareIOAuxOutputGate instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public const string HardwareIOAuxOutput = "Camera.HardwareIO.AuxOutput";

        /// <summary>
        /// Deprecated; name of the HardwareIO.EnableAuxOutput setting expressed as a <see cref="bool"/> value
        /// </summary>
        [Obsolete("Use HardwareIOAuxOutputEnabled instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public const string HardwareIOEnableAuxOutput = "Camera.HardwareIO.EnableAuxOutput";
        /// <summary>
        /// Deprecated; previously used with software version 1 applications
        /// to specify the setting name corresponding to "Trigger Determination" hardware io feature
        /// </summary>
        [Obsolete("Use HardwareIOTriggerDetermination instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public const string HardwareIOTriggerDeterminationV1 = "Camera.HardwareIO.TriggerDetermination";
        /// <summary>
        /// Deprecated; previously used with software version 1 applications
        /// to specify the setting name corresponding to "Trigger Response" hardware io feature
        /// </summary>
        [Obsolete("Use HardwareIOTriggerResponse instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public const string HardwareIOTriggerResponseV1 = "Camera.HardwareIO.TriggerResponse";

        /// <summary>
        /// Deprecated; name of the Intensifier.Gating.Dif.EndingGate setting expressed as a <see cref="double"/> value in nanoseconds
        /// </summary>
        [Obsolete("Use GatingDifEndingGate instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public const string IntensifierGatingDifEndingGate = "Camera.Intensifier.Gating.Dif.EndingGate";
        /// <summary>
        /// Deprecated; name of the Intensifier.Gating.Dif.StartingGate setting expressed as a <see cref="double"/> value in nanoseconds
        /// </summary>
        [Obsolete("Use GatingDifStartingGate instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public const string IntensifierGatingDifStartingGate = "Camera.Intensifier.Gating.Dif.StartingGate";
        /// <summary>
        /// Deprecated; name of the Intensifier.Gating.Mode setting expressed as a <see cref="TorleTo.SensingDevices.GatingMode"/> enumeration value
        /// </summary>
        [Obsolete("Use GatingMode instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public const string IntensifierGatingMode = "Camera.Intensifier.Gating.Mode";
        /// <summary>
        /// Deprecated; name of the Intensifier.Gating.RepetitiveGate setting expressed as a <see cref="double"/> value in nanoseconds
        /// </summary>
        [Obsolete("Use GatingRepetitiveGate instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public const string IntensifierGatingRepetitiveGate = "Camera.Intensifier.Gating.RepetitiveGate";
        /// <summary>
        /// Deprecated; name of the Intensifier.Gating.Sequential.EndingGate setting expressed as a <see cref="double"/> value in nanoseconds
        /// </summary>
        [Obsolete("Use GatingSequentialEndingGate instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public const string IntensifierGatingSequentialEndingGate = "Camera.Intensifier.Gating.Sequential.EndingGate";
        /// <summary>
        /// Deprecated; name of the Intensifier.Gating.Sequential.GateStepCount setting expressed as an <see cref="int"/> value
        /// </summary>
        [Obsolete("Use GatingSequentialGateStepCount instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public const string IntensifierGatingSequentialGateStepCount = "Camera.Intensifier.Gating.Sequential.GateStepCount";
        /// <summary>
        /// Deprecated; name of the Intensifier.Gating.Sequential.GateStepIterations setting expressed as an <see cref="int"/> value
        /// </summary>
        [Obsolete("Use GatingSequentialGateStepIterations instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public const string IntensifierGatingSequentialGateStepIterations = "Camera.Intensifier.Gating.Sequential.GateStepIterations";
        /// <summary>
        /// Deprecated; name of the Intensifier.Gating.Sequential.StartingGate setting expressed as a <see cref="double"/> value in nanoseconds
        /// </summary>
        [Obsolete("Use GatingSequentialStartingGate instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public const string IntensifierGatingSequentialStartingGate = "Camera.Intensifier.Gating.Sequential.StartingGate";
        /// <summary>
        /// Deprecated; name of the Intensifier.IEM.Gain setting expressed as an <see cref="int"/> value
        /// </summary>
        [Obsolete("Use IntensifierEMIccdGain instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public const string IntensifierIEMGain = "Camera.Intensifier.IEM.Gain";
        /// <summary>
        /// Deprecated; name of the Intensifier.IEM.GainControlMode setting
        /// </summary>
        [Obsolete("Use IntensifierEMIccdGainControlMode instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public const string IntensifierIEMGainControlMode = "Camera.Intensifier.IEM.GainControlMode";

    }
}
