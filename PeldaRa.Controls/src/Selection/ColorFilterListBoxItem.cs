/*
 * Builds list box items that show a color filter as a small icon followed by its name. The filter
 * constructor applies the shared list box item style, keeps the filter and identifier, and lays
 * out an image and a label in a horizontal stack. The Image property later reads the first child
 * of that stack to hand out a copy of the icon.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media;

using ActiproSoftware.Windows.Themes;

using PeldaRa.Controls.Classes;
using PeldaRa.Controls.General;
using PeldaRa.Document;
using Label = System.Windows.Controls.Label;

namespace PeldaRa.Controls.Selection
{
	#region ColorFilterListBoxItem class
	internal class ColorFilterListBoxItem : ListBoxItem
	{
		public SettingsColorFilter ColorFilter;

		#region Constructors

		public ColorFilterListBoxItem()
		{
			// Get the item style
			Style style = Application.Current.FindResource(SharedResourceKeys.ListBoxItemStyleKey) as Style;
			if (style != null) this.Style = style;
		}

		public ColorFilterListBoxItem(SettingsColorFilter filter, string identifier)
		{
			// Get the item style
			Style style = Application.Current.FindResource(SharedResourceKeys.ListBoxItemStyleKey) as Style;
			if (style != null) this.Style = style;

			Identifier = identifier;

			// With a null filter the item gets no content, so the Image property then returns
			// null.
			if (filter == null) return;

			ColorFilter = filter;

			StackPanel stack = new StackPanel() { Orientation = Orientation.Horizontal };

			Image image;
			
			// The bitmap is generated even for the "None" identifier, which shows a fixed 16 by 16
			// icon instead; generated icons are 16 by 14.
			ColorFilter filterColor = filter.GetColorFilter();
			BitmapSource bmpFilter = filterColor.GenerateBitmap();

			if (identifier == "None") image = Global.GetImageFromURI("/PeldaRa.Controls;component/Resources/Images/DocumentControl/Filters/FilterNone.png", 16, 16);
			else image = new Image() { Source = bmpFilter, SnapsToDevicePixels = true, Stretch = Stretch.Fill, Width = 16, Height = 14 }; 
			stack.Children.Add(image);

			stack.Children.Add(new Label() { Content = filter.Name });

			this.Content = stack;
		}
		#endregion
		public string Identifier { get; set; }

		public Image Image
		{
			get
			{
				try
				{
					Image image = new Image();
					// This relies on the stack built by the filter constructor; any other content
					// makes a cast or the lookup fail, and the catch returns null.
					image.Source = ((Image)((StackPanel)this.Content).Children[0]).Source.Clone();
					image.Width = 16;
					image.Height = 16;
					image.Stretch = Stretch.Fill;
					return image;
				}
				catch { return null; }
			}
		}
	}
	#endregion
}
