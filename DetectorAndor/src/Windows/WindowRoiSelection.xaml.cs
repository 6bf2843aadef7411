using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using PeldaRa.Library;
using PeldaRa.Document;

using PeldaRa.Controls.Document.Views;
using ViewBase = PeldaRa.Controls.Document.Views.ViewBase;
using PeldaRa.Hardware.Detector;

namespace DetectorAndor.Windows
{
    #region WindowRoiSelection
    /// <summary>
    /// Class WindowRoiSelection.
    /// Implements the <see cref="System.Windows.Window" />
    /// Implements the <see cref="System.Windows.Markup.IComponentConnector" />
    /// </summary>
    /// <seealso cref="System.Windows.Window" />
    /// <seealso cref="System.Windows.Markup.IComponentConnector" />
    public partial class WindowRoiSelection : Window
    {
        #region Declarations
        /// <summary>
        /// Indicates whether the height and bin values are linked
        /// </summary>
        private bool isHeightBinConnected = true;

        /// <summary>
        /// The detector
        /// </summary>
        public DetectorBase detector = null;
        #endregion

        #region Constructors / Destructors / Clone
        /// <summary>
        /// Initializes a new instance of the <see cref="WindowRoiSelection"/> class.
        /// </summary>
        public WindowRoiSelection()
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(Window_Loaded);
        }

        /// <summary>
        /// Gets the image.
        /// </summary>
        /// <returns>true if an image was acquired, false otherwise</returns>
        private bool GetImage()
        {
            // The detector is opened here and aborted after one fast frame, so the preview never
            // leaves an acquisition running; a failed open or a null frame returns false and keeps
            // the old preview.
            if (detector.Open())
            {
                PeldaRa.Document.Frame frame = (detector as Detector).AcquireImageAsFrameFast();

                detector.Abort();
                if (frame != null)
                {
                    Document document = new Document(frame);

                    this.docControl.Documents.Clear();
                    this.docControl.Document = document;
                    this.docControl.Update(false);

                    ViewImage v = this.docControl.CurrentView as ViewImage;
                    if (v != null)
                    {
                        // Document pixels per view pixel. Example: a 1024-wide chip shown 512 wide
                        // gives scale 2, so chip X 101 maps to view X 50.
                        double scale = (double)(this.docControl.Document.xDim) / v.xDimView;
                        // Chip coordinates are 1-based and view coordinates 0-based, so one is
                        // subtracted before scaling down.
                        int x = (int)((ctrlCustomX.Value - 1) / scale);
                        int y = (int)((ctrlCustomY.Value - 1) / scale);
                        int w = (int)(ctrlCustomW.Value / scale);
                        int h = (int)(ctrlCustomH.Value / scale);

                        v.SetSelectionRectangleAxisBased((new Rect(x, y, w, h)));
                    }

                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Events

        /// <summary>
        /// Handles the Loaded event of the Window control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once, so handlers are removed before being added to avoid
            // double subscription.
            this.docControl.DocumentViewChanged -= DocControl_DocumentViewChanged;
            this.docControl.DisplayModeChanged -= DocControl_DisplayModeChanged;

            this.docControl.DocumentViewChanged += DocControl_DocumentViewChanged;
            this.docControl.DisplayModeChanged += DocControl_DisplayModeChanged;

            if (detector != null)
            {
                var d = detector as Detector;
                if (d == null) return;


                // With no stored region, the default is the full chip with full vertical binning,
                // which yields one summed row per column.
                if (d.Settings.ROI.ROIs.Length == 0)
                {
                    d.Settings.ROI.ROIs = new RegionDefinition[1];
                    d.Settings.ROI.ROIs[0].x1 = 1;
                    d.Settings.ROI.ROIs[0].x2 = (ushort)d.Properties.ChipInfo.Size.Width;
                    d.Settings.ROI.ROIs[0].xbin = 1;

                    d.Settings.ROI.ROIs[0].y1 = 1;
                    d.Settings.ROI.ROIs[0].y2 = (ushort)d.Properties.ChipInfo.Size.Height;
                    d.Settings.ROI.ROIs[0].ybin = (ushort)d.Properties.ChipInfo.Size.Height;
                }

                ctrlCustomW.Minimum = 1;
                ctrlCustomH.Minimum = 1;

                ctrlCustomW.Maximum = (int)d.Properties.ChipInfo.Size.Width;
                ctrlCustomH.Maximum = (int)d.Properties.ChipInfo.Size.Height;

                // RegionDefinition is copied into a local here; the edits are made to the
                // controls, not to the settings.
                RegionDefinition roi = d.Settings.ROI.ROIs[0];
                ctrlCustomX.Value = roi.x1;
                ctrlCustomW.Value = roi.WidthRaw; ctrlCustomBinWidth.Value = roi.xbin;
                ctrlCustomY.Value = roi.y1;
                ctrlCustomH.Value = roi.HeightRaw; ctrlCustomBinHeight.Value = roi.ybin;
            }
        }

        /// <summary>
        /// Handles the DocumentViewChanged event of the DocControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="view">The view.</param>
        private void DocControl_DocumentViewChanged(PeldaRa.Controls.Document.DocumentControl sender, ViewBase view)
        {
        }

        /// <summary>
        /// Handles the DisplayModeChanged event of the DocControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void DocControl_DisplayModeChanged(object sender, RoutedEventArgs e)
        {
            if (e.Source is ViewImage)
            {
                ViewImage view = this.docControl.CurrentView as ViewImage;
                // Removing first keeps one subscription when the display mode changes repeatedly
                // on the same view.
                view.OnMouseSelectionChanged -= new DefaultArgsHandler(this.View_OnMouseSelectionChanged);
                view.OnMouseSelectionChanged += new DefaultArgsHandler(this.View_OnMouseSelectionChanged);
            }
        }

        /// <summary>
        /// Views the on mouse selection changed.
        /// </summary>
        private void View_OnMouseSelectionChanged()
        {
            try
            {
                if (this.docControl.Document == null) return;
                DetectorProperties prop = ((Detector)detector).Properties;

                PeldaRa.Library.PlugInSystem.Selection selection = this.docControl.SelectedRectangle;
                if (!selection.IsValid) return;

                ViewImage view = this.docControl.CurrentView as ViewImage;
                if (view == null) return;

                double scale = (double)(this.docControl.Document.xDim) / view.xDimView;

                // View to chip: scale up and add one for 1-based chip coordinates. Example: view X
                // 50 at scale 2 gives chip X 101.
                int x = (int)((selection.RectanglePixelCoordinates.X) * scale + 1);
                // Each value is clamped to 0..chip size; a clamped X plus width can still run past
                // the chip edge.
                x = Math.Max(0, x); x = Math.Min((int)prop.ChipInfo.Size.Width, x);

                int y = (int)((selection.RectanglePixelCoordinates.Y) * scale + 1);
                y = Math.Max(0, y); y = Math.Min((int)prop.ChipInfo.Size.Height, y);

                // One is added before scaling so that a selection of view width w covers w+1 view
                // pixels, the last pixel being inclusive.
                int width = (int)((selection.RectanglePixelCoordinates.Width + 1) * scale);
                width = Math.Max(0, width); width = Math.Min((int)prop.ChipInfo.Size.Width, width);

                int height = (int)((selection.RectanglePixelCoordinates.Height + 1) * scale);
                height = Math.Max(0, height); height = Math.Min((int)prop.ChipInfo.Size.Height, height);

                ctrlCustomX.Value = x;
                ctrlCustomY.Value = y;
                ctrlCustomW.Value = width;
                ctrlCustomH.Value = height;

                // While linked, vertical binning follows the height, so the whole region is summed
                // into a single row.
                if (isHeightBinConnected) ctrlCustomBinHeight.Value = ctrlCustomH.Value;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Windows the ROI selection on end render.
        /// </summary>
        /// <param name="e">The <see cref="RenderEventArgs" /> instance containing the event data.</param>
        private void WindowRoiSelection_OnEndRender(RenderEventArgs e)
        {

        }
        #endregion

        #region Control Events

        /// <summary>
        /// Handles the Click event of the Button control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (sender == this.buttonSave)
            {
                var d = detector as Detector;
                if (d == null) return;

                if (d.Settings.ROI.ROIs.Length == 0)
                    d.Settings.ROI.ROIs = new RegionDefinition[1];

                // RegionDefinition is written back at the end, so the edits to the local copy must
                // be stored into the array to take effect.
                RegionDefinition roi = d.Settings.ROI.ROIs[0];
                roi.x1 = (ushort)ctrlCustomX.Value;
                // x2 is inclusive: X 1 with width 1024 gives x2 1024. The casts to ushort wrap on
                // values above 65535.
                roi.x2 = (ushort)(roi.x1 + ctrlCustomW.Value - 1); roi.xbin = (ushort)ctrlCustomBinWidth.Value;

                roi.y1 = (ushort)ctrlCustomY.Value;
                roi.y2 = (ushort)(roi.y1 + ctrlCustomH.Value - 1); roi.ybin = (ushort)ctrlCustomBinHeight.Value;

                d.Settings.ROI.ROIs[0] = roi;

                this.Close();
            }

            else if (sender == this.buttonClose)
            {
                this.Close();
            }

            else if (sender == this.buttonAcquire)
            {
                this.GetImage();
            }
        }

        /// <summary>
        /// Handles the PreviewMouseLeftButtonUp event of the Image control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs" /> instance containing the event data.</param>
        private void Image_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The image toggles whether bin height tracks the selection height; its icon shows the
            // current state.
            isHeightBinConnected = !isHeightBinConnected;

            if (isHeightBinConnected)
                this.ctrlImageConnection.Source = Global.GetImageFromURI("pack://application:,,,/PeldaRa.Resources;component/Images/ConnectionClosed.png").Source;
            else
                this.ctrlImageConnection.Source = Global.GetImageFromURI("pack://application:,,,/PeldaRa.Resources;component/Images/ConnectionOpened.png").Source;
        }
        #endregion
    }
    #endregion
}
