using System.Windows;
using System.Windows.Controls;

namespace PeldaRa.Controls.Windows
{
    /// <summary>
    /// Non-modal message window of a running job with a Cancel button; Cancel raises Canceled
    /// and leaves the window open for the caller to close.
    /// </summary>
    public class InfoWindowWithCancel : PeldaRa.Controls.General.Windows.ToolWindow
    {
        private TextBlock textBlock = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(10) };

        public event PeldaRa.Library.VoidDelegate Canceled;

        public string Text
        {
            get { return textBlock.Text; }
            set { textBlock.Text = value; }
        }

        public InfoWindowWithCancel()
        {
            Width = 400;
            SizeToContent = SizeToContent.Height;
            Button cancel = new Button { Content = "Cancel", HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(10), Padding = new Thickness(10, 2, 10, 2) };
            cancel.Click += delegate { if (Canceled != null) Canceled(); };
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(cancel, Dock.Bottom);
            panel.Children.Add(cancel);
            panel.Children.Add(textBlock);
            Content = panel;
        }
    }
}
