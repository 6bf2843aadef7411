/*
 * Provides a dialog for choosing the detector's region of interest and binning. The caller assigns
 * the detector field before showing it. On load, the position, size and binning editors are filled
 * from the detector's ROI settings, and the size editors are limited to the sensor size. Acquire
 * opens the system shutter, grabs one frame into the document view and closes the shutter.
 * Dragging a selection in that image view converts it from view pixels to detector pixels and
 * fills the editors. Save writes the editors back as an inclusive ROI, sets isSaved and closes, so
 * the caller can tell a saved dialog from a cancelled one.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PeldaRa.Library.PlugInSystem;

namespace DetectorSYSALIO.Windows
{
    /// <summary>
    /// Interaction logic for WindowRoiSelection.xaml
    /// </summary>
    public partial class WindowRoiSelection : Window
    {
        /// <summary>
        /// When true, each new mouse selection also copies its computed height value into the
        /// vertical binning editor. Clicking the connection image toggles it.
        /// </summary>
        bool isHeightBinConnected = true;
        /// <summary>
        /// Set only by Save; it stays false when the window is closed any other way.
        /// </summary>
        public bool isSaved = false;
        /// <summary>
        /// Must be a Detector for load, save and acquire to work; with other DetectorBase types,
        /// Window_Loaded and Save return early.
        /// </summary>
        public PeldaRa.Hardware.Detector.DetectorBase detector = null;

        public WindowRoiSelection()
        {
            InitializeComponent();
            this.Loaded += Window_Loaded;
        }
        /// <summary>
        /// Opens the systemShutter
        /// </summary>
        public void OpenSystemShutter()
        {
            // The active setup is looked up by the name stored in the application settings. When
            // no setup or no Motor-typed system shutter is found, nothing happens.
            var setup = PeldaRa.Hardware.Setup.Setup.ByName(PeldaRa.Library.Global.application.ApplicationSettings.Settings.General.ActiveSetup);
            if (setup != null)
            {
                var shutter = (setup.GetSystemShutter() as PeldaRa.Hardware.ArduinoHardware.Motor);
                if (shutter != null)
                {
                    // The shutter is driven through its parent controller; parents of any other
                    // type leave the shutter unchanged.
                    if (shutter.parent is PeldaRa.Hardware.ArduinoHardware.MultiControl)
                        (shutter.parent as PeldaRa.Hardware.ArduinoHardware.MultiControl).OpenShutter();
                    else if (shutter.parent is PeldaRa.Hardware.ArduinoHardware.AlignmentControl)
                        (shutter.parent as PeldaRa.Hardware.ArduinoHardware.AlignmentControl).OpenShutter();
                }
            }
        }
        /// <summary>
        /// Closes the systemShutter
        /// </summary>
        public void CloseSystemShutter()
        {
            // Mirrors OpenSystemShutter, with the same setup lookup and parent dispatch.
            var setup = PeldaRa.Hardware.Setup.Setup.ByName(PeldaRa.Library.Global.application.ApplicationSettings.Settings.General.ActiveSetup);
            if (setup != null)
            {
                var shutter = (setup.GetSystemShutter() as PeldaRa.Hardware.ArduinoHardware.Motor);
                if (shutter != null)
                {
                    if (shutter.parent is PeldaRa.Hardware.ArduinoHardware.MultiControl)
                        (shutter.parent as PeldaRa.Hardware.ArduinoHardware.MultiControl).CloseShutter();
                    else if (shutter.parent is PeldaRa.Hardware.ArduinoHardware.AlignmentControl)
                        (shutter.parent as PeldaRa.Hardware.ArduinoHardware.AlignmentControl).CloseShutter();
                }
            }
        }
        private bool GetImage()
        {
            // The shutter is opened before the detector is opened and closed after the
            // acquisition, whether or not a frame was obtained.
            OpenSystemShutter();
            bool isOk = false;
            if ((detector as Detector).Open())
            {
                PeldaRa.Document.Frame frame = (detector as Detector).AcquireImageAsFrame();
                if (frame != null)
                {
                    PeldaRa.Document.Document document = new PeldaRa.Document.Document(frame);
                    // Existing documents are cleared so that the view holds only the new frame.
                    docControl.Documents.Clear();
                    docControl.Document = document;
                    docControl.Update(false);
                    PeldaRa.Controls.Document.Views.ViewImage viewimage = docControl.CurrentView as PeldaRa.Controls.Document.Views.ViewImage;
                    if (viewimage != null)
                    {
                        // Ratio of image pixels to view pixels: a frame 2048 pixels wide shown
                        // 1024 pixels wide gives 2.
                        double scaleFactor = (double)docControl.Document.xDim / viewimage.xDimView;
                        int x = (int)((ctrlCustomX.Value - 1) / scaleFactor);
                        int y = (int)((ctrlCustomY.Value - 1) / scaleFactor);
                        int w = (int)((ctrlCustomW.Value) / scaleFactor);
                        int h = (int)((ctrlCustomH.Value) / scaleFactor);
                    }
                    isOk = true;
                }
            }
            isOk = false;
            CloseSystemShutter();
            return isOk;
        }
        #region Event Handler

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Detaching first keeps a repeated Loaded event from attaching the handlers twice.
            docControl.DocumentViewChanged -= DocControl_DocumentViewChanged;
            docControl.DisplayModeChanged -= DocControl_DisplayModeChanged;

            docControl.DocumentViewChanged += DocControl_DocumentViewChanged;
            docControl.DisplayModeChanged += DocControl_DisplayModeChanged;

            if (detector != null)
            {
                Detector d = detector as Detector;
                if (d == null) return;
                // Width and height are limited to between 1 and the sensor size in pixels.
                ctrlCustomW.Minimum = 1;
                ctrlCustomH.Minimum = 1;

                ctrlCustomW.Maximum = (int)d.Size.Width;
                ctrlCustomH.Maximum = (int)d.Size.Height;

                ctrlCustomX.Value = d.Settings.ROI.Left;
                ctrlCustomW.Value = d.Settings.ROI.GetWidth();
                ctrlCustomBinWidth.Value = d.Settings.ROI.BinningX;

                ctrlCustomY.Value = d.Settings.ROI.Top;
                ctrlCustomH.Value = d.Settings.ROI.GetHeight();
                ctrlCustomBinHeight.Value = d.Settings.ROI.BinningY;
            }
        }

        void DocControl_DocumentViewChanged(PeldaRa.Controls.Document.DocumentControl sender, PeldaRa.Controls.Document.Views.ViewBase view)
        {
            if (docControl == null) return; //Not Yet initialized
        }

        void DocControl_DisplayModeChanged(object sender, RoutedEventArgs e)
        {
            // When the image view becomes current, its selection event is hooked. It is detached
            // first because the display mode can switch to the image view more than once.
            if (e.Source is PeldaRa.Controls.Document.Views.ViewImage)
            {
                PeldaRa.Controls.Document.Views.ViewImage v = docControl.CurrentView as PeldaRa.Controls.Document.Views.ViewImage;
                v.OnMouseSelectionChanged -= View_OnMouseSelectionChanged;
                v.OnMouseSelectionChanged += View_OnMouseSelectionChanged;
            }
        }

        void View_OnMouseSelectionChanged()
        {
            // Any exception during the conversion is swallowed, leaving whichever editors were
            // already updated.
            try
            {
                if (docControl.Document == null) return;
                Selection selec = docControl.SelectedRectangle;

                if (!selec.IsValid) return;

                PeldaRa.Controls.Document.Views.ViewImage viewImage = docControl.CurrentView as PeldaRa.Controls.Document.Views.ViewImage;
                if (viewImage == null) return;

                // Selection coordinates are in view pixels and are multiplied up to detector
                // pixels: with scale 2, a selection starting at X 100 gives xMin 200.
                double scale = (double)docControl.Document.xDim / viewImage.xDimView;
                int xMin = (int)(selec.RectanglePixelCoordinates.X * scale);
                // Each of the four values is clamped to between 0 and the sensor dimension along
                // its axis.
                xMin = Math.Max(0, xMin);
                xMin = System.Math.Min((int)detector.Size.Width, xMin);

                int yMin = (int)(selec.RectanglePixelCoordinates.Y * scale);
                yMin = Math.Max(0, yMin);
                yMin = System.Math.Min((int)detector.Size.Height, yMin);

                // The selection's Width and Height are scaled after adding one: Width 99 at scale
                // 2 gives 200, which is then clamped to the sensor width.
                int xMax = (int)((selec.RectanglePixelCoordinates.Width + 1) * scale);
                xMax = Math.Max(0, xMax);
                xMax = System.Math.Min((int)detector.Size.Width, xMax);

                int yMax = (int)((selec.RectanglePixelCoordinates.Height + 1) * scale);
                yMax = Math.Max(0, yMax);
                yMax = System.Math.Min((int)detector.Size.Height, yMax);

                ctrlCustomX.Value = xMin;
                ctrlCustomY.Value = yMin;
                ctrlCustomW.Value = xMax;
                ctrlCustomH.Value = yMax;

                // With coupling on, the vertical binning editor receives the same value as the
                // height editor.
                if (isHeightBinConnected)
                    ctrlCustomBinHeight.Value = yMax;
            }
            catch (Exception)
            {
            }
        }

        private void WindowRoiSelection_OnEndRender(PeldaRa.Library.RenderEventArgs e)
        {

        }

        /// <summary>
        /// One handler serves the Save, Close and Acquire buttons, which are told apart by sender.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (sender == buttonSave)
            {
                Detector d = detector as Detector;
                if (d == null) return;
                int binHeight = ctrlCustomBinHeight.Value;
                int binWidth = ctrlCustomBinWidth.Value;

                d.Settings.ROI.Left = ctrlCustomX.Value;
                // Right and Bottom are inclusive pixel indices: X 10 with width 100 gives Right
                // 109, and the same holds for Y and Bottom.
                d.Settings.ROI.Right = ctrlCustomW.Value + ctrlCustomX.Value - 1;
                d.Settings.ROI.Top = ctrlCustomY.Value;
                d.Settings.ROI.Bottom = ctrlCustomY.Value + ctrlCustomH.Value - 1;
                d.Settings.ROI.BinningX = binWidth;
                d.Settings.ROI.BinningY = binHeight;

                isSaved = true;

                Close();
            }
            else if (sender == buttonClose)
            {
                Close();
            }
            else if (sender == buttonAcquire)
            {
                // Refreshes only the preview image; the editors and the detector settings are not
                // changed.
                GetImage();
            }

        }
        private void Image_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clicking the connection image toggles the height-binning coupling and swaps the icon
            // to show the new state, closed when coupled and opened when not.
            isHeightBinConnected = !isHeightBinConnected;

            if (isHeightBinConnected)
                ctrlImageConnection.Source = PeldaRa.Library.Global.GetImageFromURI("pack://application:,,,/PeldaRa.Resources;component/Images/ConnectionClosed.png").Source;
            else
                ctrlImageConnection.Source = PeldaRa.Library.Global.GetImageFromURI("pack://application:,,,/PeldaRa.Resources;component/Images/ConnectionOpened.png").Source;

        }



        #endregion
    }
}
