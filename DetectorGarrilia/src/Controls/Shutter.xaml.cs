/*
 * Copies the shutter mode selection and the opening and closing delays between the detector's
 * timing settings and this panel's three controls. Init reads the detector values into the
 * controls, and SaveSettings writes them back. Both do nothing unless a detector is set and open.
 */
using System.Windows;
using System.Windows.Controls;

namespace DetectorGarrilia.Controls
{
  /// <summary>
  /// Interaction logic for Shutter.xaml
  /// </summary>
  public partial class Shutter : UserControl
  {
    public new PeldaRa.Library.PlugInSystem.IApplication Application
    {
      get
      {
        return PeldaRa.Library.Global.application;
      }
    }
    public Detector detector = null;

    public Shutter()
    {
      InitializeComponent();
    }

    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
    }

    public void Init(Detector detector)
    {
      this.detector = detector;
      // The detector is stored even when closed, but SaveSettings still writes nothing until it is
      // open.
      if (this.detector == null || detector.IsOpen == false) return;
      ctrlMode.SelectedIndex = this.detector.Settings.Timing.SelectedShutterControlIndex;
      ctrlOpeningDelay.Value = this.detector.Settings.Timing.ShutterOpenTime;
      ctrlClosingDelay.Value = this.detector.Settings.Timing.ShutterCloseTime;
    }

    public void SaveSettings()
    {
      if (detector == null || detector.IsOpen == false) return;
      detector.Settings.Timing.SelectedShutterControlIndex = ctrlMode.SelectedIndex;
      detector.Settings.Timing.ShutterOpenTime = ctrlOpeningDelay.Value;
      detector.Settings.Timing.ShutterCloseTime = ctrlClosingDelay.Value;
    }
  }
}
