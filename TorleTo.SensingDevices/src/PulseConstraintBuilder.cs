/*
 * Reads a pulse parameter's constraints from the camera through the interop layer and turns each
 * native PulseConstraintStruct into a PulseConstraint. It can fill a manager with every constraint
 * the camera reports for the parameter, or fetch a single one by category, using the handle and
 * parameter id kept by the base builder.
 */
using System;
using TorleTo.Interop.PI;

namespace TorleTo.SensingDevices
{
  internal class PulseConstraintBuilder : ConstraintBuilder
  {
    internal PulseConstraintBuilder(Int64 hcam, ParameterName paramId)
      : base(hcam, paramId, ConstraintType.Pulse)
    { }


    internal void InitializeConstraintManager(ConstraintManager mgr)
    {
      // The "as" cast yields null for any other manager type, and IsValidConstraint is handed that
      // result together with a label for its check.
      PulseConstraintManager pulseMgr = mgr as PulseConstraintManager;
      IsValidConstraint("PulseConstraintManager ", pulseMgr);

      PulseConstraintStruct[] pulseConstraintStruct;
      PicamError retCode = InteropCam.GetPulseConstraints(handle, paramId, out pulseConstraintStruct);
      if (retCode != PicamError.None)
      {
        handleError("Constraint Factory InitializeConstraintManager - error with setting "
          + paramId.ToString(), retCode);
      }
      // One PulseConstraint is added per struct the camera returned, in the order returned.
      foreach (PulseConstraintStruct constraint in pulseConstraintStruct)
      {
        pulseMgr.AddConstraintToCollection(new PulseConstraint(constraint));
      }

    }

    internal PulseConstraint GetConstraints(ConstraintCategory constraintType)
    {
      PulseConstraintStruct pulseStruct = new PulseConstraintStruct();
      PicamError retCode = InteropCam.GetPulseConstraint(handle, paramId, constraintType, out pulseStruct);
      if (retCode != PicamError.None)
      {
        handleError("Constraint Factory GetConstraints - error with setting "
          + paramId.ToString(), retCode);
      }

      return new PulseConstraint(pulseStruct);
    }

    /// <summary>
    /// Wraps a struct the caller already holds, without calling the camera.
    /// </summary>
    internal PulseConstraint GetConstraints(PulseConstraintStruct pulseConstraintStruct)
    {
      return new PulseConstraint(pulseConstraintStruct);
    }
  }
}
