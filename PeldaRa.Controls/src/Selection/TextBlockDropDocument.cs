/*
 * Lets the user pick one document by dragging it from a tree, loading it through the application's
 * document opener or opening a file by name, and clears it with a remove button. Each path stores
 * the choice in SelectedDocument and shows a name in ctrlText. Drop, load and remove raise
 * SelectionChanged afterwards, while OpenDocument does not.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Themes;
using PeldaRa.Document;
using PeldaRa.Controls.General;
using System.Data;

namespace PeldaRa.Controls.Selection
{
	/// <summary>
	/// Interaction logic for TextBlockDropDocument.xaml
	/// </summary>
	public partial class TextBlockDropDocument : UserControl
	{
		/// <summary>
		/// Raised after a drop, load or remove has changed SelectedDocument.
		/// </summary>
		public event VoidDelegate SelectionChanged;

		public PeldaRa.Document.Document SelectedDocument = null;

		#region Constructor
		public TextBlockDropDocument()
		{
			InitializeComponent();
		}
		#endregion

		/// <summary>
		/// Returns false if the open yields null or throws; an exception while setting the name
		/// leaves the new document selected but still returns false.
		/// </summary>
		public bool OpenDocument(string filename)
		{
			try
			{
				// Open the file
				DocumentFile df = Library.Global.application.Document.OpenFile(filename, false, false);
				if (df == null) return false;

				SelectedDocument = df.FirstDocument;

				// Update the name
				ctrlText.Text = Library.Tools.File.GetFilenameWithoutExtension(SelectedDocument.DocFile.Filename, false);
			}
			catch(Exception) { return false; }

			return true;
		}

		private void TextBlock_DragEnter(object sender, DragEventArgs e)
		{
			// Only tree items whose NavigatorItemTag wraps a Document are accepted; anything else,
			// document files included, falls through to no drop effect.
			object data = e.Data.GetData("sitvdata");
			if (data != null)
			{
				General.TreeViewItem tvi = data as General.TreeViewItem;
				if (tvi != null && tvi.Tag != null && tvi.Tag is NavigatorItemTag)
				{
					NavigatorItemTag tag = (NavigatorItemTag)tvi.Tag;
					if (tag.Object is PeldaRa.Document.Document)
					{
						PeldaRa.Document.Document doc = tag.Object as PeldaRa.Document.Document;
						if (doc != null)
						{
							e.Effects = DragDropEffects.Copy;
							e.Handled = true;
							return;
						}
					}
					else if (tag.Object is DocumentFile)
					{
					}
				}
			}
			e.Effects = DragDropEffects.None;
			e.Handled = true;
		}

		private void TextBlock_Drop(object sender, DragEventArgs e)
		{
			object data = e.Data.GetData("sitvdata");
			if (data != null)
			{
				General.TreeViewItem tvi = data as General.TreeViewItem;
				if (tvi != null && tvi.Tag != null && tvi.Tag is NavigatorItemTag)
				{
					NavigatorItemTag tag = (NavigatorItemTag)tvi.Tag;
					if (tag.Object is PeldaRa.Document.Document)
					{
						PeldaRa.Document.Document doc = tag.Object as PeldaRa.Document.Document;
						SelectedDocument = doc;

						// A label containing "intensity" in any letter case is replaced by the
						// file name without extension, so such documents are shown by their file.
						if(doc.Label.ToLower().Contains("intensity")) ctrlText.Text = Library.Tools.File.GetFilenameWithoutExtension(doc.DocFile.Filename, false);
						else ctrlText.Text = doc.Label;

						e.Effects = DragDropEffects.Copy;
						e.Handled = true;

						if (SelectionChanged != null) SelectionChanged();
					}
					else if (tag.Object is DocumentFile)
					{
					}
				}
			}
		}

		private void btnRemove_Click(object sender, RoutedEventArgs e)
		{
			// Clearing both the text and the document keeps the display and SelectedDocument in
			// step.
			ctrlText.Text = null;
			SelectedDocument = null;
			if (SelectionChanged != null) SelectionChanged();
		}

		private void btnLoad_Click(object sender, RoutedEventArgs e)
		{
			// Open the file
			DocumentFile df = Library.Global.application.Document.OpenFile(false);
			// When nothing is opened, the current selection stays and no event is raised.
			if (df == null) return;

			SelectedDocument = df.FirstDocument;

			// Update the name
			ctrlText.Text = Library.Tools.File.GetFilenameWithoutExtension(SelectedDocument.DocFile.Filename, false);

			if (SelectionChanged != null) SelectionChanged();
		}
	}
}
