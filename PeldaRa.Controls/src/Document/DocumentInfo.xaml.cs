/*
 * Fills an info panel with statistics for the document shown in a DocumentControl: its dimensions,
 * the cursor position, the file name, and min, max, average and spread values. Update reads the
 * cursor's Y as the row and Z as the frame, then branches on the control's DisplayMode. Graph mode
 * reports one row and, when a rectangle is selected, that row limited to the selection's X span
 * with its calibrated range. ImageXY mode reports the whole frame, its sharpness and a selection
 * average. DocumentControl must be assigned before Update runs, since Update reads its state
 * first.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Controls;
using PeldaRa.Document;
using PeldaRa.Library;
using PeldaRa.Controls.Document.Views;
using System.Linq;
using FileInfo = System.IO.FileInfo;

namespace PeldaRa.Controls.Document
{
    public partial class DocumentInfo : UserControl
    {
        /// <summary>
        /// Owning control whose cursor, selection, view and display mode drive every value shown;
        /// it starts null and must be assigned before Update is called.
        /// </summary>
        public DocumentControl DocumentControl = null;

        /// <summary>
        /// Holds the document from the last Update call that passed the early checks; the click
        /// handler instead re-reads DocumentControl.Document.
        /// </summary>
        PeldaRa.Document.Document Document;

        public DocumentInfo()
            : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Refreshes the labels from the document. It returns with no changes while display is
        /// disabled, or when the document is null or has no frames, so the panel keeps its previous
        /// content.
        /// </summary>
        public void Update(PeldaRa.Document.Document document)
        {
            if (!DocumentControl.DisplayEnabled) 
                return;

            if (document == null || document.Frames.Count == 0) 
                return;

            // Resets an out-of-range frame index to the first frame, so Z stays below zDim for
            // the frame lookups below.
            if (DocumentControl.cursorPosition.Z >= document.zDim)
                DocumentControl.cursorPosition.Z = 0;

            MinMax? minmax = null;

            Document = document;

            if (Document == null || DocumentControl == null)
            {
                this.Visibility = Visibility.Hidden;
                return;
            }

            Visibility = Visibility.Visible;

            // Shown as "x, y, z", so a 1024 by 256 document with 10 frames reads "1024, 256, 10".
            Dimension.Content = Document.xDim.ToString() + ", " +
                                Document.yDim.ToString() + ", " +
                                Document.zDim.ToString();
            Position.Content =  ((int)DocumentControl.cursorPosition.X).ToString() + ", " + 
                                ((int)DocumentControl.cursorPosition.Y).ToString() + ", " +
                                ((int)DocumentControl.cursorPosition.Z).ToString();

            // With no file or an empty file name, the header keeps its previous text; otherwise
            // the tooltip gets the full path.
            if (Document.DocFile != null && Document.DocFile.Filename != "")
            {
                FileInfo file = new FileInfo(Document.DocFile.Filename);
                ctrlHeader.Header = file.Name;
                ctrlHeader.ToolTip = file.FullName;
            }

            // Cursor Y picks the row used by the Graph statistics and Z picks the frame; both are
            // truncated to whole pixels, so 12.8 becomes 12.
            int yPix = (int)DocumentControl.cursorPosition.Y;
            int frame = (int)DocumentControl.cursorPosition.Z;

            switch (DocumentControl.DisplayMode)
            {

                #region Graph

                case DisplayMode.Graph:
                    {
                        groupGraph.Visibility = Visibility.Visible;
                        groupImage.Visibility = Visibility.Collapsed;

                        stackStandardDeviation.Visibility = Visibility.Visible;
                        stackRangeArea.Visibility = Visibility.Visible;
                        stackSharpness.Visibility = Visibility.Collapsed;

                        // Graph mode reports min, max, average and standard deviation of the
                        // single row yPix, not of the whole frame.
                        minmax = Document.Frames[frame].GetMinMax(yPix);
                        ctrlMin.Content = minmax.Value.MinValue.ToString("#0.0");
                        ctrlMax.Content = minmax.Value.MaxValue.ToString("#0.0");
                        ctrlAverage.Content = Document.Frames[frame].GetAverage(yPix).ToString("#0.0");
                        ctrlStandardDeviation.Content = Document.Frames[frame].GetStandardDeviation(yPix).ToString("#0.0");

                        // The area group is shown only for a valid selection while the view's
                        // cursor is visible; otherwise it is collapsed below.
                        if (DocumentControl.selectedRectangle.IsValid && !DocumentControl.CurrentView.HideCursor)
                        {
                            Rect rect = DocumentControl.selectedRectangle.RectanglePixelCoordinates;

                            // Left and Right are ordered here because the selection can be dragged
                            // in either direction.
                            double xMin = Math.Min(rect.Left, rect.Right);
                            double xMax = Math.Max(rect.Left, rect.Right);

                            // The statistics rectangle spans exactly one pixel row, from the
                            // cursor row to the next, so area values describe only the current row
                            // within the selected X span.
                            double yMin = (int)DocumentControl.cursorPosition.Y;
                            double yMax = (int)DocumentControl.cursorPosition.Y + 1; ;

                            groupArea.Visibility = Visibility.Visible;

                            MinMax minmaxArea = Document.Frames[frame].GetMinMax(yPix, (int)rect.Left, (int)rect.Right);

                            // Any exception while reading the calibration is swallowed, leaving
                            // the range label as it was.
                            try
                            {
                                double? min;
                                double? max;
                                // For pixel units the calibration array is indexed directly by
                                // pixel. Other units go through GetValueAtPosition, and a null
                                // result there leaves the range label unchanged.
                                if (Document.xCalibration.Unit == PeldaRa.Library.Math.Unit.Pixel)
                                {
                                    min = Document.xCalibration.ValueArray[(int)xMin];
                                    max = Document.xCalibration.ValueArray[(int)xMax];
                                }
                                else
                                {
                                    min = Document.xCalibration.GetValueAtPosition((int)xMin);
                                    max = Document.xCalibration.GetValueAtPosition((int)xMax);
                                }

                                if (min.HasValue && max.HasValue)
                                {
                                    // Formatted as "min - max (width)", so 500.0 and 520.25 give
                                    // "500.000 - 520.250 (20.250)".
                                    ctrlRangeArea.Content = min.Value.ToString("#0.000") + " - " +
                                                            max.Value.ToString("#0.000") + " (" +
                                                            (max.Value - min.Value).ToString("#0.000") + ")";
                                }
                            }
                            catch
                            {}

                            ctrlAreaMin.Content = minmaxArea.MinValue.ToString("#0.0");
                            ctrlAreaMax.Content = minmaxArea.MaxValue.ToString("#0.0");

                            // Rebuilt from the ordered X bounds and the one-row Y bounds before
                            // the area average and deviation are computed.
                            rect = new Rect(new Point(xMin, yMin), new Point(xMax, yMax));

                            ctrlAverageArea.Content = Document.Frames[frame].GetAverage(rect).ToString("#0.0");
                            ctrlStandardDeviationArea.Content = Document.Frames[frame].GetStandardDeviation(rect).ToString("#0.0");
                        }
                        else
                        {
                            groupArea.Visibility = Visibility.Collapsed;
                        }
                        break;
                    }
                #endregion

                #region Image

                case DisplayMode.ImageXY:
                    {
                        ViewImage view = DocumentControl.CurrentView as ViewImage;

                        groupGraph.Visibility = Visibility.Collapsed;
                        groupImage.Visibility = Visibility.Visible;

                        stackStandardDeviation.Visibility = Visibility.Collapsed;
                        groupArea.Visibility = Visibility.Collapsed;
                        stackRangeArea.Visibility = Visibility.Collapsed;
                        stackSharpness.Visibility = Visibility.Visible;

                        minmax = Document.Frames[frame].MinMax;
                        ctrlMin.Content = minmax.Value.MinValue.ToString("#0.0");
                        ctrlMax.Content = minmax.Value.MaxValue.ToString("#0.0");

                        // Sharpness depends on the document's ColorMode and is assigned as it is,
                        // without the "#0.0" format used elsewhere.
                        ctrlSharpness.Content = Document.Frames[frame].GetSharpness(Document.ColorMode);

                        // The average covers the selected rectangle when one is valid, and
                        // otherwise the whole frame.
                        if (DocumentControl.selectedRectangle.IsValid)
                        {
                            Rect rect = DocumentControl.selectedRectangle.RectanglePixelCoordinates;

                            ctrlAverage.Content = Document.Frames[(int)DocumentControl.cursorPosition.Z].GetAverage(rect).ToString("#0.0");
                        }
                        else
                            ctrlAverage.Content = Document.Frames[(int)DocumentControl.cursorPosition.Z].Average.ToString("#0.0");
                    }
                    break;

                #endregion
            }
        }

        /// <summary>
        /// Recomputes the panel from the control's current document when the legend toggle is
        /// clicked; it is skipped in the designer.
        /// </summary>
        private void ctrlIsLegendVisible_Click(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            Update(DocumentControl.Document);
        }

    }
}
