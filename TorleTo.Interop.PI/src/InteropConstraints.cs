/*
 * Exposes the camera library's per-parameter constraint queries (collection, range, pulse, regions
 * of interest and modulation) to managed code. Each public method passes a camera handle and
 * parameter to a P/Invoke entry point and returns its PicamError. When the native side returns a
 * pointer to one structure or to a contiguous array, the method reads each element with
 * Marshal.PtrToStructure, steps forward by Marshal.SizeOf, and copies counted double arrays into
 * managed arrays through GetCollectionStruct and GetRangeData. The collection, range and ROI
 * getters hand the native pointer back to the caller, who frees it with the matching Destroy
 * method. The pulse and modulation getters convert first and then free the pointer themselves.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;

namespace TorleTo.Interop.PI
{
    /// <summary>
    /// Declares no fields, so one instance keeps no state between calls and can serve any camera;
    /// every call takes the handle explicitly.
    /// </summary>
    public sealed class InteropConstraints
    {
        /// <summary>
        /// The members are distinct bits, so rules can be OR-ed together: 5 is 1 | 4, meaning
        /// serial binning alignment plus center symmetry.
        /// </summary>
        public enum RoisConstraintRulesMask
        {
            None = 0,
            SerialBinningAlignment = 1,
            ParallelBinningAlignment = 2,
            CenterSymmetry = 4
        }

        /// <summary>
        /// The native return value is marshaled as a 4-byte integer and read as PicamError. The
        /// constraint kind is written through the out argument.
        /// </summary>
        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError Picam_GetParameterConstraintType(long hcam,
                ParameterName paramId,
                out ConstraintType type);

        /// <summary>
        /// Passes the call straight to the native function, which fills the out argument. Its error
        /// is returned unchanged.
        /// </summary>
        public PicamError GetConstraintType(
            long cameraHandle,
            ParameterName parameterId,
            out ConstraintType type)
        {
            string output = string.Format("-> GetConstraintType Constrain type {0}", parameterId.ToString());

            return Picam_GetParameterConstraintType(cameraHandle, parameterId, out type);
        }

        #region Destroy collection constraint structure.

        // Frees resources associated with the collection constraints structure.
        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError Picam_DestroyCollectionConstraints(
                IntPtr ptr);

        /// <summary>
        /// Frees resources associated with the collection constraints.
        /// </summary>
        public PicamError DestroyCollectionConstraints(IntPtr pointer)
        {
            // A zero pointer never reaches the native free. InvalidHandle is reported instead, so
            // passing the pointer from a getter that found no data is harmless.
            if (pointer.Equals(IntPtr.Zero))
            {
                string output = string.Format("-> DestroyCollectionConstraints null pointer {0}", pointer);

                return PicamError.InvalidHandle;
            }
            else
            {
                string output = string.Format("-> estroyCollectionConstraints {0}", pointer);

                return Picam_DestroyCollectionConstraints(pointer);
            }
        }
        #endregion

        #region Collection constraint by category

        /// <summary>
        /// Returns the collection constraint based on the category.
        /// </summary>
        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError Picam_GetParameterCollectionConstraint(
          long hcam,
          ParameterName paramId,
          ConstraintCategory category,
          out IntPtr pointer);

        /// <summary>
        /// Gets the single collection constraint of one category and converts it to a managed
        /// struct. The pointer is returned to the caller, who frees it with
        /// DestroyCollectionConstraints.
        /// </summary>
        public PicamError GetParameterCollectionConstraintByCategory(
            long cameraHandle,
            ParameterName parameterId,
            ConstraintCategory category,
            out IntPtr pointer,
            out CollectionConstraintStruct result)
        {
            string output = string.Format("-> GetParameterCollectionConstraintByCategory Constrain count {0}", parameterId.ToString());

            PicamError error = PicamError.None;

            InteropCollectionConstraintStructs ps = new InteropCollectionConstraintStructs();
            result = new CollectionConstraintStruct();

            // Conversion runs only when the native call succeeded. On failure, result stays a
            // default struct and the native error is returned.
            if ((error = Picam_GetParameterCollectionConstraint(cameraHandle, parameterId, category, out pointer)) == PicamError.None)
            {
                // Success with a zero pointer returns None while result is still the default
                // struct, whose valuesArray is whatever a new struct holds.
                if (pointer.Equals(System.IntPtr.Zero))
                {
                    return error;
                }

                // Copies the fixed part of the native structure. Its valuesArray is still a native
                // address at this point.
                ps = (InteropCollectionConstraintStructs)Marshal.PtrToStructure(pointer, typeof(InteropCollectionConstraintStructs));

                // Turns the native value pointer into a managed double array, so result keeps no
                // native address.
                GetCollectionStruct(ref ps, ref result);
            }                      

            return error;
        }
        #endregion 

        #region Advanced Get collection constraint count

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError PicamAdvanced_GetParameterCollectionConstraints(
            long hcam,
            ParameterName paramId,
            out IntPtr ptr,
            out int count);

        /// <summary>
        /// Reads the whole native array of collection constraints. count and pointer come back so
        /// the caller can free the array with DestroyCollectionConstraints.
        /// </summary>
        public PicamError GetCollectionConstraints(
            long cameraHandle,
            ParameterName parameterId,
            out IntPtr pointer,
            out int count,
            out CollectionConstraintStruct[] result)
        {
            string output = string.Format("-> GetCollectionConstraint Constrain {0}", parameterId.ToString());

            result = null;

            PicamError error = PicamError.None;            

            // The walk below advances a copy named pointerSend. This leaves the out pointer at the
            // start of the array, which is the address the destroy call needs.
            if ((error = PicamAdvanced_GetParameterCollectionConstraints(cameraHandle, parameterId, out pointer, out count)) == PicamError.None)
            {
                // From this value on we move the normal way.
                IntPtr pointerSend = new IntPtr(pointer.ToInt64());                

                // A zero pointer or a zero count returns None with result still null. Callers must
                // check for null, not just for an empty array.
                if (pointerSend.Equals(System.IntPtr.Zero))
                {
                    return error;
                }

                if (count == 0)
                {
                    return error;
                }

                InteropCollectionConstraintStructs[] interopStruct = new InteropCollectionConstraintStructs[count];
                // results
                result = new CollectionConstraintStruct[count];

                // Each pass reads one element and then moves pointerSend by one struct size. For
                // example, if Marshal.SizeOf gave 40 bytes and count were 3, the reads would
                // happen at offsets 0, 40 and 80.
                for (int index = 0; index < count; index++)
                {
                    //Marshal the current structure from the IntPtr.
                    interopStruct[index] = (InteropCollectionConstraintStructs)Marshal.PtrToStructure(pointerSend, typeof(InteropCollectionConstraintStructs));

                    //Move P to next structure.
                    pointerSend = new IntPtr(pointerSend.ToInt64() + Marshal.SizeOf(typeof(InteropCollectionConstraintStructs)));

                    // Converts through a ref to the array slot, so the managed element is filled
                    // in place.
                    this.GetCollectionStruct(ref interopStruct[index], ref result[index]);
                }
            }

            return error;
        }
        #endregion

        /// <summary>
        /// Copies a native collection constraint into its managed form. valueCount sets both the
        /// array length and how many doubles are read from the native buffer.
        /// </summary>
        private void GetCollectionStruct(ref InteropCollectionConstraintStructs interopStruc, ref CollectionConstraintStruct result)
        {
            int valCount = interopStruc.valueCount;

            result.valueCount = valCount;
            // With a value count of zero this gives an empty array, and the copy below is
            // skipped.
            result.valuesArray = new double[valCount];

            if (valCount > 0)
            {
                // Marshal.Copy copies valCount doubles out of native memory. For example, a count
                // of 3 reads 24 bytes, and after this the managed array no longer depends on the
                // native buffer.
                Marshal.Copy(interopStruc.valuesArray, result.valuesArray, 0, valCount);
            }

            result.scope = interopStruc.scope;
            result.severity = interopStruc.severity;
        }

        #region Tightest collection constraint count

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError Picam_GetParameterTightestCollectionConstraintValidValuesCount(
                long hcam,
                ParameterName paramId,
                out int count);

        /// <summary>
        /// Returns the number of valid values in the tightest collection constraint, as reported by
        /// the native call.
        /// </summary>
        public PicamError GetTightestCollectionConstraintCount(
            long cameraHandle,
            ParameterName parameterId,
            out int count)
        {
            string output = string.Format("-> GetTightestCollectionConstraintCount Tighest Constrain count {0}", parameterId.ToString());

            return Picam_GetParameterTightestCollectionConstraintValidValuesCount(cameraHandle, parameterId, out count);
        }
        #endregion

        #region Tightest Collection

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError Picam_GetParameterTightestCollectionConstraint(
                long hcam,
                ParameterName paramId,
                ref InteropCollectionConstraintStructs constraintArray);

        /// <summary>
        /// The native side fills the struct supplied by the caller. Nothing here converts it, so
        /// its values stay behind the struct's valuesArray pointer, unlike the other collection
        /// getters.
        /// </summary>
        public PicamError GetParameterTightestCollectionConstraint(
            long cameraHandle,
            ParameterName parameterId,
            ref InteropCollectionConstraintStructs constraintArray)
        {
            string output = string.Format("-> GetParameterTightestCollectionConstraint Tighest Constrain {0}", parameterId.ToString());

            return Picam_GetParameterTightestCollectionConstraint(cameraHandle, parameterId, ref constraintArray);
        }
        #endregion

        #region Tightest error Collection constraint count

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError Picam_GetParameterTightestErrorCollectionConstraintValidValuesCount(
                long hcam,
                ParameterName paramId,
                out int count);

        /// <summary>
        /// Forwards the count query for the tightest error collection constraint and returns its
        /// error as is.
        /// </summary>
        public PicamError GetTightestErrorCollectionConstraintCount(
            long cameraHandle,
            ParameterName parameterId,
            out int count)
        {
            string output = string.Format("-> GetTightestErrorCollectionConstraintCount Tighest Error Constrain count {0}", parameterId.ToString());

            return Picam_GetParameterTightestErrorCollectionConstraintValidValuesCount(cameraHandle, parameterId, out count);
        }
        #endregion

        #region Tightest error Collection

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError Picam_GetParameterTightestErrorCollectionConstraint(
                long hcam,
                ParameterName paramId,
                ref InteropCollectionConstraintStructs constraintArray);

        /// <summary>
        /// Fills the caller's interop struct directly. The values array stays native and is not
        /// copied into a managed array here.
        /// </summary>
        public PicamError GetTightestErrorCollectionConstraint(
            long cameraHandle,
            ParameterName parameterId,
            ref InteropCollectionConstraintStructs constraintArray)
        {
            string output = string.Format("-> GetTightestErrorCollectionConstraint Tighest Error Constrain {0}", parameterId.ToString());

            return Picam_GetParameterTightestErrorCollectionConstraint(cameraHandle, parameterId, ref constraintArray);
        }
        #endregion

        #region Loosest Error Collection constraint count

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError Picam_GetParameterLoosestErrorCollectionConstraintValidValuesCount(
                long hcam,
                ParameterName paramId,
                out int count);

        /// <summary>
        /// Forwards the count query for the loosest error collection constraint and returns the
        /// native error.
        /// </summary>
        public PicamError GetLoosestErrorCollectionConstraintCount(
            long cameraHandle,
            ParameterName parameterId,
            out int count)
        {
            string output = string.Format("-> GetLoosestErrorCollectionConstraintCount Tighest Error Constrain count {0}", parameterId.ToString());

            return Picam_GetParameterLoosestErrorCollectionConstraintValidValuesCount(cameraHandle, parameterId, out count);
        }
        #endregion

        #region Loosest error Collection

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError Picam_GetParameterLoosestErrorCollectionConstraint(
                long hcam,
                ParameterName paramId,
                ref InteropCollectionConstraintStructs constraintArray);

        /// <summary>
        /// Like the tightest variants, this returns the raw interop struct with its value pointer
        /// still native.
        /// </summary>
        public PicamError GetLoosestErrorCollectionConstraint(
            long cameraHandle,
            ParameterName parameterId,
            ref InteropCollectionConstraintStructs constraintArray)
        {
            string output = string.Format("-> GetLoosestErrorCollectionConstraint Loosest Error Constrain {0}",
                    parameterId.ToString());

            return Picam_GetParameterLoosestErrorCollectionConstraint(cameraHandle, parameterId, ref constraintArray);
        }
        #endregion

        #region Destroy Range constraint structure.

        // Frees resources associated with the Range constraints structure.
        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError Picam_DestroyRangeConstraints(
                IntPtr ptr);

        /// <summary>
        /// Frees resources associated with the range constraints.
        /// </summary>
        public PicamError DestroyRangeConstraints(IntPtr pointer)
        {
            // A zero pointer returns InvalidHandle without calling the native free, matching the
            // other Destroy wrappers.
            if (pointer.Equals(IntPtr.Zero))
            {
                string output = string.Format("-> DestroyRangeConstraints null pointer {0}", pointer);
                return PicamError.InvalidHandle;
            }
            else
            {
                string output = string.Format("-> DestroyRangeConstraints ");

                return Picam_DestroyRangeConstraints(pointer);
            }
        }
        #endregion

        #region Advanced Get Range constraint count

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError PicamAdvanced_GetParameterRangeConstraints(
          long hcam,
          ParameterName paramId,
          out IntPtr ptr,
          out int count);

        /// <summary>
        /// Reads every range constraint of a parameter into managed structs. pointer and count are
        /// returned so the caller can later free the native array with DestroyRangeConstraints.
        /// </summary>
        public PicamError GetRangeConstraints(
            long cameraHandle,
            ParameterName parameterId,
            out IntPtr pointer,
            out int count,
            out RangeConstraintStruct[] result)
        {
            string output = string.Format("-> GetRangeConstraint Range Constrain {0}", parameterId.ToString());

            result = null;
            PicamError error = PicamError.None;           

            // The walk uses the copy pointerSend, so the out pointer still marks the start of the
            // native array when the method returns.
            if ((error = PicamAdvanced_GetParameterRangeConstraints(cameraHandle, parameterId, out pointer,
                    out count)) == PicamError.None)
            {
                // From this value on we move the normal way.
                IntPtr pointerSend = new IntPtr(pointer.ToInt64());                

                if (pointerSend.Equals(System.IntPtr.Zero))
                {
                    return error;
                }

                // With a zero count or a zero pointer, result stays null and the error is None.
                if (count == 0)
                {
                    return error;
                }

                // A new array gives default structs, so any excluded or outlying arrays that
                // GetRangeData skips stay null.
                result = new RangeConstraintStruct[count];                

                InteropRangeConstraint interopStruct = new InteropRangeConstraint();

                // Each element is converted before the pointer advances by
                // Marshal.SizeOf(InteropRangeConstraint). The order of steps matches the layout of
                // the native array.
                for (int index = 0; index < count; index++)
                {
                    //Marshal the current structure from the IntPtr.
                    interopStruct = (InteropRangeConstraint)Marshal
                            .PtrToStructure(pointerSend, typeof(InteropRangeConstraint));

                    GetRangeData(interopStruct, ref result[index]);

                    //Move P to next structure.
                    pointerSend = new IntPtr(pointerSend.ToInt64() + Marshal.SizeOf(typeof(InteropRangeConstraint)));
                }
            }

            return error;
        }
        #endregion

        /// <summary>
        /// Copies the scalar fields of a range, then copies the excluded and outlying value lists
        /// into managed arrays. The pulse and modulation converters reuse this for their nested
        /// ranges.
        /// </summary>
        public static void GetRangeData(InteropRangeConstraint data, ref RangeConstraintStruct result)
        {
            result.scope = data.scope;
            result.severity = data.severity;
            result.emptySet = data.emptySet;
            result.increment = data.increment;
            result.maximum = data.maximum;
            result.minimum = data.minimum;

            int valcount = data.excludedValueCount;

            // The count is stored first and then tested. With a zero count, the array in result is
            // left as it was, which is null for a fresh struct. This differs from
            // GetCollectionStruct, which creates an empty array.
            if ((result.excludedValueCount = valcount) > 0)
            {
                result.excludedValues = new double[valcount];
                // Copies excludedValueCount doubles. For example, a count of 2 reads 16 bytes from
                // the native excludedValues pointer.
                Marshal.Copy(data.excludedValues, result.excludedValues, 0, valcount);
            }

            // valcount is reused for the second list. The same store, test and copy steps run for
            // the outlying values.
            valcount = data.outlyingValueCount;

            if ((result.outlyingValueCount = valcount) > 0)
            {
                result.outlyingValues = new double[valcount];
                Marshal.Copy(data.outlyingValues, result.outlyingValues, 0, valcount);
            }
        }

        #region Range Constraint by Category

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError Picam_GetParameterRangeConstraint(
                long hcam,
                ParameterName paramId,
                ConstraintCategory category,
                out IntPtr ptr);

        /// <summary>
        /// Gets the single range constraint of one category. ptr is returned for the caller to free
        /// with DestroyRangeConstraints.
        /// </summary>
        public PicamError GetParameterRangeConstraintByCategory(
            long cameraHandle,
            ParameterName parameterId,
            ConstraintCategory category,
            out IntPtr ptr,
            out RangeConstraintStruct result)
        {
            string output = string.Format("-> GetParameterRangeConstraintByCategory Range Constrain {0}", parameterId.ToString());

            result = new RangeConstraintStruct();
            PicamError error = PicamError.None;

            // On a native failure, result stays a default RangeConstraintStruct and the error is
            // returned unchanged.
            if ((error = Picam_GetParameterRangeConstraint(cameraHandle, parameterId, category, out ptr)) == PicamError.None)
            {
                // A zero pointer on success returns None with a default result.
                if (ptr.Equals(System.IntPtr.Zero))
                {
                    return error;
                }

                result = new RangeConstraintStruct();

                InteropRangeConstraint interopStruct = new InteropRangeConstraint();
                //Marshal the current structure from the IntPtr.
                interopStruct = (InteropRangeConstraint)Marshal.PtrToStructure(ptr, typeof(InteropRangeConstraint));

                // The converted struct holds managed copies of both value lists. The native block
                // can be freed afterward without affecting result.
                GetRangeData(interopStruct, ref result);
            }

            return error;
        }
        #endregion

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError Picam_IsParameterRelevant(
                long hcam,
                ParameterName paramId,
                out int relevant);

        /// <summary>
        /// The native side reports relevance as an int through the out argument. The value is
        /// passed on without change.
        /// </summary>
        public PicamError IsParameterRelevant(long cameraHandle, ParameterName parameterId, out int relevant)
        {
            string output = string.Format("-> IsParameterRelevant IsParameterRelevant {0}", parameterId.ToString());

            return Picam_IsParameterRelevant(cameraHandle, parameterId, out relevant);
        }

        #region Destroy Pulse Constraint

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError Picam_DestroyPulseConstraints(IntPtr pointer);

        /// <summary>
        /// Frees a native pulse constraint block. Both pulse getters call this themselves after
        /// converting, so callers of those getters must not free the same pointer again.
        /// </summary>
        public PicamError DestroyPulseConstraint(IntPtr pointer)
        {
            if (pointer.Equals(IntPtr.Zero))
            {
                string output = string.Format("-> DestroyPulseConstraint {0}", pointer);
                return PicamError.InvalidHandle;
            }
            else
            {
                string output = string.Format("-> DestroyPulseConstraint {0}", pointer);

                return Picam_DestroyPulseConstraints(pointer);
            }
        }
        #endregion

        /// <summary>
        /// Builds a managed pulse constraint. The nested width and delay ranges are converted
        /// through GetRangeData, so their value lists become managed arrays.
        /// </summary>
        internal PulseConstraintStruct ConvertConstraint(InteropPulseConstraint ipc)
        {
            PulseConstraintStruct constraint = new PulseConstraintStruct();

            constraint.scope = ipc.scope;
            constraint.severity = ipc.severity;

            // Passes the struct fields by ref, so GetRangeData writes straight into constraint's
            // nested range structs.
            GetRangeData(ipc.widthConstraint, ref constraint.widthConstraint);
            GetRangeData(ipc.delayConstraint, ref constraint.delayConstraint);
            constraint.emptySet = ipc.emptySet;

            constraint.minDuration = ipc.minDuration;
            constraint.maxDuration = ipc.maxDuration;

            return constraint;
        }

        #region Get Pulse by Category

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError Picam_GetParameterPulseConstraint(
                long hcam,
                ParameterName paramId,
                ConstraintCategory category,
                out IntPtr pointer);

        /// <summary>
        /// Gets one pulse constraint for a category. The method converts it and frees the native
        /// block itself, so no pointer is returned.
        /// </summary>
        public PicamError GetPulseConstraint(
            long cameraHandle,
            ParameterName parameterId,
            ConstraintCategory category,
            out PulseConstraintStruct pulseResult)
        {
            pulseResult = new PulseConstraintStruct();

            string output = string.Format("-> GetParameterPulseConstraintByCategory Constrain count {0}", parameterId.ToString());

            PicamError error = PicamError.None;

            IntPtr pointer;

            // On failure, pulseResult stays a default struct and the native error is returned.
            if ((error = Picam_GetParameterPulseConstraint(cameraHandle, parameterId, category, out pointer)) == PicamError.None)
            {
                if (pointer.Equals(System.IntPtr.Zero))
                {
                    return error;
                }

                // The raw struct still points into native memory for its range value lists.
                InteropPulseConstraint ps = (InteropPulseConstraint)Marshal.PtrToStructure(pointer, typeof(InteropPulseConstraint));

                // Conversion must come before the free on the next step. GetRangeData copies
                // through pointers that would be invalid once the block is released.
                pulseResult = ConvertConstraint(ps);

                // The destroy result replaces the error. A successful read can therefore report a
                // failure if the free fails.
                error = DestroyPulseConstraint(pointer);
            }

            return error;
        }
        #endregion

        #region Get Pulse Constraint array count

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError PicamAdvanced_GetParameterPulseConstraints(
          long hcam,
          ParameterName paramId,
          out IntPtr array,
          ref int count);

        /// <summary>
        /// Reads all pulse constraints of a parameter into managed structs and then frees the
        /// native array. The caller receives only managed data.
        /// </summary>
        public PicamError GetPulseConstraints(
            long cameraHandle,
            ParameterName parameterId,
            out PulseConstraintStruct[] pulseResult)
        {
            string output = string.Format("-> GetParameterPulseConstraints Constrain count {0}", parameterId.ToString());

            // Starts as an empty array, so an early return gives a zero-length result rather than
            // null.
            pulseResult = new PulseConstraintStruct[0];
            PicamError error = PicamError.None;

            // count is passed by ref, so it is set to 0 before the call.
            int count = 0;
            IntPtr pointer;

            if ((error = PicamAdvanced_GetParameterPulseConstraints(cameraHandle, parameterId, out pointer, ref count)) == PicamError.None)
            {
                // pointer is advanced in the loop, so the start address is kept here for the free
                // at the end.
                var returnPointer = pointer;

                if (pointer.Equals(System.IntPtr.Zero))
                {
                    return error;
                }

                // The early returns for a zero pointer or zero count skip the destroy call.
                if (count == 0)
                {
                    return error;
                }

                pulseResult = new PulseConstraintStruct[count];

                for (int i = 0; i < count; i++)
                {
                    pulseResult[i] = ConvertConstraint((InteropPulseConstraint)Marshal.PtrToStructure(pointer,
                                typeof(InteropPulseConstraint)));

                    // Steps to the next element by the marshaled size of InteropPulseConstraint.
                    pointer = new IntPtr(pointer.ToInt64() + Marshal.SizeOf(typeof(InteropPulseConstraint)));
                }

                // Frees from the saved start address only after every element has been converted.
                // The destroy result becomes the returned error.
                error = DestroyPulseConstraint(returnPointer);
            }

            return error;
        }
        #endregion

        #region Destroy Rois Constraint

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError Picam_DestroyRoisConstraints(IntPtr pointer);

        /// <summary>
        /// A zero pointer is reported as InvalidHandle and the native free is skipped.
        /// </summary>
        public PicamError DestroyRoisConstraint(IntPtr pointer)
        {
            if (pointer.Equals(IntPtr.Zero))
            {
                string output = string.Format("-> DestroyRoisConstraint {0}", pointer);
                return PicamError.InvalidHandle;
            }
            else
            {
                string output = string.Format("-> DestroyRoisConstraint {0}", pointer);

                return Picam_DestroyRoisConstraints(pointer);
            }
        }
        #endregion
        #region Rois by Category

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError Picam_GetParameterRoisConstraint(
                long hcam,
                ParameterName paramId,
                ConstraintCategory category,
                out IntPtr pointer);

        /// <summary>
        /// Reads one ROI constraint for a category into the caller's interop struct without
        /// converting it. The pointer is returned so it can be freed later with
        /// DestroyRoisConstraint.
        /// </summary>
        public PicamError GetParameterRoisConstraintByCategory(
            long cameraHandle,
            ParameterName parameterId,
            ConstraintCategory category,
            ref InteropRegionsOfInterestConstraint result,
            out IntPtr pointer)
        {
            string output = string.Format("-> GetParameterRoisConstraintByCategory Constrain count {0}", parameterId.ToString());

            PicamError error = PicamError.None;          

            // If the call fails or the pointer is zero, result keeps whatever the caller passed
            // in, because it is a ref parameter.
            if ((error = Picam_GetParameterRoisConstraint(cameraHandle, parameterId, category, out pointer)) == PicamError.None)
            {
                if (pointer.Equals(System.IntPtr.Zero))
                {
                    return error;
                }

                // This is a plain copy of the interop struct. Any pointers inside it still refer
                // to native memory until DestroyRoisConstraint runs.
                result = (InteropRegionsOfInterestConstraint)Marshal.PtrToStructure(pointer, typeof(InteropRegionsOfInterestConstraint));
            }

            return error;
        }
        #endregion
        #region Get Rois Constraint array count

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError PicamAdvanced_GetParameterRoisConstraints(
          long hcam,
          ParameterName paramId,
          out IntPtr array,
          ref int count);

        /// <summary>
        /// Reads the native ROI constraint array as raw interop structs. pointer and count are
        /// returned for freeing with DestroyRoisConstraint.
        /// </summary>
        public PicamError GetParameterRoisConstraints(
            long cameraHandle,
            ParameterName parameterId,
            out IntPtr pointer,
            ref int count,
            out InteropRegionsOfInterestConstraint[] result)
        {
            string output = string.Format("-> GetParameterRoisConstraints Constrain count {0}", parameterId.ToString());

            result = null;
            PicamError error = PicamError.None;

            // count is a ref argument, so the caller's value is passed in and then overwritten by
            // the native call.
            if ((error = PicamAdvanced_GetParameterRoisConstraints(cameraHandle, parameterId, out pointer, ref count)) == PicamError.None)
            {
                // From this value on we move the normal way.
                IntPtr pointerSend = new IntPtr(pointer.ToInt64());                

                // A zero pointer or zero count returns None with result still null.
                if (pointerSend.Equals(System.IntPtr.Zero))
                {
                    return error;
                }

                if (count == 0)
                {
                    return error;
                }

                // The elements are copied as interop structs. The walk uses pointerSend, so the
                // out pointer still marks the array start.
                result = new InteropRegionsOfInterestConstraint[count];

                for (int index = 0; index < count; index++)
                {
                    //Marshal the current structure from the IntPtr.
                    result[index] = (InteropRegionsOfInterestConstraint)Marshal.PtrToStructure(pointerSend, typeof(InteropRegionsOfInterestConstraint));

                    //Move P to next structure.
                    pointerSend = new IntPtr(pointerSend.ToInt64() + Marshal.SizeOf(typeof(InteropRegionsOfInterestConstraint)));
                }
            }

            return error;
        }
        #endregion

        /// <summary>
        /// Builds a managed modulation constraint. All four nested ranges go through GetRangeData,
        /// so their value lists are copied out of native memory.
        /// </summary>
        internal ModulationConstraintStruct ConvertConstraint(InteropPicamModulationsConstraint result)
        {
            ModulationConstraintStruct constraint = new ModulationConstraintStruct();

            constraint.scope = result.scope;
            constraint.severity = result.severity;
            
            constraint.emptySet = result.emptySet;
            constraint.maximum_modulation_count = result.maximum_modulation_count;
            // Each nested range is passed by ref and filled in place inside constraint.
            GetRangeData(result.duration_constraint, ref constraint.duration_constraint);

            GetRangeData(result.frequency_constraint, ref constraint.frequency_constraint);

            GetRangeData(result.phase_constraint, ref constraint.phase_constraint);

            GetRangeData(result.output_signal_frequency_constraint, ref constraint.output_signal_frequency_constraint);

            return constraint;
        }

        #region Destroy Modulation Constraint

        /// <summary>
        /// Private, and called only by the two modulation getters, which free their own native
        /// data.
        /// </summary>
        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError Picam_DestroyModulationsConstraints(IntPtr constraint_array);
        #endregion
        #region Get Modulation constraint
        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError Picam_GetParameterModulationsConstraint(
                long camera,
                ParameterName parameter,
                ConstraintCategory category,
                out IntPtr constraint);

        /// <summary>
        /// Gets one modulation constraint for a category and converts it, then frees the native
        /// block. The caller gets only managed data.
        /// </summary>
        public PicamError GetModulationConstraint(
            long cameraHandle,
            ParameterName parameterName,
            ConstraintCategory category,
            out ModulationConstraintStruct constraint)
        {
            constraint = new ModulationConstraintStruct();

            IntPtr ptr;
            PicamError error = Picam_GetParameterModulationsConstraint(cameraHandle, parameterName, category, out ptr);

            // On failure, constraint stays a default struct and no free is attempted.
            if (error != PicamError.None)
            {
                return error;
            }

            InteropPicamModulationsConstraint result = (InteropPicamModulationsConstraint)Marshal.PtrToStructure(ptr, 
                typeof(InteropPicamModulationsConstraint));

            // Conversion comes before the free, because GetRangeData reads through pointers in the
            // native struct.
            constraint = ConvertConstraint(result);

            // The free's result becomes the returned error, even though the conversion has already
            // succeeded.
            error = Picam_DestroyModulationsConstraints(ptr);

            return error;
        }
        #endregion
        #region Get Modulation constraints

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError PicamAdvanced_GetParameterModulationsConstraints(
                long camera,
                ParameterName parameter,
                out IntPtr constraintArray,
                out int constraintCount);

        /// <summary>
        /// Reads every modulation constraint of a parameter, converts each one, and frees the
        /// native array before returning.
        /// </summary>
        public PicamError GetModulationConstraints(
            long cameraHandle,
            ParameterName parameterName,
            out ModulationConstraintStruct[] constraints)
        {
            // An empty array here means a failed call returns a zero-length result rather than
            // null.
            constraints = new ModulationConstraintStruct[0];
            IntPtr ptr;
            int count;

            PicamError error = PicamAdvanced_GetParameterModulationsConstraints(cameraHandle, parameterName, out ptr, out count);

            if (error != PicamError.None)
            {
                return error;
            }

            // Saves the start address, because ptr is advanced once per element in the loop.
            var returnPtr = ptr;

            // Sized straight from count. A count of 0 gives an empty array, the loop is skipped,
            // and the free below still runs.
            constraints = new ModulationConstraintStruct[count];

            for (int i = 0; i < count; i++)
            {
                constraints[i] = ConvertConstraint((InteropPicamModulationsConstraint)Marshal.PtrToStructure(ptr,
                                typeof(InteropPicamModulationsConstraint)));

                // Advances by the marshaled size of InteropPicamModulationsConstraint. For
                // example, the third element is read two struct sizes past the start.
                ptr = new IntPtr(ptr.ToInt64() + Marshal.SizeOf(typeof(InteropPicamModulationsConstraint)));
            }

            // Frees from the saved start address after all conversions, and returns that call's
            // error.
            error = Picam_DestroyModulationsConstraints(returnPtr);

            return error;
        }
        #endregion
    }
}
