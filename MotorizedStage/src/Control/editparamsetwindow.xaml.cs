/*
 * Edits the list of parameter sets held in the stage's settings object. Init copies the sets,
 * sorted by name, into list box items whose Tag refers to each set object itself. Selecting an
 * item copies its fields into the editor controls, and edits in the controls are written back into
 * that same object by SaveValues, so field changes reach the stage's sets at once. Adding and
 * removing only change the list box; SaveSettings later rebuilds the stage's list from it. Init
 * must run before any handler that uses parentStage.
 */
using System.Windows.Controls;

namespace MotorizedStage.Control
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using PeldaRa.Controls.General.Editors;
    using PeldaRa.Library.Tools;


    /// <summary>
    /// Interaktionslogik für EditParamSetWindow.xaml
    /// </summary>
    public partial class EditParamSetWindow : PeldaRa.Controls.General.Windows.Window
    {
        // Referenz zu Stage
        private Stage parentStage = null;


        /// <summary>
        /// Constructor.
        /// </summary>
        public EditParamSetWindow()
        {
            // Initialize GUI elements.
            this.InitializeComponent();
        }


        /// <summary>
        /// Initialize the window.
        /// </summary>
        public void Init(Stage stage, string selectedItem)
        {
            // Kept for UpdateList, SaveSettings and the file handlers, which all read or replace
            // the stage's settings.
            parentStage = stage;

            // Stays -1 when no set has the requested name; the list was just cleared, so nothing
            // ends up selected.
            int selectedIndex = -1;

            // clear list
            ctrlList.Items.Clear();

            // sort list
            stage.AfcSettings.AdFoConParamSetList = stage.AfcSettings.AdFoConParamSetList.OrderBy(o => o.Name).ToList();

            // refresh list content
            foreach (AdFoConParamSet item in stage.AfcSettings.AdFoConParamSetList)
            {
                // add item and remember new position
                int newPosition = AddItemToListBox(item);

                // calculate the correct item to select
                if (item.Name == selectedItem)
                    selectedIndex = newPosition;
            }

            // set selected item
            if (selectedIndex > -1)
                ctrlList.SelectedIndex = selectedIndex;
        }


        /// <summary>
        /// Rebuilds the list box from the stage's current settings, for example after a file load
        /// has replaced them.
        /// </summary>
        private void UpdateList()
        {
            Init(parentStage, "");
        }


        /// <summary>
        /// Add item to the list box.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private int AddItemToListBox(AdFoConParamSet item)
        {
            // One list box item per set: Content is the shown name, and Tag holds the set object
            // itself, which later handlers read and change.
            ListBoxItem listBoxItem = new ListBoxItem();
            listBoxItem.Content = item.Name;
            listBoxItem.Tag = item;

            // Items.Add returns the new item's index; Init adds in sorted order, so this index
            // matches the set's position in the sorted list.
            return ctrlList.Items.Add(listBoxItem);
        }


        /// <summary>
        /// Copies every editor control into the set behind the selected item; returns without
        /// change when nothing is selected.
        /// </summary>
        private void SaveValues()
        {
            ListBoxItem curEditSet = ctrlList.SelectedItem as ListBoxItem;
            if (curEditSet == null)
                return;
            AdFoConParamSet curEditSetSource = curEditSet.Tag as AdFoConParamSet;

            curEditSetSource.Name = ctrlSettingsName.Text;

            curEditSetSource.LaserPowerPercentValue = (int)ctrlLaserPower.Value;
            // IsChecked is a nullable bool, so this cast throws if the check box is in its
            // indeterminate state.
            curEditSetSource.LaserPowerAutoAdjustEnabled = (bool)ctrlLaserPowerAutoAdjust.IsChecked;
            curEditSetSource.ExposureTime = (int)ctrlITime.Value;
            // Binning is 2 raised to the combo index: index 0 gives 1, 3 gives 8, 5 gives 32, the
            // inverse of the mapping in ctrlList_SelectionChanged.
            curEditSetSource.Binning = (int)Math.Pow(2, CtrlBinningSelection.SelectedIndex);

            curEditSetSource.Complete_Range = ctrlSettingsCompleteRange.Value;
            curEditSetSource.Failure_Range = ctrlSettingsFailureRange.Value;
            curEditSetSource.Reference_Range = ctrlSettingsReferenceRange.Value;
            curEditSetSource.Rough_Focus_Range = ctrlSettingsRoughRange.Value;
            curEditSetSource.Rough_Damping = ctrlSettingsRoughDamping.Value;
            curEditSetSource.Rough_Stepsize_Factor = ctrlSettingsRoughStepSizeFactor.Value;
            curEditSetSource.Rough_MaxTries = ctrlSettingsRoughMaxTrys.Value;

            curEditSetSource.Fine_IsEnabled = (bool)ctrlUseFineScan.IsChecked;
            curEditSetSource.Fine_Focus_Range = ctrlSettingsFineRange.Value;
            curEditSetSource.Fine_Damping = ctrlSettingsFineDamping.Value;
            curEditSetSource.Fine_Stepsize_Factor = ctrlSettingsFineStepSizeFactor.Value;
            curEditSetSource.Fine_MaxTries = ctrlSettingsFineMaxTrys.Value;
        }


        /// <summary>
        /// Replaces the contents of the stage's list with the list box's Tag objects in list box
        /// order, so added sets appear there and removed ones drop out.
        /// </summary>
        private void SaveSettings()
        {
            parentStage.AfcSettings.AdFoConParamSetList.Clear();

            foreach (ListBoxItem item in ctrlList.Items)
            {
                parentStage.AfcSettings.AdFoConParamSetList.Add(item.Tag as AdFoConParamSet);
            }
        }

        
        /// <summary>
        /// One handler serves the Add, Remove and Save buttons, chosen by comparing sender.
        /// </summary>
        private void btn_Click(object sender, RoutedEventArgs e)
        {
            if (sender == btnAdd)
            {
                // The new set takes its values from the editor controls as they currently stand.
                AdFoConParamSet newParamSet = new AdFoConParamSet();

                newParamSet.LaserPowerPercentValue = (int)ctrlLaserPower.Value;
                newParamSet.LaserPowerAutoAdjustEnabled = (bool)ctrlLaserPowerAutoAdjust.IsChecked;
                newParamSet.ExposureTime = (int)ctrlITime.Value;

                ComboBoxItem curBinning = CtrlBinningSelection.SelectedItem as ComboBoxItem;
                // Here binning comes from the selected combo item's text, e.g. "8" parses to 8.
                newParamSet.Binning = Int32.Parse((string)curBinning.Content);

                newParamSet.Complete_Range = ctrlSettingsCompleteRange.Value;
                newParamSet.Failure_Range = ctrlSettingsFailureRange.Value;
                newParamSet.Reference_Range = ctrlSettingsReferenceRange.Value;
                newParamSet.Rough_Focus_Range = ctrlSettingsRoughRange.Value;
                newParamSet.Rough_Damping = ctrlSettingsRoughDamping.Value;
                newParamSet.Rough_Stepsize_Factor = ctrlSettingsRoughStepSizeFactor.Value;
                newParamSet.Rough_MaxTries = ctrlSettingsRoughMaxTrys.Value;

                newParamSet.Fine_IsEnabled = (bool)ctrlUseFineScan.IsChecked;
                newParamSet.Fine_Focus_Range = ctrlSettingsFineRange.Value;
                newParamSet.Fine_Damping = ctrlSettingsFineDamping.Value;
                newParamSet.Fine_Stepsize_Factor = ctrlSettingsFineStepSizeFactor.Value;
                newParamSet.Fine_MaxTries = ctrlSettingsFineMaxTrys.Value;

                // Appended at the end rather than in sorted order; selecting it raises
                // SelectionChanged, which reloads the controls from the new set.
                ctrlList.SelectedIndex = AddItemToListBox(newParamSet);
            }
            else if (sender == btnRemove)
            {
                try
                {
                    // With nothing selected SelectedIndex is -1 and RemoveAt throws; the catch
                    // makes such a click do nothing.
                    ctrlList.Items.RemoveAt(ctrlList.SelectedIndex);
                }
                catch (Exception)
                { }
            }
            else if (sender == btnSave)
            {
                // Commits list box membership to the stage before the window closes.
                SaveSettings();
                Close();
            }
        }


        /// <summary>
        /// Handle selection change in the list box.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ctrlList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any exception while filling the controls is caught and ignored, leaving the controls
            // partly updated.
            try
            {
                int index = ctrlList.SelectedIndex;

                // -1 occurs when the list is cleared or the selected item is removed.
                if (index == -1)
                    return;

                ListBoxItem item = ctrlList.SelectedItem as ListBoxItem;
                AdFoConParamSet sourceParamSet = item.Tag as AdFoConParamSet;

                ctrlSettingsName.Text = sourceParamSet.Name;
                ctrlLaserPower.Value = sourceParamSet.LaserPowerPercentValue;
                ctrlLaserPowerAutoAdjust.IsChecked = sourceParamSet.LaserPowerAutoAdjustEnabled;
                ctrlITime.Value = sourceParamSet.ExposureTime;
                // Maps binning back to the combo index; a value other than 1, 2, 4, 8, 16 or 32
                // leaves the previous selection in place.
                if (sourceParamSet.Binning == 1)
                    CtrlBinningSelection.SelectedIndex = 0;
                else if (sourceParamSet.Binning == 2)
                    CtrlBinningSelection.SelectedIndex = 1;
                else if (sourceParamSet.Binning == 4)
                    CtrlBinningSelection.SelectedIndex = 2;
                else if (sourceParamSet.Binning == 8)
                    CtrlBinningSelection.SelectedIndex = 3;
                else if (sourceParamSet.Binning == 16)
                    CtrlBinningSelection.SelectedIndex = 4;
                else if (sourceParamSet.Binning == 32)
                    CtrlBinningSelection.SelectedIndex = 5;
                ctrlSettingsCompleteRange.Value = sourceParamSet.Complete_Range;
                ctrlSettingsFailureRange.Value = sourceParamSet.Failure_Range;
                ctrlSettingsReferenceRange.Value = sourceParamSet.Reference_Range;
                ctrlSettingsRoughRange.Value = sourceParamSet.Rough_Focus_Range;
                ctrlSettingsRoughDamping.Value = sourceParamSet.Rough_Damping;
                ctrlSettingsRoughStepSizeFactor.Value = sourceParamSet.Rough_Stepsize_Factor;
                ctrlSettingsRoughMaxTrys.Value = sourceParamSet.Rough_MaxTries;

                ctrlUseFineScan.IsChecked = sourceParamSet.Fine_IsEnabled;
                ctrlSettingsFineRange.Value = sourceParamSet.Fine_Focus_Range;
                ctrlSettingsFineDamping.Value = sourceParamSet.Fine_Damping;
                ctrlSettingsFineStepSizeFactor.Value = sourceParamSet.Fine_Stepsize_Factor;
                ctrlSettingsFineMaxTrys.Value = sourceParamSet.Fine_MaxTries;
            }
            catch (Exception)
            { }
        }


        /// <summary>
        /// Handle name changes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ctrlSettingsName_KeyUp(object sender, KeyEventArgs e)
        {
            // Runs on every key release, so the list entry shows the new name at once and all
            // control values are written into the set too.
            ListBoxItem curEditSet = ctrlList.SelectedItem as ListBoxItem;
            if (curEditSet != null)
            {
                curEditSet.Content = ctrlSettingsName.Text;
                SaveValues();
            }
        }


        /// <summary>
        /// Handle return key press in the control.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void integerValueChangedByReturnKey(object sender, IntegerValueChangedEventArgs e)
        {
            // A Return key in an integer editor commits all editor values to the selected set.
            SaveValues();
        }


        /// <summary>
        /// Handle return key press in the control.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void doubleValueChangedByReturnKey(object sender, DoubleValueChangedEventArgs e)
        {
            // Same commit for the floating-point editors.
            SaveValues();
        }


        /// <summary>
        /// Explicit commit of all editor values to the selected set.
        /// </summary>
        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            SaveValues();
        }


        private void btnFile_Click(object sender, RoutedEventArgs e)
        {
            // Opening a file replaces the stage's whole settings object, so list box adds or
            // removes not yet saved are discarded.
            if (sender == btnFileOpen)
            {
                // open dialog to select settings file
                string fileName = FileDialogs.OpenFileDialog("", "*.afcSettings", "AFC-Settings");

                // set filename in box and load settings
                if (!string.IsNullOrEmpty(fileName))
                {
                    // The loaded object replaces the stage's settings, and UpdateList then
                    // rebuilds the list box from it.
                    parentStage.AfcSettings = AdFoConSettings.LoadSettings(fileName);
                    UpdateList();
                }
            }
            else if (sender == btnFileSave)
            {
                // open dialog to select settings file
                string fileName = FileDialogs.SaveFileDialog("", "*.afcSettings", "AFC-Settings");

                // set filename in box and save settings
                if (!string.IsNullOrEmpty(fileName))
                {
                    // SaveSettings runs first so that adds and removes made in the list box are in
                    // the stage's list before it is written.
                    SaveSettings();
                    AdFoConSettings.SaveSettings(parentStage.AfcSettings, fileName);
                }
            }
        }


        /// <summary>
        /// Handle the laser power setting click.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CtrlLaserPower_Click(object sender, RoutedEventArgs e)
        {
            // Clicking the laser power control commits the editor values, including the new power,
            // to the selected set.
            SaveValues();
        }


        /// <summary>
        /// Handle slider value changes to show the percentage on the slider.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ctrlLaserPower_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Shows the slider value truncated to an integer, e.g. 37.8 shows as "37", the same
            // truncation SaveValues stores.
            ctrlLaserPowerText.Text = ((int)ctrlLaserPower.Value).ToString();
        }


        private void ctrlITime_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Same truncated display for the exposure time slider, e.g. 120.6 shows as "120".
            ctrlITimeText.Text = ((int)ctrlITime.Value).ToString();
        }
    }
}
