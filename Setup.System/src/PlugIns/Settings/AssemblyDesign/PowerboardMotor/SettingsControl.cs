using System.Windows;
using System.Windows.Controls;
using PeldaRa.Designer;
using PeldaRa.Designer.Objects;

namespace PeldaRa.PlugIns.Settings.AssemblyDesign.PowerboardMotor
{
    /// <summary>
    /// Settings of a power board item placed on the assembly design: the shutter editor for a
    /// shutter, the laser safety editor for a laser safety shutter.
    /// </summary>
    public class SettingsControl : UserControl
    {
        private LaserSafetyShutter laserSafetyShutter = null;

        public void Initialize(DesignerItem designerItem)
        {
            // The cast throws for any other designer item; other types leave Content unchanged.
            PowerBoardMotorObject motorObject = (PowerBoardMotorObject)designerItem;
            switch (motorObject.Type)
            {
                case PowerBoardObjectType.Shutter:
                    PowerboardShutter.SettingsControl shutterControl = new PowerboardShutter.SettingsControl();
                    shutterControl.Initialize(designerItem);
                    // The shutter control takes over the whole content; this control's accept
                    // button is not added.
                    Content = shutterControl;
                    break;
                case PowerBoardObjectType.LaserSafetyShutter:
                    // HardwareID and MotorObject must be set before Init.
                    laserSafetyShutter = new LaserSafetyShutter() { HardwareID = designerItem.HardwareID, MotorObject = motorObject };
                    laserSafetyShutter.Init();
                    Button btnAcceptChanges = new Button() { Content = "Accept changes", HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(4) };
                    btnAcceptChanges.Click += OnAcceptChanges;
                    StackPanel stack = new StackPanel();
                    stack.Children.Add(btnAcceptChanges);
                    stack.Children.Add(laserSafetyShutter);
                    Content = stack;
                    break;
            }
        }

        private void OnAcceptChanges(object sender, RoutedEventArgs e)
        {
            // The button exists only in the laser safety branch, so laserSafetyShutter is set
            // whenever this runs.
            laserSafetyShutter.AcceptChanges();
            Global.AssemblyDesign.mainControl.IsChanged = true;
        }
    }
}
