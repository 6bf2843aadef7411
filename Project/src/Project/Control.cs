/*
 * Lets the user compare one or two stacked image documents in a plugin panel by picking positions
 * along their charts and showing the result as images. Each input chart gets four coloured
 * cursors, one per output channel (red, green, blue, gray). Moving a cursor converts its x value
 * to an array index, builds a document for that index with Analysis and shows it in the matching
 * output, whose image view gets a fixed black-to-colour filter. A separate output follows the
 * cursor of whichever input was last clicked, and the four channel outputs are combined into one
 * overlay. Double-clicking an output pixel sends its flat index back to the source input's cursor
 * as Z. The cursor fields are only assigned in the DisplayModeChanged handlers subscribed in
 * OnLoaded, so those must have fired before UpdateOutputs runs.
 */
namespace Project
{

    #region Using directives

    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using LightningChartLib.WPF.Charting.Axes;
    using LightningChartLib.WPF.Charting.Views.ViewXY;
    using PeldaRa.Controls.Classes;
    using PeldaRa.Controls.Document;
    using PeldaRa.Controls.Document.Views;
    using PeldaRa.Controls.General.Windows;
    using PeldaRa.Document;
    using PeldaRa.Library;
    using PeldaRa.Library.Math;
    using PeldaRa.Library.PlugInSystem;
    using PeldaRa.Library.PlugInSystem.MotorizedStage;
    using PeldaRa.Library.Tools;

    #endregion

    /// <summary>
    /// Interaction logic for Control.xaml
    /// </summary>
    public partial class Control : PlugInBase
    {
        #region Global Fields

        /// <summary>
        /// Channel cursors for input 1 and input 2, created afresh on each display-mode change. An
        /// output channel uses the input 1 cursor when it is visible and otherwise the input 2
        /// cursor.
        /// </summary>
        public LineSeriesCursor cursorRedInput1;
        public LineSeriesCursor cursorGreenInput1;
        public LineSeriesCursor cursorBlueInput1;
        public LineSeriesCursor cursorGrayInput1;
        public LineSeriesCursor cursorRedInput2;
        public LineSeriesCursor cursorGreenInput2;
        public LineSeriesCursor cursorBlueInput2;
        public LineSeriesCursor cursorGrayInput2;
        /// <summary>
        /// Two-colour gradients from black to each channel colour, assigned as the fixed filter of
        /// the matching output view in Control_DocumentViewChanged. The gray channel runs from
        /// black to white.
        /// </summary>
        private SettingsColorFilter redFilter = new SettingsColorFilter { Colors = new List<Color> { Colors.Black, Colors.Red } };
        private SettingsColorFilter greenFilter = new SettingsColorFilter { Colors = new List<Color> { Colors.Black, Colors.Green } };
        private SettingsColorFilter blueFilter = new SettingsColorFilter { Colors = new List<Color> { Colors.Black, Colors.Blue } };
        private SettingsColorFilter grayFilter = new SettingsColorFilter { Colors = new List<Color> { Colors.Black, Colors.White } };
        /// <summary>
        /// Shown in the host's properties window while the plugin is loaded and detached again on
        /// unload.
        /// </summary>
        public SettingsControl settingsControl = new SettingsControl();
        /// <summary>
        /// The input control the user last released the mouse on, set by the PreviewMouseUp
        /// handlers. It stays null until an input is clicked; in that case UpdateOutputSelected
        /// throws on the null document and its catch clears the selected output.
        /// </summary>
        public DocumentControl activeDocControl = null;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="Control"/> class.
        /// </summary>
        public Control()
        {
            InitializeComponent();

            // Input 1 and input 2 hide their toolbars entirely, while the channel outputs below
            // only shrink theirs to zero height.
            this.docInput1.ToolBarTray.Visibility = Visibility.Collapsed;
            this.docInput2.ToolBarTray.Visibility = Visibility.Collapsed;
            // A dropped document is checked against the other input so both stay frame-compatible.
            this.docInput1.DocumentDropped += DocInput1_DocumentDropped;
            this.docInput2.DocumentDropped += DocInput2_DocumentDropped;

            docOutputR.ToolBarTray.Height = 0;
            docOutputG.ToolBarTray.Height = 0;
            docOutputB.ToolBarTray.Height = 0;
            docOutputGray.ToolBarTray.Height = 0;

            docOutputColor.StatusBar.Visibility = Visibility.Collapsed;
            docOutputSelected.StatusBar.Visibility = Visibility.Collapsed;
            docOutputR.StatusBar.Visibility = Visibility.Collapsed;
            docOutputG.StatusBar.Visibility = Visibility.Collapsed;
            docOutputB.StatusBar.Visibility = Visibility.Collapsed;
            docOutputGray.StatusBar.Visibility = Visibility.Collapsed;

            // Chart setup and filter wiring can only happen once each output's chart exists, so it
            // is deferred to ChartCreated.
            this.docOutputR.ChartCreated += docOutputR_ChartCreated;
            this.docOutputG.ChartCreated += docOutputG_ChartCreated;
            this.docOutputB.ChartCreated += docOutputB_ChartCreated;
            this.docOutputGray.ChartCreated += docOutputGray_ChartCreated;

            // Double-clicking an output pixel moves the source input's cursor to that pixel; see
            // the handlers below.
            this.docOutputSelected.MouseDoubleClick += DocOutputSelected_MouseDoubleClick;
            this.docOutputR.MouseDoubleClick += DocOutputRed_MouseDoubleClick;
            this.docOutputG.MouseDoubleClick += DocOutputGreen_MouseDoubleClick;
            this.docOutputB.MouseDoubleClick += DocOutputBlue_MouseDoubleClick;
            this.docOutputGray.MouseDoubleClick += DocOutputGray_MouseDoubleClick;
        }
        #endregion
        #region Add Chart variables

        /// <summary>
        /// Hides the title and both first axes so the output shows only the image. It also
        /// subscribes to view changes so the channel filter is reapplied whenever the view is
        /// replaced. Any exception, for example no first axis yet, is swallowed and leaves the
        /// chart unchanged.
        /// </summary>
        private void ChartCreated(ImageDocumentControl control)
        {
            try
            {
                control.ChartControl.Title.Visible = false;
                control.ChartControl.ViewXY.XAxes[0].Visible = false;
                control.ChartControl.ViewXY.YAxes[0].Visible = false;
                control.DocumentViewChanged += Control_DocumentViewChanged;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Only image views take a filter; any other view type returns at once. Senders that are
        /// not one of the four channel outputs, such as the selected or colour output, are ignored.
        /// UpdateData is needed after each assignment so the new filter is drawn.
        /// </summary>
        private void Control_DocumentViewChanged(DocumentControl sender, ViewBase view)
        {
            if (!(view is ViewImage viewImage)) return;
            if (sender == this.docOutputR)
            {
                viewImage.FixedFilter = redFilter;
                viewImage.UpdateData();
            }
            else if (sender == this.docOutputG) 
            {
                viewImage.FixedFilter = greenFilter;
                viewImage.UpdateData();
            }
            else if (sender == this.docOutputB) 
            {
                viewImage.FixedFilter = blueFilter;
                viewImage.UpdateData();
            }
            else if (sender == this.docOutputGray)
            {
                viewImage.FixedFilter = grayFilter;
                viewImage.UpdateData();
            }
        }

        /// <summary>
        /// The four wrappers exist because ChartCreated takes no sender, so each one binds its own
        /// output control.
        /// </summary>
        private void docOutputR_ChartCreated()
        {
            ChartCreated(this.docOutputR);
        }

        private void docOutputG_ChartCreated()
        {
            ChartCreated(this.docOutputG);
        }

        private void docOutputB_ChartCreated()
        {
            ChartCreated(this.docOutputB);
        }

        private void docOutputGray_ChartCreated()
        {
            ChartCreated(this.docOutputGray);
        }

        #endregion

        #region Create Cursors

        /// <summary>
        /// Builds a hidden cursor for input 1 that sits at the first x axis's minimum and snaps to
        /// data points. Its position changes go to the shared handler, which finds the output by
        /// comparing the sender with the cursor fields. Its MouseUp restores input 1's selection
        /// display.
        /// </summary>
        private LineSeriesCursor CreateCursorInput1(LightningChartLib.WPF.Charting.LightningChart chart, Color color)
        {
            //Cursor1
            LineSeriesCursor cursor = new LineSeriesCursor();
            cursor = new LineSeriesCursor(chart.ViewXY, chart.ViewXY.XAxes[0]);
            cursor.LineStyle.Color = color;
            cursor.LineStyle.Width = 2;
            cursor.SnapToPoints = true;
            // The cursor starts at the axis minimum, so the first position change it reports comes
            // from the user.
            cursor.ValueAtXAxis = chart.ViewXY.XAxes[0].Minimum;
            cursor.Visible = false;
            cursor.PositionChanged += Cursor_PositionChangedInput;
            cursor.MouseUp += Cursor_MouseUpInput1;
            return cursor;
        }

        /// <summary>
        /// Same as CreateCursorInput1, except that MouseUp restores input 2's selection display.
        /// </summary>
        private LineSeriesCursor CreateCursorInput2(LightningChartLib.WPF.Charting.LightningChart chart, System.Windows.Media.Color color)
        {
            //Cursor1
            LineSeriesCursor cursor = new LineSeriesCursor();
            cursor = new LineSeriesCursor(chart.ViewXY, chart.ViewXY.XAxes[0]);
            cursor.LineStyle.Color = color;
            cursor.LineStyle.Width = 2;
            cursor.SnapToPoints = true;
            cursor.ValueAtXAxis = chart.ViewXY.XAxes[0].Minimum;
            cursor.Visible = false;
            cursor.PositionChanged += Cursor_PositionChangedInput;
            cursor.MouseUp += Cursor_MouseUpInput2;
            return cursor;
        }
        #endregion
        #region Create Input Data/Output
        /// <summary>
        /// Refreshes docOutputSelected from the active input at the truncated X of that input's
        /// cursor position. When the existing output document has the same data length, only the
        /// data array is swapped and the current view is refreshed, so the view and its settings
        /// are kept. Otherwise the output's documents are replaced. Any failure, including a null
        /// active control or a null result, clears the output.
        /// </summary>
        internal void UpdateOutputSelected()
        {
            try
            {
                PeldaRa.Document.Document selectedDocument = null;
                if(this.activeDocControl == this.docInput1)
                {
                    selectedDocument = this.GetDocumentFromInput(this.docInput1,(int)this.docInput1.CursorPosition.X, false);    
                }
                else if (this.activeDocControl == this.docInput2)
                {
                    selectedDocument = this.GetDocumentFromInput(this.docInput2, (int)this.docInput2.CursorPosition.X, false);
                }
                // The length comparison decides between reusing and replacing. A null
                // selectedDocument throws here and ends up in the catch.
                if (this.docOutputSelected.Document != null && this.docOutputSelected.Document.FirstFrame.Data.Length == selectedDocument.FirstFrame.Data.Length)
                {
                    this.docOutputSelected.Document.FirstFrame.Data = selectedDocument.FirstFrame.Data;
                    this.docOutputSelected.CurrentView.UpdateData();
                }
                else
                {
                    this.docOutputSelected.Documents.Clear();
                    this.docOutputSelected.Document = selectedDocument;
                }
              
            }
            catch (Exception)
            {
                this.docOutputSelected.Documents.Clear();
                this.docOutputSelected.Document = null;
            }
        }

        /// <summary>
        /// Rebuilds every output. For each channel, input 1's cursor wins when both are visible,
        /// and a channel with no visible cursor is cleared. The overlay is rebuilt last so it picks
        /// up the new channel documents.
        /// </summary>
        internal void UpdateOutputs()
        {
            UpdateOutputSelected();
            // Output Red
            if (cursorRedInput1.Visible || cursorRedInput2.Visible)
            {
                if (this.cursorRedInput1.Visible) UpdateOutput(this.docInput1, this.docOutputR, this.cursorRedInput1);
                else UpdateOutput(this.docInput2, this.docOutputR, this.cursorRedInput2);
            }
            else
            {
                this.docOutputR.Documents.Clear();
                this.docOutputR.Document = null;
            }

            // Output Green
            if (cursorGreenInput1.Visible || cursorGreenInput2.Visible)
            {
                if (this.cursorGreenInput1.Visible) UpdateOutput(this.docInput1, this.docOutputG, this.cursorGreenInput1);
                else UpdateOutput(this.docInput2, this.docOutputG, this.cursorGreenInput2);
            }
            else
            {
                this.docOutputG.Documents.Clear();
                this.docOutputG.Document = null;
            }

            // Output Blue
            if (cursorBlueInput1.Visible || cursorBlueInput2.Visible)
            {
                if (this.cursorBlueInput1.Visible) UpdateOutput(this.docInput1, this.docOutputB, this.cursorBlueInput1);
                else UpdateOutput(this.docInput2, this.docOutputB, this.cursorBlueInput2);
            }
            else
            {
                this.docOutputB.Documents.Clear();
                this.docOutputB.Document = null;
            }

            // Output Gray
            if (cursorGrayInput1.Visible || cursorGrayInput2.Visible)
            {
                if (this.cursorGrayInput1.Visible) UpdateOutput(this.docInput1, this.docOutputGray, this.cursorGrayInput1);
                else UpdateOutput(this.docInput2, this.docOutputGray, this.cursorGrayInput2);
            }
            else
            {
                this.docOutputGray.Documents.Clear();
                this.docOutputGray.Document = null;
            }

            UpdateOutputOverlay();
        }
        /// <summary>
        /// Maps the cursor's x value to a frame index and puts the document built for it into
        /// destControl. The value is converted from the calibration's display unit to nanometers,
        /// passing the calibration's LaserWave, then located in the calibration's ValueArray and
        /// truncated to int. The data is swapped in place when the lengths match, otherwise the
        /// document is replaced. Any exception clears the output.
        /// </summary>
        internal void UpdateOutput(DocumentControl docInput, ImageDocumentControl destControl, LineSeriesCursor cursor)
        {
            PeldaRa.Document.Document document = null;
            try
            {
                int pos = (int)Arrays.GetCorrectArrayPosition(docInput.Document.xCalibration.ValueArray, PeldaRa.Library.Math.Conversion.ChangeUnit(cursor.ValueAtXAxis, docInput.Document.xCalibration.DisplayUnit, Unit.Nanometer, docInput.Document.xCalibration.LaserWave));
                document = GetDocumentFromInput(docInput, pos, false);

                if (destControl.Document != null && destControl.Document.FirstFrame.Data.Length == document.FirstFrame.Data.Length)
                {
                    destControl.Document.FirstFrame.Data = document.FirstFrame.Data;
                    destControl.CurrentView.UpdateData();
                }
                else
                {
                    destControl.Documents.Clear();
                    destControl.Document = document;
                }
            }
            catch(Exception)
            {
                destControl.Documents.Clear();
                destControl.Document = null;
            }
        }

        /// <summary>
        /// Always adds four entries in the order red, green, blue, gray, even when some channel
        /// documents are null, so the positions stay the same.
        /// </summary>
        internal void UpdateOutputOverlay()
        {
            this.docOutputColor.Documents.Clear();
            docOutputColor.Documents.Add(this.docOutputR.Document);
            docOutputColor.Documents.Add(this.docOutputG.Document);
            docOutputColor.Documents.Add(this.docOutputB.Document);
            docOutputColor.Documents.Add(this.docOutputGray.Document);
            docOutputColor.Update(false);
        }
        /// <summary>
        /// Calls Analysis.CreatePositionDocument for pos on the control's document. With useThread
        /// false it runs on the caller's thread and exceptions propagate. Every call in this class
        /// passes false.
        /// </summary>
        public PeldaRa.Document.Document GetDocumentFromInput(DocumentControl docControl, int pos, bool useThread = false)
        {
            // Calculate in Documentanalyser for ALL IMAGE PIXELS at position x max iterations Y
            var analyser = new PeldaRa.Document.Analysis(docControl.Document, true);
            PeldaRa.Document.Document tempDoc = null;
            // The threaded path must be entered on a thread with a synchronization context,
            // because the continuation is scheduled on it. Otherwise
            // TaskScheduler.FromCurrentSynchronizationContext throws.
            if (useThread)
            {
                ProgressWindow window = new ProgressWindow();
                window.Text = "Calculating...\r\n";
                // The progress maximum is the document's zDim, compared against the analyser's
                // CntIterations.
                window.Maximum = docControl.Document.zDim;
                window.Topmost = true;
                window.Show();
                bool isFinished = false;
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    try
                    {
                        tempDoc = analyser.CreatePositionDocument(pos, AcquisitionMode.None);
                    }
                    catch (Exception)
                    {
                        // In the threaded path a failed analysis yields null instead of an
                        // exception.
                        tempDoc = null;
                    }
                }).ContinueWith((t) =>
                {
                    // The flag is set on the UI context, so it only flips while the loop below
                    // pumps messages.
                    isFinished = true;
                }, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
                // The busy loop pumps events so the continuation can run and the window stays
                // responsive. It also forwards a cancel from the window to the analyser.
                while (isFinished == false)
                {
                    PeldaRa.Library.Global.application.DoEvents(false);
                    window.Value = analyser.CntIterations;
                    if (window.IsCanceled) analyser.Cancel = true;
                }
                window.Close();
            }
            else
            {
                tempDoc = analyser.CreatePositionDocument(pos, AcquisitionMode.None); 
            }
            return tempDoc;
        }
        #endregion
        #region Plugin_Control_Handling

        /// <summary>Called when the plugin is loaded.</summary>
        /// <param name="sender">The object that fired the event.</param>
        /// <param name="e">The arguments that describe the routed event.</param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.Application.UserInterface.PropertiesWindowContent = this.settingsControl;
            var cntrl = this.docOutputColor.CurrentView as PeldaRa.Controls.Document.Views.ViewImage;
            // Publishes this instance through a global field, making it reachable from outside
            // this class.
            Global.MultiVariantControl = this;
            // Removing each handler before adding it keeps exactly one CursorPositionChanged
            // subscription per input across repeated Loaded events.
            this.docInput1.CursorPositionChanged -= DocInput_CursorPositionChanged;
            this.docInput2.CursorPositionChanged -= DocInput_CursorPositionChanged;
            this.docInput1.DisplayModeChanged += DocInput1_DisplayModeChanged;
            this.docInput2.DisplayModeChanged += DocInput2_DisplayModeChanged;
            this.docInput1.CursorPositionChanged += DocInput_CursorPositionChanged;
            this.docInput2.CursorPositionChanged += DocInput_CursorPositionChanged;
            this.docInput1.PreviewMouseUp += DocInput1_PreviewMouseUp;
            this.docInput2.PreviewMouseUp += DocInput2_PreviewMouseUp;
        }

        /// <summary>Called when the plugin is unloaded.</summary>
        /// <param name="sender">The object that fired the event.</param>
        /// <param name="e">The arguments that describe the routed event.</param>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Detaches the settings panel from the host and releases the settings control's link
            // to the plugin.
            this.Application.UserInterface.PropertiesWindowContent = null;
            this.settingsControl.RemovePluginControl();
        }
        #endregion
        #region Event Handling
        /// <summary>
        /// Preview mouse up fires on any click inside the input, so the last clicked input becomes
        /// the source for the selected output.
        /// </summary>
        private void DocInput1_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            this.activeDocControl = this.docInput1;
        }
        private void DocInput2_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            this.activeDocControl = this.docInput2;
        }
        /// <summary>
        /// Each display-mode change discards input 1's chart cursors and adds four new hidden ones
        /// at the axis minimum. Any channel that was shown from input 1 therefore loses its visible
        /// cursor until the user shows it again. Input 1 and input 2 both use a near-black
        /// (10,10,10) gray cursor, while the gray filter runs from black to white.
        /// </summary>
        private void DocInput1_DisplayModeChanged(object sender, RoutedEventArgs e)
        {

            cursorRedInput1 = CreateCursorInput1(this.docInput1.ChartControl, Colors.Red);
            cursorGreenInput1 = CreateCursorInput1(this.docInput1.ChartControl, Colors.Lime);
            cursorBlueInput1 = CreateCursorInput1(this.docInput1.ChartControl, Colors.Blue);
            cursorGrayInput1 = CreateCursorInput1(this.docInput1.ChartControl, Color.FromRgb(10,10,10));

            this.docInput1.ChartControl.ViewXY.LineSeriesCursors.Clear();
            this.docInput1.ChartControl.ViewXY.LineSeriesCursors.Add(this.cursorRedInput1);
            this.docInput1.ChartControl.ViewXY.LineSeriesCursors.Add(this.cursorGreenInput1);
            this.docInput1.ChartControl.ViewXY.LineSeriesCursors.Add(this.cursorBlueInput1);
            this.docInput1.ChartControl.ViewXY.LineSeriesCursors.Add(this.cursorGrayInput1);
        }

        private void DocInput2_DisplayModeChanged(object sender, RoutedEventArgs e)
        {

            cursorRedInput2 = CreateCursorInput2(this.docInput2.ChartControl, Colors.Red);
            cursorGreenInput2 = CreateCursorInput2(this.docInput2.ChartControl, Colors.Lime);
            cursorBlueInput2 = CreateCursorInput2(this.docInput2.ChartControl, Colors.Blue);
            cursorGrayInput2 = CreateCursorInput2(this.docInput2.ChartControl, Color.FromRgb(10, 10, 10));

            this.docInput2.ChartControl.ViewXY.LineSeriesCursors.Clear();
            this.docInput2.ChartControl.ViewXY.LineSeriesCursors.Add(this.cursorRedInput2);
            this.docInput2.ChartControl.ViewXY.LineSeriesCursors.Add(this.cursorGreenInput2);
            this.docInput2.ChartControl.ViewXY.LineSeriesCursors.Add(this.cursorBlueInput2);
            this.docInput2.ChartControl.ViewXY.LineSeriesCursors.Add(this.cursorGrayInput2);
        }

        /// <summary>
        /// Moving the input's own cursor only affects the selected output; the channel outputs
        /// follow the coloured cursors.
        /// </summary>
        private void DocInput_CursorPositionChanged(object sender, RoutedEventArgs e)
        {
            UpdateOutputSelected();
        }

        /// <summary>
        /// Finds the output channel and source input from the cursor that moved by comparing it
        /// with the eight cursor fields. Any other sender returns without work.
        /// </summary>
        private void Cursor_PositionChangedInput(object sender, PositionChangedEventArgs e)
        {
            ImageDocumentControl imageDocumentControl = null;
            DocumentControl documentControl = null;
            if (sender == this.cursorRedInput1)
            {
                imageDocumentControl = this.docOutputR;
                documentControl = this.docInput1;
            }
            else if (sender == this.cursorGreenInput1)
            {
                imageDocumentControl = this.docOutputG;
                documentControl = this.docInput1;
            }
            else if (sender == this.cursorBlueInput1)
            {
                imageDocumentControl = this.docOutputB;
                documentControl = this.docInput1;
            }
            else if (sender == this.cursorGrayInput1)
            {
                imageDocumentControl = this.docOutputGray;
                documentControl = this.docInput1;
            }

            else if (sender == this.cursorRedInput2)
            {
                imageDocumentControl = this.docOutputR;
                documentControl = this.docInput2;
            }
            else if (sender == this.cursorGreenInput2)
            {
                imageDocumentControl = this.docOutputG;
                documentControl = this.docInput2;
            }
            else if (sender == this.cursorBlueInput2)
            {
                imageDocumentControl = this.docOutputB;
                documentControl = this.docInput2;
            }
            else if (sender == this.cursorGrayInput2)
            {
                imageDocumentControl = this.docOutputGray;
                documentControl = this.docInput2;
            }

            if (documentControl == null || imageDocumentControl == null) return;
            UpdateOutput(documentControl, imageDocumentControl, (LineSeriesCursor)sender);
            // Hides the input's selection while a cursor is dragged; the MouseUp handlers on the
            // cursors show it again.
            documentControl.CurrentView.HideSelection = true;
        }
        /// <summary>
        /// Restores input 1's selection display once a cursor drag ends.
        /// </summary>
        private void Cursor_MouseUpInput1(object sender, MouseEventArgs e)
        {
            if (this.docInput1 != null)
            {
                this.docInput1.CurrentView.HideSelection = false;
            }
        }
        /// <summary>
        /// Restores input 2's selection display once a cursor drag ends.
        /// </summary>
        private void Cursor_MouseUpInput2(object sender, MouseEventArgs e)
        {
            if (this.docInput2 != null)
            {
                this.docInput2.CurrentView.HideSelection = false;
            }
        }
        /// <summary>
        /// Accepts input 1's new document only if input 2 is empty, or if both have the same zDim
        /// and every frame's ValuePosition is non-null and equal by !=. On a mismatch input 1's
        /// document and child documents are removed and an error box is shown.
        /// </summary>
        private void DocInput1_DocumentDropped(object sender, RoutedEventArgs e)
        {
            if (this.docInput2.Document != null)
            {
                bool wrongLoadedZ = false;
                if (docInput1.Document.zDim != docInput2.Document.zDim) wrongLoadedZ = true;
                else
                {
                    // The loop stops at the first bad frame; one null ValuePosition on either side
                    // is enough to reject.
                    for (int i = 0; i < docInput1.Document.zDim; i++)
                    {
                        if (docInput1.Document.Frames[i].ValuePosition == null ||
                            docInput2.Document.Frames[i].ValuePosition == null ||
                            docInput1.Document.Frames[i].ValuePosition != docInput2.Document.Frames[i].ValuePosition)
                        {
                            wrongLoadedZ = true;
                            break;
                        }
                    }
                }
                if (wrongLoadedZ)
                {
                    docInput1.ClearChildDocuments();
                    docInput1.Document = null;
                    MessageBox.Show("Documents size or positions are different. Just Documents with same conditions are allowed!", "Wrong condition", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }
        /// <summary>
        /// Same compatibility check as for input 1, run when input 2 gets a dropped document. On a
        /// mismatch input 2 clears its Documents collection and refreshes instead of nulling its
        /// document.
        /// </summary>
        private void DocInput2_DocumentDropped(object sender, RoutedEventArgs e)
        {
            if (this.docInput1.Document != null)
            {
                bool wrongLoadedZ = false;
                if (docInput1.Document.zDim != docInput2.Document.zDim) wrongLoadedZ = true;
                else
                {
                    for (int i = 0; i < docInput1.Document.zDim; i++)
                    {
                        if (docInput1.Document.Frames[i].ValuePosition == null ||
                            docInput2.Document.Frames[i].ValuePosition == null ||
                            docInput1.Document.Frames[i].ValuePosition != docInput2.Document.Frames[i].ValuePosition)                     
                        {
                            wrongLoadedZ = true;
                            break;
                        }
                    }
                }
                if (wrongLoadedZ)
                {
                    docInput2.Documents.Clear();
                    docInput2.Update(false);

                    MessageBox.Show("Documents size or positions are different. Just Documents with same conditions are allowed!", "Wrong condition", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }
        /// <summary>
        /// Turns the double-clicked pixel of the selected output into a row-major index and stores
        /// it as the Z of the active input's cursor. For example, with xDim 100, X 5 and Y 2 this
        /// gives 2*100+5 = 205. Errors, such as no active input or no document, are ignored.
        /// </summary>
        private void DocOutputSelected_MouseDoubleClick(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Media.Media3D.Point3D cursorOutput = this.docOutputSelected.CursorPosition;
                System.Windows.Media.Media3D.Point3D cursorInput = activeDocControl.CursorPosition;;
                int pos = (int)((cursorOutput.Y) * ((double)this.docOutputSelected.Document.xDim) + cursorOutput.X);
                cursorInput.Z = pos;
                activeDocControl.CursorPosition = cursorInput;
                activeDocControl.CurrentView.UpdateData();
            }
            catch (Exception) { };
        }
        /// <summary>
        /// Sends the clicked red-output pixel index to the red cursor's input. If input 2's red
        /// cursor is visible, input 2 is used even when input 1's is visible too; this is the
        /// reverse of the order in UpdateOutputs. If no red cursor is visible it returns.
        /// </summary>
        private void DocOutputRed_MouseDoubleClick(object sender, RoutedEventArgs e)
        {
            try 
            {
                if (!cursorRedInput1.Visible && !cursorRedInput2.Visible) return;
                DocumentControl docControl = this.docInput1;
                if (this.cursorRedInput2.Visible) docControl= this.docInput2;
                
                DocumentControl destControl = this.docOutputR;
                System.Windows.Media.Media3D.Point3D cursorDest = destControl.CursorPosition;
                System.Windows.Media.Media3D.Point3D cursorSource = docControl.CursorPosition;
                // Row-major flattening over the output's xDim, computed in double and truncated to
                // int.
                int pos = (int)((cursorDest.Y) * ((double)destControl.Document.xDim) + cursorDest.X);
                cursorSource.Z = pos;
                docControl.CursorPosition = cursorSource;
                docControl.CurrentView.UpdateData();
            }
            catch (Exception ) { };
        }
        /// <summary>
        /// Green counterpart of the red handler: input 2 is used when its green cursor is visible.
        /// </summary>
        private void DocOutputGreen_MouseDoubleClick(object sender, RoutedEventArgs e)
        {
            try 
            {
                if (!cursorGreenInput1.Visible && !cursorGreenInput2.Visible) return;
                DocumentControl docControl = this.docInput1;
                if (this.cursorGreenInput2.Visible) docControl = this.docInput2;

                DocumentControl destControl = this.docOutputG;
                System.Windows.Media.Media3D.Point3D cursorDest = destControl.CursorPosition;
                System.Windows.Media.Media3D.Point3D cursorSource = docControl.CursorPosition;
                int pos = (int)((cursorDest.Y) * ((double)destControl.Document.xDim) + cursorDest.X);
                cursorSource.Z = pos;
                docControl.CursorPosition = cursorSource;
                docControl.CurrentView.UpdateData();
            }
            catch (Exception) { };
        }
        /// <summary>
        /// Blue counterpart of the red handler: input 2 is used when its blue cursor is visible.
        /// </summary>
        private void DocOutputBlue_MouseDoubleClick(object sender, RoutedEventArgs e)
        {
            try 
            {
                if (!cursorBlueInput1.Visible && !cursorBlueInput2.Visible) return;
                DocumentControl docControl = this.docInput1;
                if (this.cursorBlueInput2.Visible) docControl = this.docInput2;

                DocumentControl destControl = this.docOutputB;
                System.Windows.Media.Media3D.Point3D cursorDest = destControl.CursorPosition;
                System.Windows.Media.Media3D.Point3D cursorSource = docControl.CursorPosition;
                int pos = (int)((cursorDest.Y) * ((double)destControl.Document.xDim) + cursorDest.X);
                cursorSource.Z = pos;
                docControl.CursorPosition = cursorSource;
                docControl.CurrentView.UpdateData();
            }
            catch (Exception) { };
        }
        /// <summary>
        /// Gray counterpart of the red handler: input 2 is used when its gray cursor is visible.
        /// </summary>
        private void DocOutputGray_MouseDoubleClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!cursorGrayInput1.Visible && !cursorGrayInput2.Visible) return;
                DocumentControl docControl = this.docInput1;
                if (this.cursorGrayInput2.Visible) docControl = this.docInput2;

                DocumentControl destControl = this.docOutputGray;
                System.Windows.Media.Media3D.Point3D cursorDest = destControl.CursorPosition;
                System.Windows.Media.Media3D.Point3D cursorSource = docControl.CursorPosition;
                int pos = (int)((cursorDest.Y) * ((double)destControl.Document.xDim) + cursorDest.X);
                cursorSource.Z = pos;
                docControl.CursorPosition = cursorSource;
                docControl.CurrentView.UpdateData();
            }
            catch (Exception) { };
        }
        #endregion

        /// <summary>
        /// Rebuilds the overlay from the current four channel documents without recomputing any of
        /// them.
        /// </summary>
        private void btnUpdateOverlay_Click(object sender, RoutedEventArgs e)
        {
            UpdateOutputOverlay();
        }

        /// <summary>
        /// Opens the overlay in a floating window through a new DocumentControl that is given the
        /// overlay's Documents collection. It returns early when docOutputColor has no current
        /// document.
        /// </summary>
        private void btnOverlayOpen_Click(object sender, RoutedEventArgs e)
        {
            if (this.docOutputColor.Document == null) return;
            DocumentControl docOverlay = new DocumentControl();
            docOverlay.Documents = this.docOutputColor.Documents;
            PeldaRa.Library.Global.application.UserInterface.OpenControlInFloatingWindow("Overlay Document", docOverlay, null, null);
        }
    }
}
