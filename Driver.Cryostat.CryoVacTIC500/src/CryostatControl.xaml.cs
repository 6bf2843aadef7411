/*
 * Settings panel that Init binds to one cryostat. Its SaveSettings writes the settings of every
 * cryostat the driver holds to the plugin's XML file, replacing the previous list.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Hardware.Cryostat;

namespace Cryostat
{
    /// <summary>
    /// Interaktionslogik für SettingsControl.xaml
    /// </summary>
    public partial class SettingsControl : SettingsUIBase
    {
        #region Member

        internal Cryostat cryostat = null;

        #endregion

        #region Constructor

        public SettingsControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Life time

        public override bool Init(CryostatBase cryostat)
        {
            // The cast throws for a CryostatBase of another driver type; null passes through and
            // leaves the panel unbound.
            this.cryostat = (Cryostat)cryostat;
            if (this.cryostat != null)
            {
            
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
                // Clearing first prevents duplicate entries, because the loop re-adds every
                // device, including ones already saved.
                Global.Settings.Cryostats.Clear();
                foreach (Cryostat cryo in cryostat.driver.Cryostats)
                {
                    Global.Settings.Cryostats.Add(cryo.Settings);
                }
                Global.SaveSettings();
            }
        }
        #endregion

        #region EventHandler

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }

        #endregion
    }
}
