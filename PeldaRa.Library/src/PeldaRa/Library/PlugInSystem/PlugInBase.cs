/*
 * Base classes for WPF plug-in controls and their export variant. A PlugInBase hooks the main
 * window's Closing event at construction when the application object is a Window, and forwards it
 * to the overridable Closing method. Most other members are overridable defaults: an empty
 * identifier, no document control, no settings string, and a settings setter that accepts
 * anything. Two helpers build Image elements from an embedded PNG or from a URI.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using PeldaRa.Document;

namespace PeldaRa.Library.PlugInSystem
{
    public class PlugInBase : UserControl
    {
        public IApplication Application { get { return Global.application; } }

        string name = "";
        double initialWidth = 0;
        double initialHeight = 0;
        public object ParentControl = null;
        public PlugInBaseSettings BaseSettings = new PlugInBaseSettings();

        /// <summary>
        /// If Application is not a Window, no handler is attached and Closing is never called for
        /// this instance.
        /// </summary>
        public PlugInBase()
        {
            Window wnd = Application as Window;
            if (wnd != null)
                wnd.Closing += wnd_Closing;
        }
        /// <summary>
        /// Detaches itself after running, so Closing runs at most once per instance even if the
        /// close is cancelled and tried again.
        /// </summary>
        void wnd_Closing(object sender, CancelEventArgs e)
        {
            Closing();

            Window wnd = Application as Window;
            if (wnd != null)
                wnd.Closing -= wnd_Closing;
        }
        public virtual void Closing()
        {
        }

        public virtual bool IsActivated
        {
            get;
            set;
        }
        public virtual string Identifier
        {
            get
            {
                return name;
            }
        }
        public double InitialWidth
        {
            get { return initialWidth; }
            set { initialWidth = value; }
        }
        public double InitialHeight
        {
            get { return initialHeight; }
            set { initialHeight = value; }
        }
        public virtual object DocumentControl
        {
            get { return null; }
        }

        public virtual string GetSettingsString()
        {
            return null;
        }
        public virtual bool SetSettingsFromString(string settings)
        {
            return true;
        }


        public Image GetImageFromResource(string name)
        {
            try
            {
                Image img = null;

                // GetCallingAssembly resolves to the assembly whose code called this method, so a
                // plug-in passes the full manifest name of a PNG embedded in its own assembly; a
                // missing resource gives a null stream and a null result, and any decoding
                // exception also yields null.
                Assembly assem = Assembly.GetCallingAssembly();
                string[] resNames = assem.GetManifestResourceNames();
                Stream pngStream = assem.GetManifestResourceStream(name);

                if (pngStream != null)
                {
                    // Only the first frame of the PNG is used.
                    PngBitmapDecoder decoder = new PngBitmapDecoder(pngStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                    ImageSource source = decoder.Frames[0];

                    img = new Image();
                    img.Source = source;
                }
                return img;
            }
            catch (Exception)
            {
                return null;
            }
        }
        public Image GetImageFromURI(string uri)
        {
            Image img = null;
            // An empty string yields null; any other string is parsed as a relative or absolute
            // URI, and the image gets a light grey drop shadow and Stretch.None, so it shows at
            // the bitmap's natural size.
            if (uri != "")
            {
                DropShadowEffect de = new DropShadowEffect();
                de.Color = Colors.LightGray;
                de.Opacity = 0.9;
                de.ShadowDepth = 2.0;

                img = new Image();
                img.SnapsToDevicePixels = true;
                img.Source = new BitmapImage(new Uri(uri, UriKind.RelativeOrAbsolute));
                img.Effect = de;
                img.Stretch = Stretch.None;
            }
            return img;
        }
    }

    /// <summary>
    /// By default Init accepts any document, Export reports failure with false and Exit reports
    /// success.
    /// </summary>
    public class PlugInBaseExportControl : PlugInBase
    {
        public virtual bool Init(DocumentFile docFile)
        {
            return true;
        }
        public virtual bool Exit()
        {
            return true;
        }
        public virtual bool Export(string filename)
        {
            return false;
        }

        public event VoidDelegate OnExtensionIsChanged;
        /// <summary>
        /// Raises OnExtensionIsChanged only when a handler is attached, so with no subscribers the
        /// call does nothing.
        /// </summary>
        public virtual void ExtensionIsChanged()
        {
            if (OnExtensionIsChanged != null)
                OnExtensionIsChanged();
        }
    }

    public class PlugInBaseSettings
    {
        public Point WindowStartupPosition = new Point(-1, -1);
        public Size WindowSize = new Size(640, 480);
    }
}
