// Stand-in for the Märzhäuser Tango stage controller library that MotorizedStage calls as the static class Tango: no controller is attached, so ConnectSimple fails, the calls that return text throw and the other controller calls return the "not connected" error.
using System;

/// <summary>
/// Calls return 0 for success and an error code otherwise; a handle id comes from CreateLSID.
/// </summary>
public static class Tango
{
    public enum eAxis { X, Y, Z }

    public enum eDimension { mm }

    private const int NotConnected = 1;

    private static int lastId;

    /// <summary>Gives a new handle id; no controller is needed for this.</summary>
    public static int CreateLSID(ref int id)
    {
        id = ++lastId;
        return 0;
    }

    public static int FreeLSID(int id) { return 0; }

    public static int ConnectSimple(int id, string port, int baudRate, bool showProtocol) { return NotConnected; }

    public static int Disconnect(int id) { return NotConnected; }

    public static string GetErrorMessage(int error)
    {
        return error == NotConnected ? "No controller connected" : "Error " + error;
    }

    public static string GetSerialNr(int id) { throw NoController(); }

    public static string SendString(int id, string command) { throw NoController(); }

    public static string GetStatusAxis(int id, eAxis axis) { throw NoController(); }

    public static bool GetPowerAmplifierStatus(int id) { return false; }

    public static int SetPowerAmplifier(int id, bool on) { return NotConnected; }

    public static int SetDimensions(int id, eDimension x, eDimension y, eDimension z, eDimension a) { return NotConnected; }

    public static int LSX_GetPitch(int id, ref double x, ref double y, ref double z, ref double a) { return NotConnected; }

    public static int SetVelSingleAxis(int id, eAxis axis, double velocity) { return NotConnected; }

    public static int GetPos(int id, ref double x, ref double y, ref double z, ref double a) { return NotConnected; }

    public static int GetPosSingleAxis(int id, eAxis axis, ref double position) { return NotConnected; }

    public static int SetPos(int id, double x, double y, double z, double a) { return NotConnected; }

    public static int MoveAbs(int id, double x, double y, double z, double a, bool wait) { return NotConnected; }

    public static int MoveEx(int id, double x, double y, double z, double a, bool relative, bool wait, int axisCount) { return NotConnected; }

    public static int MoveAbsSingleAxis(int id, eAxis axis, double position, bool wait) { return NotConnected; }

    public static int StopAxes(int id) { return NotConnected; }

    public static int CalibrateEx(int id, int axes) { return NotConnected; }

    public static int ClearPos(int id, int axes) { return NotConnected; }

    public static int SetTriggerPar(int id, eAxis axis, int mode, int delayMicroseconds, double distance) { return NotConnected; }

    public static int SetTrigger(int id, bool on) { return NotConnected; }

    private static Exception NoController()
    {
        return new InvalidOperationException("No Tango controller connected.");
    }
}
