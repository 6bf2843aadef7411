namespace TorleTo.SensingDevices
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using TorleTo.Interop.PI;
    using TorleTo.SupportServices;
    using TorleTo.SupportServices.Threading;

    /// <summary>
    /// The camera model.
    /// </summary>
    public class CameraModel : Camera
    {
        #region Fields

        /// <summary>
        /// The device.
        /// </summary>
        private CameraDevice device_;

        /// <summary>
        /// The validator.
        /// </summary>
        private ValidationHelper validator_;

        /// <summary>
        /// Represents a member of the class InteropAcquisitionSetup.
        /// </summary>
        /// <remarks>
        /// Utilized by CameraModel only to access the acquisition settings.
        /// </remarks>
        private InteropAcquisitionSetup setup_ = new InteropAcquisitionSetup();

        #endregion Fields

         #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CameraModel"/> class.
        /// </summary>
        /// <param name="cameraId">
        /// The camera ID.
        /// </param>
        /// <param name="threadDispatcher">
        /// The thread dispatcher.
        /// </param>
        internal CameraModel(Identification cameraId, SynchronizingDispatcher threadDispatcher)
            : base(cameraId, false, threadDispatcher)
        {
            // The camera starts out not disposed; every public method below checks this flag
            // first.
            this.disposed_ = false;
        }

        #endregion Constructors and Destructors

        #region Properties

        /// <summary>
        /// Gets the device.
        /// <remarks>
        /// This is a Dynamically linked library - so the validation to
        /// setting causes this camera set to reinitialize to validate - 
        /// reseting the device.
        /// </remarks>
        /// </summary>
        public CameraDevice Device
        {
            get
            {
                return this.device_;
            }

            internal set
            {
                // The device can be set only once; a second set throws even when the value is the
                // same device.
                if (this.device_ != null)
                {
                    throw new InvalidOperationException("Cannot set the device more than once.");
                }

                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                this.device_ = value;
            }
        }

        /// <summary>
        /// Gets the validator.
        /// Used by camera - parameter Commit and Validate.
        /// </summary>
        private ValidationHelper Validator
        {
            get
            {
                // Each read builds a new ValidationHelper, so no state carries over from one call
                // to the next.
                this.validator_ = new ValidationHelper(this);

                return this.validator_;
            }
        }

        /// <summary>
        /// Gets a value indicating whether all settings have been applied to the Device. 
        /// </summary>
        /// <value>
        /// True if all settings has been applied to the Device.
        /// </value>
        public bool AreSettingsCommitted
        {
            get
            {
                if (this.disposed_)
                {
                    throw new ObjectDisposedException(GetType().ToString());
                }

                Int32 committed;
                // The driver reports the result as an Int32 and fails with an IOException if the
                // call does not succeed.
                PicamError iRC = this.setup_.AreParametersCommitted(this.Handle, out committed);
                if (iRC != PicamError.None)
                {
                    this.handleError("AreSettingsCommitted - failed", iRC);
                }

                // Any value other than zero counts as committed.
                return committed != 0;                              
            }
        }
        #endregion Properties

        #region Methods

        /// <summary>
        /// Commit.
        /// Allow parameters to be validated to the external device they are controlling.
        /// <para>
        /// -or-.
        /// </para>
        /// Validates all setting.
        /// <para>
        /// </para>
        /// Applies all parameters to the external device.
        /// </summary>
        public void CommitToDevice()
        {
            if (this.disposed_)
            {
                throw new ObjectDisposedException(this.GetType().ToString());
            }

            // The disposed check comes first, so a disposed camera never reaches the driver.
            this.Validator.Commit();
        }
        /// <summary>
        /// The initialize camera settings.
        /// </summary>
        /// <param name="handle">
        /// The handle.
        /// </param>
        private void InitializeModelCameraSettings(long handle)
        {
            this.InitializeCameraSettingsAs(handle);
        }

         /// <summary>
        /// The close camera settings.
        /// </summary>
        internal void CloseModelCameraSettings()
        {
            // Used for Debugging - to see the order of construction and closing of devices
            string strMsg = string.Format(CultureInfo.InvariantCulture, "CloseModelCameraSettings Handle {0}", this.Handle);

            // The formatted message is not logged or used; only CloseCamera has an effect.
            this.CloseCamera();
        }

        /// <summary>
        /// Refreshes from device.
        /// </summary>
        /// <param name="settings">
        /// The settings.
        /// </param>
        public void RefreshFromDevice(IEnumerable<Setting> settings)
        {
            if (this.disposed_)
            {
                throw new ObjectDisposedException(GetType().ToString());
            }

            // A null sequence throws here. Each setting is refreshed in turn, and if one fails,
            // the settings after it are not refreshed.
            foreach (Setting setting in settings)
            {
                // Each pass through the loop builds a new validator through the property.
                this.Validator.Refresh(setting);
            }
        }



        /// <summary>
        /// Refreshes from device all setting.
        /// </summary>
        /// <remarks>
        /// Calls refresh on each of the setting associated
        /// with this model.
        /// </remarks>
        public void RefreshFromDevice()
        {
            if (this.disposed_)
            {
                throw new ObjectDisposedException(GetType().ToString());
            }

            // This refreshes every setting of the model, not a chosen subset.
            this.Validator.Refresh();
        }

        /// <summary>
        /// Validates the specified setting.
        /// </summary>
        /// <param name="setting">
        /// The setting.
        /// </param>
        /// <returns>
        /// Setting.
        /// </returns>
        /// <remarks>
        /// This validates the setting only. Other settings may be invalidated, use ValidateDependents
        /// to see which settings have been invalidated.
        /// The value in setting should be the one you want to commit to or you can update the value and
        /// commit the setting any time.
        /// </remarks>
        public ValidationResult Validate(Setting setting)
        {
            if (this.disposed_)
            {
                throw new ObjectDisposedException(GetType().ToString());
            }

            // Only the given setting is checked; to see which other settings it makes invalid, use
            // ValidateDependents.
            return this.Validator.Validate(setting);
        }

        /// <summary>
        /// Validates this instance.
        /// </summary>
        /// <returns>
        /// validationresults.
        /// </returns>
        public ValidationResults Validate()
        {
            if (this.disposed_)
            {
                throw new ObjectDisposedException(this.GetType().ToString());
            }

            return this.Validator.Validate();
        }

        /// <summary>
        /// Validate the setting intended to change and find the
        /// settings which are dependents of this setting. This also
        /// shows settings in an unvalid state.
        /// </summary>
        /// <param name="setting">
        /// The setting which is dependent on others.
        /// </param>
        /// <returns>
        /// A list of dependent settings.
        /// </returns>
        /// <remarks>
        /// The setting validated using validatedependents does not get commited when results switch to not valid
        /// to avoid derailing ROI for example.
        /// </remarks>
        public DependentValidationResult ValidateDependents(Setting setting)
        {
            if (this.disposed_)
            {
                throw new ObjectDisposedException(GetType().ToString());
            }

            // The dependent check returns the settings tied to this one, including any that are
            // now invalid.
            return this.Validator.ValidateDependentParameter(setting);
        }
        #endregion Methods
    }
}
