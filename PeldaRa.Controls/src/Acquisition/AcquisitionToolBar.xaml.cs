/*
 * Sets up a toolbar that exposes its settings popup button to callers, takes the shared toolbar
 * style when the application defines it and, outside the designer, fills the detector selector
 * with the hardware's connected detectors.
 */
using System.Windows;
using System.Windows.Controls;


namespace PeldaRa.Controls.Acquisition
{
    /// <summary>
    /// Interaction logic for AcquisitionToolBar.xaml
    /// </summary>
    public partial class AcquisitionToolBar : ToolBar
    {
        public ActiproSoftware.Windows.Controls.PopupButton SettingsControl { get { return settings; } }
        //--------------------------------------------------
        public AcquisitionToolBar()
        {
            this.InitializeComponent();

            // TryFindResource yields null for a missing key, so the default style then stays.
            var style = System.Windows.Application.Current.TryFindResource(ActiproSoftware.Windows.Themes.SharedResourceKeys.ToolBarStyleKey) as Style;
            if (style != null) this.Style = style;

            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))//is not in design mode
            {
                detectorSelection.Items = PeldaRa.Library.Global.application.Hardware.GetConnectedDetectors();             
            }
        }
    }
}
