// Stand-in for the vendor licence manager that no registry serves: it holds no licence and refuses every feature.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Licenses = TorleTo.SupportServices.Licensing.Licenses;

namespace PrincetonInstruments.Licensing
{
	public sealed class LicenseManager : IDisposable
	{
		public sealed class LicenseInformation
		{
			public int FeatureID { get; }
			public TimeSpan? RemainingTime { get; }
			public bool Perpetual { get; }
			public bool IsHardwareKey { get; }
			public bool IsDealerKey { get; }
		}

		public static LicenseManager Instance { get; } = new LicenseManager();

		public Licenses Licenses => Licenses.None;

		public ReadOnlyCollection<LicenseInformation> ExtendedLicenseInformation =>
			new ReadOnlyCollection<LicenseInformation>(new List<LicenseInformation>());

		/// <summary>Returns the requested features that are not licensed: all of them.</summary>
		public Licenses AssertFeatures(Licenses features) => features;

		public bool TimedLicenseInUse => false;

		public event EventHandler HardwareKeyArrived { add { } remove { } }

		public event EventHandler HardwareKeyRemoved { add { } remove { } }

		public void Dispose() { }
	}
}
