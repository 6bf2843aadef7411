/*
 * Reads and switches the trigger of a SpectraHub unit, identified by hub number, through
 * ARC_Instrument_x64.dll. GetTriggerOn reports the state, and SetTriggerOn and SetTriggerOff
 * change it.
 */
using System.Security;
using System.Runtime.InteropServices;
namespace TorleTo.Interop.Arc.Readout
{
    public sealed class SpectraHubTrigger
    {
        #region Imports from ARC_Instrument_x64.dll
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool ARC_get_SpectraHub_Trig_On(int Hub_Enum, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool ARC_set_SpectraHub_Trig_On(int Hub_Enum, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool ARC_set_SpectraHub_Trig_Off(int Hub_Enum, out int Error_Code);
        #endregion

         /// <summary>
         /// The trigger state is the return value itself, so errorCode is needed to tell an off
         /// trigger from a failed call.
         /// </summary>
         public bool GetTriggerOn(int hubEnum, out int errorCode)
         {
             return ARC_get_SpectraHub_Trig_On(hubEnum, out errorCode);
         }

         public bool SetTriggerOn(int hubEnum, out int errorCode)
         {
             return ARC_set_SpectraHub_Trig_On(hubEnum, out errorCode);
         }

         public bool SetTriggerOff(int hubEnum, out int errorCode)
         {
             return ARC_set_SpectraHub_Trig_Off(hubEnum, out errorCode);
         }
    }
}
