/*
 * Turns one native validation result into managed objects: the setting that failed, the error and
 * warning constraints it broke, and the other settings that constrain it in error or in warning.
 * Native parameter ids and scopes are read through pointers in InteropValidationResult and matched
 * against the dictionary of settings passed in. The constructor fills in these failure details
 * only when the result is invalid, and SetProperties has to succeed before SetUpCollection runs.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using TorleTo.Interop.PI;

namespace TorleTo.SensingDevices
{
  public class ValidationResult
  {
    internal ValidationResult(Dictionary<ParameterName, Setting> param, InteropValidationResult result)
    {
      ParamDict = param;
      isValid = Convert.ToBoolean(result.isValid);

      // SetProperties either returns true or throws, so for an invalid result the
      // constraining-setting collections are always built once the failed setting is known.
      if (!IsValid && SetProperties(result))
        SetUpCollection(result);

      // The read-only views are created whether or not the result is valid, so for a valid result
      // both collection properties return an empty collection rather than null.
      readOnlyConstrainingSettingCollectionError = new ReadOnlyCollection<Setting>(constrainingSettingCollectionError);
      readOnlyConstrainingSettingCollectionWarning = new ReadOnlyCollection<Setting>(constrainingSettingCollectionWarning);
    }

    /// <param name="result"></param>
    private bool SetProperties(InteropValidationResult result)
    {

      // A zero pointer means no failed parameter id was supplied; handleError throws the
      // ArgumentNullException instead of reading through the pointer.
      if (result.failedParameterId.Equals(IntPtr.Zero))
      {
        ArgumentNullException e = new ArgumentNullException("ValidationResult::SetProperties ParamID=NULL");
        handleError("Validation Result no failedparmID null", PicamError.None, e);
      }

      // The native id is read as a 32-bit int at the pointer and taken as a ParameterName. An id
      // that is not in the dictionary throws ArgumentOutOfRangeException.
      ParameterName paramId = (ParameterName)Marshal.ReadInt32(result.failedParameterId);
      if (!ParamDict.ContainsKey(paramId))
      {
        ArgumentOutOfRangeException e = new ArgumentOutOfRangeException("ValidationResult::SetProperties Invalid ParamId");
        handleError("Validation Result no Setting for failedparmID " + paramId.ToString(), PicamError.None, e);
      }

      failedSetting = ParamDict[paramId];



      ConstraintManager constraintManager = failedSetting.ConstraintManager;
      ReadOnlyCollection<Constraint> constraintCollection = constraintManager.Constraints;

      // The warning and error scopes are optional: a zero pointer leaves the matching constraint
      // property null.
      if (!result.failedWarningScope.Equals(IntPtr.Zero))
      {
        ConstraintScope warningScope = (ConstraintScope)Marshal.ReadInt32(result.failedWarningScope);
        failedWarningConstraint = GetWarningConstrain(warningScope, constraintCollection);
      }

      if (!result.failedErrorScope.Equals(IntPtr.Zero))
      {
        ConstraintScope errorScope = (ConstraintScope)Marshal.ReadInt32(result.failedErrorScope);
        failedErrorConstraint = GetErrorConstrain(errorScope, constraintCollection);
      }

      return true;
    }

    /// <param name="scope"></param>
    /// <param name="ConstraintCollection"></param>
    /// <returns></returns>
    private Constraint GetWarningConstrain(ConstraintScope scope, ReadOnlyCollection<Constraint> ConstraintCollection)
    {
      // Returns the first constraint, in collection order, with Warning severity and the given
      // scope, or null if none matches.
      Constraint constrain = null;
      foreach (Constraint c in ConstraintCollection)
      {
        if ((c.Severity == ConstraintSeverity.Warning) && (c.Scope == scope))
        {
          constrain = c;
          break;
        }
      }
      return constrain;
    }
    /// <param name="scope"></param>
    /// <param name="ConstraintCollection"></param>
    /// <returns></returns>
    private Constraint GetErrorConstrain(ConstraintScope scope, ReadOnlyCollection<Constraint> ConstraintCollection)
    {
      Constraint constrain = null;
      foreach (Constraint c in ConstraintCollection)
      {
        if ((c.Severity == ConstraintSeverity.Error) && (c.Scope == scope))
        {
          constrain = c;
          break;
        }
      }
      return constrain;
    }

    /// <param name="result"></param>
    private void SetUpCollection(InteropValidationResult result)
    {
      // errorParameterId points to errorCount ints. They are copied into a ParameterName array,
      // and each id found in the dictionary adds its Setting. Ids with no setting are skipped, so
      // the collection can end up shorter than errorCount.
      if (result.errorCount > 0)
      {
        ParameterName[] paramIdArray = new ParameterName[result.errorCount];
        Marshal.Copy(result.errorParameterId, (int[])(object)paramIdArray, 0, result.errorCount);

        foreach (ParameterName prmID in paramIdArray)
        {
          if (ParamDict.ContainsKey(prmID))
          {
            Setting setting = ParamDict[prmID];
            constrainingSettingCollectionError.Add(setting);
          }
        }
      }
      // Same steps for warnings, using warningParameterId and warningCount.
      if (result.warningCount > 0)
      {
        ParameterName[] paramIdArray = new ParameterName[result.warningCount];
        Marshal.Copy(result.warningParameterId, (int[])(object)paramIdArray, 0, result.warningCount);

        foreach (ParameterName prmID in paramIdArray)
        {
          if (ParamDict.ContainsKey(prmID))
          {
            Setting setting = ParamDict[prmID];
            constrainingSettingCollectionWarning.Add(setting);
          }
        }
      }    
    }


    public bool IsValid
    {
      get { return isValid; }
    }
    public Setting FailedSetting
    {
      get { return failedSetting; }
    }
    public Constraint FailedErrorConstraint
    {
      get { return failedErrorConstraint; }
    }
    public Constraint FailedWarningConstraint
    {
      get { return failedWarningConstraint; }
    }
    public ReadOnlyCollection<Setting> ConstrainingSettingCollectionError
    {
      get { return readOnlyConstrainingSettingCollectionError; }
    }
    public ReadOnlyCollection<Setting> ConstrainingSettingCollectionWarning
    {
      get { return readOnlyConstrainingSettingCollectionWarning; }
    }

    private void handleError(string errStr, PicamError retCode, Exception e)
    {
      string errMsg = string.Format("{0} Error {1}", errStr, retCode.ToString());
      // The exception passed in is thrown exactly as it was built at the call site.
      throw e;
    }

    #region members

    private Dictionary<ParameterName, Setting> ParamDict;

    private bool isValid;
    private Setting failedSetting;
    private Constraint failedErrorConstraint;
    private Constraint failedWarningConstraint;

    private readonly ReadOnlyCollection<Setting> readOnlyConstrainingSettingCollectionError;
    private readonly ReadOnlyCollection<Setting> readOnlyConstrainingSettingCollectionWarning;
    /// <summary>
    /// Filled only by SetUpCollection during construction; the readonly views above wrap these same
    /// collections.
    /// </summary>
    private readonly Collection<Setting> constrainingSettingCollectionError = new Collection<Setting>();
    private readonly Collection<Setting> constrainingSettingCollectionWarning = new Collection<Setting>();
    #endregion members
  }
}
