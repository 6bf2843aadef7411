/*
 * Settings panel for the arithmetic postprocessing step. It loads the last-used operator, constant
 * and formula from Global settings into the controls. On OK or Preview it writes them back to
 * settings and into the process's Parameters, then runs Process on the active document. Dropping a
 * document from the navigator tree stores it on the Processing instance, so frame-wise operations
 * combine each frame with that document's first frame instead of the constant. OK wraps the run in
 * undo bookkeeping, Preview runs without it, and Reset only redraws the view.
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

namespace Project.Arithmetic
{
    /// <summary>
    /// Interaction logic for Control.xaml
    /// </summary>
    public partial class Control : PostprocessingUIBase
    {
        #region Private Variables
        /// <summary>
        /// Set only by the second constructor. While it is null, btn_Click ignores every button,
        /// and DoOk and DoPreview return false.
        /// </summary>
        private PostprocessingBase processBase = null;
        #endregion

        #region Constructors
		/// <summary>
		/// Used without a process: the controls show the saved settings, but the buttons do nothing
		/// and no drag-and-drop handlers are attached.
		/// </summary>
		public Control()
        {
            InitializeComponent();
            UpdateControls();
        }

        /// <summary>
        /// processBase must be an Arithmetic Processing instance, because Control_Drop casts it to
        /// that type to store the dropped document.
        /// </summary>
        public Control(PostprocessingBase processBase)
        {
			this.processBase = processBase;
            InitializeComponent();
            Update();
         
            UpdateControls();

            AllowDrop = true;
            DragEnter += Control_DragEnter;
            Drop += Control_Drop;
        }

        /// <summary>
        /// Accepts only a navigator tree item whose tag wraps a Document. That document becomes
        /// Processing.docDropped, and the frame label shows its file name without extension. The
        /// value input is collapsed, because frame-wise operations now use the dropped document
        /// rather than the constant.
        /// </summary>
        private void Control_Drop(object sender, DragEventArgs e)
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
                        ((Processing)processBase).docDropped = doc;
                        e.Effects = DragDropEffects.Copy;
                        e.Handled = true;

                        ctrlStackFrame.Visibility = Visibility.Visible;
                        ctrlFrameInfoLabel.Content = PeldaRa.Library.Tools.File.GetFilenameWithoutExtension(doc.DocFile.Filename, false);
                        ctrlStackFrame.ToolTip = doc.DocFile.Filename;
                        ctrlStackValue.Visibility = Visibility.Collapsed;
                    }
                    else if (tag.Object is DocumentFile)
                    {
                    }
                } // if (item != null && item.Tag != null && item.Tag is NavigatorItemTag)
            }
        }

        /// <summary>
        /// Repeats the checks in Control_Drop, so the copy cursor appears only for items the drop
        /// will accept; nothing is stored here.
        /// </summary>
        private void Control_DragEnter(object sender, DragEventArgs e)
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

        #endregion

        #region Private Functions
		/// <summary>
		/// Reloads settings from storage before filling the controls, so a new panel shows what
		/// SaveSettings last persisted.
		/// </summary>
		private void UpdateControls()
        {
			Global.LoadSettings();

            if (Global.Settings.Arithmetic.UseFormular) 
                tabControl.SelectedIndex = 1;
            else
                tabControl.SelectedIndex = 0;
            ctrlFunction.Text = Global.Settings.Arithmetic.Function;
            ctrlValue.Value = Global.Settings.Arithmetic.Value;
            ctrlFormular.Text = Global.Settings.Arithmetic.Formular;
        }

        /// <summary>
        /// Tab index 0 means function mode, any other index means formula mode. Settings are
        /// persisted first and then copied into Parameters, which is what Process reads.
        /// </summary>
        private void SaveSettings()
        {
            if (tabControl.SelectedIndex == 0) Global.Settings.Arithmetic.UseFormular = false; else Global.Settings.Arithmetic.UseFormular = true;
            Global.Settings.Arithmetic.Function = ctrlFunction.Text;
            Global.Settings.Arithmetic.Value = ctrlValue.Value;
            Global.Settings.Arithmetic.Formular = ctrlFormular.Text;
            Global.SaveSettings();

            processBase.Parameters.SetValue("UseFormular", Global.Settings.Arithmetic.UseFormular);
            processBase.Parameters.SetValue("Function", Global.Settings.Arithmetic.Function);
            processBase.Parameters.SetValue("Value", Global.Settings.Arithmetic.Value);
            processBase.Parameters.SetValue("Formular", Global.Settings.Arithmetic.Formular);
        }

		/// <summary>
		/// Order matters here. Settings reach Parameters before Process reads them, and SetUndo
		/// captures the document before it changes. AddChangedDataToUndoBuffer then records the
		/// result, and the document file is flagged SaveAsNew. Returns false without doing anything
		/// when there is no process, active window or active document.
		/// </summary>
		private bool DoOk()
		{
			var myView = Application.UserInterface.GetActiveDocumentWindow();
			Document doc = Application.Document.ActiveDocument;
			if (processBase == null || myView == null || doc == null)
				return false;

			SaveSettings();

			Application.Document.SetUndo(doc);

            processBase.Process(ref doc, true);
            doc.AddChangedDataToUndoBuffer();


			myView.Update(false);

			if (doc.DocFile != null)
				doc.DocFile.SaveAsNew = true;

			return true;
		}

		/// <summary>
		/// Transfers the parameters the same way as DoOk, but calls the non-ref Process overload
		/// and registers nothing for undo; the returned document is not used here.
		/// </summary>
		private bool DoPreview()
		{
			var myView = Application.UserInterface.GetActiveDocumentWindow();
			Document doc = Application.Document.ActiveDocument;
			if (processBase == null || myView == null || doc == null)
				return false;

            SaveSettings();

			Document rDoc = processBase.Process(doc, true);

            myView.Update(false);
			return true;
		}

		/// <summary>
		/// Only redraws the active view; neither the document nor the settings are touched.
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

    }
}
