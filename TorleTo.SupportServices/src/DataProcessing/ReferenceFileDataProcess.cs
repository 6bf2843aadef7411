/*
 * Abstract base for processes that read one reference file, given by full path, alongside a
 * primary input. It validates the path with the default data file rules and marks the process as
 * modifying data. Instances match on their path plus base state.
 */
using System;

using TorleTo.DataStorage;
using TorleTo.SensingDevices;
using TorleTo.SupportServices.Validation;

namespace TorleTo.DataProcessing
{
	public abstract class ReferenceFileDataProcess :
		DataProcess
	{
		public string ReferenceFullPath { get; private set; }

		public override bool Equals(DataProcess other)
		{
			// Any ReferenceFileDataProcess subclass passes this cast, and the paths are then
			// compared ordinally with ==.
			ReferenceFileDataProcess converted = other as ReferenceFileDataProcess;

			if (ReferenceEquals(converted, null)) { return false; }
			if (ReferenceEquals(this, converted)) { return true; }

			return
				this.ReferenceFullPath == converted.ReferenceFullPath &&
				base.EqualsCore(converted);
		}

		#region Protected Subclass Constructors

		protected ReferenceFileDataProcess(string name, string referenceFullPath, DataProcessSource primaryInputSource)
			: base(name, DataProcessDetails.ModifiesData, primaryInputSource)
		{
			if (referenceFullPath == null) { throw new ArgumentNullException("referenceFullPath"); }

			if (PathValidator.DefaultDataFile.ValidateFullPath(referenceFullPath) != null)
			{
				throw new ArgumentException("Reference full path is malformed.", "referenceFullPath");
			}

			this.ReferenceFullPath = referenceFullPath;
		}

		#endregion Protected Subclass Constructors
	}
}
