/*
 * Exposes the camera library's advanced callback entry points to managed code. These cover camera
 * discovery, starting and stopping a discovery pass, and per-parameter callbacks for value,
 * access, relevance and dependent-constraint changes. Each public method forwards its arguments
 * unchanged to a matching P/Invoke import of PiCam.Dll and returns the library's status as a
 * PicamError. The class holds no fields, so instances share no state and any instance behaves the
 * same. Callbacks travel as Delegate objects that the marshaler turns into native function
 * pointers, so the caller owns their lifetime for as long as the library may call them.
 */
using System;
using System.Runtime.InteropServices;

namespace TorleTo.Interop.PI
{
	/// <summary>
	/// Sealed and stateless: each public method ends by returning the result of one private static
	/// extern, so creating several instances changes nothing.
	/// </summary>
	public sealed class InteropCameraCallback
	{
		#region Function Imports

		//This registers a "CameraDetection" event
		[DllImport("PiCam.Dll", EntryPoint = "PicamAdvanced_RegisterForDiscovery")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern PicamError PicamAdvanced_RegisterForDiscovery([MarshalAs(UnmanagedType.FunctionPtr)] Delegate cameraDiscovery);
		
		/// <summary>
		/// Takes the same kind of function-pointer delegate as registration; the pointer is
		/// produced from the delegate instance passed in, so pass the instance that was registered.
		/// </summary>
		[DllImport("PiCam.Dll", EntryPoint = "PicamAdvanced_UnregisterForDiscovery")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern PicamError PicamAdvanced_UnregisterForDiscovery([MarshalAs(UnmanagedType.FunctionPtr)] Delegate cameraDiscovery);

		//This defines a function to "call" CameraDetectionEvent
		//First call with 1:PicamAdvanced_RegisterForDiscovery then call PicamAdvanced_DiscoverCameras
		[DllImport("PiCam.Dll", EntryPoint = "PicamAdvanced_DiscoverCameras")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern PicamError PicamAdvanced_DiscoverCameras();
		
		//This imports the cancel event of Discovering cameras
		[DllImport("PiCam.Dll", EntryPoint = "PicamAdvanced_StopDiscoveringCameras")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern PicamError PicamAdvanced_StopDiscoveringCameras();

		//This registers an event for "RegisterForValueAccessChanged"
		[DllImport("PiCam.Dll", EntryPoint = "PicamAdvanced_RegisterForValueAccessChanged")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern PicamError PicamAdvanced_RegisterForValueAccessChanged(Int64 handle, TorleTo.Interop.PI.ParameterName parameterId, [MarshalAs(UnmanagedType.FunctionPtr)] Delegate valueUpdate);

		//This registers an event for "RegisterForPulseValueChanged"
		[DllImport("PiCam.Dll", EntryPoint = "PicamAdvanced_RegisterForPulseValueChanged")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern PicamError PicamAdvanced_RegisterForPulseValueChanged(Int64 handle, TorleTo.Interop.PI.ParameterName parameterId, [MarshalAs(UnmanagedType.FunctionPtr)] Delegate valueUpdate);

		//This registers an event for "RegisterForRoisValueChanged"
		[DllImport("PiCam.Dll", EntryPoint = "PicamAdvanced_RegisterForRoisValueChanged")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern PicamError PicamAdvanced_RegisterForRoisValueChanged(Int64 handle, TorleTo.Interop.PI.ParameterName parameterId, [MarshalAs(UnmanagedType.FunctionPtr)] Delegate valueUpdate);

		//This registers an event for an int "RegisterIntValueUpdate"
		[DllImport("PiCam.Dll", EntryPoint = "PicamAdvanced_RegisterForIntegerValueChanged")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern PicamError PicamAdvanced_RegisterForIntegerValueChanged(Int64 handle, TorleTo.Interop.PI.ParameterName parameterId, [MarshalAs(UnmanagedType.FunctionPtr)] Delegate valueUpdate);

		//This registers an event for an large int "RegisterLargeIntValueUpdate"
		[DllImport("PiCam.Dll", EntryPoint = "PicamAdvanced_RegisterForLargeIntegerValueChanged")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern PicamError PicamAdvanced_RegisterForLargeIntegerValueChanged(Int64 handle, TorleTo.Interop.PI.ParameterName parameterId, [MarshalAs(UnmanagedType.FunctionPtr)] Delegate valueUpdate);

		//This registers an event for "RegisterDblValueUpdate"
		[DllImport("PiCam.Dll", EntryPoint = "PicamAdvanced_RegisterForFloatingPointValueChanged")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern PicamError PicamAdvanced_RegisterForFloatingPointValueChanged(Int64 handle, TorleTo.Interop.PI.ParameterName parameterId, [MarshalAs(UnmanagedType.FunctionPtr)] Delegate valueUpdate);

		// Begin:: Realtime Constraint Interop

		//This registers an event for "RegisterForIsRelevantChanged"
		[DllImport("PiCam.Dll", EntryPoint = "PicamAdvanced_RegisterForIsRelevantChanged")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern PicamError PicamAdvanced_RegisterForIsRelevantChanged(Int64 handle, TorleTo.Interop.PI.ParameterName ID, [MarshalAs(UnmanagedType.FunctionPtr)] Delegate relevanceChange);

		//This registers an event for "RegisterForDependentRangeConstraintChanged"
		[DllImport("PiCam.Dll", EntryPoint = "PicamAdvanced_RegisterForDependentRangeConstraintChanged")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern PicamError PicamAdvanced_RegisterForDependentRangeConstraintChanged(Int64 handle, TorleTo.Interop.PI.ParameterName ID, [MarshalAs(UnmanagedType.FunctionPtr)] Delegate constrainUpdate);

		//This registers an event for "PicamAdvanced_RegisterForDependentCollectionConstraintChanged"
		[DllImport("PiCam.Dll", EntryPoint = "PicamAdvanced_RegisterForDependentCollectionConstraintChanged")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern PicamError PicamAdvanced_RegisterForDependentCollectionConstraintChanged(Int64 handle, TorleTo.Interop.PI.ParameterName ID, [MarshalAs(UnmanagedType.FunctionPtr)] Delegate constrainUpdate);

		//This registers an event for "RegisterForDependentRoisConstraintChanged"
		[DllImport("PiCam.Dll", EntryPoint = "PicamAdvanced_RegisterForDependentRoisConstraintChanged")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern PicamError PicamAdvanced_RegisterForDependentRoisConstraintChanged(Int64 handle, TorleTo.Interop.PI.ParameterName ID, [MarshalAs(UnmanagedType.FunctionPtr)] Delegate constrainUpdate);

		//This registers an event for "RegisterForDependentPulseConstraintChanged"
		[DllImport("PiCam.Dll", EntryPoint = "PicamAdvanced_RegisterForDependentPulseConstraintChanged")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern PicamError PicamAdvanced_RegisterForDependentPulseConstraintChanged(Int64 handle, TorleTo.Interop.PI.ParameterName ID, [MarshalAs(UnmanagedType.FunctionPtr)] Delegate constrainUpdate);

		//This registers an event for "PicamAdvanced_RegisterForDependentModulationsConstraintChanged"
		[DllImport("PiCam.Dll", EntryPoint = "PicamAdvanced_RegisterForDependentModulationsConstraintChanged")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern PicamError PicamAdvanced_RegisterForDependentModulationsConstraintChanged(Int64 handle, TorleTo.Interop.PI.ParameterName ID, [MarshalAs(UnmanagedType.FunctionPtr)] Delegate constrainUpdate);

		#endregion

		#region Public predefined functions
		//This registers an event for "CameraDetection"
		public PicamError CameraDetection([MarshalAs(UnmanagedType.FunctionPtr)] Delegate cameraDiscovery)
		{
			// The marshaler builds a native entry point from this delegate, and the library may
			// call it after this method returns. Keep a reference to the delegate until
			// RemoveCameraDetection succeeds, or the garbage collector may reclaim it while the
			// native side still holds the pointer.
			return PicamAdvanced_RegisterForDiscovery(cameraDiscovery);
		}

		//This removes "CameraDetection"
		public PicamError RemoveCameraDetection([MarshalAs(UnmanagedType.FunctionPtr)] Delegate cameraDiscovery)
		{
			// No managed bookkeeping tracks which delegates are registered, so the outcome for a
			// delegate that was never registered comes only from the returned status.
			return PicamAdvanced_UnregisterForDiscovery(cameraDiscovery);
		}

		//This registers an event for to invoke a call to start "CameraDetection"
		public PicamError InvokeDiscoverCameras()
		{
			// Discovered cameras are reported through the delegate registered with
			// CameraDetection, not through this return value, which is only the status of the call
			// itself.
			return PicamAdvanced_DiscoverCameras();
		}

		//This stops discovering cameras
		public PicamError InvokeDiscoverCamerasStop()
		{
			// Does not unregister the discovery delegate, so RemoveCameraDetection is still needed
			// before that delegate may be released.
			return PicamAdvanced_StopDiscoveringCameras();
		}

		#endregion


		#region CallBack Method Methods

		//This registers an event for "RegisterForValueAccessChanged"
		public PicamError RegisterForValueAccessChanged(Int64 cameraHandle, TorleTo.Interop.PI.ParameterName parameterId, [MarshalAs(UnmanagedType.FunctionPtr)] Delegate valueUpdate)
		{
			string.Format("-> Camera Value Access Property change Event Registered {0}", parameterId.ToString());
			// cameraHandle goes straight to the library and parameterId picks the watched
			// parameter. The callback is typed only as Delegate, so a mismatch between its
			// signature and what this entry point expects is not caught at compile time.
			return PicamAdvanced_RegisterForValueAccessChanged(cameraHandle, parameterId, valueUpdate);
		}

		//This registers an event for "RegisterForPulseValueChanged"
		public PicamError RegisterForPulseValueChanged(Int64 cameraHandle, TorleTo.Interop.PI.ParameterName parameterId, [MarshalAs(UnmanagedType.FunctionPtr)] Delegate valueUpdate)
		{
			string.Format("-> Camera Pulse Value Property change Event Registered {0}", parameterId.ToString());
			// Same pattern as the access registration but bound to the pulse-value entry point;
			// the delegate must stay referenced while the registration is active.
			return PicamAdvanced_RegisterForPulseValueChanged(cameraHandle, parameterId, valueUpdate);
		}

		//This registers an event for "RegisterForRoisValueChanged"
		public PicamError RegisterForRoisValueChanged(Int64 cameraHandle, TorleTo.Interop.PI.ParameterName parameterId, [MarshalAs(UnmanagedType.FunctionPtr)] Delegate valueUpdate)
		{
			string.Format("-> Camera ROI Value Property change Event Registered {0}", parameterId.ToString());
			// Registration is per handle and parameter: watching two parameters with one delegate
			// takes two calls.
			return PicamAdvanced_RegisterForRoisValueChanged(cameraHandle, parameterId, valueUpdate);
		}

		//This registers an event for an int "RegisterIntValueUpdate"
		public PicamError RegisterIntValueUpdate(Int64 cameraHandle, TorleTo.Interop.PI.ParameterName parameterId, [MarshalAs(UnmanagedType.FunctionPtr)] Delegate valueUpdate)
		{
			string.Format("-> Camera Int Value Property change Event Registered {0}", parameterId.ToString());
			// Choose this, the large-integer or the floating-point variant by the parameter's
			// value type; the managed code never checks that the choice matches.
			return PicamAdvanced_RegisterForIntegerValueChanged(cameraHandle, parameterId, valueUpdate);
		}

		//This registers an event for an large int "RegisterLargeIntValueUpdate"
		public PicamError RegisterLargeIntValueUpdate(Int64 cameraHandle, TorleTo.Interop.PI.ParameterName parameterId, [MarshalAs(UnmanagedType.FunctionPtr)] Delegate valueUpdate)
		{
			string.Format("-> Camera Large Int Value Property change Event Registered {0}", parameterId.ToString());
			// The managed name differs from the native entry point, so search for
			// PicamAdvanced_RegisterForLargeIntegerValueChanged when tracing this call.
			return PicamAdvanced_RegisterForLargeIntegerValueChanged(cameraHandle, parameterId, valueUpdate);
		}

		//This registers an event for "RegisterDblValueUpdate"
		public PicamError RegisterDblValueUpdate(Int64 cameraHandle, TorleTo.Interop.PI.ParameterName parameterId, [MarshalAs(UnmanagedType.FunctionPtr)] Delegate valueUpdate)
		{
			string.Format("-> Camera double Value Property change Event Registered {0}", parameterId.ToString());
			// As with the other registrations, the status is returned without being inspected
			// here, so callers must compare it with PicamError.None themselves.
			return PicamAdvanced_RegisterForFloatingPointValueChanged(cameraHandle, parameterId, valueUpdate);
		}

		//This registers an event for "RegisterForIsRelevantChanged"
		public PicamError RegisterForIsRelevantChanged(Int64 cameraHandle, TorleTo.Interop.PI.ParameterName parameterId, [MarshalAs(UnmanagedType.FunctionPtr)] Delegate relevanceChange)
		{
			string.Format("-> Camera Range Property RegisterForIsRelevantChanged {0}", parameterId.ToString());
			// Starts the real-time constraint group: this and the following registrations pass the
			// delegate to relevance and dependent-constraint entry points rather than value-change
			// ones.
			return PicamAdvanced_RegisterForIsRelevantChanged(cameraHandle, parameterId, relevanceChange);
		}

		//This registers an event for "RegisterForDependentRangeConstraintChanged"
		public PicamError RegisterForDependentRangeConstraintChanged(Int64 cameraHandle, TorleTo.Interop.PI.ParameterName parameterId, [MarshalAs(UnmanagedType.FunctionPtr)] Delegate constrainUpdate)
		{
			string.Format("-> Camera Range Property RegisterForDependentRangeConstraintChanged {0}", parameterId.ToString());
			// Forwards to the dependent range-constraint import with handle and parameter
			// untouched.
			return PicamAdvanced_RegisterForDependentRangeConstraintChanged(cameraHandle, parameterId, constrainUpdate);
		}

		//This registers an event for "RegisterForDependentCollectionConstraintChanged"
		public PicamError RegisterForDependentCollectionConstraintChanged(Int64 cameraHandle, TorleTo.Interop.PI.ParameterName parameterId, [MarshalAs(UnmanagedType.FunctionPtr)] Delegate constrainUpdate)
		{
			string.Format("-> Camera Range Property RegisterForDependentRangeConstraintChanged {0}", parameterId.ToString());
			// Registers for dependent collection-constraint changes on the given parameter through
			// PicamAdvanced_RegisterForDependentCollectionConstraintChanged.
			return PicamAdvanced_RegisterForDependentCollectionConstraintChanged(cameraHandle, parameterId, constrainUpdate);
		}

		//This registers an event for "RegisterForDependentRoisConstraintChanged"
		public PicamError RegisterForDependentRoisConstraintChanged(Int64 cameraHandle, TorleTo.Interop.PI.ParameterName parameterId, [MarshalAs(UnmanagedType.FunctionPtr)] Delegate constrainUpdate)
		{
			string.Format("-> Camera Range Property RegisterForDependentRangeConstraintChanged {0}", parameterId.ToString());
			// Registers for dependent ROI-constraint changes; the delegate's lifetime rule from
			// discovery applies here too.
			return PicamAdvanced_RegisterForDependentRoisConstraintChanged(cameraHandle, parameterId, constrainUpdate);
		}

		//This registers an event for "RegisterForDependentPulseConstraintChanged"
		public PicamError RegisterForDependentPulseConstraintChanged(Int64 cameraHandle, TorleTo.Interop.PI.ParameterName parameterId, [MarshalAs(UnmanagedType.FunctionPtr)] Delegate constrainUpdate)
		{
			string.Format("-> Camera Range Property RegisterForDependentPulseConstraintChanged {0}", parameterId.ToString());
			// Registers for dependent pulse-constraint changes on the given camera handle and
			// parameter.
			return PicamAdvanced_RegisterForDependentPulseConstraintChanged(cameraHandle, parameterId, constrainUpdate);
		}

		//This registers an event for "PicamAdvanced_RegisterForDependentModulationsConstraintChanged"
		public PicamError RegisterForModulationConstraintChanged(Int64 cameraHandle, TorleTo.Interop.PI.ParameterName parameterId, [MarshalAs(UnmanagedType.FunctionPtr)] Delegate constrainUpdate)
		{
			string.Format("-> Camera Range Property RegisterForModulationConstraintChanged {0}", parameterId.ToString());
			// The public name says Modulation while the native entry point is the plural
			// Modulations import; both refer to this one call.
			return PicamAdvanced_RegisterForDependentModulationsConstraintChanged(cameraHandle, parameterId, constrainUpdate);
		}
		#endregion
	}
}
