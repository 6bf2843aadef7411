/*
 * Shows a document as a LightningChart 3D view. Init builds the frame, color-filter and multi-mode
 * toolbar and a zoom toolbar and wires their events. Inside one BeginUpdate/EndUpdate pair it sets
 * the camera, hides every wall and adds one surface-grid series and one waterfall series. Toolbar
 * events come back into the view: the arrows step the document's z cursor, a filter change
 * reapplies the filter and refreshes the cursor, and a multi-mode change stores the mode and
 * reloads the data. UpdateToolbar enables the frame arrows only when the document has more than
 * one frame.
 */
using System.Windows;
using System.Drawing;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

using LightningChartLib.WPF.Charting;
using LightningChartLib.WPF.Charting.Series3D;
using LightningChartLib.WPF.Charting.Cursors;
using LightningChartLib.WPF.Charting.Palettes;
using LightningChartLib.WPF.Charting.Views.View3D;

using PeldaRa.Controls.Document.Views;
using PeldaRa.Document;
using System;
using PeldaRa.Controls.Classes;
using LightningChartLib.WPF.Charting.Axes;
using LightningChartLib.WPF.Charting.Titles;
using System.Windows.Threading;
using System.Windows.Input;
using System.Windows.Controls.Primitives;

namespace PeldaRa.Controls.Document.Views
{
    public class ViewBase3D : ViewBase
    {
        #region Private Fields

        /// <summary>
        /// Created fresh by each Init after the chart's existing surface series are cleared, so the
        /// chart holds only this one.
        /// </summary>
        internal SurfaceGridSeries3D gridSeries = null;
        internal WaterfallSeries3D waterfallSeries3D = null;
        internal ViewImage3DToolBar toolBar = null;
        internal ZoomToolBar zoomToolBar = null;
        /// <summary>
        /// Holds MaxValue until the user picks a mode in the multi-mode combo box.
        /// </summary>
        internal MultiMode multiMode = MultiMode.MaxValue;

        #endregion

        public ViewBase3D()
        {
        }

        #region UpdateColorFilter

        /// <summary>
        /// Called by Init and when the filter selection changes. This base version applies nothing;
        /// it only returns when there is no document or no data.
        /// </summary>
        public virtual void UpdateColorFilter(SettingsColorFilter filter)
        {
            if (Document == null || !Document.HasData)
                return;
        }

        #endregion

        #region Init

        public override void Init()
        {
            // Clears the document control before the new toolbars are built and added to its tray.
            DocumentControl.CleanUp();

            toolBar = new ViewImage3DToolBar();
            // Both arrows share one handler, which tells them apart by sender.
            toolBar.arrowPreviousFrame.Click += new RoutedEventHandler(toolBarButton_Click);
            toolBar.arrowNextFrame.Click += new RoutedEventHandler(toolBarButton_Click);

            toolBar.colorFilterSelection.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(toolBar_ColorFilterChanged);
            toolBar.ctrlMultiMode.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(CtrlMultiMode_SelectionChanged);

            DocumentControl.ToolBarTray.ToolBars.Add(toolBar);

            zoomToolBar = new ZoomToolBar();
            zoomToolBar.zoom100.Click += new RoutedEventHandler(zoomToolBar_Click);

            zoomToolBar.fixHorizontal.Click += new RoutedEventHandler(zoomToolBar_Click);
            zoomToolBar.fixVertical.Click += new RoutedEventHandler(zoomToolBar_Click);
        
            // The toolbars are built even without a chart; only the chart setup below needs it.
            if (ChartControl != null)
            {
                // The antialiasing factor comes from application settings and is cast to uint for
                // the chart.
                ChartControl.ChartRenderOptions.AntiAliasLevel = (uint)Library.Global.application.ApplicationSettings.Settings.DocControlView.AntialiasingFactor;

                // Batches every change up to EndUpdate, so the chart redraws once and not after
                // each property.
                ChartControl.BeginUpdate();

                ChartControl.ActiveView = LightningChartLib.WPF.Charting.ActiveView.View3D;
                ChartControl.View3D.ZoomPanOptions.DevicePrimaryButtonAction = UserInteractiveDeviceButtonAction3D.Rotate;
                ChartControl.View3D.ZoomPanOptions.DeviceSecondaryButtonAction = UserInteractiveDeviceButtonAction3D.PanAndZoom;

                ChartControl.View3D.Camera.RotationX = 38;

                ChartControl.View3D.WallOnFront.Visible = false;
                ChartControl.View3D.WallOnBack.Visible = false;
                ChartControl.View3D.WallOnLeft.Visible = false;
                ChartControl.View3D.WallOnRight.Visible = false;
                ChartControl.View3D.WallOnTop.Visible = false;

                // Clearing before Add means a repeated Init leaves one grid series, not several.
                ChartControl.View3D.SurfaceGridSeries3D.Clear();
                gridSeries = new SurfaceGridSeries3D(ChartControl.View3D, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary);
                gridSeries.ContourLineType = ContourLineType3D.None;
                ChartControl.View3D.SurfaceGridSeries3D.Add(gridSeries);
             
                // A filter is applied only when a document exists with xDim above 0. For example,
                // an empty document with xDim 0 skips it.
                if (this.DocumentControl.Document != null && this.DocumentControl.Document.xDim > 0)
                {
                    UpdateColorFilter(toolBar.colorFilterSelection.SelectedColorFilter);
                }

                ChartControl.View3D.WaterfallSeries3D.Clear();
                waterfallSeries3D = new WaterfallSeries3D(ChartControl.View3D, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary);
                waterfallSeries3D.BaseLevel = 0;
                waterfallSeries3D.ContourLineType = WaterfallContourLineType.NoContourLines;
                waterfallSeries3D.WireframeType = WaterfallWireframeType.WithoutContourLines;
                waterfallSeries3D.AllowUserInteraction = false;
                waterfallSeries3D.Fill = IntensityFillStyle.Toned;
                waterfallSeries3D.BaseColor = System.Windows.Media.Colors.LightGray;
                waterfallSeries3D.ShowInLegendBox = false;

                ChartControl.View3D.WaterfallSeries3D.Add(waterfallSeries3D);
            
                ChartControl.Title.Visible = false;
                ChartControl.Title.Text = "Image3D";

                // DocumentChanged is called inside the update block, so its toolbar refresh is
                // part of the same batch.
                DocumentChanged();

                ChartControl.EndUpdate();
            }
        }

        #endregion

        #region UpdateToolbar
        public override void UpdateToolbar()
        {
            // The refresh is queued at Background priority, so it runs after pending
            // higher-priority dispatcher work. The null check inside is needed because the toolbar
            // may not exist yet when the delegate runs.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                new Action(() => {

                    if (toolBar == null)
                        return;

                    // Both arrows are disabled first, then enabled only for multi-frame documents.
                    // For example, zDim 1 leaves them disabled and zDim 5 enables both.
                    toolBar.arrowNextFrame.IsEnabled = false;
                    toolBar.arrowPreviousFrame.IsEnabled = false;

                    if (Document != null)
                    {
                        if (Document.zDim > 1)
                        {
                            toolBar.arrowNextFrame.IsEnabled = true;
                            toolBar.arrowPreviousFrame.IsEnabled = true;
                        }
                    }
                }));
        }
        #endregion UpdateToolbar

        #region toolBarButton_Click

        private void toolBarButton_Click(object sender, RoutedEventArgs e)
        {
            if (toolBar == null || ChartControl == null)
                return;

            PeldaRa.Document.Document d = DocumentControl.Document;
            if (d == null)
                return;

            // The click only moves the document control's z cursor; redrawing the new frame is
            // left to the document control.
            if (sender == toolBar.arrowPreviousFrame)
            {
                DocumentControl.SetPreviousCursorPositionZ();

            }
            else if (sender == toolBar.arrowNextFrame)
            {
                DocumentControl.SetNextCursorPositionZ();
            }
        }

        #endregion

        #region toolBar_ColorFilterChanged

        private void toolBar_ColorFilterChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // The chart is updated in one batch, then the cursor is refreshed with no axis marked
            // as changed.
            ChartControl.BeginUpdate();
            UpdateColorFilter(toolBar.colorFilterSelection.SelectedColorFilter);
            ChartControl.EndUpdate();
            UpdateCursor(false, false, false);
        }

        #endregion

        #region CtrlMultiMode_SelectionChanged

        private void CtrlMultiMode_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // The combo box index is cast straight to MultiMode, so its items must stay in the
            // same order as the enum members.
            multiMode = (MultiMode)toolBar.ctrlMultiMode.SelectedIndex;

            UpdateData();
        }

        #endregion

        #region zoomToolBar_Click

        private void zoomToolBar_Click(object sender, RoutedEventArgs e)
        {
            if (zoomToolBar == null || ChartControl == null)
                return;

            if (sender == zoomToolBar.zoom100)
            {
                // This is an if and not an else-if, so one click can both reset the zoom and go on
                // to the fix checks below.
                ResetZoom();
            }

            if (sender == zoomToolBar.fixHorizontal || sender == zoomToolBar.fixVertical)
            {
                // Wheel zoom is reset to Off, then each axis whose fix box is unchecked is added
                // back. For example, with horizontal fixed and vertical free the result is
                // Vertical only.
                ChartControl.ViewXY.ZoomPanOptions.WheelZooming = WheelZooming.Off;
                if (zoomToolBar.fixHorizontal.IsChecked == false)
                    ChartControl.ViewXY.ZoomPanOptions.WheelZooming |= WheelZooming.Horizontal;

                if (zoomToolBar.fixVertical.IsChecked == false)
                    ChartControl.ViewXY.ZoomPanOptions.WheelZooming |= WheelZooming.Vertical;
            }
        }

        #endregion

        private void ChartControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.DocumentControl.Document == null)
                return;

            // The mouse X is turned into an X-axis value. It is used only if the conversion
            // succeeds and the value lies in [0, xDim). For example, with xDim 640, 639.7 is
            // accepted and 640 is rejected.
            System.Windows.Point p = Mouse.GetPosition(ChartControl);

            double xVal;
            bool xOK = ChartControl.ViewXY.XAxes[0].CoordToValue((int)p.X, out xVal, true, true);

            if (xOK && xVal >= 0.0 && xVal < this.DocumentControl.Document.xDim)
            {
                this.DocumentControl.cursorPosition.X = xVal;

                UpdateCursor(false, false, false);
            }
        }

    }
}
