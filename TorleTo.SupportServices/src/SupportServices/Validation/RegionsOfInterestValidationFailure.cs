/*
 * Carries the outcome of a failed region-of-interest validation, separating errors tied to single
 * regions from errors spanning several regions. Only same-assembly code can construct it; both
 * collections must be non-null and are kept as passed, not copied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorleTo.SensingDevices;

namespace TorleTo.SupportServices.Validation
{
	public class RegionsOfInterestValidationFailure
	{
		/// <summary>
		/// A lookup keyed by region, so one region can map to several errors.
		/// </summary>
		public ILookup<RegionOfInterest, RegionOfInterestError> IsolatedErrors { get; private set; }

		public IEnumerable<KeyValuePair<RegionOfInterestGroupError, IEnumerable<RegionOfInterest>>> GroupErrors { get; private set; }

		internal RegionsOfInterestValidationFailure(ILookup<RegionOfInterest, RegionOfInterestError> isolatedErrors, IEnumerable<KeyValuePair<RegionOfInterestGroupError, IEnumerable<RegionOfInterest>>> groupErrors)
		{
			if (isolatedErrors == null)
			{
				throw new ArgumentNullException("isolatedErrors");
			}
			if (groupErrors == null)
			{
				throw new ArgumentNullException("groupErrors");
			}
			
			IsolatedErrors = isolatedErrors;
			GroupErrors = groupErrors;
		}
	}
}
