/*
 * Provides the reference spectrum of the calibration lamp, either opened from a file or taken as a
 * single acquisition through the parent's acquisition control, and previews it with its X range.
 * Both paths replace CalibrationLampReference, and GetDocument returns its first document. Opening
 * a file stores its name in the normalize settings before loading. An acquired spectrum is kept
 * only in memory until it is saved, and saving makes that file the remembered one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Linq;
using PeldaRa.Library;
using PeldaRa.Library.Tools;
using PeldaRa.Controls.Document;

namespace PeldaRa.PlugIns.Acquisition.CCD.Normalize.Pages
{
    public partial class Page2ReferenceSpectrum : UserControl
    {
        PlugInControl parentControl;
        public PeldaRa.Document.DocumentFile CalibrationLampReference { get; set; }

        public Page2ReferenceSpectrum()
        {
            InitializeComponent();
            if (!DesignerProperties.GetIsInDesignMode(this)) Loaded += Page_Loaded;
        }

        internal PeldaRa.Document.Document GetDocument()
        {
            try
            {
                // Returns null when nothing is loaded or the file holds no documents; exceptions
                // also give null.
                if (CalibrationLampReference == null) return null;
                else if (!CalibrationLampReference.HasDocuments) return null;
                else return CalibrationLampReference.FirstDocument;
            }
            catch (Exception)
            {
                return null;
            }
        }


        //-------------------------------------------------
        #region Public Functions
        //-------------------------------------------------

        private void UpdatePreview()
        {
            try
            {
                // Leaves the current preview untouched when there is no document. Any error while
                // reading the calibration or drawing is swallowed the same way, and chart
                // visibility is never changed here.
                if (CalibrationLampReference == null || CalibrationLampReference.Documents == null || CalibrationLampReference.Documents.Count == 0) return;
                PeldaRa.Document.Document doc = CalibrationLampReference.Documents.First();

                double[] ar = doc.xCalibration.GetArrayByValueArray();
                // First and last calibrated X values are rounded to whole numbers.
                ctrRange.Text = ar[0].ToString("#0") + " - " + ar[ar.Length - 1].ToString("#0");

                ctrlLightSourceChart.Update(ar, doc.FirstFrame.Data);
            
            }
            catch (Exception)
            {
                return;
            }
        }

        //-------------------------------------------------
        #endregion
        #region Private Functions
        //-------------------------------------------------

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                parentControl = PeldaRa.Library.Tools.Visuals.SearchUIElement<PlugInControl>(this);

                // Loads the remembered reference file before the file option is selected. An empty
                // name is ignored by the handler.
                ctrlFileSelection.Filename = Global.Settings.Normalize.CalibrationLampReferenceFilename;
                ctrlFileSelection_SelectionChanged();

                rbFile.IsChecked = true;
            
            }
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            fileGroup.Visibility = Visibility.Hidden;
            acqGroup.Visibility = Visibility.Hidden;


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
            if (!string.IsNullOrEmpty(ctrlFileSelection.Filename))
            {
                // The name is stored before the open is attempted, so a file that fails to open is
                // still remembered.
                Global.Settings.Normalize.CalibrationLampReferenceFilename = ctrlFileSelection.Filename;
                CalibrationLampReference = PeldaRa.Library.Global.application.Document.OpenFile(ctrlFileSelection.Filename);
                UpdatePreview();
                Global.SaveSettings();
            }
        }

        private void btnSaveToFile_Click(object sender, RoutedEventArgs e)
        {
            if (CalibrationLampReference != null)
            {
                // Suggests the current file name, or an empty name when Filename is null, with the
                // .tvb extension.
                string filename = PeldaRa.Library.Tools.FileDialogs.SaveFileDialog(CalibrationLampReference.Filename ?? "", ".tvb", "PeldaRa Binary File");
                if (!string.IsNullOrEmpty(filename))
                {
                    CalibrationLampReference.Save(filename, true);
                    Global.Settings.Normalize.CalibrationLampReferenceFilename = filename;
                    Global.SaveSettings();
                }
            }
        }

        private void btnAcquire_Click(object sender, RoutedEventArgs e)
        {
            // Needs the parent control and its acquisition control, both found when the page
            // loaded.
            if (parentControl == null || parentControl.acqControl == null) return;

            // Only a successful single shot replaces the reference with the acquisition document's
            // file. The settings keep the previous file name until the result is saved.
            if (parentControl.acqControl.AcquireSingleShot(true))
            {
                CalibrationLampReference = parentControl.acqControl.Document.DocFile;
                UpdatePreview();
            }
        }


        //-------------------------------------------------
        #endregion
        //-------------------------------------------------
    }
}
