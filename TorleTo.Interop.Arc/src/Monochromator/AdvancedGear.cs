using System.Runtime.InteropServices;

namespace TorleTo.Interop.Arc.Monochromator
{
  /// <summary>
  /// Advanced Gear related functions for monochromators.
  /// </summary>
  public sealed class AdvancedGear
  {
    /// <summary>
    /// Provides the current state of the monochromator LED.
    /// </summary>
    /// <param name="Mono_Enum">Monochromator Instance</param>
    /// <param name="Error_Code">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_Int_Led_On")]
    static extern bool ARC_get_Mono_Int_Led_On(int Mono_Enum, out int Error_Code);
    
    
    /// <summary>
    /// Turn on or off the monochromator LED.
    /// </summary>
    /// <param name="Mono_Enum">Monochromator Instance</param>
    /// <param name="Led_State">True or False, turn LED on or off.</param>
    /// <param name="Error_Code">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_set_Mono_Int_Led")]
    static extern bool ARC_set_Mono_Int_Led(int Mono_Enum, [MarshalAs(UnmanagedType.I1)] bool Led_State, out int Error_Code);
    
    
    /// <summary>
    /// Determines if the monochromator motor is ON.
    /// </summary>
    /// <param name="Mono_Enum">Monochromator Instance</param>
    /// <param name="Error_Code">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_Motor_Int")]
    static extern bool ARC_get_Mono_Motor_Int(int Mono_Enum, out int Error_Code);
    
    
    /// <summary>
    /// Provides the wheel position of the monochromator.
    /// </summary>
    /// <param name="Mono_Enum">Monochromator Instance</param>
    /// <param name="Error_Code">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_Wheel_Int")]
    static extern bool ARC_get_Mono_Wheel_Int(int Mono_Enum, out int Error_Code);

    
    /// <summary>
    /// Moves the monochromator by a number of steps.
    /// </summary>
    /// <param name="Mono_Enum">Monochromator Instance</param>
    /// <param name="Num_Steps">Number of steps to move by.</param>
    /// <param name="Error_Code">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_Mono_Move_Steps")]
    static extern bool ARC_Mono_Move_Steps(int Mono_Enum, int Num_Steps, out int Error_Code);
    
    
    /// <summary>
    /// Determines if the sine drive is enabled.
    /// </summary>
    /// <param name="Mono_Enum">Monochromator Instance</param>
    /// <param name="Error_Code">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_Sine_Drive")]
    static extern bool ARC_get_Mono_Sine_Drive(int Mono_Enum, out int Error_Code);

    /// <summary>
    /// Provides the current state of the monochromator LED.
    /// </summary>
    /// <param name="monoEnum">Monochromator Instance</param>
    /// <param name="errorCode">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    public bool GetLedOn(int monoEnum, out int errorCode)
    {
      // The LED state is the bool returned, so false covers both an off LED and a failed call;
      // check errorCode to tell them apart.
      return ARC_get_Mono_Int_Led_On(monoEnum, out errorCode);
    }
    
    
    /// <summary>
    /// Turn on or off the monochromator LED.
    /// </summary>
    /// <param name="monoEnum">Monochromator Instance</param>
    /// <param name="ledState">True or False, turn LED on or off.</param>
    /// <param name="errorCode">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    public bool SetLed(int monoEnum, bool ledState, out int errorCode)
    {
      // ledState is marshalled as a single byte to match the driver's bool parameter; true turns
      // the LED on.
      return ARC_set_Mono_Int_Led(monoEnum, ledState, out errorCode);
    }
    
    
    /// <summary>
    /// Determines if the monochromator motor is ON.
    /// </summary>
    /// <param name="monoEnum">Monochromator Instance</param>
    /// <param name="errorCode">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    public bool GetMotor(int monoEnum, out int errorCode)
    {
      // The motor state is the bool returned and has no separate out value, so false needs
      // errorCode to tell off from failure.
      return ARC_get_Mono_Motor_Int(monoEnum, out errorCode);
    }
    
    
    /// <summary>
    /// Provides the wheel position of the monochromator.
    /// </summary>
    /// <param name="monoEnum">Monochromator Instance</param>
    /// <param name="errorCode">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    public bool GetWheel(int monoEnum, out int errorCode)
    {
      // Despite its name this reports only a bool result and errorCode; no wheel position value
      // comes back through this call.
      return ARC_get_Mono_Wheel_Int(monoEnum, out errorCode);
    }
    
    
    /// <summary>
    /// Moves the monochromator by a number of steps.
    /// </summary>
    /// <param name="monoEnum">Monochromator Instance</param>
    /// <param name="numberOfSteps">Number of steps to move by.</param>
    /// <param name="errorCode">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    public bool MoveSteps(int monoEnum, int numberOfSteps, out int errorCode)
    {
      // Moves by a raw step count relative to the current position, bypassing wavelength units and
      // the cutoff checks of the Wavelength calls; the sign of numberOfSteps sets the direction.
      return ARC_Mono_Move_Steps(monoEnum, numberOfSteps, out errorCode);
    }
    
    
    /// <summary>
    /// Determines if the sine drive is enabled.
    /// </summary>
    /// <param name="monoEnum">Monochromator Instance</param>
    /// <param name="errorCode">Error of the operation</param>
    /// <returns>Returns true if successful, otherwise false.</returns>
    public bool GetSineDrive(int monoEnum, out int errorCode)
    {
      // The bool returned is the answer, so false means either no sine drive or a failed call, and
      // errorCode tells the two apart.
      return ARC_get_Mono_Sine_Drive(monoEnum, out errorCode);
    }
  }
}
