// Stand-in for the uEye .NET camera API (uEyeDotNet): no camera is attached, so the camera list is empty and every camera call fails.
using uEye.Defines;
using uEye.Types;

namespace uEye.Defines
{
    public enum Status { Success = 0, NoSuccess = -1 }

    public enum DeviceEnumeration { UseDeviceID = 0x8000 }

    // Each factor has a vertical and a horizontal bit; BinningX sets both.
    [System.Flags]
    public enum BinningMode
    {
        Disable = 0,
        Vertical2 = 0x1, Horizontal2 = 0x2, Vertical4 = 0x4, Horizontal4 = 0x8,
        Vertical3 = 0x10, Horizontal3 = 0x20, Vertical5 = 0x40, Horizontal5 = 0x80,
        Vertical6 = 0x100, Horizontal6 = 0x200, Vertical8 = 0x400, Horizontal8 = 0x800,
        Vertical16 = 0x1000, Horizontal16 = 0x2000,
        Binning2X = Vertical2 | Horizontal2, Binning3X = Vertical3 | Horizontal3, Binning4X = Vertical4 | Horizontal4,
        Binning5X = Vertical5 | Horizontal5, Binning6X = Vertical6 | Horizontal6, Binning8X = Vertical8 | Horizontal8,
        Binning16X = Vertical16 | Horizontal16
    }

    [System.Flags]
    public enum SubsamplingMode
    {
        Disable = 0,
        Vertical2 = 0x1, Horizontal2 = 0x2, Vertical4 = 0x4, Horizontal4 = 0x8,
        Vertical3 = 0x10, Horizontal3 = 0x20, Vertical5 = 0x40, Horizontal5 = 0x80,
        Vertical6 = 0x100, Horizontal6 = 0x200, Vertical8 = 0x400, Horizontal8 = 0x800,
        Vertical16 = 0x1000, Horizontal16 = 0x2000,
        Subsampling2X = Vertical2 | Horizontal2, Subsampling3X = Vertical3 | Horizontal3, Subsampling4X = Vertical4 | Horizontal4,
        Subsampling5X = Vertical5 | Horizontal5, Subsampling6X = Vertical6 | Horizontal6, Subsampling8X = Vertical8 | Horizontal8,
        Subsampling16X = Vertical16 | Horizontal16
    }

    /// <summary>
    /// CaptureMode has no members in this stub, unlike the library's enum, so the only capture mode
    /// an ImageFormatInfo can hold is the zero value.
    /// </summary>
    [System.Flags]
    public enum CaptureMode { }

    public enum RopEffectMode { LeftRight = 0x8, UpDown = 0x10 }

    public enum ColorCorrectionMode { Enable = 1 }
}

namespace uEye.Types
{
    public struct Size<T>
    {
        public Size(T width, T height) { Width = width; Height = height; }
        public T Width;
        public T Height;
    }

    /// <summary>
    /// In this stub Point has no members, unlike the library's uEye.Types.Point, which carries X
    /// and Y, so an image format's position can't be read.
    /// </summary>
    public struct Point<T>
    {
    }

    public class Range<T>
    {
        public T Minimum;
        public T Maximum;
        public T Increment;
    }

    public struct CameraInfo
    {
        public string SerialNumber;
    }

    public struct SensorInfo
    {
        public Size<int> MaxSize;
    }

    public class ImageFormatInfo
    {
        public int FormatID;
        public string FormatName;
        public Size<int> Size;
        public Point<int> Position;
        public BinningMode BinningMode;
        public CaptureMode CaptureMode;
    }
}

namespace uEye.Info
{
    public struct CameraInformation
    {
        public int DeviceID;
        public string SerialNumber;
        public bool InUse;
    }

    public static class Camera
    {
        /// <summary>No camera is attached: the list is empty.</summary>
        public static Status GetCameraList(out CameraInformation[] cameraList)
        {
            // The list is always empty, whatever cameras are attached, while the library lists the
            // connected cameras with their IDs, serial numbers and use state.
            cameraList = new CameraInformation[0];
            return Status.Success;
        }
    }
}

namespace uEye
{
    /// <summary>A camera that is not present: every call returns Status.NoSuccess and leaves its outputs empty.</summary>
    public class Camera
    {
        public Camera(int cameraId) { }

        public TimingFeatures Timing { get; } = new TimingFeatures();
        public SizeFeatures Size { get; } = new SizeFeatures();
        public MemoryFeature Memory { get; } = new MemoryFeature();
        public AutoFeaturesGroup AutoFeatures { get; } = new AutoFeaturesGroup();
        public GainFeatures Gain { get; } = new GainFeatures();
        public ColorFeatures Color { get; } = new ColorFeatures();
        public AcquisitionFeature Acquisition { get; } = new AcquisitionFeature();
        public DeviceFeature Device { get; } = new DeviceFeature();
        public InformationFeature Information { get; } = new InformationFeature();
        public RopEffectFeature RopEffect { get; } = new RopEffectFeature();

        public Status Exit() => Status.NoSuccess;
    }

    public class Switch
    {
        public bool Enabled { get; set; }
    }

    public class RangeFeature<T>
    {
        public Status Set(T value) => Status.NoSuccess;
        public Status GetRange(out Range<T> range) { range = null; return Status.NoSuccess; }
    }

    public class ExposureFeature : RangeFeature<double>
    {
        public Switch Long { get; } = new Switch();
    }

    public class TimingFeatures
    {
        public ExposureFeature Exposure { get; } = new ExposureFeature();
        public RangeFeature<int> PixelClock { get; } = new RangeFeature<int>();
    }

    public class ModeFeature<T>
    {
        public Status Set(T mode) => Status.NoSuccess;
        public Status GetSupported(out T modes) { modes = default(T); return Status.NoSuccess; }
    }

    public class ImageFormatFeature
    {
        public Status Set(uint formatId) => Status.NoSuccess;
        public Status GetList(out ImageFormatInfo[] formats) { formats = null; return Status.NoSuccess; }
    }

    public class SizeFeatures
    {
        public ImageFormatFeature ImageFormat { get; } = new ImageFormatFeature();
        public ModeFeature<BinningMode> Binning { get; } = new ModeFeature<BinningMode>();
        public ModeFeature<SubsamplingMode> Subsampling { get; } = new ModeFeature<SubsamplingMode>();
    }

    public class MemoryFeature
    {
        public Status Allocate() => Status.NoSuccess;
        public Status GetList(out int[] memoryIds) { memoryIds = new int[0]; return Status.NoSuccess; }
        public Status Free(int[] memoryIds) => Status.NoSuccess;
        public Status GetActive(out int memoryId) { memoryId = 0; return Status.NoSuccess; }
        public Status Lock(int memoryId) => Status.NoSuccess;
        public Status Unlock(int memoryId) => Status.NoSuccess;
        public Status GetSize(int memoryId, out int width, out int height) { width = height = 0; return Status.NoSuccess; }
        public Status CopyToArray(int memoryId, out byte[] data) { data = null; return Status.NoSuccess; }
    }

    public class AutoFeaturesGroup
    {
        public SoftwareAutoFeatures Software { get; } = new SoftwareAutoFeatures();
    }

    public class SoftwareAutoFeatures
    {
        public Switch Gain { get; } = new Switch();
    }

    public class GainFeatures
    {
        public HardwareGain Hardware { get; } = new HardwareGain();
    }

    public class HardwareGain
    {
        public GainFactor Factor { get; } = new GainFactor();
    }

    public class GainFactor
    {
        public Status SetMaster(int factor) => Status.NoSuccess;
    }

    public class ColorFeatures
    {
        public ModeFeature<ColorCorrectionMode> Correction { get; } = new ModeFeature<ColorCorrectionMode>();
    }

    public class AcquisitionFeature
    {
        public Status Freeze(int wait) => Status.NoSuccess;
        public Status Capture(int wait) => Status.NoSuccess;
        public Status Stop() => Status.NoSuccess;
    }

    public class DeviceFeature
    {
        public Status GetCameraID(out int id) { id = 0; return Status.NoSuccess; }
        public Status GetDeviceID(out int id) { id = 0; return Status.NoSuccess; }
    }

    public class InformationFeature
    {
        public Status GetCameraInfo(out CameraInfo info) { info = default(CameraInfo); return Status.NoSuccess; }
        public Status GetSensorInfo(out SensorInfo info) { info = default(SensorInfo); return Status.NoSuccess; }
    }

    public class RopEffectFeature
    {
        public Status Set(RopEffectMode mode, bool enable) => Status.NoSuccess;
    }
}
