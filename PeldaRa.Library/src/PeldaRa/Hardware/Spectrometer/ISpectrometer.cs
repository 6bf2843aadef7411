using System.Collections.Generic;

namespace PeldaRa.Hardware.Spectrometer
{
    /// <summary>
    /// Spectrometer driver plug-in: finds connected devices and creates a device object for each.
    /// Implemented by the driver plug-ins and registered through RegisterDriverSpectrometerPlugIn.
    /// </summary>
    public interface ISpectrometerDriver
    {
        string DriverName { get; }
        bool Initialize();
        List<string> GetConnectedDeviceIDs();
        ISpectrometer CreateDevice();
        void CheckSpectrometersForDevice();
    }

    /// <summary>
    /// One spectrometer device as a driver plug-in drives it; Spectrometer, Mirror, Slit, Shutter
    /// and FilterWheel call it outside demo mode.
    /// </summary>
    public interface ISpectrometer
    {
        string DriverName { get; set; }
        bool Open(string port);
        bool Close();
        bool IsOpen();
        string GetLastErrorAsString();
        bool CheckHardware();
        bool SetBacklashCompensation(BacklashEnum backlashDirection);
        string GetModel();
        string GetSerialNumber();
        bool GetGeneralInfo(ref double focallength, ref double inclusionAngle, ref double inclusionAngleAdditive, ref double detectorAngle);
        double GetWavelength();
        bool SetWavelength(double value);
        int GetGrating();
        bool SetGrating(int position);
        List<GratingInfo> GetGratingsInfo();
        int GetTurret();
        bool SetTurret(int position);
        MirrorState GetMirrorType(eMirror mirror);
        MirrorPosition GetMirror(eMirror mirror);
        bool SetMirror(eMirror mirror, MirrorPosition position);
        SlitType GetSlitType(eSlit slit);
        int GetSlitMaxValue(eSlit slit);
        bool SlitHome(eSlit slit);
        int GetSlit(eSlit slit);
        bool SetSlit(eSlit slit, int position);
        int GetFilterPositions();
        bool FilterHome();
        int GetFilter();
        bool SetFilter(int position);
        ShutterPosition GetShutter();
        bool SetShutter(ShutterPosition position);
        double[] GetCalibration(int numberPixels, double pixelWidth);
    }

    /// <summary>One installed grating as the device reports it.</summary>
    public class GratingInfo
    {
        public string GrooveDensity = "";
        public string Blaze = "";
        public int Turret = 0;
        public double Minimum = 0;
        public double Maximum = 0;
    }

    /// <summary>Backlash direction: ScanUp, ScanDown or both (Full).</summary>
    public enum BacklashEnum
    {
        NotUsed = 0, ScanUp = 1, ScanDown = 2, Full = 3
    }

    /// <summary>Whether a mirror can be switched; isFixed is a mirror without motor.</summary>
    public enum MirrorState
    {
        isFixed, isMotorized, off
    }

    public enum MirrorPosition
    {
        Front, Side, notAvailable
    }

    public enum eMirror
    {
        Entrance, Exit
    }

    /// <summary>Whether a slit has a motor; None is a fixed slit.</summary>
    public enum SlitType
    {
        None, Adjustable
    }

    public enum eSlit
    {
        FrontEntrance, SideEntrance, FrontExit, SideExit
    }

    public enum ShutterPosition
    {
        Open, Close
    }

    /// <summary>Whether the spectrometer has a shutter.</summary>
    public enum ShutterState { disabled, available }
}
