// Enums of the MUCam32 camera library that wrapper.cs marshals (missing from the part): the members the code uses, in an order the part does not give.
namespace DetectorSyvator
{
    public enum MUCam_Type { }

    public enum MUCam_Format
    {
        MUCAM_FORMAT_MONOCHROME,
        MUCAM_FORMAT_COLOR_BGR,
        MUCAM_FORMAT_COLOR_RGB,
    }

    public enum MUCam_Binning_Type
    {
        MUCAM_BINNING_DEFAULT,
        MUCAM_BINNING_SAMPLING,
    }

    public enum MUCam_Trigger_Type { }
}
