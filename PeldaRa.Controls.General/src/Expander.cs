/*
 * Animated expander whose header is a dock panel with a 16-pixel image on the left, an optional
 * info button on the right and text filling the rest, built only when the application supplies the
 * expander style. The Header property routes images and strings into those parts and wraps any
 * other element in its own panel, replacing the composed header. The info button stays collapsed
 * until InfoImageSource is given an image, and clicking it clears that image, hiding the button
 * again. Once loaded, the outer border of the template gets rounded corners.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;

using ActiproSoftware;
using ActiproSoftware.Ribbon;
using ActiproSoftware.Windows;
using ActiproSoftware.Windows.Themes;
using ActiproSoftware.Windows.Controls;

namespace PeldaRa.Controls.General
{
    public class Expander : AnimatedExpander
    {
        DockPanel stack = new DockPanel();  // Header Content Stack which accepts any user input
        TextBlock headerText = new TextBlock();    // Header Text
        Image headerImage = new Image();    // Header Image

        Image infoImage = new Image();    // InfoImage
        /// <summary>
        /// Resolves to this namespace's Button, whose constructor style is replaced by the embedded
        /// toolbar button style when the expander style is found.
        /// </summary>
        Button buttonInfoImage = new Button();

        public Expander() : base()
        {
	        Style expanderStyle = Application.Current == null ? null : Application.Current.FindResource(SharedResourceKeys.ExpanderStyleKey) as Style;
	        Style baseStyle = Application.Current == null ? null : Application.Current.FindResource(SharedResourceKeys.ToolBarEmbeddedButtonBaseStyleKey) as Style;

	        // A resource reference rather than a one-time lookup, so the background follows later
	        // theme changes.
	        SetResourceReference(Control.BackgroundProperty, AssetResourceKeys.ControlBackgroundNormalBrushKey);

	        Brush headerForegroundBrush = Application.Current == null ? null : Application.Current.FindResource(AssetResourceKeys.ExpanderHeaderForegroundNormalBrushKey) as Brush;
	        Brush headerBackgroundBrush = new SolidColorBrush(Color.FromRgb(0,102,204));

	        if (expanderStyle != null)
		        {
		        Style = expanderStyle;

		        DockPanel dp = new DockPanel();
		        dp.VerticalAlignment = VerticalAlignment.Center;
		        dp.Margin = new Thickness(00);
		
           		// The header parts are recreated here, so the field-initializer instances are kept
           		// only when the expander style is missing, and then they never appear in a header.
           		headerText = new TextBlock();
		        headerText.FontSize = 12;
		        headerText.FontWeight = FontWeights.Normal;
		        headerText.Padding=new Thickness(0);
		        headerText.Background = new SolidColorBrush(Colors.Transparent);
		        headerText.VerticalAlignment = VerticalAlignment.Center;

		        string currentTheme = ThemeManager.CurrentTheme;
        		
		        headerImage = new Image();
		        headerImage.Height = 16;
		        headerImage.Margin = new Thickness(4,0,4,0);

		        DockPanel.SetDock(headerImage, Dock.Left);
		        DockPanel.SetDock(buttonInfoImage, Dock.Right);

		        buttonInfoImage.Content = infoImage;
		        buttonInfoImage.Style = baseStyle;
		        buttonInfoImage.Visibility = Visibility.Collapsed;

		        dp.Children.Add(headerImage);
		        dp.Children.Add(buttonInfoImage);
		        // Added last so the dock panel's default last-child fill gives the text the space
		        // between image and button.
		        dp.Children.Add(headerText);	

		        base.Header = dp;

		        Margin = new Thickness(3);
		        Padding = new Thickness(4);
	        }

            Loaded += new RoutedEventHandler(Control_Loaded);
	        buttonInfoImage.Click += new RoutedEventHandler(ButtonInfoImage_Click);
        }

        private void ButtonInfoImage_Click(object sender, RoutedEventArgs e)
        {
            InfoImageSource = null;
        }

        private void InfoImage_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Looks only at the first visual child of the applied template; if it is a Border its
        /// corners get a radius of 4, otherwise nothing changes.
        /// </summary>
        private void Control_Loaded(object sender, RoutedEventArgs e)
        {
            int count = VisualTreeHelper.GetChildrenCount(this);
            if (count > 0)
            {
                DependencyObject child = VisualTreeHelper.GetChild(this, 0);
                if (child is Border)
                {
                    Border border = (Border)child;
                    border.CornerRadius = new CornerRadius(4); //typical radius value
                }
            }
        }

        /// <summary>
        /// Hides the base Header, so code holding the control as the base type bypasses this
        /// routing. The getter returns only the header text, never an image or element set here.
        /// </summary>
        public new object Header
        {
            get 
            {  
                if (headerText == null) return (null);

                return (object)(headerText.Text);
            }
            set
            {
                if(value is ImageSource)
                {
                    HeaderImage = (ImageSource)value;
                }
                else if (value is string)
                {
                    HeaderText = (string)value;
                }
                else
                {
                    // The new panel becomes the whole header, so later HeaderText and HeaderImage
                    // changes update parts no longer shown.
                    stack = new DockPanel();
                    // A value that is none of an ImageSource, a string or a UIElement throws on this cast.
                    stack.Children.Add((UIElement)value);
                    base.Header = stack;
                }
            }
        }

        public string HeaderText
        {
            get
            {
                return (headerText.Text);
            }
            set
            {
                headerText.Text = value;
            }
        }

        public ImageSource HeaderImage
        {
            get
            {
                return (headerImage.Source);
            }
            set
            {
                headerImage.Source = value;
                headerImage.Height = 16;
            }
        }

        public Image InfoImage { get { return (infoImage); }}


        public ImageSource InfoImageSource
        {
            get
            {
                return (infoImage.Source);
            }
            set
            {
                // A null image also clears the info image's tooltip, so a tooltip set for one
                // message does not carry over to the next.
                if (value == null)
                {
                    InfoImage.ToolTip = null;
                    buttonInfoImage.Visibility = Visibility.Collapsed;
                }
                else
                    buttonInfoImage.Visibility = Visibility.Visible;

                infoImage.Source = value;
                infoImage.Height = 16;
            }
        }
    }
}
