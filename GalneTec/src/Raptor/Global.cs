/*
 * Keeps one process-wide Settings object persisted as XML beside the executing assembly, and
 * builds WPF Image controls with a light-gray drop shadow from a URI string.
 */
using System;
using GalneTec.Raptor.Classes;
using Image = System.Windows.Controls.Image;
using System.Reflection;
using PeldaRa.Library.Tools;

namespace GalneTec.Raptor;

public static class Global
{
    public static Classes.Settings Settings = new Classes.Settings();

    public static void LoadSettings()
    {
        // Replace acts on every ".dll" in the path, not only the extension. For example,
        // ".../GalneTec.dll" becomes ".../GalneTec.xml".
        var filename = Assembly.GetExecutingAssembly().Location.Replace(".dll", ".xml");

        // When the XML file is absent, the current Settings object, by default a new one, is kept.
        if (System.IO.File.Exists(filename))
            Settings = PeldaRa.Library.Tools.XmlSerializationHelper.Deserialize<Classes.Settings>(filename);
    }

    /// <summary>
    /// Overwrites the XML file with the current Settings; serialization errors are not caught here.
    /// </summary>
    public static void SaveSettings()
    {
        var filename = Assembly.GetExecutingAssembly().Location.Replace(".dll", ".xml");
        PeldaRa.Library.Tools.XmlSerializationHelper.Serialize(filename, Settings);
    }

    /// <summary>
    /// An empty string returns null. Relative or absolute URIs are accepted, and Stretch.None shows
    /// the image at its natural size.
    /// </summary>
    public static System.Windows.Controls.Image GetImageFromURI(string uri)
    {
        Image im = null;

        if (uri != "")
        {
            var ef = new System.Windows.Media.Effects.DropShadowEffect();
            ef.Color = System.Windows.Media.Colors.LightGray;
            ef.Opacity = 0.9;
            ef.ShadowDepth = 2;

            im = new System.Windows.Controls.Image();
            im.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(uri ,UriKind.RelativeOrAbsolute));
            im.Stretch = System.Windows.Media.Stretch.None;
            im.SnapsToDevicePixels = true;
            im.Effect = ef;
        }

        return im;
    }

    /// <summary>
    /// Stretch.Fill scales the image to the given size; a NaN dimension is left unset, so (uri, 32,
    /// NaN) fixes only the width.
    /// </summary>
    public static System.Windows.Controls.Image GetImageFromURI(string uri, double width, double height)
    {
        Image im = null;

        if (uri != "")
        {
            var ef = new System.Windows.Media.Effects.DropShadowEffect();
            ef.Color = System.Windows.Media.Colors.LightGray;
            ef.Opacity = 0.9;
            ef.ShadowDepth = 2;

            im = new System.Windows.Controls.Image();
            im.SnapsToDevicePixels = true;
            im.Source = new System.Windows.Media.Imaging.BitmapImage( new System.Uri(uri ,UriKind.RelativeOrAbsolute));
            im.Effect = ef;
            im.Stretch = System.Windows.Media.Stretch.Fill; 
            if (!double.IsNaN(width))
                im.Width = width;
            if (!double.IsNaN(height))
                im.Height = height;
        }

        return im;
    }
}
