/*
 * Presents the region-of-interest choice for a detector handed in by the parent Settings control:
 * four mode child controls and an advanced binning panel. Init stores the detector and parent, and
 * only when the detector is open passes itself to each mode child, hands the detector and parent
 * to the advanced panel, then refreshes the mode children. When a mode child raises its selection
 * event, the handler unchecks the other three so a single mode shows as chosen. Closing the
 * advanced popup writes its binning choice into the detector settings.
 */
using GalneTec.Raptor.Classes;
using System.Windows;

namespace GalneTec.Controls
{
    public partial class RegionOfInterest : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
    {
        ///<summary>
        /// Global access to the application.
        ///</summary>
        public PeldaRa.Library.PlugInSystem.IApplication Application => PeldaRa.Library.Global.application;

        /// <summary>
        /// Shared with the mode children, which read the detector and its settings through their
        /// parent reference to this control.
        /// </summary>
        public GalneTec.Raptor.Detector detector = null; 
        public GalneTec.Controls.Settings parent = null;        
        private int xMin;
        private int yMin;
        private int xMax;
        private int yMax = 0;

        public RegionOfInterest()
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
            // Children are initialised only after the detector is stored because they reach it
            // through this control; on a closed detector they stay uninitialised, and
            // CustomRegion's Update then returns early since its parent is null.
            this.ctrlFullSensor.Init(this);
            this.ctrlFullSensorBinned.Init(this);
            this.ctrlRowsBinned.Init(this);
            this.ctrlCustom.Init(this);
            this.ctrlAdvanced.Init(this.detector, parent);
            this.Update();
        }

        public void Update()
        {
            this.ctrlFullSensor.Update();
            this.ctrlFullSensorBinned.Update();
            this.ctrlRowsBinned.Update();
            this.ctrlCustom.Update();
        }

        public void SaveSettings()
        {
            if (this.detector == null || !this.detector.IsOpen)
                return;
        }

        /// <summary>
        /// A sender that is none of the four mode controls changes nothing.
        /// </summary>
        private void ctrlRadio_OnSelected(object sender, RoutedEventArgs e)
        {
            if (sender == this.ctrlFullSensor)
            {
                this.ctrlFullSensorBinned.IsSelected = false;
                this.ctrlRowsBinned.IsSelected = false;
                this.ctrlCustom.IsSelected = false;
            }
            else if (sender == this.ctrlFullSensorBinned)
            {
                this.ctrlFullSensor.IsSelected = false;
                this.ctrlRowsBinned.IsSelected = false;
                this.ctrlCustom.IsSelected = false;
            }
            else if (sender == this.ctrlRowsBinned)
            {
                this.ctrlFullSensor.IsSelected = false;
                this.ctrlFullSensorBinned.IsSelected = false;
                this.ctrlCustom.IsSelected = false;
            }
            else if (sender == this.ctrlCustom)
            {
                this.ctrlFullSensor.IsSelected = false;
                this.ctrlFullSensorBinned.IsSelected = false;
                this.ctrlRowsBinned.IsSelected = false;
            }
        }

        /// <summary>
        /// The binning flag is written only when the popup closes, not on each radio click inside
        /// it.
        /// </summary>
        private void ctrlAdvanced_PopupClosed(object sender, RoutedEventArgs e)
        {
            this.ctrlAdvanced.SaveSettings();
        }
    }
}
