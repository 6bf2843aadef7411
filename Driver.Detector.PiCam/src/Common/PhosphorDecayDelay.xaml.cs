/*
 * Numeric editor that shows and applies the camera's phosphor decay delay, keeping the value in
 * the detector's common settings as a double. Init runs once with the parent settings panel after
 * the camera is opened. It limits the editor to the camera's capable range, fills an unset setting
 * from the floating-point default and writes the value out. Pressing Return stores the editor
 * value and writes again. Each write commits and then refreshes the parent panel.
 */
using static DetectorPiCam.PiCam;
using System.Windows;
using System.Windows.Controls;

namespace DetectorPiCam.Controls.Common
{
    /// <summary>
    /// Interaction logic for PhosphorDecayDelay.xaml
    /// </summary>
    public partial class PhosphorDecayDelay : UserControl
    {
        #region private data
        internal CommonAcquisitionSettings parentControl = null;
        /// <summary>
        /// The camera parameter queried and written. The Parameter property can redirect it, but
        /// SettingsValue keeps using the PhosphorDecayDelay settings field.
        /// </summary>
        internal PicamParameter parameter = PicamParameter.PicamParameter_PhosphorDecayDelay;
        #endregion private data

        public PhosphorDecayDelay()
        {
            InitializeComponent();
        }

        #region public properties
        public PicamParameter Parameter
        {
            get { return parameter; }
            set { parameter = value; }
        }

        public double SettingsValue
        {
            get { return parentControl.detector.Settings.Common.PhosphorDecayDelay; }
            set { parentControl.detector.Settings.Common.PhosphorDecayDelay = value; }
        }

        public double Value
        {
            get { return ctrlValue.Value; }
            set { ctrlValue.Value = value; }
        }
        #endregion public properties


        #region public methods
        /// <summary>
        /// Initialize the edit box. 
        /// Notice: It is assumed that parentControl.detector.InitPICam() has been run
        /// </summary>
        public void Init(CommonAcquisitionSettings parentControl)
        {
            // Set first because SettingsValue reads through parentControl. The control starts
            // collapsed and Init does not call Update.
            this.parentControl = parentControl;
            this.Visibility = Visibility.Collapsed;

            if (PiCam.DoesParameterExist(parentControl.detector.handle, parameter))
            {
                PicamRangeConstraintNet rangeConstraint = PiCam.GetParameterRangeConstraint(parentControl.detector.handle,
                                                                                            parameter,
                                                                                            PicamConstraintCategory.PicamConstraintCategory_Capable);



                //get that value as the maximum
                if (rangeConstraint != null)
                {
                    // The bounds are cast to int, so fractional limits are truncated toward zero;
                    // for example 0.5 becomes 0 and 2.7 becomes 2.
                    ctrlValue.Minimum = (int)rangeConstraint.minimum;
                    ctrlValue.Maximum = (int)rangeConstraint.maximum;
                }

                //  delay

                if (SettingsValue == -1) 
                {
                    // Exactly -1 counts as unset and is replaced by the floating-point default.
                    // Without a default, -1 goes to the editor and the camera.
                    double? defaultValue = PiCam.GetParameterFloatingPointDefaultValue(parentControl.detector.handle, parameter);
                    if (defaultValue != null)
                        SettingsValue = defaultValue.Value;
                }
                ctrlValue.Value = SettingsValue;
                SetParameterInDetector();
                
          

            }
        }

        /// <summary>
        /// Update (hide/show) user Control
        /// </summary>
        public void Update()
        {
            // Unlike the gain editors, visibility here depends only on the camera's relevance of
            // the delay, not on the intensifier setting.
            if (parentControl == null)
                return;

            //update visibility
            this.Visibility = PiCam.IsParameterRelevant(parentControl.detector.handle, parameter) ? Visibility.Visible : Visibility.Collapsed;
        }
        public void SetParameterInDetector()
        {

            // The double is sent and committed at once, and the parent panel refreshes after the
            // commit.
            parentControl.detector.SetParameterValue(parameter, SettingsValue);
            bool ok = parentControl.detector.CommitParameters();


            parentControl.Update();



        }


        #endregion public methods

        void ctrlValue_ValueChangedByReturnKey(object sender, PeldaRa.Controls.General.Editors.DoubleValueChangedEventArgs e)
        {
            // Only Return applies an edit; the setting follows the editor value and is pushed to
            // the camera immediately.
            SettingsValue = ctrlValue.Value;
            SetParameterInDetector();
        }
    }
}
