// Stand-in for the Actipro docking layout serializer: saves and restores which tool window each container shows.
using System.Linq;
using System.Xml.Linq;

namespace ActiproSoftware.Windows.Controls.Docking.Serialization
{
    public class DockSiteLayoutSerializer
    {
        /// <summary>
        /// Stores only tool window names and selection, not docking positions as Actipro's
        /// serializer does.
        /// </summary>
        public void SaveToFile(string path, DockSite dockSite)
        {
            new XElement("DockSite", dockSite.ToolWindows.Where(w => w.Name != "")
                .Select(w => new XElement("ToolWindow", new XAttribute("Name", w.Name), new XAttribute("IsSelected", w.IsSelected)))).Save(path);
        }

        public void LoadFromFile(string path, DockSite dockSite)
        {
            var windows = dockSite.ToolWindows;
            foreach (var saved in XElement.Load(path).Elements("ToolWindow").Where(e => (bool)e.Attribute("IsSelected")))
                windows.FirstOrDefault(w => w.Name == (string)saved.Attribute("Name"))?.Activate(false);
        }
    }
}
