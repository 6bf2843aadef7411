/*
 * Shows the selected area detector from Global.AssemblyDesign.detector in this panel and writes
 * its editable settings back. Init fills the name and serial labels, the startup checkbox and the
 * usage list. AcceptChanges copies the startup flag and usage back to the detector, then saves the
 * hardware.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Hardware.Detector;
using ActiproSoftware.Windows.Controls.Docking;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Hardware.SinglePointDetector;

namespace PeldaRa.PlugIns.Settings.AssemblyDesign.Camera
{
  /// <summary>
  /// Interaktionslogik für General.xaml
  /// </summary>
  public partial class General : UserControl
  {
    public bool isChanged = false;

    public General()
    {
      InitializeComponent();
    }

    public void Init()
    {
      if (Global.AssemblyDesign.detector != null)
      {
        var detector = Global.AssemblyDesign.detector;
        ctrlName.Content = detector.Name;
        ctrlSerialnumber.Content = detector.SerialNumber;
        cbOpenAtStartup.IsChecked = detector.OpenAtStartup;
        // The list index is the numeric value of the usage enum, so the order of the XAML items
        // must match the enum's order.
        ctrlUsage.SelectedIndex = (int)detector.Usage;
      }
    }

    public void AcceptChanges()
    {
      if (Global.AssemblyDesign.detector != null)
      {
        // Reading Value needs the checkbox to hold true or false; an indeterminate (null) state
        // would throw here.
        Global.AssemblyDesign.detector.OpenAtStartup = cbOpenAtStartup.IsChecked.Value;
        Global.AssemblyDesign.detector.Usage = (eDetectorUsage)ctrlUsage.SelectedIndex;
      }
      // The save runs even when no detector is selected.
      PeldaRa.Hardware.Hardware.SaveHardware();
    }
  }
}
