/*
 * Shows a ribbon window with glass turned off. Any mouse-button or key release over its grid
 * raises OnClose and marks the event handled; the handlers do not close the window themselves.
 */
using System.Windows;
using System.Windows.Input;

namespace PeldaRa.Windows
{
    // Interaction logic for WindowBlack.xaml.
    public partial class WindowBlack : ActiproSoftware.Windows.Controls.Ribbon.RibbonWindow
    {
        public WindowBlack()
            : base()
        {
            InitializeComponent();
            this.IsGlassEnabled = false;
        }

        public event RoutedEventHandler OnClose;

        private void Grid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (OnClose != null)
                OnClose(this, e);

            e.Handled = true;
        }

        private void Grid_KeyUp(object sender, KeyEventArgs e)
        {
            if (OnClose != null)
                OnClose(this, e);

            e.Handled = true;
        }
    }
}
