/*
 * Backs a labelled filename parameter field. Text reads and writes the caption control, and Value
 * reads and writes the file selection control's filename. Each accessor catches exceptions, so a
 * failed set leaves the control unchanged and a failed get returns an empty string.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace VistaControl.Scripting.Controls
{
    /// <summary>
    /// Interaction logic for ParamTypeFilename.xaml
    /// </summary>
    public partial class ParamTypeFilename : UserControl
    {

        public string Text
        {
            set
            {
                try
                {
                    ctrlText.Text = value;
                }
                catch (Exception)
                {
                }
            }
            get
            {
                try
                {
                    return ctrlText.Text;
                }
                catch (Exception)
                {
                    return "";
                }
            }
        }
        public string Value
        {
            get 
            {
                try
                {
                    // The filename is wrapped in double quotes, so C:\a b.txt is returned as "C:\a
                    // b.txt". The setter stores its value as given, adding or removing no quotes.
                    return "\"" + ctrlFileSelection.Filename + "\"";
                }
                catch (Exception)
                {
                    return "";
                }
            }
            set
            {
                try
                {
                    ctrlFileSelection.Filename = value;
                }
                catch (Exception)
                {
                }
            }
        }

        public ParamTypeFilename()
        {
            InitializeComponent();
        }
    }
}
