/*
 * Registers import and export handlers for three native document formats and import-only handlers
 * for one foreign binary format, then provides the options control used when exporting native
 * files. The control's Init restores the last chosen save mode from the settings. Its Export reads
 * the active document window and writes one of two things: the whole document file, or a new
 * container holding a clone of the current document with a reduced set of frames. Exit stores the
 * chosen mode back into the settings, and it also runs when the control is unloaded. The
 * frame-selection text box is checked as the user types, and the same parsing fills listFrames at
 * export time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Library.Math;

using PeldaRa.Controls;
using PeldaRa.Controls.Document;
using PeldaRa.Controls.Document.Views;
using PeldaRa.Document;
using PeldaRa.Library.Tools;

namespace PeldaRa.PlugIns.ImExport
{
    //========================================================
    public class PeldaRaFileImExport : PlugInBaseRegister
    {
        public void main()
        {
            // The tvf and tvc extensions share the same import and export handlers, so nothing
            // here tells them apart except the filename passed through.
            RegisterPlugIn_FileImport("tvf", "PeldaRa-File", Import);
            RegisterPlugIn_FileExport("tvf", "PeldaRa-File", true, Export, ExportGetControl);

            RegisterPlugIn_FileImport("tvc", "Compressed PeldaRa-File", Import);
            RegisterPlugIn_FileExport("tvc", "Compressed PeldaRa-File", true, Export, ExportGetControl);

            RegisterPlugIn_FileImport("tvb", "Binary PeldaRa-File", ImportBinary);
            RegisterPlugIn_FileExport("tvb", "Binary PeldaRa-File", true, ExportBinary, ExportGetControl);

            RegisterPlugIn_FileImport("vcb", "Binary VistaControl-File", ImportBinaryVistaControl);
        }

        /// <summary>
        /// Returns null when Load reports failure, so the host never receives a half-loaded
        /// container.
        /// </summary>
        public DocumentFile Import(string filename)
        {
            var docFile = new DocumentFile();
            if (docFile.Load(filename))
                return docFile;
            return null;
        }

        /// <summary>
        /// The binary file yields one root document; it is wrapped in a new container, and every
        /// document in its tree is then pointed back at that container.
        /// </summary>
        private DocumentFile ImportBinary(string filename)
        {
            var doc = Document.Document.FromBinaryFile(filename);
            var docFile = new DocumentFile();
            docFile.AddDocument(doc);
            SetDocFile(doc, docFile);
            return docFile;
        }

        /// <summary>
        /// Depth-first recursion over ChildDocuments, so nested children at any depth get the same
        /// DocFile.
        /// </summary>
        private void SetDocFile(Document.Document doc, DocumentFile docFile)
        {
            doc.DocFile = docFile;
            foreach (var childDoc in doc.ChildDocuments)
                SetDocFile(childDoc, docFile);
        }
        public bool Export(string filename, DocumentFile docFile)
        {
            // A file with neither spectrometers nor detectors takes the global hardware
            // description before saving; this changes the passed docFile itself, not a copy of it.
            if (docFile.Hardware.Spectrometers.Count == 0 && docFile.Hardware.Detectors.Count == 0)
                docFile.Hardware = PeldaRa.Library.Global.Hardware;

            return docFile.Save(filename, true, true);
        }
        /// <summary>
        /// Unlike Export, this skips the hardware fallback and saves the container as it is.
        /// </summary>
        public bool ExportBinary(string filename, DocumentFile docFile)
        {
            return docFile.Save(filename, true, true);
        }
        /// <summary>
        /// Each call returns a new options control, so no selection state is carried between export
        /// dialogs except through the settings that Init and Exit read and write.
        /// </summary>
        public PlugInBaseExportControl ExportGetControl()
        {
            return new ControlExport_TVF();
        }

        private DocumentFile ImportBinaryVistaControl(string filename)
        {
            // Any exception during the binary load or the conversion gives null, the same result
            // as any other failed import.
            try
            {
                var vcDocFile = VistaControl.Documents.DocumentFile.LoadFromBinaryFile(filename);
                var docFile = Document.IO.File.Converter.ConvertDocumentFile(vcDocFile);
                return docFile;
            }
            catch(Exception)
            {
                return null;
            }
        }
    }
    //============================================================================
    /// <summary>
    /// Interaction logic for ControlExport_TVF.xaml
    /// </summary>
    public partial class ControlExport_TVF : PlugInBaseExportControl
    {
        /// <summary>
        /// Set by Init; when null, Init disables the options panel and Export returns false.
        /// </summary>
        public DocumentFile docFile = null;
        /// <summary>
        /// Filled by Export from the application's active document window on each call.
        /// </summary>
        public IDocumentControl docWindow = null;
        // only for selected frames
        List<int> listFrames = new List<int>();

        /// <summary>
        /// Hooking Unloaded makes Exit, and with it the saving of the selected mode, run when the
        /// control leaves the visual tree.
        /// </summary>
        public ControlExport_TVF()
        {
            InitializeComponent();
            Unloaded += ControlExport_TVF_Unloaded;
        }

        /// <summary>
        /// Settings are loaded only if an xml file named after the executing assembly exists beside
        /// it, e.g. ImExport.dll looks for ImExport.xml. SaveModeIndex 0 to 3 selects the matching
        /// radio button, and any other value leaves the buttons as they are. Without a document
        /// file the panel is disabled and forced to all frames, so a later Exit stores index 0.
        /// </summary>
        public override bool Init(DocumentFile file)
        {
            docFile = file;

            string tmpPathName = System.Reflection.Assembly.GetExecutingAssembly().Location;
            tmpPathName = Path.ChangeExtension(tmpPathName, "xml");

            if (System.IO.File.Exists(tmpPathName))
                Global.LoadSettings();

            switch (Global.Settings.TVF.SaveModeIndex)
            {
                case 0:
                    ctrlAllFrames.IsChecked = true;
                    break;
                case 1:
                    ctrlSingleFrame.IsChecked = true;
                    break;
                case 2:
                    ctrlCurrentView.IsChecked = true;
                    break;
                case 3:
                    ctrlFramesSelection.IsChecked = true;
                    break;
                default:
                    break;
            }

            if (docFile == null)
            {
                ctrlAllFrames.IsChecked = true;
                stackMain.IsEnabled = false;
            }

            return true;
        }
        public override bool Exit()
        {
            // The buttons are tested in order, and index 3 is stored whenever none of the first
            // three is checked, whatever the state of the selection button.
            if (ctrlAllFrames.IsChecked == true)
                Global.Settings.TVF.SaveModeIndex = 0;
            else if (ctrlSingleFrame.IsChecked == true)
                Global.Settings.TVF.SaveModeIndex = 1;
            else if (ctrlCurrentView.IsChecked == true)
                Global.Settings.TVF.SaveModeIndex = 2;
            else
                Global.Settings.TVF.SaveModeIndex = 3;

            Global.SaveSettings();
            return true;
        }
        /// <summary>
        /// Order of checks: an invalid name or a missing docFile returns false. With no active
        /// document window the whole file is saved, and a save exception returns false. A window
        /// that is not a DocumentControl returns false. Otherwise the checked mode decides what is
        /// written. Save exceptions inside the mode branches are not caught here.
        /// </summary>
        public override bool Export(string filename)
        {
            if (!PeldaRa.Library.Tools.File.IsValidFilename(filename) || docFile == null)
                return false;

            // get Active DocumentWindow
            try { docWindow = PeldaRa.Library.Global.application.UserInterface.GetActiveDocumentWindow(); }
            catch (Exception) { }
            // With no window there is no cursor or view, so the frame-based modes cannot apply and
            // the full file is written regardless of the selected mode.
            if (docWindow == null)
            {
                // if there is no document window then save document file with all frames
                try
                {
                    docFile.Save(filename, true, true);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            var ctrlDocWindow = docWindow as DocumentControl;
            if (ctrlDocWindow == null)
                return false;

            // write TVF/TVC 
            if (ctrlAllFrames.IsChecked == true)
            {
                docFile.Save(filename, true, true);
            }
            else if (ctrlSingleFrame.IsChecked == true)
            {
                var doc = docWindow.Document;
                if (doc == null)
                    return false;
                // The cursor's Z coordinate, truncated to int, picks the frame index, e.g. Z = 2.7
                // gives frame 2; the exported clone is then rebuilt from that single frame.
                var frame = doc.Frames[(int)docWindow.CursorPosition.Z];
                var docFile2 = new DocumentFile();
                var doc2 = doc.Clone();
                doc2.GenerateFramesFromSingleFrame(frame.Clone());
                docFile2.Documents.Add(doc2);
                // The new container takes the source file's Hardware, Setup and FileInfo, and the
                // clone's DocFile is pointed at the new container so it belongs to the file being
                // saved.
                docFile2.Hardware = docFile.Hardware;
                docFile2.Setup = docFile.Setup;
                docFile2.FileInfo = docFile.FileInfo;
                doc2.DocFile = docFile2;

                docFile2.Save(filename, true, true);
            }
            else if (ctrlCurrentView.IsChecked == true)
            {
                var doc = docWindow.Document;
                if (doc == null)
                    return false;
                var frame = doc.Frames[(int)docWindow.CursorPosition.Z];

                // In a graph view only the row under the cursor is exported; any other view
                // exports the whole current frame.
                if (ctrlDocWindow.CurrentView is ViewGraph)
                {
                    var docFile2 = new DocumentFile();
                    var doc2 = doc.Clone();
                    // The frame is xDim wide and one row high, filled with the line at the
                    // truncated cursor Y, e.g. Y = 5 exports row 5 of the current frame.
                    var frame2 = new Frame(doc.xDim, 1);
                    frame2.Data = frame.GetLine((int)docWindow.CursorPosition.Y, null, null);
                    doc2.GenerateFramesFromSingleFrame(frame2);
                    docFile2.Documents.Add(doc2);
                    docFile2.Hardware = docFile.Hardware;
                    docFile2.Setup = docFile.Setup;
                    docFile2.FileInfo = docFile.FileInfo;
                    doc2.DocFile = docFile2;

                    docFile2.Save(filename, true, true);
                }
                else
                {
                    var docFile2 = new DocumentFile();
                    var doc2 = doc.Clone();
                    doc2.GenerateFramesFromSingleFrame(frame.Clone());
                    docFile2.Documents.Add(doc2);
                    docFile2.Hardware = docFile.Hardware;
                    docFile2.Setup = docFile.Setup;
                    docFile2.FileInfo = docFile.FileInfo;
                    doc2.DocFile = docFile2;

                    docFile2.Save(filename, true, true);
                }

            }
            else if (ctrlFramesSelection.IsChecked == true)
            {
                // If the selection text does not parse, nothing is written and false is
                // returned.
                if (GenerateValueList() == true)
                {
                    var doc = docWindow.Document;
                    if (doc == null)
                        return false;

                    var docFile2 = new DocumentFile();
                    var doc2 = doc.Clone();
                    // The clone's frames are emptied and refilled only from the parsed selection.
                    doc2.Frames.Clear();
                    foreach (int i in listFrames)
                    {
                        // Selection numbers are 1-based: "1-3,3" gives 1,2,3,3 and copies frames
                        // 0,1,2,2, so duplicates are kept. Numbers outside 1 to zDim are skipped
                        // silently, and if all are outside, a document with no frames is saved.
                        int t = i - 1;
                        if (t >= 0 && t < doc.zDim)
                        {
                            doc2.Frames.Add(doc.Frames[t].Clone());
                        }
                    }
                    docFile2.Documents.Add(doc2);
                    docFile2.Hardware = docFile.Hardware;
                    docFile2.Setup = docFile.Setup;
                    docFile2.FileInfo = docFile.FileInfo;
                    doc2.DocFile = docFile2;

                    docFile2.Save(filename, true, true);
                }
                else
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Validates one comma-separated piece: it must split on '-' into one or two parts, and
        /// each part must parse as int. "7" and "2-5" pass. "", "-3" (empty first part) and "1-2-3"
        /// (three parts) fail.
        /// </summary>
        private bool CheckSubString(string text)
        {
            int? tmpInt;
            string[] tmpStr = text.Split("-".ToCharArray());
            switch (tmpStr.Length)
            {
                case 1:
                    tmpInt = GetIntValueFromSubString(tmpStr[0]);
                    if (tmpInt == null)
                        return false;
                    break;
                case 2:
                    tmpInt = GetIntValueFromSubString(tmpStr[0]);
                    if (tmpInt == null)
                        return false;
                    tmpInt = GetIntValueFromSubString(tmpStr[1]);
                    if (tmpInt == null)
                        return false;
                    break;
                default:
                    return false;
            }
            return true;
        }
        private bool GenerateValueList() 
        {
            // Stops at the first invalid piece and returns false, leaving listFrames partly
            // filled. An empty text or a trailing comma gives an empty piece and therefore fails.
            listFrames.Clear();
            string[] tmpStrArray = ctrlSelectedFrames.Text.Split(",".ToCharArray());
            foreach (string tmpStr in tmpStrArray)
            {
                if (!AddSubStringValues(tmpStr, ref listFrames))
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Re-validates with CheckSubString, then adds a single number or an inclusive range, e.g.
        /// "2-4" adds 2, 3, 4. A range whose start exceeds its end, such as "5-2", passes
        /// validation but adds nothing.
        /// </summary>
        private bool AddSubStringValues(string text, ref List<int> list)
        {
            if (CheckSubString(text))
            {
                int? intMin;
                int? intMax;
                string[] tmpStr = text.Split("-".ToCharArray());
                switch (tmpStr.Length)
                {
                    case 1:
                        intMin = GetIntValueFromSubString(tmpStr[0]);
                        if (intMin == null)
                            return false;
                        list.Add((int)intMin);
                        break;
                    case 2:
                        intMin = GetIntValueFromSubString(tmpStr[0]);
                        intMax = GetIntValueFromSubString(tmpStr[1]);
                        if (intMin == null || intMax == null)
                            return false;
                        for (int i = (int)intMin; i <= intMax; ++i)
                            list.Add(i);
                        break;
                    default:
                        return false;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Any parse failure, such as empty text, non-digits or a value beyond int range, becomes
        /// null instead of an exception.
        /// </summary>
        private int? GetIntValueFromSubString(string text)
        {
            try
            {
                return int.Parse(text);
            }
            catch
            {
                return null;
            }
        }

        private void ControlExport_TVF_Unloaded(object sender, RoutedEventArgs e)
        {
            Exit();
        }
        private void ctrlSelectedFrames_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Typed input is blocked only when it contains none of the digits, '-' or ','. A
            // multi-character composition with at least one allowed character passes unchanged.
            char[] arrChars = "0123456789-,".ToCharArray();
            if (e.Text.Length == 0)
                e.Handled = true;
            else if (e.Text.IndexOfAny(arrChars) < 0)
                e.Handled = true;
        }
        private void ctrlSelectedFrames_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Uses the same piece rules as the export parsing, so red text marks a selection that
            // Export would reject. Valid text takes its colour from ctrlAllFrames to reset the
            // red.
            string[] tmpArray = ctrlSelectedFrames.Text.Split(",".ToCharArray());
            foreach (string tmpStr in tmpArray)
            {
                if (!CheckSubString(tmpStr))
                {
                    ctrlSelectedFrames.Foreground = Brushes.Red;
                    return;
                }
            }
            ctrlSelectedFrames.Foreground = ctrlAllFrames.Foreground;
        }
    }
}
