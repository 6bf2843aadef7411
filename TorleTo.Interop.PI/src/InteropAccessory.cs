/*
 * Exposes the native accessory functions of PiCam.Dll as static methods that return the library's
 * PicamError code instead of throwing. Most wrappers forward their arguments unchanged. The list
 * methods get a native pointer and a count, copy each element into a managed array, and then pass
 * the native block back to the library's matching destroy call. Open accessories come back from
 * the library as handles, not IDs. So GetOpenAccessoryIDs goes through GetOpenAccessoryDevices and
 * then resolves each handle with GetAccessoryID.
 */
using System;
using System.Runtime.InteropServices;

namespace TorleTo.Interop.PI
{
    public static class InteropAccessory
    {
        /// <summary>
        /// Selects which native list GetAccessoryList asks for. Open is not fetched as an ID list
        /// but routed to the handle-based path in GetOpenAccessoryIDList.
        /// </summary>
        private enum AccessoryGroups
        {
            AccessoriesOpen = 0,
            AccessoriesAvaliable = 1,
            AccessoriesUnavailable = 2
        }

        #region Extern Functions

        /// <summary>
        /// The delegate is marshaled as a bare function pointer, and the runtime keeps no reference
        /// to it after the call returns. The caller must hold the delegate for as long as native
        /// code may call it.
        /// </summary>
        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError PicamAccessory_RegisterForDiscovery([MarshalAs(UnmanagedType.FunctionPtr)] Delegate accessoryDiscovery);

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError PicamAccessory_UnregisterForDiscovery([MarshalAs(UnmanagedType.FunctionPtr)] Delegate accessoryDiscovery);

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError PicamAccessory_DiscoverAccessories();

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError PicamAccessory_StopDiscoveringAccessories();

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError PicamAccessory_IsDiscoveringAccessories(out int isDiscovering);

        /// <summary>
        /// The accessory handle comes back as a 64-bit integer. Every handle-based call below, such
        /// as CloseAccessory and GetAccessoryID, takes that same value.
        /// </summary>
        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError PicamAccessory_OpenAccessory(AccessoryIDStruct accessoryID, out Int64 hAccessory);
        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError PicamInternal_ResetAccessory(Int64 hAccessory);

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError PicamAccessory_OpenFirstAccessory(out Int64 hAccessory);

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError PicamAccessory_CloseAccessory(Int64 hAccessory);

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError PicamAccessory_IsAccessoryConnected(Int64 hAccessory, out int isConnected);

        /// <summary>
        /// Releases the ID arrays returned by the available and unavailable list calls, once their
        /// elements have been copied out.
        /// </summary>
        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError PicamAccessory_DestroyAccessoryIDs(IntPtr memory);

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError PicamAccessory_GetAvailableAccessoryIDs(out IntPtr accessories, out int accessoryCount);

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError PicamAccessory_GetUnavailableAccessoryIDs(out IntPtr accessories, out int accessoryCount);

        /// <summary>
        /// Unlike the two ID-list calls above, this fills the pointer with an array of 64-bit
        /// handles, which GetOpenAccessoryDevices copies with Marshal.Copy.
        /// </summary>
        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError PicamAccessory_GetOpenAccessories(out IntPtr accessories, out int accessoryCount);

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError PicamAccessory_IsAccessoryIDConnected(AccessoryIDStruct accessoryID, out int connected);

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError PicamAccessory_IsAccessoryIDOpenElsewhere(AccessoryIDStruct accessoryID, out int openElsewhere);

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError Picam_DestroyFirmwareDetails(IntPtr memory);

        /// <summary>
        /// Fills a native array of firmware details for the given ID; GetFirmwareDetails releases
        /// it through Picam_DestroyFirmwareDetails.
        /// </summary>
        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError PicamAccessory_GetFirmwareDetails(AccessoryIDStruct id, out IntPtr firmwareDetails, out int count);

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError PicamAccessory_GetAccessoryID(Int64 hAccessory, out AccessoryIDStruct accessoryID);

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError Picam_RestoreParametersToDefaultValues(Int64 hAccessory);

        /// <summary>
        /// Returns a pointer to one calibration block, not to an array of points; the points are
        /// reached through its point_array field.
        /// </summary>
        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError PicamAccessory_GetLightSourceReference(Int64 hAccessory, out IntPtr calibrationPointer);

        [DllImport("PiCam.Dll")]
        static extern PicamError Picam_DestroyCalibrations(IntPtr calibration_array);

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError Picam_DestroyHandles(IntPtr handle_array);
        #endregion :  Extern Functions

        #region Method Wrappers

        public static PicamError RegisterForAccessoryDiscovery([MarshalAs(UnmanagedType.FunctionPtr)] Delegate accessoryDiscovery)
        {
            return PicamAccessory_RegisterForDiscovery(accessoryDiscovery);
        }

        public static PicamError UnregisterForAccessoryDiscovery([MarshalAs(UnmanagedType.FunctionPtr)] Delegate accessoryDiscovery)
        {
            return PicamAccessory_UnregisterForDiscovery(accessoryDiscovery);
        }

        public static PicamError StartDiscoveringAccessories()
        {
            return PicamAccessory_DiscoverAccessories();
        }

        public static PicamError StopDiscoveringAccessories()
        {
            return PicamAccessory_StopDiscoveringAccessories();
        }

        public static PicamError IsDiscoveringAccessories(out int isDiscovering)
        {
            return PicamAccessory_IsDiscoveringAccessories(out isDiscovering);
        }

        public static PicamError OpenAccessory(AccessoryIDStruct accessoryID, out Int64 hAccessory)
        {
            return PicamAccessory_OpenAccessory(accessoryID, out hAccessory);
        }

        public static PicamError ResetAccessory(Int64 hAccessory)
        {
            return PicamInternal_ResetAccessory(hAccessory);
        }

        public static PicamError OpenFirstAccessory(out Int64 hAccessory)
        {
            return PicamAccessory_OpenFirstAccessory(out hAccessory);
        }

        public static PicamError CloseAccessory(Int64 hAccessory)
        {
            return PicamAccessory_CloseAccessory(hAccessory);
        }

        public static PicamError IsAccessoryConnected(Int64 hAccessory, out int isConnected)
        {
            return PicamAccessory_IsAccessoryConnected(hAccessory, out isConnected);
        }

        public static PicamError GetAvailableAccessoryIDs(out AccessoryIDStruct[] availableAccessories)
        {
            return GetAccessoryList(out availableAccessories, AccessoryGroups.AccessoriesAvaliable);
        }

        public static PicamError GetUnavailableAccessoryIDs(out AccessoryIDStruct[] unavailableAccessories)
        {
            return GetAccessoryList(out unavailableAccessories, AccessoryGroups.AccessoriesUnavailable);
        }

        public static PicamError GetOpenAccessoryIDs(out AccessoryIDStruct[] openAccessories)
        {
            return GetAccessoryList(out openAccessories, AccessoryGroups.AccessoriesOpen);
        }

        /// <summary>
        /// Shared worker for the three public ID-list methods. It picks the native call by group,
        /// copies count elements that sit back to back in native memory, and returns the native
        /// status.
        /// </summary>
        private static PicamError GetAccessoryList(out AccessoryIDStruct[] accessories, AccessoryGroups groups)
        {
            // Set before anything else so that every early return, including a failed call or a
            // zero count, leaves the caller with null rather than an empty array.
            accessories = null;
            IntPtr accessoryPtr;
            int accessoryCount;
            PicamError errResult;
            switch (groups)
            {
                case AccessoryGroups.AccessoriesAvaliable:
                    errResult = PicamAccessory_GetAvailableAccessoryIDs(out accessoryPtr, out accessoryCount);
                    break;
                case AccessoryGroups.AccessoriesUnavailable:
                    errResult = PicamAccessory_GetUnavailableAccessoryIDs(out accessoryPtr, out accessoryCount);
                    break;
                case AccessoryGroups.AccessoriesOpen:
                    // Returns at once because the open group has no native ID array to copy or
                    // destroy.
                    return GetOpenAccessoryIDList(out accessories);
                default:
                    // None of the three public callers can reach this; only a new enum value
                    // passed here would.
                    throw new InvalidOperationException("Unsupported Accessory Group!");
            }

            // On failure the pointer is neither read nor released.
            if (errResult != PicamError.None)
                return errResult;

            // A zero count returns success with accessories still null, so callers must check for
            // null, not for Length == 0.
            if (accessoryCount == 0)
                return PicamError.None;

            accessories = new AccessoryIDStruct[accessoryCount];
            // The loop walks a copy so the original pointer is still at the start of the block for
            // the destroy call.
            var accessoryPtr2 = accessoryPtr;
            for (int i = 0; i < accessoryCount; i++)
            {
                accessories[i] = (AccessoryIDStruct)Marshal.PtrToStructure(accessoryPtr2, typeof(AccessoryIDStruct));
                // Steps by the marshaled size of one struct. If that size were S, element 2 would
                // be read at base + 2*S.
                accessoryPtr2 = (IntPtr)((long)accessoryPtr2 + Marshal.SizeOf(typeof(AccessoryIDStruct)));
            }

            // The destroy result becomes the return value. The managed array is already filled,
            // even if this reports an error.
            errResult = PicamAccessory_DestroyAccessoryIDs(accessoryPtr);

            return errResult;
        }

        /// <summary>
        /// The native open-accessories call returns handles, so each handle is resolved to its ID.
        /// </summary>
        private static PicamError GetOpenAccessoryIDList(out AccessoryIDStruct[] accessories)
        {
            accessories = null;
            Int64[] handles;
            // GetOpenAccessoryDevices always assigns a non-null array, so reading handles.Length
            // is valid after a failure too.
            PicamError errResult = GetOpenAccessoryDevices(out handles);
            if (errResult != PicamError.None || handles.Length == 0)
                return errResult;

            var ids = new AccessoryIDStruct[handles.Length];
            for (int i = 0; i < handles.Length; i++)
            {
                // The first handle that fails to resolve ends the loop with its error, and any IDs
                // already read are dropped.
                errResult = PicamAccessory_GetAccessoryID(handles[i], out ids[i]);
                if (errResult != PicamError.None)
                    return errResult;
            }

            // Assigned only after every handle has resolved, so callers see either the full list
            // or null.
            accessories = ids;
            return errResult;
        }

        public static PicamError IsAccessoryIDConnected(AccessoryIDStruct accessoryID, out int connected)
        {
            return PicamAccessory_IsAccessoryIDConnected(accessoryID, out connected);
        }

        public static PicamError IsAccessoryIDOpenElsewhere(AccessoryIDStruct accessoryID, out int openElsewhere)
        {
            return PicamAccessory_IsAccessoryIDOpenElsewhere(accessoryID, out openElsewhere);
        }

        public static PicamError GetFirmwareDetails(AccessoryIDStruct id, out FirmwareDetailStruct[] firmwareDetails)
        {
            firmwareDetails = null;
            IntPtr firmwareArray;
            int firmwareCount;

            // Same pattern as GetAccessoryList: the array stays null on failure or when there are
            // no entries.
            PicamError errResult = PicamAccessory_GetFirmwareDetails(id, out firmwareArray, out firmwareCount);
            if (errResult != PicamError.None)
                return errResult;

            if (firmwareCount == 0)
                return PicamError.None;

            Type firmwareDetailType = typeof(FirmwareDetailStruct);
            firmwareDetails = new FirmwareDetailStruct[firmwareCount];
            // Walks a copy of the pointer so firmwareArray still marks the start of the block that
            // Picam_DestroyFirmwareDetails releases.
            var firmwarePtr = firmwareArray;
            for (int i = 0; i < firmwareCount; i++)
            {
                firmwareDetails[i] = (FirmwareDetailStruct)Marshal.PtrToStructure(firmwarePtr, firmwareDetailType);
                firmwarePtr = (IntPtr)((long)firmwarePtr + Marshal.SizeOf(firmwareDetailType));
            }

            // The copied details stay in firmwareDetails whatever this destroy call returns.
            errResult = Picam_DestroyFirmwareDetails(firmwareArray);

            return errResult;
        }

        public static PicamError GetAccessoryID(Int64 hAccessory, out AccessoryIDStruct accessoryID)
        {
            return PicamAccessory_GetAccessoryID(hAccessory, out accessoryID);
        }

        public static PicamError RestoreParametersToDefault(Int64 hAccessory)
        {
            return Picam_RestoreParametersToDefaultValues(hAccessory);
        }

        public static PicamError GetLightSourceReference(Int64 hAccessory, out PicamCalibrationPoint[] calibrationPoints)
        {
            calibrationPoints = null;
            IntPtr calPtr;

            //Get the Calibrations Pointer
            PicamError errResult = PicamAccessory_GetLightSourceReference(hAccessory, out calPtr);
            if (errResult != PicamError.None)
                return errResult;

            // Reads the calibration header, which holds the point count and the address of the
            // point array.
            PicamCalibration cal = (PicamCalibration)Marshal.PtrToStructure(calPtr, typeof(PicamCalibration));

            // Zero points returns success with calibrationPoints left null.
            if (cal.point_count == 0)
                return PicamError.None;

            // Points are read from point_array, and calPtr is kept for the final destroy call.
            // Each step advances by the marshaled size of one PicamCalibrationPoint.
            var calObj = cal.point_array;
            calibrationPoints = new PicamCalibrationPoint[cal.point_count];

            for (int i = 0; i < cal.point_count; i++)
            {
                calibrationPoints[i] = (PicamCalibrationPoint)Marshal.PtrToStructure(calObj, typeof(PicamCalibrationPoint));
                calObj = (IntPtr)((long)calObj + Marshal.SizeOf(typeof(PicamCalibrationPoint)));
            }

            // Frees the calibration block once all points are copied. The method returns the
            // status of the fetch, which is None at this point.
            Picam_DestroyCalibrations(calPtr);

            return errResult;
        }

        /// <summary>
        /// Unlike the ID-list methods, this always assigns a non-null array: empty on failure, and
        /// empty on a zero count.
        /// </summary>
        public static PicamError GetOpenAccessoryDevices(out Int64[] accessories)
        {
            IntPtr devicePointer;
            int deviceCount;

            PicamError errorResult = PicamAccessory_GetOpenAccessories(out devicePointer, out deviceCount);
            if (errorResult != PicamError.None)
            {
                // An empty array rather than null, so GetOpenAccessoryIDList can test Length
                // without a null check.
                accessories = new long[0];
            }
            else
            {
                accessories = new Int64[deviceCount];
                if (deviceCount != 0)
                {
                    // Copies deviceCount 64-bit handles before the native array is handed back.
                    // For example, a count of 2 copies 16 bytes.
                    Marshal.Copy(devicePointer, accessories, 0, deviceCount);
                    Picam_DestroyHandles(devicePointer);
                }
            }

            return errorResult;
        }
        #endregion
    }
}
