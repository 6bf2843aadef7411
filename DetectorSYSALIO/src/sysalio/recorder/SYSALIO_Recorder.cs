/*
 * Exposes a native recording library to managed code as a set of extern declarations, with no
 * managed logic of its own. The calls cover version lookup, writing one-channel or three-channel
 * pixel buffers to files with metadata, creating, initialising and deleting a recorder bound to
 * camera handles, starting and stopping recording, exposure and compression settings, status
 * polling, and copying single, averaged or compressed frames back out. Recorder and camera handles
 * travel as opaque IntPtr values: SYSALIO_RecorderCreate can write them back through its ref
 * parameters, and the other calls take them unchanged. Each call returns the native uint result,
 * which this class passes on without checking it.
 */
using System;
using sysalio.sdk;
using System.Runtime.InteropServices;

namespace sysalio.recorder {

    /// <summary>
    /// Every entry point uses StdCall and loads sysalio_recorder.dll from the sysalio_dlls subfolder, so
    /// that folder must ship beside the application for the first call to succeed. The overloads of
    /// one name all bind to the same native export, and differ only in how the managed side
    /// marshals each argument. Plain bool parameters marshal as a four-byte Win32 BOOL by default.
    /// LPStr strings go out as ANSI, so characters in paths or file types that fall outside the
    /// current code page do not survive the trip.
    /// </summary>
    public static class SYSALIO_RECORDER {
        // ---------------------------------------------------------------------
        [DllImport(@"sysalio_dlls\sysalio_recorder.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void SYSALIO_RecorderGetVersion(ref int iMajor, ref int iMinor, ref int iPatch, ref int iBuild);

        /// <summary>
        /// This binds the same export as the ref int overload, but the caller supplies the four
        /// addresses itself. The ref form hands native code a pointer to each managed int, and that
        /// pointer is valid only for the call. With this form the caller owns the memory, for
        /// example four blocks from Marshal.AllocHGlobal(sizeof(int)). The caller must keep each
        /// block alive until the call returns, read it with Marshal.ReadInt32 and free it
        /// afterwards.
        /// </summary>
        [DllImport(@"sysalio_dlls\sysalio_recorder.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void SYSALIO_RecorderGetVersion(IntPtr iMajor, IntPtr iMinor, IntPtr iPatch, IntPtr iBuild);

        // ---------------------------------------------------------------------
        [DllImport(@"sysalio_dlls\sysalio_recorder.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint SYSALIO_RecorderSaveImage(
            [In] ushort[] pImgBuf,
            ushort wWidth,
            ushort wHeight,
            [MarshalAs(UnmanagedType.LPStr)] string cFileType,
            bool bIsBitmap,
            [MarshalAs(UnmanagedType.LPStr)] string szFilePath,
            bool bOverwrite,
            ref SYSALIO_SDK_STRUCTURES._SYSALIO_METADATA_STRUCT strMetadata);

        // use "registered" pointer instead of structure in struct clause
        [DllImport(@"sysalio_dlls\sysalio_recorder.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint SYSALIO_RecorderSaveImage(
            [In] ushort[] pImgBuf,
            ushort wWidth,
            ushort wHeight,
            [MarshalAs(UnmanagedType.LPStr)] string cFileType,
            bool bIsBitmap,
            [MarshalAs(UnmanagedType.LPStr)] string szFilePath,
            bool bOverwrite,
            IntPtr strMetadata);



        // ---------------------------------------------------------------------
        [DllImport(@"sysalio_dlls\sysalio_recorder.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint SYSALIO_RecorderSaveImage(
            byte[] pImgBuf,
            ushort wWidth,
            ushort wHeight,
            [MarshalAs(UnmanagedType.LPStr)] string cFileType,
            bool bIsBitmap,
            [MarshalAs(UnmanagedType.LPStr)] string szFilePath,
            bool bOverwrite,
            ref SYSALIO_SDK_STRUCTURES._SYSALIO_METADATA_STRUCT strMetadata);


        // use "registered" pointer instead of structure in struct clause
        [DllImport(@"sysalio_dlls\sysalio_recorder.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint SYSALIO_RecorderSaveImage(
            byte[] pImgBuf,
            ushort wWidth,
            ushort wHeight,
            [MarshalAs(UnmanagedType.LPStr)] string cFileType,
            bool bIsBitmap,
            [MarshalAs(UnmanagedType.LPStr)] string szFilePath,
            bool bOverwrite,
            IntPtr strMetadata);    
        
        
        
        // ---------------------------------------------------------------------
        [DllImport(@"sysalio_dlls\sysalio_recorder.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint SYSALIO_RecorderSaveOverlay(
            ushort[] pImgBufR,
            ushort[] pImgBufG,
            ushort[] pImgBufB,
            ushort wWidth,
            ushort wHeight,
            [MarshalAs(UnmanagedType.LPStr)] string cFileType,
            [MarshalAs(UnmanagedType.LPStr)] string szFilePath,
            bool bOverwrite,
            ref SYSALIO_SDK_STRUCTURES._SYSALIO_METADATA_STRUCT strMetadata);

        // use registered pointer instead of structure in struct clause
        [DllImport(@"sysalio_dlls\sysalio_recorder.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint SYSALIO_RecorderSaveOverlay(
            ushort[] pImgBufR,
            ushort[] pImgBufG,
            ushort[] pImgBufB,
            ushort wWidth,
            ushort wHeight,
            [MarshalAs(UnmanagedType.LPStr)] string cFileType,
            [MarshalAs(UnmanagedType.LPStr)] string szFilePath,
            bool bOverwrite,
            IntPtr strMetadata);

        
        
        // ---------------------------------------------------------------------
        [DllImport(@"sysalio_dlls\sysalio_recorder.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint SYSALIO_RecorderSaveOverlay(
            byte[] pImgBufR,
            byte[] pImgBufG,
            byte[] pImgBufB,
            ushort wWidth,
            ushort wHeight,
            [MarshalAs(UnmanagedType.LPStr)] string cFileType,
            [MarshalAs(UnmanagedType.LPStr)] string szFilePath,
            bool bOverwrite,
            ref SYSALIO_SDK_STRUCTURES._SYSALIO_METADATA_STRUCT strMetadata);


        // use registered pointer instead of structure in struct clause
        [DllImport(@"sysalio_dlls\sysalio_recorder.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint SYSALIO_RecorderSaveOverlay(
            byte[] pImgBufR,
            byte[] pImgBufG,
            byte[] pImgBufB,
            ushort wWidth,
            ushort wHeight,
            [MarshalAs(UnmanagedType.LPStr)] string cFileType,
            [MarshalAs(UnmanagedType.LPStr)] string szFilePath,
            bool bOverwrite,
            IntPtr strMetadata);

        // ---------------------------------------------------------------------
        [DllImport(@"sysalio_dlls\sysalio_recorder.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint SYSALIO_RecorderResetLib(
            bool bSilent);


        










        // ---------------------------------------------------------------------
        [DllImport(@"sysalio_dlls\sysalio_recorder.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint SYSALIO_RecorderCreate(
            ref IntPtr phRec,
            ref IntPtr phCamArr,
            IntPtr dwImgDistributionArr,
            ushort wArrLength,
            ushort wRecMode,
            [MarshalAs(UnmanagedType.LPStr)] string szDrive,
            [In, Out] UInt32[] dwMaxImgCountArr);


        // use registered pointer instead of structure in struct clause
        [DllImport(@"sysalio_dlls\sysalio_recorder.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint SYSALIO_RecorderCreate(
            IntPtr phRec,
            IntPtr phCamArr,
            IntPtr dwImgDistributionArr,
            ushort wArrLength,
            ushort wRecMode,
            [MarshalAs(UnmanagedType.LPStr)] string szDrive,
            [In, Out] UInt32[] dwMaxImgCountArr);





        // ---------------------------------------------------------------------
        [DllImport(@"sysalio_dlls\sysalio_recorder.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint SYSALIO_RecorderDelete(
            IntPtr phRec);


        // ---------------------------------------------------------------------
        [DllImport(@"sysalio_dlls\sysalio_recorder.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint SYSALIO_RecorderInit(
            IntPtr phRec,
            UInt32[] dwImgCountArr,
            ushort wArrLength,
            ushort wType,
            ushort wNoOverwrite,
            [MarshalAs(UnmanagedType.LPStr)] string szFilePath,
            IntPtr wRamSegmentArr);





        /// <summary>
        /// This differs from the IntPtr form only in wRamSegmentArr, which here reaches native code
        /// as a pointer to the first element of a managed ushort array. UInt32[] and ushort[] are
        /// blittable, so the marshaler passes each array's own storage pinned for the duration of
        /// the call instead of building a native copy. Neither array carries its length across the
        /// boundary, so wArrLength is the only count native code receives. It should not exceed the
        /// length of either array.
        /// </summary>
        [DllImport(@"sysalio_dlls\sysalio_recorder.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint SYSALIO_RecorderInit(
            IntPtr phRec,
            UInt32[] dwImgCountArr,
            ushort wArrLength,
            ushort wType,
            ushort wNoOverwrite,
            [MarshalAs(UnmanagedType.LPStr)] string szFilePath,
            ushort[] wRamSegmentArr);

        // ---------------------------------------------------------------------
        [DllImport(@"sysalio_dlls\sysalio_recorder.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint SYSALIO_RecorderCleanup(
            IntPtr phRec,
            IntPtr phCam);
        












        // ---------------------------------------------------------------------
        [DllImport(@"sysalio_dlls\sysalio_recorder.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint SYSALIO_RecorderGetSettings(
            IntPtr phRec,
            IntPtr phCam,
            ref uint dwRecMode,
            ref uint dwMaxImgCount,
            ref uint dwReqImgCount,
            ref ushort wWidth,
            ref ushort wHeight,
            IntPtr wMetadataLines);

        // use registered pointer instead of structure in struct clause
        [DllImport(@"sysalio_dlls\sysalio_recorder.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint SYSALIO_RecorderGetSettings(
            IntPtr phRec,
            IntPtr phCam,
            IntPtr dwRecMode,
            IntPtr dwMaxImgCount,
            IntPtr dwReqImgCount,
            IntPtr wWidth,
            IntPtr wHeight,
            IntPtr wMetadataLines);

        // ---------------------------------------------------------------------
        [DllImport(@"sysalio_dlls\sysalio_recorder.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint SYSALIO_RecorderStartRecord(
            IntPtr phRec,
            IntPtr phCam);


        // ---------------------------------------------------------------------
        [DllImport(@"sysalio_dlls\sysalio_recorder.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint SYSALIO_RecorderStopRecord(
            IntPtr phRec,
            IntPtr phCam);



        // ---------------------------------------------------------------------
        [DllImport(@"sysalio_dlls\sysalio_recorder.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint SYSALIO_RecorderSetAutoExposure(
            IntPtr phRec,
            IntPtr phCam,
            bool bAutoExpState,
            ushort wSmoothness,
            UInt32 dwMinExposure,
            UInt32 dwMaxExposure,
            ushort wExpBase);




        // ---------------------------------------------------------------------
        [DllImport(@"sysalio_dlls\sysalio_recorder.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint SYSALIO_RecorderSetAutoExpRegions(
            IntPtr phRec,
            IntPtr phCam,
            ushort wRegionType,
            IntPtr wRoiX0Arr,
            IntPtr wRoiY0Arr,
            ushort wArrLength);







        // ---------------------------------------------------------------------
        [DllImport(@"sysalio_dlls\sysalio_recorder.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint SYSALIO_RecorderSetCompressionParams(
            IntPtr phRec,
            IntPtr phCam,
            ref SYSALIO_RECORDER_STRUCTURES.SYSALIO_Recorder_CompressionParams strCompressionParams);



        // ---------------------------------------------------------------------
        [DllImport(@"sysalio_dlls\sysalio_recorder.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint SYSALIO_RecorderGetStatus(
            IntPtr phRec,
            IntPtr phCam,
            ref bool bIsRunning,
            ref bool bAutoExpState,
            ref UInt32 dwLastError,
            ref UInt32 dwProcImgCount,
            ref UInt32 dwReqImgCount,
            ref bool bBuffersFull,
            ref bool bFIFOOverflow,
            ref UInt32 dwStartTime,
            ref UInt32 dwStopTime);

        // registered Pointer
        [DllImport(@"sysalio_dlls\sysalio_recorder.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint SYSALIO_RecorderGetStatus(
            IntPtr phRec,
            IntPtr phCam,
            IntPtr bIsRunning,
            IntPtr bAutoExpState,
            IntPtr dwLastError,
            IntPtr dwProcImgCount,
            IntPtr dwReqImgCount,
            IntPtr bBuffersFull,
            IntPtr bFIFOOverflow,
            IntPtr dwStartTime,
            IntPtr dwStopTime);

        /// <summary>
        /// This mixed form takes bIsRunning as a ref bool and every other output as a raw address,
        /// so a caller can poll the running flag through a managed variable. A ref bool marshals as
        /// a pointer to a four-byte BOOL, and the bool outputs in the all-IntPtr form have the same
        /// width. For that form, allocate four bytes for each flag and read it back with
        /// Marshal.ReadInt32, where any nonzero value means true.
        /// </summary>
        [DllImport(@"sysalio_dlls\sysalio_recorder.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint SYSALIO_RecorderGetStatus(
            IntPtr phRec,
            IntPtr phCam,
            ref bool bIsRunning,
            IntPtr bAutoExpState,
            IntPtr dwLastError,
            IntPtr dwProcImgCount,
            IntPtr dwReqImgCount,
            IntPtr bBuffersFull,
            IntPtr bFIFOOverflow,
            IntPtr dwStartTime,
            IntPtr dwStopTime);




        // ---------------------------------------------------------------------
        [DllImport(@"sysalio_dlls\sysalio_recorder.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint SYSALIO_RecorderCopyImage(
            IntPtr phRec,
            IntPtr phCam,
            UInt32 dwImgIdx,
            ushort wRoiX0,
            ushort wRoiY0,
            ushort wRoiX1,
            ushort wRoiY1,
            IntPtr bImgBuf,
            IntPtr dwImgNumber,
            ref SYSALIO_SDK_STRUCTURES._SYSALIO_METADATA_STRUCT strMetadata,
            ref SYSALIO_SDK_STRUCTURES._SYSALIO_TIMESTAMP_STRUCT strTimestamp);

        /// <summary>
        /// Every output here is a raw address. For strMetadata and strTimestamp, the caller
        /// allocates at least Marshal.SizeOf of the matching SYSALIO_SDK_STRUCTURES struct and
        /// converts the result afterwards with Marshal.PtrToStructure. The ref overload above does
        /// that conversion in both directions automatically. bImgBuf must point at a buffer large
        /// enough for the requested region, because the four ROI coordinates are the only size
        /// information the call sends.
        /// </summary>
        [DllImport(@"sysalio_dlls\sysalio_recorder.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint SYSALIO_RecorderCopyImage(
            IntPtr phRec,
            IntPtr phCam,
            UInt32 dwImgIdx,
            ushort wRoiX0,
            ushort wRoiY0,
            ushort wRoiX1,
            ushort wRoiY1,
            IntPtr bImgBuf,
            IntPtr dwImgNumber,
            IntPtr strMetadata,
            IntPtr strTimestamp);



        /// <summary>
        /// Here the pixel destination is a managed ushort[], passed as a pinned pointer to its
        /// first element, so native writes land directly in the array. The array must be long
        /// enough for the requested ROI. In both ushort[] forms dwImgNumber stays an IntPtr, so
        /// reading the frame number still needs caller-owned memory. The metadata and timestamp
        /// structs in this form are marshaled in and back out through ref.
        /// </summary>
        [DllImport(@"sysalio_dlls\sysalio_recorder.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint SYSALIO_RecorderCopyImage(
            IntPtr phRec,
            IntPtr phCam,
            UInt32 dwImgIdx,
            ushort wRoiX0,
            ushort wRoiY0,
            ushort wRoiX1,
            ushort wRoiY1,
            ushort[] wImgBuf,
            IntPtr dwImgNumber,
            ref SYSALIO_SDK_STRUCTURES._SYSALIO_METADATA_STRUCT strMetadata,
            ref SYSALIO_SDK_STRUCTURES._SYSALIO_TIMESTAMP_STRUCT strTimestamp);

        // use registered pointer instead of structure in struct clause
        [DllImport(@"sysalio_dlls\sysalio_recorder.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint SYSALIO_RecorderCopyImage(
            IntPtr phRec,
            IntPtr phCam,
            UInt32 dwImgIdx,
            ushort wRoiX0,
            ushort wRoiY0,
            ushort wRoiX1,
            ushort wRoiY1,
            ushort[] wImgBuf,
            IntPtr dwImgNumber,
            IntPtr strMetadata,
            IntPtr strTimestamp);
            
            
            



        // ---------------------------------------------------------------------
        [DllImport(@"sysalio_dlls\sysalio_recorder.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint SYSALIO_RecorderCopyAverageImage(
            IntPtr phRec,
            IntPtr phCam,
            UInt32 dwStartIdx,
            UInt32 dwStopIdx,
            ushort wRoiX0,
            ushort wRoiY0,
            ushort wRoiX1,
            ushort wRoiY1,
            byte[] bImgBuf);

        /// <summary>
        /// Both forms of SYSALIO_RecorderCopyAverageImage bind the same export, so native code
        /// receives only a bare address and cannot tell whether the caller passed bytes or ushorts.
        /// The buffer therefore has to be sized in bytes for whatever native code writes. For
        /// example, 10,000 ushort elements give the same 20,000 bytes of room as a 20,000-element
        /// byte[]. dwStartIdx and dwStopIdx select the frames that are averaged, and the four ROI
        /// values give the region copied from each frame.
        /// </summary>
        [DllImport(@"sysalio_dlls\sysalio_recorder.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint SYSALIO_RecorderCopyAverageImage(
            IntPtr phRec,
            IntPtr phCam,
            UInt32 dwStartIdx,
            UInt32 dwStopIdx,
            ushort wRoiX0,
            ushort wRoiY0,
            ushort wRoiX1,
            ushort wRoiY1,
            ushort[] wImgBuf);




        // ---------------------------------------------------------------------
        [DllImport(@"sysalio_dlls\sysalio_recorder.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint SYSALIO_RecorderCopyImageCompressed(
            IntPtr phRec,
            IntPtr phCam,
            UInt32 dwImgIdx,
            ushort wRoiX0,
            ushort wRoiY0,
            ushort wRoiX1,
            ushort wRoiY1,
            Byte[] bImgBuf,
            ref UInt32 dwImgNumber,
            ref SYSALIO_SDK_STRUCTURES._SYSALIO_METADATA_STRUCT strMetadata,
            ref SYSALIO_SDK_STRUCTURES._SYSALIO_TIMESTAMP_STRUCT strTimestamp);

        // use registered pointer instead of structure in struct clause
        [DllImport(@"sysalio_dlls\sysalio_recorder.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint SYSALIO_RecorderCopyImageCompressed(
            IntPtr phRec,
            IntPtr phCam,
            UInt32 dwImgIdx,
            ushort wRoiX0,
            ushort wRoiY0,
            ushort wRoiX1,
            ushort wRoiY1,
            Byte[] bImgBuf,
            IntPtr dwImgNumber,
            IntPtr strMetadata,
            IntPtr strTimestamp);
            
            
            


        // ---------------------------------------------------------------------
        [DllImport(@"sysalio_dlls\sysalio_recorder.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint SYSALIO_RecorderExportImage(
            IntPtr phRec,
            IntPtr phCam,
            UInt32 dwImgIdx,
            [MarshalAs(UnmanagedType.LPStr)]string szFilePath,
            bool bOverwrite);

    }

    


}
