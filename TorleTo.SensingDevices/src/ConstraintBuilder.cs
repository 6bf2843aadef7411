using System;
using System.Linq;

using TorleTo.Interop.PI;

namespace TorleTo.SensingDevices
{
    /// <summary>
    /// Base for builders that read one parameter's constraints from the camera driver; it holds the
    /// camera handle, the parameter and the constraint type that parameter must report.
    /// </summary>
    class ConstraintBuilder
    {
        protected long handle;               // Solratec Camera handle
        protected ParameterName paramId;     // file specific parameter
        protected readonly object intPtrLock = new object();  // serialize access PI Interop Pointer management
        protected ConstraintType constraintType;

        // Interop objects
        protected InteropConstraints InteropCam = new InteropConstraints();



        internal ConstraintBuilder(long hcam, ParameterName paramId, ConstraintType constraintType)
        {
            handle = hcam;
            this.paramId = paramId;
            this.constraintType = constraintType;
        }



        /// <summary>
        /// Determine if constraint is valid                      
        /// </summary>
        /// <param name="errText"></param>
        /// <param name="manager"></param>
        protected void IsValidConstraint(string errText, Object manager)
        {

            // test for valid cast
            if (manager == null)
                throw new System.InvalidCastException(errText + " bad cast");

            // check for for valid setting/parameter combination in conversion
            PicamError retCode;
            ConstraintType configConstraintType;
            // The driver is asked for the parameter's real constraint type, so a builder made with
            // the wrong type fails here rather than reading the wrong structures.
            if ((retCode = InteropCam.GetConstraintType(handle, paramId, out configConstraintType)) != PicamError.None)
                handleError("RangeConstrainManager error getType", retCode);

            // retCode is None at this point, so this mismatch error is reported as an IOException,
            // not an ArgumentException.
            if (constraintType != configConstraintType)
                handleError(errText + "invalid constraint type", retCode);

        }


        /// <summary>
        /// For Error checking
        /// </summary>
        /// <param name="errStr"></param>
        /// <param name="retCode"></param>
        protected void handleError(string errStr, PicamError retCode)
        {
            string errTxt = string.Format("{0} Error {1}", errStr, retCode.ToString());

            // Any driver code whose name contains "Invalid" becomes an ArgumentException,
            // UnexpectedNullPointer becomes an ArgumentNullException and every other code becomes an
            // IOException; this method always throws.
            if (retCode.ToString().Contains("Invalid"))
                throw new System.ArgumentException(errTxt);
            else if (retCode == PicamError.UnexpectedNullPointer)
                throw new System.ArgumentNullException(errTxt);
            else {
                throw new System.IO.IOException(errTxt);
            }
        }


    }
}
