using System;
using System.Linq;
using TorleTo.DataProcessing;
using TorleTo.DataStorage;
using TorleTo.SensingDevices;
using TorleTo.SupportServices.Utilities;

namespace TorleTo.DataProcessing
{
	/// <summary>
	/// Orients the source appropriately.
	/// </summary>
	public sealed class OrientationCorrectionDataProcess : DataProcess
	{
		public OrientationCorrectionDataProcess(ImageOrientation orientationApplied, DataProcessSource primaryInputSource)
			: base("Orientation Correction", DataProcessDetails.ModifiesLayout, primaryInputSource)
		{
			OrientationApplied = orientationApplied;
		}

		public ImageOrientation OrientationApplied { get; private set; }

		/// <summary>
		/// Reorienting maps each input frame to one output frame, so the flow never changes.
		/// </summary>
		public static FrameFlow GetFrameFlow(ImageOrientation orientationApplied)
		{
			return FrameFlow.Normal;
		}

		/// <summary>
		/// Only the region sizes change; the pixel format is kept.
		/// </summary>
		public static FrameDataFormat GetOutputFrameFormat(ImageOrientation orientationApplied, FrameDataFormat input)
		{
			if (input == null)
				throw new ArgumentNullException("input");

			// Image doesn't actually change if the rotation is zero.
			if ((orientationApplied & ImageOrientation.RotatedClockwise) == 0)
				return input;

			// Regions just switch height and width in rotation.
			return input.With(regionFormats: input.RegionFormats.Select(r => r.With(height: r.Width, width: r.Height)));
		}

		public static TorleTo.SensingDevices.SensorDataFormat GetOutputSensorFormat(ImageOrientation orientationApplied, TorleTo.SensingDevices.SensorDataFormat input)
		{
			// Without a sensor format there are no regions to transform, so just skip it.
			if (input == null)
				return null;

			// No applied orientation leaves the format unchanged.
			if (orientationApplied == ImageOrientation.Normal)
				return input;

			// Both the applied orientation and current orientation determine the target orientation.
			ImageOrientation relativeOrientation = ImageCoordinateConverter.ConvertToRelativeOrientation(input.Orientation, orientationApplied);
			// The target orientation is combined from the current orientation and the relative
			// change, so a sensor format already rotated keeps its rotation when more is applied.
			ImageOrientation targetOrientation = ImageCoordinateConverter.CreateTargetOrientation(input.Orientation, relativeOrientation);

			// Once those are figured out, the regions can be properly transformed.
			var imageCoordinateTransformer = new ImageCoordinateConverter(input, targetOrientation);
			// Every region is mapped into the target coordinates so that region positions still
			// match the reoriented image.
			var rotatedRegions = new RegionOfInterestCollection(input.Regions
				.Select<RegionOfInterest, RegionOfInterest>(r => imageCoordinateTransformer.ConvertToRegion(r))
				.ToList());

			// Orientation and regions are updated together, keeping region coordinates consistent
			// with the reported orientation.
			return input.With(
				orientation: targetOrientation,
				regions: rotatedRegions);
		}

		public override bool Equals(DataProcess other)
		{
			var orientationCorrection = other as OrientationCorrectionDataProcess;
			if (ReferenceEquals(orientationCorrection, null))
				return false;
			if (ReferenceEquals(this, orientationCorrection))
				return true;

			return OrientationApplied == orientationCorrection.OrientationApplied && this.EqualsCore(orientationCorrection);
		}

		protected override FrameFlow FrameFlowCore
		{
			get { return GetFrameFlow(OrientationApplied); }
		}

		protected override FrameDataFormat GetOutputFrameFormatCore(FrameDataFormat input, FrameDataFormat initialFrameFormat, TorleTo.SensingDevices.SensorDataFormat initialSensorFormat)
		{
			return GetOutputFrameFormat(OrientationApplied, input);
		}

		protected override TorleTo.SensingDevices.SensorDataFormat GetOutputSensorFormatCore(TorleTo.SensingDevices.SensorDataFormat input, FrameDataFormat initialFrameFormat, TorleTo.SensingDevices.SensorDataFormat initialSensorFormat)
		{
			return GetOutputSensorFormat(OrientationApplied, input);
		}
	}
}
