using System;
using System.Windows.Threading;
using PeldaRa.Document.Tools;

/******************************************************
*                 System includes                     *
******************************************************/
namespace PeldaRa.Library
{
	#region Callbacks
	/// <summary>Callback method event delegate</summary>
	public delegate void DefaultArgsHandler();

	/// <summary>Callback method event delegate and data parameter</summary>
	/// <param name="text"></param>
	public delegate void SendTextDelegate(string text);

	/// <summary>Void callback method delegate</summary>
	public delegate void VoidDelegate();

	public delegate void RenderEventHandler(RenderEventArgs e);
	#endregion

	#region Enumerations
	/// <summary>
	/// Beginner is 0, so an unassigned UserMode reads as Beginner.
	/// </summary>
	public enum UserMode { Beginner, Expert }
	#endregion
}
