/*
 * Lets the user pick a detector region of interest, either by typing X, Y, width, height and
 * binning values or by dragging a rectangle on an acquired image. When the window loads, the
 * inputs are filled from the first custom region of the detector the caller supplied. Acquire
 * opens the detector, shows a frame and draws the current inputs on it as a rectangle. Mouse
 * selections are scaled back to detector pixels and written into the inputs. Save builds a region
 * from the inputs, stores it as the first custom region, sets isSaved and closes; the detector is
 * treated as a Ninox.Detector throughout.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace GalneTec.Windows
{
    /// <summary>
    /// Interaction logic for WindowRoiSelection.xaml
    /// </summary>
    public partial class WindowRoiSelection : Window
    {
        /// <summary>
        /// While true, each mouse selection also copies the new height into the height binning
        /// input; clicking the connection image toggles it.
        /// </summary>
        private bool isHeightBinConnected = true;

        /// <summary>
        /// Set only by Save, so the caller can tell a saved close from a plain close.
        /// </summary>
        public bool isSaved = false;
        /// <summary>
        /// The caller must assign this before the window loads; the window reads the detector's
        /// settings and writes back into them directly.
        /// </summary>
        public PeldaRa.Hardware.Detector.DetectorBase detector = null;

        #region Constructor
        public WindowRoiSelection()
        {
            this.InitializeComponent();
            this.Loaded += this.Window_Loaded;
        }

        private bool GetImage()
        {
            // Returns false if the detector does not open or gives no frame; otherwise it replaces
            // the shown documents with the new frame and returns true.
            if (detector.Open())
            {
                PeldaRa.Document.Frame img = ((Ninox.Detector)detector).AcquireImageAsFrame();

                if (img != null)
                {
                    PeldaRa.Document.Document doc = new PeldaRa.Document.Document(img);

                    docControl.Documents.Clear();
                    docControl.Document = doc;
                    docControl.Update(false);

                    if (docControl.CurrentView is PeldaRa.Controls.Document.Views.ViewImage viewImage)
                    {
                        // This is image pixels per view pixel: a 2048-wide image shown 512 wide
                        // gives 4.
                        double viewToImageFactor = (double)docControl.Document.xDim / viewImage.xDimView;

                        // The inputs are 1-based and the view is 0-based, so one is subtracted
                        // before scaling down: input X 401 at factor 4 maps to view x 100.
                        int x = (int)((ctrlCustomX.Value - 1) / viewToImageFactor);
                        int y = (int)((ctrlCustomY.Value - 1) / viewToImageFactor);
                        int Width = (int)(ctrlCustomW.Value / viewToImageFactor);
                        int Height = (int)(ctrlCustomH.Value / viewToImageFactor);

                        viewImage.SetSelectionRectangleAxisBased(new Rect(x, y, Width, Height));
                    }

                    return true;
                }
            }

            return false;
        }

        #endregion

        #region Event Methods

        // Perform Startup Updates and Visual / UI Initialization here.
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing each handler before adding it keeps a single subscription if Loaded runs
            // more than once.
            docControl.DocumentViewChanged -= DocControl_DocumentViewChanged;
            docControl.DisplayModeChanged -= DocControl_DisplayModeChanged;
            docControl.DocumentViewChanged += DocControl_DocumentViewChanged;
            docControl.DisplayModeChanged += DocControl_DisplayModeChanged;

            if (detector != null)
            {
                Ninox.Detector det = detector as Ninox.Detector;

                // Without a Ninox detector or at least one custom region, the inputs keep their
                // defaults and no limits are set.
                if (det == null || det.Settings.RegionOfInterest.CustomRegionOfInterests.Count == 0)
                    return;

                ctrlCustomW.Minimum = 1;
                ctrlCustomH.Minimum = 1;

                // Width and height are limited to the sensor's active area.
                ctrlCustomW.Maximum = det.Settings.Sensor.ActiveAreaWidth;
                ctrlCustomH.Maximum = det.Settings.Sensor.ActiveAreaHeight;


                //  Set default ROI settings.
                PeldaRa.Hardware.Detector.RegionDefinition region = det.Settings.RegionOfInterest.CustomRegionOfInterests[0];

                // Only the first custom region is shown; x1 and y1 go straight into the 1-based X
                // and Y inputs.
                ctrlCustomX.Value = (int)region.x1;
                ctrlCustomW.Value = region.WidthRaw;
                ctrlCustomBinWidth.Value = (int)region.xbin;

                ctrlCustomY.Value = (int)region.y1;
                ctrlCustomH.Value = region.HeightRaw;
                ctrlCustomBinHeight.Value = (int)region.ybin;
            }
        }
        private void DocControl_DocumentViewChanged(PeldaRa.Controls.Document.DocumentControl sender, PeldaRa.Controls.Document.Views.ViewBase view)
        {
        }
        private void DocControl_DisplayModeChanged(object sender, RoutedEventArgs e)
        {
            // Selection tracking is hooked whenever an image view is the source of a display mode
            // change.
            if (e.Source is PeldaRa.Controls.Document.Views.ViewImage)
            {
                PeldaRa.Controls.Document.Views.ViewImage cView = docControl.CurrentView as PeldaRa.Controls.Document.Views.ViewImage;

                //  Attach once.
                cView.OnMouseSelectionChanged -= View_OnMouseSelectionChanged;
                cView.OnMouseSelectionChanged += View_OnMouseSelectionChanged;
            }
        }

        private void View_OnMouseSelectionChanged()
        {
            // Any exception while reading the selection or setting the inputs is swallowed by the
            // empty catch, so some inputs may already be updated.
            try
            {
                if (docControl.Document == null)
                    return;

                Ninox.Classes.Properties properties = ((Ninox.Detector)detector).Properties;
                Size detectorArea = new Size(((Ninox.Detector)detector).Settings.Sensor.ActiveAreaWidth,
                                             ((Ninox.Detector)detector).Settings.Sensor.ActiveAreaHeight);

                PeldaRa.Library.PlugInSystem.Selection selection = docControl.SelectedRectangle;

                if (!selection.IsValid)
                    return;

                if (docControl.CurrentView is PeldaRa.Controls.Document.Views.ViewImage imageView)
                {
                    // This is the same factor GetImage uses, applied here in the other direction,
                    // from view to image.
                    double viewToImageFactor = (double)docControl.Document.xDim / imageView.xDimView;

                    // Scaling up and adding one gives 1-based image pixels, so view x 100 at
                    // factor 4 gives 401, which is then clamped to the range from 0 to the sensor
                    // width.
                    int x = (int)(selection.RectanglePixelCoordinates.X * viewToImageFactor + 1);

                    x = Math.Max(0, x);
                    x = Math.Min((int)detectorArea.Width, x);

                    int y = (int)(selection.RectanglePixelCoordinates.Y * viewToImageFactor + 1);

                    y = Math.Max(0, y);
                    y = Math.Min((int)detectorArea.Height, y);

                    // One is added before scaling, so a view width of 49 at factor 4 gives 200
                    // image pixels.
                    int Width = (int)((selection.RectanglePixelCoordinates.Width + 1) * viewToImageFactor);

                    Width = Math.Max(0, Width);
                    Width = Math.Min((int)detectorArea.Width, Width);

                    int Height = (int)((selection.RectanglePixelCoordinates.Height + 1) * viewToImageFactor);

                    Height = Math.Max(0, Height);
                    Height = Math.Min((int)detectorArea.Height, Height);


                    ctrlCustomX.Value = x;
                    ctrlCustomY.Value = y;
                    ctrlCustomW.Value = Width;
                    ctrlCustomH.Value = Height;

                    // The height bin follows the height value while the link is closed.
                    if (isHeightBinConnected)
                        ctrlCustomBinHeight.Value = ctrlCustomH.Value;
                }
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
                if (sender == this.buttonSave)
                {
                    Ninox.Detector det = detector as Ninox.Detector;

                    if (det == null)
                        return;

                    PeldaRa.Hardware.Detector.RegionDefinition region;
                    region = new PeldaRa.Hardware.Detector.RegionDefinition();

                    // The region end is inclusive, so X 1 with width 100 gives x2 100; the casts
                    // truncate to ushort.
                    region.x1 = (ushort)ctrlCustomX.Value;
                    region.x2 = (ushort)(region.x1 + ctrlCustomW.Value - 1);
                    region.xbin = (ushort)ctrlCustomBinWidth.Value;

                    region.y1 = (ushort)ctrlCustomY.Value;
                    region.y2 = (ushort)(region.y1 + ctrlCustomH.Value - 1);
                    region.ybin = (ushort)ctrlCustomBinHeight.Value;

                    // Only index 0 is written; any other custom regions are left unchanged.
                    if (det.Settings.RegionOfInterest.CustomRegionOfInterests.Count == 0)
                        det.Settings.RegionOfInterest.CustomRegionOfInterests.Add(region);
                    else
                        det.Settings.RegionOfInterest.CustomRegionOfInterests[0] = region;

                    isSaved = true;

                    this.Close();
                }
                else if (sender == this.buttonClose)
                {
                    this.Close();
                }
            else if (sender == this.buttonAcquire)
            {
                // The result is ignored; if acquisition fails, the previous image and selection
                // stay on screen.
                this.GetImage();
            }
        }

        #endregion

        private void Image_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Flips the height link and swaps the icon, showing the closed icon while the link is
            // on.
            isHeightBinConnected = !isHeightBinConnected;

            if (isHeightBinConnected)
                ctrlImageConnection.Source = GalneTec.Ninox.Global.GetImageFromURI("pack://application:,,,/PeldaRa.Resources;component/Images/ConnectionClosed.png").Source;
            else
                ctrlImageConnection.Source = GalneTec.Ninox.Global.GetImageFromURI("pack://application:,,,/PeldaRa.Resources;component/Images/ConnectionOpened.png").Source;
        }
    }
}
