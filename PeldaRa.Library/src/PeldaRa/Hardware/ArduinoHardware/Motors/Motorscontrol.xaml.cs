/*
 * WPF user control whose constructor builds its content from the XAML markup; the Init overloads
 * and Exit do nothing more than that.
 */
using System.Windows.Controls;

namespace PeldaRa.Hardware.ArduinoHardware.Motors
{
    /// <summary>
    /// Interaction logic for SettingsControl.xaml
    /// </summary>
    public partial class SettingsControl : UserControl
    {
        public SettingsControl()
        {
            InitializeComponent();
        }

        #region PUBLIC FUNCTIONS

        public bool Init()
        {
            return true;
        }

        /// <summary>
        /// Returns true without reading the motor argument.
        /// </summary>
        public bool Init(Motor motor)
        {
            return true;
        }

        public void Exit()
        {
        }
        #endregion
    }
}
