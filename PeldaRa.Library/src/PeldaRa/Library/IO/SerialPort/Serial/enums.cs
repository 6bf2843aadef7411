/*
 * Serial-port settings, status bits and capability masks. The public enums are the choices callers
 * make, such as parity, stop bits, handshake and line control. The internal ones carry Win32
 * communications constants for DCB fields, COMMPROP capability masks and EscapeCommFunction codes,
 * so their numbers must not change.
 */
using System;

namespace PeldaRa.Library.IO.SerialPort.Serial
{
    /// <summary>
    /// Values follow the Win32 DCB fDtrControl encoding: DTR_CONTROL_DISABLE 0, ENABLE 1, HANDSHAKE
    /// 2.
    /// </summary>
    public enum DTRControlFlows
    {
        disable = 0,
        enable = 1,
        handshake = 2,
    }

    
    public enum Handshake
    {
        none = 0,
        XonXoff = 1,
        CtsRts = 2,
        DsrDtr = 3,
    }


    /// <summary>
    /// Bits match the Win32 CE_ error flags that ClearCommError reports, so several can be set at
    /// once and tested with HasFlag or a mask.
    /// </summary>
    [Flags]
    public enum CommErrorFlags
    {
        RXOVER = 0x01,
        OVERRUN = 0x02,
        RXPARITY = 0x04,
        FRAME = 0x08,
        BREAK = 0x10,
        TXFULL = 0x100,
        IOE = 0x400,
        MODE = 0x8000,
    }


    /// <summary>
    /// Bits match the Win32 MS_ values returned by GetCommModemStatus; RLSD is the carrier-detect
    /// line.
    /// </summary>
    [Flags]
    public enum CommModemStatusFlags
    {
        MS_CTS_ON = 0x0010,
        MS_DSR_ON = 0x0020,
        MS_RING_ON = 0x0040,
        MS_RLSD_ON = 0x0080,
    }


    /// <summary>
    /// Numbers follow the DCB Parity byte: NOPARITY 0, ODD 1, EVEN 2, MARK 3, SPACE 4.
    /// </summary>
    public enum Parity
    {
        none = 0,
        odd = 1,
        even = 2,
        mark = 3,
        space = 4,
    }


    /// <summary>
    /// Provider subtype codes as reported in COMMPROP dwProvSubType.
    /// </summary>
    public enum PST
    {
        PST_UNSPECIFIED = 0,
        PST_RS232 = 1,
        PST_PARALLELPORT = 2,
        PST_RS422 = 3,
        PST_RS423 = 4,
        PST_RS449 = 5,
        PST_MODEM = 6,
        PST_FAX = 33,
        PST_SCANNER = 34,
        PST_NETWORK_BRIDGE = 256,
        PST_LAT = 257,
        PST_TCPIP_TELNET = 258,
        PST_X25 = 259,
    }


    /// <summary>
    /// Same encoding as DTR, plus toggle (3), which raises RTS only while bytes are being sent.
    /// </summary>
    public enum RTSControlFlows
    {
        disable = 0,
        enable = 1,
        handshake = 2,
        toggle = 3,
    }


    /// <summary>
    /// Follows the DCB StopBits byte, so onePointFive is 1, not 15.
    /// </summary>
    public enum StopBits
    {
        one = 0,
        onePointFive = 1,
        two = 2,
    }


    [Flags]
    public enum SEP
    {
        SEP_SERIALCOMM = 0x0001,
    }


    /// <summary>
    /// COMMPROP data-size capability bits; a port may report several at once.
    /// </summary>
    [Flags]
    internal enum DB
    {
        DATABITS_5 = 0x0001,
        DATABITS_6 = 0x0002,
        DATABITS_7 = 0x0004,
        DATABITS_8 = 0x0008,
        DATABITS_16 = 0x0010,
        DATABITS_16X = 0x0020,
    }

    
    internal enum EventFlags
    {
        EVENT_PULSE = 0x0001,
        EVENT_RESET = 0x0002,
        EVENT_SET = 0x0003,
    }


    /// <summary>
    /// COMMPROP provider capability bits, tested by masking, e.g. (caps &amp; PCF_RTSCTS) != 0.
    /// </summary>
    [Flags]
    internal enum PCF
    {
        PCF_DTRDSR = 0x00000001,
        PCF_RTSCTS = 0x00000002,
        PCF_RLSD = 0x00000004,
        PCF_PARITY_CHECK = 0x00000008,
        PCF_XONXOFF = 0x00000010,
        PCF_SETXCHAR = 0x00000020,
        PCF_TOTALTIMEOUTS = 0x00000040,
        PCF_INTTIMEOUTS = 0x00000080,
        PCF_SPECIALCHARS = 0x00000100,
        PCF_16BITMODE = 0x00000200,
    }


    /// <summary>
    /// Each bit is shifted into the upper 16 bits, e.g. PARITY_NONE = 0x0100 &lt;&lt; 16 =
    /// 0x01000000, so stop-bit and parity flags never overlap each other.
    /// </summary>
    [Flags]
    internal enum SB
    {
        STOPBITS_10 = 0x0001 << 16, 
        STOPBITS_15 = 0x0002 << 16, 
        STOPBITS_20 = 0x0004 << 16, 
        PARITY_NONE = 0x0100 << 16, 
        PARITY_ODD = 0x0200 << 16, 
        PARITY_EVEN = 0x0400 << 16, 
        PARITY_MARK = 0x0800 << 16, 
        PARITY_SPACE = 0x1000 << 16, 
    }


    /// <summary>
    /// COMMPROP settable-parameter bits showing which DCB fields the driver lets callers change.
    /// </summary>
    [Flags]
    internal enum SP
    {
        SP_PARITY = 0x0001,
        SP_BAUD = 0x0002,
        SP_DATABITS = 0x0004,
        SP_STOPBITS = 0x0008,
        SP_HANDSHAKING = 0x0010,
        SP_PARITY_CHECK = 0x0020,
        SP_RLSD = 0x0040,
    }


    [Flags]
    internal enum CPS : uint
    {
        COMMPROP_INITIALIZED = 0xE73CF52E,
    }

    /// <summary>
    /// Function codes passed to EscapeCommFunction to set or clear single lines and states
    /// directly.
    /// </summary>
    internal enum CommEscapes : uint
    {
        SETXOFF = 1,
        SETXON = 2,
        SETRTS = 3,
        CLRRTS = 4,
        SETDTR = 5,
        CLRDTR = 6,
        SETBREAK = 8,
        CLRBREAK = 9,
        SETIR = 10,
        CLRIR = 11
    }
}
