/*
 * WPF code-behind for the WobbleModeSettings user control, whose constructor only loads its
 * XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace PeldaRa.PlugIns.Acquisition.StageControl.Control
{
    /// <summary>
    /// Interaction logic for WobbleModeSettings.xaml
    /// </summary>
    public partial class WobbleModeSettings : UserControl
    {
        #region Contructor & Destructor
        public WobbleModeSettings()
        {
            // Builds the XAML-declared elements, so named child controls can be used only after
            // this call.
            InitializeComponent();    
        }

        #endregion
    }
}
