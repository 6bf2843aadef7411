/*
 * Settings panel that the controller's SettingsControl property builds for one controller. Init
 * stores the cast controller, and SaveSettings rebuilds the global controller list from all
 * controllers of that controller's driver, then writes it to disk. Exit and the button handler
 * take no action.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Hardware.Cryostat;
using PeldaRa.Library;

namespace Cryostat.CryoCon
{
    /// <summary>
    /// Interaction logic for SettingsControl.xaml
    /// </summary>
    public partial class SettingsControl : SettingsUIBase
    {
        internal Cryostat cryostat = null;

        public SettingsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// initalisation
        /// </summary>
        /// <param name="controller"></param>
        /// <returns></returns>
        public override bool Init(CryostatBase cryostat)
        {
            // The cast throws for another CryostatBase type; a null controller makes SaveSettings
            // do nothing.
            this.cryostat = (Cryostat)cryostat;
            if (this.cryostat != null)
            {
            }
            return true;
        }

        /// <summary>
        /// ende
        /// </summary>
        public override void Exit()
        {
        }

        /// <summary>
        /// Speichern
        /// </summary>
        public override void SaveSettings()
        {
            if (cryostat != null)
            {
                // Temperatur etc. für die Controller speichern
                Global.Settings.Cryostats.Clear();
                // The settings objects are added by reference, so the stored list shares them with
                // the live controllers.
                foreach (Cryostat detector in cryostat.driver.Cryostats)
                {
                    Global.Settings.Cryostats.Add(detector.Settings);
                }
                Global.SaveSettings();
            }
        }


        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
