// Stand-in for the enumerations of the SYSALIO high-level camera API that DetectorSYSALIO's sysalio.Camera and Image use.
namespace sysalio
{
    public enum CameraInterface { Any }

    public enum DataFormat { Undefined, Mono8, Mono16, BGR8, BGRA8, BGR16, CompressedMono8 }

    public enum RawFormat { Byte, UInt16 }

    public enum BinningMode { sum, average }

    public enum AutoExposureRegion { balanced }

    public enum RecordMode
    {
        sequence, sequence_dpcore, sequence_non_blocking, sequence_non_blocking_dpcore,
        ring_buffer, ring_buffer_dpcore, fifo, fifo_dpcore,
        tif, multitif, pcoraw, b16, dicom, multidicom,
        camram_ring, camram_segment
    }

    public enum HWIO_EdgePolarity { }

    public enum HWIO_Polarity { }

    /// <summary>Index into Camera.hwio_status_types.</summary>
    public enum HWIO_3_SignalType { }

    /// <summary>Index into Camera.hwio_status_types.</summary>
    public enum HWIO_4_SignalType { status_expos = 1 }

    public enum HWIO_StatusExpos_Timing { undefined }
}
