/*
 * Builds a position document from the parent control's document at the parent cursor's X position
 * and shows it in the inner docControl, refreshing on a background task. StartUpdate skips the
 * call while a refresh is running, and when checkUpdateTime is true it also skips it if the last
 * refresh was under five seconds ago. It then runs Update on a lowest-priority thread and clears
 * the busy flag afterwards. Update either copies new frames into the current document or replaces
 * the document outright.
 */
using System;
using System.Windows.Controls;
using System.Windows.Markup;
using Action = System.Action;
using Document = PeldaRa.Document.Document;
using MessageBox = System.Windows.MessageBox;
using System.Threading;
using PeldaRa.Controls.Document;
using PeldaRa.Library;
using System.Threading.Tasks;

namespace PeldaRa.PlugIns.Acquisition.AFM
{
    public partial class DocumentControl : UserControl, IComponentConnector
    {
        /// <summary>
        /// Starts at DateTime.MinValue, so the first throttled call always passes the five-second
        /// check.
        /// </summary>
        DateTime lastUpdate;
        public DocumentControl()
        {
            InitializeComponent();
        }

        public PeldaRa.Document.Document Document
        {
            get { return docControl.Document; }
            set { docControl.Document = value; }
        }
        public PeldaRa.Controls.Document.DocumentControl ParentDocumentControl { get; set; }

        bool isUpdating = false;

        /// <summary>
        /// Startet ein neues update sofern die letzte Aktualisierung 5 Sekunden zurückliegt.
        /// </summary>
        public void StartUpdate(bool checkUpdateTime = true)
        {
            if (isUpdating) return;
            if (ParentDocumentControl == null) return;
            if (checkUpdateTime)
            {
                // Example: a refresh at 10:00:00 makes a call at 10:00:03 return, while one at
                // 10:00:05 proceeds and resets the stamp; forced calls never move it.
                if (DateTime.Now < lastUpdate.AddSeconds(5)) return;
                lastUpdate = DateTime.Now;
            }

            isUpdating = true;
            Task.Factory.StartNew(() =>
            {
                Thread.CurrentThread.Priority = ThreadPriority.Lowest;
                // setNanToZero is the inverse of checkUpdateTime, so only forced refreshes replace
                // NaN samples with zero.
                Update(!checkUpdateTime);

            }).ContinueWith((t) =>
            {
                // The continuation runs whether Update finished or faulted, so isUpdating is
                // always reset and later calls can start.
                isUpdating = false;
            });
        }

        /// <summary>
        /// Aktualisiert das dargestellte Dokument
        /// </summary>
        public void Update(bool setNanToZero = false)
        {
            try
            {
                PeldaRa.Library.Global.application.ApplicationSettings.Settings.DocControlView.ViewStage.DataViewIndex = 0;

                //Lege ein position document in einem temporären Document an
                PeldaRa.Document.Analysis anal = new PeldaRa.Document.Analysis(ParentDocumentControl.Document, false);
                // The cursor's X coordinate is truncated to an int position index.
                PeldaRa.Document.Document newDoc = anal.CreatePositionDocument((int)ParentDocumentControl.CursorPosition.X);            

                // Prüfe ob das temporäre Document null ist, falls ja breche die Aktualisierunge ab
                if (newDoc == null) return;
                if(setNanToZero)
                {
                    for(int z=0;z<newDoc.FirstFrame.Data.Length;z++)
                    {
                        if (Double.IsNaN(newDoc.FirstFrame.Data[z])) newDoc.FirstFrame.Data[z] = 0;
                    }
                }
                

                // Matching x, y and z dimensions keep the current document object and its display
                // mode, and only its frames are swapped before redrawing.
                if(Document != null && newDoc.xDim == Document.xDim && newDoc.yDim == Document.yDim && newDoc.zDim == Document.zDim)
                {
                    Document.Frames = newDoc.Frames;
                    docControl.Update(false);
                }
                else
                {
                    // Weise das Dokument zu
                    Document = newDoc;
                    // und aktualisiere die Darstellung
                    docControl.Update(DocumentControlSimple.GetDisplayModeFromDocument(newDoc), true);
                }
            }
            catch(Exception ex)
            {

            }
        }
    }
}
