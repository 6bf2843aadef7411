/*
 * Binds a designer item to one of the application's area detectors and lets the user edit its
 * rotation and the detector's general settings. Initialize finds the detector whose Name equals
 * the item's HardwareID and stores it in Global.AssemblyDesign.detector. It then loads the item's
 * angle and calls General.Init, which reads that global. Edits in the rotation box rotate the item
 * at once. Accepting commits the angle, the general settings and the hardware file, then flags the
 * design as changed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Hardware.Detector;

namespace PeldaRa.PlugIns.Settings.AssemblyDesign.Camera
{
  /// <summary>
  /// Interaction logic for SettingsControl.xaml
  /// </summary>
  public partial class SettingsControl : UserControl
  {
    public String HardwareID = "";
    public List<PeldaRa.Hardware.Detector.DetectorBase> objects = null;
    /// <summary>
    /// Holds the item's angle as of Initialize or the last accept.
    /// </summary>
    public double rotationAngleBackup = 0.0;

    public SettingsControl()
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

      objects = app.Hardware.Detectors;
      if (objects.Count == 0)
        return;

      // analyse HardwareID 
      var hardwareids = HardwareID.Split(';');
      // Only a single-part ID such as "Cam1" is matched. An ID with ';' splits into several parts
      // and skips the lookup. When nothing matches, the global keeps its previous detector.
      if (hardwareids.Length == 1)
      {
        foreach (var detector1 in objects)
        {
          if (detector1.Name == hardwareids[0])
          {
            Global.AssemblyDesign.detector = detector1;
            break;
          }
        }
      }
      ctrlRotationAngle.Value = DesignerItem.RotationAngle;
      rotationAngleBackup = DesignerItem.RotationAngle;
      // Must follow the lookup, because General.Init reads Global.AssemblyDesign.detector.
      General.Init();
    }

    private void OnAcceptChanges(object sender, RoutedEventArgs e)
    {
      // Commits the editor's value, which the ValueChanged handler may already have applied as a
      // preview.
      DesignerItem.RotationAngle = ctrlRotationAngle.Value;
      rotationAngleBackup = DesignerItem.RotationAngle;

      General.AcceptChanges();

      PeldaRa.Hardware.Hardware.SaveHardware();
      Global.AssemblyDesign.mainControl.IsChanged = true;
    }

    protected override void OnVisualParentChanged(DependencyObject oldParent)
    {
      base.OnVisualParentChanged(oldParent);
    }

    private void ctrlRotationAngle_ValueChanged(object sender, PeldaRa.Controls.General.Editors.DoubleValueChangedEventArgs e)
    {
      if (DesignerItem != null)
      {
        // Live preview: each change rotates the item before it is accepted. The null check covers
        // events raised before Initialize has set DesignerItem.
        DesignerItem.RotationAngle = e.Value;
      }
    }
  }
}
