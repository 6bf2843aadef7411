/*
 * Shows a position document built from the parent control's document at the parent's cursor X
 * position. StartUpdate runs Update on a lowest-priority background task, skipping while a run is
 * in progress or no parent is set, and throttles runs to one per five seconds unless told not to
 * check the time. Update rebuilds the document through Analysis and either swaps in new frames or
 * replaces the whole document.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Document;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem.MotorizedStage;

namespace PeldaRa.PlugIns.Acquisition.AFM
{
    /// <summary>
    /// Interaction logic for DocumentControl.xaml
    /// </summary>
    public partial class DocumentControl : UserControl
    {
        #region Constructors

        public DocumentControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Properties

        public PeldaRa.Document.Document Document
        {
            get { return docControl.Document; }
            set { docControl.Document = value; }
        }
        
        private bool isUpdating = false;
        private DateTime lastUpdate;

        public PeldaRa.Controls.Document.DocumentControl ParentDocumentControl { get; set; }

        /// <summary>
        /// Passing false skips the throttle and makes Update turn NaN values into zero; with the
        /// default, calls at 0 s and 3 s run once, and a call at 6 s runs again.
        /// </summary>
        public void StartUpdate(bool checkUpdateTime = true)
        {
            if (isUpdating || ParentDocumentControl == null)
                return;
            if (checkUpdateTime)
            {
                // lastUpdate starts at DateTime.MinValue, so the first call always passes this
                // check.
                if (DateTime.Now < lastUpdate.AddSeconds(5))
                    return;
                lastUpdate = DateTime.Now;
            }
            isUpdating = true;
            Task.Factory.StartNew(() =>
            {
                Thread.CurrentThread.Priority = ThreadPriority.Lowest;
                Update(!checkUpdateTime);
            }).ContinueWith((t) =>
            {
                // The continuation runs whether Update finished or threw, so the flag is always
                // cleared.
                isUpdating = false;
            });
        }

        public void Update(bool setNanToZero = false)
        {
            Library.Global.application.ApplicationSettings.Settings.DocControlView.ViewStage.DataViewIndex = 0;
            Analysis a = new Analysis(ParentDocumentControl.Document, false);
            PeldaRa.Document.Document doc = a.CreatePositionDocument((int)ParentDocumentControl.CursorPosition.X, AcquisitionMode.None);
            if (doc == null)
                return;
            if (setNanToZero)
            {
                for (int i = 0; i < doc.FirstFrame.Data.Length; i++)
                {
                    if (double.IsNaN(doc.FirstFrame.Data[i]))
                        doc.FirstFrame.Data[i] = 0;
                }
            }
            // With matching dimensions the existing Document object is kept and only its frames
            // are replaced; otherwise the new document is set and its display mode is chosen from
            // it.
            if (this.Document != null && doc.xDim == this.Document.xDim && doc.yDim == this.Document.yDim && doc.zDim == this.Document.zDim)
            {
                this.Document.Frames = doc.Frames;
                docControl.Update(false);
            }
            else
            {
                this.Document = doc;
                docControl.Update(PeldaRa.Controls.Document.DocumentControl.GetDisplayModeFromDocument(doc), true);
            }
        }

        #endregion
    }
}
