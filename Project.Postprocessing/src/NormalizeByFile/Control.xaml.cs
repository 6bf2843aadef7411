/*
 * Settings panel for the reference-normalization plug-in, with two file pickers for the reference
 * file and an optional calibration file. On construction it reloads the stored settings and
 * reopens the last used files. Buttons are dispatched by their Tag string. Ok processes the active
 * document in place with undo support. Preview shows the processed result as a child document, and
 * Reset removes that preview. Before any processing, SaveSettings copies the chosen filenames and
 * documents into the plug-in's Parameters, because Processing.Process reads its inputs only from
 * there.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Project.NormalizeByFile
{
    public partial class Control : PeldaRa.Library.PlugInSystem.PostprocessingUIBase
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used; btn_Click then ignores every
        /// button.
        /// </summary>
        private PeldaRa.Library.PlugInSystem.PostprocessingBase processBase = null;

        public Control()
        {
            InitializeComponent();
            UpdateControls();
        }

        public Control(PeldaRa.Library.PlugInSystem.PostprocessingBase processBase)
        {
            this.processBase = processBase;
            InitializeComponent();
            UpdateControls();
        }

        /// <summary>
        /// Each reopen is wrapped separately and exceptions are swallowed, so a missing or
        /// unreadable stored file leaves that picker empty without stopping construction or
        /// blocking the other picker.
        /// </summary>
        private void UpdateControls()
        {
            Global.LoadSettings();

            try { ctrlFileReference.OpenDocument(Global.Settings.SettingsNormalizeByFile.FilenameReference); } catch (Exception) { }
            try { ctrlFileCalibration.OpenDocument(Global.Settings.SettingsNormalizeByFile.FilenameCalibration); } catch (Exception) { }
        }

        private void SaveSettings()
        {
            // A stored filename is replaced only when the picker holds a document backed by a
            // file, otherwise the previously saved name is kept and later passed on.
            if (ctrlFileReference.SelectedDocument != null && ctrlFileReference.SelectedDocument.DocFile != null)
                Global.Settings.SettingsNormalizeByFile.FilenameReference = ctrlFileReference.SelectedDocument.DocFile.Filename;

            if (ctrlFileCalibration.SelectedDocument != null && ctrlFileCalibration.SelectedDocument.DocFile != null)
                Global.Settings.SettingsNormalizeByFile.FilenameCalibration = ctrlFileCalibration.SelectedDocument.DocFile.Filename;

            Global.SaveSettings();

            processBase.Parameters.SetValue("FilenameReference", Global.Settings.SettingsNormalizeByFile.FilenameReference);
            processBase.Parameters.SetValue("FilenameCalibration", Global.Settings.SettingsNormalizeByFile.FilenameCalibration);

            // Both the filename and the in-memory document are handed over; Processing prefers the
            // document's file and opens by filename only when no document with a file is given.
            processBase.Parameters.SetValue("DocumentReference", ctrlFileReference.SelectedDocument);
            processBase.Parameters.SetValue("DocumentCalibration", ctrlFileCalibration.SelectedDocument);
        }

        private bool DoOk()
        {
            PeldaRa.Library.PlugInSystem.IDocumentControl docControl = this.Application.UserInterface.GetActiveDocumentWindow();
            PeldaRa.Document.Document actDoc = this.Application.Document.ActiveDocument;

            if (processBase == null || docControl == null || actDoc == null)
                return false;

            SaveSettings();

            // Undo is recorded before the in-place Process call and the changed data is added
            // afterwards; reversing these steps would capture the already modified state.
            this.Application.Document.SetUndo(actDoc);

            processBase.Process(ref actDoc);
            actDoc.AddChangedDataToUndoBuffer();

            docControl.Update(false);

            if (actDoc.DocFile != null)
                actDoc.DocFile.SaveAsNew = true;

            return true;
        }

        private bool DoPreview()
        {
            PeldaRa.Library.PlugInSystem.IDocumentControl docControl = this.Application.UserInterface.GetActiveDocumentWindow();
            PeldaRa.Document.Document actDoc = this.Application.Document.ActiveDocument;
            PeldaRa.Controls.Document.DocumentControl documentControl = docControl as PeldaRa.Controls.Document.DocumentControl;

            if (processBase == null || docControl == null || actDoc == null || documentControl == null)
                return false;

            SaveSettings();

            // The returned document is shown as the only child document; earlier preview children
            // are cleared first so previews do not pile up.
            PeldaRa.Document.Document newDoc = processBase.Process(actDoc);

            documentControl.ClearChildDocuments();
            documentControl.Documents.Add(newDoc);
            docControl.Update(false);

            return true;
        }

        /// <summary>
        /// Removes any preview child documents and redraws, leaving the active document itself
        /// untouched.
        /// </summary>
        private bool DoReset()
        {
            PeldaRa.Library.PlugInSystem.IDocumentControl docControl = this.Application.UserInterface.GetActiveDocumentWindow();
            PeldaRa.Controls.Document.DocumentControl documentControl = docControl as PeldaRa.Controls.Document.DocumentControl;

            if (docControl == null || documentControl == null)
                return false;

            documentControl.ClearChildDocuments();
            docControl.Update(false);

            return true;
        }

        private void btn_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button == null || button.Tag == null || processBase == null)
                return;
            // Tags other than the four listed are ignored, and "cancel" deliberately performs no
            // action.
            switch ((string)button.Tag)
            {
                case "ok":
                    DoOk();
                    break;

                case "cancel":
                    break;

                case "preview":
                    DoPreview();
                    break;

                case "reset":
                    DoReset();
                    break;
            }
        }

        private void PostprocessingUIBase_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps both pickers 30 units narrower than the panel whenever it is resized.
            ctrlFileReference.Width = ActualWidth - 30;
            ctrlFileCalibration.Width = ActualWidth - 30;
        }

        private void ctrlFilename_SelectionChanged()
        {
        }
    }
}
