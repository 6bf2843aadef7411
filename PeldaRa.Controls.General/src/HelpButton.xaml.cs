/*
 * Opens help when the user releases the mouse over the control's label. A keyword containing
 * ".pdf" opens that file from the Manuals folder under the application base directory. Any other
 * keyword is looked up in the keyword index of a CHM file. Setting HelpFilePath shows the control
 * when that file exists.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;


namespace PeldaRa.Controls.General
{
    /// <summary>
    /// Interaction logic for HelpButton.xaml
    /// </summary>
    public partial class HelpButton : UserControl
    {
        [DllImport("user32")]
        public static extern bool WinHelp(Int32 hwnd, string lpHelpFile, Int32 wCommand, Int64 dwData);

        string helpFilePath = "";
        public string HelpFilePath
        {
            get { return helpFilePath; }
            set 
            {

                helpFilePath = value; 
                
                // The path is plain concatenation onto the base directory, so it must be relative.
                // A missing file leaves Visibility unchanged, because this setter never hides the
                // control.
                string filePath = AppDomain.CurrentDomain.BaseDirectory + helpFilePath;
                if (System.IO.File.Exists(filePath))
                    this.Visibility = System.Windows.Visibility.Visible;
                
            }
        }

        string keyword = "";
        public string Keyword
        {
            get { return keyword; }
            set { keyword = value; }
        }

        public HelpButton()
        {
            InitializeComponent();

        }

        private void Label_MouseUp(object sender, MouseButtonEventArgs e)
        {
            string filePath = "";

            // The check ignores case and matches anywhere in the keyword, so "Setup.PDF" opens
            // BaseDirectory\Manuals\Setup.PDF.
            if (Keyword.ToLower().Contains (".pdf"))
            {
                filePath = AppDomain.CurrentDomain.BaseDirectory + @"Manuals\" + Keyword;
                if (System.IO.File.Exists(filePath))
                {
                    System.Diagnostics.Process.Start(filePath);

                }

            }
            else
            {
                // An empty HelpFilePath falls back to PeldaRa.chm in the base directory.
                if (helpFilePath != "")
                    filePath = AppDomain.CurrentDomain.BaseDirectory + helpFilePath;
                else
                    filePath = AppDomain.CurrentDomain.BaseDirectory + @"PeldaRa.chm";
                if (System.IO.File.Exists(filePath))
                {
                    // The help viewer has no owner control and opens at the index entry that
                    // matches the keyword.
                    System.Windows.Forms.Help.ShowHelp(null, filePath, System.Windows.Forms.HelpNavigator.KeywordIndex, keyword);
                }
            }

            // Marking the release handled stops it from bubbling to parent elements.
            e.Handled = true;
        }

        private void Label_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Swallowing the preview press keeps the bubbling MouseDown from reaching handlers
            // that ignore handled events, so only the release acts.
            e.Handled = true;

        }

    }
}
