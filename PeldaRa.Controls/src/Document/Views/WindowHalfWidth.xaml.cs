/*
 * Small window that shows a pixel measurement and a unit label for a ViewGraph. When the owning
 * view sets parent, closing the window clears the view's reference to it and turns its half-width
 * flag off. The value properties are write-only and just fill the text blocks.
 */
using System.ComponentModel;
using System.Windows;

namespace PeldaRa.Controls.Document.Views
{
    /// <summary>
    /// WindowHalfWidth
    /// </summary>
    public partial class WindowHalfWidth : PeldaRa.Controls.General.Windows.Window
    {
        /// <summary>
        /// Owning graph view; if it is left null, closing the window leaves every view untouched.
        /// </summary>
        internal ViewGraph parent = null;

        public WindowHalfWidth()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(WindowHalfWidth_Loaded);
            this.Closing += new CancelEventHandler(WindowHalfWidth_Closing);
        }

        private void WindowHalfWidth_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void WindowHalfWidth_Closing(object sender, CancelEventArgs e)
        {
            if (parent != null)
            {
                parent.windowHalfWidth = null;
                parent.ShowHalfWidth = false;
            }
        }

        public double? Value
        {
            set
            {
                if (value.HasValue)
                {
                    // At least one integer digit and two decimals, so 3.14159 shows as "3.14 px".
                    textBlockPixel.Text = value.Value.ToString("#0.00") + " px";
                }
                else
                {
                    textBlockPixel.Text = "No value";
                }
            }
        }

        public string ValuePixelsString
        {
            set
            {
                textBlockPixel.Text = value;
            }
        }

        public string ValueUnitString
        {
            set
            {
                textBlock.Text = value;
            }
        }
    }
}
