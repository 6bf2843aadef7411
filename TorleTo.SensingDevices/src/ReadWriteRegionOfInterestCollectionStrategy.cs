/*
 * Reads and writes one camera region-of-interest parameter by moving data between
 * RegionOfInterestCollection and native structures. GetDefaultValue and GetRWTypedValue receive a
 * native block that holds a count and an array pointer. They copy each element into a managed
 * RegionOfInterest, then hand the block back to the native layer with destroyInteropROI.
 * SetRWTypedValue and CanSetRWTypedValue go the other way: they convert the collection with
 * GetRegionsOfInterest, lay the structs out in CoTaskMem and pass them to the native call, then
 * free that memory in a finally block. Every non-None return code reaches handleError, which
 * always throws.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Collections.ObjectModel;
using System.IO;
using TorleTo.Interop.PI;

namespace TorleTo.SensingDevices
{
    /// <summary>
    /// ReadWriteRegionOfInterestCollectionStrategy.
    /// </summary>
    internal class ReadWriteRegionOfInterestCollectionStrategy : IReadWriteStrategy<RegionOfInterestCollection>
    {
        #region local private field

        /// <summary>
        /// Each strategy owns its own interop helper. Every native call, including the release of
        /// returned regions, goes through it.
        /// </summary>
        private InteropCameraParameterSetting InteropCamSetting = new InteropCameraParameterSetting();

        /// <summary>
        /// The handle and parameter id are fixed at construction and used by every native call.
        /// </summary>
        private long hcam;
        private TorleTo.Interop.PI.ParameterName paramId;
        #endregion

        #region constructor
        /// <summary>
        /// public constructor
        /// </summary>
        public ReadWriteRegionOfInterestCollectionStrategy(long _hcam, TorleTo.Interop.PI.ParameterName _paramId)
        {
            // constructor initialization
            hcam = _hcam;
            paramId = _paramId;
        }
        #endregion

        #region IWaitable interface implementation

        /// <summary>
        /// GetDefaultValue
        /// </summary>
        public RegionOfInterestCollection GetDefaultValue()
        {
            // This collection starts empty, so a null result from the native layer still yields an
            // empty collection rather than null.
            Collection<RegionOfInterest> roiCollection = new Collection<RegionOfInterest>();
            IntPtr outputPointer = IntPtr.Zero;
            String errString;

            // On success, outputPointer refers to native memory that holds the default regions. It
            // must later be released with destroyInteropROI.
            PicamError retCode = InteropCamSetting.GetParameterRoisDefaultValue(hcam, paramId, out outputPointer);
            if (PicamError.None != retCode)
            {
                errString = string.Format("ReadWriteCollectionStrategy ReadWriteStrategy GetDefaultValue {0}", paramId.ToString());
                handleError(errString, retCode);
            }
            // A null pointer means there is nothing to read or release, so the method returns
            // early without calling destroyInteropROI.
            if (outputPointer.Equals(IntPtr.Zero))
            {
                return new RegionOfInterestCollection(roiCollection);
            }

            // The header struct gives the element count and the address of the first region
            // struct.
            InteropRegionsOfInterestStructs myOutputStructs = (InteropRegionsOfInterestStructs)Marshal.PtrToStructure(outputPointer, typeof(InteropRegionsOfInterestStructs));

            // A null array pointer skips the copy loop, but the header is still released below.
            if (!myOutputStructs.InteropRegionOfInterestStruct.Equals(IntPtr.Zero))
            {
                // The stride between elements is the marshalled size of RegionOfInterestStruct.
                // The write paths use the same size to lay out their arrays.
                int myStructSize = Marshal.SizeOf(typeof(RegionOfInterestStruct));

                for (int count = 0; count < myOutputStructs.count; count++)
                {
                    // Element addresses are computed as base plus index times stride. For example,
                    // with a 24-byte stride, element 2 is read at base + 48.
                    IntPtr myCurrentStruct = new IntPtr(myOutputStructs.InteropRegionOfInterestStruct.ToInt64() + count * myStructSize);
                    InteropRegionOfInterestStruct interopRoi = (InteropRegionOfInterestStruct)Marshal.PtrToStructure(myCurrentStruct, typeof(InteropRegionOfInterestStruct));

                    // Each region's serial fields become X, width and X binning, and its parallel
                    // fields become Y, height and Y binning. GetRegionOfInterestStruct applies the
                    // reverse mapping.
                    RegionOfInterest roi = new RegionOfInterest(interopRoi.serialOffset, interopRoi.serialLength, interopRoi.serialBinning,
                                                                interopRoi.parallelOffset, interopRoi.parallelLength, interopRoi.parallelBinning);
                    roiCollection.Add(roi);
                }
            }

            // The native block is released only after every element has been copied into managed
            // objects. If handleError throws earlier, this release is skipped.
            destroyInteropROI(outputPointer);

            return new RegionOfInterestCollection(roiCollection);
        }

        /// <summary>
        /// GetRWTypedValue
        /// </summary>
        public RegionOfInterestCollection GetRWTypedValue()
        {
            // Follows the same copy-then-release path as GetDefaultValue, but reads the
            // parameter's current regions instead of its default.
            Collection<RegionOfInterest> roiCollection = new Collection<RegionOfInterest>();
            IntPtr outputPointer = IntPtr.Zero;
            String errString;

            PicamError retCode = InteropCamSetting.GetParameterRegionsOfInterest(hcam, paramId, out outputPointer);
            if (PicamError.None != retCode)
            {
                errString = string.Format("ReadWriteCollectionStrategy ReadWriteStrategy SetRWTypedValue {0}", paramId.ToString());
                handleError(errString, retCode);
            }
            if (outputPointer.Equals(IntPtr.Zero))
            {
                return new RegionOfInterestCollection(roiCollection);
            }
            InteropRegionsOfInterestStructs myOutputStructs = (InteropRegionsOfInterestStructs)Marshal.PtrToStructure(outputPointer, typeof(InteropRegionsOfInterestStructs));

            if (!myOutputStructs.InteropRegionOfInterestStruct.Equals(IntPtr.Zero))
            {
                int myStructSize = Marshal.SizeOf(typeof(RegionOfInterestStruct));

                for (int count = 0; count < myOutputStructs.count; count++)
                {
                    IntPtr myCurrentStruct = new IntPtr(myOutputStructs.InteropRegionOfInterestStruct.ToInt64() + count * myStructSize);
                    InteropRegionOfInterestStruct interopRoi = (InteropRegionOfInterestStruct)Marshal.PtrToStructure(myCurrentStruct, typeof(InteropRegionOfInterestStruct));

                    RegionOfInterest roi = new RegionOfInterest(interopRoi.serialOffset, interopRoi.serialLength, interopRoi.serialBinning,
                                                                interopRoi.parallelOffset, interopRoi.parallelLength, interopRoi.parallelBinning);
                    roiCollection.Add(roi);
                }
            }

            destroyInteropROI(outputPointer);

            return new RegionOfInterestCollection(roiCollection);
        }

        /// <summary>
        /// Returns native-owned region memory to the interop layer. If that fails, it throws
        /// through handleError, and then the already built collection is not returned.
        /// </summary>
        private void destroyInteropROI(IntPtr output)
        {
            String errString;
            PicamError retCode = InteropCamSetting.DestroyRois(output);
            if (PicamError.None != retCode)
            {
                errString =string.Format( "ReadWriteCollectionStrategy ReadWriteStrategy destroy roi {0}", paramId.ToString());
                handleError(errString, retCode);
            }
        }

        /// <summary>
        /// SetRWTypedValue
        /// </summary>
        /// <param name="input">regions to set</param>
        public void SetRWTypedValue(RegionOfInterestCollection input)
        {
            // A null or empty input is ignored without an error, so no native call is made and the
            // parameter keeps its old regions.
            if (input == null)
            {
                return;
            }
            if (input.Count == 0)
            {
                return;
            }

            TorleTo.Interop.PI.InteropRegionsOfInterestStructs myInputStructs = new TorleTo.Interop.PI.InteropRegionsOfInterestStructs();
            // The count must match the number of structs written into the buffer below, because
            // the native side reads that many elements.
            myInputStructs.count = input.Count;

            // GetRegionsOfInterest keeps the collection's enumeration order, so index i in this
            // array is the i-th region.
            TorleTo.Interop.PI.RegionOfInterestStruct[] regions = GetRegionsOfInterest(input);
            TorleTo.Interop.PI.RegionOfInterestStruct structToPass = regions[0];

            //### build marshaled input structure
            int roiStructSize = Marshal.SizeOf(typeof(TorleTo.Interop.PI.RegionOfInterestStruct));
            // The buffer holds every region back to back. For example, 3 regions with a 24-byte
            // struct need 72 bytes.
            int totalSize = roiStructSize * input.Count;

            // The unmanaged buffer is allocated before the try block, so the finally block always
            // has a real pointer to free.
            IntPtr myTempPtr = Marshal.AllocCoTaskMem(totalSize);
            try
            {
                myInputStructs.InteropRegionOfInterestStruct = myTempPtr;

                for (int count = 0; count < input.Count; count++)
                {
                    IntPtr curPtr = new IntPtr(myInputStructs.InteropRegionOfInterestStruct.ToInt64() + count * roiStructSize);
                    // The third argument is false because the buffer is freshly allocated and
                    // holds no earlier structure to clean up.
                    Marshal.StructureToPtr(regions[count], curPtr, false);
                }

                String errString;

                // The header is passed by ref and carries the count and buffer pointer. The native
                // layer sees the buffer only while this call runs.
                PicamError retCode = InteropCamSetting.SetParameterRegionsOfInterest(hcam, paramId, ref myInputStructs);
                if (PicamError.None != retCode)
                {
                    errString = "ReadWriteCollectionStrategy SetRWTypedValue Error Setting ROI Value";
                    handleError(errString, retCode);
                }
                String message = String.Format( "return from set ROI ReadWriteCollectionStrategy Error{0} ", retCode);
            }
            finally
            {
                // The buffer is freed even when handleError throws, so a failed write leaks no
                // unmanaged memory.
                Marshal.FreeCoTaskMem(myTempPtr);
            }
        }

        /// <summary>
        /// Asks the native layer whether the given regions would be accepted, without applying
        /// them. A null or empty input returns false without a native call.
        /// </summary>
        public bool CanSetRWTypedValue(RegionOfInterestCollection input)
        {
            if (input == null)
            {
                return false;
            }
            if (input.Count == 0)
            {
                return false;
            }
            int isSettable;

            TorleTo.Interop.PI.InteropRegionsOfInterestStructs myInputStructs = new TorleTo.Interop.PI.InteropRegionsOfInterestStructs();
            myInputStructs.count = input.Count;

            TorleTo.Interop.PI.RegionOfInterestStruct[] regions = GetRegionsOfInterest(input);
            TorleTo.Interop.PI.RegionOfInterestStruct structToPass = regions[0];

            //### build marshaled input structure
            int roiStructSize = Marshal.SizeOf(typeof(TorleTo.Interop.PI.RegionOfInterestStruct));
            int totalSize = roiStructSize * input.Count;

            // The buffer is built the same way as in SetRWTypedValue and is freed in finally,
            // before the result is returned.
            IntPtr myTempPtr = Marshal.AllocCoTaskMem(totalSize);
            try
            {
                myInputStructs.InteropRegionOfInterestStruct = myTempPtr;

                for (int count = 0; count < input.Count; count++)
                {
                    IntPtr curPtr = new IntPtr(myInputStructs.InteropRegionOfInterestStruct.ToInt64() + count * roiStructSize);
                    Marshal.StructureToPtr(regions[count], curPtr, false);
                }

                String errString;

                // isSettable receives the native answer. It is read only if no exception was
                // thrown.
                PicamError retCode = InteropCamSetting.CanSetParameterRegionsOfInterest(hcam, paramId, ref myInputStructs, out isSettable);
                if (PicamError.None != retCode)
                {
                    errString = "ReadWriteCollectionStrategy CanSetRWTypedValue Error Setting ROI Value";
                    handleError(errString, retCode);
                }
                String message = String.Format("return from can set ROI ReadWriteCollectionStrategy Error{0} ", retCode);
            }
            finally
            {
                Marshal.FreeCoTaskMem(myTempPtr);
            }
            // Any nonzero native answer means the regions can be set.
            return (isSettable != 0);
        }

        /// <summary>
        /// GetRegionsOfInterest
        /// </summary>
        /// <param name="input">regions to convert</param>
        /// <returns>interop region structures</returns>
        public TorleTo.Interop.PI.RegionOfInterestStruct[] GetRegionsOfInterest(RegionOfInterestCollection input)
        {
            // The array size comes from input.Count, so this assumes the enumeration yields
            // exactly that many regions. A null input throws here.
            TorleTo.Interop.PI.RegionOfInterestStruct[] data = new TorleTo.Interop.PI.RegionOfInterestStruct[input.Count];
            int ind = 0;
            foreach (RegionOfInterest roi in input)
            {
                data[ind++] = GetRegionOfInterestStruct(roi);
            }
            return data;
        }

        /// <summary>
        /// The public X, Y, Width, Height and binning values map to the serial and parallel fields.
        /// This is the reverse of the mapping used when reading.
        /// </summary>
        private TorleTo.Interop.PI.RegionOfInterestStruct GetRegionOfInterestStruct(RegionOfInterest obj)
        {
            return new TorleTo.Interop.PI.RegionOfInterestStruct()
            {
                parallelBinning = obj.YBinning,
                parallelLength = obj.Height,
                parallelOffset = obj.Y,
                serialBinning = obj.XBinning,
                serialLength = obj.Width,
                serialOffset = obj.X
            };
        }
        #endregion
        
        #region private helper methods

        /// <summary>
        /// Uses the same mapping as the other strategies: names containing "Invalid" give
        /// ArgumentException, UnexpectedNullPointer gives ArgumentNullException, and everything
        /// else gives IOException. It always throws.
        /// </summary>
        private static void handleError(String errStr, PicamError retCode)
        {
            String message = String.Format("{0} Error {1}", errStr, retCode.ToString());
            if (retCode.ToString().Contains("Invalid"))
            {
                throw new ArgumentException(message);
            }
            if (PicamError.UnexpectedNullPointer == retCode)
            {
                throw new ArgumentNullException(message);
            }
            else
            {
                throw new IOException(message);
            }
        }

        #endregion

    }
}
