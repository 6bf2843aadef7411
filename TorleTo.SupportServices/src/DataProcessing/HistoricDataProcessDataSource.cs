/*
 * Names an earlier process in a chain by a negative offset, for use as an input source; equality,
 * hashing and ToString all rest on that one integer.
 */
using System;

namespace TorleTo.DataProcessing
{
	public sealed class HistoricDataProcessDataSource :
		DataProcessSource
	{
		public HistoricDataProcessDataSource(int historicProcessOffset)
		{
			// Offsets must be -1 or lower: -1 and -3 are kept, while 0 or 2 throw because they do
			// not reference a previous process.
			if (historicProcessOffset > -1)
			{
				throw new ArgumentOutOfRangeException("historicProcessOffset", historicProcessOffset, "Historic process offset does not reference a previous process.");
			}

			this.HistoricProcessOffset = historicProcessOffset;
		}

		public int HistoricProcessOffset { get; private set; }

		public override bool Equals(DataProcessSource other)
		{
			HistoricDataProcessDataSource converted = other as HistoricDataProcessDataSource;

			if (ReferenceEquals(converted, null)) { return false; }
			if (ReferenceEquals(this, converted)) { return true; }

			return this.HistoricProcessOffset == converted.HistoricProcessOffset;
		}

		public override string ToString()
		{
			return this.HistoricProcessOffset.ToString();
		}

		protected override int GetHashCodeOverride()
		{
			return this.HistoricProcessOffset.GetHashCode();
		}
	}
}
