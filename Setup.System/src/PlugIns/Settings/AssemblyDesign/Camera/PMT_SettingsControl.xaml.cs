/*
 * Binds a designer item to one of the application's single-point detectors and hosts the
 * PMT_General panel. Initialize finds the detector whose Name equals the item's HardwareID and
 * stores it in Global.AssemblyDesign.singlePointDetector. It then calls General.Init, which reads
 * that global, so the lookup has to come first. Accepting saves the hardware and marks the main
 * designer control as changed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Hardware.SinglePointDetector;


namespace PeldaRa.PlugIns.Settings.AssemblyDesign.Camera
{
  /// <summary>
  /// Interaktionslogik für PMT_SettingsControl.xaml
  /// </summary>
  public partial class PMT_SettingsControl : UserControl
  {
    public String HardwareID = "";
    public List<PeldaRa.Hardware.SinglePointDetector.SinglePointDetector> objects = null;

    public PMT_SettingsControl()
    {
      InitializeComponent();
    }

    private Designer.DesignerItem DesignerItem = null;

    public void Initialize(Designer.DesignerItem designerItem)
    {
      DesignerItem = designerItem;
      HardwareID = designerItem.HardwareID;
      var app = Global.application;
      if (stack.Children.Count > 1)
      {
        RemoveLogicalChild(stack.Children[1]);
      }

      objects = app.Hardware.SinglePointDetectors;
      // With no detectors, this returns before General.Init, so the panel keeps whatever it showed
      // before.
      if (objects.Count == 0)
        return;

      // analyse HardwareID 
      var hardwareids = HardwareID.Split(';');
      // Only a single-part ID is looked up. For example, "PMT1" selects the detector named "PMT1",
      // while "A;B" splits into two parts and nothing is looked up. When nothing matches, the
      // global keeps its previous detector.
      if (hardwareids.Length == 1)
      {
        foreach (var singlePointDetector1 in objects)
        {
          if (singlePointDetector1.Name == hardwareids[0])
          {
            Global.AssemblyDesign.singlePointDetector = singlePointDetector1;
            break;
          }
        }
      }

      General.Init();
    }

    private void OnAcceptChanges(object sender, RoutedEventArgs e)
    {
      General.AcceptChanges();

      PeldaRa.Hardware.Hardware.SaveHardware();
      // Flags the assembly design as modified.
      Global.AssemblyDesign.mainControl.IsChanged = true;
    }
  }
}
