/*
 * Names a data file by full path as the input source for a process, validates that path on
 * construction, and compares sources through PathValidator.PathsMatch.
 */
using System;

using TorleTo.SupportServices.Validation;

namespace TorleTo.DataProcessing
{
	public sealed class DataFileDataSource :
		DataProcessSource
	{
		public DataFileDataSource(string dataFileFullPath)
		{
			if (dataFileFullPath == null) { throw new ArgumentNullException("dataFileFullPath"); }

			if (PathValidator.DefaultDataFile.ValidateFullPath(dataFileFullPath) != null)
			{
				throw new ArgumentException("Data file full path is malformed.", "dataFileFullPath");
			}

			this.DataFileFullPath = dataFileFullPath;
		}

		public string DataFileFullPath { get; private set; }

		public override bool Equals(DataProcessSource other)
		{
			DataFileDataSource converted = other as DataFileDataSource;

			if (ReferenceEquals(converted, null)) { return false; }
			if (ReferenceEquals(this, converted)) { return true; }

			return PathValidator.PathsMatch(this.DataFileFullPath, converted.DataFileFullPath);
		}

		public override string ToString()
		{
			return this.DataFileFullPath;
		}

		protected override int GetHashCodeOverride()
		{
			// Lower-casing gives paths that differ only by letter case a single hash code; any
			// change here must keep hashes equal for every pair that PathsMatch treats as equal.
			return this.DataFileFullPath.ToLowerInvariant().GetHashCode();
		}
	}
}
