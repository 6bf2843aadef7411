using System;

using TorleTo.Interop.PI;

namespace TorleTo.SensingDevices
{
	/// <summary>
	/// Provides error handling services specific to .Net wrapper in
	/// interop.pi.dll.
	/// </summary>
	internal static class ErrorHandler
	{
		/// <summary>
		/// Throws an exception corresponding to the error code.
		/// </summary>
		/// <param name="errStr"></param> 
		/// <param name="retCode"></param> 
		public static void handleError(string errStr, PicamError retCode)
		{
			string s = string.Format("{0} Error {1}", errStr, retCode.ToString());

				// Any code whose name contains "Invalid" becomes ArgumentException; because
				// InvalidPointer also contains "Invalid", it is caught here first.
				if (retCode.ToString().Contains("Invalid"))
				{
					throw new ArgumentException(s);
				}
				else if (PicamError.InvalidPointer == retCode)
				{
					throw new ArgumentNullException(s);
				}
				else
				{
					throw new System.IO.IOException(s);
				}
		}
	}
}
