/*
 * Wraps the interop validation, refresh and commit calls for one camera model and turns their
 * native results into managed validation objects. The constructor indexes the model's settings by
 * ParameterId once. Each validate call passes that index to the result it builds, then frees the
 * native buffer. Any non-None return code becomes an IOException through handleError.
 */
#region Using Directives
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.IO;

	using TorleTo.Interop.PI;
#endregion

namespace TorleTo.SensingDevices
{
	internal class ValidationHelper
	{
		#region Class member variables
		
		InteropCameraValidate	interopValidate		= new InteropCameraValidate();
		CameraModel				cameraModel;
		Dictionary<ParameterName, Setting> paramDict;

		#endregion

		#region Class constructor
		
		internal ValidationHelper(CameraModel cameraModel)
		{
			this.cameraModel = cameraModel;
			// Settings with ParameterName.None are left out; ToDictionary throws ArgumentException
			// if two remaining settings share a ParameterId. The index is built once, so settings
			// added to the model later are not in it.
			this.paramDict = this.cameraModel.Settings.Values.Where(v => v.ParameterId != ParameterName.None).ToDictionary(s => s.ParameterId);
		}

		#endregion

		#region Public functions
		
		public ValidationResult Validate(Setting setting)
		{
			// A null setting returns null without any native call.
			if (setting == null)
				return null;

			PicamError retCode;
			IntPtr initializedResults;
			InteropValidationResult valRes = new InteropValidationResult();
			retCode = interopValidate.ValidateParameter(cameraModel.Handle, setting.ParameterId, ref valRes, out initializedResults);
			if (retCode != PicamError.None)
				handleError("CameraBinding - Model error {0} ValidateParameter with setting " + setting.ParameterId.ToString(), retCode);
			// The managed result is built before FreeValidationResult releases the native buffer;
			// on a failure code handleError throws first and the free call is not reached.
			ValidationResult rslts = new ValidationResult(paramDict, valRes);
			interopValidate.FreeValidationResult(initializedResults);
			return rslts;
		}

		public ValidationResults Validate()
		{
			PicamError retCode;
			IntPtr initializedResults;
			InteropValidationResults valRes = new InteropValidationResults();
			retCode = interopValidate.ValidateAllParameters(cameraModel.Handle, ref valRes, out initializedResults);
			if (retCode != PicamError.None)
				handleError("CameraBinding - Model error Validate", retCode);
			// Same build-then-free order as the single-setting overload, covering every parameter
			// at once.
			ValidationResults rslts = new ValidationResults(paramDict, valRes);
			interopValidate.FreeValidationResults(initializedResults);
			return rslts;
		}

		internal DependentValidationResult ValidateDependentParameter(Setting setting)
		{
			if (setting == null)
				return null;

			PicamError retCode;
			IntPtr initializedResults;
			InteropDependentValidationResult valRes = new InteropDependentValidationResult();
			retCode = interopValidate.ValidateDependentParameter(cameraModel.Handle, setting.ParameterId, ref valRes, out initializedResults);
			if (retCode != PicamError.None)
				handleError("CameraBinding - Model error ValidateDependents with setting " + setting.ParameterId.ToString(), retCode);
			// The setting itself is passed to the result as well as the index.
			DependentValidationResult rslts = new DependentValidationResult(paramDict, valRes, setting);
			interopValidate.FreeDependentValidationResult(initializedResults);
			return rslts;
		}

		internal void Refresh(Setting setting)
		{
			PicamError retCode;
			// No null screening here, unlike the Validate overloads: a null setting throws
			// NullReferenceException on ParameterId.
			retCode = interopValidate.RefreshParameter(cameraModel.Handle, setting.ParameterId);
			if (retCode != PicamError.None)
				handleError("CameraBinding - Model error RefreshFromDevice Parameter with setting " + setting.ParameterId.ToString(), retCode);
		}

		internal void Refresh()
		{
			PicamError retCode;
			retCode = interopValidate.RefreshParameters(cameraModel.Handle);
			if (retCode != PicamError.None)
				handleError("CameraBinding - Model error RefreshFromDevice all Parameter", retCode);
		}

		internal void Commit()
		{
			PicamError retCode;
			retCode = interopValidate.CommitAllParameters(cameraModel.Handle);
			if (retCode != PicamError.None)
				handleError("CameraBinding - Model error CommitToDevice all Parameter", retCode);
		}

		/// <summary>
		/// Never returns; it always throws IOException, with the message errStr followed by " Error
		/// " and the code name.
		/// </summary>
		internal void handleError(string errStr, PicamError retCode)
		{
			string strError = string.Format("{0} Error {1}", errStr, retCode.ToString());
			throw new IOException(strError);
		}
		
		#endregion
	}
}
