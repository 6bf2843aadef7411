/*
 * Wraps a native set of validation results. When the overall result is invalid, it walks the
 * native array of InteropValidationResult structs and builds a ValidationResult for each one, all
 * sharing the same settings dictionary. For a valid result the collection stays empty.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using TorleTo.Interop.PI;

namespace TorleTo.SensingDevices
{
  public class ValidationResults
  {
      internal ValidationResults(Dictionary<ParameterName, Setting> param, InteropValidationResults result)
    {
      ParamDict = param;
      isValid = Convert.ToBoolean(result.isValid);
      if (!IsValid)
        SetUpCollection(result);

      readOnlyValidationResultCollection = new ReadOnlyCollection<ValidationResult>(validationResultCollection);
    }

    private void SetUpCollection(InteropValidationResults result)
    {

      IntPtr ptr = result.resultArray;
      // The structs are read back to back. After each one the pointer moves by the struct's
      // marshaled size, so with a size of 40 bytes the third result is read at resultArray plus
      // 80.
      for (int nIndex = 0; nIndex < result.resultCount; nIndex++)
      {
        InteropValidationResult valResult = new InteropValidationResult();
        valResult = (InteropValidationResult)Marshal.PtrToStructure(ptr, typeof(InteropValidationResult));
        ValidationResult res = new ValidationResult(ParamDict, valResult);

        validationResultCollection.Add(res);
        ptr = new IntPtr(ptr.ToInt64() + Marshal.SizeOf(valResult));
      }
    }



      public bool IsValid
    {
      get { return isValid; }
    }

      public ReadOnlyCollection<ValidationResult> ValidationResultCollection
    {
      get { return readOnlyValidationResultCollection; }
    }




    private bool isValid;
    

    private Dictionary<ParameterName, Setting> ParamDict;

    private readonly ReadOnlyCollection<ValidationResult> readOnlyValidationResultCollection;
    private Collection<ValidationResult> validationResultCollection = new Collection<ValidationResult>();

  }
}
