/*
 * Builds in code a small window that edits the default constraints for newly added curves. The
 * constructor reloads Global.Settings from the file, then builds one row per parameter. Each row's
 * controls write straight into the shared SearchParameter objects, and OK writes the whole
 * settings object back to the file.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Controls.General.Editors;

namespace PeldaRa.Math.CurveFitting
{
    /// <summary>
    /// Edits the constraints that "Add Curve" gives a new curve (Global.Settings.CurveFittingDefaultSearchSettings);
    /// OK saves them.
    /// </summary>
    public class SearchSettingsDialog : Window
    {
        public SearchSettingsDialog()
        {
            // Loading replaces the Global.Settings object, so the settings reference below must be
            // taken after this call; taken before it, the edits would go to the discarded object.
            Global.LoadSettings();
            SearchSettings settings = Global.Settings.CurveFittingDefaultSearchSettings;
            Title = "Curve Search Settings";
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;

            StackPanel panel = new StackPanel { Margin = new Thickness(8) };
            AddRow(panel, "Position", settings.Position, false);
            AddRow(panel, "Height", settings.Height, false);
            AddRow(panel, "Width", settings.Width, true);

            Button ok = new Button { Content = "OK", Width = 80, Margin = new Thickness(2, 8, 2, 2), HorizontalAlignment = HorizontalAlignment.Right, IsDefault = true };
            // The changes are already in memory before OK is pressed. Without OK they are not
            // written to the file, and the next LoadSettings replaces them with the file's
            // content.
            ok.Click += (s, e) => { Global.SaveSettings(); DialogResult = true; };
            panel.Children.Add(ok);
            Content = panel;
        }

        static void AddRow(StackPanel panel, string name, SearchParameter parameter, bool withStartValue)
        {
            StackPanel row = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(2) };
            row.Children.Add(new Label { Content = name, Width = 70 });
            CheckBox isFixed = new CheckBox { Content = "Fixed", IsChecked = parameter.isFixed, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 0, 4, 0) };
            // The Click handler writes the flag rather than a binding, and IsChecked == true turns
            // both the unchecked and the indeterminate state into false.
            isFixed.Click += (s, e) => parameter.isFixed = isFixed.IsChecked == true;
            CheckBox useLimits = new CheckBox { Content = "Limit ±", IsChecked = parameter.useLimits, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 0, 4, 0) };
            useLimits.Click += (s, e) => parameter.useLimits = useLimits.IsChecked == true;
            DoubleEditBox limit = new DoubleEditBox { Value = parameter.LimitValue, Width = 70 };
            limit.ValueChanged += (s, e) => parameter.LimitValue = limit.Value;
            row.Children.Add(isFixed);
            row.Children.Add(useLimits);
            row.Children.Add(limit);
            // Only the width row, the one called with true, gets an editor for the start value.
            if (withStartValue)
            {
                row.Children.Add(new Label { Content = "Start" });
                DoubleEditBox start = new DoubleEditBox { Value = parameter.StartValue, Width = 70 };
                start.ValueChanged += (s, e) => parameter.StartValue = start.Value;
                row.Children.Add(start);
            }
            panel.Children.Add(row);
        }
    }
}
