using System.Windows;
using System.Windows.Controls;

using PeldaRa.Controls.General.Editors;

namespace DetectorPiCam.Controls.TriggerIn
{
    /// <summary>
    /// Interaction logic for TriggerThreshold.xaml
    /// </summary>
    public partial class TriggerThreshold : UserControl
    {
        // Local variable
        internal Trigger parentControl = null;
        internal PiCam.PicamParameter parameter = PiCam.PicamParameter.PicamParameter_TriggerThreshold;
        internal Classes.EnumerationString[] items = null;

        public TriggerThreshold()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Property to get the TriggerThreshold value from the settings. 
        /// </summary>
        public double SettingsValue
        {
            get { return parentControl.detector.Settings.Trigger.TriggerThreshold; }
            set { parentControl.detector.Settings.Trigger.TriggerThreshold = value; }
        }
        /// <summary>
        /// Property to store comb value. Just stores the value
        /// </summary>
        public double Value
        {
            get { return ctrlValue.Value; }
            set { ctrlValue.Value = value; }
        }

        /// <summary>
        /// Initialise 
        /// </summary>
        public void Init(Trigger parentControl)
        {
            this.parentControl = parentControl;
            
            // hide, until we know the parameter is available
            this.Visibility = Visibility.Collapsed; 

            // check if the parameter is available
            if (PiCam.DoesParameterExist(parentControl.detector.handle, parameter))
            {
                // -1 means never set; if the camera has no default, -1 stays and is written below.
                if (SettingsValue == -1) // never updated
                {
                    double? defValue = PiCam.GetParameterFloatingPointDefaultValue(parentControl.detector.handle, parameter);
                    if (defValue != null)
                        SettingsValue = (double)defValue;
                }
                
                ctrlValue.Value = SettingsValue;
                // Writes the stored value to the camera at every Init, so the camera matches the
                // settings before any edit.
                SetParameterInDetector();
            }
        }
        /// <summary>
        /// Update 
        /// </summary>
        public void Update()
        {
            if (parentControl == null) return;
            this.Visibility = PiCam.IsParameterRelevant(parentControl.detector.handle, parameter) ? Visibility.Visible : Visibility.Collapsed;
        }
        /// <summary>
        /// Sets and commits at once; the commit result is not checked, so a rejected value stays in
        /// settings.
        /// </summary>
        public void SetParameterInDetector()
        {
            parentControl.detector.SetParameterValue(parameter, SettingsValue);

            bool ok = parentControl.detector.CommitParameters();

            parentControl.Update();
        }
        /// <summary>
        /// ValueChangedByReturnKey 
        /// </summary>
        private void ctrlValue_ValueChangedByReturnKey(object sender, DoubleValueChangedEventArgs e)
        {
            // Only the Return key commits; typing alone changes neither settings nor camera.
            SettingsValue = ctrlValue.Value;
            SetParameterInDetector();
        }
    }
}
