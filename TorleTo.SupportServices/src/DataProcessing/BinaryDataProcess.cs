/*
 * Base for processes that combine a primary and a secondary input source, always marked as
 * modifying data.
 */
using System;

using TorleTo.DataStorage;
using TorleTo.SensingDevices;
using TorleTo.SupportServices.Validation;

namespace TorleTo.DataProcessing
{
	public abstract class BinaryDataProcess :
		DataProcess
	{
		public DataProcessSource SecondaryInputSource { get; private set; }

		protected BinaryDataProcess(
			string name,
			DataProcessSource primaryInputSource,
			DataProcessSource secondaryInputSource)
			: base(
			name,
			DataProcessDetails.ModifiesData,
			primaryInputSource)
		{
			if (secondaryInputSource == null) { throw new ArgumentNullException("secondaryInputSource"); }

			this.SecondaryInputSource = secondaryInputSource;
		}

		protected override bool EqualsCore(DataProcess other)
		{
			// This direct cast throws InvalidCastException if other is not a BinaryDataProcess, so
			// callers must pass one; secondary sources are compared with == before the base
			// comparison runs.
			BinaryDataProcess converted = (BinaryDataProcess)other;

			return
				this.SecondaryInputSource == converted.SecondaryInputSource &&
				base.EqualsCore(converted);
		}
	}
}
