using System.Windows;

namespace PeldaRa
{
    /// <summary>
    /// Asks for a new name; the caller reads it from TextBox after the dialog closes.
    /// </summary>
    public partial class WindowChangeName : PeldaRa.Controls.General.Windows.Window
    {
        public WindowChangeName()
        {
            InitializeComponent();
            Loaded += (s, e) => TextBox.Focus();
        }

        private void OnOk(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
