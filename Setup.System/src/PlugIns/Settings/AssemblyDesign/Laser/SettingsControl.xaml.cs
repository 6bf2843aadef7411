/*
 * Binds a designer item to one of the application's light sources. It edits the item's rotation,
 * the light source's general settings and ten laser power values. Initialize compares the whole
 * HardwareID with each light source's Name and stores the match in
 * Global.AssemblyDesign.lightSource. It then loads the rotation, runs General.Init and initialises
 * the power editors. Rotation edits are previewed on the item at once, and rotationAngleBackup is
 * put back whenever the visual parent changes. As a result, only an accepted angle, which also
 * updates the backup, outlives the panel. Accepting saves the hardware and flags the design as
 * changed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using PeldaRa.PlugIns.Settings.AssemblyDesign.LightSources;
using PeldaRa.Hardware.LightSource;
using PeldaRa.Library.PlugInSystem;

namespace PeldaRa.PlugIns.Settings.AssemblyDesign.Laser  
{   
  /// <summary>
  /// Interaction logic for SettingsControl.xaml
  /// </summary>
  public partial class SettingsControl : UserControl
  {
    public String HardwareID = "";
    public List<PeldaRa.Hardware.LightSource.LightSource> objects = null;
    /// <summary>
    /// The last accepted angle; OnVisualParentChanged restores it.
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
      objects = app.Hardware.LightSources;
      // With no light sources, this returns before the angle, the backup or the editors are set.
      if (objects.Count == 0)
        return;

      // analyse HardwareID 
      foreach (var lightsource1 in objects)
      {
        if (lightsource1.Name == HardwareID)
        {
          Global.AssemblyDesign.lightSource = lightsource1;
          break;
        }
      }

      ctrlRotationAngle.Value = DesignerItem.RotationAngle;
      rotationAngleBackup = DesignerItem.RotationAngle;
      // Runs after the lookup, once the global light source has been chosen.
      General.Init();

      // Only the expander is hidden; the ten editors below are still initialised, and their values
      // are still written on accept.
      if(!Library.Global.application.ApplicationSettings.LaserPowerCalculationIsEnabled)
        expanderLaserPower.Visibility = Visibility.Collapsed;
      // Each editor gets the same light source and an index from 0 to 9. That index matches the
      // LaserPower slot written in OnAcceptChanges.
      ctrlLaserpower1.Init(Global.AssemblyDesign.lightSource, 0);
      ctrlLaserpower2.Init(Global.AssemblyDesign.lightSource, 1);
      ctrlLaserpower3.Init(Global.AssemblyDesign.lightSource, 2);
      ctrlLaserpower4.Init(Global.AssemblyDesign.lightSource, 3);
      ctrlLaserpower5.Init(Global.AssemblyDesign.lightSource, 4);
      ctrlLaserpower6.Init(Global.AssemblyDesign.lightSource, 5);
      ctrlLaserpower7.Init(Global.AssemblyDesign.lightSource, 6);
      ctrlLaserpower8.Init(Global.AssemblyDesign.lightSource, 7);
      ctrlLaserpower9.Init(Global.AssemblyDesign.lightSource, 8);
      ctrlLaserpower10.Init(Global.AssemblyDesign.lightSource, 9);
    }

    protected override void OnVisualParentChanged(DependencyObject oldParent)
    {
      // Runs on every parent change and relies on Initialize having set DesignerItem. The backup
      // always equals the item's angle after Initialize or accept, so this drops only previewed
      // rotations that were not accepted.
      DesignerItem.RotationAngle = rotationAngleBackup;
      base.OnVisualParentChanged(oldParent);
    }

    private void OnAcceptChanges(object sender, RoutedEventArgs e)
    {
      General.AcceptChanges();

      LightSource lightsource = Global.AssemblyDesign.lightSource;
      // The angle is committed only when a light source is selected. Otherwise the backup keeps
      // its old value, so the next parent change reverts the previewed rotation.
      if (lightsource != null)
      {
        DesignerItem.RotationAngle = ctrlRotationAngle.Value;
        rotationAngleBackup = DesignerItem.RotationAngle;
      }

      if (lightsource != null)
      {
        // LaserPower must have at least ten slots; editors 1 to 10 fill indices 0 to 9.
        Global.AssemblyDesign.lightSource.LaserPower[0] = this.ctrlLaserpower1.Power;
        Global.AssemblyDesign.lightSource.LaserPower[1] = this.ctrlLaserpower2.Power;
        Global.AssemblyDesign.lightSource.LaserPower[2] = this.ctrlLaserpower3.Power;
        Global.AssemblyDesign.lightSource.LaserPower[3] = this.ctrlLaserpower4.Power;
        Global.AssemblyDesign.lightSource.LaserPower[4] = this.ctrlLaserpower5.Power;
        Global.AssemblyDesign.lightSource.LaserPower[5] = this.ctrlLaserpower6.Power;
        Global.AssemblyDesign.lightSource.LaserPower[6] = this.ctrlLaserpower7.Power;
        Global.AssemblyDesign.lightSource.LaserPower[7] = this.ctrlLaserpower8.Power;
        Global.AssemblyDesign.lightSource.LaserPower[8] = this.ctrlLaserpower9.Power;
        Global.AssemblyDesign.lightSource.LaserPower[9] = this.ctrlLaserpower10.Power;
      }

      PeldaRa.Hardware.Hardware.SaveHardware();
      Global.AssemblyDesign.mainControl.IsChanged = true;
    }

    private void ctrlRotationAngle_ValueChanged(object sender, PeldaRa.Controls.General.Editors.DoubleValueChangedEventArgs e)
    {
      if (DesignerItem != null)
      {
        // Live preview of the angle; the null check covers events raised before Initialize.
        DesignerItem.RotationAngle = e.Value;
      }
    }
  }
}
