/*
 * Edits two sync-master trigger output parameters: an on/off flag shown as a check box and a
 * floating-point delay shown as a numeric editor. Both are kept in the detector's trigger
 * settings, and each is written to the camera by its own set-and-commit method. Init loads each
 * existing parameter into its editor and writes it, filling an unset delay of -1 from the camera's
 * default. Update then shows each row only when the camera marks its parameter relevant.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Controls.General.Editors;

namespace DetectorPiCam.Controls.TriggerOut
{
    /// <summary>
    /// Interaction logic for TriggerOutSyncMASTER.xaml
    /// </summary>
    public partial class TriggerOutSyncMASTER : UserControl
    {
        public TriggerOutSyncMASTER()
        {
            InitializeComponent();
        }




        #region Member variables

        internal Trigger parentControl = null;        
        /// <summary>
        /// Flag parameter, written by SetParameter1InDetector.
        /// </summary>
        internal PiCam.PicamParameter parameterSyncMasterEnabled = PiCam.PicamParameter.PicamParameter_EnableSyncMaster;
        /// <summary>
        /// Delay parameter, written by SetParameter2InDetector.
        /// </summary>
        internal PiCam.PicamParameter parameterSyncMasterDelay = PiCam.PicamParameter.PicamParameter_SyncMaster2Delay;

        #endregion




        #region Main methods

        /// <summary>
        /// Stored flag; the check box is loaded from it and the camera is written from it.
        /// </summary>
        public bool SettingsSyncMasterEnabled
        {
            get
            {
                return parentControl.detector.Settings.Trigger.TriggerEnableSyncMaster;
            }
            set
            {
                parentControl.detector.Settings.Trigger.TriggerEnableSyncMaster = value;
            }
        }

        /// <summary>
        /// Stored delay; -1 means unset.
        /// </summary>
        public double SettingsSyncMasterDelay
        {
            get
            {
                return parentControl.detector.Settings.Trigger.TriggerOutSyncMasterDelay;
            }
            set
            {
                parentControl.detector.Settings.Trigger.TriggerOutSyncMasterDelay = value;
            }
        }

        /// <summary>
        /// These go straight to the editors and leave the stored settings untouched.
        /// </summary>
        public double ValueSyncMasterDelay { get { return ctrlValue.Value; } set { ctrlValue.Value = value; } }
        public bool IsSyncMasterEnabled { get { return ctrlCheckBox.IsChecked.Value; } set { ctrlCheckBox.IsChecked = value; } }

        public void Init(Trigger parentControl)
        {
            this.parentControl = parentControl;

            // Both rows start hidden, and only the Update call at the end of Init can show them.
            stackSyncMasterEnabled.Visibility = Visibility.Collapsed;
            stackSyncMasterDelay.Visibility = Visibility.Collapsed;

            if (PiCam.DoesParameterExist(parentControl.detector.handle, parameterSyncMasterEnabled))
            {
                // The stored flag is written to the camera explicitly after loading the box, so
                // the camera matches settings even when the check state did not change.
                ctrlCheckBox.IsChecked = SettingsSyncMasterEnabled;
                SetParameter1InDetector();
            }

            if (PiCam.DoesParameterExist(parentControl.detector.handle, parameterSyncMasterDelay))
            {
                // An unset delay takes the camera's floating-point default; without one it stays
                // -1 and is still written below.
                if (SettingsSyncMasterDelay == -1)
                {
                    double? value = PiCam.GetParameterFloatingPointDefaultValue(parentControl.detector.handle, parameterSyncMasterDelay);
                    if (value.HasValue) SettingsSyncMasterDelay = value.Value;
                }
                ctrlValue.Value = SettingsSyncMasterDelay;
                SetParameter2InDetector();
            }

            // Runs after both commits, so row visibility reflects the camera's relevance for the
            // values just written.
            Update();
        }

        public void Update()
        {
            if (parentControl == null) return;
            stackSyncMasterEnabled.Visibility = PiCam.IsParameterRelevant(parentControl.detector.handle, parameterSyncMasterEnabled) ? Visibility.Visible : Visibility.Collapsed;
            stackSyncMasterDelay.Visibility = PiCam.IsParameterRelevant(parentControl.detector.handle, parameterSyncMasterDelay) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Writes and commits the flag on its own, so the camera gets the flag even when the delay
        /// parameter is missing.
        /// </summary>
        public void SetParameter1InDetector()
        {
            parentControl.detector.SetParameterValue(parameterSyncMasterEnabled, SettingsSyncMasterEnabled);
            bool success = parentControl.detector.CommitParameters();
            parentControl.Update();
        }

        /// <summary>
        /// Sends the stored delay, not the editor value, so settings must be updated first.
        /// </summary>
        public void SetParameter2InDetector()
        {
            parentControl.detector.SetParameterValue(parameterSyncMasterDelay, SettingsSyncMasterDelay);
            bool success = parentControl.detector.CommitParameters();
            parentControl.Update();
        }

        #endregion




        /// <summary>
        /// Stores the box's actual state instead of assuming it is checked, then writes it.
        /// </summary>
        private void ctrlCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            SettingsSyncMasterEnabled = ctrlCheckBox.IsChecked.Value;
            SetParameter1InDetector();
        }

        /// <summary>
        /// Copies the editor into settings before writing, because SetParameter2InDetector reads
        /// from settings.
        /// </summary>
        private void ctrlValue_ValueChangedByReturnKey(object sender, PeldaRa.Controls.General.Editors.DoubleValueChangedEventArgs e)
        {
            SettingsSyncMasterDelay = ctrlValue.Value;
            SetParameter2InDetector();
        }
    }
}
