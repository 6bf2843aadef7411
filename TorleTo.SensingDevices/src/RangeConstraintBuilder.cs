/*
 * Turns the driver's range constraints for one camera parameter into RangeConstraint<T> objects.
 * InitializeConstraintManager first checks that the target manager is a RangeConstraintManager<T>
 * and that the driver reports a range constraint for the parameter. It then fetches the whole
 * list, converts each entry, adds it to the manager and releases the driver's list.
 * GetConstraints(category) fetches one constraint for a category, releases it and converts the
 * returned struct. Every driver failure goes through handleError, which always throws.
 */
using System;

using TorleTo.Interop.PI;


namespace TorleTo.SensingDevices
{
    /// <summary>
    /// Fixes the base constraint type to ConstraintType.Range, so IsValidConstraint rejects
    /// parameters whose driver type differs.
    /// </summary>
    class RangeConstraintBuilder<T> : ConstraintBuilder
    {

        /// <summary>
        /// RangeConstraintBuilder constructor
        /// </summary>
        /// <param name="hcam"></param>
        /// <param name="paramId"></param>
        internal RangeConstraintBuilder(long hcam, ParameterName paramId) : base(hcam, paramId, ConstraintType.Range) 
        { }


        /// <summary>
        /// Initialize hold collection of general range constraints for a given parameter
        /// </summary>
        /// <param name="mgr"></param>
        internal void InitializeConstraintManager(ConstraintManager mgr)
        {
            // test if is proper constraint, see base object
            RangeConstraintManager<T> rangeConstraintMgr = mgr as RangeConstraintManager<T>;
            // A manager of another type makes the as-cast null, which IsValidConstraint turns into
            // an InvalidCastException before any driver list is fetched.
            IsValidConstraint("RangeConstraintBuilder ", rangeConstraintMgr);

            // Create list of constraints
            IntPtr interopConstraints;
            Int32 inputConstraintCount = 0;
            PicamError retCode;
            RangeConstraintStruct[] constrainArray;

            // Because handleError always throws, a failed fetch skips both the loop and the
            // destroy call below.
            if ((retCode = (InteropCam.GetRangeConstraints(handle, paramId, out interopConstraints,
                out inputConstraintCount, out constrainArray))) != PicamError.None)
                handleError("RangeConstrainManager error GetRangeConstraint", retCode);

            // The count returned by the driver bounds the loop; with a count of zero nothing is
            // added, but the list is still destroyed.
            for (int index = 0; index < inputConstraintCount; index++)
            {
                if (!constrainArray[index].Equals(null))
                {
                    RangeConstraint<T> convertedConstraint = GetConstraints(constrainArray[index]);
                    rangeConstraintMgr.AddConstraintToCollection(convertedConstraint);
                }
            }
            
            // now clean up interop structure
            if ((retCode = InteropCam.DestroyRangeConstraints(interopConstraints)) != PicamError.None)
                handleError("RangeConstraintBuilder error DestroyRangeConstraint", retCode);
 
        }


        internal RangeConstraint<T> GetConstraints(RangeConstraintStruct constrainStruct)
        {
            // Every converted constraint gets the same 1e-06 argument, whatever T is.
            return new RangeConstraint<T>(constrainStruct, 1e-06);
        }


        /// <summary>
        /// Get constraints by category
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        internal RangeConstraint<T> GetConstraints(ConstraintCategory category)
        {
            //get constraints
            IntPtr interopConstraints;
            PicamError retCode;
            RangeConstraintStruct interopconstraint;
            // The category query fills both the native pointer, which is destroyed next, and the
            // struct that is converted and returned.
            if ((retCode = InteropCam.GetParameterRangeConstraintByCategory(handle,
                            paramId, category, out interopConstraints, out interopconstraint)) != PicamError.None)
                handleError("Constraint Factory GetConstraints - error with setting " + paramId.ToString(), retCode);

            // now clean up interop structure
            if ((retCode = InteropCam.DestroyRangeConstraints(interopConstraints)) != PicamError.None)
                handleError("RangeConstraintBuilder error DestroyRangeConstraint", retCode);

            return GetConstraints(interopconstraint);
        }

    }
}
