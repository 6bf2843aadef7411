// Stand-in for the Andor ATSpectrograph library that the Kymera driver calls through Device.wrapper: no spectrograph is attached, so enumeration finds none and every per-device call fails.
using System;

public enum eATSpectrographReturnCodes
{
    ATSPECTROGRAPH_SUCCESS
}

public enum eATSpectrographFlipper
{
    INPUT_FLIPPER,
    OUTPUT_FLIPPER
}

public enum eATSpectrographPortPosition
{
    DIRECT,
    SIDE
}

public enum eATSpectrographSlitIndex
{
    INPUT_SIDE,
    INPUT_DIRECT,
    OUTPUT_SIDE,
    OUTPUT_DIRECT
}

public enum eATSpectrographShutterMode
{
    CLOSED,
    OPEN
}

/// <summary>
/// Devices are addressed by their index in the enumeration, gratings by number from 1. Presence
/// queries return 1 for present; set calls return false on failure; value queries throw.
/// </summary>
public class ATSpectrograph
{
    /// <summary>
    /// iniPath is ignored and success is always returned. The real Initialize connects to the
    /// spectrographs it finds and can fail.
    /// </summary>
    public eATSpectrographReturnCodes Initialize(string iniPath) { return eATSpectrographReturnCodes.ATSPECTROGRAPH_SUCCESS; }

    public eATSpectrographReturnCodes GetNumberDevices(ref int numberDevices)
    {
        // The real call reports how many spectrographs are connected. Here it is zero, so no
        // device index is valid.
        numberDevices = 0;
        return eATSpectrographReturnCodes.ATSPECTROGRAPH_SUCCESS;
    }

    public string GetSerialNumber(int device) { throw NoDevice(device); }

    public bool GetOpticalParams(int device, ref float focalLength, ref float inclusionAngle, ref float detectorAngle) { return false; }

    public float GetWavelength(int device) { throw NoDevice(device); }

    public bool SetWavelength(int device, float wavelength) { return false; }

    public bool GetWavelengthLimits(int device, int grating, ref float min, ref float max) { return false; }

    public int GetNumberGratings(int device) { throw NoDevice(device); }

    public int GetGrating(int device) { throw NoDevice(device); }

    public bool SetGrating(int device, int grating) { return false; }

    public bool GetGratingInfo(int device, int grating, ref float linesPerMm, ref string blaze, ref int order, ref int type) { return false; }

    public int GetTurret(int device) { throw NoDevice(device); }

    public bool SetTurret(int device, int turret) { return false; }

    public int FlipperMirrorIsPresent(int device, eATSpectrographFlipper flipper) { return 0; }

    public eATSpectrographPortPosition GetFlipperMirror(int device, eATSpectrographFlipper flipper) { throw NoDevice(device); }

    public bool SetFlipperMirror(int device, eATSpectrographFlipper flipper, eATSpectrographPortPosition port) { return false; }

    public int SlitIsPresent(int device, eATSpectrographSlitIndex slit) { return 0; }

    public bool SlitReset(int device, eATSpectrographSlitIndex slit) { return false; }

    public float GetSlitWidth(int device, eATSpectrographSlitIndex slit) { throw NoDevice(device); }

    public bool SetSlitWidth(int device, eATSpectrographSlitIndex slit, float width) { return false; }

    public int ShutterIsPresent(int device) { return 0; }

    public eATSpectrographShutterMode GetShutter(int device) { throw NoDevice(device); }

    public bool SetShutter(int device, eATSpectrographShutterMode mode) { return false; }

    public bool SetNumberPixels(int device, int numberPixels) { return false; }

    public bool SetPixelWidth(int device, float width) { return false; }

    public double[] GetCalibration(int device, int numberPixels) { throw NoDevice(device); }

    private static Exception NoDevice(int device)
    {
        return new InvalidOperationException("No spectrograph at index " + device + ".");
    }
}
