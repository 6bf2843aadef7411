/*
 * A clickable label showing an element above a caption while keeping the item and hardware object
 * it stands for. The constructor stores its arguments, then Create builds a vertical stack of a
 * Viewbox holding the element and a centered caption, which becomes the label's content.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PeldaRa.Designer.Classes
{
    public class WrapPanelObject : Label
    {
        public UIElement Element;//thats which marked as Selected for hardware setting
        public string Text;
        public DesignerItem Item;//thats item by which will be added new one
        /// <summary>
        /// Create replaces this panel, so the instance made here is never shown.
        /// </summary>
        public System.Windows.Controls.StackPanel stack = new StackPanel();
        public object HardwareObject;
        public WrapPanelObject(UIElement element, string text,DesignerItem item, object hardwareObject,object tag = null)
        {
            Element = element;
            Text = text;
            Item = item;
            HardwareObject = hardwareObject;
            this.Tag = tag;
            Create();
            this.Content = stack;
            this.Margin = new Thickness(2);
            this.Cursor = System.Windows.Input.Cursors.Hand;
        }

        /// <summary>
        /// An Image gets a box of at most 48x32, smaller when its source is smaller; other elements
        /// get exactly 48x32, and the Viewbox scales the element to fit. The element becomes the
        /// Viewbox child, so it must not already have a visual parent.
        /// </summary>
        private void Create()
        {
            stack = new StackPanel();
            stack.Orientation = Orientation.Vertical;

            Viewbox v = new Viewbox();
            if (Element is Image)
            {
                v.Width = Math.Min(48, ((Image)Element).Source.Width);
                v.Height = Math.Min(32, ((Image)Element).Source.Height);
            }
            else
            {
                v.Width = 48;
                v.Height = 32;
            }
            v.Child = Element;
            stack.Children.Add(v);

            Controls.General.TextBlock tbTitle = new Controls.General.TextBlock();
            tbTitle.HorizontalAlignment = HorizontalAlignment.Center;
            tbTitle.Text = Text;
            stack.Children.Add(tbTitle);
        }
    }
}
