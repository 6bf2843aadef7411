/*
 * Declares shared contracts for the spectral device layer: an event for a lost device, the numeric
 * error codes reported by the API, and the operations an external filter wheel offers. Each filter
 * operation returns a success flag and reports an error code through an out parameter.
 */
using System;
using TorleTo.Interop.Arc;

namespace TorleTo.SpectralDevices
{
    #region ActionProperty
    internal interface IActionProperty
    {
        event EventHandler DeviceLost;
    }
    #endregion


    #region Error codes
    /// <summary>
    /// Error codes returned by API
    /// </summary>
    internal enum ErrorCodes
    {
        /// <summary>
        /// Codes are grouped by thousands: 1000s for general open, connection and command failures,
        /// 3000s for filter wheels, and 5000s for monochromators.
        /// </summary>
        Error_Failed_To_Open = 1001 ,
        Error_Not_Connected = 1002 ,
        Error_CMD_TimeOut = 1004,        
        Error_ComNotAvail=1007,
        Error_Invalid_Enum=1008,
        Error_NotAFilter = 3001,
        Error_Filter_CMD_Rejected = 3002,
        Error_NotAMono = 5001,
        Error_Mono_CMD_Rejected = 5003,
        Error_Mono_EEPROM_Read = 5005,

    }
    #endregion

    #region IExternalFilter
    /// <summary>
    /// External Filter provides basic operation for filter device
    /// </summary>
    internal interface IExternalFilter
    {
        /// <summary>
        /// monoEnum is the instrument's enumeration index, the value the builder stores in
        /// Tag.MonoEnum.
        /// </summary>
        bool GetMaxPosition(int monoEnum, out int position, out int errorCode);
        bool GetMinPosition(int monoEnum, out int position, out int errorCode);
        bool GetPosition(int monoEnum, out int position, out int errorCode);
        bool GetPresent(int monoEnum, out int errorCode);
        bool Home(int monoEnum, out int errorCode);
        bool SetPosition(int monoEnum, int position, out int errorCode);
        bool GetPositionProcessTime(int monoEnum, int position, out Int32 processTime, out int errorCode);
        bool validateFilter(int monoEnum, out int errorCode);
    }
    #endregion
}
