using System;
using System.Text;
using System.Runtime.InteropServices;

namespace TorleTo.Interop.Arc
{
    /// <summary>
    /// Direct Communication allows direct string commands to instruments that have 
    /// passed a test for the direct command set.  USE WITH CAUTION.
    /// </summary>
    public sealed class DirectCommunication
    {
        #region Private externals

        [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_Send_CMD_To_Inst_CharStr", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_Send_CMD_To_Inst_CharStr(int Enum,
                                            string sbSendCmd,
                                            int sbSendCmd_sz,
                                            StringBuilder sbRCV_Str,
                                            int sbRCV_Str_sz,
                                            int ms_TimeOut,
                                            out int Error_Code);

        #endregion // Private externals

        #region Public methods

        /// <summary>
        /// Null inputs are rejected before the native call, so errorCode is always assigned and
        /// native code never receives a null buffer.
        /// </summary>
        public bool SendCommandToInstrument(
                                            int instrumentEnum,
                                            string sendCommand,
                                            System.Text.StringBuilder receiveBuffer,
                                            int timeout,
                                            out int errorCode)
        {
            // Make sure the string to send is not null.  This check
            // ensures the error code must be set if any of the parameters is null.
            if (sendCommand == null)
            {
                // NoInfoToSend (1003) is the same code the Information wrappers use for a null argument.
                errorCode = (int)Constants.ErrorCode.NoInfoToSend;
                return false;
            }

            // Make sure the buffer is not null.  This check
            // ensures the error code must be set if any of the parameters is null.
            if (receiveBuffer == null)
            {
                errorCode = (int)Constants.ErrorCode.NoInfoToSend;
                return false;
            }

            // The command length is the string's character count, which equals the ANSI byte count
            // only for single-byte characters. The receive size is the buffer's current Capacity,
            // not its Length, so callers should size the buffer before calling.
            return ARC_Send_CMD_To_Inst_CharStr(
                                                instrumentEnum, 
                                                sendCommand, 
                                                sendCommand.Length, 
                                                receiveBuffer,
                                                receiveBuffer.Capacity, 
                                                timeout,
                                                out errorCode);
        }

        #endregion // Public methods
    }
}
