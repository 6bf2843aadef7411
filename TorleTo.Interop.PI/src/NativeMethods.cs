using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace TorleTo.Interop.PI
{
    /// <summary>
    /// The general native calls of the camera library that the other interop classes share, and
    /// the names of the models and interfaces this layer knows.
    /// </summary>
    public sealed class NativeMethods
    {
        [DllImport("PiCam.Dll", EntryPoint = "Picam_DestroyString")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError Picam_DestroyString(IntPtr s);

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError Picam_InitializeLibrary();

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError Picam_UninitializeLibrary();

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError Picam_IsLibraryInitialized(out int initialized);

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError Picam_GetAvailableCameraIDs(out IntPtr idArray, out int idCount);

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError Picam_GetUnavailableCameraIDs(out IntPtr idArray, out int idCount);

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError Picam_DestroyCameraIDs(IntPtr idArray);

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError Picam_GetAvailableDemoCameraModels(out IntPtr modelArray, out int modelCount);

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError Picam_DestroyModels(IntPtr modelArray);

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError Picam_GetFirmwareDetails(ref DeviceIdStruct id, out IntPtr firmwareArray, out int firmwareCount);

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError Picam_DestroyFirmwareDetails(IntPtr firmwareArray);

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError PicamAdvanced_GetPixelDefectMap(Int64 hcam, out IntPtr pixelDefectMap);

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError PicamAdvanced_DestroyPixelDefectMap(IntPtr pixelDefectMap);

        /// <summary>Releases a string that the driver allocated.</summary>
        public PicamError DestroyString(IntPtr s)
        {
            return Picam_DestroyString(s);
        }

        public PicamError Initialize()
        {
            return Picam_InitializeLibrary();
        }

        public PicamError Uninitialize()
        {
            return Picam_UninitializeLibrary();
        }

        public PicamError IsInitialize(out int isInitialized)
        {
            return Picam_IsLibraryInitialized(out isInitialized);
        }

        public PicamError GetAvailableCameraIDs(out DeviceIdStruct[] ids, out int count)
        {
            IntPtr array;
            PicamError error = Picam_GetAvailableCameraIDs(out array, out count);
            ids = CopyAndDestroy<DeviceIdStruct>(error, array, ref count, Picam_DestroyCameraIDs);
            return error;
        }

        public PicamError GetUnavailableCameraIDs(out DeviceIdStruct[] ids, out int count)
        {
            IntPtr array;
            PicamError error = Picam_GetUnavailableCameraIDs(out array, out count);
            ids = CopyAndDestroy<DeviceIdStruct>(error, array, ref count, Picam_DestroyCameraIDs);
            return error;
        }

        /// <summary>Gets the names of the models that can be connected as demo cameras.</summary>
        public PicamError GetDemoCameraModelIds(out string[] modelNames)
        {
            IntPtr array;
            int count;
            PicamError error = Picam_GetAvailableDemoCameraModels(out array, out count);
            var models = new int[error == PicamError.None && array != IntPtr.Zero ? count : 0];
            if (models.Length != 0)
            {
                Marshal.Copy(array, models, 0, models.Length);
                Picam_DestroyModels(array);
            }
            modelNames = models.Select(m => TryModelToName((Model)m)).Where(n => n != null).ToArray();
            return error;
        }

        public PicamError GetFirmwareDetails(DeviceIdStruct id, out FirmwareDetailStruct[] details)
        {
            IntPtr array;
            int count;
            PicamError error = Picam_GetFirmwareDetails(ref id, out array, out count);
            details = CopyAndDestroy<FirmwareDetailStruct>(error, array, ref count, Picam_DestroyFirmwareDetails);
            if (details.Length == 0)
                details = null;
            return error;
        }

        public PicamError GetPixelDefectMap(Int64 cameraHandle, out PixelDefectMapStruct map)
        {
            map = new PixelDefectMapStruct();
            IntPtr pointer;
            PicamError error = PicamAdvanced_GetPixelDefectMap(cameraHandle, out pointer);
            if (error != PicamError.None || pointer == IntPtr.Zero)
                return error;

            // The defects are copied out before the native map is released.
            var raw = (InteropPixelDefectMap)Marshal.PtrToStructure(pointer, typeof(InteropPixelDefectMap));
            map.columnDefects = Copy<ColumnDefectStruct>(raw.columnDefects, raw.columnDefectCount);
            map.rowDefects = Copy<RowDefectStruct>(raw.rowDefects, raw.rowDefectCount);
            map.pointDefects = Copy<PixelLocationStruct>(raw.pointDefects, raw.pointDefectCount);
            return PicamAdvanced_DestroyPixelDefectMap(pointer);
        }

        /// <summary>The name of a model this layer knows, or null for any other value.</summary>
        public static string TryModelToName(Model model)
        {
            return Enum.IsDefined(typeof(Model), model) ? model.ToString() : null;
        }

        public static string ModelToName(Model model)
        {
            string name = TryModelToName(model);
            if (name == null)
                throw new ArgumentOutOfRangeException("model", model, "Unknown camera model.");
            return name;
        }

        public static Model NameToModel(string name)
        {
            return (Model)Enum.Parse(typeof(Model), name);
        }

        public static string ComputerInterfaceToName(ComputerInterface computerInterface)
        {
            if (!Enum.IsDefined(typeof(ComputerInterface), computerInterface))
                throw new ArgumentOutOfRangeException("computerInterface", computerInterface, "Unknown computer interface.");
            return computerInterface.ToString();
        }

        private static T[] Copy<T>(IntPtr array, int count)
        {
            var items = new T[count > 0 && array != IntPtr.Zero ? count : 0];
            int size = Marshal.SizeOf(typeof(T));
            for (int i = 0; i < items.Length; i++)
                items[i] = (T)Marshal.PtrToStructure(IntPtr.Add(array, i * size), typeof(T));
            return items;
        }

        /// <summary>Copies a native array returned by a successful call, then hands it back to the library.</summary>
        private static T[] CopyAndDestroy<T>(PicamError error, IntPtr array, ref int count, Func<IntPtr, PicamError> destroy)
        {
            if (error != PicamError.None)
            {
                count = 0;
                return new T[0];
            }
            T[] items = Copy<T>(array, count);
            if (array != IntPtr.Zero)
                destroy(array);
            count = items.Length;
            return items;
        }
    }
}
