/*
 * Edits the trigger frequency of a PiCam detector as a floating-point value inside the Trigger
 * control. Init shows the editor only when the parameter exists, fills a never-set setting (-1)
 * from the camera's default, and pushes the value to the detector straight away. Afterwards,
 * pressing Return in the editor stores the typed value and pushes it again. Each push sets the
 * parameter, commits, and refreshes the parent Trigger control.
 */
using System.Windows;
using System.Windows.Controls;

using PeldaRa.Controls.General.Editors;

namespace DetectorPiCam.Controls.TriggerIn
{
    /// <summary>
    /// Interaction logic for TriggerFrequency.xaml
    /// </summary>
    public partial class TriggerFrequency : UserControl
    {
        internal Trigger parentControl = null;
        internal PiCam.PicamParameter parameter = PiCam.PicamParameter.PicamParameter_TriggerFrequency;
        internal Classes.EnumerationString[] items = null;

        public TriggerFrequency()
        {
            InitializeComponent();
            ctrlValue.LostFocus += CtrlValue_LostFocus;
        }
        /// <summary>
        /// Property to get the TriggerFrequency value from the settings. 
        /// </summary>
        public double SettingsValue
        {
            // The -1 sentinel marks a setting never taken from the camera. If the camera gives no
            // default, it stays -1 and Init still sends it to the detector.
            get { return parentControl.detector.Settings.Trigger.TriggerFrequency; }
            set { parentControl.detector.Settings.Trigger.TriggerFrequency = value; }
        }
        /// <summary>
        /// Property to store value. Just stores the value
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
                if (SettingsValue == -1) // never updated
                {
                    double? defValue = PiCam.GetParameterFloatingPointDefaultValue(parentControl.detector.handle, parameter);
                    if (defValue != null)
                        SettingsValue = (double)defValue;
                }
                
                ctrlValue.Value = SettingsValue;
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
        /// Sends the stored setting, not the editor's current value, so callers must update
        /// SettingsValue first. The set and commit results are not acted on, and the parent refresh
        /// runs either way.
        /// </summary>
        public void SetParameterInDetector()
        {
            bool ok = parentControl.detector.SetParameterValue(parameter, SettingsValue);
            ok = parentControl.detector.CommitParameters();

            parentControl.Update();
        }
        /// <summary>
        /// ValueChangedByReturnKey 
        /// </summary>
        private void ctrlValue_ValueChangedByReturnKey(object sender, DoubleValueChangedEventArgs e)
        {
            // Only the Return key applies an edit; the value shown in the editor is otherwise not
            // copied to the settings or the detector.
            SettingsValue = ctrlValue.Value;
            SetParameterInDetector();
        }

        private void CtrlValue_LostFocus(object sender, RoutedEventArgs e)
        {
        }
    }
}
