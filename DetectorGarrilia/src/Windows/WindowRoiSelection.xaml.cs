/*
 * A WPF dialog for editing the first region of interest of a detector, kept in
 * Settings.ROI.ROIs[0]. On load the numeric editors are filled from that region; if the array is
 * empty, a full-chip region is created first. Acquire grabs one frame and draws the editor values
 * on the image view as a selection rectangle. Dragging a new selection converts it back into
 * 1-based chip coordinates in the editors, and Save writes the editors into ROIs[0]. The detector
 * field is expected to be assigned, and to be a Detector, before the window is shown.
 */
using System;
using System.Linq;
using System.Windows;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;

using PeldaRa.Document;
using PeldaRa.Controls.Document;
using PeldaRa.Controls.Document.Views;
using PeldaRa.Controls.General.Editors;
using System.Windows.Controls;
using PeldaRa.Hardware.Detector;

namespace DetectorGarrilia.Windows
{
    public partial class WindowRoiSelection : Window
    {
        /// <summary>
        /// When true, each mouse selection also copies the ROI height into the vertical bin editor;
        /// clicking the link image toggles it.
        /// </summary>
        private bool isHeightBinConnected = true;
        public PeldaRa.Hardware.Detector.DetectorBase detector = null;
        public WindowRoiSelection()
        {
            InitializeComponent();
            this.Loaded += Window_Loaded;            
        }        

        /// <summary>
        /// Opens the detector, takes one fast frame and aborts, then shows that frame as the only
        /// document. It returns false when Open fails or no frame arrives, and leaves the view
        /// untouched in that case.
        /// </summary>
        private bool GetImage()
        {
            if (detector.Open())
            {
                PeldaRa.Document.Frame frame = (detector as Detector).AcquireImageAsFrameFast();
                detector.Abort();

                if (frame != null)
                {
                    PeldaRa.Document.Document document = new PeldaRa.Document.Document(frame);
                    docControl.Documents.Clear();
                    docControl.Document = document;
                    docControl.Update(false);

                    ViewImage view = docControl.CurrentView as ViewImage;
                    if (view != null)
                    {
                        // Document pixels per view pixel. For example, a 2048-wide frame in a
                        // 1024-wide view gives a ratio of 2, so editor X 101 becomes view x
                        // (101-1)/2 = 50.
                        double ratio = ((double)docControl.Document.xDim / (double)view.xDimView);
                        int x = (int)((ctrlCustomX.Value - 1) / ratio);
                        int y = (int)((ctrlCustomY.Value - 1) / ratio);
                        int width = (int)(ctrlCustomW.Value / ratio);
                        int height = (int)(ctrlCustomH.Value / ratio);
                        view.SetSelectionRectangleAxisBased(new Rect(x, y, width, height));
                    }

                    return true;
                }
            }
            return false;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {            
            // Removing the handlers before adding them keeps them from being attached twice if
            // Loaded fires again.
            docControl.DocumentViewChanged    -= DocControl_DocumentViewChanged;
            docControl.DisplayModeChanged     -= DocControl_DisplayModeChanged;
            docControl.DocumentViewChanged    += DocControl_DocumentViewChanged;
            docControl.DisplayModeChanged     += DocControl_DisplayModeChanged;
            if (detector != null) {
                Detector detectorInternal = detector as Detector;
                if (detectorInternal != null && detectorInternal.Settings != null && detectorInternal.Settings.ROI != null && detectorInternal.Settings.ROI.ROIs != null)
                {
                    if (detectorInternal.Settings.ROI.ROIs.Length == 0)
                    {                        
                        // An empty ROI list is replaced by one region covering the whole chip,
                        // with horizontal binning 1 and vertical binning equal to the chip height.
                        detectorInternal.Settings.ROI.ROIs = new RegionDefinition[1];
                        detectorInternal.Settings.ROI.ROIs[0].x1 = 1;
                        detectorInternal.Settings.ROI.ROIs[0].x2 = (ushort)detectorInternal.Properties.ChipInfo.Size.Width;
                        detectorInternal.Settings.ROI.ROIs[0].xbin = 1;

                        detectorInternal.Settings.ROI.ROIs[0].y1 = 1;
                        detectorInternal.Settings.ROI.ROIs[0].y2 = (ushort)detectorInternal.Properties.ChipInfo.Size.Height;
                        detectorInternal.Settings.ROI.ROIs[0].ybin = (ushort)detectorInternal.Properties.ChipInfo.Size.Height;
                    }

                    // Only the width and height editors are bounded here, to 1 through the chip
                    // size.
                    ctrlCustomW.Minimum = 1;
                    ctrlCustomH.Minimum = 1;
                    ctrlCustomW.Maximum = (int)detectorInternal.Properties.ChipInfo.Size.Width;
                    ctrlCustomH.Maximum = (int)detectorInternal.Properties.ChipInfo.Size.Height;
                    RegionDefinition region = detectorInternal.Settings.ROI.ROIs[0];
                    ctrlCustomX.Value = region.x1;
                    ctrlCustomW.Value = region.WidthRaw;
                    ctrlCustomBinWidth.Value = region.xbin;

                    ctrlCustomY.Value = region.y1;
                    ctrlCustomH.Value = region.HeightRaw;
                    ctrlCustomBinHeight.Value = region.ybin;
                }
            }
        }

        private void DocControl_DocumentViewChanged(DocumentControl sender, PeldaRa.Controls.Document.Views.ViewBase view)
        {
            if (docControl == null)
                return;
        }

        /// <summary>
        /// Hooks the selection event of the image view whenever the change comes from a ViewImage.
        /// The remove-then-add pattern leaves exactly one subscription per view.
        /// </summary>
        private void DocControl_DisplayModeChanged(object sender, RoutedEventArgs e)
        {
            if (e.Source is ViewImage)
            {
                ViewImage view = docControl.CurrentView as ViewImage;
                view.OnMouseSelectionChanged -= View_OnMouseSelectionChanged;
                view.OnMouseSelectionChanged += View_OnMouseSelectionChanged;
            }
        }

        private void View_OnMouseSelectionChanged()
        {
            // Any exception, such as a null reference when detector is not a Detector, is
            // swallowed, and the editors keep their previous values.
            try
            {
                if (docControl.Document == null)
                    return;

                DetectorProperties props = (detector as Detector).Properties;
                Selection selection = docControl.SelectedRectangle;
                if (!selection.IsValid)
                    return;

                ViewImage view = docControl.CurrentView as ViewImage;
                if (view == null)
                    return;

                // This reverses the mapping in GetImage. With a ratio of 2, view x 50 becomes chip
                // x 50*2+1 = 101, and a view width of 99 becomes (99+1)*2 = 200 chip pixels. Every
                // value is then clamped to the range from 0 to the chip size.
                double ratio = ((double)docControl.Document.xDim / (double)view.xDimView);

                int x = (int)(selection.RectanglePixelCoordinates.X * ratio + 1); 
                x = Math.Max(0, x);
                x = Math.Min((int)props.ChipInfo.Size.Width, x);
                int y = (int)(selection.RectanglePixelCoordinates.Y * ratio + 1);
                y = Math.Max(0, y);
                y = Math.Min((int)props.ChipInfo.Size.Height, y);        
                
                int width = (int)((selection.RectanglePixelCoordinates.Width + 1) * ratio);
                width = Math.Max(0, width);
                width = Math.Min((int)props.ChipInfo.Size.Width, width);
                int height = (int)((selection.RectanglePixelCoordinates.Height + 1) * ratio);
                height = Math.Max(0, height);
                height = Math.Min((int)props.ChipInfo.Size.Height, height);
                
                ctrlCustomX.Value = x;
                ctrlCustomY.Value = y;
                ctrlCustomW.Value = width;
                ctrlCustomH.Value = height;                

                // The check reads the height editor after it has been set, so any clamping done by
                // the editor carries over to the bin.
                if (isHeightBinConnected)
                    ctrlCustomBinHeight.Value = ctrlCustomH.Value;
            }
            catch (Exception) {
            }
        }

        private void WindowRoiSelection_OnEndRender(RenderEventArgs e)
        {
            
        }
        /// <summary>
        /// A single handler serves the Save, Close and Acquire buttons, choosing its action by
        /// sender.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {      
            if (sender == buttonSave)
            {
                Detector detectorInternal = detector as Detector;
                if (detectorInternal == null)
                    return;
                if (detectorInternal.Settings.ROI.ROIs.Length == 0)                
                    detectorInternal.Settings.ROI.ROIs = new RegionDefinition[1];                
                    
                // The region is edited as a local value and written back to ROIs[0] at the end, so
                // the array is only updated by that final assignment.
                RegionDefinition region = detectorInternal.Settings.ROI.ROIs[0];
                region.x1 = (ushort)ctrlCustomX.Value;
                // The end coordinate is inclusive: x1 = 100 with a width of 50 gives x2 = 149. The
                // same rule applies to y2.
                region.x2 = (ushort)(region.x1 + ctrlCustomW.Value - 1);
                region.xbin = (ushort)ctrlCustomBinWidth.Value;
                region.y1 = (ushort)ctrlCustomY.Value;
                region.y2 = (ushort)(region.y1 + ctrlCustomH.Value - 1);
                region.ybin = (ushort)ctrlCustomBinHeight.Value;
                detectorInternal.Settings.ROI.ROIs[0] = region;

                Close();
            }
            else if (sender == buttonClose) {
                Close();
            }
            else if (sender == buttonAcquire) {                
                GetImage();
            }
        }

        private void Image_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Flips the height-to-bin link and swaps the icon to the closed or opened connection
            // image to match.
            isHeightBinConnected = !isHeightBinConnected;
            if(isHeightBinConnected)
                ctrlImageConnection.Source = Global.GetImageFromURI(@"pack://application:,,,/PeldaRa.Resources;component/Images/ConnectionClosed.png").Source;
            else
                ctrlImageConnection.Source = Global.GetImageFromURI(@"pack://application:,,,/PeldaRa.Resources;component/Images/ConnectionOpened.png").Source;
        }
    }
}
