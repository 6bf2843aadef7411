/*
 * Pairs a label with a file-path text box and a browse button for choosing an existing file. A
 * button click builds the dialog filter from Extension and Description and seeds the dialog with
 * the current text. When the user confirms, the chosen path goes into Filename and
 * SelectionChanged is raised. Extension and Description are read only at click time, so they must
 * be set before the user browses. Text, LabelWidth and ToolTipLabel read and write the label
 * directly.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PeldaRa.Controls.General
{
    public partial class OpenFileSelectionControl : UserControl
    {
        /// <summary>
        /// Raised after a browse-button click in which a file was chosen, once Filename has been
        /// assigned from the dialog result.
        /// </summary>
        public event VoidDelegate SelectionChanged;

        public OpenFileSelectionControl()
        {
            InitializeComponent();
        }

        #region Public Properties

        public string Extension { get; set; }
        public string Description { get; set; }
        public string Text
        {
            get
            {
                // Label content that is not a string makes the cast throw, and the catch turns
                // that into an empty string.
                try
                {
                    return (string)ctrlLabel.Content;
                }
                catch
                {
                    return "";
                }
            }
            set
            {
                ctrlLabel.Content = value;
            }
        }
        public double LabelWidth
        {
            get
            {
                return ctrlLabel.Width;
            }
            set
            {
                ctrlLabel.Width = value;
            }
        }
        public string ToolTipLabel
        {
            get
            {
                // Unlike Text, this cast has no catch, so a non-string tooltip makes the getter
                // throw.
                return (string)ctrlLabel.ToolTip;
            }
            set
            {
                ctrlLabel.ToolTip = value;
            }
        }
        public string Filename
        {
            get
            {
                return textFilename.Text;
            }
            set
            {
                textFilename.Text = value;
                // The tooltip is kept equal to the path, so it shows the whole path even when the
                // box is too narrow.
                textFilename.ToolTip = value;
            }
        }
        #endregion 

        #region Event Processing

        private void btnFilenameSelect_Click(object sender, RoutedEventArgs e)
        {
            string selected = OpenFileDialog(textFilename.Text, Extension, Description);
            // Null means the dialog was cancelled, so neither Filename nor the event is touched.
            if (selected == null)
                return;
            Filename = selected;
            if (SelectionChanged != null)
                SelectionChanged();
        }
        private string OpenFileDialog(string defaultFile, string extension, string extensionDescription)
        {
            var openFileDialogSettings = new Microsoft.Win32.OpenFileDialog();
            string filter = "";
            if (extension != null && extensionDescription != null)
            {
                // For example, Extension "*.txt|*.csv" with Description "Text|CSV" builds
                // "Text|*.txt|CSV|*.csv|", and the trailing pipe is then trimmed. If the two
                // counts differ, the filter stays empty and only All Files is offered.
                if (extension.Contains("|"))
                {
                    string[] multipleExtensions = extension.Split(new char[] { '|' });
                    string[] multipleDescriptions = extensionDescription.Split(new char[] { '|' });
                    if (multipleExtensions.Length == multipleDescriptions.Length)
                    {
                        for (int i = 0; i < multipleExtensions.Length; i++)
                        {
                            filter += multipleDescriptions[i] + "|" + multipleExtensions[i] + "|";
                        }
                        filter = filter.TrimEnd(new char[] { '|' });
                    }
                }
                else
                    filter = extensionDescription + "|" + extension;

                // The separator is added only after a non-empty filter, giving for example
                // "Text|*.txt|All Files|*.*".
                openFileDialogSettings.Filter = filter + (filter == "" ? "" : "|") + "All Files|*.*";
            }
            else
            {
                // The filter is still empty here, so the result is just "All Files|*.*".
                openFileDialogSettings.Filter = filter + "All Files|*.*";
            }

            // Any text other than the empty string makes Extension the dialog's DefaultExt.
            if (defaultFile != "")
                openFileDialogSettings.DefaultExt = extension;
            openFileDialogSettings.FileName = defaultFile;
            // ShowDialog returns a nullable bool, so both false and null count as cancel.
            if (openFileDialogSettings.ShowDialog() == true)
                return openFileDialogSettings.FileName;
            return null;
        }
        #endregion
    }
}
