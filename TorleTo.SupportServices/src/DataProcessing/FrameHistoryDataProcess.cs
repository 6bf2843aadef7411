using System;
using TorleTo.DataProcessing;
using TorleTo.DataStorage;
using TorleTo.SensingDevices;

namespace TorleTo.DataProcessing
{
	/// <summary>
	/// Returns the contents of a source data frame and, optionally, contents of the preceding
	/// data frames to the destination data frame.
	/// </summary>
	public sealed class FrameHistoryDataProcess : DataProcess
	{
		public FrameHistoryDataProcess(int? frameNumber, int? historicFrameOffset, bool? isHistoryWindowed, DataProcessSource primaryInputSource)
			: base("Frame History", DataProcessDetails.None, primaryInputSource)
		{
			// Null values pass these comparisons because lifted comparisons with null are false,
			// so each rule applies only to a supplied value.
			if (frameNumber <= 0)
				throw new ArgumentOutOfRangeException("frameNumber", frameNumber, "Frame number must be positive.");
			// A historic offset of one or more is rejected, so offsets are zero or negative; -3
			// means three frames before the current one.
			if (historicFrameOffset >= 1)
				throw new ArgumentOutOfRangeException("historicFrameOffset", historicFrameOffset, "Historic frame offset is positive.");
			// Exactly one of frame number and historic offset must be supplied; both or neither
			// throws.
			if (frameNumber.HasValue == historicFrameOffset.HasValue)
				throw new ArgumentException("Frame number and historic frame offset are mutually exclusive.", "historicFrameOffset");
			// Windowing only has meaning with a historic offset, so the two are supplied together
			// or not at all.
			if (historicFrameOffset.HasValue != isHistoryWindowed.HasValue)
				throw new ArgumentException("Historic frame offset and history windowed must be supplied together if supplied at all.", "isHistoryWindowed");

			FrameNumber = frameNumber;
			HistoricFrameOffset = historicFrameOffset;
			IsHistoryWindowed = isHistoryWindowed;
		}

		// When supplied, number of the frame to use from the primary input source.
		public int? FrameNumber { get; private set; }
		// When supplied, the non-positive offset of the history frames preceding the current frame.
		public int? HistoricFrameOffset { get; private set; }
		// When supplied, whether history frames are delivered one at a time rather than all at once.
		public bool? IsHistoryWindowed { get; private set; }

		/// <summary>
		/// Validates like the constructor except for the value ranges, so out-of-range values
		/// passed here fall back to normal flow below.
		/// </summary>
		public static FrameFlow GetFrameFlow(
			int? frameNumber,
			int? historicFrameOffset,
			bool? isHistoryWindowed,
			DataProcessSource primaryInputSource)
		{
			// An indexed frame and a historic frame is not allowed because it is ambiguous which frame to pull.
			if (frameNumber.HasValue == historicFrameOffset.HasValue)
				throw new ArgumentException("Frame number and historic frame offset are mutually exclusive.", "historicFrameOffset");
			if (historicFrameOffset.HasValue != isHistoryWindowed.HasValue)
				throw new ArgumentException("Historic frame offset and history windowed must be supplied together if supplied at all.", "isHistoryWindowed");
			if (primaryInputSource == null)
				throw new ArgumentNullException("primaryInputSource");

			// No frames required, just limited to available frames.
			if (frameNumber <= 0)
				return FrameFlow.Normal;

			// No frames required, just limited to available frames.
			if (historicFrameOffset > 0)
				return FrameFlow.Normal;

			// File frame number by definition can't wrap, and no history frames are sought, so no frame flow change.
			bool primaryInputIsFile = (primaryInputSource as DataFileDataSource) != null;
			// A frame from a file is read by its number, so no preceding frames need holding back.
			if (frameNumber.HasValue && primaryInputIsFile)
				return FrameFlow.Normal;

			// For an indexed frame, grab the count before it. Otherwise, if history is windowed, return the max history frames, or zero frames otherwise.
			int preceding = frameNumber - 1 ?? (isHistoryWindowed.Value
				? -historicFrameOffset.Value
				: 0);
			// Grab all history frames at once when not windowed, otherwise one frame at a time.
			int atOnce = isHistoryWindowed == false
				? 1 - historicFrameOffset.Value
				: 1;
			// Only return something if the values are not default for compactness.
			FrameFlow frameFlow = (atOnce != 1 || preceding != 0)
				? new FrameFlow(atOnce, preceding, 0)
				: FrameFlow.Normal;
			// Frame 1 gives atOnce 1 and preceding 0, so it reports the normal flow.
			return frameFlow;
		}

		/// <summary>
		/// Selecting frames never changes the frame data format; the checks only enforce the
		/// argument rules.
		/// </summary>
		public static FrameDataFormat GetOutputFrameFormat(
			int? frameNumber,
			int? historicFrameOffset,
			bool? isHistoryWindowed,
			DataProcessSource primaryInputSource,
			FrameDataFormat input)
		{
			if (frameNumber.HasValue == historicFrameOffset.HasValue)
				throw new ArgumentException("Frame number and historic frame offset are mutually exclusive.", "historicFrameOffset");
			if (historicFrameOffset.HasValue != isHistoryWindowed.HasValue)
				throw new ArgumentException("Historic frame offset and history windowed must be supplied together if supplied at all.", "isHistoryWindowed");
			if (primaryInputSource == null)
				throw new ArgumentNullException("primaryInputSource");
			if (input == null)
				throw new ArgumentNullException("input");

			return input;
		}

		public static TorleTo.SensingDevices.SensorDataFormat GetOutputSensorFormat(
			int? frameNumber,
			int? historicFrameOffset,
			bool? isHistoryWindowed,
			DataProcessSource primaryInputSource,
			TorleTo.SensingDevices.SensorDataFormat input)
		{
			if (frameNumber.HasValue == historicFrameOffset.HasValue)
				throw new ArgumentException("Frame number and historic frame offset are mutually exclusive.", "historicFrameOffset");
			if (historicFrameOffset.HasValue != isHistoryWindowed.HasValue)
				throw new ArgumentException("Historic frame offset and history windowed must be supplied together if supplied at all.", "isHistoryWindowed");
			if (primaryInputSource == null)
				throw new ArgumentNullException("primaryInputSource");

			// A null sensor format is returned as is, since only the frame format is required
			// here.
			return input;
		}

		public override bool Equals(DataProcess other)
		{
			var frameHistory = other as FrameHistoryDataProcess;
			if (ReferenceEquals(frameHistory, null))
				return false;
			if (ReferenceEquals(this, frameHistory))
				return true;

			return this.FrameNumber == frameHistory.FrameNumber
				&& this.HistoricFrameOffset == frameHistory.HistoricFrameOffset
				&& this.IsHistoryWindowed == frameHistory.IsHistoryWindowed
				&& this.EqualsCore(frameHistory);
		}

		protected override FrameFlow FrameFlowCore
		{
			get { return GetFrameFlow(FrameNumber, HistoricFrameOffset, IsHistoryWindowed, PrimaryInputSource); }
		}

		protected override FrameDataFormat GetOutputFrameFormatCore(FrameDataFormat input, FrameDataFormat initialFrameFormat, TorleTo.SensingDevices.SensorDataFormat initialSensorFormat)
		{
			return GetOutputFrameFormat(FrameNumber, HistoricFrameOffset, IsHistoryWindowed, PrimaryInputSource, input);
		}

		protected override TorleTo.SensingDevices.SensorDataFormat GetOutputSensorFormatCore(TorleTo.SensingDevices.SensorDataFormat input, FrameDataFormat initialFrameFormat, TorleTo.SensingDevices.SensorDataFormat initialSensorFormat)
		{
			return GetOutputSensorFormat(FrameNumber, HistoricFrameOffset, IsHistoryWindowed, PrimaryInputSource, input);
		}
	}
}
