/*
 * Computes a normalized Raman spectrum from the documents of the wizard's first three pages: the
 * lamp (light source) spectrum, a reference spectrum and the Raman spectrum. The calculate handler
 * clears the result view, fetches the three documents through the parent PlugInControl and checks
 * that the x ranges nest: Raman within reference, reference within lamp. It then linearly
 * interpolates lamp and reference onto the Raman x values, normalizes the reference and multiplies
 * the Raman data by reference divided by lamp. The result is shown in the parent's document
 * control and can then be saved to a binary file. Both buttons rely on parentControl, which is
 * found when the page loads.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Document;
using PeldaRa.Library.Math.Interpolation;
using PeldaRa.Library.Tools;
using Frame = PeldaRa.Document.Frame;
using FileInfo = System.IO.FileInfo;

namespace PeldaRa.PlugIns.Acquisition.CCD.Normalize.Pages
{
    /// <summary>
    /// Interaction logic for Page4Calculate.xaml
    /// </summary>
    public partial class Page4Calculate : UserControl
    {
        private PlugInControl parentControl;

        public Page4Calculate()
        {
            this.InitializeComponent();
            if (!DesignerProperties.GetIsInDesignMode(this))
                this.Loaded += Page_Loaded;
        }

        // The Raman spectrum to normalize to the light source.
        public DocumentFile RamanSpectrum { get; set; }
        private void UpdatePreview()
        {
            try
            {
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

        }

        private void btnCalc_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the view first means that no earlier result stays visible when a later
            // check fails or returns.
            parentControl.docControl.Documents.Clear();
            parentControl.docControl.Document = null;
            parentControl.docControl.Update(false);


            // check if all files are set
            Document.Document LightSource = null;
            Document.Document Reference = null;
            Document.Document RamanSpct = null;


            try
            {
                LightSource = parentControl.page1LightSource.GetDocument();
                // Reference and Raman are cloned so the following steps never alter the documents
                // held by their pages. If a page returns null, Clone throws, the exception is
                // caught and the affected variables stay null, so the missing-document message
                // appears.
                Reference = parentControl.page2ReferenceSpectrum.GetDocument().Clone();
                RamanSpct = parentControl.page3RamanSpectrum.GetDocument().Clone();
            }
            catch (Exception)
            {
            }

            if (LightSource == null || Reference == null || RamanSpct == null)
            {
                MessageBox.Show("Document missing. All Documents have to be loaded or acquired!", "Error Calculation");
                return;
            }

            // get the min step size
            double min_step = GetMinimumStepSize(LightSource);
            min_step = Math.Min(min_step, GetMinimumStepSize(Reference));
            min_step = Math.Min(min_step, GetMinimumStepSize(RamanSpct));

            min_step /= 2;


            // raman spectrum in bounds of lamp spectrum and reference spectrum?
            double? lampMin = LightSource.xCalibration.GetValueAtPositionInNanometer(0);
            // Bounds are taken in nanometres at the first and last pixel. For example, lamp
            // 400–900, reference 450–850 and Raman 500–800 pass all three checks, while Raman
            // 380–800 fails the lamp check. The values are nullable, and a comparison with null is
            // false, so a null bound never makes a check reject.
            double? lampMax = LightSource.xCalibration.GetValueAtPositionInNanometer(LightSource.xDim - 1);

            double? refMin = Reference.xCalibration.GetValueAtPositionInNanometer(0);
            double? refMax = Reference.xCalibration.GetValueAtPositionInNanometer(Reference.xDim - 1);

            double? ramanMin = RamanSpct.xCalibration.GetValueAtPositionInNanometer(0);
            double? ramanMax = RamanSpct.xCalibration.GetValueAtPositionInNanometer(RamanSpct.xDim - 1);

            // check if the reference is within the bounds of the lamp
            if (refMin < lampMin || refMax > lampMax)
            {
                MessageBox.Show("Lamp reference range error! Outside of bounds of lamp spectrum!", "Error Calculation");
                return;
            }

            // check if the raman spectrum is within the bounds of the lamp
            if (ramanMin < lampMin || ramanMax > lampMax)
            {
                MessageBox.Show("Raman file range error! Outside of bounds of lamp spectrum!", "Error Calculation");
                return;
            }

            // check if the raman spectrum is within the bounds of the reference
            if (ramanMin < refMin || ramanMax > refMax)
            {
                MessageBox.Show("Raman file range error! Outside of bounds of reference spectrum!", "Error Calculation");
                return;
            }

            // Interpolate the lamp and reference spectrum to the x values of the raman spectrum
            double[] ramanValues = RamanSpct.xCalibration.GetArray(true, 1, 0, false);

            // interpolate the lamp spectrum
            Linear li = new Linear();
            // Builds a linear interpolator over the lamp's x values and intensities. If
            // initialization fails, the method returns without a message and leaves the view
            // empty.
            if (!li.Initialize(LightSource.xCalibration.ValueArray, LightSource.FirstFrame.Data) )
            {
                return;
            }

            // Cloning the Raman document gives a copy with the Raman x calibration and size. Its
            // data is then overwritten point by point with the lamp value at each Raman x.
            Document.Document lampInterpolated = RamanSpct.Clone();
            for (int i = 0; i < RamanSpct.xDim; i++)
            {
                lampInterpolated.FirstFrame.Data[i] = li.GetValue(ramanValues[i], false);
            }

            // lets interpolate the reference spectrum and normalize it to 1
            Linear liRef = new Linear();
            if (!liRef.Initialize(Reference.xCalibration.ValueArray, Reference.FirstFrame.Data) )
            {
                return;
            }

            Document.Document refInterpolated = RamanSpct.Clone();
            for (int i = 0; i < RamanSpct.xDim; i++)
            {
                refInterpolated.FirstFrame.Data[i] = liRef.GetValue(ramanValues[i], false);
            }

            // The interpolated reference is scaled with bounds 0 and 1 before it is used, so its
            // absolute intensity level does not carry into the result.
            refInterpolated.FirstFrame.Normalize(0.0, 1.0);

            // now we can calulate the normilized raman spectrum
            Document.Document result = RamanSpct.Clone();
            // At a point where the normalized reference is 0.8, the lamp is 400 and the Raman
            // value is 1000, the result is 0.8 / 400 * 1000 = 2.0.
            Frame normalizedRamanSpectrum = (refInterpolated.FirstFrame / lampInterpolated.FirstFrame) * RamanSpct.FirstFrame;
            // Only the data frame is replaced, so the result keeps the Raman document's
            // calibration and other properties.
            result.Frames[0] = normalizedRamanSpectrum;

            // now display the result
            parentControl.docControl.Document = result;

            // display save button
            btnSave.Visibility = Visibility.Visible;

        }

        /// <summary>
        /// Returns the smallest gap between neighbouring x values. For 500.0, 500.5 and 501.5 it
        /// returns 0.5. With fewer than two points it returns Double.MaxValue.
        /// </summary>
        private double GetMinimumStepSize(Document.Document doc)
        {
            double[] values = doc.xCalibration.GetArray(true, 1, 0, false);
            double min_step = Double.MaxValue;

            for (int i = 0; i < doc.xDim - 1; i++)
            {
                min_step = Math.Min(min_step, values[i + 1] - values[i]);
            }

            return min_step;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Nothing is saved unless a result is currently shown. Any exception, including a
                // missing parentControl, is swallowed.
                if (parentControl.docControl.Document != null)
                {
                    String fileName = "";
                    String OldFileName = "";
                    String OldDirectory = "";

                    if (parentControl.docControl.Document.DocFile != null && !string.IsNullOrEmpty(parentControl.docControl.Document.DocFile.Filename))
                    {
                        // The spectrum has been loaded from file, so we can use its name and directory
                        fileName = parentControl.docControl.Document.DocFile.Filename;
                        // The suffix is appended to the full name, extension included: raman.tvb
                        // becomes raman.tvb_result.tvb in the same directory.
                        fileName += "_result.tvb";

                        FileInfo fi = new FileInfo(fileName);
                        OldFileName = fi.Name;
                        OldDirectory = fi.DirectoryName;
                    }

                    // Without a known filename the dialog opens with an empty name and no preset
                    // directory.
                    String saveFileName = FileDialogs.SaveFileDialog(OldFileName, "*.tvb", "PeldaRa Binary File", OldDirectory);
                    // A cancelled dialog returns an empty name and is silent. Only a failed write
                    // shows an error.
                    if (!string.IsNullOrEmpty(saveFileName) && !parentControl.docControl.Document.WriteBinaryFile(saveFileName))
                        MessageBox.Show("Saving the result failed!", "Error Saving");
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
