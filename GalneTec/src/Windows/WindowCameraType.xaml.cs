using System;
using System.Windows;

namespace GalneTec.Windows
{
    /// <summary>
    /// Asks the type of a found camera: the chosen type is stored in the detector's properties and
    /// sets the device's chip geometry.
    /// </summary>
    public partial class WindowCameraType : Window
    {
        private readonly Raptor.Detector detector;

        public WindowCameraType(Raptor.Detector detector)
        {
            InitializeComponent();
            this.detector = detector;
            labelName.Text = detector.Name;
            // The types whose chip geometry CamInfo sets up.
            ctrlType.ItemsSource = new[] { MeldaRia.CamType.OE, MeldaRia.CamType.TOU, MeldaRia.CamType.BOA };
            ctrlType.SelectedItem = detector.Properties.CameraType;
        }

        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            if (ctrlType.SelectedItem == null)
                return;
            detector.Properties.CameraType = (MeldaRia.CamType)ctrlType.SelectedItem;
            detector.device.CameraInfo.CamType = detector.Properties.CameraType;
            Close();
        }
    }
}
