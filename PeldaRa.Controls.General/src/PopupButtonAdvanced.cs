/*
 * Shows a popup button whose content is a horizontal strip holding a 16x16 image and a text block.
 * ContentStyle sets whether the image or the text comes first. The constructor, the Loaded handler
 * and each setter of Text, ImageSource and ContentStyle rebuild the whole content, so the result
 * does not depend on the order in which they are set. When the shared embedded popup style
 * resource is found, the constructor also sets centred vertical and left horizontal content
 * alignment and split display mode.
 */
using ActiproSoftware.Windows.Controls;
using ActiproSoftware.Windows.Themes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace PeldaRa.Controls.General
{
    public class PopupButtonAdvanced : PopupButton
    {
        private StackPanel stackPanel;
        Image image;
        TextBlock textBlock;

        private string text;
        private ImageSource imageSource;
        private ButtonAdvancedStyle buttonStyle = ButtonAdvancedStyle.ImageFirst;

        public PopupButtonAdvanced()
        {
            // Check for existence of EmbeddedPopupButtonStyle
            Style standardPopupButtonStyle = Application.Current == null ? null : Application.Current.FindResource(SharedResourceKeys.EmbeddedPopupButtonStyleKey) as Style;

            if (standardPopupButtonStyle != null)
            {
                VerticalContentAlignment = VerticalAlignment.Center;

                HorizontalContentAlignment = HorizontalAlignment.Left;
                DisplayMode = PopupButtonDisplayMode.Split;
            }

            CreateContent();

            this.Loaded += ButtonAdvanced_Loaded;
        }
        /// <summary>
        /// The content is rebuilt again on load, which replaces the panel made in the constructor.
        /// </summary>
        void ButtonAdvanced_Loaded(object sender, RoutedEventArgs e)
        {
            CreateContent();
        }

        private void CreateContent()
        {
            // Each call makes new child elements, and the old panel is dropped when Content is
            // reassigned.
            stackPanel = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0) };
            image = new Image() { Width = 16, Height = 16, Source = this.ImageSource, Margin = new Thickness(0) };
            textBlock = new TextBlock() { Text = this.Text, Margin = new Thickness(4, 0, 0, 0), Padding = new Thickness(0) };

            // Any other enum value leaves the panel with no children, so the button shows nothing.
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
            this.Content = stackPanel;
        }

        public ButtonAdvancedStyle ContentStyle
        {
            get { return buttonStyle; }
            set
            {
                buttonStyle = value;
                CreateContent();
            }
        }

        public string Text { get => text; set
            {
                text = value;
                CreateContent();
            }
        }
        public ImageSource ImageSource { get => imageSource; set
            {
                imageSource = value;
                CreateContent();
            }
        }
    }
}
