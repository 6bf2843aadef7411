/*
 * Reads and writes one pulse-valued camera parameter through the Picam interop layer, converting
 * between the native pulse struct and the managed Pulse type. The camera handle and parameter id
 * fixed at construction select which parameter every call targets. Reads receive a pulse pointer
 * from the library, copy its delay and width into a new Pulse, and then pass the pointer to
 * DestroyPulse. Writes and validity checks build the struct from a Pulse and pass it by reference.
 * Every non-success return code is turned into an exception by handleError, so callers never see a
 * raw error code.
 */
using System;
using System.Runtime.InteropServices;
using TorleTo.Interop.PI;


namespace TorleTo.SensingDevices
{
	
	internal class ReadWritePulseStrategy : IReadWriteStrategy<Pulse>
	{
		private InteropCameraParameterSetting InteropCamSetting = new InteropCameraParameterSetting();
		/// <summary>
		/// Camera handle passed to every interop call; it is set once in the constructor and never
		/// changed.
		/// </summary>
		private Int64 hcam;
		private ParameterName paramId;
		
		public ReadWritePulseStrategy(long _hcam, ParameterName _paramId )
		{
			hcam = _hcam;
			paramId = _paramId;
		}
		
		public Pulse GetDefaultValue()
		{
			IntPtr output = IntPtr.Zero;
			PicamError retCode = InteropCamSetting.GetParameterPulseDefaultValue(hcam, paramId, out output);
	        if (PicamError.None != retCode)
			{
				String errStr = String.Format("ReadWritePulseStrategy ReadWriteStrategy GetDefaultValue {0}", paramId.ToString());
				handleError(errStr, retCode);
	        }
	        
	        // A success code with no pointer yields null rather than an exception, so callers must
	        // be ready for a null Pulse.
	        if ( output.Equals(IntPtr.Zero) ) return null;
	        
	        // Delay and width are copied into a managed Pulse before the native pulse is
	        // destroyed, so the returned object does not depend on the native buffer.
	        InteropPulseStruct interopPulse = (InteropPulseStruct)Marshal.PtrToStructure(output, typeof(InteropPulseStruct));
	        Pulse thePulse = new Pulse(interopPulse.delay, interopPulse.width);
	        this.destroyInteropPulse(output);
	        return thePulse;
		}
		
		public Pulse GetRWTypedValue()
		{
			IntPtr output = IntPtr.Zero;
			// Same flow as GetDefaultValue, but this reads the parameter's current value instead
			// of its default.
			PicamError retCode = InteropCamSetting.GetParameterPulseValue(hcam, paramId, out output);
	        if (PicamError.None != retCode)
			{
				String errStr = String.Format("ReadWritePulseStrategy ReadWriteStrategy GetRWTypedValue {0}", paramId.ToString());
				handleError(errStr, retCode);
	        }
	        
	        if ( output.Equals(IntPtr.Zero) ) return null;
	        
	        InteropPulseStruct interopPulse = (InteropPulseStruct)Marshal.PtrToStructure(output, typeof(InteropPulseStruct));
	        Pulse thePulse = new Pulse(interopPulse.delay, interopPulse.width);
	        this.destroyInteropPulse(output);
	        return thePulse;
		}

		// destroy it
		private void destroyInteropPulse(IntPtr output)
		{
	        PicamError retCode = InteropCamSetting.DestroyPulse(output);
	        if (PicamError.None != retCode)
	        {
                 String errStr = String.Format("ReadWritePulseStrategy ReadWriteStrategy destroy {0}", paramId.ToString());
                 handleError(errStr, retCode);
	        }		
		}
		
		public void SetRWTypedValue(Pulse pulse)
		{
			// A null pulse makes handleError throw ArgumentNullException, so the code below never
			// runs with null.
			if (null == pulse)
			{
				string errStr = String.Format("ReadWritePulseStrategy ReadWriteStrategy SetRWTypedValue = null {0}", paramId.ToString());
                handleError(errStr, PicamError.UnexpectedNullPointer );
			}

			//pulse
			InteropPulseStruct interopPulse = new InteropPulseStruct();
			interopPulse.width = pulse.Width;
			interopPulse.delay = pulse.Delay;

			int interopPulseSize = Marshal.SizeOf(typeof(InteropPulseStruct));
			IntPtr unmanagedInteropPulse = Marshal.AllocCoTaskMem(interopPulseSize);
			Marshal.StructureToPtr(interopPulse, unmanagedInteropPulse, false);

			PicamError retCode = InteropCamSetting.SetParameterPulseValue(hcam, paramId, ref interopPulse);
			if (PicamError.None != retCode)
			{
				string errStr = String.Format("ReadWritePulseStrategy ReadWriteStrategy SetRWTypedValue {0}", paramId.ToString());
                handleError(errStr, retCode);
			}
			Marshal.FreeCoTaskMem(unmanagedInteropPulse);
		}
		
		public bool CanSetRWTypedValue(Pulse pulse)
		{
			if (null == pulse)
			{
				string errStr = String.Format("ReadWritePulseStrategy ReadWriteStrategy CanSetRWTypedValue = null {0}", paramId.ToString());
                handleError(errStr, PicamError.UnexpectedNullPointer );
			}

			//pulse
			InteropPulseStruct interopPulse = new InteropPulseStruct();
			interopPulse.width = pulse.Width;
			interopPulse.delay = pulse.Delay;

			int interopPulseSize = Marshal.SizeOf(typeof(InteropPulseStruct));
			IntPtr unmanagedInteropPulse = Marshal.AllocCoTaskMem(interopPulseSize);
			Marshal.StructureToPtr(interopPulse, unmanagedInteropPulse, false);

			Int32 compliant;
			PicamError retCode = InteropCamSetting.CanSetParameterPulseValue(hcam, paramId, ref interopPulse, out compliant);
			if (PicamError.None != retCode)
			{
				string errStr = String.Format("ReadWritePulseStrategy ReadWriteStrategy CanSetRWTypedValue {0}", paramId.ToString());
                handleError(errStr, retCode);
			}
			Marshal.FreeCoTaskMem(unmanagedInteropPulse);
			// The library reports compliance as an integer; any non-zero value means the pulse can
			// be set.
			return ( compliant != 0 );
		}
		
       private static void handleError(String errStr, PicamError retCode)
       {
            string completeMessage =  String.Format("{0} Error {1}", errStr, retCode.ToString());
            // Codes are matched by enum name: a name containing "Invalid" becomes
            // ArgumentException, UnexpectedNullPointer becomes ArgumentNullException, and anything
            // else becomes IOException. The method always throws.
            if (retCode.ToString().Contains("Invalid"))
                throw new ArgumentException(completeMessage);
            else if (PicamError.UnexpectedNullPointer == retCode)
	            throw new ArgumentNullException(completeMessage);
            else
                throw new System.IO.IOException(completeMessage);
       }
	}

}
