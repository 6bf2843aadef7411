using System.Windows;
using System.Windows.Controls;
using PeldaRa.Hardware.Spectrometer;

namespace PeldaRa.PlugIns.Settings.AssemblyDesign.Spectrometer
{
    /// <summary>
    /// Filter wheel and shutter built into the spectrometer of the assembly design: whether each is
    /// there, its name, and the filter labels (separated by ';').
    /// </summary>
    public class AdditionalHardware : GroupBox
    {
        private CheckBox ctrlFilterWheelAvailable = new CheckBox() { Content = "Filter wheel", Width = 180 };
        private TextBox ctrlFilterWheelName = new TextBox() { Width = 120 };
        private TextBox ctrlFilterStrings = new TextBox();
        private CheckBox ctrlShutterAvailable = new CheckBox() { Content = "Shutter", Width = 180 };
        private TextBox ctrlShutterName = new TextBox() { Width = 120 };

        public AdditionalHardware()
        {
            Header = "Additional hardware";
            Margin = new Thickness(5);
            StackPanel stack = new StackPanel();
            stack.Children.Add(Global.GetStackPanel(ctrlFilterWheelAvailable, ctrlFilterWheelName));
            stack.Children.Add(Global.GetStackPanel(Global.GetLabel("Filters", 180, double.NaN), ctrlFilterStrings));
            stack.Children.Add(Global.GetStackPanel(ctrlShutterAvailable, ctrlShutterName));
            Content = stack;
        }

        public void Init()
        {
            PeldaRa.Hardware.Spectrometer.Spectrometer spectrometer = Global.AssemblyDesign.spectrometer;
            if (spectrometer == null) return;

            if (spectrometer.FilterWheel != null)
            {
                ctrlFilterWheelAvailable.IsChecked = spectrometer.FilterWheel.State == FilterWheelState.available;
                ctrlFilterWheelName.Text = spectrometer.FilterWheel.Name;
                ctrlFilterStrings.Text = string.Join(";", spectrometer.FilterWheel.FilterStrings);
            }
            if (spectrometer.Shutter != null)
            {
                ctrlShutterAvailable.IsChecked = spectrometer.Shutter.State == ShutterState.available;
                ctrlShutterName.Text = spectrometer.Shutter.Name;
            }
        }

        public void AcceptChanges()
        {
            PeldaRa.Hardware.Spectrometer.Spectrometer spectrometer = Global.AssemblyDesign.spectrometer;
            if (spectrometer == null) return;

            if (spectrometer.FilterWheel != null)
            {
                spectrometer.FilterWheel.State = ctrlFilterWheelAvailable.IsChecked == true ? FilterWheelState.available : FilterWheelState.disabled;
                spectrometer.FilterWheel.Name = ctrlFilterWheelName.Text;
                spectrometer.FilterWheel.FilterStrings = ctrlFilterStrings.Text.Split(';');
            }
            if (spectrometer.Shutter != null)
            {
                spectrometer.Shutter.State = ctrlShutterAvailable.IsChecked == true ? ShutterState.available : ShutterState.disabled;
                spectrometer.Shutter.Name = ctrlShutterName.Text;
            }
        }
    }
}
