/*
 * Binds one flag, UseHardwareBinning in the detector's region-of-interest settings, to a
 * hardware/software pair of radio buttons. Init copies the flag into the radios and SaveSettings
 * copies the hardware radio's state back, each only while the detector is open; RegionOfInterest
 * calls SaveSettings when its advanced popup closes.
 */
using System.Windows;

namespace GalneTec.Controls
{
    public partial class RegionOfInterestAdvanced : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
    {
        ///<summary>
        /// Global access to the application.
        ///</summary>
        public PeldaRa.Library.PlugInSystem.IApplication Application => PeldaRa.Library.Global.application;

        public GalneTec.Raptor.Detector detector = null;
        public GalneTec.Controls.Settings parent = null;

        public RegionOfInterestAdvanced()
        {
            this.InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        public void Init(GalneTec.Raptor.Detector detector, GalneTec.Controls.Settings parentControl)
        {
            this.parent = parentControl;
            this.detector = detector;
            if (this.detector == null || !this.detector.IsOpen)
                return;
            if (this.detector.Settings.RegionOfInterest.UseHardwareBinning)
                this.radioHardware.IsChecked = new bool?(true);
            else
                this.radioSoftware.IsChecked = new bool?(true);
        }

        public void SaveSettings()
        {
            if (this.detector == null || !this.detector.IsOpen)
                return;
            // Only the hardware radio is read: unchecked means software binning. Value throws if
            // IsChecked is null.
            this.detector.Settings.RegionOfInterest.UseHardwareBinning = this.radioHardware.IsChecked.Value;
        }
    }
}
