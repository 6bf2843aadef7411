using System;
using System.Runtime.InteropServices;

namespace TorleTo.Interop.Arc.Readout
{
  /// <summary>
  /// Communication related functions for read out instruments.
  /// </summary>
  public sealed class Communication
  {
    /// <summary>
    /// Opens the primary port getting all instruments.
    /// </summary>
    /// <param name="Port_Num">Primary port to open.</param>
    /// <param name="NCL_Enum">Instance instrument handle.</param>
    /// <param name="Mono1_Enum">Monochromator 1 instance handle.</param>
    /// <param name="Mono2_Enum">Monochromator 2 instance handle.</param>
    /// <param name="Error_Code">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    [DllImport("ARC_Instrument_x64.dll")]
    static extern bool ARC_Open_ReadOut(int Port_Num, out int NCL_Enum, out int Mono1_Enum, out int Mono2_Enum, out int Error_Code);
    
    
    /// <summary>
    /// Opens the specified port only.
    /// </summary>
    /// <param name="Port_Num">Specific port to open.</param>
    /// <param name="NCL_Enum">Instance instrument handle.</param>
    /// <param name="Mono1_Enum">Monochromator 1 instance handle.</param>
    /// <param name="Mono2_Enum">Monochromator 2 instance handle.</param>
    /// <param name="Error_Code">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    [DllImport("ARC_Instrument_x64.dll")]
    static extern bool ARC_Open_ReadOut_Port(int Port_Num, out int NCL_Enum, out int Mono1_Enum, out int Mono2_Enum, out int Error_Code);
    
    
    /// <summary>
    /// Determines if the Enum handle is valid in the current enum list.
    /// </summary>
    /// <param name="NCL_Enum">Instance instrument handle.</param>
    /// <param name="Error_Code">Error of the operation.</param>
    /// <returns>Returns true if the port list is valid, otherwise false.</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    [DllImport("ARC_Instrument_x64.dll")]
    static extern bool ARC_Valid_ReadOut_Enum(int NCL_Enum, out int Error_Code);
    
    
    /// <summary>
    /// Determines if instrument handles are valid in the enum list.
    /// </summary>
    /// <param name="NCL_Enum">Enenum instrument handle to check.</param>
    /// <param name="Error_Code">Error of the operation.</param>
    /// <returns>Returns true if the port list is valid, otherwise false.</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    [DllImport("ARC_Instrument_x64.dll")]
    static extern bool ARC_get_ReadOut_preOpen_Valid(int NCL_Enum, out int Error_Code);
    
    
    /// <summary>
    /// Closes the specified instrument handle.
    /// </summary>
    /// <param name="Enum">Specified instrument handle.</param>
    /// <param name="Error_Code">Error of the operation.</param>
    /// <returns>Returns true if the operation was successful, otherwise false.</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    [DllImport("ARC_Instrument_x64.dll")]
    static extern bool ARC_Close_Enum(int Enum, out int Error_Code);
    
    
    /// <summary>
    /// Opens the primary port getting all instruments.
    /// </summary>
    /// <param name="portNumber">Primary port to open.</param>
    /// <param name="nclEnum">Instance instrument handle.</param>
    /// <param name="mono1Enum">Monochromator 1 instance handle.</param>
    /// <param name="mono2Enum">Monochromator 2 instance handle.</param>
    /// <param name="errorCode">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    public bool Open(int portNumber, out int nclEnum, out int mono1Enum, out int mono2Enum, out int errorCode)
    {
      // On success it fills three handles: the readout unit plus up to two monochromators on the
      // same port. Those handles are the monoEnum and nclEnum values the other classes take, and
      // each should be released with Close.
      return ARC_Open_ReadOut(portNumber, out nclEnum, out mono1Enum, out mono2Enum, out errorCode);
    }
    
    
    /// <summary>
    /// Opens the specified port only.
    /// </summary>
    /// <param name="portNumber">Specific port to open.</param>
    /// <param name="nclEnum">Instance instrument handle.</param>
    /// <param name="mono1Enum">Monochromator 1 instance handle.</param>
    /// <param name="mono2Enum">Monochromator 2 instance handle.</param>
    /// <param name="errorCode">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    public bool OpenPort(int portNumber, out int nclEnum, out int mono1Enum, out int mono2Enum, out int errorCode)
    {
      // Unlike Open, this opens only the given port rather than collecting every attached
      // instrument.
      return ARC_Open_ReadOut_Port(portNumber, out nclEnum, out mono1Enum, out mono2Enum, out errorCode);
    }
    
    
    /// <summary>
    /// Determines if the Enum handle is valid in the current enum list.
    /// </summary>
    /// <param name="nclEnum">Instance instrument handle.</param>
    /// <param name="errorCode">Error of the operation.</param>
    /// <returns>Returns true if the port list is valid, otherwise false.</returns>
    public bool ValidEnum(int nclEnum, out int errorCode)
    {
      // Checks a handle against the current list; handles can become invalid after Close or after
      // SearchForInstruments rebuilds that list.
      return ARC_Valid_ReadOut_Enum(nclEnum, out errorCode);
    }
    
    
    /// <summary>
    /// Determines if instrument handles are valid in the enum list.
    /// </summary>
    /// <param name="nclEnum">Enenum instrument handle to check.</param>
    /// <param name="errorCode">Error of the operation.</param>
    /// <returns>Returns true if the port list is valid, otherwise false.</returns>
    public bool GetPreOpenValid(int nclEnum, out int errorCode)
    {
      return ARC_get_ReadOut_preOpen_Valid(nclEnum, out errorCode);
    }
    
    
    /// <summary>
    /// Closes the specified instrument handle.
    /// </summary>
    /// <param name="instrumentEnum">Specified instrument handle.</param>
    /// <param name="errorCode">Error of the operation.</param>
    /// <returns>Returns true if the operation was successful, otherwise false.</returns>
    public bool Close(int instrumentEnum, out int errorCode)
    {
      // Releases one handle; after this it should fail ValidEnum and must not be passed to other
      // calls.
      return ARC_Close_Enum(instrumentEnum, out errorCode);
    }
  }
}
