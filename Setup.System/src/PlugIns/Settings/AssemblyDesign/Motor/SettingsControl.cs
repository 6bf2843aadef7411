using System;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Designer;
using PeldaRa.Designer.Objects;

namespace PeldaRa.PlugIns.Settings.AssemblyDesign.Motor
{
    /// <summary>
    /// Settings of a motor placed on the assembly design: the editor of its motor type.
    /// </summary>
    public class SettingsControl : UserControl
    {
        private Action acceptChanges = null;

        public void Initialize(DesignerItem designerItem)
        {
            StackPanel stack = new StackPanel();
            Button btnAcceptChanges = new Button() { Content = "Accept changes", HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(4) };
            btnAcceptChanges.Click += OnAcceptChanges;
            stack.Children.Add(btnAcceptChanges);

            // The cast throws for any other designer item. Other motor types get only the button,
            // with acceptChanges left null.
            switch (((MotorObject)designerItem).Type)
            {
                case MotorType.FilterWheel:
                    // HardwareID is set in the initializer so Init finds the motor.
                    UserControlFilterWheel filterWheel = new UserControlFilterWheel() { HardwareID = designerItem.HardwareID };
                    filterWheel.Init();
                    stack.Children.Add(filterWheel);
                    acceptChanges = filterWheel.AcceptChanges;
                    break;
                case MotorType.LinearStage:
                case MotorType.LinearStageLong:
                    UserControlLinearStage linearStage = new UserControlLinearStage() { HardwareID = designerItem.HardwareID };
                    linearStage.Init();
                    stack.Children.Add(linearStage);
                    acceptChanges = linearStage.AcceptChanges;
                    break;
                case MotorType.RotaryStage:
                    UserControlRotaryStage rotaryStage = new UserControlRotaryStage() { HardwareID = designerItem.HardwareID };
                    rotaryStage.Init();
                    stack.Children.Add(rotaryStage);
                    acceptChanges = rotaryStage.AcceptChanges;
                    break;
            }
            Content = new ScrollViewer() { Content = stack, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        }

        /// <summary>
        /// The editor's values go into the motor object first, then SaveHardware writes them; the
        /// order matters.
        /// </summary>
        private void OnAcceptChanges(object sender, RoutedEventArgs e)
        {
            if (acceptChanges != null) acceptChanges();
            PeldaRa.Hardware.Hardware.SaveHardware();
            // Marks the design as modified.
            Global.AssemblyDesign.mainControl.IsChanged = true;
        }
    }
}
