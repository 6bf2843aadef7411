// Stand-in for the recorder constants of the SYSALIO SDK: distinct values for the modes and recorder types DetectorSYSALIO's sysalio.Camera combines.
namespace sysalio.recorder
{
    public static class SYSALIO_RECORDER_DEFINES
    {
        // recorder modes; USE_DPCORE is a flag OR'ed onto a mode
        public const ushort SYSALIO_RECORDER_MODE_FILE = 1;
        public const ushort SYSALIO_RECORDER_MODE_MEMORY = 2;
        public const ushort SYSALIO_RECORDER_MODE_CAMRAM = 3;
        public const ushort SYSALIO_RECORDER_MODE_USE_DPCORE = 0x100;

        // recorder types
        public const ushort SYSALIO_RECORDER_MEMORY_SEQUENCE = 1;
        public const ushort SYSALIO_RECORDER_MEMORY_RINGBUF = 2;
        public const ushort SYSALIO_RECORDER_MEMORY_FIFO = 3;
        public const ushort SYSALIO_RECORDER_FILE_TIF = 1;
        public const ushort SYSALIO_RECORDER_FILE_MULTITIF = 2;
        public const ushort SYSALIO_RECORDER_FILE_PCORAW = 3;
        public const ushort SYSALIO_RECORDER_FILE_B16 = 4;
        public const ushort SYSALIO_RECORDER_FILE_DICOM = 5;
        public const ushort SYSALIO_RECORDER_FILE_MULTIDICOM = 6;
        public const ushort SYSALIO_RECORDER_CAMRAM_SEQUENTIAL = 1;
    }
}
