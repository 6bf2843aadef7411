/*
 * Sets up an acquisition control for plain image capture. The constructor shows the
 * camera-settings popup and hides display-mode selection. Once loaded, the control keeps ImageXY
 * as its only display mode and sets the image view to a compact form. Both steps are skipped in
 * the designer.
 */
using System.ComponentModel;
using System.Windows;
using PeldaRa.Controls.Document;
using PeldaRa.Controls.Document.Views;
using PeldaRa.Library.Math;

namespace PeldaRa.Controls.Acquisition
{
    public class ImageAcquisitionControl : AcquisitionControl
    {
        public ImageAcquisitionControl()
        {
            // In the designer none of this runs, so no Loaded handler is attached there.
            if (! DesignerProperties.GetIsInDesignMode(this)) 
            {
                IsCameraSettingsPopupVisible = true;
                UseOnlyCameraSettings = true;
                IsDisplayModeSelectionVisible = false;
                this.Loaded += new RoutedEventHandler(ImageAcquisitionControl_Loaded);
            }
        }

        private void ImageAcquisitionControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            // The mode list is cleared before ImageXY is added, so it ends up as the only choice,
            // which suits the hidden mode selector.
            DisplayModes.Clear();
            DisplayModes.Add(DisplayMode.ImageXY);
            DisplayMode = DisplayMode.ImageXY;

            // Runs only when the current view is a ViewImage; any other view is left as it is.
            ViewImage iDocIV = CurrentView as ViewImage;
            if (iDocIV != null)
            {
                iDocIV.IsLegendBoxVisible = false;
                iDocIV.UpdateDocumentInfo = false;
                // "None" has to match a color filter's Name for the selection to take effect.
                iDocIV.SelectedColorFilterName = "None";
                iDocIV.ReducedSize = true;
            }
        }
    }
}
