using TorleTo.SupportServices;
using System.Runtime.InteropServices;

namespace TorleTo.Interop.Arc
{
  /// <summary>
  /// Initialization related functions for all instruments.
  /// </summary>
  public sealed class Initialization
  {
    /// <summary>
    /// Initializes all instruments.  This function must be called 
    /// before the ARC software can communicate with any instruments.
    /// </summary>
    /// <returns>Returns true if the initialization is successful, false otherwise.</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    [DllImport("ARC_Instrument_x64.dll")]
    static extern bool ARC_Init();
    
    
    /// <summary>
    /// Determines if the initialization has been completed.
    /// </summary>
    /// <returns>Returns true if initialization has been performed, false if initialization is required.</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    [DllImport("ARC_Instrument_x64.dll")]
    static extern bool ARC_IsInited();
    
    
    /// <summary>
    /// Provides the number of instuments that were found after initialization.
    /// </summary>
    /// <returns>Returns the number of instruments found.</returns>
    [DllImport("ARC_Instrument_x64.dll")]
    static extern int ARC_get_Num_Found_Inst_Ports();
    
    
    /// <summary>
    /// Starts the instrument search a second time after initialization. It is not 
    /// normally necessary to perform additional searches after the ARC_Init() function 
    /// has been run.  This function can be used to search for instruments after the 
    /// system has been initialized.  Note: Only run this function when you are not using 
    /// the current port list.  If you need to keep the calculated port list it is better 
    /// to perform manual searches with the other search functions listed below.
    /// </summary>
    /// <param name="Num_Found">Number of instruments found.</param>
    /// <returns>Returns true on success</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    [DllImport("ARC_Instrument_x64.dll")]
    static extern bool ARC_Search_For_Inst(out int Num_Found);
    
    
    /// <summary>
    /// Initializes all instruments.  This function must be called 
    /// before the ARC software can communicate with any instruments.
    /// </summary>
    /// <returns>Returns true if the initialization is successful, false otherwise.</returns>
    public bool Initialize()
    {
      // Must succeed before any other call in this wrapper talks to an instrument; it also runs
      // the first search that fills the port list.
      return ARC_Init();
    }
    
    
    /// <summary>
    /// Determines if the initialization has been completed.
    /// </summary>
    /// <returns>Returns true if initialization has been performed, false if initialization is required.</returns>
    public bool IsInitialized()
    {
      return ARC_IsInited();
    }
    
    
    /// <summary>
    /// Provides the number of instuments that were found after initialization.
    /// </summary>
    /// <returns>Returns the number of instruments found.</returns>
    public int GetNumberOfInstruments()
    {
      // Counts ports found by the last Initialize or SearchForInstruments, so it reads 0 before
      // initialization.
      return ARC_get_Num_Found_Inst_Ports();
    }
    
    
    /// <summary>
    /// Starts the instrument search a second time after initialization. It is not 
    /// normally necessary to perform additional searches after the ARC_Init() function 
    /// has been run.  This function can be used to search for instruments after the 
    /// system has been initialized.  Note: Only run this function when you are not using 
    /// the current port list.  If you need to keep the calculated port list it is better 
    /// to perform manual searches with the other search functions listed below.
    /// </summary>
    /// <param name="numberFound">Number of instruments found.</param>
    /// <returns>Returns true on success</returns>
    public bool SearchForInstruments(out int numberFound)
    {
      // Rebuilds the port list, so port numbers and handles gathered earlier may no longer match;
      // run it only while no opened handles are in use.
      return ARC_Search_For_Inst(out numberFound);
    }
  }
}
