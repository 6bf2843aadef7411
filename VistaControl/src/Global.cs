/*
 * Holds process-wide static state for the application shell: main and debug windows, startup
 * arguments, settings, paths, serial port names, postprocessing setups and open document files. It
 * also builds drop-shadowed images from URIs. The static fields are filled when the class is first
 * touched, and several properties forward to the core library's Global so both layers see the same
 * values.
 */
using System;
using System.Collections.Generic;

namespace PeldaRa
{
    public class Global
    {
        public Global()
        {
        }
        /// <summary>
        /// Returns null for an empty string and otherwise a new Image for the URI with a light gray
        /// shadow. Callers should pass "" rather than null for no image, because null passes the
        /// check and reaches the Uri constructor. Stretch None shows the bitmap at its own size,
        /// and pixel snapping keeps its edges sharp.
        /// </summary>
        public static System.Windows.Controls.Image GetImageFromURI(string uri)
        {
            System.Windows.Controls.Image image = null;
            if (uri != "")
            {
                System.Windows.Media.Effects.DropShadowEffect dropShadowEffect = new System.Windows.Media.Effects.DropShadowEffect();
                dropShadowEffect.Color = System.Windows.Media.Colors.LightGray;
                dropShadowEffect.Opacity = 0.9;
                dropShadowEffect.ShadowDepth = 2.0;
                image = new System.Windows.Controls.Image();
                image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(uri, UriKind.RelativeOrAbsolute));
                image.Stretch = System.Windows.Media.Stretch.None;
                image.SnapsToDevicePixels = true;
                image.Effect = dropShadowEffect;
            }
            return image;
        }
        public static MainWindow mainWindow = null;
        public static WindowDebug DebugWindow = null;
        public static List<string> StartupArgs = new List<string>();
        public static Settings Settings = new Settings();
        public static string StartupPath = AppDomain.CurrentDomain.BaseDirectory;
        public static bool Created = true;
        /// <summary>
        /// Port names are read once, at type initialization, and are not refreshed when devices are
        /// attached later.
        /// </summary>
        public static string[] AvailableComPorts = System.IO.Ports.SerialPort.GetPortNames();
        /// <summary>
        /// Loaded during type initialization, so an exception here surfaces as a
        /// TypeInitializationException on the first use of any member of Global.
        /// </summary>
        public static PeldaRa.Library.PlugInSystem.PostprocessingSetups PostprocessingSetups = Library.PlugInSystem.PostprocessingSetups.Load(Library.PlugInSystem.PostprocessingSetups.Filename);
        public static List<PeldaRa.Document.DocumentFile> DocumentFiles = new List<PeldaRa.Document.DocumentFile>();

        // The application's code reads these here; they are the core's (PeldaRa.Library.Global).
        public static PeldaRa.Library.PlugInSystem.IApplication application
        {
            get { return Library.Global.application; }
        }
        public static bool ShowAdvancedControls
        {
            get { return Library.Global.ShowAdvancedControls; }
        }
        public static PeldaRa.ApplicationColorSet ApplicationColors
        {
            get { return Library.Global.ApplicationColors; }
            // The setter writes straight through to the core library, so reads through either
            // class return the same value.
            set { Library.Global.ApplicationColors = value; }
        }
        public static void UserLevelHasChanged()
        {
            Library.Global.UserLevelHasChanged();
        }
    }
}
