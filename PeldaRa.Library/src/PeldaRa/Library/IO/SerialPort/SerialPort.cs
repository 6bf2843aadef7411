/*
 * Defines the serial port's line settings (parity, stop bits and handshake) and the error,
 * pin-change and receive flag sets that its three event delegates report. Every member carries a
 * Description attribute with text for display, such as "1.5" for OnePointFive.
 */
using System;
using System.ComponentModel;

namespace PeldaRa.Library.IO.SerialPort
{
	#region Enumerations
	public enum Parity
	{
		[Description( "None" )]
		None = 0,
		[Description( "Odd" )]
		Odd = 1,
		[Description( "Even" )]
		Even = 2,
		[Description( "Mark" )]
		Mark = 3,
		[Description( "Space" )]
		Space = 4
	}
	/// <summary>
	/// The values are single bits, so One, OnePointFive and Two are tested with bitwise AND, not
	/// compared as counts.
	/// </summary>
	[Flags]
	public enum StopBits
	{
		[Description( "1" )]
		One = 1,
		[Description( "1.5" )]
		OnePointFive = 2,
		[Description( "2" )]
		Two = 4
	}
	public enum Handshake
	{
		[Description( "None" )]
		None = 0,
		[Description( "Xon/Xoff" )]
		XOnXOff = 1,
		[Description( "RTS" )]
		RequestToSend = 2,
		/// <summary>
		/// Its value 3 equals XOnXOff combined with RequestToSend (1 | 2), although this enum has
		/// no Flags attribute.
		/// </summary>
		[Description( "Xon/RTS" )]
		RequestToSendXOnXOff = 3
	}
	#endregion

	#region Events
	/// <summary>
	/// Each handler gets the sender and an argument object from the matching event.
	/// </summary>
	public delegate void SerialErrorEventHandler( object sender, SerialErrorEventArgs e );
	public delegate void SerialPinChangedEventHandler( object sender, SerialPinChangedEventArgs e );
	public delegate void SerialReceivedEventHandler( object sender, SerialReceivedEventArgs e );

	/// <summary>
	/// These flag bits can be combined; for example, RxParity | Frame gives 12.
	/// </summary>
	[Flags]
	public enum SerialErrors
	{
		[Description( "Receive Overflow" )]
		RxOver = 1,
		[Description( "Buffer Overrun" )]
		Overrun = 2,
		[Description( "Parity Error" )]
		RxParity = 4,
		[Description( "Framing Error" )]
		Frame = 8,
		[Description( "Transmit Full" )]
		TxFull = 256
	}
	[Flags]
	public enum SerialPinChanges
	{
		[Description( "CTS Changed" )]
		CtsChanged = 8,
		[Description( "DSR Changed" )]
		DsrChanged = 16,
		[Description( "CD Changed" )]
		CDChanged = 32,
		[Description( "Break" )]
		Break = 64,
		[Description( "Ring" )]
		Ring = 256
	}
	[Flags]
	public enum SerialReceived
	{
		[Description( "Received Chars" )]
		ReceivedChars = 1,
		[Description( "End of Receive" )]
		EofReceived = 2
	}
	#endregion
}
