using System.Runtime.InteropServices;
using System.Text;

namespace TorleTo.Interop.Arc.Monochromator
{
  /// <summary>
  /// Grating/Turret related functions for monochromators.
  /// </summary>
  public sealed class Grating
  {
    /// <summary>
    /// Provides the current turret.
    /// </summary>
    /// <param name="Mono_Enum">Monochromator Instance</param>
    /// <param name="Turret">Current turret.</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_Turret")]
    static extern bool ARC_get_Mono_Turret(int Mono_Enum, out int Turret, out int Error_Code);
    
    
    /// <summary>
    /// Sets the current turret.
    /// </summary>
    /// <param name="Mono_Enum">Monochromator Instance</param>
    /// <param name="Turret">Turret number</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_set_Mono_Turret")]
    static extern bool ARC_set_Mono_Turret(int Mono_Enum, int Turret, out int Error_Code);
    
    
    /// <summary>
    /// Provides the current grating.
    /// </summary>
    /// <param name="Mono_Enum">Monochromator Instance</param>
    /// <param name="Grating">Current grating.</param>
    /// <param name="Error_Code">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_Grating")]
    static extern bool ARC_get_Mono_Grating(int Mono_Enum, out int Grating, out int Error_Code);
    
    
    /// <summary>
    /// Sets the current grating.
    /// </summary>
    /// <param name="Mono_Enum">Monochromator Instance</param>
    /// <param name="Grating">Grating number</param>
    /// <param name="Error_Code">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_set_Mono_Grating")]
    static extern bool ARC_set_Mono_Grating(int Mono_Enum, int Grating, out int Error_Code);
    
    
    /// <summary>
    /// Provides the step time for the grating to be passed.
    /// </summary>
    /// <param name="Mono_Enum">Monochromator Instance</param>
    /// <param name="Grating">Destination grating to get time from the current value.</param>
    /// <param name="processTime">The process time in milliseconds.</param>
    /// <param name="Error_Code">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_Grating_ProcessTime")]
    static extern bool ARC_get_Mono_Grating_ProcessTime(int Mono_Enum, int Grating, out int processTime, out int Error_Code);

    
    /// <summary>
    /// Provides the number of turret gratings for the monochromator.
    /// </summary>
    /// <param name="Mono_Enum">Monochromator Instance</param>
    /// <param name="Gratings_Per_Turret">Number of gratings per turret</param>
    /// <param name="Error_Code">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_Turret_Gratings")]
    static extern bool ARC_get_Mono_Turret_Gratings(int Mono_Enum, out int Gratings_Per_Turret, out int Error_Code);
    
    
    /// <summary>
    /// Provides the maximum turret number for the monochromator.
    /// </summary>
    /// <param name="Mono_Enum">Monochromator Instance</param>
    /// <param name="Max_Turret_Number">Maximum Turret Number</param>
    /// <param name="Error_Code">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_Turret_Max")]
    static extern bool ARC_get_Mono_Turret_Max(int Mono_Enum, out int Max_Turret_Number, out int Error_Code);
    
    
    /// <summary>
    /// Provides the maximum grating for the Monochromator.
    /// </summary>
    /// <param name="Mono_Enum">Monochromator Instance</param>
    /// <param name="Max_Grating_Number">Maximum Grating Number</param>
    /// <param name="Error_Code">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_Grating_Max")]
    static extern bool ARC_get_Mono_Grating_Max(int Mono_Enum, out int Max_Grating_Number, out int Error_Code);
    
    
    /// <summary>
    /// Provides the installed grating turrent.
    /// </summary>
    /// <param name="Mono_Enum">Monochromator Instance</param>
    /// <param name="Grating">Grating number</param>
    /// <param name="Error_Code">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_Grating_Installed")]
    static extern bool ARC_get_Mono_Grating_Installed(int Mono_Enum, int Grating, out int Error_Code);
    
    
    /// <summary>
    /// Provides the grooves per milimeter of the specified grating.
    /// </summary>
    /// <param name="Mono_Enum">Monochromator Instance</param>
    /// <param name="Grating">Grating number</param>
    /// <param name="Groove_MM">Grooves per milimeter</param>
    /// <param name="Error_Code">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_Grating_Density")]
    static extern bool ARC_get_Mono_Grating_Density(int Mono_Enum, int Grating, out int Groove_MM, out int Error_Code);
    
    
    /// <summary>
    /// Provides the blaze information for the specified grating.
    /// </summary>
    /// <param name="Mono_Enum">Monochromator Instance</param>
    /// <param name="Grating">Grating number</param>
    /// <param name="sbBlazeStr">Character blaze description for the grating</param>
    /// <param name="sbBlazeStr_sz">Size of the blaze description data</param>
    /// <param name="Error_Code">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_Grating_Blaze_CharStr")]
    static extern bool ARC_get_Mono_Grating_Blaze_CharStr(int Mono_Enum, int Grating, StringBuilder sbBlazeStr, int sbBlazeStr_sz, out int Error_Code);
    
    
    /// <summary>
    /// Provides the current turret.
    /// </summary>
    /// <param name="monoEnum">Monochromator Instance</param>
    /// <param name="turret">Current turret.</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    public bool GetTurret(int monoEnum, out int turret, out int errorCode)
    {
      // Turret numbers come from the driver; GetTurretMaximum gives the upper bound for valid
      // values.
      return ARC_get_Mono_Turret(monoEnum, out turret, out errorCode);
    }
    
    
    /// <summary>
    /// Sets the current turret.
    /// </summary>
    /// <param name="monoEnum">Monochromator Instance</param>
    /// <param name="turret">Turret number</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    public bool SetTurret(int monoEnum, int turret, out int errorCode)
    {
      // Changing the turret also changes which gratings are available, so cached grating numbers
      // and wavelength limits should be read again afterwards.
      return ARC_set_Mono_Turret(monoEnum, turret, out errorCode);
    }
    
    
    /// <summary>
    /// Provides the current grating.
    /// </summary>
    /// <param name="monoEnum">Monochromator Instance</param>
    /// <param name="grating">Current grating.</param>
    /// <param name="errorCode">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    public bool GetGrating(int monoEnum, out int grating, out int errorCode)
    {
      return ARC_get_Mono_Grating(monoEnum, out grating, out errorCode);
    }
    
    
    /// <summary>
    /// Sets the current grating.
    /// </summary>
    /// <param name="monoEnum">Monochromator Instance</param>
    /// <param name="grating">Grating number</param>
    /// <param name="errorCode">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    public bool SetGrating(int monoEnum, int grating, out int errorCode)
    {
      // The grating number is not checked here; GetGratingMaximum and GetGratingInstalled can be
      // used to check it before the move.
      return ARC_set_Mono_Grating(monoEnum, grating, out errorCode);
    }
    
    
    /// <summary>
    /// Provides the step time for the grating to be passed.
    /// </summary>
    /// <param name="monoEnum">Monochromator Instance</param>
    /// <param name="grating">Destination grating to get time from the current value.</param>
    /// <param name="processTime">The process time in milliseconds.</param>
    /// <param name="errorCode">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    public bool GetGratingProcessTime(int monoEnum, int grating, out int processTime, out int errorCode)
    {
      // Gives the expected duration of a grating change in milliseconds without performing it,
      // like the wavelength process time.
      return ARC_get_Mono_Grating_ProcessTime(monoEnum, grating, out processTime, out errorCode);
    }
    
    
    /// <summary>
    /// Provides the number of turret gratings for the monochromator.
    /// </summary>
    /// <param name="monoEnum">Monochromator Instance</param>
    /// <param name="gratingsPerTurret">Number of gratings per turret</param>
    /// <param name="errorCode">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    public bool GetNumberOfTurretGratings(int monoEnum, out int gratingsPerTurret, out int errorCode)
    {
      return ARC_get_Mono_Turret_Gratings(monoEnum, out gratingsPerTurret, out errorCode);
    }
    
    
    /// <summary>
    /// Provides the maximum turret number for the monochromator.
    /// </summary>
    /// <param name="monoEnum">Monochromator Instance</param>
    /// <param name="turretMaximum">Maximum Turret Number</param>
    /// <param name="errorCode">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    public bool GetTurretMaximum(int monoEnum, out int turretMaximum, out int errorCode)
    {
      return ARC_get_Mono_Turret_Max(monoEnum, out turretMaximum, out errorCode);
    }
    
    
    /// <summary>
    /// Provides the maximum grating for the Monochromator.
    /// </summary>
    /// <param name="monoEnum">Monochromator Instance</param>
    /// <param name="gratingMaximum">Maximum Grating Number</param>
    /// <param name="errorCode">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    public bool GetGratingMaximum(int monoEnum, out int gratingMaximum, out int errorCode)
    {
      return ARC_get_Mono_Grating_Max(monoEnum, out gratingMaximum, out errorCode);
    }
    
    
    /// <summary>
    /// Provides the installed grating turrent.
    /// </summary>
    /// <param name="monoEnum">Monochromator Instance</param>
    /// <param name="grating">Grating number</param>
    /// <param name="errorCode">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    public bool GetGratingInstalled(int monoEnum, int grating, out int errorCode)
    {
      // There is no separate out value; the answer is the bool returned, so false can mean either
      // not installed or a failed call, and errorCode tells the two apart.
      return ARC_get_Mono_Grating_Installed(monoEnum, grating, out errorCode);
    }
    
    
    /// <summary>
    /// Provides the grooves per milimeter of the specified grating.
    /// </summary>
    /// <param name="monoEnum">Monochromator Instance</param>
    /// <param name="grating">Grating number</param>
    /// <param name="grooveMM">Grooves per milimeter</param>
    /// <param name="errorCode">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    public bool GetGratingDensity(int monoEnum, int grating, out int grooveMM, out int errorCode)
    {
      // Groove density is an integer in grooves per millimetre, the kind of value
      // GetWavelengthCutoffNanometersFromDensity takes as a double.
      return ARC_get_Mono_Grating_Density(monoEnum, grating, out grooveMM, out errorCode);
    }
    
    
    /// <summary>
    /// Provides the blaze information for the specified grating.
    /// </summary>
    /// <param name="monoEnum">Monochromator Instance</param>
    /// <param name="grating">Grating number</param>
    /// <param name="blazeDescription">Character blaze description for the grating</param>
    /// <param name="errorCode">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    public bool GetBlazeDescription(int monoEnum, int grating, StringBuilder blazeDescription, out int errorCode)
    {
      // A null builder is rejected before the native call, because the driver would be handed a
      // null buffer to write into.
      if (blazeDescription == null)
      {
        // Fixed code returned for a null builder so callers see a failure through the same
        // errorCode path as driver errors.
        errorCode = (int)Constants.ErrorCode.NoInfoToSend;
        return false;
      }
      // Capacity is passed as the buffer size, so the caller must size the StringBuilder before
      // calling; a description longer than that is limited by the driver to this size.
      return ARC_get_Mono_Grating_Blaze_CharStr(monoEnum, grating, blazeDescription, blazeDescription.Capacity, out errorCode);
    }
  }
}
