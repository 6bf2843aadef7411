/*
 * Lets the user pick a file and writes the bytes that STJ_Library reads from it into a sibling
 * file whose base name gains "_new".
 */
using ActiproSoftware.Windows.Controls;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Library;

namespace Project.Search
{
    /// <summary>
    /// Code behind of SettingsControl contains source code for the user interface 
    /// </summary>
    public partial class SettingsControl : UserControl
    {
        
        #region Constructor

        public SettingsControl()
        {
            InitializeComponent();
        }

        #endregion Constructor

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            string name= PeldaRa.Library.Tools.FileDialogs.OpenFileDialog("", "*.*", "Alles");
            // A cancelled dialog or an empty name ends the handler before any file is touched.
            if (string.IsNullOrEmpty(name))
                return;
           
            FileStream fs = File.OpenRead(name);
            // The file's length on disk is the number of bytes later requested from the library
            // and written out.
            long count = fs.Length;
            fs.Close();

            FileInfo fIW = new FileInfo(name); //Informationen zur Datei
            // For example, C:\data\a.bin becomes C:\data\a_new.bin.
            string nameNew = Path.Combine(fIW.DirectoryName, Path.GetFileNameWithoutExtension(fIW.Name) + "_new" + fIW.Extension);

            Project.library.STJ_Library stj_library = new Project.library.STJ_Library();
           
            // If Open returns false, no output file is created.
            if (stj_library.Open(name))
            {
                // FileMode.Create replaces an existing output file of the same name.
                FileStream writeFile =new FileStream(nameNew, FileMode.Create);
                byte[] daten = stj_library.ReadBytes((int)(count));
                writeFile.Write(daten, 0, (int)(count));
                writeFile.Close();
                stj_library.Close();
            }                     
        }
    }
}
