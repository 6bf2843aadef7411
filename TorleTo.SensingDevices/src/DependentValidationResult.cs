using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using PI = TorleTo.Interop.PI;

namespace TorleTo.SensingDevices
{
	/// <summary>
	/// Result of a dependent constraint check: whether the setting is valid and, if not, which
	/// related settings failed and by which constraints.
	/// </summary>
	public class DependentValidationResult
	{
		/// <summary>
		/// Public class that encapsulates the error and warning constraint for a failed constraint test
		/// during a CheckDependentConstraints check.
		/// </summary>
		public class FailedDependentSetting
		{
			private Setting failedSetting;
			private Constraint failedErrorConstraint;
			private Constraint failedWarningConstraint;

			/// <summary>
			/// Default constructor that inializes all members to default values.
			/// </summary>
			internal FailedDependentSetting()
			{
			}

			/// <summary>
			/// Initialize the setting and any warning or error constraint.
			/// </summary>
			/// <param name="_failedSetting">Setting that fails a constraint test</param>
			/// <param name="_warning">Warning constraint to go alone with the setting</param>
			/// <param name="_error">Error constraint to go along with the setting</param>
			internal FailedDependentSetting(Setting _failedSetting, ref Constraint _warning, ref Constraint _error)
			{
				failedSetting = _failedSetting;
				failedWarningConstraint = _warning;
				failedErrorConstraint = _error;
			}

			/// <summary>
			/// Read only Setting that fails a constraint test.
			/// Will be null if the setting is not present
			/// </summary>
			public Setting FailedSetting
			{
				get
				{
					return failedSetting;
				}
			}
			/// <summary>
			/// Read only error constraint that accompanies the failed setting.
			/// Will be null if the constraint is not present
			/// </summary>
			public Constraint FailedErrorConstraint
			{
				get
				{
					return failedErrorConstraint;
				}
			}
			/// <summary>
			/// Read only warning constraint that accompanies the failed setting.
			/// Will be null if the constraint is not present
			/// </summary>
			public Constraint FailedWarningConstraint
			{
				get
				{
					return failedWarningConstraint;
				}
			}
		}

		#region private members

		/// <summary>
		/// Running collection of settings while building up the readOnlyFailedDependentSettingCollection.
		/// </summary>
		private readonly Collection<FailedDependentSetting> failedCollection = new Collection<FailedDependentSetting>();
		/// <summary>
		/// Collection of setting and constraints that fail testing
		/// </summary>
		private readonly ReadOnlyCollection<FailedDependentSetting> readOnlyFailedDependentSettingCollection;
		/// <summary>
		/// Lookup table of settings by parameter id
		/// </summary>
		private Dictionary<PI.ParameterName, Setting> ParamDict;

		/// <summary>
		/// Flag the determines whether the setting succeeds or fails
		/// </summary>
		bool isValid;
		/// <summary>
		/// The setting that was used to initated the dependent constraint test
		/// </summary>
		Setting constrainingSetting;

		#endregion
		#region construction

		/// <summary>
		/// Initializes the result object with the information that was returned from the inital check of the current setting.
		/// </summary>
		/// <param name="param">Holder of a setting and it's ID; used as a lookup table.</param>
		/// <param name="result">C interop data structure that contains the information returned from the initial check.</param>
		/// <param name="setting">Setting that triggered the test.</param>
		internal DependentValidationResult(Dictionary<PI.ParameterName, Setting> param, PI.InteropDependentValidationResult result, Setting setting)
		{
			ParamDict		= param;                // The lookup table
			// The native flag is an integer; any nonzero value means valid.
			isValid			= Convert.ToBoolean(result.isValid);
			constrainingSetting		= setting;
			if (!IsValid)
			{
				// if the results are not valid, then the result variable will contian a 
				// collection of failed dependent parameters to check.
				SetFailedDependentSettingCollection(result);
			}

			// Wraps the mutable collection once. An empty collection means the setting was valid
			// or no dependents were reported.
			readOnlyFailedDependentSettingCollection = 
				new ReadOnlyCollection<FailedDependentSetting>(failedCollection);
		}

		/// <summary>
		/// Initializes the failedDependentSetting member to their actual values.
		/// </summary>
		/// <param name="result"></param>
		internal void SetFailedDependentSettingCollection(PI.InteropDependentValidationResult result)
		{
			// Data strcuture that holds the collection of failed constraints
			IntPtr ptr = result.failedDependentParameterArray;

			// Iterate over the collection of failed dependent parameters
			for (int i = 0; i < result.failedDependentParameterCount; i++)
			{
				// At each instance we will build a FailedDependantSetting object with one missing data item (either the
				// the warning constraint or repsection the error constraint). Both may end up being null in the FailedDependantSetting
				// object been instantiated.

				// the dependent setting in play is one of the holders of ConstraintManagers. To access the collection we 
				// have the find the setting object that is associated with the parameter id at the current iteration to
				// get the ConstraintManager and then we get the collection of constraints in managenable ConstraintManager
				// data format

				if (ptr.Equals(IntPtr.Zero))
				{
					// A null array pointer with a nonzero count is treated as an error.
					ArgumentNullException ex = new ArgumentNullException("DependentValidationResult::SetFailedDependentSettingCollection Null ptr");
					throw ex;
				}

				// initialize the Constaint pointer to null
				Constraint warning = null,
					       error   = null;
					
				PI.InteropFailedDependentParameter marshalFailedDependentSetting = new PI.InteropFailedDependentParameter();


				// marshal the C type to a local C# structure
				marshalFailedDependentSetting =
					(PI.InteropFailedDependentParameter)Marshal.PtrToStructure(ptr, typeof(PI.InteropFailedDependentParameter));

				// Throws KeyNotFoundException if the failed parameter is not in the lookup table,
				// so the table must cover every parameter the native side can report.
				Setting test = ParamDict[marshalFailedDependentSetting.failedParameterId];
                ConstraintManager cm = test.ConstraintManager;
				// strip off the constraint collection
				ReadOnlyCollection<Constraint> ConstraintCollection = cm.Constraints;
				
				// new the has the data to be later added to the collection of failed settings in DependentValidationResult
				// only if constraint is not null
				if (!marshalFailedDependentSetting.failedWarningScope.Equals(IntPtr.Zero))
				{
					// Each scope pointer, when nonzero, points to a single native int holding a
					// ConstraintScope value.
					int wscope = Marshal.ReadInt32(marshalFailedDependentSetting.failedWarningScope);
                    ConstraintScope warningScope = (ConstraintScope)wscope;

					// The result stays null if no warning constraint with this scope exists on the
					// setting.
					warning = GetWarningConstrain( warningScope, ConstraintCollection);
				}

				if (!marshalFailedDependentSetting.failedErrorScope.Equals(IntPtr.Zero)) 
				{
					int escope = Marshal.ReadInt32(marshalFailedDependentSetting.failedErrorScope);
                    ConstraintScope errorScope = (ConstraintScope)escope;

					error = GetErrorConstrain(errorScope, ConstraintCollection);
				}

				// setup each element of result->failedDependentSetting
				FailedDependentSetting result_FailedDependentSetting
					= new FailedDependentSetting(test, ref warning, ref error);
					

				// add to the concrete collection
				failedCollection.Add(result_FailedDependentSetting);

				// this should set the pointer for the next time through the loop
				ptr = new IntPtr(ptr.ToInt64() + Marshal.SizeOf(marshalFailedDependentSetting));

				}
		}

        /// <summary>
        /// Returns the first warning constraint with a matching scope, or null if there is none.
        /// </summary>
        private Constraint GetWarningConstrain(ConstraintScope scope, ReadOnlyCollection<Constraint> ConstraintCollection)
		{
			Constraint ret = null;
			foreach (Constraint constraint in ConstraintCollection)
			{
				if ((constraint.Severity == ConstraintSeverity.Warning) && (constraint.Scope == scope))
				{
					ret = constraint;
					break;
				}
			}
			return ret;
		}

        /// <summary>
        /// Returns the first error constraint with a matching scope, or null if there is none.
        /// </summary>
        private Constraint GetErrorConstrain(ConstraintScope scope, ReadOnlyCollection<Constraint> ConstraintCollection)
		{
			Constraint ret = null;
			foreach (Constraint constraint in ConstraintCollection)
			{
				if ((constraint.Severity == ConstraintSeverity.Error) && (constraint.Scope == scope))
				{
					ret = constraint;
					break;
				}
			}
			return ret;
		}

		#endregion
		#region accessor

		/// <summary>
		/// Returns true if the result of a setting test is valid and false if not
		/// </summary>
		public bool IsValid
		{
			get
			{
				return isValid;
			}
		}

        public Setting ConstrainingSetting
		{
			get
			{
				return constrainingSetting;
			}
		}

		/// <summary>
		/// Read only collection of settings that contain at least one error or warning due to a setting test
		/// that involved the setting as an adjunct.
		/// </summary>
		public ReadOnlyCollection<FailedDependentSetting> FailedDependentSettingCollection
		{
			get
			{
				return readOnlyFailedDependentSettingCollection;
			}
		}

		#endregion

	}
}
