/*
 * Readout page for a detector: Init stores the detector and, if it is open, clears the ctrlMode
 * list; SaveSettings writes nothing back.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Controls.General.Editors;
using PeldaRa.Library;
using PeldaRa.Library.File;

namespace DetectorAndor.Controls
{
    /// <summary>
    /// Interaktionslogik für Readout.xaml
    /// </summary>
    public partial class Readout : UserControl
    {
        public IApplication Application
        {
            get { return PeldaRa.Library.Global.application; }
        }

        /// <summary>
        /// Set by Init even when the detector is closed.
        /// </summary>
        public Detector detector = null;

        public Readout()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        public void Init(Detector detector)
        {
            this.detector = detector;

            if (this.detector == null || !this.detector.IsOpen)
                return;

            // The list is cleared here and not refilled.
            ctrlMode.Items.Clear();

        }

        public void SaveSettings()
        {
            if (detector == null || !detector.IsOpen)
                return;
        }
    }
}
