using System;
using System.Runtime.InteropServices;

namespace TorleTo.Interop.Arc.Readout
{
  /// <summary>
  /// NCL related functions for TTL lines.
  /// </summary>
  public sealed class NclTtl
  {
    /// <summary>
		/// Determines if the NCL TTL incoming line is valid.
		/// </summary>
		/// <param name="NCL_Enum">Instrument Handle</param>
		/// <param name="TTL_Line">TTL Line Index</param>
		/// <param name="Error_Code">Error of the operation</param>
		/// <returns>Returns true if valid, otherwise false.</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    [DllImport("ARC_Instrument_x64.dll")]
    static extern bool ARC_get_NCL_TTL_Valid(int NCL_Enum, int TTL_Line, out int Error_Code);
    
    
    /// <summary>
    /// Provides the status of the incoming TTL line.
    /// </summary>
    /// <param name="NCL_Enum">Instrument Handle</param>
    /// <param name="TTL_Line">TTL Line Index</param>
    /// <param name="Error_Code">Error of the operation</param>
    /// <returns>Returns the incoming TTL line, otherwise false.</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    [DllImport("ARC_Instrument_x64.dll")]
    static extern bool ARC_get_NCL_TTL_In(int NCL_Enum, int TTL_Line, out int Error_Code);
    
    
    /// <summary>
    /// Provides the current output TTL line.
    /// </summary>
    /// <param name="NCL_Enum">Instrument Handle</param>
    /// <param name="TTL_Line">TTL Line Index</param>
    /// <param name="Error_Code">Error of the operation</param>
    /// <returns>Returns the current TTL line, otherwise false.</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    [DllImport("ARC_Instrument_x64.dll")]
    static extern bool ARC_get_NCL_TTL_Out(int NCL_Enum, int TTL_Line, out int Error_Code);
    
    
    /// <summary>
    /// Turns ON the output TTL line.
    /// </summary>
    /// <param name="NCL_Enum">Instrument Handle</param>
    /// <param name="TTL_Line">TTL Line Index</param>
    /// <param name="Error_Code">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    [DllImport("ARC_Instrument_x64.dll")]
    static extern bool ARC_set_NCL_TTL_Out_On(int NCL_Enum, int TTL_Line, out int Error_Code);
    
    
    /// <summary>
    /// Turns OFF the output TTL line.
    /// </summary>
    /// <param name="NCL_Enum">Instrument Handle</param>
    /// <param name="TTL_Line">TTL Line Index</param>
    /// <param name="Error_Code">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    [DllImport("ARC_Instrument_x64.dll")]
    static extern bool ARC_set_NCL_TTL_Out_Off(int NCL_Enum, int TTL_Line, out int Error_Code);

    /// <summary>
    /// Determines if the NCL TTL incoming line is valid.
    /// </summary>
    /// <param name="nclEnum">Instrument Handle</param>
    /// <param name="line">TTL Line Index</param>
    /// <param name="errorCode">Error of the operation</param>
    /// <returns>Returns true if valid, otherwise false.</returns>
    public bool GetValid(int nclEnum, int line, out int errorCode)
    {
      // Checks that the line index exists on this unit; call it before GetIn, GetOut, SetOutOn or
      // SetOutOff.
      return ARC_get_NCL_TTL_Valid(nclEnum, line, out errorCode);
    }
    
    
    /// <summary>
    /// Provides the status of the incoming TTL line.
    /// </summary>
    /// <param name="nclEnum">Instrument Handle</param>
    /// <param name="line">TTL Line Index</param>
    /// <param name="errorCode">Error of the operation</param>
    /// <returns>Returns the incoming TTL line, otherwise false.</returns>
    public bool GetIn(int nclEnum, int line, out int errorCode)
    {
      // The line level is the bool returned, so a low line and a failed call both give false;
      // errorCode is the only way to tell them apart.
      return ARC_get_NCL_TTL_In(nclEnum, line, out errorCode);
    }
    
    
    /// <summary>
    /// Provides the current output TTL line.
    /// </summary>
    /// <param name="nclEnum">Instrument Handle</param>
    /// <param name="line">TTL Line Index</param>
    /// <param name="errorCode">Error of the operation</param>
    /// <returns>Returns the current TTL line, otherwise false.</returns>
    public bool GetOut(int nclEnum, int line, out int errorCode)
    {
      // Reads back the level last driven on an output line; as with GetIn, false is either off or
      // a failure, and errorCode tells them apart.
      return ARC_get_NCL_TTL_Out(nclEnum, line, out errorCode);
    }
    
    
    /// <summary>
    /// Turns ON the output TTL line.
    /// </summary>
    /// <param name="nclEnum">Instrument Handle</param>
    /// <param name="line">TTL Line Index</param>
    /// <param name="errorCode">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    public bool SetOutOn(int nclEnum, int line, out int errorCode)
    {
      // Drives the output high; it stays on until SetOutOff is called for the same line.
      return ARC_set_NCL_TTL_Out_On(nclEnum, line, out errorCode);
    }
    
    
    /// <summary>
    /// Turns OFF the output TTL line.
    /// </summary>
    /// <param name="nclEnum">Instrument Handle</param>
    /// <param name="line">TTL Line Index</param>
    /// <param name="errorCode">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    public bool SetOutOff(int nclEnum, int line, out int errorCode)
    {
      return ARC_set_NCL_TTL_Out_Off(nclEnum, line, out errorCode);
    }
  }
}
