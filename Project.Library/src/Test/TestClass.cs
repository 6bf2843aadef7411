/*
 * Registers two plug-ins, Search and Manage Library, with the same group strings, and gives each a
 * callback that opens its control. Icons are picked by matching the plug-in name. main loads the
 * shared settings before registering, so they are in place before either callback can run.
 */
using Project;
using System.Windows.Controls;
using PeldaRa.Document;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;

namespace Test
{
    public class TestClass : PlugInBaseRegister
    {
        public override Image GetIcon(RegisteredPlugIn plugin)
        {
            switch (plugin.Name)
            {
                case "Manage Library":
                    return GetImageFromResource("Project.images.manage.png");
                case "Search":
                    // Only the search icon is forced to 32 by 32. The manage icon keeps whatever
                    // size GetImageFromResource gives it.
                    Image img = GetImageFromResource("Project.images.searchBig.png");
                    img.Width = 32;
                    img.Height = 32;
                    return img;
                default:
                    // if a controller is not matching, return null
                    return null;
            }
        }
        public void main()
        {
            Project.Global.LoadSettings();

            // The names passed here must match the case labels in GetIcon, or that plug-in gets no
            // icon.
            RegisterPlugIn("Search", "Library", "Search", "", false, true, ShowUISearch, null);
            RegisterPlugIn("Manage Library", "Library", "Search", "", false, true, ShowUI, null);
        }

        public bool ShowUI(Document doc, IDocumentControl docWindow, object data)
        {
            Project.ManageLibrary.Control ctrl = new Project.ManageLibrary.Control();
            Application.UserInterface.OpenControlAsDocument("Manage Library", ctrl);

            return true;
        }
        public bool ShowUISearch(Document doc, IDocumentControl docWindow, object data)
        {
            Project.Search.Control ctrl = new Project.Search.Control();
            // Search opens in a floating window of 1000 by 550, while Manage Library opens as a
            // document.
            Application.UserInterface.OpenControlInFloatingWindow("Search in Library", ctrl,null, new System.Windows.Size(1000,550));

            return true;
        }
    }
}
