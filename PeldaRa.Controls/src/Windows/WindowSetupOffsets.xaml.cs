/*
 * A tool window for editing one setup's per-wavelength offsets. Init fills listMain with clones of
 * setup.Offsets sorted by wavelength, and fills the import combo with the other setups that have
 * offsets. Selecting an entry shows up to three stage offset values, and Accept writes them into
 * that entry's cloned Offset. Remove and Remove All change only the list. OK replaces
 * Setup.Offsets with the list's Offset objects in list order and saves all setups. Add New and
 * Import also change Setup.Offsets directly, then rebuild the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

using PeldaRa.Hardware.Setup;
using Setup = PeldaRa.Hardware.Setup;

namespace PeldaRa.Controls.Windows
{
    public partial class WindowSetupOffsets : PeldaRa.Controls.General.Windows.ToolWindow
    {
        /// <summary>
        /// The setup being edited. Init must be called before the buttons are used. OK sets this
        /// field back to null.
        /// </summary>
        public Setup.Setup Setup = null;
        private Setup.Offset[] backup = null;
              
        public WindowSetupOffsets()
        {
            InitializeComponent();

            stackValue1.Visibility = Visibility.Collapsed;
            stackValue2.Visibility = Visibility.Collapsed;
            stackValue3.Visibility = Visibility.Collapsed;
        }

        public void Init(Setup.Setup setup, bool makeBackup = true)
        {
            Setup = setup;

            if (makeBackup)
                backup = (Setup.Offset[])setup.Offsets.ToArray().Clone();

            ctrlComboImport.Items.Clear();
            // The combo lists every other setup in the application setup file that has at least
            // one offset. Each item's Tag is that setup.
            foreach (Setup.Setup s in Library.Global.application.SetupFile.Setups)
            {
                if (s != setup && s.Offsets.Count > 0)
                {                    
                    ComboBoxItem item = new ComboBoxItem() { Content = s.Name, Tag = s };                  
                    ctrlComboImport.Items.Add(item);
                }
            }


            // Sorts the setup's own list in place, not just the display.
            setup.Offsets.Sort(CompareOffsets);

            listMain.Items.Clear();
            if (setup.Offsets != null && setup.Offsets.Count > 0)
            {
                foreach (Setup.Offset o in setup.Offsets)
                {
                    ListBoxItem item = new ListBoxItem();
                    item.Content = o.Wavelength.ToString("#0.000");
                    // Each entry holds a clone, so Accept edits stay out of Setup until OK copies
                    // the list back.
                    item.Tag = Library.Tools.ObjectClone.Clone(o);
                    listMain.Items.Add(item);
                }

                listMain.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Orders offsets by ascending wavelength with exact comparisons. For example, 500.0
        /// against 632.8 gives -1.
        /// </summary>
        private static int CompareOffsets(Setup.Offset x, Setup.Offset y)
        {
            
            if (x.Wavelength == y.Wavelength)
            {
                return 0;
            }
            else if (x.Wavelength > y.Wavelength)
            {
                return 1;
            }
            else
            {
                return -1;
            }
        }

        private void OnAddNew(object sender, RoutedEventArgs e)
        {
            General.Windows.InputWindowDouble wndInput = new General.Windows.InputWindowDouble();
            if (wndInput.ShowDialog() == false)
                return;

            double val = wndInput.Value;

            // Duplicates are checked against Setup.Offsets, with exact equality on the entered
            // value.
            foreach (Setup.Offset o in Setup.Offsets)
            {
                if (o.Wavelength == val)
                {
                    MessageBox.Show("An offset with that wavelength already exists!");
                    return;
                }
            }

            Setup.Offset offset = new Setup.Offset(Setup) { Wavelength = val};
            Setup.Offsets.Add(offset);
            Setup.Offsets.Sort(CompareOffsets);            

            // Rebuilds the list from its own offsets plus a clone of the new one, in wavelength
            // order, and selects the new entry. Removed items stay out and Accept edits are kept.
            List<Setup.Offset> listOffsets = listMain.Items.Cast<ListBoxItem>().Select(listItem => (Setup.Offset)listItem.Tag).ToList();
            listOffsets.Add(Library.Tools.ObjectClone.Clone(offset));
            listOffsets.Sort(CompareOffsets);
            listMain.Items.Clear();
            if (listOffsets.Count > 0)
            {
                int i = 0;
                foreach (Setup.Offset o in listOffsets)
                {
                    ListBoxItem item = new ListBoxItem();
                    item.Content = o.Wavelength.ToString("#0.000");
                    item.Tag = o;
                    int index = listMain.Items.Add(item);

                    // Finds the new entry's index by its wavelength. If none matches, the first
                    // entry is selected.
                    if (o.Wavelength == val)
                        i = index;
                }

                listMain.SelectedIndex = i;
            }
        }

        private void OnRemove(object sender, RoutedEventArgs e)
        {
            // Disables the value editors first, since the selected entry may be removed.
            stackValues.IsEnabled = false;

            if (listMain.SelectedItems.Count == 0)
                return;

            // Copies the selection first, because removing items changes SelectedItems and
            // enumerating it while removing would fail.
            List<object> itemsList = new List<object>();
            foreach (object o in listMain.SelectedItems)
                itemsList.Add(o);

            foreach (object o in itemsList)
                listMain.Items.Remove(o);
        }

        /// <summary>
        /// Clears only the list. Setup.Offsets is emptied only when OK writes the list back.
        /// </summary>
        private void OnRemoveAll(object sender, RoutedEventArgs e)
        {
            listMain.Items.Clear();
        }

        private void listMain_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            stackValues.IsEnabled = false;
            if (listMain.SelectedItems.Count == 0)
                return;

            ListBoxItem item = listMain.SelectedItem as ListBoxItem;
            Offset o = item.Tag as Offset;
            if (o == null)
                return;            

            stackValue1.Visibility = Visibility.Collapsed;
            stackValue2.Visibility = Visibility.Collapsed;
            stackValue3.Visibility = Visibility.Collapsed;

            // Shows one editor for each of the first three stage offsets. For example, an offset
            // with two stage values shows editors 1 and 2 and hides editor 3. Any stage values
            // past the third get no editor.
            if (o.StageOffsets.Length != 0)
            {
                stackValue1.Visibility = Visibility.Visible;
                ctrlStage1Value.Value = o.StageOffsets[0];
            }

            if (o.StageOffsets.Length > 1)
            {
                stackValue2.Visibility = Visibility.Visible;
                ctrlStage2Value.Value = o.StageOffsets[1];
            }

            if (o.StageOffsets.Length > 2)
            {
                stackValue3.Visibility = Visibility.Visible;
                ctrlStage3Value.Value = o.StageOffsets[2];
            }

            stackValues.IsEnabled = true;
        }

        private void OnAcceptChanges(object sender, RoutedEventArgs e)
        {
            // Accept applies only when exactly one entry is selected.
            if (listMain.SelectedItems.Count == 0 || listMain.SelectedItems.Count > 1)
                return;

            ListBoxItem item = listMain.SelectedItem as ListBoxItem;
            Offset o = item.Tag as Offset;
            if (o == null)
                return;

            // Writes back only the stages the offset actually has, into the entry's cloned Offset.
            if (o.StageOffsets.Length != 0)
            {
                o.StageOffsets[0] = ctrlStage1Value.Value;
            }

            if (o.StageOffsets.Length > 1)
            {
                o.StageOffsets[1] = ctrlStage2Value.Value;
            }

            if (o.StageOffsets.Length > 2)
            {
                o.StageOffsets[2] = ctrlStage3Value.Value;
            }
        }

        private void OnOK_Click(object sender, RoutedEventArgs e)
        {
            if (Setup != null)
            {
                // The list becomes the new offset set in its displayed order. Entries removed from
                // the list are dropped here.
                Setup.Offsets.Clear();

                for (int i = 0; i < listMain.Items.Count; i++)
                {
                    ListBoxItem item = listMain.Items[i] as ListBoxItem;
                    Offset o = item.Tag as Offset;

                    Setup.Offsets.Add(o);
                }
            }

            // Runs even when Setup is null.
            PeldaRa.Hardware.Hardware.SaveSetups();

            Setup = null;
            Close();
        }

        private void OnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ToolWindow_Closing(object sender, CancelEventArgs e)
        {
        }

        /// <summary>
        /// Merges the chosen setup's offsets into this one, skipping NaN wavelengths. A matching
        /// wavelength has its stage values replaced by a copy; an unmatched one is added as a new
        /// Offset.
        /// </summary>
        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            if (ctrlComboImport.SelectedItem == null)
                return;

            ComboBoxItem item = ctrlComboImport.SelectedItem as ComboBoxItem;
            if (item != null)
            {
                Setup.Setup setup = item.Tag as Setup.Setup;
                if (setup != null && Setup != null)
                {
                    foreach (Offset offset in setup.Offsets)
                    {
                        if (!double.IsNaN(offset.Wavelength))
                        {
                            // When both setups share a mode and the source's first stage order is
                            // nonzero, the wavelength is rescaled. It is divided by this setup's
                            // first stage order and multiplied by the source's. For example, 600
                            // with orders 2 here and 1 in the source gives 600 / 2 * 1 = 300.
                            double lookupWavelength = (setup.Mode == Setup.Mode && setup.Stages[0].Order != 0) ? offset.Wavelength / Setup.Stages[0].Order * setup.Stages[0].Order : offset.Wavelength;
                            Offset curOffset = GetOffsetByWavelength(Setup.Offsets, lookupWavelength);
                            if (curOffset == null)
                            {
                                double[] offsets = (double[])offset.StageOffsets.Clone();
                                if (setup.Mode == Setup.Mode && setup.Stages[0].Order != 0)
                                    Setup.Offsets.Add(new Offset() { Wavelength = offset.Wavelength / Setup.Stages[0].Order * setup.Stages[0].Order, StageOffsets = offsets });
                                else
                                    Setup.Offsets.Add(new Offset() { Wavelength = offset.Wavelength, StageOffsets = offsets });
                            }
                            else
                            {
                                curOffset.StageOffsets = (double[])offset.StageOffsets.Clone();
                            }
                        }
                    }

                    // Rebuilds the list from Setup.Offsets without replacing the backup. Removals
                    // and Accept edits made only in the list are replaced by the setup's current
                    // offsets.
                    Init(Setup, false);
                }
            }
        }

        /// <summary>
        /// Linear search with exact double equality. Returns the first match, or null when there is
        /// none.
        /// </summary>
        private Offset GetOffsetByWavelength(List<Offset> offsets, double wavelength)
        {
            foreach (Offset offset in offsets)
            {
                if (offset.Wavelength == wavelength)
                    return offset;
            }

            return null;
        }
    }
}
