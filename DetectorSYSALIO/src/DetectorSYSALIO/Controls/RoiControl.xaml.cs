/*
 * Hosts the four region-of-interest choices and keeps them in step with the detector's stored ROI
 * mode. On load it finds the enclosing SettingsControl. Init, which also needs a camera
 * description, hands that parent to each choice and then initialises each one. When a choice
 * reports being selected, the handler clears the other three only if the stored mode matches that
 * choice.
 */
using System.Windows;
using System.Windows.Controls;

namespace DetectorSYSALIO.Controls
{
    /// <summary>
    /// Interaction logic for RoiControl.xaml
    /// </summary>
    public partial class RoiControl : UserControl
    {
        internal SettingsControl parentControl = null;

        public RoiControl()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(Control_Loaded);
        }

        public void Init()
        {
            if (parentControl == null) return;
            if (parentControl.detector == null) return;
            if (parentControl.detector.camDescription == null) return;
            // The parent is assigned to all four choices before any Init runs, so each one can
            // read the detector while initialising.
            CtrlFullSensor.parentControl = parentControl;
            CtrlFullSensorBinned.parentControl = parentControl;
            CtrlRowsBinned.parentControl = parentControl;
            CtrlCustomRegion.parentControl = parentControl;

            CtrlFullSensor.Init();
            CtrlFullSensorBinned.Init();
            CtrlRowsBinned.Init();
            CtrlCustomRegion.Init();
        }

        public void Exit()
        {
            if (parentControl == null) return;
            if (parentControl.detector == null) return;
        }

        public void SetValues()
        {
            if (parentControl == null) return;
            if (parentControl.detector == null) return;
        }

        private void Control_Loaded(object sender, RoutedEventArgs e)
        {
            parentControl = PeldaRa.Library.Tools.Visuals.SearchUIElement<SettingsControl>(this);
            Init();
        }

        /// <summary>
        /// Exclusivity is enforced only when Settings.ROI.Mode already equals the sender's mode.
        /// For example, selecting Custom while the mode is FullSensor leaves the other choices as
        /// they are. Each choice is matched to the sender by reference, so a sender other than the
        /// four changes nothing.
        /// </summary>
        private void CtrlRadio_OnSelected(object sender, RoutedEventArgs e)
        {
            if (sender == CtrlFullSensor)
            {
                if (parentControl.detector.Settings.ROI.Mode ==  RegionOfInterestMode.FullSensor)
                {
                    CtrlFullSensorBinned.IsSelected = false;
                    CtrlRowsBinned.IsSelected = false;
                    CtrlCustomRegion.IsSelected = false;
                }
            }
            else if (sender == CtrlFullSensorBinned)
            {
                if (parentControl.detector.Settings.ROI.Mode ==  RegionOfInterestMode.FullSensorBinned)
                {
                    CtrlFullSensor.IsSelected = false;
                    CtrlRowsBinned.IsSelected = false;
                    CtrlCustomRegion.IsSelected = false;
                }
            }
            else if (sender == CtrlRowsBinned)
            {
                if (parentControl.detector.Settings.ROI.Mode == RegionOfInterestMode.RowsBinned)
                {
                    CtrlFullSensor.IsSelected = false;
                    CtrlFullSensorBinned.IsSelected = false;
                    CtrlCustomRegion.IsSelected = false;
                }
            }
            else if (sender == CtrlCustomRegion)
            {
                if (parentControl.detector.Settings.ROI.Mode ==  RegionOfInterestMode.Custom)
                {
                    CtrlFullSensor.IsSelected = false;
                    CtrlFullSensorBinned.IsSelected = false;
                    CtrlRowsBinned.IsSelected = false;
                }
            }
        }
    }
}
