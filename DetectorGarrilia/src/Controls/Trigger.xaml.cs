/*
 * Mirrors one value, the trigger source selection index, between the detector's timing settings
 * and the ctrlSource list. Init loads it and SaveSettings stores it; both return early for a null
 * or closed detector.
 */
using System.Windows;
using System.Windows.Controls;

namespace DetectorGarrilia.Controls
{
  /// <summary>
  /// Interaction logic for Trigger.xaml
  /// </summary>
  public partial class Trigger : UserControl
  {
    public new PeldaRa.Library.PlugInSystem.IApplication Application
    {
      get
      {
        return PeldaRa.Library.Global.application;
      }
    }
    public Detector detector = null;

    public Trigger()
    {
      InitializeComponent();
    }

    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
    }

    public void Init(Detector detector)
    {
      this.detector = detector;
      if (this.detector == null || detector.IsOpen == false) return;
      ctrlSource.SelectedIndex = this.detector.Settings.Timing.SelectedTriggerModeIndex;
    }

    public void SaveSettings()
    {
      if (detector == null || detector.IsOpen == false) return;
      // A list with no selection writes -1 to the detector.
      detector.Settings.Timing.SelectedTriggerModeIndex = ctrlSource.SelectedIndex;
    }
  }
}
