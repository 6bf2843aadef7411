/*
 * Describes an intensity-calibration step that divides frames by a reference file, with a
 * normalization option, and reports its effect on frame flow and formats. Frame flow is always
 * normal and the sensor format passes through. The pixel format is promoted to floating point.
 * Each static helper rejects a null reference path. The Core overrides supply the base class's
 * ReferenceFullPath and the stored Normalization. Equality compares the normalization plus the
 * base state.
 */
using System;
using TorleTo.DataProcessing;
using TorleTo.DataStorage;
using TorleTo.SensingDevices;

namespace TorleTo.DataProcessing
{
	/// <summary>
	/// Divides the elements in the destination data frame with those of a previously
	/// created corresponding source data frame.
	/// </summary>
	public sealed class IntensityCalibrationDataProcess : ReferenceFileDataProcess
	{
		public IntensityCalibrationDataProcess(string referenceFullPath, IntensityCalibrationNormalization normalization, DataProcessSource primaryInputSource)
			: base("Intensity Calibration", referenceFullPath, primaryInputSource)
		{
			// The base constructor receives the reference path, so only the normalization is
			// stored here.
			Normalization = normalization;
		}

		public IntensityCalibrationNormalization Normalization { get; private set; }

		public static FrameFlow GetFrameFlow(string referenceFullPath, IntensityCalibrationNormalization normalization)
		{
			// Only the path is checked; calibration maps each input frame to one output frame, so
			// the flow stays normal.
			if (referenceFullPath == null)
				throw new ArgumentNullException("referenceFullPath");
			return FrameFlow.Normal;
		}

		public static FrameDataFormat GetOutputFrameFormat(string referenceFullPath, IntensityCalibrationNormalization normalization, FrameDataFormat input)
		{
			if (referenceFullPath == null)
				throw new ArgumentNullException("referenceFullPath");
			if (input == null)
				throw new ArgumentNullException("input");

			// Promote to floating point so the calibration ratios are kept in the output.
			return input.With(
				pixelFormat: PixelDataFormatInfo.Promote(input.PixelFormat, PixelDataFormat.MonochromeFloating32));
		}

		public static TorleTo.SensingDevices.SensorDataFormat GetOutputSensorFormat(string referenceFullPath, IntensityCalibrationNormalization normalization, TorleTo.SensingDevices.SensorDataFormat input)
		{
			// The null-path check matches the other helpers, even though the sensor format is
			// returned unchanged.
			if (referenceFullPath == null)
				throw new ArgumentNullException("referenceFullPath");
			return input;
		}

		public override bool Equals(DataProcess other)
		{
			var intensityCalibration = other as IntensityCalibrationDataProcess;
			if (ReferenceEquals(intensityCalibration, null))
				return false;
			if (ReferenceEquals(this, intensityCalibration))
				return true;

			// The reference path is not compared here, so any path comparison is left to
			// EqualsCore.
			return this.Normalization == intensityCalibration.Normalization
				&& this.EqualsCore(intensityCalibration);
		}

		protected override FrameFlow FrameFlowCore
		{
			// ReferenceFullPath comes from the ReferenceFileDataProcess base class.
			get { return GetFrameFlow(ReferenceFullPath, Normalization); }
		}

		protected override FrameDataFormat GetOutputFrameFormatCore(FrameDataFormat input, FrameDataFormat initialFrameFormat, TorleTo.SensingDevices.SensorDataFormat initialSensorFormat)
		{
			return GetOutputFrameFormat(ReferenceFullPath, Normalization, input);
		}

		protected override TorleTo.SensingDevices.SensorDataFormat GetOutputSensorFormatCore(TorleTo.SensingDevices.SensorDataFormat input, FrameDataFormat initialFrameFormat, TorleTo.SensingDevices.SensorDataFormat initialSensorFormat)
		{
			return GetOutputSensorFormat(ReferenceFullPath, Normalization, input);
		}
	}
}
