/*
 * Describes a cosmic-ray correction step configured by a method and a kernel size of 3, 5 or 7.
 * The constructor rejects other sizes, and equality compares method, kernel size and base state.
 * The static methods report Normal flow and unchanged frame and sensor formats whatever the
 * settings. The instance overrides forward the stored settings to those static methods.
 */
using System;

using TorleTo.DataStorage;
using TorleTo.SensingDevices;

namespace TorleTo.DataProcessing
{
	public sealed class CosmicRayCorrectionDataProcess :
		DataProcess
	{
		public CosmicRayCorrectionDataProcess(
			CosmicRayCorrectionMethod method, int kernelSize,
			DataProcessSource primaryInputSource)
			: base(
			"Cosmic Ray Correction",
			DataProcessDetails.ModifiesData,
			primaryInputSource)
		{
			// Only kernel sizes 3, 5 and 7 reach the assignments; for example, 4 throws
			// ArgumentOutOfRangeException before Method is set. The method value itself is not
			// checked.
			switch (kernelSize)
			{
				case 3:
				case 5:
				case 7:
					this.Method = method;
					this.KernelSize = kernelSize;
					break;

				default: throw new ArgumentOutOfRangeException("kernelSize", kernelSize, "Kernel size must be 3, 5, or 7.");
			}
		}

		public CosmicRayCorrectionMethod Method { get; private set; }
		public int KernelSize { get; private set; }

		public static FrameFlow GetFrameFlow(CosmicRayCorrectionMethod method, int kernelSize)
		{
			return FrameFlow.Normal;
		}

		public static FrameDataFormat GetOutputFrameFormat(CosmicRayCorrectionMethod method, int kernelSize, FrameDataFormat input)
		{
			if (input == null) { throw new ArgumentNullException("input"); }

			return input;
		}

		/// <summary>
		/// Unlike the frame overload, a null input is not rejected here and is returned as it is.
		/// </summary>
		public static SensorDataFormat GetOutputSensorFormat(CosmicRayCorrectionMethod method, int kernelSize, SensorDataFormat input)
		{
			return input;
		}

		public override bool Equals(DataProcess other)
		{
			CosmicRayCorrectionDataProcess converted = other as CosmicRayCorrectionDataProcess;

			if (ReferenceEquals(converted, null)) { return false; }
			if (ReferenceEquals(this, converted)) { return true; }

			return
				this.Method == converted.Method &&
				this.KernelSize == converted.KernelSize &&
				base.EqualsCore(converted);
		}

		protected override FrameFlow FrameFlowCore
		{
			get { return GetFrameFlow(this.Method, this.KernelSize); }
		}

		protected override FrameDataFormat GetOutputFrameFormatCore(
			FrameDataFormat input,
			FrameDataFormat initialFrameFormat,
			SensorDataFormat initialSensorFormat)
		{
			return GetOutputFrameFormat(this.Method, this.KernelSize, input);
		}

		protected override SensorDataFormat GetOutputSensorFormatCore(
			SensorDataFormat input,
			FrameDataFormat initialFrameFormat,
			SensorDataFormat initialSensorFormat)
		{
			return GetOutputSensorFormat(this.Method, this.KernelSize, input);
		}
	}
}
