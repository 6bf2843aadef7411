// Stand-in for the structures of the SYSALIO camera SDK wrapper: the fields its callers use, laid out so that Marshal.SizeOf works.
using System.Runtime.InteropServices;

namespace sysalio.sdk
{
    public static class SYSALIO_SDK_STRUCTURES
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct SYSALIO_OpenStruct
        {
            public ushort wSize;
            public ushort wInterfaceType;
            public ushort wCameraNumber;
            public ushort wCameraNumAtInterface;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public uint[] dwOpenFlags;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct SYSALIO_CameraType
        {
            public ushort wSize;
            public ushort wCamType;
            public ushort wCamSubType;
            public ushort wInterfaceType;
            public uint dwSerialNumber;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct SYSALIO_Description
        {
            public ushort wSize;
            public ushort wSensorTypeDESC;
            public ushort wMaxHorzResStdDESC;
            public ushort wMaxVertResStdDESC;
            public ushort wMaxHorzResExtDESC;
            public ushort wMaxVertResExtDESC;
            public ushort wDynResDESC;
            public ushort wMaxBinHorzDESC;
            public ushort wBinHorzSteppingDESC;
            public ushort wMaxBinVertDESC;
            public ushort wBinVertSteppingDESC;
            public ushort wRoiHorStepsDESC;
            public ushort wRoiVertStepsDESC;
            public ushort wIRDESC;
            public ushort wDoubleImageDESC;
            public ushort wColorPatternDESC;
            public ushort wMinSizeHorzDESC;
            public ushort wMinSizeVertDESC;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public uint[] dwPixelRateDESC;
            public uint dwMinDelayDESC;
            public uint dwMaxDelayDESC;
            public uint dwMinDelayStepDESC;
            public uint dwMinExposureDESC;
            public uint dwMaxExposureDESC;
            public uint dwMinExposureStepDESC;
            public uint dwMinDelayIRDESC;
            public uint dwMaxDelayIRDESC;
            public uint dwMinExposureIRDESC;
            public uint dwMaxExposureIRDESC;
            public uint dwGeneralCapsDESC1;
            public uint dwGeneralCapsDESC3;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct SYSALIO_Description3
        {
            public ushort wSize;
            public ushort wMinHorzResStdDESC3;
            public ushort wMinVertResStdDESC3;
            public ushort wMinHorzResExtDESC3;
            public ushort wMinVertResExtDESC3;
        }

        /// <summary>
        /// In this stub the timing structure holds only wSize, so Marshal.SizeOf gives 2 bytes,
        /// unlike the SDK's structure, which also carries the timing fields; a wSize set from it
        /// fits only this stub.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct SYSALIO_Timing
        {
            public ushort wSize;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct SYSALIO_Storage
        {
            public ushort wSize;
            public uint dwRamSize;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct SYSALIO_Signal
        {
            public ushort wSize;
            public ushort wSignalNum;
            public ushort wEnabled;
            public ushort wType;
            public ushort wPolarity;
            public ushort wFilterSetting;
            public ushort wSelected;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public uint[] dwParameter;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public uint[] dwSignalFunctionality;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct SYSALIO_Signal_Name
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 25)]
            public byte[] szName;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct SYSALIO_Single_Signal_Desc
        {
            public ushort wSize;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public SYSALIO_Signal_Name[] strSignalName;
            public ushort wSignalDefinitions;
            public ushort wSignalTypes;
            public ushort wSignalPolarity;
            public ushort wSignalFilter;
        }

        /// <summary>
        /// The meta data and time stamp structures here, like the timing one, hold only wSize, so
        /// no meta data or time stamp field can be read from them.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct _SYSALIO_METADATA_STRUCT
        {
            public ushort wSize;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct _SYSALIO_TIMESTAMP_STRUCT
        {
            public ushort wSize;
        }

        /// <summary>Image meta data and whether it has been read.</summary>
        public struct SYSALIO_METADATA_STRUCT
        {
            public bool initialized;
            public _SYSALIO_METADATA_STRUCT metaData;
        }

        /// <summary>Image time stamp and whether it has been read.</summary>
        public struct SYSALIO_TIMESTAMP_STRUCT
        {
            public bool initialized;
            public _SYSALIO_TIMESTAMP_STRUCT timestamp;
        }
    }
}
