/*
 * Dialog for choosing a detector's custom region of interest. It captures a frame with the system
 * shutter opened and shows it in a document control. It keeps a mouse-drawn selection in step with
 * the X, Y, width, height and binning editors. The caller sets detector before showing the window,
 * and the first custom region seeds the editors on load. On Save that region is replaced, or added
 * if there is none, and isSaved turns true. Editor values are sensor pixels starting at 1, while
 * the view works in view pixels starting at 0, scaled by document width over view width.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DetectorPiCam.Classes;
using PeldaRa.Controls.Document;
using PeldaRa.Controls.Document.Views;
using ViewBase = PeldaRa.Controls.Document.Views.ViewBase;
using PeldaRa.Controls.General.Editors;
using PeldaRa.Document;
using Frame = PeldaRa.Document.Frame;
using PeldaRa.Hardware.ArduinoHardware;
using PeldaRa.Hardware.Detector;
using PeldaRa.Hardware.Setup;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;


namespace DetectorPiCam.Windows
{
    public partial class WindowRoiSelection : Window
    {
        /// <summary>
        /// While true, each new mouse selection also copies the selected height into the vertical
        /// bin editor; clicking the connection image toggles it.
        /// </summary>
        private bool isHeightBinConnected = true;

        /// <summary>
        /// Set only by Save, so the caller can tell a saved region from a plain close.
        /// </summary>
        public bool isSaved = false;

        /// <summary>
        /// Must be a Detector before Acquire is pressed or a selection is drawn, since both paths
        /// cast it and use it directly.
        /// </summary>
        public DetectorBase detector = null;


        public WindowRoiSelection()
        {
            InitializeComponent();

            // Handlers and editor values are set up in Loaded rather than here.
            this.Loaded += Window_Loaded;
        }

        public void OpenSystemShutter()
        {
            // The active setup is found by name from the application settings; with no setup or no
            // motor shutter nothing happens.
            Setup setup = Setup.ByName(PeldaRa.Library.Global.application.ApplicationSettings.Settings.General.ActiveSetup);
            if (setup != null)
            {
                Motor shutter = setup.GetSystemShutter() as Motor;
                if (shutter != null)
                {
                    // The shutter motor is driven through its parent controller; a parent of any
                    // other type is ignored.
                    if (shutter.parent is MultiControl)
                        (shutter.parent as MultiControl).OpenShutter();
                    else if (shutter.parent is AlignmentControl)
                        (shutter.parent as AlignmentControl).OpenShutter();
                }
            }
        }
        /// <summary>
        /// Mirrors OpenSystemShutter, calling CloseShutter on the same parent types.
        /// </summary>
        public void CloseSystemShutter()
        {
            Setup setup = Setup.ByName(PeldaRa.Library.Global.application.ApplicationSettings.Settings.General.ActiveSetup);
            if (setup != null)
            {
                Motor shutter = setup.GetSystemShutter() as Motor;
                if (shutter != null)
                {
                    if (shutter.parent is MultiControl)
                        (shutter.parent as MultiControl).CloseShutter();
                    else if (shutter.parent is AlignmentControl)
                        (shutter.parent as AlignmentControl).CloseShutter();
                }
            }
        }

        private bool GetImage()
        {
            // The shutter opens before the detector and closes after it whatever the outcome, so a
            // failed Open or empty frame still closes it.
            OpenSystemShutter();
            bool result = false;
            if (detector.Open())
            {
                Frame frame = (detector as Detector).AcquireImageAsFrameFast();
                if (frame != null)
                {
                    Document pcCurrentDocument = new Document(frame);
                    // Old documents are cleared so only the newest frame stays in the control.
                    docControl.Documents.Clear();
                    docControl.Document = pcCurrentDocument;
                    docControl.Update(false);

                    ViewImage imageView = docControl.CurrentView as ViewImage;
                    if (imageView != null)
                    {
                        // The editors are mapped into view pixels, e.g. xDim 2048 over xDimView
                        // 1024 gives scale 2, so X 101 becomes (101-1)/2 = 50 and width 400
                        // becomes 200.
                        double dimscale = ((double)docControl.Document.xDim) / ((double)imageView.xDimView);
                        int x = (int)((ctrlCustomX.Value - 1) / dimscale);
                        int y = (int)((ctrlCustomY.Value - 1) / dimscale);
                        int w = (int)(ctrlCustomW.Value / dimscale);
                        int h = (int)(ctrlCustomH.Value / dimscale);
                        imageView.SetSelectionRectangleAxisBased(new Rect(x, y, w, h));
                    }
                    result = true;
                }
            }
            CloseSystemShutter();
            return result;
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing before adding keeps the handlers attached once even if Loaded fires again.
            docControl.DocumentViewChanged -= DocControl_DocumentViewChanged;
            docControl.DisplayModeChanged -= DocControl_DisplayModeChanged;

            docControl.DocumentViewChanged += DocControl_DocumentViewChanged;
            docControl.DisplayModeChanged += DocControl_DisplayModeChanged;

            if (detector != null)
            {
                Detector _detect = detector as Detector;
                // With no Detector or no custom region, the editors keep their defaults and get no
                // sensor limits.
                if (_detect == null || _detect.Settings.RegionOfInterest.CustomRegionOfInterests.Count == 0) return;

                ctrlCustomW.Minimum = 1;
                ctrlCustomH.Minimum = 1;

                // Only width and height are limited to the sensor size here; X and Y get no
                // bounds.
                ctrlCustomW.Maximum = (int)_detect.Properties.Sensor.Size.Width;
                ctrlCustomH.Maximum = (int)_detect.Properties.Sensor.Size.Height;

                RegionDefinition region = _detect.Settings.RegionOfInterest.CustomRegionOfInterests[0];
                ctrlCustomX.Value = (int)region.x1;
                ctrlCustomW.Value = region.WidthRaw;
                ctrlCustomBinWidth.Value = (int)region.xbin;
                ctrlCustomY.Value = (int)region.y1;
                ctrlCustomH.Value = region.HeightRaw;
                ctrlCustomBinHeight.Value = (int)region.ybin;

            }
        }
        private void DocControl_DocumentViewChanged(DocumentControl sender, ViewBase view)
        {
            if (docControl == null)
                return;
           
        }
        private void DocControl_DisplayModeChanged(object sender, RoutedEventArgs e)
        {
            if (e.Source is ViewImage)
            {
                ViewImage imageView = docControl.CurrentView as ViewImage;
                // Removed first so that repeated display-mode changes do not attach the handler
                // twice.
                imageView.OnMouseSelectionChanged -= View_OnMouseSelectionChanged;
                imageView.OnMouseSelectionChanged += View_OnMouseSelectionChanged;
            }
        }

        private void View_OnMouseSelectionChanged()
        {
            try
            {
                if (docControl.Document == null)
                    return;

                DetectorPiCam.Classes.Properties detectProp = (detector as Detector).Properties;

                Selection selection = docControl.SelectedRectangle;
                if (!selection.IsValid)
                    return;

                ViewImage imageView = docControl.CurrentView as ViewImage;
                if (imageView == null)
                    return;

                // This is the inverse of GetImage: view X 50 with scale 2 gives 50*2+1 = 101, and
                // view width 199 gives (199+1)*2 = 400.
                double scale = ((double)docControl.Document.xDim) / ((double)imageView.xDimView);
                int x = (int)((selection.RectanglePixelCoordinates.X) * scale + 1);
                // Each value is clamped on its own to between 0 and the sensor size; the sum of X
                // and width is not checked.
                x = Math.Max(0, x);
                x = Math.Min((int)detectProp.Sensor.Size.Width, x);

                int y = (int)((selection.RectanglePixelCoordinates.Y) * scale + 1);
                y = Math.Max(0, y);
                y = Math.Min((int)detectProp.Sensor.Size.Height, y);

                int w = (int)((selection.RectanglePixelCoordinates.Width + 1) * scale);

                w = Math.Max(0, w);
                w = Math.Min((int)detectProp.Sensor.Size.Width, w);

                int h = (int)((selection.RectanglePixelCoordinates.Height + 1) * scale);

                h = Math.Max(0, h);
                h = Math.Min((int)detectProp.Sensor.Size.Height, h);

                ctrlCustomX.Value = x;
                ctrlCustomY.Value = y;
                ctrlCustomW.Value = w;
                ctrlCustomH.Value = h;
                // Linked binning makes the vertical bin equal to the whole selected height.
                if (isHeightBinConnected)
                    ctrlCustomBinHeight.Value = ctrlCustomH.Value;
            }
            catch (Exception)
            {

            }
        }

        private void WindowRoiSelection_OnEndRender(RenderEventArgs e)
        {
          
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (sender == buttonSave)
            {
                Detector _detect = detector as Detector;
                if (_detect == null) return;
                RegionDefinition rt = new RegionDefinition();
                // The end coordinates are inclusive: X 101 with width 400 gives x2 = 101+400-1 =
                // 500.
                rt.x1 = (ushort)ctrlCustomX.Value;
                rt.x2 = (ushort)(rt.x1+ ctrlCustomW.Value - 1);
                rt.xbin = (ushort)ctrlCustomBinWidth.Value;
                rt.y1 = (ushort)ctrlCustomY.Value;
                rt.y2 = (ushort)(rt.y1 + ctrlCustomH.Value - 1);
                rt.ybin = (ushort)ctrlCustomBinHeight.Value;
                // Only the first custom region is edited; it is added when the list is empty and
                // overwritten otherwise.
                if (_detect.Settings.RegionOfInterest.CustomRegionOfInterests.Count==0)
                    _detect.Settings.RegionOfInterest.CustomRegionOfInterests.Add(rt);
                else _detect.Settings.RegionOfInterest.CustomRegionOfInterests[0] = rt;
                // Set before Close so the flag is ready once the dialog returns.
                isSaved = true;
                this.Close();
            }
            else if (sender == buttonClose)
            {
                this.Close();
            }
            else if (sender == buttonAcquire)
            {
                // The result of GetImage is ignored; if acquisition fails, the view keeps whatever
                // it showed before.
                GetImage();
            }
        }

        /// <summary>
        /// Clicking the image flips the height-bin link and swaps the icon between the closed
        /// (linked) and opened pictures.
        /// </summary>
        private void Image_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

            //Toggling the checkbox
            isHeightBinConnected = !isHeightBinConnected;

            //Changing the checkbox image
            if (isHeightBinConnected)
                ctrlImageConnection.Source = Global.GetImageFromURI("pack://application:,,,/PeldaRa.Resources;component/Images/ConnectionClosed.png").Source;
            else
                ctrlImageConnection.Source = Global.GetImageFromURI("pack://application:,,,/PeldaRa.Resources;component/Images/ConnectionOpened.png").Source;

        }
    }
}
