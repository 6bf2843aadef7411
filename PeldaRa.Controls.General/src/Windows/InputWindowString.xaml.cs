/*
 * A modal text prompt whose Text, TextInput and Value properties read and write three text
 * controls directly. OK and Cancel set DialogResult, which closes the window and becomes the
 * return value of ShowDialog.
 */
using System.Windows;

namespace PeldaRa.Controls.General.Windows
{
    public partial class InputWindowString : System.Windows.Window
    {

        public string Text { get { return ctrlText1.Text; } set { ctrlText1.Text = value; } }
        public string TextInput { get { return ctrlText2.Text; } set { ctrlText2.Text = value; } }

        public string Value { get { return ctrlValue.Text; } set { ctrlValue.Text = value; } }

        public InputWindowString()
        {
            InitializeComponent();

            Style style = Application.Current == null ? null : Application.Current.FindResource(ActiproSoftware.Windows.Themes.SharedResourceKeys.WindowStyleKey) as Style;
            // The theme's window style, when present, replaces any Style set in markup, because it
            // is applied after InitializeComponent.
            if (style != null) Style = style;
        }

        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult throws unless the window was opened with ShowDialog.
            DialogResult = true;
            Close();
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
