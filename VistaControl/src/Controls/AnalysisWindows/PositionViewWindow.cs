/*
 * Shows a position document computed from the parent document at the parent cursor's X index in XY
 * mapping mode, and lets the user move a motorized stage to the cursor. UpdateData runs the
 * calculation on a worker task while the UI thread pumps events behind a cancellable progress
 * window. The result is then merged into this window's document or replaces it. The cursor is
 * placed from the parent cursor's Z index. When the display mode changes and at least one stage
 * exists, a Move toolbar is added whose button converts the cursor position into stage axis
 * positions according to the analysis's position mode.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using PeldaRa.Controls.Document;
using PeldaRa.Controls.General.Windows;
using PeldaRa.Document;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem.MotorizedStage;
using PeldaRa.Resources;

namespace PeldaRa.Controls.AnalysisWindows
{
    public class PositionViewWindow : ChildDocumentWindow
    {
        /// <summary>
        /// Holds the most recently created Move toolbar; each creation overwrites the reference.
        /// </summary>
        private ToolBar toolbar = null;
        public PositionViewWindow() : base()
        {
            this.Loaded += PositionViewWindow_Loaded;
            // The handler is attached only if DocumentControl already exists at construction time;
            // otherwise display-mode changes never add the stage Move toolbar.
            if (DocumentControl != null)
                DocumentControl.DisplayModeChanged += DocumentControl_DisplayModeChanged;
        }

        public override void UpdateData()
        {
            if (ParentDocumentControl == null || ParentDocumentControl.Document == null || !ParentDocumentControl.Document.HasData) return;

            // Only when the tray holds exactly three toolbars is a Move toolbar inserted at the
            // front; once inserted the count becomes four, so repeated calls do not add more. This
            // button gets no Click handler.
            if (DocumentControl.ToolBarTray.ToolBars.Count == 3)
            {
                toolbar = new ToolBar() { Header = "Move" };
                Button btn = new Button();
                btn.Content = Images.Action.Move;
                toolbar.Items.Add(btn);
                DocumentControl.ToolBarTray.ToolBars.Insert(0, toolbar);
            }

            Analysis anal = new Analysis(ParentDocumentControl.Document, true);
            PeldaRa.Document.Document newDoc = null;

            ProgressWindow progressWindow;
            bool isFinished;

            progressWindow = new ProgressWindow();
            progressWindow.Text = "Calculating...\r\n";
            // The progress maximum is the parent's z size, and the loop below feeds it
            // Analysis.CntIterations, so the bar assumes one iteration per z entry.
            progressWindow.Maximum = ParentDocumentControl.Document.zDim;
            progressWindow.Show();
            isFinished = false;

            // The calculation runs on a worker; the continuation is scheduled on the UI
            // synchronization context, so isFinished can only turn true while the UI thread is
            // processing messages.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    newDoc = anal.CreatePositionDocument((int)ParentDocumentControl.CursorPosition.X, AcquisitionMode.MappingXY);
                }
                catch(Exception)
                { 
                    // A failed or cancelled calculation leaves newDoc null, and the merge below is
                    // then skipped entirely, keeping the old content.
                    newDoc = null;
                }
            } ).ContinueWith(t => { isFinished = true; }, TaskScheduler.FromCurrentSynchronizationContext());

            // This loop blocks UpdateData until the task ends; DoEvents pumps the UI so the
            // continuation can run and the progress window stays responsive. Cancelling only sets
            // anal.Cancel, so the loop still waits for the worker to return.
            while (!isFinished)
            {
                Global.application.DoEvents(false);
                    progressWindow.Value = anal.CntIterations;
                if (progressWindow.IsCanceled)
                    anal.Cancel = true;
            }

            progressWindow.Close();

            if (newDoc != null) { 
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background,
                       new System.Action(() =>
                       {
                           // Besides matching sizes this path needs an existing CurrentView; it
                           // keeps the document object and copies label, data label, frames and
                           // child documents, then refreshes view and status.
                           if ( DocumentControl.Document != null && DocumentControl.CurrentView != null && 
                                newDoc.xDim == DocumentControl.Document.xDim && newDoc.yDim == DocumentControl.Document.yDim && newDoc.zDim == DocumentControl.Document.zDim)
                           {
                               DocumentControl.Document.Label = newDoc.Label;
                               DocumentControl.Document.DataLabel = newDoc.DataLabel;
                               DocumentControl.Document.Frames = newDoc.Frames;
                               DocumentControl.Document.ChildDocuments = newDoc.ChildDocuments;
                               DocumentControl.CurrentView.UpdateData();
                               DocumentControl.UpdateDocumentStatus();

                               //This logic is added because the calculation of the positions in the position view 
                               //resets all the values and min max so when there after the min max is adjusted it causes the
                               //cursor to jump because the data has changed.  Didn't trace it down further.  
                               int xDim = newDoc.xDim;
                               // The parent cursor's Z is treated as a row-major index into an
                               // xDim-wide grid: with xDim 10 and Z 23, y1 = 2 and x1 = 3.
                               int y1 = (int)ParentDocumentControl.CursorPosition.Z / xDim;
                               int x1 = (int)ParentDocumentControl.CursorPosition.Z - y1 * xDim;
                               DocumentControl.SetCursorPosition(x1, y1, 0);
                               DocumentControl.CurrentView.UpdateCursor(true, true, false);
                           }
                           else
                           {
                               // Size mismatch or no current view: the new document replaces the
                               // old one and the display mode is derived again before the cursor
                               // is placed.
                               DocumentControl.Document = newDoc;
                               DocumentControl.Update(DocumentControl.GetDisplayModeFromDocument(newDoc), true);

                               //This logic is added because the calculation of the positions in the position view 
                               //resets all the values and min max so when there after the min max is adjusted it causes the
                               //cursor to jump because the data has changed.  Didn't trace it down further. 
                               int xDim = newDoc.xDim;
                               int y1 = (int)ParentDocumentControl.CursorPosition.Z / xDim;
                               int x1 = (int)ParentDocumentControl.CursorPosition.Z - y1 * xDim;
                               DocumentControl.SetCursorPosition(x1, y1, 0);
                               DocumentControl.CurrentView.UpdateCursor(true, true, false);
                           }
                       }
                       ));
            }
            
        }

        private void PositionViewWindow_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void DocumentControl_DisplayModeChanged(object sender, RoutedEventArgs e)
        {
            // With no motorized stages the Move toolbar is not shown at all.
            if (Global.application.Hardware.MotorizedStages.Count == 0)
                return;

            // Each display-mode change inserts another Move toolbar at position 0; nothing here
            // removes an earlier one.
            toolbar = new ToolBar() { Header = "Move" };
            Button btn = new Button();
            btn.Content = Images.Action.Move;
            btn.ToolTip = "Move the stage to the cursor position.";
            btn.Click += new RoutedEventHandler(Btn_Click);
            toolbar.Items.Add(btn);
            DocumentControl.ToolBarTray.ToolBars.Insert(0, toolbar);

        }

        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            StageBase stage = null;
            // One stage is used directly; with several, the acquisition window is opened and the
            // stage its setup reports as used is taken. Either lookup can end with no stage.
            if (Global.application.Hardware.MotorizedStages.Count == 1)
                stage = Global.application.Hardware.MotorizedStages[0];
            else if (Global.application.Hardware.MotorizedStages.Count > 1)
            {
                Acquisition.AcquisitionWindow acqWin = Global.application.Acquisition.OpenAcquisitionWindow(true, false) as Acquisition.AcquisitionWindow;
                if(acqWin != null)
                {
                    Acquisition.AcquisitionControl acqControl = acqWin.AcquisitionControl;
                    if(acqControl != null)
                        stage = acqControl.acquireSetup.GetUsedMotorizedStage();
                }
            }

            if (stage == null) return;
            double? positionMm;

            Analysis anal = new Analysis(ParentDocumentControl.Document, true);
            // The position mode comes from the parent document's analysis, while the cursor and
            // calibrations read below belong to this window's document.
            AcquisitionMode am = anal.GetPositionMode();

            // Every axis value is the display-unit or calibration value divided by 1000. The
            // linescan cases all read the x calibration at the cursor X; the mapping cases read y
            // and z calibrations by direct array index. Exceptions are swallowed, so an axis
            // already moved stays moved if a later step fails; modes not listed move nothing.
            try
            {
                switch (am)
                {
                    case AcquisitionMode.LineScanX:
                        positionMm = DocumentControl.Document.xCalibration.GetValueAtPositionInDisplayUnit((int)DocumentControl.CursorPosition.X);

                        stage.xAxis.PositionInMillimeter = positionMm / 1000;                  
                        break;
                    case AcquisitionMode.LineScanY:
                        positionMm = DocumentControl.Document.xCalibration.GetValueAtPositionInDisplayUnit((int)DocumentControl.CursorPosition.X);
                        stage.yAxis.PositionInMillimeter = positionMm / 1000;
                        break;
                    case AcquisitionMode.LineScanZ:
                        positionMm = DocumentControl.Document.xCalibration.GetValueAtPositionInDisplayUnit((int)DocumentControl.CursorPosition.X);
                        stage.zAxis.PositionInMillimeter = positionMm / 1000;
                        break;
                    case AcquisitionMode.MappingXZ:
                        positionMm = DocumentControl.Document.xCalibration.GetValueAtPositionInDisplayUnit((int)DocumentControl.CursorPosition.X);
                        stage.xAxis.PositionInMillimeter = positionMm / 1000;
                        positionMm = DocumentControl.Document.yCalibration.ValueArray[((int)DocumentControl.CursorPosition.Y)];
                        stage.zAxis.PositionInMillimeter = positionMm / 1000;
                        break;
                    case AcquisitionMode.MappingXYZ:
                        positionMm = DocumentControl.Document.xCalibration.GetValueAtPositionInDisplayUnit((int)DocumentControl.CursorPosition.X);
                        stage.xAxis.PositionInMillimeter = positionMm / 1000;
                        positionMm = DocumentControl.Document.yCalibration.ValueArray[((int)DocumentControl.CursorPosition.Y)];
                        stage.yAxis.PositionInMillimeter = positionMm / 1000;
                        positionMm = DocumentControl.Document.zCalibration.ValueArray[((int)DocumentControl.CursorPosition.Z)];
                        stage.zAxis.PositionInMillimeter = positionMm / 1000;
                        break;
                }
            }
            catch
            { }
        }
    }
}
