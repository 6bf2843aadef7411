/*
 * Shows the name and serial number of Global.AssemblyDesign.singlePointDetector in text boxes;
 * AcceptChanges writes no fields back and only saves the hardware.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Hardware.SinglePointDetector;

namespace PeldaRa.PlugIns.Settings.AssemblyDesign.Camera
{
  /// <summary>
  /// Interaktionslogik für PMT_General.xaml
  /// </summary>
  public partial class PMT_General : UserControl
  {
    public bool isChanged = false;

    public PMT_General()
    {
      InitializeComponent();
    }

    public void Init()
    {
      if (Global.AssemblyDesign.singlePointDetector != null)
      {
        var detector = Global.AssemblyDesign.singlePointDetector;
        // Nothing is filled when no single-point detector is selected, so the boxes keep their
        // earlier text.
        ctrlName.Text = detector.Name;
        ctrlSerialnumber.Text = detector.Serialnumber;
      }
    }

    public void AcceptChanges()
    {
      PeldaRa.Hardware.Hardware.SaveHardware();
    }
  }
}
