/*
 * Hosts two tools: a combo box listing the analysis data view plug-ins, whose selected entry's
 * settings control is shown in stackResultSettings, and colored buttons that place or remove
 * cursor pairs on the two input documents of Global.MultiVariantControl. Loading fills the combo
 * box and restores the selection from the application's DataViewIndex, and each later selection
 * writes the index back and swaps the hosted control. SaveSettings and RemovePluginControl act on
 * the panel's first child. The save button stores that control's settings and then asks the
 * multivariant control to update its outputs.
 */
namespace Project
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using PeldaRa.Library;
    using PeldaRa.Library.File;
    using PeldaRa.Library.PlugInSystem;

    /// <summary>
    /// Interaction logic for SettingsControl.xaml
    /// </summary>
    public partial class SettingsControl : UserControl
    {
        public SettingsControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Any hosted control is detached from this control's logical tree and the panel emptied
        /// first, so repeated calls leave one control, not several. With no selection the panel
        /// stays empty; otherwise the plug-in's own SettingsControl, taken from the item's Tag, is
        /// added and then initialised with its view.
        /// </summary>
        private void UpdateSettingsControl()
        {
            // remove all data views
            if (this.stackResultSettings.Children.Count > 0)
                this.RemoveLogicalChild(this.stackResultSettings.Children[0]);
            this.stackResultSettings.Children.Clear();

            if (this.ctrlView.SelectedItem == null)
                return;

            // update settings
            var itm = (ComboBoxItem)this.ctrlView.SelectedItem;
            var view = (AnalysisDataViewBase)itm.Tag;
            this.stackResultSettings.Children.Add(view.SettingsControl);
            view.SettingsControl.Init(view);
        }

        /// <summary>
        /// Nothing is stored before the library's application object exists, or when the panel is
        /// empty or holds something other than an AnalysisDataViewUIBase.
        /// </summary>
        public void SaveSettings()
        {
            if (PeldaRa.Library.Global.application == null)
            {
                return;
            }

            IApplication app = PeldaRa.Library.Global.application;

            if (this.stackResultSettings.Children.Count > 0)
            {
                var sc = this.stackResultSettings.Children[0] as AnalysisDataViewUIBase;
                if (sc != null)
                {
                    sc.SaveSettings();
                }
            }
        }

        /// <summary>
        /// Unlike UpdateSettingsControl, this only detaches the logical child and leaves the
        /// panel's Children untouched.
        /// </summary>
        public void RemovePluginControl()
        {
            // test "old" element
            if (this.stackResultSettings.Children.Count > 0)
            {
                var pc = this.stackResultSettings.Children[0] as AnalysisDataViewUIBase;
                if (pc != null)
                {
                    var tag = (AnalysisDataViewBase)((ComboBoxItem)this.ctrlView.SelectedItem).Tag;
                    this.RemoveLogicalChild(this.stackResultSettings.Children[0]);
                }
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler stays detached while the items are rebuilt, so clearing and refilling
            // them cannot overwrite the stored DataViewIndex or rebuild the panel for a passing
            // selection.
            this.ctrlView.SelectionChanged -= this.ctrlView_SelectionChanged;

            this.ctrlView.SelectedIndex = PeldaRa.Library.Global.application.ApplicationSettings.Settings.DocControlView.ViewStage.DataViewIndex;

            this.ctrlView.Items.Clear();
            foreach (var itm in AnalysisDataView.PlugIns)
            {
                this.ctrlView.Items.Add(new ComboBoxItem() { Content = itm.Name, Tag = itm });
            }

            this.ctrlView.SelectionChanged += this.ctrlView_SelectionChanged;
            // With the handler attached again, a changed selection rebuilds the panel through it;
            // the explicit call below covers the case where no change event fires.
            this.ctrlView.SelectedIndex = PeldaRa.Library.Global.application.ApplicationSettings.Settings.DocControlView.ViewStage.DataViewIndex;

            this.UpdateSettingsControl();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removeaction is not called when a View change occurs

            if (this.stackResultSettings.Children.Count > 0)
                this.RemoveLogicalChild(this.stackResultSettings.Children[0]);

            this.stackResultSettings.Children.Clear();
        }

        private void ctrlView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.ctrlView == null || this.stackResultSettings == null)
                return;

            // UserControl_Loaded reads this index back to restore the same view next time.
            PeldaRa.Library.Global.application.ApplicationSettings.Settings.DocControlView.ViewStage.DataViewIndex = this.ctrlView.SelectedIndex;
            this.UpdateSettingsControl();
        }

        #region UIEvents

        /// <summary>
        /// Shared by the four color buttons. Each color owns one cursor per input document: the
        /// active input's cursor is shown and its partner hidden, so at most one cursor of that
        /// color stays visible. For example, with docInput2 active, btnGreen shows
        /// cursorGreenInput2, hides cursorGreenInput1 and labels green with the document's file
        /// name.
        /// </summary>
        private void btnCursor_Click(object sender, RoutedEventArgs e)
        {
            if (Global.MultiVariantControl == null)
                return;

            var ctrl = Global.MultiVariantControl;


            // Without an active document there is no file name for the label and no cursor
            // position to read.
            if (ctrl.activeDocControl == null)
                return;

            LightningChartLib.WPF.Charting.Views.ViewXY.LineSeriesCursor cursor = null;
            LightningChartLib.WPF.Charting.Views.ViewXY.LineSeriesCursor cursorOptional = null;
            if (sender == this.btnRed)
            {
                cursor = ctrl.cursorRedInput1;
                cursorOptional = ctrl.cursorRedInput2;
                this.textRed.Content = PeldaRa.Library.File.Tools.GetFilenameWithoutExtension(ctrl.activeDocControl.Document.DocFile.Filename, false);
            }
            else if (sender == this.btnGreen)
            {
                cursor = ctrl.cursorGreenInput1;
                cursorOptional = ctrl.cursorGreenInput2;
                this.textGreen.Content = PeldaRa.Library.File.Tools.GetFilenameWithoutExtension(ctrl.activeDocControl.Document.DocFile.Filename, false);
            }
            else if (sender == this.btnBlue)
            {
                cursor = ctrl.cursorBlueInput1;
                cursorOptional = ctrl.cursorBlueInput2;
                this.textBlue.Content = PeldaRa.Library.File.Tools.GetFilenameWithoutExtension(ctrl.activeDocControl.Document.DocFile.Filename, false);
            }
            else if (sender == this.btnGray)
            {
                cursor = ctrl.cursorGrayInput1;
                cursorOptional = ctrl.cursorGrayInput2;
                this.textGray.Content = PeldaRa.Library.File.Tools.GetFilenameWithoutExtension(ctrl.activeDocControl.Document.DocFile.Filename, false);
            }

            // When the active document is neither input, only the label changes.
            if (ctrl.activeDocControl == ctrl.docInput1)
            {
                cursor.Visible = true;
                cursorOptional.Visible = false;
                try
                {
                    // The cursor's pixel X is truncated to an int and converted through the x
                    // calibration into display units; if this throws, the cursor stays shown at
                    // its previous x value.
                    var posX = ctrl.docInput1.Document.xCalibration.GetValueAtPositionInDisplayUnit((int)ctrl.docInput1.CursorPosition.X);
                    cursor.ValueAtXAxis = posX.Value;
                }
                catch (Exception)
                {
                }
            }
            else if (ctrl.activeDocControl == ctrl.docInput2)
            {
                cursorOptional.Visible = true;
                cursor.Visible = false;
                try
                {
                    var posX = ctrl.docInput2.Document.xCalibration.GetValueAtPositionInDisplayUnit((int)ctrl.docInput2.CursorPosition.X);
                    cursorOptional.ValueAtXAxis = posX.Value;
                }
                catch (Exception)
                {
                }
            }
            // Both inputs are refreshed because a cursor may have been shown on one and hidden on
            // the other.
            ctrl.docInput1.CurrentView.UpdateData();
            ctrl.docInput2.CurrentView.UpdateData();
        }

        /// <summary>
        /// Each remove button hides whichever cursor of its color is visible, checking the
        /// docInput1 cursor first and redrawing only that input's cursors. It then always empties
        /// the color's output document and clears its label, even when no cursor was visible.
        /// </summary>
        private void btnCursorRemove_Click(object sender, RoutedEventArgs e)
        {
            if (Global.MultiVariantControl == null)
                return;

            var ctrl = Global.MultiVariantControl;
            if (sender == this.btnRedRemove)
            {
                if (ctrl.cursorRedInput1.Visible)
                {
                    ctrl.cursorRedInput1.Visible = false;
                    ctrl.docInput1.CurrentView.UpdateCursor(false, false, false);
                }
                else if (ctrl.cursorRedInput2.Visible)
                {
                    ctrl.cursorRedInput2.Visible = false;
                    ctrl.docInput2.CurrentView.UpdateCursor(false, false, false);
                }

                ctrl.docOutputR.Documents.Clear();
                ctrl.docOutputR.Update(false);
                this.textRed.Content = "";
            }

            else if (sender == this.btnGreenRemove)
            {
                if (ctrl.cursorGreenInput1.Visible)
                {
                    ctrl.cursorGreenInput1.Visible = false;
                    ctrl.docInput1.CurrentView.UpdateCursor(false, false, false);
                }
                else if (ctrl.cursorGreenInput2.Visible)
                {
                    ctrl.cursorGreenInput2.Visible = false;
                    ctrl.docInput2.CurrentView.UpdateCursor(false, false, false);
                }

                ctrl.docOutputG.Documents.Clear();
                ctrl.docOutputG.Update(false);
                this.textGreen.Content = "";
            }

            else if (sender == this.btnBlueRemove)
            {
                if (ctrl.cursorBlueInput1.Visible)
                {
                    ctrl.cursorBlueInput1.Visible = false;
                    ctrl.docInput1.CurrentView.UpdateCursor(false, false, false);
                }
                else if (ctrl.cursorBlueInput2.Visible)
                {
                    ctrl.cursorBlueInput2.Visible = false;
                    ctrl.docInput2.CurrentView.UpdateCursor(false, false, false);  
                }

                ctrl.docOutputB.Documents.Clear();
                ctrl.docOutputB.Update(false);
                this.textBlue.Content = "";
            }

            else if (sender == this.btnGrayRemove)
            {
                if (ctrl.cursorGrayInput1.Visible)
                {
                    ctrl.cursorGrayInput1.Visible = false;
                    ctrl.docInput1.CurrentView.UpdateCursor(false, false, false);
                }
                else if (ctrl.cursorGrayInput2.Visible)
                {
                    ctrl.cursorGrayInput2.Visible = false;
                    ctrl.docInput2.CurrentView.UpdateCursor(false, false, false);
                }

                ctrl.docOutputGray.Documents.Clear();
                ctrl.docOutputGray.Update(false);
                this.textGray.Content = "";
            }
        }

        private void btnSaveSettings_Click(object sender, RoutedEventArgs e)
        {
            // The plug-in settings are stored before the multivariant control updates its outputs.
            this.SaveSettings();
            Global.MultiVariantControl.UpdateOutputs();
        }
        #endregion
    }
}
