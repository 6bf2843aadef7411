namespace DetectorSyvator
{
    /// <summary>Camera type of an opened camera, as a number; no values are named.</summary>
    public enum MUCam_Type { }

    /// <summary>Pixel layout of a camera frame: monochrome, or colour in BGR or RGB order.</summary>
    public enum MUCam_Format
    {
        MUCAM_FORMAT_MONOCHROME,
        MUCAM_FORMAT_COLOR_BGR,
        MUCAM_FORMAT_COLOR_RGB,
    }

    /// <summary>Kind of a binning mode; values other than default and sampling are left unnamed.</summary>
    public enum MUCam_Binning_Type
    {
        MUCAM_BINNING_DEFAULT,
        MUCAM_BINNING_SAMPLING,
    }

    /// <summary>Trigger type of a camera, as a number; no values are named.</summary>
    public enum MUCam_Trigger_Type { }
}
