/*
 * Lets the user supply the Raman spectrum for the normalization wizard, either by opening a saved
 * file or by taking a single-shot acquisition, and previews its x range and curve in a chart. On
 * load the page finds its enclosing PlugInControl, restores the last Raman filename from the
 * global settings and opens that file at once. Opening or saving a file stores its name back in
 * the settings. The calculation page reads the loaded spectrum through GetDocument.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Document;
using PeldaRa.Library.Tools;

namespace PeldaRa.PlugIns.Acquisition.CCD.Normalize.Pages
{
    /// <summary>
    /// Interaction logic for Page3RamanSpectrum.xaml
    /// </summary>
    public partial class Page3RamanSpectrum : UserControl
    {
        private PlugInControl parentControl;

        public Page3RamanSpectrum()
        {
            this.InitializeComponent();
            // The Loaded handler is attached only at run time, so the designer never opens files
            // or touches settings.
            if (!DesignerProperties.GetIsInDesignMode(this))
                this.Loaded += Page_Loaded;
        }

        // The Raman spectrum.
        public DocumentFile RamanSpectrum { get; set; }

        /// <summary>
        /// Returns null when nothing is loaded, when the file holds no documents, or when reading
        /// it throws. Page4Calculate reports a missing document in that case.
        /// </summary>
        internal Document.Document GetDocument()
        {
            try
            {
                if (RamanSpectrum == null) return null;
                if (!RamanSpectrum.HasDocuments) return null;

                return RamanSpectrum.FirstDocument;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private void UpdatePreview()
        {
            // Any failure leaves the range text and the chart as they were, for example an empty x
            // array making values[0] throw.
            try
            {
                if (RamanSpectrum == null || RamanSpectrum.Documents == null || RamanSpectrum.Documents.Count == 0) return;
                Document.Document smoothedDocument = RamanSpectrum.Documents.First();

                // Only the first and last x values are shown, with no decimals: 100.4 and 3199.6
                // become "100 - 3200".
                double[] values = smoothedDocument.xCalibration.GetArrayByValueArray(true);
                ctrRange.Text = values[0].ToString("#0") + " - " + values[values.Length - 1].ToString("#0");

                ctrlLightSourceChart.Update(values, smoothedDocument.FirstFrame.Data);
            }
            catch (Exception)
            {
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            // Find ParentControl
            parentControl = Visuals.SearchUIElement<PlugInControl>(this);

            // Restores the remembered file and loads it directly through the selection handler, so
            // the preview is filled as soon as the page appears.
            ctrlFileSelection.Filename = Global.Settings.Normalize.RamanFilename;
            ctrlFileSelection_SelectionChanged();

            rbFile.IsChecked = true;
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Both groups are hidden first, so only the group of the checked button ends up
            // visible. Any other sender leaves both hidden.
            fileGroup.Visibility = Visibility.Collapsed;
            acqGroup.Visibility = Visibility.Collapsed;

            if (sender == rbFile)
            {
                fileGroup.Visibility = Visibility.Visible;
            }
            else if (sender == rbAcquire)
            {
                acqGroup.Visibility = Visibility.Visible;
            }
        }

        private void ctrlFileSelection_SelectionChanged()
        {
            // An empty selection is ignored and the current spectrum is kept.
            if (!String.IsNullOrEmpty(ctrlFileSelection.Filename))
            {
                Global.Settings.Normalize.RamanFilename = ctrlFileSelection.Filename;
                RamanSpectrum = PeldaRa.Library.Global.application.Document.OpenFile(ctrlFileSelection.Filename, false, false);

                UpdatePreview();
                Global.SaveSettings();
            }
        }

        private void btnSaveToFile_Click(object sender, RoutedEventArgs e)
        {
            if (RamanSpectrum != null)
            {
                // The dialog suggests the current filename, or none if the spectrum has no name.
                String filename = FileDialogs.SaveFileDialog(RamanSpectrum.Filename ?? "", ".tvb", "PeldaRa Binary File", null);
                if (!String.IsNullOrEmpty(filename))
                {
                    RamanSpectrum.Save(filename, true, true);
                    // The saved file becomes the remembered filename, so the next page load
                    // reopens it.
                    Global.Settings.Normalize.RamanFilename = filename;
                    Global.SaveSettings();
                }
            }
        }

        private void btnAcquire_Click(object sender, RoutedEventArgs e)
        {
            // Needs parentControl, found in Page_Loaded, and its acqControl, which the plug-in
            // sets when it loads. Without them the click does nothing.
            if (parentControl == null || parentControl.acqControl == null) return;

            // First, try to start the acquisition
            if (parentControl.acqControl.AcquireSingleShot(true))
            {
                // On success the acquired document file replaces any opened file. The remembered
                // filename is left unchanged.
                RamanSpectrum = parentControl.acqControl.Document.DocFile;
                UpdatePreview();
            }
        }
    }
}
