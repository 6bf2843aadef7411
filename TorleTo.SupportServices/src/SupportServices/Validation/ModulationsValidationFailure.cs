/*
 * Carries the result of validating a list of modulations: the errors grouped by the modulation
 * that caused them, plus whether the list held more modulations than allowed. The constructor
 * rejects a null lookup.
 */
using System;
using System.Linq;

namespace TorleTo.SupportServices.Validation
{
	public class ModulationsValidationFailure
	{
		public ILookup<SensingDevices.Modulation, ModulationError> IsolatedErrors
		{
			get;
			private set;
		}

		public bool InvalidCount
		{
			get;
			private set;
		}
		
		internal ModulationsValidationFailure(ILookup<SensingDevices.Modulation, ModulationError> isolatedErrors, bool invalidCount)
		{
			if (isolatedErrors == null)
			{
				throw new ArgumentNullException("isolatedErrors");
			}

			IsolatedErrors = isolatedErrors;
			InvalidCount = invalidCount;
		}
	}
}
