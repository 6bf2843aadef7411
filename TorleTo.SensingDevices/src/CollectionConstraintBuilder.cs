/*
 * Reads the collection constraints of one camera parameter through native interop and turns each
 * constraint struct into a CollectionConstraint<T>. InitializeConstraintManager fetches every
 * constraint row, converts each one and adds it to a CollectionConstraintManager<T>, then frees
 * the native block. The category overload fetches a single struct, frees its native block and then
 * converts it. Both paths pair each Get call with DestroyCollectionConstraints on the pointer that
 * call returned.
 */
using System;
using System.Collections.ObjectModel;
using TorleTo.Interop.PI;

namespace TorleTo.SensingDevices
{
    internal class CollectionConstraintBuilder<T> : ConstraintBuilder
    {
        /// <summary>
        /// ConstraintType.Collector ties the base builder to collection constraints for this handle
        /// and parameter.
        /// </summary>
        internal CollectionConstraintBuilder(long hcam, ParameterName paramId)
            : base(hcam, paramId, ConstraintType.Collector)
        {

        }
        internal void InitializeConstraintManager(ConstraintManager mgr)
        {
            // If mgr is not a CollectionConstraintManager of the same T, the as cast yields null,
            // which is passed to IsValidConstraint.
            CollectionConstraintManager<T> collectionConstraintManager = mgr as CollectionConstraintManager<T>;
            IsValidConstraint("CollectionConstraintBuilder ", collectionConstraintManager);
            Int32 rowCount = 0;
            IntPtr gcConstrPtr;
            CollectionConstraintStruct[] ccStructArray;
            // The row count and the struct array come back together with gcConstrPtr, the native
            // block that is later handed to DestroyCollectionConstraints.
            PicamError retError = InteropCam.GetCollectionConstraints(handle, paramId, out gcConstrPtr, out rowCount, out ccStructArray);
            if (retError != PicamError.None)
            {
                handleError("CollectionConstraintManager error GetRangeConstraint", retError);
            }
               // rowCount, not the array length, bounds the loop.
               for (Int32 i = 0; i < rowCount; i++)
               {
                    if (!ccStructArray[i].Equals(null))
                    {
                        // Each row goes through the same struct-to-constraint conversion that the
                        // category overload ends with.
                        CollectionConstraint<T> collectionConstraintValue = GetConstraints(ccStructArray[i]);
                        collectionConstraintManager.AddConstraintToCollection(collectionConstraintValue);
                    }
                }
                // The native constraint block is released only after every struct has been
                // converted.
                retError = InteropCam.DestroyCollectionConstraints(gcConstrPtr);
                if (retError != PicamError.None)
                {
                    handleError("CollectionConstraintBuilder error DestroyRangeConstraint", retError);
                }

        }

        internal CollectionConstraint<T> GetConstraints(CollectionConstraintStruct constrainStruct)
        {
            return new CollectionConstraint<T>(constrainStruct);
        }

        /// <summary>
        /// Fetches the one constraint the device reports for a single category, such as
        /// TightestError, instead of every row.
        /// </summary>
        internal CollectionConstraint<T> GetConstraints(ConstraintCategory category)
        {
            IntPtr gcConstrPtr;
            CollectionConstraintStruct constrainStruct;
            PicamError retError = InteropCam.GetParameterCollectionConstraintByCategory(handle, paramId, category, out gcConstrPtr, out constrainStruct);
            if (retError != PicamError.None)
            {
                handleError("Constraint Factory GetConstraints - error with setting " + paramId.ToString(), retError);
            }
            // Released before conversion, so constrainStruct must not depend on gcConstrPtr
            // staying valid.
            retError = InteropCam.DestroyCollectionConstraints(gcConstrPtr);
            if (retError != PicamError.None)
            {
                handleError("CollectionConstraintBuilder error DestroyRangeConstraint", retError);
            }
            // Conversion works from the managed struct copy that the interop call returned.
            return GetConstraints(constrainStruct);
        }
    }
}
