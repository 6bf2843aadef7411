/*
 * Settings panel for the file-based arithmetic step. Besides the operator, the formula and the
 * fit-size option, the user picks a stored document file through ctrlFilename. The xDim of that
 * file's first document is shown beside the active document's xDim. Settings are loaded from
 * Global at construction. On OK or Preview they are written back to Global and into the process's
 * Parameters before Process runs on the active document, and OK also records undo data.
 */
using System;


using System.Windows;
using System.Windows.Controls;

using PeldaRa;
using PeldaRa.Library.PlugInSystem;

using PeldaRa.Controls.General;
using Button = System.Windows.Controls.Button;

using PeldaRa.Document;
using PeldaRa.Library.Tools;
using PeldaRa.Library.Math.Parser;

namespace Project.ArithmeticFile
{
    /// <summary>
    /// Interaction logic for Control.xaml
    /// </summary>
    public partial class Control : PostprocessingUIBase
    {
        #region Private Variables
        private PostprocessingBase processBase = null;
        /// <summary>
        /// The file behind the current selection in ctrlFilename, refreshed by
        /// ctrlFilename_SelectionChanged; its first document supplies the xDim label.
        /// </summary>
        private DocumentFile backFile = null;
        #endregion

        #region Constructors
		/// <summary>
		/// Without a process, btn_Click ignores every button.
		/// </summary>
		public Control()
        {
            InitializeComponent();
            UpdateControls();
        }

        public Control(PostprocessingBase processBase)
        {
			this.processBase = processBase;
            InitializeComponent();
            Update();
         
            UpdateControls();
        }
        #endregion

        #region Private Functions
		/// <summary>
		/// If opening the saved file throws, the exception is swallowed.
		/// ctrlFilename_SelectionChanged then refreshes the labels from whatever is selected, and
		/// its catch clears the stored filename if that fails.
		/// </summary>
		private void UpdateControls()
        {
			Global.LoadSettings();

            if (Global.Settings.ArithmeticFile.UseFormular)
                tabControl.SelectedIndex = 1;
            else
                tabControl.SelectedIndex = 0;

            try
            {
                ctrlFilename.OpenDocument(Global.Settings.ArithmeticFile.Filename);
            }
            catch (Exception)
            {
            }
            ctrlFitSize.IsChecked = Global.Settings.ArithmeticFile.FitSize;
            ctrlFunction.Text = Global.Settings.ArithmeticFile.Function;
            ctrlFormular.Text = Global.Settings.ArithmeticFile.Formular;

            ctrlFilename_SelectionChanged();
        }

        /// <summary>
        /// Tab index 0 is function mode and any other index is formula mode. The filename comes
        /// from the selected document's file. If there is no selection, or the labels cannot be
        /// refreshed, the catch stores an empty filename instead. Settings are saved before being
        /// copied into Parameters under the names Process reads.
        /// </summary>
        private void SaveSettings()
        {
            if (tabControl.SelectedIndex == 0) Global.Settings.ArithmeticFile.UseFormular = false; else Global.Settings.ArithmeticFile.UseFormular = true;
            try
            {
                Global.Settings.ArithmeticFile.Filename = ctrlFilename.SelectedDocument.DocFile.Filename;
                labelXDimBack.Content = backFile.Documents[0].xDim.ToString();
                Document doc = Application.Document.ActiveDocument;
                if (doc == null)
                    return;
                labelXDimDoc.Content = doc.xDim.ToString();
            }
            catch (Exception)
            {
                Global.Settings.ArithmeticFile.Filename = "";
            }
            Global.Settings.ArithmeticFile.FitSize = ctrlFitSize.IsChecked.Value;
            Global.Settings.ArithmeticFile.Function = ctrlFunction.Text;
            Global.Settings.ArithmeticFile.Formular = ctrlFormular.Text;
            Global.SaveSettings();

            processBase.Parameters.SetValue("UseFormular", Global.Settings.ArithmeticFile.UseFormular);
            processBase.Parameters.SetValue("Filename", Global.Settings.ArithmeticFile.Filename);
            processBase.Parameters.SetValue("FitSize", Global.Settings.ArithmeticFile.FitSize);
            processBase.Parameters.SetValue("Function", Global.Settings.ArithmeticFile.Function);
            processBase.Parameters.SetValue("Formular", Global.Settings.ArithmeticFile.Formular);
        }

		/// <summary>
		/// Returns false without running when there is no process, active window or active
		/// document. Settings are transferred first. SetUndo is then taken before Process changes
		/// the document, and AddChangedDataToUndoBuffer records the result afterwards.
		/// </summary>
		private bool DoOk()
		{
			var myView = Application.UserInterface.GetActiveDocumentWindow();
			Document doc = Application.Document.ActiveDocument;
			if (processBase == null || myView == null || doc == null)
				return false;

			SaveSettings();

			Application.Document.SetUndo(doc);

            processBase.Process(ref doc);
            doc.AddChangedDataToUndoBuffer();


			myView.Update(false);
			return true;
		}

		/// <summary>
		/// Transfers settings the same way as DoOk, but uses the non-ref Process overload and adds
		/// no undo entries; the returned document is not used.
		/// </summary>
		private bool DoPreview()
		{
			var myView = Application.UserInterface.GetActiveDocumentWindow();
			Document doc = Application.Document.ActiveDocument;
			if (processBase == null || myView == null || doc == null)
				return false;

            SaveSettings();

			Document rDoc = processBase.Process(doc);

            myView.Update(false);
			return true;
		}

		/// <summary>
		/// Only redraws the active view; the document and the settings are left alone.
		/// </summary>
		private bool DoReset()
		{
			var myView = Application.UserInterface.GetActiveDocumentWindow();
			if (myView == null)
				return false;

			myView.Update(false);
			return true;
		}
		#endregion

		/// <summary>
		/// Dispatches on the button's Tag string; "cancel" and unknown tags do nothing here.
		/// </summary>
		private void btn_Click(object sender, RoutedEventArgs e)
		{
			Button b = sender as Button;

			if ((b == null) || (b.Tag == null) || processBase == null)
				return;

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

        /// <summary>
        /// Called by UpdateControls after the saved file is opened. A file with no documents shows
        /// an error and leaves the labels as they were. Any exception, such as having no selected
        /// document, blanks the file's xDim label and saves an empty filename, so the failing path
        /// is not opened again next time.
        /// </summary>
        private void ctrlFilename_SelectionChanged()
        {
            try
            {
                backFile = ctrlFilename.SelectedDocument.DocFile;
                if (backFile == null)
                {
                    return;
                }

                if (backFile.Documents.Count == 0)
                {
                    MessageBox.Show("There are no documents in the file!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                labelXDimBack.Content = backFile.Documents[0].xDim.ToString();

                Document doc = Application.Document.ActiveDocument;
                if (doc == null)
                    return;
                labelXDimDoc.Content = doc.xDim.ToString();
            }
            catch (Exception)
            {
                labelXDimBack.Content = "";
                Global.Settings.ArithmeticFile.Filename = "";
                Global.SaveSettings();
            }
        }

        /// <summary>
        /// Shows the copy cursor only for a navigator tree item carrying a Document; other data
        /// leaves the drag effects unchanged.
        /// </summary>
        private void PostprocessingUIBase_DragEnter(object sender, DragEventArgs e)
        {
            object dragData = e.Data.GetData("sitvdata");
            if (dragData != null)
            {
                PeldaRa.Controls.General.TreeViewItem item = dragData as PeldaRa.Controls.General.TreeViewItem;
                if (item != null && item.Tag != null && item.Tag is NavigatorItemTag)
                {
                    NavigatorItemTag tag = (NavigatorItemTag)item.Tag;
                    if (tag.Object is Document)
                    {
                        Document doc = tag.Object as Document;
                        e.Effects = DragDropEffects.Copy;
                        e.Handled = true;
                    }
                    else if (tag.Object is DocumentFile)
                    {
                    }
                } // if (item != null && item.Tag != null && item.Tag is NavigatorItemTag)
            }
        }

        /// <summary>
        /// Accepts the same items as the drag-enter handler and marks the drop as a handled copy.
        /// </summary>
        private void PostprocessingUIBase_Drop(object sender, DragEventArgs e)
        {
            object dragData = e.Data.GetData("sitvdata");
            if (dragData != null)
            {
                PeldaRa.Controls.General.TreeViewItem item = dragData as PeldaRa.Controls.General.TreeViewItem;
                if (item != null && item.Tag != null && item.Tag is NavigatorItemTag)
                {
                    NavigatorItemTag tag = (NavigatorItemTag)item.Tag;
                    if (tag.Object is Document)
                    {
                        Document doc = tag.Object as Document;
                        e.Effects = DragDropEffects.Copy;
                        e.Handled = true;
                    }
                    else if (tag.Object is DocumentFile)
                    {
                    }
                } // if (item != null && item.Tag != null && item.Tag is NavigatorItemTag)
            }
        }
    }
}
