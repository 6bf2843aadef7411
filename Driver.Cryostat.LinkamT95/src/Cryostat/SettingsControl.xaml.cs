/*
 * Settings panel for one stage, limited to rate and pump speed. Init copies the stage's limits and
 * values into the two inputs. SaveSettings writes both values back, then stores the settings of
 * every stage of the driver, as the main panel does. Exit saves nothing.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Hardware.Cryostat;


namespace Cryostat
{
    public partial class SettingsControl : SettingsUIBase
    {
        internal Cryostat cryostat = null;
        public SettingsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Casting to Cryostat throws for any other stage type; a null stage leaves the inputs
        /// untouched.
        /// </summary>
        public override bool Init(CryostatBase cryostat)
        {
            this.cryostat = (Cryostat)cryostat;
            if (this.cryostat != null)
            {
                ctrlRate.Minimum = this.cryostat.Settings.RateMin;
                ctrlRate.Maximum = this.cryostat.Settings.RateMax;
                ctrlRate.Value = this.cryostat.Settings.Rate;
                ctrlPumpSpeed.Minimum = this.cryostat.Settings.PumpSpeedMin;
                ctrlPumpSpeed.Maximum = this.cryostat.Settings.PumpSpeedMax;
                ctrlPumpSpeed.Value = this.cryostat.Settings.PumpSpeed;
            }
            return true;
        }

        public override void Exit()
        {
        }

        public override void SaveSettings()
        {
            if (cryostat != null)
            {
                cryostat.Settings.Rate = ctrlRate.Value;
                // The global list is cleared and refilled from the driver, so the saved file lists
                // every stage, not just this one.
                cryostat.Settings.PumpSpeed = ctrlPumpSpeed.Value; Global.Settings.Cryostats.Clear();
                foreach (Cryostat c in cryostat.driver.Cryostats)
                {
                    Global.Settings.Cryostats.Add(c.Settings);
                }
                Global.SaveSettings();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
