/*
 * Follows the same pattern as the int strategy, but for parameters stored as 64-bit integers. Each
 * method calls the large-integer interop function for the stored handle and parameter and throws
 * through handleError on any non-None PicamError. On success it converts between long and T.
 */
using System;
using TorleTo.Interop.PI;

namespace TorleTo.SensingDevices
{
	/// <summary>
	/// Provides All in one make ReadWriteStrategy for Intregral
	/// Parameters stored as long. Casts to T to complete interface.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	internal class ReadWriteLargeIntStrategy<T> : IReadWriteStrategy<T>
	{
		private long hcam = 0;
		private ParameterName paramId;
		private InteropCameraParameterSetting InteropCamSetting = new InteropCameraParameterSetting();

		public ReadWriteLargeIntStrategy(long _hcam, ParameterName _paramId)
		{
			this.hcam = _hcam;
			this.paramId = _paramId;
		}

        public T GetDefaultValue()
        {
            PicamError retcode = InteropCamSetting.GetParameterLargeIntegerDefaultValue(this.hcam, this.paramId, out long val);
            if (retcode != PicamError.None)
            {
                string s = string.Format("{0} {1}", "ReadWriteStrategy GetDefaultValue",
                    this.paramId.ToString());
                handleError(s, retcode);
            }
            // Unboxes the boxed long directly, with no bool case, so T must be long or an enum
            // backed by long; with T as int this cast throws InvalidCastException.
            return (T)(Object)val;
        }

		public T GetRWTypedValue()
        {
            PicamError retcode = InteropCamSetting.GetLargeIntegerParameter(this.hcam, this.paramId, out long val);
            if (retcode != PicamError.None)
			{
				string s = string.Format("{0} {1}", "ReadWriteStrategy SetRWTypedValue",
					this.paramId.ToString());
				handleError(s, retcode);
			}
			return (T)(Object)val;
        }

        public void SetRWTypedValue(T input)
		{
			// Convert.ToInt64 widens the input, so an int 5 becomes 5L; writes therefore accept
			// any integral T or enum even though reads require long.
			long set = Convert.ToInt64(input);
            PicamError retcode = InteropCamSetting.
				SetParameterLargeInteger(this.hcam, this.paramId, set);
			if (retcode != PicamError.None)
			{
				string s = string.Format("{0}{1}", "ReadWriteStrategy SetRWTypedValue=" + input.ToString()
					+ " ID=", this.paramId.ToString());
				handleError(s, retcode);
			}
		}

		public bool CanSetRWTypedValue(T input)
		{            
            long test = Convert.ToInt64(input);
            PicamError retcode = InteropCamSetting.
				CanSetParameterLargeInteger(this.hcam, this.paramId,
				test, out int result);
			if (retcode != PicamError.None)
			{
				string s = string.Format("{0}{1}", "ReadWriteStrategy CanSetRWTypedValue=" + input.ToString()
					+ " ID=", this.paramId.ToString());
				handleError(s, retcode);
			}
            // The check reports through an int flag even for large integers; a nonzero value means
            // the value can be set.
            return (result != 0);
		}

		private void handleError(string errStr, PicamError retCode)
		{
			string s = string.Format("{0} Error {1}", errStr, retCode.ToString());

            // Any code whose name contains "Invalid" throws ArgumentException, and every other
            // code throws IOException; the message carries the context string and the code name.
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
