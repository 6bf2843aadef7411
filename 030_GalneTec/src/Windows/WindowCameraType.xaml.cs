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
            ctrlType.ItemsSource = Enum.GetValues(typeof(MeldaRia.CamType));
            ctrlType.SelectedItem = detector.Properties.CameraType;
        }

        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            detector.Properties.CameraType = (MeldaRia.CamType)ctrlType.SelectedItem;
            detector.device.CameraInfo.CamType = detector.Properties.CameraType;
            Close();
        }
    }
}
