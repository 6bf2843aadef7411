/*
 * Describes a blemish-correction step driven by a defect map file given by full path. The
 * constructor accepts only paths that the shared csv validator reports no error for, and Equals
 * matches on the path plus base state. Static methods give frame flow and formats from the path
 * alone, and the instance overrides pass the stored path to them. Frames and sensor data keep
 * their input formats.
 */
using System;

using TorleTo.DataStorage;
using TorleTo.SensingDevices;
using TorleTo.SupportServices.Validation;

namespace TorleTo.DataProcessing
{
	public sealed class BlemishCorrectionDataProcess :
		DataProcess
	{
		/// <summary>
		/// All instances share this validator, built with PathValidationRules.None and the csv
		/// extension; any non-null result from ValidateFullPath counts as a rejection.
		/// </summary>
		static readonly PathValidator validator_ = new PathValidator(
			PathValidationRules.None,
			extension: "csv");

		public BlemishCorrectionDataProcess(string defectMapFullPath, DataProcessSource primaryInputSource)
			: base(
			"Blemish Correction",
			DataProcessDetails.ModifiesData,
			primaryInputSource)
		{
			if (defectMapFullPath == null) { throw new ArgumentNullException("defectMapFullPath"); }

			if (validator_.ValidateFullPath(defectMapFullPath) != null)
			{
				throw new ArgumentException("Defect map full path is malformed.", "defectMapFullPath");
			}

			this.DefectMapFullPath = defectMapFullPath;
		}

		public string DefectMapFullPath { get; private set; }

		public static FrameFlow GetFrameFlow(string defectMapFullPath)
		{
			if (defectMapFullPath == null) { throw new ArgumentNullException("defectMapFullPath"); }

			return FrameFlow.Normal;
		}

		public static FrameDataFormat GetOutputFrameFormat(string defectMapFullPath, FrameDataFormat input)
		{
			if (defectMapFullPath == null) { throw new ArgumentNullException("defectMapFullPath"); }
			if (input == null) { throw new ArgumentNullException("input"); }

			return input;
		}

		public static SensorDataFormat GetOutputSensorFormat(string defectMapFullPath, SensorDataFormat input)
		{
			if (defectMapFullPath == null) { throw new ArgumentNullException("defectMapFullPath"); }

			return input;
		}

		public override bool Equals(DataProcess other)
		{
			BlemishCorrectionDataProcess converted = other as BlemishCorrectionDataProcess;

			if (ReferenceEquals(converted, null)) { return false; }
			if (ReferenceEquals(this, converted)) { return true; }

			// Paths are compared with string ==, which is ordinal and case-sensitive, so two
			// spellings of one file that differ only in letter case are not equal here.
			return
				this.DefectMapFullPath == converted.DefectMapFullPath &&
				base.EqualsCore(converted);
		}

		protected override FrameFlow FrameFlowCore
		{
			get { return GetFrameFlow(this.DefectMapFullPath); }
		}

		protected override FrameDataFormat GetOutputFrameFormatCore(
			FrameDataFormat input,
			FrameDataFormat initialFrameFormat,
			SensorDataFormat initialSensorFormat)
		{
			return GetOutputFrameFormat(this.DefectMapFullPath, input);
		}

		protected override SensorDataFormat GetOutputSensorFormatCore(
			SensorDataFormat input,
			FrameDataFormat initialFrameFormat,
			SensorDataFormat initialSensorFormat)
		{
			return GetOutputSensorFormat(this.DefectMapFullPath, input);
		}
	}
}
