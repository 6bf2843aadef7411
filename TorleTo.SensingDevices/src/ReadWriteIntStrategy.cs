/*
 * Reads and writes one integer camera parameter through InteropCameraParameterSetting and converts
 * between its int storage and T. Each method calls the interop layer with the stored handle and
 * parameter and turns a non-None PicamError into an exception via handleError. Only after that
 * does it convert the result, so a failed call never yields a value.
 */
using System;
using TorleTo.Interop.PI;

namespace TorleTo.SensingDevices
{
    /// <summary>
    /// Provides All in one make ReadWriteStrategy for Intregral
    /// Parameters stored as int. Casts to T to complete interface. 
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal class ReadWriteIntStrategy<T> : IReadWriteStrategy<T>
    {
		private long hcam = 0;
		private ParameterName paramId;
		/// <summary>
		/// Holds default(T) only so that "value is bool" can test T: for bool it is a boxed false
		/// and the test passes, while for int or an enum it fails.
		/// </summary>
		private T value = default(T);
        private InteropCameraParameterSetting InteropCamSetting = new InteropCameraParameterSetting();

        public ReadWriteIntStrategy(long _hcam, ParameterName _paramId)
        {
            this.hcam = _hcam;
            this.paramId = _paramId;
        }

        public T GetDefaultValue()
        {
			PicamError retcode = InteropCamSetting.
				GetParameterIntegerDefaultValue(this.hcam, 
				this.paramId, out int val);
			if (retcode != PicamError.None)
			{
				string s = string.Format("{0} {1}", "ReadWriteStrategy GetDefaultValue",
					this.paramId.ToString());
				handleError(s, retcode);
			}

			// Booleans are stored as int: 0 reads as false, and any nonzero value, such as 1 or 2,
			// reads as true. Other T are unboxed from the boxed int, so T must be int or an enum
			// whose underlying type is int.
			if (value is bool)
			{
				return (T)(object)Convert.ToBoolean(val);
			}
			object o = val;
			return (T)o;
        }

        public T GetRWTypedValue()
        {
            PicamError retcode = InteropCamSetting.GetIntegerParameter(this.hcam, this.paramId, out int val);
            if (retcode != PicamError.None)
            {
                string s = string.Format("{0} {1}", "ReadWriteStrategy SetRWTypedValue",
                    this.paramId.ToString());
                handleError(s, retcode);
            }

			if(value is bool)
			{
				return (T)(object)Convert.ToBoolean(val);
			}
			object o = val;
			return (T)o;
        }

        public void SetRWTypedValue(T input)
        {
            // Convert.ToInt32 turns true into 1, false into 0 and an enum into its numeric value;
            // a value outside the int range throws OverflowException before the camera is called.
            int set = Convert.ToInt32(input);
            PicamError retcode = InteropCamSetting.SetParameterInteger(this.hcam, this.paramId, set);
            if (retcode != PicamError.None)
            {
                string s = string.Format("{0}{1}", "ReadWriteStrategy SetRWTypedValue=" + input.ToString()
                    + " ID=", this.paramId.ToString());
                handleError(s, retcode);
            }
        }

		public bool CanSetRWTypedValue(T input)
        {			
			int test = Convert.ToInt32(input);
			PicamError retcode = InteropCamSetting.CanSetParameterInteger(this.hcam, 
				this.paramId, test, out int result);
			if (retcode != PicamError.None)
			{
                string s = string.Format("{0}{1}", "ReadWriteStrategy CanSetRWTypedValue=" + input.ToString()
                    + " ID=", this.paramId.ToString());
                handleError(s, retcode);
            }
			// The interop result is a flag: 0 means the value cannot be set, and any other value
			// means it can.
			return (result != 0);
        }

		private void handleError(string errStr, PicamError retCode)
		{
			string s = string.Format("{0} Error {1}", errStr, retCode.ToString());

            // Classifies the error by the code's name: a name containing "Invalid" throws
            // ArgumentException, otherwise IOException. The method never returns normally.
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
