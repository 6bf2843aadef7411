/*
 * Turns DocumentControl into a plain image viewer: it hides display-mode selection and, once
 * loaded, locks the mode to ImageXY. It also turns off the image view's legend, its document-info
 * updates and its color filter.
 */
using System.Windows;
using System.ComponentModel;
using ActiproSoftware.Windows.Controls.Docking;
using PeldaRa.Resources;
using PeldaRa.Controls.Document.Views;
using PeldaRa.Controls.General;

namespace PeldaRa.Controls.Document
{
    public class ImageDocumentControl : DocumentControl
    {
        public ImageDocumentControl()
            : base()
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            IsDisplayModeSelectionVisible = false;
            
            Loaded += new RoutedEventHandler(ImageDocumentControl_Loaded);
        }

        /// <summary>
        /// Runs on every Loaded event, so the restrictions are applied again if the control is
        /// reloaded. The view settings apply only when CurrentView is a ViewImage.
        /// </summary>
        private void ImageDocumentControl_Loaded(object sender, RoutedEventArgs e)
        {
            DisplayModes.Clear();
            DisplayModes.Add(DisplayMode.ImageXY);
            DisplayMode = DisplayMode.ImageXY;

            ViewImage view = CurrentView as ViewImage;
            
            if (view != null)
            {
                view.IsLegendBoxVisible = false;
                view.UpdateDocumentInfo = false;
                view.SelectedColorFilterName = "None";
            }
        }
        
    }
}
