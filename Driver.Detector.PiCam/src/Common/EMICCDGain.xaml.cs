/*
 * Integer editor that shows and applies the camera's EM ICCD gain, keeping the value in the
 * detector's common settings and the camera in step. Init runs once with the parent settings panel
 * after the camera is opened. It limits the editor to the camera's capable range, fills an unset
 * setting from the camera default and writes the value out. Pressing Return copies the editor
 * value to the settings and writes again. Every write commits and then asks the parent panel to
 * refresh. The control is shown only while the parameter is relevant and the parent's intensifier
 * setting is on.
 */
using static DetectorPiCam.PiCam;
using System.Windows;
using System.Windows.Controls;

namespace DetectorPiCam.Controls.Common
{
    /// <summary>
    /// Interaction logic for emICCDGain.xaml
    /// </summary>
    public partial class emICCDGain : UserControl
    {
        #region private data
        internal CommonAcquisitionSettings parentControl = null;
        /// <summary>
        /// The camera parameter this control queries and writes. The Parameter property can point
        /// it at another parameter, but SettingsValue always reads and writes the emICCDGain
        /// settings field.
        /// </summary>
        internal PicamParameter parameter = PicamParameter.PicamParameter_EMIccdGain;
        #endregion private data

        public emICCDGain()
        {
            InitializeComponent();
        }

        #region public properties
        public PicamParameter Parameter
        {
            get { return parameter; }
            set { parameter = value; }
        }

        public int SettingsValue
        {
            get { return parentControl.detector.Settings.Common.emICCDGain; }
            set { parentControl.detector.Settings.Common.emICCDGain = value; }
        }

        public int Value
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
            // Stored first because SettingsValue and every later call reach the detector through
            // parentControl. The control is then hidden, and Init itself never calls Update, so it
            // stays collapsed until Update runs.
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
                    ctrlValue.Minimum = (int)rangeConstraint.minimum;
                    ctrlValue.Maximum = (int)rangeConstraint.maximum;
                    
                }


                //  gain 
          
                if (SettingsValue == -1)
                {
                    // A stored -1 is treated as unset and replaced by the camera default. If the
                    // camera reports no default, the -1 stays and is sent to the editor and the
                    // camera as is.
                    int? defaultIntValue = PiCam.GetParameterIntegerDefaultValue(parentControl.detector.handle, parameter);
                    if (defaultIntValue != null)
                        SettingsValue = defaultIntValue.Value;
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
            if (parentControl == null)
                return;

            //update visibility
            this.Visibility = parentControl.ctrlEnableIntensifier.SettingsIsEnabled && PiCam.IsParameterRelevant(parentControl.detector.handle, parameter) ? Visibility.Visible : Visibility.Collapsed;
        }
        public void SetParameterInDetector()
        {
            Classes.EnumerationString[] items = PiCam.GetEnumerationObjects(parentControl.detector.handle, PicamParameter.PicamParameter_EMIccdGainControlMode);
            // The gain control mode is written as 1 before the gain itself, so both values reach
            // the camera in the single CommitParameters call below.
            parentControl.detector.SetParameterValue(PicamParameter.PicamParameter_EMIccdGainControlMode, 1);
       
            parentControl.detector.SetParameterValue(parameter, SettingsValue);
   

           
           
            bool ok = parentControl.detector.CommitParameters();
           

            // Runs after the commit, so the parent panel refreshes against the values the camera
            // now holds.
            parentControl.Update();

            

           

        }
        
        #endregion public methods

        /// <summary>
        /// Only Return applies an edit: the editor value becomes the stored setting and is sent to
        /// the camera at once.
        /// </summary>
        void ctrlValue_ValueChangedByReturnKey(object sender, PeldaRa.Controls.General.Editors.IntegerValueChangedEventArgs e)
        {
            SettingsValue = ctrlValue.Value;
            SetParameterInDetector();
        }
    }
}
