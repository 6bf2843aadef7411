/*
 * Registers the "Multivariant Analysis" analysis plug-in. main first loads the stored settings,
 * then registers ShowUI as the callback that opens a new Project.Control as a document.
 */
using System.Windows.Controls;
using Project;
using PeldaRa.Library.PlugInSystem;

namespace Test
{




    public class TestClass : PlugInBaseRegister
    {

        public override Image GetIcon(RegisteredPlugIn plugin)
        {
            // Only this plug-in's name maps to the embedded image; any other name gets null.
            switch (plugin.Name)
            {
                case "Multivariant Analysis":
                    return this.GetImageFromResource("Project.images.manage.png");
            }
            return null;
        }

        public void main()
        {
            Global.LoadSettings();

            RegisterPlugIn("Multivariant Analysis", "Analysis", "Multivariant", "", false, true, this.ShowUI, null, PlugInType.Analysis);
        }

        public bool ShowUI(PeldaRa.Document.Document doc, IDocumentControl docWindow, object data)
        {
            var ctrl = new Project.Control();

            this.Application.UserInterface.OpenControlAsDocument("Multivariant Analysis", ctrl);

            return true;
        }

    }
}
