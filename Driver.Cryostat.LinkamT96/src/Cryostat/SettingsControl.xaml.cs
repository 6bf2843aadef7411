/*
 * Edits the rate and pump speed of one cryostat. Init loads the stored values and limits into the
 * two controls, and SaveSettings writes them back and persists the settings of every cryostat on
 * the driver. Exit saves nothing.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Library;
using PeldaRa.Hardware.Cryostat;

namespace Cryostat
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
        
        public override bool Init(CryostatBase cryostat) 
        {
            // A null argument leaves the controls at their defaults; an argument of another type
            // throws on this cast.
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
                // Only rate and pump speed are written; the other settings of this cryostat keep
                // their stored values.
                cryostat.Settings.Rate = ctrlRate.Value;
                cryostat.Settings.PumpSpeed = ctrlPumpSpeed.Value;

                // Rebuilt from all of the driver's cryostats so the persisted list matches the
                // driver.
                Global.Settings.Cryostats.Clear();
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
