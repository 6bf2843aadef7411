/*
 * Window that displays a single numeric value for a ViewBase. When parent is set, closing it
 * clears both the half-width and value-window references and flags on that view.
 */
using System.ComponentModel;
using System.Windows;

namespace PeldaRa.Controls.Document.Views
{
    /// <summary>
    /// WindowValue
    /// </summary>
    public partial class WindowValue : PeldaRa.Controls.General.Windows.Window
    {
        internal ViewBase parent = null;

        public WindowValue()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(Window_Loaded);
            this.Closing += new CancelEventHandler(Window_Closing);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (parent != null)
            {
                parent.windowHalfWidth = null;
                parent.ShowHalfWidth = false;
                parent.windowValue = null;
                parent.ShowValueWindow = false;
            }
        }

        public double? Value
        {
            set
            {
                if (value.HasValue)
                {
                    // Values above 0.01 use three fixed decimals (2.5 gives "2.500"). Zero,
                    // negatives and values up to 0.01 use exponent form, so 0.0005 gives
                    // "5.000e-004".
                    if (value.Value > 0.01)
                        textBlock.Text = value.Value.ToString("#0.000");
                    else
                        textBlock.Text = value.Value.ToString("e3");
                }
                else
                    textBlock.Text = "No value";
            }
        }
    }
}
