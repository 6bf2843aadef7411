/*
 * Integer editor for the camera's on-CCD accumulation count. The count is stored in the detector's
 * common settings as an int, while the camera parameter takes a 64-bit value. Init, after the
 * camera is opened, limits the editor to the capable range clamped to int, fills a negative
 * setting from the camera default and writes it out. Return in the editor stores and writes again.
 * Each write commits and then refreshes the parent panel.
 */
using static DetectorPiCam.PiCam;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DetectorPiCam.Controls.Common
{
    /// <summary>
    /// Interaction logic for OnCCDAccumulations.xaml
    /// </summary>
    public partial class OnCCDAccumulations : UserControl
    {
        #region private data
        internal CommonAcquisitionSettings parentControl = null;
        internal PicamParameter parameter = PicamParameter.PicamParameter_Accumulations;
        #endregion private data

        public OnCCDAccumulations()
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
            get { return parentControl.detector.Settings.Common.OnCCDAccumulations; }
            set { parentControl.detector.Settings.Common.OnCCDAccumulations = value; }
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
            this.parentControl = parentControl;
            this.Visibility = Visibility.Collapsed;
            // The control is collapsed first and Init never calls Update, so it stays hidden until
            // Update runs.
            if (PiCam.DoesParameterExist(parentControl.detector.handle, parameter))
            {

                PicamRangeConstraintNet rangeConstraint = PiCam.GetParameterRangeConstraint(parentControl.detector.handle,
                                                                                            parameter,
                                                                                            PicamConstraintCategory.PicamConstraintCategory_Capable);



                //get that value as the maximum
                if (rangeConstraint != null)
                {
                    // Caps the capable maximum at Int32.MaxValue so the cast to int cannot
                    // overflow. For example, a maximum of 5,000,000,000 becomes 2,147,483,647 in
                    // the editor.
                    int intMax = Int32.MaxValue / 1;
                    ctrlValue.Minimum = (int)rangeConstraint.minimum;
                    ctrlValue.Maximum = (int)Math.Min(intMax, rangeConstraint.maximum);
                }


                // SettingsValue init 
                if (SettingsValue < 0)
                {
                    // Any negative setting counts as unset, not just -1. The default is read as a
                    // large integer and narrowed to int before it is stored.
                    long? defaultIntValue = PiCam.GetParameterLargeIntegerDefaultValue(parentControl.detector.handle, parameter);
                    if (defaultIntValue != null)
                        SettingsValue = (int)defaultIntValue.Value;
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
            this.Visibility = PiCam.IsParameterRelevant(parentControl.detector.handle, parameter) ? Visibility.Visible : Visibility.Collapsed;
        }
        public void SetParameterInDetector()
        {

            // Widened to long for the camera's large-integer parameter; the widening cannot lose a
            // value.
            parentControl.detector.SetParameterValue(parameter, (long)SettingsValue);
            bool ok = parentControl.detector.CommitParameters();
            

            parentControl.Update();

           

        }



        #endregion public methods

        void ctrlValue_ValueChangedByReturnKey(object sender, PeldaRa.Controls.General.Editors.IntegerValueChangedEventArgs e)
        {
            // Only Return applies an edit: the editor's int becomes the setting and is committed
            // at once.
            SettingsValue = ctrlValue.Value;
            SetParameterInDetector();
        }
    }
}
