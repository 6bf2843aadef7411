using System.Runtime.InteropServices;

namespace TorleTo.Interop.Arc.Monochromator
{
  /// <summary>
  /// Wavelength related functions for monochromators.
  /// </summary>
  public sealed class Wavelength
  {
    /// <summary>
    /// Provides the current wavelength for the monochromator.
    /// </summary>
    /// <param name="Mono_Enum">Monochromator Instance</param>
    /// <param name="Wavelength">Current wavelength for the monochromator.</param>
    /// <param name="Error_Code">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_Wavelength_nm")]
    static extern bool ARC_get_Mono_Wavelength_nm(int Mono_Enum, out double Wavelength, out int Error_Code);
    
    
    /// <summary>
    /// Provides the current stored wavelength for the monochromator.
    /// </summary>
    /// <param name="Mono_Enum">Monochromator Instance</param>
    /// <param name="Wavelength">Current stored wavelength for the monochromator.</param>
    /// <param name="Error_Code">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_Wavelength_nm_Stored")]
    static extern bool ARC_get_Mono_Wavelength_nm_Stored(int Mono_Enum, out double Wavelength, out int Error_Code);
    
    
    /// <summary>
    /// Sets the current wavelength for the monochromator.
    /// </summary>
    /// <param name="Mono_Enum">Monochromator Instance</param>
    /// <param name="Wavelength">Wavelength to set.</param>
    /// <param name="Error_Code">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_set_Mono_Wavelength_nm")]
    static extern bool ARC_set_Mono_Wavelength_nm(int Mono_Enum, double Wavelength, out int Error_Code);
    
    
    /// <summary>
    /// Provides the step time for the wavelength to be passed.
    /// </summary>
    /// <param name="Mono_Enum">Monochromator Instance</param>
    /// <param name="Wavelength">Destination wavelength to process time from the current value.</param>
    /// <param name="processTime">The process time in milliseconds.</param>
    /// <param name="Error_Code">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_Wavelength_nm_ProcessTime")]
    static extern bool ARC_get_Mono_Wavelength_nm_ProcessTime(int Mono_Enum, double Wavelength, out int processTime, out int Error_Code);
    
    
    /// <summary>
    /// Provides the current wavelength for the monochromator.
    /// </summary>
    /// <param name="Mono_Enum">Monochromator Instance</param>
    /// <param name="Wavelength">Current wavelength for the monochromator.</param>
    /// <param name="Error_Code">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_Wavelength_ang")]
    static extern bool ARC_get_Mono_Wavelength_ang(int Mono_Enum, out double Wavelength, out int Error_Code);
    
    
    /// <summary>
    /// Sets the current wavelength for the monochromator.
    /// </summary>
    /// <param name="Mono_Enum">Monochromator Instance</param>
    /// <param name="Wavelength">Wavelength to set.</param>
    /// <param name="Error_Code">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_set_Mono_Wavelength_ang")]
    static extern bool ARC_set_Mono_Wavelength_ang(int Mono_Enum, double Wavelength, out int Error_Code);
    
    
    /// <summary>
    /// Provides the current wavelength for the monochromator.
    /// </summary>
    /// <param name="Mono_Enum">Monochromator Instance</param>
    /// <param name="Wavelength">Current wavelength for the monochromator.</param>
    /// <param name="Error_Code">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_Wavelength_eV")]
    static extern bool ARC_get_Mono_Wavelength_eV(int Mono_Enum, out double Wavelength, out int Error_Code);
    
    
    /// <summary>
    /// Sets the current wavelength for the monochromator.
    /// </summary>
    /// <param name="Mono_Enum">Monochromator Instance</param>
    /// <param name="Wavelength">Wavelength to set.</param>
    /// <param name="Error_Code">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_set_Mono_Wavelength_eV")]
    static extern bool ARC_set_Mono_Wavelength_eV(int Mono_Enum, double Wavelength, out int Error_Code);
    
    
    /// <summary>
    /// Provides the current wavelength for the monochromator.
    /// </summary>
    /// <param name="Mono_Enum">Monochromator Instance</param>
    /// <param name="Wavelength">Current wavelength for the monochromator.</param>
    /// <param name="Error_Code">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_Wavelength_micron")]
    static extern bool ARC_get_Mono_Wavelength_micron(int Mono_Enum, out double Wavelength, out int Error_Code);
    
    
    /// <summary>
    /// Sets the current wavelength for the monochromator.
    /// </summary>
    /// <param name="Mono_Enum">Monochromator Instance</param>
    /// <param name="Wavelength">Wavelength to set.</param>
    /// <param name="Error_Code">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_set_Mono_Wavelength_micron")]
    static extern bool ARC_set_Mono_Wavelength_micron(int Mono_Enum, double Wavelength, out int Error_Code);
    
    
    /// <summary>
    /// Provides the current wavelength for the monochromator.
    /// </summary>
    /// <param name="Mono_Enum">Monochromator Instance</param>
    /// <param name="Wavelength">Current wavelength for the monochromator.</param>
    /// <param name="Error_Code">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_Wavelength_absCM")]
    static extern bool ARC_get_Mono_Wavelength_absCM(int Mono_Enum, out double Wavelength, out int Error_Code);
    
    
    /// <summary>
    /// Sets the current wavelength for the monochromator.
    /// </summary>
    /// <param name="Mono_Enum">Monochromator Instance</param>
    /// <param name="Wavelength">Wavelength to set.</param>
    /// <param name="Error_Code">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_set_Mono_Wavelength_absCM")]
    static extern bool ARC_set_Mono_Wavelength_absCM(int Mono_Enum, double Wavelength, out int Error_Code);

    
    /// <summary>
    /// Provides the cutoff wavelength for the current grating.
    /// </summary>
    /// <param name="Mono_Enum">Monochromator Instance</param>
    /// <param name="Wavelength">Cutoff wavelength for the current grating.</param>
    /// <param name="Error_Code">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_Wavelength_Cutoff_nm")]
    static extern bool ARC_get_Mono_Wavelength_Cutoff_nm(int Mono_Enum, out double Wavelength, out int Error_Code);
    
    
    /// <summary>
    /// Provides the cutoff wavelength for the specified grating firing density.
    /// </summary>
    /// <param name="Mono_Enum">Monochromator Instance</param>
    /// <param name="Density">Firing Density of the grating</param>
    /// <param name="Wavelength">Cutoff wavelength based on density.</param>
    /// <param name="Error_Code">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_Wavelength_Cutoff_nm_From_Density")]
    static extern bool ARC_get_Mono_Wavelength_Cutoff_nm_From_Density(int Mono_Enum, double Density, out double Wavelength, out int Error_Code);
    
    
    /// <summary>
    /// Provides the minimum wavelength for the current grating.
    /// </summary>
    /// <param name="Mono_Enum">Monochromator Instance</param>
    /// <param name="Wavelength">min wavelength for the current grating.</param>
    /// <param name="Error_Code">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_Wavelength_Min_nm")]
    static extern bool ARC_get_Mono_Wavelength_Min_nm(int Mono_Enum, out double Wavelength, out int Error_Code);
    
    
    /// <summary>
    /// Provides the current wavelength for the monochromator.
    /// </summary>
    /// <param name="Mono_Enum">Monochromator Instance</param>
    /// <param name="Center_nm">Specify the central wavelength</param>
    /// <param name="Wavelength">Current wavelength for the monochromator.</param>
    /// <param name="Error_Code">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_Wavelength_relCM")]
    static extern bool ARC_get_Mono_Wavelength_relCM(int Mono_Enum, double Center_nm, out double Wavelength, out int Error_Code);
    
    
    /// <summary>
    /// Sets the current wavelength for the monochromator.
    /// </summary>
    /// <param name="Mono_Enum">Monochromator Instance</param>
    /// <param name="Center_nm">Specify the central wavelength</param>
    /// <param name="Wavelength">Wavelength to set.</param>
    /// <param name="Error_Code">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    [DllImport("ARC_Instrument_x64.dll",
               EntryPoint = "ARC_set_Mono_Wavelength_relCM")]
    static extern bool ARC_set_Mono_Wavelength_relCM(int Mono_Enum, double Center_nm, double Wavelength, out int Error_Code);


    /// <summary>
    /// Provides the current wavelength for the monochromator.
    /// </summary>
    /// <param name="monoEnum">Monochromator Instance</param>
    /// <param name="wavelength">Current wavelength for the monochromator.</param>
    /// <param name="errorCode">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    public bool GetWavelengthNanometers(int monoEnum, out double wavelength, out int errorCode)
    {
      // The native call returns a one-byte bool, marshalled as I1 on the import; without that
      // attribute the default four-byte Win32 BOOL would read stray bytes as true. The value comes
      // back in nanometres and is only meaningful when the call returns true.
      return ARC_get_Mono_Wavelength_nm(monoEnum, out wavelength, out errorCode);
    }
    
    
    /// <summary>
    /// Provides the current stored wavelength for the monochromator.
    /// </summary>
    /// <param name="monoEnum">Monochromator Instance</param>
    /// <param name="wavelength">Current stored wavelength for the monochromator.</param>
    /// <param name="errorCode">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    public bool GetWavelengthStoredNanometers(int monoEnum, out double wavelength, out int errorCode)
    {
      // Reads the stored value rather than the live one, so it can differ from
      // GetWavelengthNanometers while a move is in progress or after a move has failed.
      return ARC_get_Mono_Wavelength_nm_Stored(monoEnum, out wavelength, out errorCode);
    }
    
    
    /// <summary>
    /// Sets the current wavelength for the monochromator.
    /// </summary>
    /// <param name="monoEnum">Monochromator Instance</param>
    /// <param name="wavelength">Wavelength to set.</param>
    /// <param name="errorCode">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    public bool SetWavelengthNanometers(int monoEnum, double wavelength, out int errorCode)
    {
      // The value is passed straight to the driver with no range check here; limits such as the
      // cutoff and minimum for the current grating are left for the driver to enforce and report
      // through errorCode.
      return ARC_set_Mono_Wavelength_nm(monoEnum, wavelength, out errorCode);
    }
    
    
    /// <summary>
    /// Provides the step time for the wavelength to be passed.
    /// </summary>
    /// <param name="monoEnum">Monochromator Instance</param>
    /// <param name="wavelength">Destination wavelength to process time from the current value.</param>
    /// <param name="processTime">The process time in milliseconds.</param>
    /// <param name="errorCode">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    public bool GetWavelengthNanometersProcessTime(int monoEnum, double wavelength, out int processTime, out int errorCode)
    {
      // Asks for the time a move from the current position to the given wavelength would take,
      // without moving. The result is in milliseconds, so a caller can wait about that long before
      // reading the position back.
      return ARC_get_Mono_Wavelength_nm_ProcessTime(monoEnum, wavelength, out processTime, out errorCode);
    }
    
    
    /// <summary>
    /// Provides the current wavelength for the monochromator.
    /// </summary>
    /// <param name="monoEnum">Monochromator Instance</param>
    /// <param name="wavelength">Current wavelength for the monochromator.</param>
    /// <param name="errorCode">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    public bool GetWavelengthAngstroms(int monoEnum, out double wavelength, out int errorCode)
    {
      // Angstroms are one tenth of a nanometre, so a position of 500 nm reads back as 5000 here.
      return ARC_get_Mono_Wavelength_ang(monoEnum, out wavelength, out errorCode);
    }
    
    
    /// <summary>
    /// Sets the current wavelength for the monochromator.
    /// </summary>
    /// <param name="monoEnum">Monochromator Instance</param>
    /// <param name="wavelength">Wavelength to set.</param>
    /// <param name="errorCode">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    public bool SetWavelengthAngstroms(int monoEnum, double wavelength, out int errorCode)
    {
      // Takes angstroms, so passing a nanometre value by mistake moves to a tenth of the intended
      // wavelength; 500 here means 50 nm.
      return ARC_set_Mono_Wavelength_ang(monoEnum, wavelength, out errorCode);
    }
    
    
    /// <summary>
    /// Provides the current wavelength for the monochromator.
    /// </summary>
    /// <param name="monoEnum">Monochromator Instance</param>
    /// <param name="wavelength">Current wavelength for the monochromator.</param>
    /// <param name="errorCode">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    public bool GetWavelengthElectronVolts(int monoEnum, out double wavelength, out int errorCode)
    {
      // Returns photon energy, not length, so the value falls as wavelength rises; 500 nm is about
      // 2.48 eV and 250 nm about 4.96 eV.
      return ARC_get_Mono_Wavelength_eV(monoEnum, out wavelength, out errorCode);
    }
    
    
    /// <summary>
    /// Sets the current wavelength for the monochromator.
    /// </summary>
    /// <param name="monoEnum">Monochromator Instance</param>
    /// <param name="wavelength">Wavelength to set.</param>
    /// <param name="errorCode">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    public bool SetWavelengthElectronVolts(int monoEnum, double wavelength, out int errorCode)
    {
      // Takes energy in eV; a larger value means a shorter wavelength, so 2.48 targets about 500
      // nm.
      return ARC_set_Mono_Wavelength_eV(monoEnum, wavelength, out errorCode);
    }
    
    
    /// <summary>
    /// Provides the current wavelength for the monochromator.
    /// </summary>
    /// <param name="monoEnum">Monochromator Instance</param>
    /// <param name="wavelength">Current wavelength for the monochromator.</param>
    /// <param name="errorCode">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    public bool GetWavelengthMicrons(int monoEnum, out double wavelength, out int errorCode)
    {
      // One micron is 1000 nm, so 500 nm reads back as 0.5.
      return ARC_get_Mono_Wavelength_micron(monoEnum, out wavelength, out errorCode);
    }
    
    
    /// <summary>
    /// Sets the current wavelength for the monochromator.
    /// </summary>
    /// <param name="monoEnum">Monochromator Instance</param>
    /// <param name="wavelength">Wavelength to set.</param>
    /// <param name="errorCode">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    public bool SetWavelengthMicrons(int monoEnum, double wavelength, out int errorCode)
    {
      // Takes microns; passing 500 here means 500000 nm, not 500 nm.
      return ARC_set_Mono_Wavelength_micron(monoEnum, wavelength, out errorCode);
    }
    
    
    /// <summary>
    /// Provides the current wavelength for the monochromator.
    /// </summary>
    /// <param name="monoEnum">Monochromator Instance</param>
    /// <param name="wavelength">Current wavelength for the monochromator.</param>
    /// <param name="errorCode">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    public bool GetWavelengthAbsoluteCM(int monoEnum, out double wavelength, out int errorCode)
    {
      // Absolute wavenumber in reciprocal centimetres, equal to 10^7 divided by the wavelength in
      // nm; 500 nm gives 20000.
      return ARC_get_Mono_Wavelength_absCM(monoEnum, out wavelength, out errorCode);
    }
    
    
    /// <summary>
    /// Sets the current wavelength for the monochromator.
    /// </summary>
    /// <param name="monoEnum">Monochromator Instance</param>
    /// <param name="wavelength">Wavelength to set.</param>
    /// <param name="errorCode">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    public bool SetWavelengthAbsoluteCM(int monoEnum, double wavelength, out int errorCode)
    {
      // Takes wavenumber, so larger values mean shorter wavelengths; 20000 targets 500 nm.
      return ARC_set_Mono_Wavelength_absCM(monoEnum, wavelength, out errorCode);
    }

    
    /// <summary>
    /// Provides the cutoff wavelength for the current grating.
    /// </summary>
    /// <param name="monoEnum">Monochromator Instance</param>
    /// <param name="wavelength">Cutoff wavelength for the current grating.</param>
    /// <param name="errorCode">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    public bool GetWavelengthCutoffNanometers(int monoEnum, out double wavelength, out int errorCode)
    {
      // Upper limit for the grating currently selected, so it changes after SetGrating or
      // SetTurret and should be read again after either call.
      return ARC_get_Mono_Wavelength_Cutoff_nm(monoEnum, out wavelength, out errorCode);
    }
    
    
    /// <summary>
    /// Provides the cutoff wavelength for the specified grating firing density.
    /// </summary>
    /// <param name="monoEnum">Monochromator Instance</param>
    /// <param name="density">Firing Density of the grating</param>
    /// <param name="wavelength">Cutoff wavelength based on density.</param>
    /// <param name="errorCode">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    public bool GetWavelengthCutoffNanometersFromDensity(int monoEnum, double density, out double wavelength, out int errorCode)
    {
      // Computes the cutoff for a given groove density without changing gratings, so it can check
      // a target before switching. The density would be a value such as the one from
      // Grating.GetGratingDensity.
      return ARC_get_Mono_Wavelength_Cutoff_nm_From_Density(monoEnum, density, out wavelength, out errorCode);
    }
    
    
    /// <summary>
    /// Provides the minimum wavelength for the current grating.
    /// </summary>
    /// <param name="monoEnum">Monochromator Instance</param>
    /// <param name="wavelength">min wavelength for the current grating.</param>
    /// <param name="errorCode">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    public bool GetWavelengthMinNanometers(int monoEnum, out double wavelength, out int errorCode)
    {
      // Lower limit for the current grating; together with the cutoff it gives the range a caller
      // can check before setting a wavelength.
      return ARC_get_Mono_Wavelength_Min_nm(monoEnum, out wavelength, out errorCode);
    }
    
    
    /// <summary>
    /// Provides the current wavelength for the monochromator.
    /// </summary>
    /// <param name="monoEnum">Monochromator Instance</param>
    /// <param name="center">Specify the central wavelength</param>
    /// <param name="wavelength">Current wavelength for the monochromator.</param>
    /// <param name="errorCode">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    public bool GetWavelengthRelativeCM(int monoEnum, double center, out double wavelength, out int errorCode)
    {
      // Relative wavenumber is measured from the given centre wavelength in nm, roughly
      // 10^7/center minus 10^7/wavelength; with center 500 and position 510 nm that is about 392.
      // The same center must be used in GetWavelengthRelativeCM and SetWavelengthRelativeCM.
      return ARC_get_Mono_Wavelength_relCM(monoEnum, center, out wavelength, out errorCode);
    }
    
    
    /// <summary>
    /// Sets the current wavelength for the monochromator.
    /// </summary>
    /// <param name="monoEnum">Monochromator Instance</param>
    /// <param name="center">Specify the central wavelength</param>
    /// <param name="wavelength">Wavelength to set.</param>
    /// <param name="errorCode">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    public bool SetWavelengthRelativeCM(int monoEnum, double center, double wavelength, out int errorCode)
    {
      // The wavelength argument is a shift in wavenumbers from center, not a length; 0 moves to
      // the centre wavelength itself.
      return ARC_set_Mono_Wavelength_relCM(monoEnum, center, wavelength, out errorCode);
    }
  }
}
