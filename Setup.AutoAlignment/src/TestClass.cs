/*
 * Registers the plug-in's menu entries with the host and opens their windows when a user picks
 * them. main loads the settings first, because the pinhole COM port comes from them. It then
 * always registers "Auto Alignment" and registers "Pinhole" only if the device opens on that port.
 * GetIcon switches on the same names used at registration to give each entry a 32-pixel icon. Each
 * callback builds its control, shows it in a host window and returns true.
 */
using System;
using System.IO.Ports;

using System.Security.Cryptography;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using System.Xaml;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Library.Tools;

namespace Setup.AutoAlignment
{
    public class TestClass : PlugInBaseRegister
    {
        /// <summary>
        /// Definiert die Bilder bzw. Icons des Registrationsmenüs
        /// (wird automatisch aufgerufen)
        /// </summary>
        public override Image GetIcon(RegisteredPlugIn plugin)
        {
            switch (plugin.Name)
            {
                case "Auto Alignment":
                    var img = GetImageFromResource("Setup.AutoAlignment.images.icon.png", Double.NaN, Double.NaN);
                    // The image is loaded without a size and then fixed at 32 by 32 pixels.
                    img.Width = 32; img.Height = 32;
                    return img;
                case "Pinhole":
                    var img2 = GetImageFromResource("Setup.AutoAlignment.images.pinhole.png", Double.NaN, Double.NaN);
                    img2.Width = 32; img2.Height = 32;
                    return img2;
            }
            // Any name not registered above gets no icon.
            return null;
        }
    

        /// <summary>
        /// Methodeneinstiegspunkt beim Initialisieren (wird automatisch aufgerufen)
        /// </summary>
        public void main()
        {
            // This call must come before Open below, or the default port 10 is used instead of the
            // saved one.
            Global.LoadSettings();
            RegisteredPlugIn pi = RegisterPlugIn("Auto Alignment", "Alignment", "panel3", "Auto Alignment", false, true, MethodAutoAlignment, null, PlugInType.Acquisition, false);

            // When Open returns false, the Pinhole entry is never registered, so MethodPinhole
            // cannot be reached in that session.
            if (Global.ThorlabsPinhole.Open(Global.Settings.PinholeComPort))
            {
                RegisteredPlugIn pich = RegisterPlugIn("Pinhole", "Additionals", "panel3", "Pinhole", false, true, MethodPinhole, null, PlugInType.Tools, false);
            }
        }
    

        public bool MethodAutoAlignment(PeldaRa.Document.Document doc, IDocumentControl docWindow, object data)
        {
            // An acquisition window is opened first, because the new alignment control is given
            // that window's AcquisitionControl before it is shown.
            var win = (PeldaRa.Controls.Acquisition.AcquisitionWindow)Application.Acquisition.OpenAcquisitionWindow(true, true);
            var control = new Control();
            control.AcquisitionControl = win.AcquisitionControl;
            Application.UserInterface.OpenControlInWindow("Auto Alignment", control, false, Double.NaN, Double.NaN);

            return true;
        }


        public bool MethodPinhole(PeldaRa.Document.Document doc, IDocumentControl docWindow, object data)
        {
            // Each call creates a new PinholeControl, so picking the menu entry again opens
            // another window.
            var control = new Pinhole.PinholeControl();
            Application.UserInterface.OpenControlInWindow("Pinhole", control, false, Double.NaN, Double.NaN);

            return true;
        }
    }
}
