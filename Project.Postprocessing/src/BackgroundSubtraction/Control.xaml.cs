/*
 * A WPF settings panel for the background subtraction plug-in. When it is built, it fills its
 * controls from the stored application settings. A button's Tag string picks the action. Ok and
 * preview write the control values back to the settings, save them, copy them into the processing
 * base's named parameters, and then process the active document. Ok also records undo and flags
 * the file, while reset only redraws the active window. The processing base passed in is the
 * shared state: without it, no button does anything.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Document;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Library.PlugInSystem.Parameters;

namespace Project.BackgroundSubtraction
{
    /// <summary>
    /// Interaction logic for Control.xaml
    /// </summary>
    public partial class Control : PostprocessingUIBase
    {
        #region Private variables

        // Processing base for which this user control is displayed

        private PostprocessingBase processBase = null;

        #endregion

        #region Constructors

        /// <summary>
        /// This constructor leaves processBase null, so btn_Click ignores every button, though the
        /// controls are still filled from the settings.
        /// </summary>
        public Control()
        {
            InitializeComponent();

            UpdateControls();
        }

        public Control(PostprocessingBase processBase)
        {
            // This is the plug-in whose Parameters are written by SaveSettings and whose Process
            // is called by DoOk and DoPreview.
            this.processBase = processBase;

            InitializeComponent();

            UpdateControls();
        }
        #endregion

        #region Private Functions

        // Update controls with values from application settings
        private void UpdateControls()
        {
            // Settings are loaded before any control reads from them, so the panel shows the last
            // saved values.
            Global.LoadSettings();
            ctrlRadius.Value = Global.Settings.BackgroundSubtraction.Radius;
            ctrlCalcBackgroundOnly.IsChecked = Global.Settings.BackgroundSubtraction.CalcBackgroundOnly;
            ctrlUseSmoothing.IsChecked = Global.Settings.BackgroundSubtraction.UseSmoothing;
            ctrlSmoothingRadius.Value = Global.Settings.BackgroundSubtraction.SmoothingRadius;
            ctrlSmoothingIterations.Value = Global.Settings.BackgroundSubtraction.SmoothingIterations;
        }

        // Update application settings from dialog controls and pass values also to processing base
        private void SaveSettings()
        {
            // The control values go into the application settings and are saved first, so the next
            // panel opened starts from them.
            Global.Settings.BackgroundSubtraction.Radius = (int)ctrlRadius.Value;
            Global.Settings.BackgroundSubtraction.UseSmoothing = (bool)ctrlUseSmoothing.IsChecked;
            Global.Settings.BackgroundSubtraction.SmoothingRadius = (int)ctrlSmoothingRadius.Value;
            Global.Settings.BackgroundSubtraction.SmoothingIterations = (int)ctrlSmoothingIterations.Value;
            Global.Settings.BackgroundSubtraction.CalcBackgroundOnly = (bool)ctrlCalcBackgroundOnly.IsChecked;
            Global.SaveSettings();

            // These keys must match the names declared in the Processing constructor, because
            // Process reads the values back by the same strings. The smoothing values are taken
            // from the settings that were just updated, which hold the same numbers as the
            // controls.
            processBase.Parameters.SetValue("Radius", (int)ctrlRadius.Value);
            processBase.Parameters.SetValue("UseSmoothing", (bool)ctrlUseSmoothing.IsChecked);
            processBase.Parameters.SetValue("SmoothingRadius", Global.Settings.BackgroundSubtraction.SmoothingRadius);
            processBase.Parameters.SetValue("SmoothingIterations", Global.Settings.BackgroundSubtraction.SmoothingIterations);
            processBase.Parameters.SetValue("CalcBackgroundOnly", (bool)ctrlCalcBackgroundOnly.IsChecked);
        }

        // Update application setting and instruct post-processing base to process
        private bool DoOk()
        {
            // Processing needs the plug-in, the active window and the active document; if any one
            // is missing, nothing is saved and false is returned.
            IDocumentControl window = Application.UserInterface.GetActiveDocumentWindow();
            Document document = Application.Document.ActiveDocument;

            if ((processBase != null) && (window != null) && (document != null))
            {
                SaveSettings();

                // The undo snapshot is taken before processing so the change can be reverted, and
                // the changed data is added to the buffer afterwards.
                Application.Document.SetUndo(document);
                // If the background plug-in is canceled, it restores the frames and returns false,
                // but this return value is not checked here, so the undo and SaveAsNew steps still
                // run.
                processBase.Process(ref document, true);
                document.AddChangedDataToUndoBuffer();

                window.Update(false);
                // DocFile may be null for a document without a file, so SaveAsNew is set only when
                // one exists.
                if(document.DocFile != null)document.DocFile.SaveAsNew = true;
                return true;
            }
            return false;
        }

        // Preview processing without storing the processed frames to the currently active document
        private bool DoPreview()
        {
            IDocumentControl window = Application.UserInterface.GetActiveDocumentWindow();
            Document document = Application.Document.ActiveDocument;

            if ((processBase != null) && (window != null) && (document != null))
            {
                // Preview also saves the settings, so previewed values stay stored even if the
                // user then cancels.
                SaveSettings();

                // This calls the Process overload that takes the document by value and returns a
                // document, then redraws the window.
                Document tempDocument = processBase.Process(document, true);
                window.Update(false);

                return true;
            }
            return false;
        }

        // Reset preview to current settings without processing
        private bool DoReset()
        {
            // Reset neither saves settings nor processes; it only redraws the active window from
            // the document's current data.
            IDocumentControl window = Application.UserInterface.GetActiveDocumentWindow();

            if (window != null)
            {
                window.Update(false);
                return true;
            }

            return false;
        }
        #endregion

        #region Event Handlers

        // Pass control to private functions for handling ok, cancel, preview, and reset
        private void btn_Click(object sender, RoutedEventArgs e)
        {
            // The Tag string selects the action. "cancel" and unknown tags do nothing here, and
            // the results of the Do methods are discarded.
            Button b = sender as Button;

            if ((b != null) && (b.Tag != null) && (processBase != null))
            {
                switch ((string)b.Tag)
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
        }
        #endregion
    }
}
