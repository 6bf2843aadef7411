/*
 * Edits the global light source's fixed-wavelength and change flags and its wavelengths, and shows
 * its name and serial number. Init copies the light source into the controls and then runs
 * OnFixedWavelengthClicked, which shows either the single-value panel or the list panel and fills
 * the visible one from the stored wavelengths. The add and remove handlers edit only the on-screen
 * list. AcceptChanges writes the flags and the visible mode's wavelengths back to the light
 * source, sets isChanged and then saves the hardware.
 */
using System.Windows;

namespace PeldaRa.PlugIns.Settings.AssemblyDesign.LightSources {
    /// <summary>
    /// Interaction logic for General.xaml
    /// </summary>
    public partial class General : System.Windows.Controls.UserControl {
        /// <summary>
        /// Set to true only by AcceptChanges, and only when a light source exists; nothing here
        /// resets it.
        /// </summary>
        public bool isChanged = false;

        public General() {
            this.InitializeComponent();
        }

        public void Init() {
            if (Global.AssemblyDesign.lightSource != null) {
                var light = Global.AssemblyDesign.lightSource;
                ctrlName.Text = light.Name;
                ctrlSerialnumber.Text = light.Serialnumber;
                ctrlFixedWavelength.IsChecked = light.FixedWavelength;
                ctrlCanChange.IsChecked = light.CanChange;
            }

            // Called with null arguments so the panels match the checkbox even without a light
            // source; the handler returns before loading values when the light source is null.
            OnFixedWavelengthClicked(null, null);
        }

        public void AcceptChanges() {
            var light = Global.AssemblyDesign.lightSource;

            if (light != null) {
                // Only the counts are compared, so a warning appears when rows are added or
                // removed, but not when values change and the count stays the same.
                if (light.Wavelengths.Count == ctrlValues.Items.Count) {
                } else {
                    Global.application.UserInterface.AddMessage(System.Drawing.SystemIcons.Exclamation,"The wavelengths are changed. Please check detectors in SystemSettings","","AssemblyDesign");
                }

                light.FixedWavelength = ctrlFixedWavelength.IsChecked.Value;
                light.CanChange = ctrlCanChange.IsChecked.Value;
                // The list is rebuilt from the visible mode only: with fixed checked, stored
                // wavelengths 532 and 785 become just the single box's value.
                light.Wavelengths.Clear();

                if (ctrlFixedWavelength.IsChecked.Value) {
                    light.Wavelengths.Add(ctrlValue.Value);
                } else {
                    foreach (Controls.General.Editors.DoubleEditBox TB in ctrlValues.Items) {
                        light.Wavelengths.Add(TB.Value);
                    }
                }

                isChanged = true;
            }

            // The hardware is saved even when there is no light source to update.
            Hardware.Hardware.SaveHardware();
        }

        void OnFixedWavelengthClicked(object sender, RoutedEventArgs e) {
            if (ctrlFixedWavelength.IsChecked.Value) {
                stackFixed.Visibility = Visibility.Visible;
                stackNonFixed.Visibility = Visibility.Collapsed;
            } else {
                stackNonFixed.Visibility = Visibility.Visible;
                stackFixed.Visibility = Visibility.Collapsed;
            }

            var light = Global.AssemblyDesign.lightSource;

            if (light == null) {
                return;
            }

            // Values are reloaded from the stored wavelengths, not from unsaved edits, so toggling
            // the checkbox drops rows added since the last accept. In fixed mode the first stored
            // wavelength is shown; if none is stored, the box keeps its current value.
            if (ctrlFixedWavelength.IsChecked.Value) {
                if (light.Wavelengths.Count > 0) {
                    ctrlValue.Value = light.Wavelengths[0];
                }
            } else {
                ctrlValues.Items.Clear();

                foreach (var wl in light.Wavelengths) {
                    Controls.General.Editors.DoubleEditBox TB = new Controls.General.Editors.DoubleEditBox();
                    TB.Value = wl;
                    TB.Width = 120;
                    ctrlValues.Items.Add(TB);
                }
            }
        }

        void OnAddWavelength(object sender, RoutedEventArgs e) {
            Controls.General.Editors.DoubleEditBox TB = new Controls.General.Editors.DoubleEditBox();
            TB.Width = 120;
            // Items.Add returns the new row's index, so the new box becomes the selected row.
            ctrlValues.SelectedIndex = ctrlValues.Items.Add(TB);
            TB.Focus();
        }

        void OnRemoveWavelength(object sender, RoutedEventArgs e) {
            if (ctrlValues.SelectedItems.Count > 0) {
                // Reselecting the old index picks the row that moved up into it. When that leaves
                // no selection, for example after the last of three rows (index 2) is removed, the
                // new last row is chosen instead.
                int i = ctrlValues.SelectedIndex;
                ctrlValues.Items.Remove(ctrlValues.SelectedItem);
                ctrlValues.SelectedIndex = i;

                if (ctrlValues.SelectedIndex == -1) {
                    if (ctrlValues.Items.Count > 0)
                        ctrlValues.SelectedIndex = ctrlValues.Items.Count - 1;
                }
            }
        }
    }
}
