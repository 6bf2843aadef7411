/*
 * WPF editor for the ZalteNix calibration settings owned by the parent Calibration. Update copies
 * the settings into the controls, and the click and value-change handlers write back into
 * parent.settings and call parent.SaveSettings to persist them. With multiple items enabled, the
 * correction editors act on the item selected in the list; those objects are shared with
 * settings.Items. Adding or removing an item rebuilds settings.Items sorted by wavelength.
 * isInitialized stops the value-change handlers from acting while Update assigns values in code.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using PeldaRa.Library.PlugInSystem;

namespace PeldaRa.Library.Math.Calibration.ZalteNix {

  public partial class SettingsControl : CalibrationUIBase {

    /// <summary>
    /// Must be set before Update or any handler runs; Calibration's constructors do this.
    /// </summary>
    internal Calibration parent;
    /// <summary>
    /// False while Update or Init is writing values into the editors, so the ValueChanged handlers
    /// return instead of saving those values as user edits.
    /// </summary>
    internal bool isInitialized = false;

    /// <summary>
    /// Holds the same FactorItem objects as parent.settings.Items, so a factor changed through the
    /// list reaches the settings without copying.
    /// </summary>
    internal ObservableCollection<FactorItem> MultiItems = new ObservableCollection<FactorItem>();

    public SettingsControl() {
      InitializeComponent();
    }

    public override bool Init(CalibrationBase calibrationBase) {
      isInitialized = false;
      Update();
      isInitialized = true;
      return (true);
    }

    public void Update() {
      isInitialized = false;

      ctrlUseDetectorAngle.IsChecked = parent.settings.UseDetectorAngle;
      ctrlUseAbsForDispersion.IsChecked = parent.settings.UseAbsValueForDispersion;
      ctrlUseMultipleItems.IsChecked = parent.settings.UseMultipleItems;
      ctrlMultipleItemsEditMode.IsChecked = parent.settings.MultiEditMode;

      ctrlCorrectionLeft.Value = parent.settings.FactorLeft;
      ctrlCorrectionRight.Value = parent.settings.FactorRight;

      stackMultipleItems.Visibility = (ctrlUseMultipleItems.IsChecked.Value ? Visibility.Visible : Visibility.Collapsed);
      MultiUpdateList();

      isInitialized = true;
    }

    private void ctrlUseDetectorAngle_Click(object sender, RoutedEventArgs e) {
      parent.settings.UseDetectorAngle = ctrlUseDetectorAngle.IsChecked.Value;
      parent.SaveSettings();
    }

    /// <summary>
    /// When multiple items are enabled and present, the value goes to the selected item only; with
    /// no selection the change is dropped and nothing is saved. Otherwise the value becomes the
    /// global left factor.
    /// </summary>
    private void ctrlCorrectionLeft_ValueChanged(object sender, Controls.General.Editors.DoubleValueChangedEventArgs e) {
      if (!isInitialized) return;
      if (parent.settings.UseMultipleItems && parent.settings.Items.Count > 0) {
        if (lvMultipleItems.SelectedItem == null) return;
        ((FactorItem)lvMultipleItems.SelectedItem).FactorLeft = e.Value;
        SaveMultiItems();
      } else
        parent.settings.FactorLeft = e.Value;
      parent.SaveSettings();
    }
    /// <summary>
    /// Routes the value the same way as the left handler, for the right factor.
    /// </summary>
    private void ctrlCorrectionRight_ValueChanged(object sender, Controls.General.Editors.DoubleValueChangedEventArgs e) {
      if (!isInitialized) return;
      if (parent.settings.UseMultipleItems && parent.settings.Items.Count > 0) {
        if (lvMultipleItems.SelectedItem == null) return;
        ((FactorItem)lvMultipleItems.SelectedItem).FactorRight = e.Value;
        SaveMultiItems();
      } else
        parent.settings.FactorRight = e.Value;
      parent.SaveSettings();
    }

    private void ctrlUseAbsForDispersion_Click(object sender, RoutedEventArgs e) {
      parent.settings.UseAbsValueForDispersion = ctrlUseAbsForDispersion.IsChecked.Value;
      parent.SaveSettings();
    }

    #region Multiple positions

    /// <summary>
    /// Refills the collection from the settings in their stored order and binds it as the list's
    /// source.
    /// </summary>
    internal void MultiUpdateList() {
      MultiItems.Clear();
      foreach (var i in parent.settings.Items) {
        MultiItems.Add(i);
      }
      lvMultipleItems.ItemsSource = MultiItems;
    }

    /// <summary>
    /// Rebuilds settings.Items from the bound collection and sorts it by WavelengthNm; the
    /// displayed list keeps its own order until MultiUpdateList runs again.
    /// </summary>
    internal void SaveMultiItems() {
      // Creates a new List with all Items of the ObservableCollection to store the list in the persistent storage      
      var items = (lvMultipleItems.ItemsSource as ObservableCollection<FactorItem>);
      parent.settings.Items.Clear();
      foreach (var i in items) {
        parent.settings.Items.Add(i);
      }
      parent.settings.Items.Sort((a, b) => a.WavelengthNm.CompareTo(b.WavelengthNm));      
    }

    /// <summary>
    /// Adds an item at the Setup's current wavelength using the factors currently in the editors;
    /// an existing item at the same wavelength is not replaced, so duplicates can exist.
    /// </summary>
    internal void MultiAddItem() {
      var items = (lvMultipleItems.ItemsSource as ObservableCollection<FactorItem>);
      if (parent == null) return;
      if (parent.Setup == null) return;
      double wavelength = parent.Setup.Wavelength;
      items.Add(new FactorItem { WavelengthNm = wavelength, FactorLeft = ctrlCorrectionLeft.Value, FactorRight = ctrlCorrectionRight.Value });

      SaveMultiItems();

      parent.SaveSettings();
    }

    /// <summary>
    /// Removes by SelectedIndex, which matches the collection index because this collection is the
    /// list's source; with no selection nothing changes.
    /// </summary>
    internal void MultiRemoveSelectedItem() {
      var items = (lvMultipleItems.ItemsSource as ObservableCollection<FactorItem>);
      var selItem = (lvMultipleItems.SelectedItem);
      if (selItem == null) return;
      int selindex = lvMultipleItems.SelectedIndex;
      items.RemoveAt(selindex);

      SaveMultiItems();

      parent.SaveSettings();
    }

    internal void SelectNearestItem(double wavelength) {

      System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle, new Action(() => {
      }));
    }

    private void ctrlUseMultipleItems_Click(object sender, RoutedEventArgs e) {
      stackMultipleItems.Visibility = (ctrlUseMultipleItems.IsChecked.Value ? Visibility.Visible : Visibility.Collapsed);
      parent.settings.UseMultipleItems = ctrlUseMultipleItems.IsChecked.Value;
      parent.SaveSettings();
    }

    /// <summary>
    /// The Delete key removes the selected item.
    /// </summary>
    private void lvMultipleItems_PreviewKeyUp(object sender, KeyEventArgs e) {
      if (e.Key == Key.Delete) {
        MultiRemoveSelectedItem();
      }
    }

    private void BtnMultiPositions_Click(object sender, RoutedEventArgs e) {
      if (sender == btnMultiAdd) {
        MultiAddItem();
      } else if (sender == btnMultiRemove) {
        MultiRemoveSelectedItem();
      }
    }

    #endregion

    /// <summary>
    /// Records the selection for GetValue's edit mode and loads its factors into the editors; a
    /// cleared selection leaves the previous SelectedEditItem in place.
    /// </summary>
    private void lvMultipleItems_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
      if (lvMultipleItems.SelectedItem == null) return;
      parent.SelectedEditItem = (FactorItem)lvMultipleItems.SelectedItem;
      ctrlCorrectionLeft.Value = ((FactorItem)lvMultipleItems.SelectedItem).FactorLeft;
      ctrlCorrectionRight.Value = ((FactorItem)lvMultipleItems.SelectedItem).FactorRight;
    }

    private void ctrlMultipleItemsEditMode_Click(object sender, RoutedEventArgs e) {
      parent.settings.MultiEditMode = ctrlMultipleItemsEditMode.IsChecked.Value;
      parent.SaveSettings();
    }
  }
}
