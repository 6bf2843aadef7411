/*
 * Fixes the component format to a 64-bit long stored in 8 bytes under the name TimeStamp, and
 * records a positive resolution and an origin instant. Two constants supply the component names
 * for exposure start and exposure end.
 */
using System;

namespace TorleTo.DataStorage
{
	public sealed class TimeStampMetadataFormat : ComponentMetadataFormat
	{
		public const string TimeStampName = "TimeStamp";

		public const string ExposureStartedComponent = "ExposureStarted";
		public const string ExposureEndedComponent = "ExposureEnded";

		/// <summary>
		/// Passing no stride makes the base chain set stride equal to size, which is 8 bytes.
		/// </summary>
		public TimeStampMetadataFormat(string component, long resolution, DateTimeOffset origin)
			: base(TimeStampName, component, typeof(long), 64, 8)
		{
			if (resolution < 1)
			{
				throw new ArgumentOutOfRangeException("resolution", resolution, "Resolution must be positive.");
			}
			Resolution = resolution;
			Origin = origin;
		}

		public long Resolution { get; private set; }
		public DateTimeOffset Origin { get; private set; }

		public override bool Equals(MetadataFormat other)
		{
			TimeStampMetadataFormat timeStampFormat = other as TimeStampMetadataFormat;
			if (ReferenceEquals(timeStampFormat, null))
			{
				return false;
			}

			if (ReferenceEquals(this, timeStampFormat))
			{
				return true;
			}

			// DateTimeOffset == compares UTC instants, so origins of 12:00 at +01:00 and 11:00 at
			// +00:00 count as equal.
			return Resolution == timeStampFormat.Resolution &&
				   Origin == timeStampFormat.Origin &&
				   base.Equals(timeStampFormat);
		}
	}
}
