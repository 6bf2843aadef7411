using System;

namespace DetectorPiCam
{
    /// <summary>
    /// Managed getters of the parameter constraints and of enumeration names.
    /// </summary>
    public partial class PiCam
    {
        /// <summary>
        /// Returns null when the library returns no constraint. The values are copied before the
        /// native constraint is destroyed.
        /// </summary>
        public static unsafe PicamCollectionConstraintNet                       GetParameterCollectionConstraint(nint handle, PicamParameter parameter, PicamConstraintCategory category)
        {
            PicamCollectionConstraint*                                          ptr     = null;

            Picam_GetParameterCollectionConstraint(handle, parameter, category, &ptr);

            if (ptr == null)
                return null;

            PicamCollectionConstraintNet                                        output  = new PicamCollectionConstraintNet() { scope = ptr->scope, severity = ptr->severity };

            for (int i = 0; i < ptr->values_count; i++)
                output.values_array.Add(ptr->values_array[i]);

            Picam_DestroyCollectionConstraints(ptr);

            return output;
        }

        /// <summary>
        /// Returns null when the library returns no constraint.
        /// </summary>
        public static unsafe PicamRangeConstraintNet                            GetParameterRangeConstraint(nint handle, PicamParameter parameter, PicamConstraintCategory category)
        {
            PicamRangeConstraint*                                               ptr     = null;

            Picam_GetParameterRangeConstraint(handle, parameter, category, &ptr);

            if (ptr == null)
                return null;

            PicamRangeConstraintNet                                             output  = PicamRangeConstraintNet.FromUnmanaged(ptr);

            Picam_DestroyRangeConstraints(ptr);

            return output;
        }

        /// <summary>
        /// Returns null when the library returns no constraint. Only the value fields of the copy
        /// are valid: its array pointers point into the native constraint, which is destroyed here.
        /// </summary>
        public static unsafe PicamRoisConstraint?                               GetParameterRoisConstraint(nint handle, PicamParameter parameter, PicamConstraintCategory category)
        {
            PicamRoisConstraint*                                                ptr     = null;

            Picam_GetParameterRoisConstraint(handle, parameter, category, &ptr);

            if (ptr == null)
                return null;

            PicamRoisConstraint                                                 output  = *ptr;

            Picam_DestroyRoisConstraints(ptr);

            return output;
        }

        /// <summary>
        /// Returns null when the library returns no constraint. As with the ROI constraint, only
        /// the value fields of the copy are valid.
        /// </summary>
        public static unsafe PicamModulationsConstraint?                        GetParameterModulationsConstraint(nint handle, PicamParameter parameter, PicamConstraintCategory category)
        {
            PicamModulationsConstraint*                                         ptr     = null;

            Picam_GetParameterModulationsConstraint(handle, parameter, category, &ptr);

            if (ptr == null)
                return null;

            PicamModulationsConstraint                                          output  = *ptr;

            Picam_DestroyModulationsConstraints(ptr);

            return output;
        }

        /// <summary>
        /// The library's name of an enumeration value, or null when it names none.
        /// </summary>
        public static unsafe String                                             GetEnumerationString(PicamEnumeratedType type, Int32 value)
        {
            char*                                                               s       = null;

            Picam_GetEnumerationString(type, value, &s);

            if (s == null)
                return null;

            String                                                              output  = new String(s);

            Picam_DestroyString(s);

            return output;
        }
    }
}
