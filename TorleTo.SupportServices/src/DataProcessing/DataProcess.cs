using System;
using System.Linq;

using TorleTo.DataStorage;
using TorleTo.SensingDevices;

namespace TorleTo.DataProcessing
{
	/// <summary>
	/// One step of a data-process formula: its name, what it changes, where its primary input comes
	/// from, and how it transforms the frame flow and the frame and sensor formats.
	/// </summary>
	public abstract class DataProcess : IEquatable<DataProcess>
	{
		protected DataProcess(string name, DataProcessDetails details, DataProcessSource primaryInputSource)
		{
			if (name == null) { throw new ArgumentNullException("name"); }
			if (primaryInputSource == null) { throw new ArgumentNullException("primaryInputSource"); }

			this.Name = name;
			this.Details = details;
			this.PrimaryInputSource = primaryInputSource;
		}

		public string Name { get; private set; }

		public DataProcessDetails Details { get; private set; }

		public DataProcessSource PrimaryInputSource { get; private set; }

		public FrameFlow FrameFlow
		{
			get { return this.FrameFlowCore; }
		}

		public FrameDataFormat GetOutputFrameFormat(FrameDataFormat input, FrameDataFormat initialFrameFormat, SensorDataFormat initialSensorFormat)
		{
			return this.GetOutputFrameFormatCore(input, initialFrameFormat, initialSensorFormat);
		}

		public SensorDataFormat GetOutputSensorFormat(SensorDataFormat input, FrameDataFormat initialFrameFormat, SensorDataFormat initialSensorFormat)
		{
			return this.GetOutputSensorFormatCore(input, initialFrameFormat, initialSensorFormat);
		}

		public abstract bool Equals(DataProcess other);

		public override bool Equals(object obj)
		{
			return this.Equals(obj as DataProcess);
		}

		public override int GetHashCode()
		{
			return this.Name.GetHashCode() ^ this.PrimaryInputSource.GetHashCode();
		}

		public override string ToString()
		{
			return this.Name;
		}

		/// <summary>Compares the state every process shares; subclasses call it after their own fields.</summary>
		protected virtual bool EqualsCore(DataProcess other)
		{
			return !ReferenceEquals(other, null)
				&& this.Name == other.Name
				&& this.Details == other.Details
				&& this.PrimaryInputSource == other.PrimaryInputSource;
		}

		/// <summary>
		/// The narrowest pixel format, no narrower than <paramref name="input"/>, that holds the sum
		/// of <paramref name="terms"/> values of the input format; the widest format when none does.
		/// </summary>
		protected static PixelDataFormat GetSumPixelFormat(PixelDataFormat input, long terms)
		{
			PixelDataFormatInfo inputInfo = PixelDataFormatInfo.Get(input);
			if (terms <= 1) { return input; }

			double largestSum = inputInfo.MaximumValue * terms;
			var ordered = PixelDataFormatInfo.All.OrderBy(i => i.Format, PixelDataFormatInfo.PromotionOrdering).ToList();
			PixelDataFormatInfo candidate = ordered.FirstOrDefault(
				i => PixelDataFormatInfo.PromotionOrdering.Compare(i.Format, input) >= 0 && i.MaximumValue >= largestSum);
			return (candidate ?? ordered.Last()).Format;
		}

		protected abstract FrameFlow FrameFlowCore { get; }

		protected abstract FrameDataFormat GetOutputFrameFormatCore(FrameDataFormat input, FrameDataFormat initialFrameFormat, SensorDataFormat initialSensorFormat);

		protected abstract SensorDataFormat GetOutputSensorFormatCore(SensorDataFormat input, FrameDataFormat initialFrameFormat, SensorDataFormat initialSensorFormat);
	}
}
