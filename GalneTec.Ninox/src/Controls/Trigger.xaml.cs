/*
 * Groups the trigger settings in a TriggerResponse child that reads and writes the detector's
 * trigger response index. Init stores the detector and the parent, and initialises the child only
 * when the detector exists and is open; otherwise the child keeps a null owner.
 */
using System.Windows;
using System.Windows.Controls;

using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;
using GalneTec.Ninox.Controls.TriggerIn;

namespace GalneTec.Ninox.Controls
{
    /// <summary>
    /// Interaction logic for Trigger.xaml
    /// </summary>
    public partial class Trigger : UserControl
    {
        public IApplication Application
        {
            get { return Global.application; }
        }

        public Detector detector = null;
        public Settings parent = null;

        //**************************************************************************************

        public Trigger()
        {
            InitializeComponent();
        }

        //**************************************************************************************

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        //**************************************************************************************

        public void Init(Detector detector, Settings parentControl)
        {
            parent = parentControl;
            this.detector = detector;

            // Make sure the detector is open.
            if (this.detector == null) return;
            // With a null or closed detector the child is never initialised, so its Update returns
            // early and its SettingsValue must not be used.
            if (!this.detector.IsOpen) return;

            ctrlTriggerResponse.Init(this);
        }

        //**************************************************************************************

        public void Update()
        {
            // Passes the call to the child, whose Update returns early while it has no owner.
            ctrlTriggerResponse.Update();
        }

        //**************************************************************************************

        public void SaveSettings()
        {
            // Make sure the detector is open.
            if (detector == null) return;
            // Nothing is written here; the child stores the trigger response index as soon as the
            // selection changes.
            if (!detector.IsOpen) return;

        }

        //**************************************************************************************
    }
}
