/*
 * Describes a frame-combination step that merges a run of source frames into one output frame by
 * averaging or summing them, and reports how that changes frame flow and pixel format. The static
 * helpers take the method and count as arguments, so the effect can be computed without an
 * instance. The overridden Core members pass the stored Method and FramesCombined to those
 * helpers. Two instances are equal when both values and the base state match.
 */
using System;
using TorleTo.DataProcessing;
using TorleTo.DataStorage;

namespace TorleTo.DataProcessing
{
	/// <summary>
	/// Combines source data frames into a single destination data frame.
	/// </summary>
	public sealed class FrameCombinationDataProcess : DataProcess
	{
		public FrameCombinationDataProcess(FrameCombinationMethod method, long framesCombined, DataProcessSource primaryInputSource)
			: base("Frame Combination", DataProcessDetails.ModifiesData, primaryInputSource)
		{
			// A count of one is accepted; the helpers treat it as a pass-through, while zero or
			// negative counts are rejected here.
			if (framesCombined < 1)
				throw new ArgumentOutOfRangeException("framesCombined", framesCombined, "Frames combined must be positive.");
			Method = method;
			FramesCombined = framesCombined;
		}

		public FrameCombinationMethod Method { get; private set; }
		public long FramesCombined { get; private set; }

		public static FrameFlow GetFrameFlow(FrameCombinationMethod method, long framesCombined)
		{
			// One frame combined changes nothing; otherwise, for example, 4 frames yields new
			// FrameFlow(4, 0, 0).
			if (framesCombined < 2)
				return FrameFlow.Normal;
			return new FrameFlow(framesCombined, 0, 0);
		}

		public static FrameDataFormat GetOutputFrameFormat(FrameCombinationMethod method, long framesCombined, FrameDataFormat input)
		{
			if (input == null)
				throw new ArgumentNullException("input");

			// Below two frames the input format is returned before the method is examined, so even
			// an unsupported method does not throw here.
			if (framesCombined < 2)
				return input;

			PixelDataFormat pixelFormat;
			switch (method)
			{
				case FrameCombinationMethod.Average:
					// Averages are usually fractional, so the pixel format is promoted toward
					// 32-bit floating monochrome.
					pixelFormat = PixelDataFormatInfo.Promote(input.PixelFormat, PixelDataFormat.MonochromeFloating32);
					break;

				case FrameCombinationMethod.Sum:
					// The sum format depends on both the input format and the frame count, since
					// more frames give larger totals.
					pixelFormat = GetSumPixelFormat(input.PixelFormat, framesCombined);
					break;

				default:
					throw new NotSupportedException();
			}

			return input.With(pixelFormat: pixelFormat);
		}

		public static TorleTo.SensingDevices.SensorDataFormat GetOutputSensorFormat(FrameCombinationMethod method, long framesCombined, TorleTo.SensingDevices.SensorDataFormat input)
		{
			// Combining frames leaves the sensor format unchanged, whatever the method and count.
			return input;
		}

		public override bool Equals(DataProcess other)
		{
			var frameCombination = other as FrameCombinationDataProcess;
			if (ReferenceEquals(frameCombination, null))
				return false;
			if (ReferenceEquals(this, frameCombination))
				return true;

			// EqualsCore adds the base-class comparison, so a matching method and count alone are
			// not enough.
			return this.Method == frameCombination.Method
				&& this.FramesCombined == frameCombination.FramesCombined
				&& this.EqualsCore(frameCombination);
		}

		protected override FrameFlow FrameFlowCore
		{
			get { return GetFrameFlow(Method, FramesCombined); }
		}

		protected override FrameDataFormat GetOutputFrameFormatCore(FrameDataFormat input, FrameDataFormat initialFrameFormat, TorleTo.SensingDevices.SensorDataFormat initialSensorFormat)
		{
			return GetOutputFrameFormat(Method, FramesCombined, input);
		}

		protected override TorleTo.SensingDevices.SensorDataFormat GetOutputSensorFormatCore(TorleTo.SensingDevices.SensorDataFormat input, FrameDataFormat initialFrameFormat, TorleTo.SensingDevices.SensorDataFormat initialSensorFormat)
		{
			return GetOutputSensorFormat(Method, FramesCombined, input);
		}
	}
}
