/*
 * Shows a document's calibration settings and descriptive metadata, and writes user edits back to
 * the calibration. Update fills the unit selector and laser wavelength from xCalibration, then
 * turns each non-empty top-level metadata group into an expander. GetGroupControl builds each
 * expander's body recursively. The unit handler and the update button change the calibration of
 * the document from the last Update call, then refresh and re-zoom the owning control's current
 * view. DocumentControl must be set for these edits to take effect.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Controls;
using PeldaRa.Document;
using PeldaRa.Library;
using PeldaRa.Controls.General;
using Label = System.Windows.Controls.Label;
using GroupBox = System.Windows.Controls.GroupBox;

namespace PeldaRa.Controls.Document
{
    public partial class Properties : UserControl
    {
        /// <summary>
        /// Owning control whose current view is refreshed after edits; while it is null, the edit
        /// handlers do nothing.
        /// </summary>
        public DocumentControl DocumentControl = null;

        PeldaRa.Document.Document Document;

        public Properties()
            : base()
        {
            InitializeComponent();
            
            // The handler is attached only at runtime, so selection changes in the designer never
            // touch a document.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                unitSelection.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(Unit_SelectionChanged);
            }
        }

        /// <summary>
        /// Builds a vertical stack with one horizontal row per item: a 120-pixel name label and a
        /// value label. After the rows comes a GroupBox for each nested group that has items or
        /// subgroups, filled by recursion; empty nested groups are dropped. Underscores in names
        /// become spaces, so "Exposure_Time" shows as "Exposure Time".
        /// </summary>
        private UIElement GetGroupControl(PeldaRa.Document.Serializable.Group obj)
        {
            StackPanel stackMain = new StackPanel();

            foreach (PeldaRa.Document.Serializable.Item item in obj.Items)
            {
                StackPanel stack = new StackPanel();
                stack.Orientation = Orientation.Horizontal;
                stack.Margin = new Thickness(0);
                Label label = new Label();
                label.VerticalContentAlignment = VerticalAlignment.Top;
                label.Width = 120;
                label.Padding = new Thickness();
                label.Content = item.Name.Replace("_", " ");
                stack.Children.Add(label);
                label = new Label();
                label.VerticalContentAlignment = VerticalAlignment.Top;
                label.Padding = new Thickness();
                label.Content = item.Value;
                stack.Children.Add(label);
                stackMain.Children.Add(stack);
            }
            foreach (PeldaRa.Document.Serializable.Group group in obj.Groups)
            {
                if (group.HasGroups || group.HasItems)
                {
                    GroupBox box = new GroupBox();
                    box.Header = group.Name;
                    box.Content = GetGroupControl(group);
                    stackMain.Children.Add(box);
                }
            }
            return stackMain;
        }

        public void Update(PeldaRa.Document.Document document)
        {
            stackPanelMain.Children.Clear();

            Document = document;

            // The unit controls are enabled and filled only when a calibration exists. With no
            // document or calibration, the selector is disabled below and the wavelength keeps its
            // last value.
            if (Document != null && Document.xCalibration != null)
            {
                unitSelection.IsEnabled = true;
                // Reads xCalibration only when the document has one.
                unitSelection.SelectedUnit = document.xCalibration.DisplayUnit;
            }

            if (Document != null && Document.xCalibration != null)
            {
                ctrlLaserWavelength.Value = document.xCalibration.LaserWave;
            }

            if (Document == null || document.xCalibration == null) 
                unitSelection.IsEnabled = false;

            // Metadata needs a document file. document.Info is used first, and the file's own
            // FileInfo is the fallback when Info is empty.
            if (document != null && document.DocFile != null)
            {
                PeldaRa.Document.Serializable.Info info = document.Info;

                if (info.IsEmpty)
                    info = document.DocFile.FileInfo;

                foreach (PeldaRa.Document.Serializable.Group group in info.Groups)
                    {
                    if (group.HasGroups || group.HasItems)
                    {
                        string header = group.Name;

                        // Every group shown starts expanded. Its icon is picked by exact header
                        // text, and headers other than the three listed get no image.
                        PeldaRa.Controls.General.Expander expander = new PeldaRa.Controls.General.Expander();
                        expander.HeaderText = header;
                        expander.IsExpanded = true;

                        expander.Content = GetGroupControl(group);

                        switch(header)
                        {

                        case "Detector":
                                expander.HeaderImage = PeldaRa.Resources.Images.Devices.Camera.Source;
                                break;
                        case "Spectrometers":
                                expander.HeaderImage = PeldaRa.Resources.Images.Devices.Spectrometer.Source;
                                break;
                        case "Calibration":
                                expander.HeaderImage = PeldaRa.Resources.Images.Acquisition.Calibration.Source;
                                break;
                        }
                        stackPanelMain.Children.Add(expander);
                    }
                }
            }

            // The user data panel is emptied on every call, and nothing is added back to it here.
            stackPanelUserData.Children.Clear();
        }

        /// <summary>
        /// Stores the chosen unit as the calibration's display unit, then recomputes the view data
        /// and resets zoom so the axes match the new unit.
        /// </summary>
        private void Unit_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            if (DocumentControl == null) return;

            if (Document != null && Document.xCalibration != null)
            {
                Document.xCalibration.DisplayUnit = unitSelection.SelectedUnit;
                DocumentControl.CurrentView.UpdateData();
                DocumentControl.CurrentView.ResetZoom();
            }
        }

        /// <summary>
        /// Applies the entered laser wavelength to the calibration, refreshes and re-zooms the
        /// view, and sets SaveAsNew on the document file when one exists.
        /// </summary>
        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            if (DocumentControl == null) return;

            if (Document != null && Document.xCalibration != null)
            {
                Document.xCalibration.LaserWave = ctrlLaserWavelength.Value;
                DocumentControl.CurrentView.UpdateData();
                DocumentControl.CurrentView.ResetZoom();
                if (Document.DocFile != null) Document.DocFile.SaveAsNew = true;
            }
        }
        
    }
}
