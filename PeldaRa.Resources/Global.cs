using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;

namespace PeldaRa.Resources
{
    public static class Global
    {
        /// <summary>
        /// Creates an image at the bitmap's own size. An empty uri gives null.
        /// </summary>
        public static Image GetImageFromURI(string uri)
        {
            Image img = null;
            if (uri != "")
            {
                DropShadowEffect effect = new DropShadowEffect();
                effect.Color = Colors.LightGray;
                effect.Opacity = 0.9;
                effect.ShadowDepth = 2;

                img = new Image();
                img.Source = new BitmapImage(new Uri(uri, UriKind.RelativeOrAbsolute));
                img.Stretch = Stretch.None;
                img.SnapsToDevicePixels = true;
                img.Effect = effect;
            }
            return img;
        }

        /// <summary>
        /// Creates an image stretched to the given size. A NaN width or height leaves that
        /// dimension to layout.
        /// </summary>
        public static Image GetImageFromURI(string uri, double width, double height)
        {
            Image img = null;
            if (uri != "")
            {
                DropShadowEffect effect = new DropShadowEffect();
                effect.Color = Colors.LightGray;
                effect.Opacity = 0.9;
                effect.ShadowDepth = 2;

                img = new Image();
                img.SnapsToDevicePixels = true;
                img.Source = new BitmapImage(new Uri(uri, UriKind.RelativeOrAbsolute));
                img.Effect = effect;
                img.Stretch = Stretch.Fill;
                if (!double.IsNaN(width)) img.Width = width;
                if (!double.IsNaN(height)) img.Height = height;
            }
            return img;
        }
    }
}
