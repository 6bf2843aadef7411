using System;
using System.Runtime.InteropServices;
using PI = TorleTo.Interop.PI;

namespace TorleTo.SensingDevices
{
    /// <summary>
    /// Builds region-of-interest constraints for one parameter on one camera handle.
    /// </summary>
    class RegionOfInterestConstraintBuilder : ConstraintBuilder
    {
        internal RegionOfInterestConstraintBuilder(long hcam, PI.ParameterName paramId)
        :base(hcam, paramId, PI.ConstraintType.RegionOfInterest)
        {
            
        }

        /// <summary>
        /// Initializes the manager object by obtaining a pointer to the PS-AF constraint
        /// object representing the set of constraints on the given setting.Once obtained
        /// this opaque object is dereferenced into a C_AF structure containing the constraints.
        /// This function extracts the constraints from the C_AF obj into an Region of Interest Constraint object
        /// and adds it to the manager object 
        /// </summary>
        /// <param name="mgr">The constraint decorator to be initialized</param>
        internal void InitializeConstraintManager(ConstraintManager mgr)
        {
           // Get CM object with proper setting  and validate
            RegionsOfInterestConstraintManager rcm = mgr as RegionsOfInterestConstraintManager;
            // rcm comes from an "as" cast and is null when mgr is another manager type; this check
            // is expected to reject that case.
            IsValidConstraint("RegionOfInterestConstraintBuilder ", rcm);

            // Get PS-AF constraint obj
            int count = 0;
            IntPtr ptrObj = IntPtr.Zero;
            PI.InteropRegionsOfInterestConstraint[] result;
            PI.PicamError ret;
            // The native call returns both the constraint array and an opaque pointer. That
            // pointer must be released with DestroyRoisConstraint once the data is copied.
            if ((ret = InteropCam.GetParameterRoisConstraints(handle, paramId, out ptrObj, ref count, out result)) != PI.PicamError.None)
                handleError("Constraint Factory InitializeConstraintManager - error with setting " + paramId.ToString(), ret);


            if (result.Equals(IntPtr.Zero))
                handleError("RegionOfInterestConstraintBuilder failed to initialize", PI.PicamError.UnexpectedNullPointer);

            // Dereference AF into CAF structure and save in constraint setting
            for (int i = 0; i < count; i++)
            {
                if (!result[i].Equals(null))
                {
                    RegionsOfInterestConstraint rConstraint = GetConstraints(result[i]);
                    rcm.AddConstraintToCollection(rConstraint);
                }
            }
			
			// Destroy runs after every constraint is copied, because the binning-limit pointers
			// copied in GetConstraints point into native memory it owns.
			if ((ret = InteropCam.DestroyRoisConstraint(ptrObj)) != PI.PicamError.None)
				handleError("RegionsOfInterestConstraint GetConstraints DestroyRoisConstraint- error with setting " + paramId.ToString(), ret); 

        }

        internal RegionsOfInterestConstraint GetConstraints(PI.ConstraintCategory constraintType)
        {   
            // Gets a handle to PS_AF object
            IntPtr ptrObj;
            PI.PicamError ret;
			PI.InteropRegionsOfInterestConstraint result = new PI.InteropRegionsOfInterestConstraint();

			// Get PS-AF constraint obj
			if ((ret = InteropCam.GetParameterRoisConstraintByCategory(handle, paramId, constraintType, ref result, out ptrObj)) != PI.PicamError.None)
                handleError("Constraint Factory GetConstraints - error with setting " + paramId.ToString(), ret); 

            // Dereference AF into CAF structure
            RegionsOfInterestConstraint rConstraint = GetConstraints(result );

			// The struct must be fully converted before the native object is destroyed.
			if ((ret = InteropCam.DestroyRoisConstraint(ptrObj)) != PI.PicamError.None)
				handleError("RegionsOfInterestConstraint GetConstraints DestroyRoisConstraint- error with setting " + paramId.ToString(), ret); 

            return rConstraint;
        }
        /// <summary>
        /// Extracts the given model of constraint stored in a c_PS_AF structure for a given setting in a given camera
        /// </summary>
        /// <returns>Constraint object </returns>
        internal RegionsOfInterestConstraint GetConstraints(PI.InteropRegionsOfInterestConstraint result)
        {
            PI.RegionsOfInterestConstraintStruct roiConstraint = new PI.RegionsOfInterestConstraintStruct();
            roiConstraint.scope = result.scope;
            roiConstraint.severity = result.severity;
            roiConstraint.emptySet = result.emptySet;

            roiConstraint.serialOffsetConstraint = result.serialOffsetConstraint;
            roiConstraint.serialLengthConstraint = result.serialLengthConstraint;

            roiConstraint.parallelOffsetConstraint = result.parallelOffsetConstraint;
            roiConstraint.parallelLengthConstraint = result.parallelLengthConstraint;
            // Binning arrays are copied only when the count is positive; otherwise they stay at
            // the struct's default.
            if (result.serialBinningLimitsCount > 0)
            {
                roiConstraint.serialBinningLimitsCount = result.serialBinningLimitsCount;
                roiConstraint.serialBinningLimitsArray = GetArray(result.serialBinningLimitsArray, result.serialBinningLimitsCount);
            }

            if (result.parallelBinningLimitsCount > 0)
            {
                roiConstraint.parallelBinningLimitsCount = result.parallelBinningLimitsCount;
                roiConstraint.parallelBinningLimitsArray = GetArray(result.parallelBinningLimitsArray, result.parallelBinningLimitsCount);
            }

            roiConstraint.maxroiCount = result.maxroiCount;

			roiConstraint.rules = result.rules;

			return new RegionsOfInterestConstraint(handle, paramId, roiConstraint);
        }

        private int[] GetArray(IntPtr ptr, int size)
        {
            int[] result = new int[size];
            // Copies size ints from native memory; ptr must point to at least that many.
            Marshal.Copy(ptr, result, 0, size);
            return result;
        }

    }
}
