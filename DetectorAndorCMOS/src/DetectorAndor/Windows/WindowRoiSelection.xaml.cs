/*
 * Lets the user pick a single readout region on an Andor CMOS chip, either by typing origin, size
 * and binning or by dragging a rectangle over a freshly acquired image. Loading fills the fields
 * from the first stored region, creating a full-chip one if none exists. The acquire button grabs
 * one frame and draws the current fields as a selection, and mouse selections flow back into the
 * fields. Chip coordinates in the fields are 1-based and converted to view pixels through the
 * ratio of document width to view width. Only the save button writes the fields into the
 * detector's first region.
 */
using DetectorAndorCMOS;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PeldaRa.Controls.Document.Views;

namespace DetectorAndor.Windows
{
    /// <summary>
    /// Interaction logic for WindowRoiSelection.xaml
    /// </summary>
    public partial class WindowRoiSelection : Window
    {
        /// <summary>
        /// When true, a mouse selection also copies the region height into the vertical binning;
        /// clicking the link icon toggles it.
        /// </summary>
        private bool isHeightBinConnected = true;
        /// <summary>
        /// Must be set before the window loads; the ROI code casts it to the Andor detector type.
        /// </summary>
        public PeldaRa.Hardware.Detector.DetectorBase detector = null;

        public WindowRoiSelection()
        {
            InitializeComponent();

            this.Loaded += Window_Loaded;
        }

        /// <summary>
        /// Get video image from camera
        /// </summary>
        private bool GetImage()
        {
            // Opens the detector, takes one frame and aborts straight after so the camera is not
            // left acquiring; returns false if opening fails or no frame comes back.
            if (detector.Open())
            {
                PeldaRa.Document.Frame frame = (detector as DetectorAndorCMOS.Detector).AcquireImageAsFrameFast();
                detector.Abort();

                if (frame != null)
                {
                    PeldaRa.Document.Document doc = new PeldaRa.Document.Document(frame);

                    docControl.Documents.Clear();
                    docControl.Document = doc;
                    docControl.Update(false);

                    PeldaRa.Controls.Document.Views.ViewImage view = docControl.CurrentView as PeldaRa.Controls.Document.Views.ViewImage;

                    if (view != null)
                    {
                        // Chip-to-view conversion: with a 2048-pixel-wide image shown 1024 pixels
                        // wide, scale is 2, so X = 101 becomes view x 50 after removing the
                        // 1-based offset, and W = 400 becomes 200.
                        double scale = (double)docControl.Document.xDim / (double)view.xDimView;

                        int x = (int)(((double)ctrlCustomX.Value - 1) / scale);
                        int y = (int)(((double)ctrlCustomY.Value - 1) / scale);
                        int w = (int)(((double)ctrlCustomW.Value) / scale);
                        int h = (int)(((double)ctrlCustomH.Value) / scale);

                        view.SetSelectionRectangleAxisBased(new Rect(x, y, w, h));
                    }

                    return true;
                }
            }

            return false;
        }

        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing before adding keeps a single subscription even if Loaded fires more than
            // once.
            docControl.DocumentViewChanged -= DocControl_DocumentViewChanged;
            docControl.DisplayModeChanged -= DocControl_DisplayModeChanged;
            docControl.DocumentViewChanged += DocControl_DocumentViewChanged;
            docControl.DisplayModeChanged += DocControl_DisplayModeChanged;

            if (detector != null)
            {
                DetectorAndorCMOS.Detector andor = detector as DetectorAndorCMOS.Detector;
                if (andor == null)
                    return;
                // With no stored region, a default covering the whole chip is created, with
                // vertical binning set to the full chip height.
                if (andor.Settings.ROI.ROIs.Length == 0)
                {
                    andor.Settings.ROI.ROIs = new PeldaRa.Hardware.Detector.RegionDefinition[1];
                    andor.Settings.ROI.ROIs[0].x1 = 1;
                    andor.Settings.ROI.ROIs[0].x2 = (ushort)andor.Properties.ChipInfo.Size.Width;
                    andor.Settings.ROI.ROIs[0].xbin = 1;
                    andor.Settings.ROI.ROIs[0].y1 = 1;
                    andor.Settings.ROI.ROIs[0].y2 = (ushort)andor.Properties.ChipInfo.Size.Height;
                    andor.Settings.ROI.ROIs[0].ybin = (ushort)andor.Properties.ChipInfo.Size.Height;
                }
                // Width and height fields are bounded to 1 through the chip size along their axis.
                ctrlCustomW.Minimum = 1;
                ctrlCustomH.Minimum = 1;
                ctrlCustomW.Maximum = (int)andor.Properties.ChipInfo.Size.Width;
                ctrlCustomH.Maximum = (int)andor.Properties.ChipInfo.Size.Height;

                PeldaRa.Hardware.Detector.RegionDefinition roi = andor.Settings.ROI.ROIs[0];

                ctrlCustomX.Value = (int)roi.x1;
                ctrlCustomW.Value = roi.WidthRaw;
                ctrlCustomBinWidth.Value = (int)roi.xbin;

                ctrlCustomY.Value = (int)roi.y1;
                ctrlCustomH.Value = roi.HeightRaw;
                ctrlCustomBinHeight.Value = (int)roi.ybin;
            }

        }

        private void DocControl_DocumentViewChanged(PeldaRa.Controls.Document.DocumentControl sender, PeldaRa.Controls.Document.Views.ViewBase view)
        {
            if (docControl == null)
                return;
        }

        private void DocControl_DisplayModeChanged(object sender, RoutedEventArgs e)
        {
            // Only image views raise mouse selection events; the handler is attached to the
            // current view after each display-mode change, and the removal first prevents
            // duplicates.
            if (e.Source is ViewImage)
            {
                ViewImage viewImage = docControl.CurrentView as ViewImage;
                viewImage.OnMouseSelectionChanged -= View_OnMouseSelectionChanged;
                viewImage.OnMouseSelectionChanged += View_OnMouseSelectionChanged;
            }
        }

        private void View_OnMouseSelectionChanged()
        {

            // Any exception here is swallowed, so a failure partway leaves the fields updated only
            // up to that point.
            try
            {
                if (docControl.Document == null)
                    return;
                DetectorAndorCMOS.DetectorProperties properties = (detector as DetectorAndorCMOS.Detector).Properties;
                PeldaRa.Library.PlugInSystem.Selection s = docControl.SelectedRectangle;
                if (!s.IsValid)
                    return;
                PeldaRa.Controls.Document.Views.ViewImage view = docControl.CurrentView as PeldaRa.Controls.Document.Views.ViewImage;
                if (view == null)
                    return;
                // Inverse of the mapping in GetImage: view x 50 with scale 2 gives chip x 101, and
                // a selection 199 pixels wide gives (199 + 1) * 2 = 400.
                double scale = (double)docControl.Document.xDim / (double)view.xDimView;

                int x = (int)(s.RectanglePixelCoordinates.X * scale + 1);
                // Each coordinate and size is clamped to 0 through the chip dimension along its
                // axis.
                x = Math.Max(0, x);
                x = Math.Min((int)properties.ChipInfo.Size.Width, x);

                int y = (int)(s.RectanglePixelCoordinates.Y * scale + 1);
                y = Math.Max(0, y);
                y = Math.Min((int)properties.ChipInfo.Size.Height, y);

                int w = (int)((s.RectanglePixelCoordinates.Width + 1) * scale);
                w = Math.Max(0, w);
                w = Math.Min((int)properties.ChipInfo.Size.Width, w);

                int h = (int)((s.RectanglePixelCoordinates.Height + 1) * scale);
                h = Math.Max(0, h);
                h = Math.Min((int)properties.ChipInfo.Size.Height, h);


                ctrlCustomX.Value = x;
                ctrlCustomY.Value = y;
                ctrlCustomW.Value = w;
                ctrlCustomH.Value = h;
                // Linked mode keeps vertical binning equal to the height, so the whole selected
                // height is binned together.
                if (isHeightBinConnected)
                    ctrlCustomBinHeight.Value = ctrlCustomH.Value;
            }
            catch (Exception)
            {
            }
        }

        private void WindowRoiSelection_OnEndRender(PeldaRa.Library.RenderEventArgs e)
        {
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Save turns the fields into the inclusive bounds kept by the region: x1 = 1 with
            // width 2048 gives x2 = 2048, and the same holds vertically.
            if (sender == buttonSave)
            {
                DetectorAndorCMOS.Detector andor = detector as DetectorAndorCMOS.Detector;
                if (andor == null)
                    return;
                // Creates slot 0 when the region list is empty so there is always a place to
                // write.
                if (andor.Settings.ROI.ROIs.Length == 0)
                    andor.Settings.ROI.ROIs = new PeldaRa.Hardware.Detector.RegionDefinition[1];

                PeldaRa.Hardware.Detector.RegionDefinition roi = andor.Settings.ROI.ROIs[0];
                roi.x1 = (ushort)ctrlCustomX.Value;
                roi.x2 = (ushort)(roi.x1 + ctrlCustomW.Value - 1);
                roi.xbin = (ushort)ctrlCustomBinWidth.Value;

                roi.y1 = (ushort)ctrlCustomY.Value;
                roi.y2 = (ushort)(roi.y1 + ctrlCustomH.Value - 1);
                roi.ybin = (ushort)ctrlCustomBinHeight.Value;

                // The edited region is stored back into slot 0 before the window closes.
                andor.Settings.ROI.ROIs[0] = roi;

                this.Close();
            }
            else if (sender == buttonClose)
            {
                this.Close();
            }
            else if (sender == buttonAcquire)
            {
                GetImage();
            }
        }

        private void Image_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Toggles the height-to-binning link and swaps the icon to show whether it is closed
            // or open.
            isHeightBinConnected = !isHeightBinConnected;
            if (isHeightBinConnected)
                ctrlImageConnection.Source = Global.GetImageFromURI("pack://application:,,,/PeldaRa.Resources;component/Images/ConnectionClosed.png").Source;
            else
                ctrlImageConnection.Source = Global.GetImageFromURI("pack://application:,,,/PeldaRa.Resources;component/Images/ConnectionOpened.png").Source;

        }
    }
}
