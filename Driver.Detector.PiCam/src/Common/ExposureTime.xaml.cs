/*
 * Time editor that shows and applies the camera's exposure time. The time is stored in
 * milliseconds together with the display unit the user chose. Init, after the camera is opened,
 * loads the stored milliseconds and unit into the editor and sends the value to the camera.
 * Pressing Return stores both and sends again. Every send is followed by a commit, a refresh of
 * the parent panel and a refresh of the readout time display in the parent window.
 */
using static DetectorPiCam.PiCam;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DetectorPiCam.Controls.Common
{
    /// <summary>
    /// Interaction logic for ExposureTime.xaml
    /// </summary>
    public partial class ExposureTime : UserControl
    {
        #region private data
        internal CommonAcquisitionSettings parentControl = null;
        internal PicamParameter parameter = PicamParameter.PicamParameter_ExposureTime;
        internal Classes.EnumerationString[] items = null;
        #endregion private data

        public ExposureTime()
        {
            InitializeComponent();
        }

        #region public properties
        
        /// <summary>
        /// The stored exposure in milliseconds. Init and the Return handler move it through
        /// ValueInMilliseconds rather than Value.
        /// </summary>
        public double SettingsValue
        {
            get { return parentControl.detector.Settings.Common.ExposureTimeMilliseconds; }
            set { parentControl.detector.Settings.Common.ExposureTimeMilliseconds = value; }
        }

        public double Value
        {
            get { return ctrlValue.Value; }
            set { ctrlValue.Value = value; }
        }
        public double ValueInMilliseconds
        {
            get { return ctrlValue.ValueInMilliseconds; }
            set { ctrlValue.ValueInMilliseconds = value; }
        }

        public PeldaRa.Controls.Editors.TimeUnit Unit
        {
            get { return ctrlValue.Unit; }
            set { ctrlValue.Unit = value; }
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

            if (PiCam.DoesParameterExist(parentControl.detector.handle, parameter))
            {
      

                // No range or camera default is fetched here; whatever is stored, including zero,
                // goes to the editor and the camera.
                ValueInMilliseconds = SettingsValue;

                // The unit is restored from settings so the editor shows the value in the unit the
                // user last entered.
                ctrlValue.Unit = parentControl.detector.Settings.Common.ExposureTimeUnit;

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
            // Both calls receive the same milliseconds value, the online one first, and a single
            // commit follows.
            parentControl.detector.SetParameterValueOnline(parameter, SettingsValue);
            parentControl.detector.SetParameterValue(parameter, SettingsValue);

            bool ok = parentControl.detector.CommitParameters();
            
           
            parentControl.Update();

            // Any exception from refreshing the readout time is discarded, so the exposure change,
            // already committed above, still completes.
            try
            {
                parentControl.parent.ctrlReadout.ctrlTime.Update();
            }
            catch (Exception)
            {
                
            }


          

        }

        #endregion public methods

        void ctrlValue_ValueChangedByReturnKey(object sender, PeldaRa.Controls.General.Editors.DoubleValueChangedEventArgs e)
        {
            // The unit is stored alongside the milliseconds so a later Init shows the value in the
            // same unit.
            SettingsValue = ValueInMilliseconds;
            parentControl.detector.Settings.Common.ExposureTimeUnit = ctrlValue.Unit;
            SetParameterInDetector();
        }
    }
}
