/*
 * Wraps the WPF open and save file dialogs and the Windows Forms folder browser; each call returns
 * the chosen path, or null on cancel. Filters are built as description|pattern pairs, from one
 * extension or from an array of FileDialogInfo entries, and an 'All Files' entry is always
 * appended last.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace PeldaRa.Library.Tools
{
	public class FileDialogs
	{
		/// <summary>
		/// One filter entry; the defaults match every file.
		/// </summary>
		public class FileDialogInfo
		{
			public string Extension = "*.*";
			public string Description = "All Files";

			public FileDialogInfo()
			{
			}
			public FileDialogInfo(string extension, string description)
			{
				Extension = extension;
				Description = description;
			}
		}

		/// <summary>
		/// A defaultFile whose directory exists presets the folder and the name. A non-null
		/// initialDirectory is applied afterwards, so it wins over that folder.
		/// </summary>
		public static string OpenFileDialog(string defaultFile, string extension, string extensionDescription, string initialDirectory = null)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();

			string filter = extensionDescription + "|" + extension;
			openFileDialog.Filter = filter + "|All Files|*.*";
            openFileDialog.DefaultExt = extension;

			if (!string.IsNullOrEmpty(defaultFile))
			{
				FileInfo fileInfo = new FileInfo(defaultFile);
				if (Directory.Exists(fileInfo.DirectoryName))
				{
					openFileDialog.InitialDirectory = fileInfo.DirectoryName;
					openFileDialog.FileName = fileInfo.Name;
				}
			}

			if (initialDirectory != null)
                openFileDialog.InitialDirectory = initialDirectory;

			// ShowDialog returns a nullable bool, so both false and null fall through to returning
			// null.
			if (openFileDialog.ShowDialog() == true)
				return openFileDialog.FileName;

			return null;
		}

		public static string OpenFileDialog(FileDialogInfo[] extensions, string defaultFile = null, string defaultExtension = null, string initialDirectory = null)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
            if (initialDirectory != null)
                openFileDialog.InitialDirectory = initialDirectory;

			string filter = "";
			// For {("*.png", "Images")} the filter becomes "Images|*.png|All Files|*.*".
			for (int n = 0; n < extensions.Length; n++)
				filter += extensions[n].Description + "|" + extensions[n].Extension + "|";
            openFileDialog.Filter = filter + "All Files|*.*";

			// The asterisk is stripped, so "*.png" becomes ".png"; a null defaultExtension stays
			// null.
			openFileDialog.DefaultExt = defaultExtension?.Replace("*", "");

			openFileDialog.FileName = defaultFile;

			if (openFileDialog.ShowDialog() == true)
				return openFileDialog.FileName;

			return null;
		}

        public static string SaveFileDialog(string defaultFile, string extension, string extensionDescription, string initialDirectory = null)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            if (initialDirectory != null)
                saveFileDialog.InitialDirectory = initialDirectory;

            string filter = extensionDescription + "|" + extension;
            saveFileDialog.Filter = filter + "|All Files|*.*";
            // Only an empty defaultFile skips setting the default extension; a null defaultFile
            // still sets it.
            if (defaultFile != "")
                saveFileDialog.DefaultExt = extension;

            saveFileDialog.FileName = defaultFile;

            if (saveFileDialog.ShowDialog() == true)
                return saveFileDialog.FileName;

            return null;
        }

		public static string SaveFileDialog(FileDialogInfo[] extensions, string defaultFile = null, string defaultExtension = null, string initialDirectory = null)
		{
			SaveFileDialog saveFileDialog = new SaveFileDialog();
            if (initialDirectory != null)
                saveFileDialog.InitialDirectory = initialDirectory;

			string filter = "";
			for (int n = 0; n < extensions.Length; n++)
				filter += extensions[n].Description + "|" + extensions[n].Extension + "|";
			saveFileDialog.Filter = filter + "All Files|*.*";

			// Unlike the open variant, the extension is passed on unchanged, asterisk included.
			saveFileDialog.DefaultExt = defaultExtension;
			saveFileDialog.FileName = defaultFile;

			if (saveFileDialog.ShowDialog() == true)
				return saveFileDialog.FileName;

			return null;
		}

		/// <summary>
		/// Uses the Windows Forms folder browser with initialPath preselected, and returns the
		/// folder only when OK is pressed.
		/// </summary>
		public static string SelectDirectory(string initialPath = null)
		{
			System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
			folderBrowserDialog.SelectedPath = initialPath;
			if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				return folderBrowserDialog.SelectedPath;
			return null;
		}
	}
}
