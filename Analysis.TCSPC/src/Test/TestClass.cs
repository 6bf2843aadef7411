/*
 * Registers the TCSPC analysis plug-in with the host and supplies its icon. When invoked, it opens
 * a new Control in a floating window.
 */
using Project;
using System;
using System.Windows;
using PeldaRa.Document;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;

namespace Test
{
    public class TestClass : PlugInBaseRegister
    {
        public override System.Windows.Controls.Image GetIcon( RegisteredPlugIn plugin )
        {
            // Only the "TCSPC" name gets an embedded image. Any other name gets null.
            switch (plugin.Name)
            {
                case "TCSPC":
                    return (GetImageFromResource("Analysis.TCSPC.images.manage.png"));
                default:
                    return null;
            }
        }

        public void main()
        {
            // Settings are loaded from XML before the plug-in is registered.
            Project.Global.LoadSettings();
            this.RegisterPlugIn("TCSPC", "Analysis", "TCSPC", "", false, true, this.ShowUI, null, PlugInType.Analysis);            
        }

        /// <summary>
        /// The doc, docWindow and data arguments are unused, because the control reads the active
        /// document itself when it loads. The method always returns true.
        /// </summary>
        public bool ShowUI(Document doc, IDocumentControl docWindow, Object data)
        {
            Project.Control control = new Project.Control();
            Application.UserInterface.OpenControlInFloatingWindow("TCSPC - Statistics", control, null, new Size(1024, 800));
            return true;
        }
    }
}
