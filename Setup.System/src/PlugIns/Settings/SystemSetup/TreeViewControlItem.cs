/*
 * A tree view item whose header is one horizontal row: a label of fixed width showing the given
 * text, followed by the given control.
 */
using System.Windows.Controls;
using System.Windows;

namespace PeldaRa.PlugIns.Settings.SystemSetup
{
    public class TreeViewControlItem : TreeViewItem
    {
        private string text = "";
        public UIElement control = null;
        private Label block = new Label();

        public TreeViewControlItem(string Text, int textWidth, UIElement element)
        {
            this.text = Text;
            this.control = element;

            this.block.VerticalAlignment = VerticalAlignment.Center;
            this.block.Width = textWidth;
            this.block.Content = this.text;

            StackPanel panel = new StackPanel();
            panel.Orientation = Orientation.Horizontal;

            panel.Children.Add(this.block);
            // The element becomes a child of this panel, so it must not already have a parent.
            panel.Children.Add(this.control);

            this.Header = panel;
        }
    }
}
