namespace DetectorSyvator
{
    // Enums of the MUCam32 camera library that wrapper passes by value. Their members and values are
    // this file's own, not those of the library's header.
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
