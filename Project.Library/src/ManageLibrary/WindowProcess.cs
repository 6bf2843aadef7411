/*
 * Shows the progress of a long library operation in a fixed-width window whose height follows its
 * content. The caller sets Text, Maximum and Value as the work advances and polls Cancel. The
 * window itself stops nothing.
 */
using System.Windows;
using System.Windows.Controls;

namespace Project.Manage_Library
{
    /// <summary>
    /// Progress window of the library import, export and search: a text, a progress bar and a Cancel
    /// button that sets Cancel.
    /// </summary>
    public class WindowProcess : Window
    {
        readonly TextBlock text = new TextBlock { Margin = new Thickness(4) };
        readonly ProgressBar progress = new ProgressBar { Height = 16, Margin = new Thickness(4) };
        /// <summary>
        /// Set by the Cancel button, and nothing in this class resets it, so a reused window keeps
        /// reporting cancellation.
        /// </summary>
        public bool Cancel = false;

        public WindowProcess()
        {
            Title = "Library";
            Width = 420;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            Button cancel = new Button { Content = "Cancel", Width = 80, Margin = new Thickness(4), HorizontalAlignment = HorizontalAlignment.Right };
            cancel.Click += (s, e) => Cancel = true;
            StackPanel panel = new StackPanel();
            panel.Children.Add(text);
            panel.Children.Add(progress);
            panel.Children.Add(cancel);
            Content = panel;
        }

        /// <summary>
        /// These forward to WPF controls and so must be set on the window's UI thread.
        /// </summary>
        public string Text { get { return text.Text; } set { text.Text = value; } }
        public double Maximum { get { return progress.Maximum; } set { progress.Maximum = value; } }
        public double Value { get { return progress.Value; } set { progress.Value = value; } }
    }
}
