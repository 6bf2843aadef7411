/*
 * Describes a background-correction step that takes one primary input and a reference file path,
 * and reports how it reshapes data moving through a processing chain. Public static methods
 * compute frame flow and output formats from the path alone, and the instance overrides pass them
 * the stored ReferenceFullPath, so results can be known before a process is built.
 */
using System;

using TorleTo.DataStorage;
using TorleTo.SensingDevices;

namespace TorleTo.DataProcessing
{
	public sealed class BackgroundCorrectionDataProcess :
		ReferenceFileDataProcess
	{
		public BackgroundCorrectionDataProcess(string referenceFullPath, DataProcessSource primaryInputSource)
			: base("Background Correction", referenceFullPath, primaryInputSource) { }

		public static FrameFlow GetFrameFlow(string referenceFullPath)
		{
			if (referenceFullPath == null) { throw new ArgumentNullException("referenceFullPath"); }

			return FrameFlow.Normal;
		}

		public static FrameDataFormat GetOutputFrameFormat(string referenceFullPath, FrameDataFormat input)
		{
			if (referenceFullPath == null) { throw new ArgumentNullException("referenceFullPath"); }
			if (input == null) { throw new ArgumentNullException("input"); }

			// The pixel format is passed to PixelDataFormatInfo.Promote together with
			// MonochromeFloating32, and With is given only that pixel format; the path is checked
			// for null but does not affect the result.
			return
				input.With(pixelFormat: PixelDataFormatInfo.Promote(input.PixelFormat, PixelDataFormat.MonochromeFloating32));
		}

		public static SensorDataFormat GetOutputSensorFormat(string referenceFullPath, SensorDataFormat input)
		{
			if (referenceFullPath == null) { throw new ArgumentNullException("referenceFullPath"); }

			return input;
		}

		protected override FrameFlow FrameFlowCore
		{
			get { return GetFrameFlow(this.ReferenceFullPath); }
		}

		protected override FrameDataFormat GetOutputFrameFormatCore(
			FrameDataFormat input,
			FrameDataFormat initialFrameFormat,
			SensorDataFormat initialSensorFormat)
		{
			return GetOutputFrameFormat(this.ReferenceFullPath, input);
		}

		protected override SensorDataFormat GetOutputSensorFormatCore(
			SensorDataFormat input,
			FrameDataFormat initialFrameFormat,
			SensorDataFormat initialSensorFormat)
		{
			return GetOutputSensorFormat(this.ReferenceFullPath, input);
		}
	}
}
