/*
 * Lets the user choose a save path through the standard save dialog and shows it in a text box,
 * with an optional caption label. The browse button builds the filter from Description and
 * Extension. It then forces the chosen path to carry that extension, stores it through Filename
 * and raises SelectionChanged. Cancelling leaves everything unchanged. Extension is expected in
 * wildcard form such as "*.xml".
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace PeldaRa.Controls.General
{
    public partial class SaveFileSelectionControl : UserControl
    {
        public SaveFileSelectionControl()
        {
            InitializeComponent();

            // The dialog offers an extra All Files entry unless this is turned off.
            ShowAllFiles = true;
        }
        public string Extension { get; set; } 

        public string Description { get; set; }

        public bool ShowAllFiles { get; set; }

        public string Text
        {
            get
            {
                // Returns an empty string when the label holds non-string content and the cast
                // fails.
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
               
                // An empty caption collapses the label to zero width; any other caption gets a
                // fixed width of 60.
                if (string.IsNullOrEmpty(value))
                    ctrlLabel.Width = 0;
                else
                    ctrlLabel.Width = 60;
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
                // The full path is also set as the control's tooltip.
                ToolTip = value;
            }
        }

        public bool IsEditable
        {
            get
            {
                return textFilename.IsEnabled;
            }
            set
            {
                textFilename.IsEnabled = value; 
            }
        }      

        private void btnFilenameSelect_Click(object sender, RoutedEventArgs e)
        {
            string filepath = SaveFileDialog(textFilename.Text, Extension, Description);
            if (filepath != null)
            {
                // A wildcard extension never matches the end of the path, so the extension is
                // replaced by the pattern minus its asterisk. For example, "*.xml" with
                // "C:\out\report" becomes "C:\out\report.xml".
                if (!filepath.EndsWith(Extension))
                {
                    filepath = System.IO.Path.ChangeExtension(filepath, Extension.Replace("*", ""));
                }

                Filename = filepath;
                if (SelectionChanged != null)
                    SelectionChanged(this, null);
            }
        }

        public event RoutedEventHandler SelectionChanged;

        private string SaveFileDialog(string defaultFile, string extension, string extensionDescription)
        {
            SaveFileDialog saveDlg = new SaveFileDialog();                                      
    
            // For example, Description "XML files" and Extension "*.xml" give "XML files|*.xml",
            // plus "|All Files|*.*" when ShowAllFiles is set.
            string filters = extensionDescription + "|" + extension;
            if (ShowAllFiles)
                saveDlg.Filter = filters + "|All Files|*.*";
            else
                saveDlg.Filter = filters;
                                   
            if (defaultFile != "")
                saveDlg.DefaultExt = extension;
            
            saveDlg.FileName = defaultFile;

            // ShowDialog returns a nullable bool; cancel or null counts as false, and the method
            // returns null.
            if (saveDlg.ShowDialog().GetValueOrDefault())                            
                return saveDlg.FileName;           
            else
                return null;
        }
    }
}
