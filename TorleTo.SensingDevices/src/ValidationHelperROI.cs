namespace TorleTo.SensingDevices
{
    using TorleTo.Interop.PI;
    using TorleTo.SupportServices.Threading;

    /// <summary>
    /// The validate helper.
    /// </summary>
    internal class ValidationHelperROI
    {
        /// <summary>
        /// The camera handle.
        /// </summary>
        private long cameraHandle;

        /// <summary>
        /// The param id.
        /// </summary>
        private ParameterName paramId;

        /// <summary>
        /// The interop validate.
        /// </summary>
        private InteropCameraValidate interopValidate = new InteropCameraValidate();

        /// <summary>
        /// Initializes a new instance of the <see cref="ValidationHelperROI"/> class.
        /// </summary>
        /// <param name="cameraHandle">
        /// The camera handle.
        /// </param>
        /// <param name="paramId">
        /// The param id.
        /// </param>
        internal ValidationHelperROI(long cameraHandle, ParameterName paramId)
        {
            // Only the handle and parameter id are stored; no driver call is made when the object
            // is built.
            this.cameraHandle = cameraHandle;
            this.paramId = paramId;
        }
    }
}
