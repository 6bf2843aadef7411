/*
 * Provides two button types that pick up a shared base style from the running application's
 * resources when one exists. The plain button only applies that style. The advanced button also
 * builds its own content: a horizontal panel holding a 16-pixel image and a text block. It
 * rebuilds that whole panel from its stored fields whenever its text, image, order or margin
 * changes, and again when it loads, so its content always reflects the latest property values.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

using ActiproSoftware.Windows;
using ActiproSoftware.Windows.Themes;
using ActiproSoftware.Windows.Controls;
using ActiproSoftware.Windows.Controls.Shapes;

namespace PeldaRa.Controls.General
{
    public class Button : System.Windows.Controls.Button
    {
        public Button() : base() 
        {
            // With no running application, as in a designer or test host, no lookup happens and
            // the default style stays; a resource that is not a Style also leaves it unchanged.
            var style = System.Windows.Application.Current == null ? null : System.Windows.Application.Current.FindResource(SharedResourceKeys.ButtonBaseStyleKey) as Style;
            if (style != null)
                this.Style = style;
        }
    }

    public class ButtonAdvanced : System.Windows.Controls.Button
    {
        /// <summary>
        /// These values survive rebuilds, but the panel, image and text block fields below are
        /// recreated on every CreateContent call, so references to them go stale after any property
        /// change.
        /// </summary>
        private ButtonAdvancedStyle buttonStyle = ButtonAdvancedStyle.ImageFirst;
        private System.Windows.Controls.StackPanel stackPanel;
        private System.Windows.Controls.Image image;
        private TextBlock textBlock;
        private string text;
        private ImageSource imageSource;
        private Thickness stackMargin = new Thickness(0);

        public ButtonAdvanced() : base()
        {
            var style = System.Windows.Application.Current == null ? null : System.Windows.Application.Current.FindResource(SharedResourceKeys.ButtonBaseStyleKey) as Style;
            if (style != null)
                this.Style = style;

            CreateContent();
            Loaded += ButtonAdvanced_Loaded;
        }

        private void ButtonAdvanced_Loaded(object sender, RoutedEventArgs e)
        {
            CreateContent();
        }

        
        /// <summary>
        /// Builds a fresh panel from the stored fields and replaces Content. ImageFirst gives image
        /// then text, and TextFirst gives text then image. The 4-pixel left margin stays on the
        /// text block in both orders, and a style matching neither case leaves the panel empty.
        /// </summary>
        private void CreateContent()
        {
            stackPanel = new System.Windows.Controls.StackPanel() { Orientation = Orientation.Horizontal, Margin = stackMargin };
            image = new System.Windows.Controls.Image() { Width = 16, Height = 16, Source = ImageSource, Margin = new Thickness(0), VerticalAlignment=VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center };
            textBlock = new TextBlock() { Text = Text,  Margin = new Thickness(4, 0, 0, 0), Padding = new Thickness(0) };

            switch (buttonStyle) 
            {
                case ButtonAdvancedStyle.ImageFirst:
                    stackPanel.Children.Add(image);
                    stackPanel.Children.Add(textBlock);
                    break;
                case ButtonAdvancedStyle.TextFirst:
                    stackPanel.Children.Add(textBlock);
                    stackPanel.Children.Add(image);
                    break;
            }
            Content = stackPanel;
        }

        public ButtonAdvancedStyle ContentStyle
        {
            get { return(buttonStyle); }
            set 
            { 
                buttonStyle = value;
                CreateContent();
            }
        }

        public string Text 
        { 
            get { return(text); } 
            set 
            { 
                text = value;
                CreateContent();
            }
        }

        public ImageSource ImageSource
        {
            get { return(imageSource); }
            set 
            { 
                imageSource = value;
                CreateContent();
            }
        }

        public Thickness StackMargin
        {
            get { return(stackMargin); }
            set
            {
                stackMargin = value;
                // The current panel gets the margin first, but CreateContent then replaces it with
                // a new panel built from stackMargin.
                stackPanel.Margin = value;
                CreateContent();
            }
        }
    }
}
