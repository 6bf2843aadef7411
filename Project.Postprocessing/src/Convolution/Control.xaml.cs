/*
 * Edits a 3x3 convolution kernel and a factor for a postprocessing step in a WPF panel. The nine
 * matrix controls are filled in row-major order from the global settings. On OK or Preview, the
 * values are written back to the settings, saved, and copied into processBase's parameters before
 * the active document is processed. Picking an entry in ctrlStandards loads a preset kernel. Only
 * the "user" entry leaves the kernel and factor editable, and editing a cell resets the factor to
 * the sum of all nine cells.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Controls.General.Editors;
using PeldaRa.Document;
using PeldaRa;

namespace Project.Convolution
{
    public partial class Control : PostprocessingUIBase
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used. In that case btn_Click returns at
        /// once, and DoOk and DoPreview return false.
        /// </summary>
        PostprocessingBase processBase = null;

        public Control()
        {
            InitializeComponent();

            UpdateControls();
        }

        /// <summary>
        /// processBase is set before InitializeComponent and UpdateControls. UpdateControls changes
        /// ctrlStandards.SelectedIndex, and this class's selection handler writes into
        /// processBase.Parameters.
        /// </summary>
        public Control(PostprocessingBase processBase)
        {
            this.processBase = processBase;
            InitializeComponent();

            UpdateControls();
        }

        /// <summary>
        /// A missing saved matrix becomes nine zeros. A saved array must hold at least nine
        /// entries, stored at index row*3+col. For example, ctrlMatrix12 reads index 5.
        /// </summary>
        private void UpdateControls()
        {
            Global.LoadSettings();

            double[] array = Global.Settings.Convolution.MatrixArray;
            if (array == null) array = new double[9];

            this.ctrlMatrix00.Value = array[0];
            this.ctrlMatrix01.Value = array[1];
            this.ctrlMatrix02.Value = array[2];

            this.ctrlMatrix10.Value = array[3];
            this.ctrlMatrix11.Value = array[4];
            this.ctrlMatrix12.Value = array[5];

            this.ctrlMatrix20.Value = array[6];
            this.ctrlMatrix21.Value = array[7];
            this.ctrlMatrix22.Value = array[8];

            // The factor is applied last, after the matrix values and the selection. Its saved
            // value is therefore what ctrlFactor holds even if those assignments changed it
            // through their handlers.
            this.ctrlStandards.SelectedIndex = Global.Settings.Convolution.SelectedIndex;
            this.ctrlFactor.Value = Global.Settings.Convolution.Factor;
        }

        /// <summary>
        /// Uses the same row-major order as UpdateControls, so a save followed by a load
        /// round-trips the kernel. It dereferences processBase, so callers check it for null first.
        /// </summary>
        private void SaveSettings()
        {
            Global.Settings.Convolution.SelectedIndex = this.ctrlStandards.SelectedIndex;

            double[] array = new double[9];

            array[0] = this.ctrlMatrix00.Value;
            array[1] = this.ctrlMatrix01.Value;
            array[2] = this.ctrlMatrix02.Value;

            array[3] = this.ctrlMatrix10.Value;
            array[4] = this.ctrlMatrix11.Value;
            array[5] = this.ctrlMatrix12.Value;

            array[6] = this.ctrlMatrix20.Value;
            array[7] = this.ctrlMatrix21.Value;
            array[8] = this.ctrlMatrix22.Value;

            Global.Settings.Convolution.MatrixArray = array;
            Global.Settings.Convolution.Factor = this.ctrlFactor.Value;

            Global.SaveSettings();

            // The processing step reads its kernel and factor from these named parameters, not
            // from the controls.
            this.processBase.Parameters.SetValue("MatrixArray", array);
            this.processBase.Parameters.SetValue("Factor", this.ctrlFactor.Value);
        }

        /// <summary>
        /// Returns false without touching anything unless processBase, an active document window
        /// and an active document all exist.
        /// </summary>
        private bool DoOk()
        {
            IDocumentControl docControl = this.Application.UserInterface.GetActiveDocumentWindow();
            Document doc = this.Application.Document.ActiveDocument;
            if (this.processBase == null || docControl == null || doc == null) return false;

            // Parameters must be stored before Process runs, or it would use the previous kernel.
            this.SaveSettings();

            // Save the doc for the undo buffer
            this.Application.Document.SetUndo(doc);

            // Do the processing    
            this.processBase.Process(ref doc, false);

            // Update any image changes the were made to the undo buffer.
            doc.AddChangedDataToUndoBuffer();

            // Update the window
            docControl.Update(false);

            // The stuff below is only needed for PlugIn examples, do not need to be included in your actual PlugIn
            if (doc.DocFile != null) doc.DocFile.SaveAsNew = true;

            return true;
        }

        /// <summary>
        /// Runs the same processing as DoOk but calls the non-ref Process overload and records
        /// nothing for undo, so the active document variable is not replaced.
        /// </summary>
        private bool DoPreview()
        {
            IDocumentControl docControl = this.Application.UserInterface.GetActiveDocumentWindow();
            Document doc = this.Application.Document.ActiveDocument;
            if (this.processBase == null || docControl == null || doc == null) return false;

            this.SaveSettings();

            // Do the processing        
            Document docPreview = this.processBase.Process(doc, false);

            //Update the window
            docControl.Update(false);

            return true;
        }

        /// <summary>
        /// Only redraws the active document window and does not restore any document data.
        /// </summary>
        private bool DoReset()
        {
            IDocumentControl docControl = this.Application.UserInterface.GetActiveDocumentWindow();
            if (docControl == null) return false;

            docControl.Update(false);

            return true;
        }

        /// <summary>
        /// Dispatches on the button's string Tag. "cancel" and any unrecognised tag do nothing, and
        /// no button acts while processBase is null.
        /// </summary>
        private void btn_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn == null || btn.Tag == null || this.processBase == null) return;

            switch ((string)btn.Tag)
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

        private void ctrlStandards_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The handler can fire before every named control exists, so it returns until both
            // controls are available.
            if(this.ctrlStandards == null || this.ctrlMatrix00 == null) return;

            ComboBoxItem cbi = this.ctrlStandards.SelectedItem as ComboBoxItem;
            if(cbi == null) return;

            bool enableControls = false;

            // Cleared on each selection so that only the edgeEnhancement preset leaves the rotate
            // flag set.
            this.processBase.Parameters.SetValue("useRotateMatrix", false);

            switch((string)cbi.Tag)
            {
                // The rows are 1 2 1 / 0 0 0 / -1 -2 -1, which sum to 0. The factor is set
                // explicitly to 1.0.
                case "edgeEnhancement":
                    this.ctrlMatrix00.Value = 1.0;
                    this.ctrlMatrix01.Value = 2.0;
                    this.ctrlMatrix02.Value = 1.0;
                    this.ctrlMatrix10.Value = 0;
                    this.ctrlMatrix11.Value = 0.0;
                    this.ctrlMatrix12.Value = 0.0;
                    this.ctrlMatrix20.Value = -1.0;
                    this.ctrlMatrix21.Value = -2.0;
                    this.ctrlMatrix22.Value = -1.0;
                    this.ctrlFactor.Value = 1.0;
                    
                    this.processBase.Parameters.SetValue("useRotateMatrix", true);

                    break;

                // The cells sum to 11 + 4 × (-2) = 3. This preset does not assign ctrlFactor
                // itself.
                case "sharpen":
                    this.ctrlMatrix00.Value = 0.0;
                    this.ctrlMatrix01.Value = -2.0;
                    this.ctrlMatrix02.Value = 0.0;
                    this.ctrlMatrix10.Value = -2.0;
                    this.ctrlMatrix11.Value = 11.0;
                    this.ctrlMatrix12.Value = -2.0;
                    this.ctrlMatrix20.Value = 0.0;
                    this.ctrlMatrix21.Value = -2.0;
                    this.ctrlMatrix22.Value = 0.0;

                    break;

                case "user":
                    enableControls = true;
                    break;
            }

            // Kernel and factor are editable only for "user". Every other tag, including an
            // unknown one, locks them.
            this.ctrlMatrix00.IsEnabled = enableControls;
            this.ctrlMatrix01.IsEnabled = enableControls;
            this.ctrlMatrix02.IsEnabled = enableControls;

            this.ctrlMatrix10.IsEnabled = enableControls;
            this.ctrlMatrix11.IsEnabled = enableControls;
            this.ctrlMatrix12.IsEnabled = enableControls;

            this.ctrlMatrix20.IsEnabled = enableControls;
            this.ctrlMatrix21.IsEnabled = enableControls;
            this.ctrlMatrix22.IsEnabled = enableControls;

            this.ctrlFactor.IsEnabled = enableControls;
        }

        /// <summary>
        /// Keeps the factor equal to the kernel sum. For example, the sharpen preset gives 3, and a
        /// kernel of nine 1s gives 9.
        /// </summary>
        private void ctrlMatrix_ValueChanged(object sender, DoubleValueChangedEventArgs e)
        {
            try
            {
                double factor = this.ctrlMatrix00.Value + this.ctrlMatrix01.Value + this.ctrlMatrix02.Value +
                                this.ctrlMatrix10.Value + this.ctrlMatrix11.Value + this.ctrlMatrix12.Value +
                                this.ctrlMatrix20.Value + this.ctrlMatrix21.Value + this.ctrlMatrix22.Value;

                this.ctrlFactor.Value = factor;
            }
            catch
            {
            }
        }
    }
}
