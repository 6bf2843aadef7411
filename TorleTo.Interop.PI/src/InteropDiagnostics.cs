/*
 * Reads and drives camera diagnostics through internal PiCam.Dll entry points. GetDiagnostics and
 * GetDiagnosticEnumerations receive a native array pointer plus a count, copy each element into
 * managed structs with Marshal.PtrToStructure, and then hand the block back to the matching
 * destroy call. String results are copied with Marshal.PtrToStringAnsi and then passed to
 * NativeMethods.DestroyString. The remaining methods forward parameter get and set, command
 * execution and error-text requests, returning a PicamError status alongside a separate integer
 * diagnostic error code.
 */
using System;
using System.Runtime.InteropServices;

namespace TorleTo.Interop.PI
{
	/// <summary>
	/// Holds no fields; every method depends only on its arguments and the native library.
	/// </summary>
	public sealed class InteropDiagnostics
	{
		//It is called when code is using GetDiagnostics()
		[DllImport("PiCam.Dll", EntryPoint = "PicamInternal_DestroyDiagnostics")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern PicamError PicamInternal_DestroyDiagnostics(IntPtr memory);

		//Begin:: Get Camera Diagnostics
		[DllImport("PiCam.Dll", EntryPoint = "PicamInternal_GetDiagnostics")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern PicamError PicamInternal_GetDiagnostics(Int64 cameraHandle, out IntPtr diagnostics, out int diagnosticCount);

		//It is called when code is using GetDiagnosticEnumerations()
		[DllImport("PiCam.Dll", EntryPoint = "PicamInternal_DestroyDiagnosticItems")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern PicamError PicamInternal_DestroyDiagnosticItems(IntPtr memory);

		//Used to get information about Diagnostic targets
		[DllImport("PiCam.Dll", EntryPoint = "PicamInternal_GetDiagnosticEnumerations")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern PicamError PicamInternal_GetDiagnosticEnumerations(Int64 cameraHandle, int diagnosticID, out IntPtr diagnosticItems, out int diagnosticItemCount);

		//Used to get a suggested diagnostic output file
		[DllImport("PiCam.Dll", EntryPoint = "PicamInternal_SuggestDiagnosticOutputFile")]
		private static extern PicamError PicamInternal_SuggestDiagnosticOutputFile(Int64 cameraHandle, int diagnosticID, out IntPtr suggestedFile, out int diagnostic_error_code);

		//diag integer parameter code
		[DllImport("PiCam.Dll", EntryPoint = "PicamInternal_GetDiagnosticIntegerParameterValue")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern PicamError PicamInternal_GetDiagnosticIntegerParameterValue(Int64 cameraHandle, int diagnosticID, out int value, out int errorCode);

		//Call it to set the diagnostic values per each parameter
		[DllImport("PiCam.Dll", EntryPoint = "PicamInternal_SetDiagnosticIntegerParameterValue")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern PicamError PicamInternal_SetDiagnosticIntegerParameterValue(Int64 cameraHandle, int diagnosticID, int value, out int errorCode);

		//diag floating-point parameter code
		[DllImport("PiCam.Dll", EntryPoint = "PicamInternal_GetDiagnosticFloatingPointParameterValue")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern PicamError PicamInternal_GetDiagnosticFloatingPointParameterValue(Int64 cameraHandle, int diagnosticID, out double value, out int errorCode);

		//Call it to set the diagnostic values per each parameter
		[DllImport("PiCam.Dll", EntryPoint = "PicamInternal_SetDiagnosticFloatingPointParameterValue")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern PicamError PicamInternal_SetDiagnosticFloatingPointParameterValue(Int64 cameraHandle, int diagnosticID, double value, out int errorCode);

		//Call this when you setup the values it will begin the Diag process and check the output values from GetDiagnosticFloatingPointParameterValue 
		[DllImport("PiCam.Dll", EntryPoint = "PicamInternal_ExecuteDiagnosticCommand")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern PicamError PicamInternal_ExecuteDiagnosticCommand(Int64 cameraHandle, int diagnosticID, string input_file, string output_file, out int errorCode);

		//when your diagnose fails if you have parameters wrong or no camera, you will have an error code returned. You can use to get bettes error returning 
		[DllImport("PiCam.Dll", EntryPoint = "PicamInternal_GetDiagnosticErrorCodeString")]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern PicamError PicamInternal_GetDiagnosticErrorCodeString(int errorCode, out IntPtr errorString);

		/// <summary>
		/// On a native failure the out array stays empty (length 0, not null) and that status is
		/// returned; on success the result is the status of DestroyDiagnostics.
		/// </summary>
		public PicamError GetDiagnostics(Int64 cameraHandle, out PicamDiagnostic[] diagnostics)
		{
			diagnostics = new PicamDiagnostic[0];
			IntPtr diagnosticsPtr = IntPtr.Zero;
			int diagnosticCount = 0;

			PicamError target = PicamInternal_GetDiagnostics(cameraHandle, out diagnosticsPtr, out diagnosticCount);
			if (target != PicamError.None)
			{
				return target;
			}

			// A zero count returns success with the empty array from above, before any pointer
			// walking.
			if (diagnosticCount == 0)
			{
				return PicamError.None;
			}
			// Parallel arrays: interopDiagnostics keeps the raw marshaled copies and diagnostics
			// the managed results, both indexed alike.
			InteropPicamDiagnostic[] interopDiagnostics = new InteropPicamDiagnostic[diagnosticCount];
			diagnostics = new PicamDiagnostic[diagnosticCount];

			IntPtr tempDiagsItemsPtr = diagnosticsPtr;

			// The native block is contiguous, so element i sits at base + i *
			// SizeOf(InteropPicamDiagnostic); with a 40-byte struct, for example, element 2 is
			// read at base + 80.
			for (int iii = 0; iii < diagnosticCount; iii++)
			{
				interopDiagnostics[iii] = (InteropPicamDiagnostic)Marshal.PtrToStructure(tempDiagsItemsPtr, typeof(InteropPicamDiagnostic));

				// Fields are assigned in place on the new array elements, which requires
				// PicamDiagnostic to be a value type; class elements would still be null here.
				diagnostics[iii].Description = interopDiagnostics[iii].description;
				diagnostics[iii].Name = interopDiagnostics[iii].name;
				diagnostics[iii].ID = interopDiagnostics[iii].id;
				diagnostics[iii].Type = interopDiagnostics[iii].type;
				diagnostics[iii].Access = interopDiagnostics[iii].access;

				// Each diagnostic points to its own nested group array of group_ids_count entries;
				// a count of zero gives an empty Groups array and no reads.
				InteropPicamDiagnosticItem[] interopDiagItems = new InteropPicamDiagnosticItem[interopDiagnostics[iii].group_ids_count];

				IntPtr tempDiagItemsPtr = interopDiagnostics[iii].group_ids_array;

				diagnostics[iii].Groups = new PicamDiagnosticItem[interopDiagnostics[iii].group_ids_count];

				for (int k = 0; k < interopDiagnostics[iii].group_ids_count; k++)
				{
					interopDiagItems[k] = (InteropPicamDiagnosticItem)Marshal.PtrToStructure(tempDiagItemsPtr, typeof(InteropPicamDiagnosticItem));
					// Advances the inner pointer by one InteropPicamDiagnosticItem; it is separate
					// from the outer pointer, so the outer walk is unaffected.
					tempDiagItemsPtr = new IntPtr(tempDiagItemsPtr.ToInt64() + Marshal.SizeOf(typeof(InteropPicamDiagnosticItem)));

					diagnostics[iii].Groups[k].Name = interopDiagItems[k].name;
					diagnostics[iii].Groups[k].Description = interopDiagItems[k].description;
					diagnostics[iii].Groups[k].ID = interopDiagItems[k].id;
				}
				// The outer pointer steps only after all of this diagnostic's groups have been
				// read.
				tempDiagsItemsPtr = (IntPtr)((Int64)tempDiagsItemsPtr + Marshal.SizeOf(typeof(InteropPicamDiagnostic)));
			}

			// Called only after every element and nested group has been copied; its status becomes
			// the method's return value.
			target = PicamInternal_DestroyDiagnostics(diagnosticsPtr);

			return target;
		}

		/// <summary>
		/// Unlike GetDiagnostics, diagnosticItems stays null on failure or when the count is zero,
		/// so callers must null-check it.
		/// </summary>
		public PicamError GetDiagnosticEnumerations(Int64 cameraHandle, int diagnosticId, out PicamDiagnosticItem[] diagnosticItems)
		{
			diagnosticItems = null;
			IntPtr diagnosticItemsPtr = IntPtr.Zero;
			int diagnosticItemCount = 0;

			PicamError target = PicamInternal_GetDiagnosticEnumerations(
					  cameraHandle,
					  diagnosticId,
					  out diagnosticItemsPtr,
					  out diagnosticItemCount);

			if (target != PicamError.None) { return target; }
			if (diagnosticItemCount == 0) { return PicamError.None; }

			System.Type t = typeof(InteropPicamDiagnosticItem);
			InteropPicamDiagnosticItem[] interopArray = new InteropPicamDiagnosticItem[diagnosticItemCount];
			diagnosticItems = new PicamDiagnosticItem[diagnosticItemCount];

			IntPtr tempDiagsItemsPtr = diagnosticItemsPtr;

			//Marshall from interop memory to Class
			for (int j = 0; j < diagnosticItemCount; j++)
			{
				// Same contiguous walk as GetDiagnostics, with a stride of
				// SizeOf(InteropPicamDiagnosticItem) taken from t on each pass.
				interopArray[j] = (InteropPicamDiagnosticItem)Marshal.PtrToStructure(tempDiagsItemsPtr, t);
				diagnosticItems[j].ID = interopArray[j].id;
				diagnosticItems[j].Name = interopArray[j].name;
				diagnosticItems[j].Description = interopArray[j].description;

				tempDiagsItemsPtr = (IntPtr)((Int64)tempDiagsItemsPtr + Marshal.SizeOf(t)); //adding memory chunk for next step
			}

			// Uses the item-specific destroy call, and its status is what the caller receives.
			target = PicamInternal_DestroyDiagnosticItems(diagnosticItemsPtr);

			return target;
		}

		/// <summary>
		/// suggestedFile stays empty on failure. On success the ANSI text is copied before the
		/// pointer goes to DestroyString, whose status is not returned.
		/// </summary>
		public PicamError SuggestOutputFile(Int64 cameraHandle, int diagnosticId, out string suggestedFile, out int diagError)
		{
			suggestedFile = string.Empty;
			diagError = 0;

			IntPtr suggested = IntPtr.Zero;

			PicamError target = PicamInternal_SuggestDiagnosticOutputFile(cameraHandle, diagnosticId, out suggested, out diagError);
			//suggestedFile is the output target
			if (target == PicamError.None)
			{
				suggestedFile = Marshal.PtrToStringAnsi(suggested);
				(new NativeMethods()).DestroyString(suggested);
			}
			return target;
		}

		/// <summary>
		/// PicamError tells whether the call went through, while errorCode carries the diagnostic's
		/// own code for GetDiagnosticErrorCodeString.
		/// </summary>
		public PicamError GetDiagnosticIntegerParameterValue(Int64 cameraHandle, int diagnosticID, out int value, out int errorCode)
		{
			return PicamInternal_GetDiagnosticIntegerParameterValue(cameraHandle, diagnosticID, out value, out errorCode);
		}

		public PicamError SetDiagnosticIntegerParameterValue(Int64 cameraHandle, int diagnosticID, int value, out int errorCode)
		{
			return PicamInternal_SetDiagnosticIntegerParameterValue(cameraHandle, diagnosticID, value, out errorCode);
		}

		public PicamError GetDiagnosticFloatingPointParameterValue(Int64 cameraHandle, int diagnosticID, out double value, out int errorCode)
		{
			return PicamInternal_GetDiagnosticFloatingPointParameterValue(cameraHandle, diagnosticID, out value, out errorCode);
		}

		public PicamError SetDiagnosticFloatingPointParameterValue(Int64 cameraHandle, int diagnosticID, double value, out int errorCode)
		{
			return PicamInternal_SetDiagnosticFloatingPointParameterValue(cameraHandle, diagnosticID, value, out errorCode);
		}

		/// <summary>
		/// No CharSet is set on the import, so input_file and output_file are marshaled by the
		/// default DllImport string rules.
		/// </summary>
		public PicamError ExecuteDiagnosticCommand(Int64 cameraHandle, int diagnosticID, string input_file, string output_file, out int errorCode)
		{
			return PicamInternal_ExecuteDiagnosticCommand(cameraHandle, diagnosticID, input_file, output_file, out errorCode);
		}

		public PicamError GetDiagnosticErrorCodeString(int errorCode, out string errorString)
		{
			IntPtr errorPtrString;

			PicamError target = PicamInternal_GetDiagnosticErrorCodeString(errorCode, out errorPtrString);

			if (target != PicamError.None)
			{
				errorString = string.Empty;
				return target;
			}
			// Copies the text before DestroyString. The method then returns DestroyString's
			// status, so a non-None result can come with a filled errorString.
			errorString = Marshal.PtrToStringAnsi(errorPtrString);

			target = (new NativeMethods()).DestroyString(errorPtrString);

			return target;
		}
	}
}
