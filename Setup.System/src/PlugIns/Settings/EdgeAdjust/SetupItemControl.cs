using System.Windows.Controls;

namespace PeldaRa.PlugIns.Settings.EdgeAdjust
{
    /// <summary>
    /// One row of the setup selection: a check box with the setup's name (or a search word).
    /// </summary>
    public class SetupItemControl : CheckBox
    {
        public SetupItem Item = null;

        public bool IsSelected
        {
            get { return IsChecked == true; }
            set { IsChecked = value; }
        }

        public string Header
        {
            get { return Content as string; }
            set { Content = value; }
        }
    }
}
