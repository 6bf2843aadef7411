/*
 * Holds the process-wide recent-file list and builds WPF Image controls from URIs.
 */
using System;

namespace VistaControl.Scripting
{
    public class Global
    {
        #region Properties
        public static RecentFiles RecentFiles = new RecentFiles();
        #endregion

        #region Methods
        /// <summary>
        /// Returns null for an empty URI without showing anything. If building the image throws,
        /// the URI is shown in a message box and null is returned. The image keeps its natural size
        /// (Stretch.None).
        /// </summary>
        internal static System.Windows.Controls.Image GetImageFromURI(string uri)
        {
            try
            {
                System.Windows.Controls.Image img = null;
                if (uri != "")
                {
                    img = new System.Windows.Controls.Image();
                    img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(uri, UriKind.RelativeOrAbsolute));
                    img.Stretch = System.Windows.Media.Stretch.None;
                    img.SnapsToDevicePixels = true;
                }
                return img;

            }
            catch
            {
                System.Windows.MessageBox.Show(uri);
                return null;
            }

        }
        /// <summary>
        /// Always returns an Image sized width by height and stretched to fill it. An empty or
        /// unloadable URI leaves Source unset rather than failing.
        /// </summary>
        internal static System.Windows.Controls.Image GetImageFromURI(string uri, double width, double height)
        {
            System.Windows.Controls.Image img = new System.Windows.Controls.Image();
            img.SnapsToDevicePixels = true;
            img.Stretch = System.Windows.Media.Stretch.Fill;
            img.Width = width;
            img.Height = height;
            try
            {
                if (uri != "")
                {
                    img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(uri, UriKind.RelativeOrAbsolute));
                }

            }
            catch
            {
            }
            return img;
        }
        #endregion

    }
}
