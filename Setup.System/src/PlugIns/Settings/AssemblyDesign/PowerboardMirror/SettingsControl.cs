using System.Windows;
using System.Windows.Controls;
using PeldaRa.Designer;

namespace PeldaRa.PlugIns.Settings.AssemblyDesign.PowerboardMirror
{
    /// <summary>
    /// Settings of a power board mirror placed on the assembly design: whether its output is
    /// inverted, kept in the mirror's settings file.
    /// </summary>
    public class SettingsControl : UserControl
    {
        private BRARARIO.Hardware.PowerBoard.Devices.Mirror mirror = null;
        private CheckBox ctrlInvertOutput = new CheckBox() { Content = "Invert output", Margin = new Thickness(4) };

        public SettingsControl()
        {
            Button btnAcceptChanges = new Button() { Content = "Accept changes", HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(4) };
            btnAcceptChanges.Click += OnAcceptChanges;
            StackPanel stack = new StackPanel();
            stack.Children.Add(btnAcceptChanges);
            stack.Children.Add(ctrlInvertOutput);
            Content = stack;
        }

        public void Initialize(DesignerItem designerItem)
        {
            // With no matching mirror the checkbox stays unset and Accept does nothing.
            mirror = Global.Hardware.PowerBoards.GetMirrorByCompleteID(designerItem.HardwareID);
            if (mirror == null) return;
            // The file is read first, so the checkbox shows the stored value.
            mirror.LoadSettingsFromFile();
            ctrlInvertOutput.IsChecked = mirror.Settings.InvertOutput;
        }

        private void OnAcceptChanges(object sender, RoutedEventArgs e)
        {
            if (mirror == null) return;
            mirror.Settings.InvertOutput = ctrlInvertOutput.IsChecked == true;
            // Kept in the mirror's own settings file; SaveHardware is not called here.
            mirror.WriteSettingsToFile();
            Global.AssemblyDesign.mainControl.IsChanged = true;
        }
    }
}
