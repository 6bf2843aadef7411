using System.Windows;

namespace PeldaRa
{
    /// <summary>
    /// Asks for a new name; OK closes it with DialogResult true, after which the caller reads the
    /// name from TextBox.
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
            DialogResult = true;
        }
    }
}
