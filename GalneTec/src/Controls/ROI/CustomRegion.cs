/*
 * Represents the custom region-of-interest mode: it lists the detector's custom region definitions
 * as ROI child controls, opens a modal selection window to edit them, and sets the settings mode
 * to Custom when its radio is checked. Every member reaches the detector through the parent
 * RegionOfInterest, so Init must run before the edit button or radio handler; Update alone returns
 * early without a parent. After any change it asks the parent to refresh all mode children, and
 * the radio handler raises OnSelected so the parent can uncheck the other modes.
 */
using GalneTec.Raptor.Classes;

namespace GalneTec.Controls.ROI
{
    public partial class CustomRegion : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
    {
        ///<summary>
        /// Global access to the application.
        ///</summary>
        public PeldaRa.Library.PlugInSystem.IApplication Application => PeldaRa.Library.Global.application;

        /// <summary>
        /// Raised with null event data after the Custom mode has been written and the parent
        /// refreshed.
        /// </summary>
        public event System.Windows.RoutedEventHandler OnSelected;

        internal RegionOfInterest parentControl = null;
        internal System.Windows.Size chipSize = new System.Windows.Size();

        public CustomRegion()
        {
            this.InitializeComponent();
        }

        public SettingsRegionOfInterest SettingsValue
        {
            get => this.parentControl.detector.Settings.RegionOfInterest;
            set => this.parentControl.detector.Settings.RegionOfInterest = value;
        }

        public bool IsSelected
        {
            // IsChecked is nullable, so reading Value throws InvalidOperationException if the
            // radio is ever in the indeterminate (null) state.
            get => this.ctrlRadio.IsChecked.Value;
            set => this.ctrlRadio.IsChecked = new bool?(value);
        }

        public void Init(RegionOfInterest parentControl)
        {
            this.parentControl = parentControl;
            this.IsSelected = this.parentControl.detector.Settings.RegionOfInterest.Mode == RegionOfInterestMode.Custom;
            this.chipSize = this.parentControl.detector.Properties.ChipSize;
            this.Update();
        }

        public void Update()
        {
            if (this.parentControl == null)
                return;
            // Clearing first means repeated Update calls rebuild the list rather than append
            // duplicates; each ROI keeps the definition it was built from in Tag.
            this.stackROIs.Children.Clear();
            foreach (PeldaRa.Hardware.Detector.RegionDefinition original in this.parentControl.detector.Settings.RegionOfInterest.CustomRegionOfInterests)
            {
                ROI regionOfInterest = new ROI(original);
                regionOfInterest.Tag = original;
                this.stackROIs.Children.Add(regionOfInterest);
            }
        }

        /// <summary>
        /// Only refreshes the parent's mode children; nothing is sent to the device from here.
        /// </summary>
        public void SetParameterInDetector() => this.parentControl.Update();

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Clicks from any button other than the edit button are ignored.
            if (sender != this.buttonEdit)
                return;
            GalneTec.Windows.WindowRoiSelection windowRoiSelection = new GalneTec.Windows.WindowRoiSelection();
            windowRoiSelection.detector = this.parentControl.detector;
            windowRoiSelection.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            // The cast throws InvalidCastException unless the application object is a Window.
            windowRoiSelection.Owner = (System.Windows.Window)this.Application;
            windowRoiSelection.ShowDialog();
            // The list is rebuilt even when the dialog was closed without saving, and the custom
            // mode is selected after any edit.
            if (windowRoiSelection.isSaved)
                this.SetParameterInDetector();
            this.Update();
            this.IsSelected = true;
        }

        private void ctrlRadio_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // The mode is stored before the parent refresh and before OnSelected, so the refreshed
            // children and the parent's unchecking both see Custom as current.
            this.parentControl.detector.Settings.RegionOfInterest.Mode = RegionOfInterestMode.Custom;
            this.SetParameterInDetector();
            this.OnSelected?.Invoke(this, null);
        }
    }
}
