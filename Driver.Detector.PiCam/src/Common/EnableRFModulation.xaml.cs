/*
 * Check box that turns the camera's RF modulation on or off and keeps the choice in the detector's
 * common settings. Init, after the camera is opened, shows the stored choice, writes it to the
 * camera and sets visibility. A click stores and commits the new state and refreshes the parent
 * panel. It then re-initializes the gating control of the panel's own parent, so gating is rebuilt
 * after the camera has the new modulation state.
 */
using static DetectorPiCam.PiCam;
using System.Windows;
using System.Windows.Controls;

namespace DetectorPiCam.Controls.Common
{
    /// <summary>
    /// Interaction logic for EnableRFModulation.xaml
    /// </summary>
    public partial class EnableRFModulation : UserControl
    {
        #region private data
        internal CommonAcquisitionSettings parentControl = null;
        internal PicamParameter parameter = PicamParameter.PicamParameter_EnableModulation;
        #endregion private data

        public EnableRFModulation()
        {
            InitializeComponent();
        }

        #region public properties
        public bool SettingsIsEnabled
        {
            get { return parentControl.detector.Settings.Common.EnableRFModulation; }
            set { parentControl.detector.Settings.Common.EnableRFModulation = value; }
        }

        public bool IsChecked
        {
            // Requires the check box to hold true or false; reading Value of a null IsChecked
            // throws InvalidOperationException.
            get { return ctrlCheckBox.IsChecked.Value; }
            set { ctrlCheckBox.IsChecked = value; }
        }
        #endregion public properties

        #region public methods
        /// <summary>
        /// Initialize the check box. 
        /// Notice: It is assumed that parentControl.detector.InitPICam() has been run
        /// </summary>
        public void Init(CommonAcquisitionSettings parentControl)
        {
            this.parentControl = parentControl;
            this.Visibility = Visibility.Collapsed;

            if (PiCam.DoesParameterExist(parentControl.detector.handle, parameter))
            {
                // The stored choice is shown and written without consulting the camera default;
                // SetDefault is the path that reads the default.
                ctrlCheckBox.IsChecked = SettingsIsEnabled;
                SetParameter1InDetector();
            }

            // Runs whether or not the parameter exists, so visibility is settled here.
            Update();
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
        void ctrlCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            SettingsIsEnabled = ctrlCheckBox.IsChecked.Value;
            SetParameter1InDetector();
           
            // Gating is re-initialized only after the commit and the parent refresh. Init and
            // SetDefault never trigger this rebuild; only a user click does.
            parentControl.parent.ctrlGating.Init(parentControl.detector, parentControl.parent);
        }
        public void SetDefault()
        {
            // A camera default of 1 means enabled and any other number disabled. A missing default
            // keeps the stored choice, and nothing is committed here.
            int? defaultValue = PiCam.GetParameterIntegerDefaultValue(parentControl.detector.handle, parameter);
            if (defaultValue != null)
                SettingsIsEnabled = defaultValue.Value == 1;

            ctrlCheckBox.IsChecked = SettingsIsEnabled;

            Update();
        }
        public void SetParameter1InDetector()
        {
            // The commit happens immediately, so each click reaches the camera before the parent
            // panel refreshes.
            parentControl.detector.SetParameterValue(parameter, SettingsIsEnabled);
            bool ok = parentControl.detector.CommitParameters();
            parentControl.Update();
        }

        #endregion public methods


    }
}
