using System;
using System.Runtime.InteropServices;

namespace TorleTo.Interop.PI
{
	/// <summary>
	/// These are static wrappers over the native extrinsic callbacks. The same lifetime rule
	/// applies: a registered delegate must stay referenced until it is unregistered.
	/// </summary>
	public static class InteropExtrinsic
	{
		//Begin:: Import detect extrinsics value changed. See: "PicamAdvanced_RegisterForLargeIntegerValueChanged" etc.
		[DllImport("PiCam.Dll", EntryPoint = "PicamAdvanced_RegisterForExtrinsicIntegerValueChanged")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern PicamError PicamAdvanced_RegisterForExtrinsicIntegerValueChanged(Int64 deviceOrAccessory, TorleTo.Interop.PI.ParameterName parameter, [MarshalAs(UnmanagedType.FunctionPtr)] Delegate valueUpdate);

		/// <summary>
		/// Unregistering needs the same handle, parameter and delegate instance that were used to
		/// register.
		/// </summary>
		[DllImport("PiCam.Dll", EntryPoint = "PicamAdvanced_UnregisterForExtrinsicIntegerValueChanged")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern PicamError PicamAdvanced_UnregisterForExtrinsicIntegerValueChanged(Int64 deviceOrAccessory, TorleTo.Interop.PI.ParameterName parameter, [MarshalAs(UnmanagedType.FunctionPtr)] Delegate changed);

		//Handling for extrinsic callback for floating-point change of Frame rate - see "PicamAdvanced_RegisterForFloatingPointValueChanged"
		[DllImport("PiCam.Dll", EntryPoint = "PicamAdvanced_RegisterForExtrinsicFloatingPointValueChanged")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern PicamError PicamAdvanced_RegisterForExtrinsicFloatingPointValueChanged(Int64 deviceOrAccessory, TorleTo.Interop.PI.ParameterName parameter, [MarshalAs(UnmanagedType.FunctionPtr)] Delegate changed);

		//Handling for extrinsic callback for floating-point change of Frame rate - see "PicamAdvanced_UnregisterForExtrinsicFloatingPointValueChanged"
		[DllImport("PiCam.Dll", EntryPoint = "PicamAdvanced_UnregisterForExtrinsicFloatingPointValueChanged")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern PicamError PicamAdvanced_UnregisterForExtrinsicFloatingPointValueChanged(Int64 deviceOrAccessory, TorleTo.Interop.PI.ParameterName parameter, [MarshalAs(UnmanagedType.FunctionPtr)] Delegate changed);

		// Begin:: Getting the extrinsic values for Show data later - see: "PicamAdvanced_GetParameterRelevantDynamics"
		[DllImport("PiCam.Dll", EntryPoint = "PicamAdvanced_GetParameterExtrinsicDynamics")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern PicamError PicamAdvanced_GetParameterExtrinsicDynamics(Int64 cameraOrAccessory, TorleTo.Interop.PI.ParameterName parameter, ref TorleTo.Interop.PI.DynamicsMask extrinsic);

		//Integer::
		//Handling for extrinsic callback for integer changes - see "PicamAdvanced_RegisterForLargeIntegerValueChanged" = watch change / callback
		public static PicamError RegisterForExtrinsicIntegerValueChanged(Int64 deviceOrAccessory, TorleTo.Interop.PI.ParameterName parameterId, [MarshalAs(UnmanagedType.FunctionPtr)] Delegate valueUpdate)
		{
			//Returning the interop value
			return PicamAdvanced_RegisterForExtrinsicIntegerValueChanged(deviceOrAccessory, parameterId, valueUpdate);
		}

		/// <summary>
		/// The result is passed straight through from the native call, so a delegate that was never
		/// registered shows up only in the returned PicamError.
		/// </summary>
		public static PicamError UnregisterForExtrinsicIntegerValueChanged(Int64 deviceOrAccessory, TorleTo.Interop.PI.ParameterName parameterId, [MarshalAs(UnmanagedType.FunctionPtr)] Delegate valueUpdate)
		{
			//Returning the interop value
			return PicamAdvanced_UnregisterForExtrinsicIntegerValueChanged(deviceOrAccessory, parameterId, valueUpdate);
		}

		//Floating Point//Doubles
		//Handling for extrinsic callback for floating-point change of Frame rate - see "PicamAdvanced_RegisterForFloatingPointValueChanged"
		public static PicamError RegisterForExtrinsicFloatingPointValueChanged(Int64 deviceOrAccessory, TorleTo.Interop.PI.ParameterName parameterId, [MarshalAs(UnmanagedType.FunctionPtr)] Delegate valueUpdate)
		{
			//Returning the interop value
			return PicamAdvanced_RegisterForExtrinsicFloatingPointValueChanged(deviceOrAccessory, parameterId, valueUpdate);
		}

		//Floating Point//Doubles
		//Handling for extrinsic callback for floating-point change of Frame rate - see "PicamAdvanced_UnregisterForExtrinsicFloatingPointValueChanged"
		public static PicamError UnregisterForExtrinsicFloatingPointValueChanged(Int64 deviceOrAccessory, TorleTo.Interop.PI.ParameterName parameterId, [MarshalAs(UnmanagedType.FunctionPtr)] Delegate valueUpdate)
		{
			//Returning the interop value
			return PicamAdvanced_UnregisterForExtrinsicFloatingPointValueChanged(deviceOrAccessory, parameterId, valueUpdate);
		}

		//Begin:: Getting the extrinsic values for Show data later - see: "PicamAdvanced_GetParameterRelevantDynamics"
		public static PicamError GetParameterExtrinsicDynamics(
		  Int64 deviceOrAccessory, TorleTo.Interop.PI.ParameterName parameterId,
		  ref TorleTo.Interop.PI.DynamicsMask extrinsic)
		{
			//Returning the interop value
			return PicamAdvanced_GetParameterExtrinsicDynamics(deviceOrAccessory, parameterId, ref extrinsic);
		}
		//End:: Getting the extrinsic values for Show data later - see: "PicamAdvanced_GetParameterRelevantDynamics"
	}
}
