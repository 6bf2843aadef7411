/*
 * Wraps a native dependent-validation result. The constructor copies the validity flag and, only
 * when the result is invalid, walks a native array of result structs. Each struct whose
 * constraining parameter is in the supplied parameter dictionary becomes a
 * DependentValidationResult. The list is filled once, during construction, and callers see it only
 * through a read-only view over that same list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using TorleTo.Interop.PI;

namespace TorleTo.SensingDevices
{
    public class DependentValidationResults
    {
        private bool isValid;
        /// <summary>
        /// The Parameter Dictionary.
        /// </summary>
        // All of the SettingDict is not used. Only the resuired paramsters are filled in for each report.
        private Dictionary<ParameterName, Setting> ParamDict;
        
        /// <summary>
        /// Filled only by SetupDependentCollection during construction; it stays empty when the
        /// native result reports valid.
        /// </summary>
        private readonly Collection<DependentValidationResult> dependentValidationResultCollection =
            new Collection<DependentValidationResult>();
        /// <summary>
        /// A view over the same list, not a copy, so it is created after the list has been filled.
        /// </summary>
        private readonly ReadOnlyCollection<DependentValidationResult> readOnlyDependentValidationResultCollection;

        public bool IsValid
        {
            get { return isValid; }
        }

        public ReadOnlyCollection<DependentValidationResult> DependentValidationResultCollection
        {
            get { return readOnlyDependentValidationResultCollection; }
        }

        internal DependentValidationResults(Dictionary<ParameterName, Setting> param,
            InteropDependentValidationResults result)
        {
            this.ParamDict = param;
            // The native flag is numeric: any nonzero value becomes true and zero becomes false.
            this.isValid = Convert.ToBoolean(result.isValid);

            // Failed dependents are read only for an invalid result; a valid result leaves the
            // collection empty.
            if (!isValid)
                SetupDependentCollection(result);

            readOnlyDependentValidationResultCollection =
                new ReadOnlyCollection<DependentValidationResult>(dependentValidationResultCollection);
        }

        /// <summary>
        /// This method will parse result.ResultArray and create
        /// a dependentValidation for each valid element in the array.
        /// </summary>
        /// <param name="result">The dependent Setting validation results to 
        /// parse into a collection.</param>
        private void SetupDependentCollection(InteropDependentValidationResults result)
        {
            // Starts at the first native element; it is advanced by one marshaled struct size per
            // iteration.
            IntPtr p = result.ResultsArray;

            for (int i = 0; i < result.ResultCount; i++)
            {
                // The pointer is checked inside the loop, so a zero ResultCount with a null array
                // passes without an exception.
                if (p.Equals(IntPtr.Zero))
                {
                    ArgumentNullException argEx =
                        new ArgumentNullException("DependentValidationResult::SetFailedDependentSettingCollection Null ptr");
                    throw argEx;
                }
                InteropDependentValidationResult res = new InteropDependentValidationResult();
                res = (InteropDependentValidationResult)
                    Marshal.PtrToStructure(p, typeof(InteropDependentValidationResult));

                // Entries whose constraining parameter is absent from the dictionary are skipped,
                // but the pointer still advances past them.
                if (ParamDict.ContainsKey(res.constrainingParameter))
                {
                    Setting setting = ParamDict[res.constrainingParameter];
                    DependentValidationResult validResult = new DependentValidationResult(ParamDict, res, setting);
                    dependentValidationResultCollection.Add(validResult);
                }
                // Steps to the next element. For example, if the struct marshals to 16 bytes,
                // element i is read at ResultsArray + 16 * i.
                p = new IntPtr(p.ToInt64() + Marshal.SizeOf(res));
            }
        }
    }
}
