/*
 * Binds a gain selector list to Settings.ADC.GainIndex of the parent AnalogToDigitalConversion
 * control's detector. Init must run before any selection change, because the property accessors
 * and the change handler dereference parentControl.
 */
using System.Windows;
using System.Windows.Controls;
using GalneTec.Ninox.Controls.ADC;

namespace GalneTec.Ninox.Controls.ADC
{
    public partial class AnalogGain : UserControl
    {
        #region Init
        public AnalogGain()
		{
			this.InitializeComponent();
        }
        #endregion

        #region helper
        internal AnalogToDigitalConversion parentControl = null;
        public int SettingsValueGainIndex
        {
            get { return parentControl.detector.Settings.ADC.GainIndex; }
            set { parentControl.detector.Settings.ADC.GainIndex = value; }
        }
        public int SelectedValue
        {
            get { return ctrlMode.SelectedIndex; }
            set { ctrlMode.SelectedIndex = value; }
        }
        #endregion
        
        #region Methods
        public void Init(AnalogToDigitalConversion parentControl)
        { 
            this.parentControl = parentControl;

            // Setting SelectedIndex can raise SelectionChanged, which writes the same index back
            // and calls parentControl.Update. parentControl is assigned just above, so the handler
            // finds it set.
            ctrlMode.SelectedIndex = SettingsValueGainIndex;
            Update();
        }
        public void Update()
        {
            if (parentControl == null)
                return;
            
        }
        #endregion

        private void ctrlMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SettingsValueGainIndex = ctrlMode.SelectedIndex;

            // Notifies the parent after the gain index has been stored.
            parentControl.Update();
        }
    }
}
