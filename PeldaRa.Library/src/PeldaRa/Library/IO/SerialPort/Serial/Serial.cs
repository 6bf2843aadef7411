/*
 * Gathers serial-port constants: wait results and error codes for the port's native calls, a
 * bit-flag set of baud rates, and a plain list of rates whose values are the rates themselves.
 */
using System;


namespace PeldaRa.Library.IO.SerialPort.Serial
{
	/// <summary>
	/// Typed as uint so that 0xFFFFFFFF fits. WAIT_FAILED and INFINITE share that value, and both
	/// WAIT_ABANDONED members share 0x80, so converting either value back to a name can give either
	/// member.
	/// </summary>
	internal enum APIConstants : uint
	{
		WAIT_OBJECT_0 = 0,
		WAIT_ABANDONED = 0x80,
		WAIT_ABANDONED_0 = 0x80,
		WAIT_FAILED = 0xFFFFFFFF,
		INFINITE = 0xFFFFFFFF
	}
	internal enum APIErrors
	{
		ERROR_FILE_NOT_FOUND = 2,
		ERROR_INVALID_NAME = 123,
		ERROR_ACCESS_DENIED = 5,
		ERROR_INVALID_HANDLE = 6,
		ERROR_IO_PENDING = 997
	}
	/// <summary>
	/// Each member is one bit, so several can be combined. Bit order does not follow rate order:
	/// BAUD_115200 sits below BAUD_57600.
	/// </summary>
	[Flags]
	public enum BAUD
	{
		BAUD_075 = 0x00000001,
		BAUD_110 = 0x00000002,
		BAUD_134_5 = 0x00000004,
		BAUD_150 = 0x00000008,
		BAUD_300 = 0x00000010,
		BAUD_600 = 0x00000020,
		BAUD_1200 = 0x00000040,
		BAUD_1800 = 0x00000080,
		BAUD_2400 = 0x00000100,
		BAUD_4800 = 0x00000200,
		BAUD_7200 = 0x00000400,
		BAUD_9600 = 0x00000800,
		BAUD_14400 = 0x00001000,
		BAUD_19200 = 0x00002000,
		BAUD_38400 = 0x00004000,
		BAUD_56K = 0x00008000,
		BAUD_128K = 0x00010000,
		BAUD_115200 = 0x00020000,
		BAUD_57600 = 0x00040000,
		BAUD_USER = 0x10000000
	}
	public enum BaudRates
	{
		CBR_110 = 110,
		CBR_300 = 300,
		CBR_600 = 600,
		CBR_1200 = 1200,
		CBR_2400 = 2400,
		CBR_4800 = 4800,
		CBR_9600 = 9600,
		CBR_14400 = 14400,
		CBR_19200 = 19200,
		CBR_38400 = 38400,
		CBR_56000 = 56000,
		CBR_57600 = 57600,
		CBR_115200 = 115200,
		CBR_128000 = 128000,
		CBR_230400 = 230400,
		CBR_256000 = 256000,
		CBR_460800 = 460800,
		CBR_921600 = 921600
	}
}
