using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace PeldaRa.PlugIns.Settings.AssemblyDesign.Spectrometer
{
    /// <summary>
    /// The gratings of the spectrometer of the assembly design: groove density, blaze and turret
    /// of each, edited in place.
    /// </summary>
    public class Gratings : GroupBox
    {
        private DataGrid grid = new DataGrid() { AutoGenerateColumns = false, CanUserAddRows = false, CanUserDeleteRows = false };

        public Gratings()
        {
            Header = "Gratings";
            Margin = new Thickness(5);
            grid.Columns.Add(new DataGridTextColumn() { Header = "Groove density", Binding = new Binding("GrooveDensity") });
            grid.Columns.Add(new DataGridTextColumn() { Header = "Blaze", Binding = new Binding("Blaze") });
            grid.Columns.Add(new DataGridTextColumn() { Header = "Turret", Binding = new Binding("Turret") });
            Content = grid;
        }

        public void Init()
        {
            PeldaRa.Hardware.Spectrometer.Spectrometer spectrometer = Global.AssemblyDesign.spectrometer;
            grid.ItemsSource = spectrometer == null ? null : spectrometer.Gratings;
        }

        /// <summary>
        /// Ends a running cell edit, so its value reaches the grating.
        /// </summary>
        public void AcceptChanges()
        {
            grid.CommitEdit(DataGridEditingUnit.Row, true);
        }
    }
}
