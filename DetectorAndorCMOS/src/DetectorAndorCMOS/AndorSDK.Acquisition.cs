using System;
using System.Collections.Generic;
using PeldaRa.Hardware.Detector;

namespace DetectorAndorCMOS
{
    /// <summary>
    /// Return code of an SDK call, as a number; no codes are named.
    /// </summary>
    public enum ErrorCodes
    {
    }

    /// <summary>
    /// Enumerated feature options and single-image acquisition over the SDK calls.
    /// </summary>
    public unsafe partial class AndorSDK
    {
        /// <summary>
        /// Lists every option of an enumerated feature in the camera's order: Value is the option
        /// index, Name its string. An unreadable count gives an empty list.
        /// </summary>
        public static List<EnumerationObject> GetEnumerationObjects(int Hndl, string Feature)
        {
            List<EnumerationObject> list = new List<EnumerationObject>();
            int count;
            if (AT_GetEnumeratedCount(Hndl, Feature, &count) != AT_SUCCESS) return list;
            for (int i = 0; i < count; i++)
                list.Add(new EnumerationObject() { Name = GetEnumStringByIndex(Hndl, Feature, i), Value = i });
            return list;
        }

        /// <summary>
        /// Takes one image into the buffer that SetupAcquisition queued: starts the acquisition
        /// (continuous modes are already running), waits for the buffer, converts it to Mono16 and
        /// queues the buffer again for the next call. Returns null on any SDK error.
        /// </summary>
        public static UInt16[] AcquireImage(Detector detector)
        {
            int handle = detector.handle;
            int? width = GetInt(handle, "AOIWidth");
            int? height = GetInt(handle, "AOIHeight");
            int? stride = GetInt(handle, "AOIStride");
            int? encodingIndex = GetEnumerated(handle, "PixelEncoding");
            if (width == null || height == null || stride == null || encodingIndex == null) return null;
            string encoding = GetEnumStringByIndex(handle, "PixelEncoding", encodingIndex.Value);

            bool running = detector.cycleBufferMode == CycleBufferMode.OVERWRITE || detector.cycleBufferMode == CycleBufferMode.NO_OVERWRITE_COMPLETE_READOUT;
            if (!running && AcquisitionStart(handle) != AT_SUCCESS) return null;
            byte* buffer;
            int size;
            int retCode = AT_WaitBuffer(handle, &buffer, &size, unchecked((uint)AT_INFINITE));
            if (!running) AcquisitionStop(handle);
            if (retCode != AT_SUCCESS) return null;

            UInt16[] data = new UInt16[width.Value * height.Value];
            fixed (UInt16* output = data)
                retCode = AT_ConvertBuffer(buffer, (byte*)output, width.Value, height.Value, stride.Value, encoding, "Mono16");
            AT_QueueBuffer(handle, buffer, size);
            return retCode == AT_SUCCESS ? data : null;
        }
    }
}
