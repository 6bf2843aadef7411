/*
 * Edits a Detector's DetectorSettings through WPF controls. Init binds the control to one
 * detector, fills the channel list from the device's analog input channels and copies the stored
 * settings into the controls. Changing the signal type swaps which stored limits the min/max boxes
 * show. Exit, also reached through SaveSettings, writes the controls back and persists them with
 * the detector's own SaveSettings. Init must run first, because the methods that touch settings
 * return early while no detector is bound.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using PeldaRa.Document;
using PeldaRa.Hardware.Detector;
using PeldaRa.Library;

namespace Driver.Detector.NI_USB6002
{
    /// <summary>
    ///     Interaction logic for SettingsControl.xaml
    /// </summary>
    public partial class SettingsControl : SettingsUIBase
    {
        #region Members
        Detector detector = null;
        private Document document = null;
        private bool isAcquisitionActive = false;
        #endregion

        public SettingsControl()
        {
            this.InitializeComponent();
            this.Loaded += this.SettingsControl_Loaded;
        }

        private void SettingsControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= SettingsControl_Loaded;
         }

		public override bool IsAcquisitionActive
		{
            get { return this.isAcquisitionActive; }
            set
            {
                this.isAcquisitionActive = value;
                // Invoking an empty action at ApplicationIdle priority makes the caller wait until
                // the dispatcher has handled queued work of higher priority, such as pending
                // layout and rendering.
                this.Dispatcher.Invoke(() => { }, DispatcherPriority.ApplicationIdle);
			}
		}

        /// <summary>
        /// Init control with detector. Call this method once at program start.
        /// </summary>
        /// <param name="detector"></param>
        /// <returns></returns>
        public override bool Init(DetectorBase detector)
        {
            // A null argument gives false; an argument of any other type fails in the cast with an
            // exception instead.
            this.detector = (Detector)detector;
            if(this.detector == null)
                return false;

            {
                // Items are added in device order, so a selected index matches the index
                // SetupAcquisition uses in AIPhysicalChannels.
                string[] chanNames = this.detector.device.AIPhysicalChannels;
                this.ctrlInputChannel.Items.Clear();
                foreach(string name in chanNames)
                {
                    this.ctrlInputChannel.Items.Add(name);
                }
                if(this.ctrlInputChannel.Items.Count > 0)
                    this.ctrlInputChannel.SelectedIndex = 0;
            }

            // Setting SelectedIndex can raise ctrlInputSignal_SelectionChanged; since detector is
            // already bound, the handler writes the same index back and refreshes the limits.
            this.ctrlInputSignal.SelectedIndex = this.detector.Settings.InputSignalIndex;
            this.ctrlInputChannel.SelectedIndex = this.detector.Settings.InputChannelIndex;
            this.ctrlShuntResistor.Value = this.detector.Settings.CurrentShuntResistor;
            this.UpdateMinMaxValues();
            return true;
        }

        /// <summary>
        /// Not used via settings window => auto-update instead
        /// </summary>
        public override void Exit()
        {
            if(this.detector == null)
                return;

            // Only the limits of the active signal type are written. With index 1, the boxes go to
            // CurrentMinimumValue and CurrentMaximumValue, and the voltage limits stay as stored.
            detector.Settings.InputSignalIndex = ctrlInputSignal.SelectedIndex;
            detector.Settings.InputChannelIndex = ctrlInputChannel.SelectedIndex;
            switch(detector.Settings.InputSignalIndex)
            {
                case 0:
                    detector.Settings.VoltageMinimumValue = ctrlChMin.Value;
                    detector.Settings.VoltageMaximumValue = ctrlChMax.Value;
                    break;
                case 1:
                    detector.Settings.CurrentMinimumValue = ctrlChMin.Value;
                    detector.Settings.CurrentMaximumValue = ctrlChMax.Value;
                    break;
            }
            detector.Settings.CurrentShuntResistor = ctrlShuntResistor.Value;
            // Detector.SaveSettings writes nothing while the detector is not open, so edits made
            // then remain only in memory.
            this.detector.SaveSettings();

        }

        /// <summary>
        /// This routine is called to save the settings to disk
        /// </summary>
        public override void SaveSettings()
        {
            // only save info if it has been initialized earlier with Init()
            if(this.detector == null)
                return;

            this.Exit();
        }

        /// <summary>
        /// Update minimum / maximum values
        /// </summary>
        private void UpdateMinMaxValues()
        {
            if(this.detector == null)
                return;

            switch(this.detector.Settings.InputSignalIndex)
            {
                case 0: // voltage
                    this.ctrlChMin.Value = this.detector.Settings.VoltageMinimumValue;
                    this.ctrlChMax.Value = this.detector.Settings.VoltageMaximumValue;
                    this.groupCurrentSettings.Visibility = Visibility.Collapsed;
                    break;
                case 1: // current
                    this.ctrlChMin.Value = this.detector.Settings.CurrentMinimumValue;
                    this.ctrlChMax.Value = this.detector.Settings.CurrentMaximumValue;
                    this.groupCurrentSettings.Visibility = Visibility.Visible;
                    break;
            }

        }

        #region Event Handler
        private void ctrlInputSignal_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if(this.detector == null)
                return;

            // The min/max boxes are reloaded from the stored limits of the newly chosen type,
            // replacing any unsaved values typed into them.
            this.detector.Settings.InputSignalIndex = ctrlInputSignal.SelectedIndex;
            this.UpdateMinMaxValues();
        }
        #endregion
    }
}
