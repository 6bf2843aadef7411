using System.Collections.Generic;
using System.Linq;
using PeldaRa.Hardware.Setup;

namespace PeldaRa.Controls.Selection
{
    /// <summary>
    /// Combo box of the measurement setups (shown by name) for the acquisition settings and the
    /// alignment.
    /// </summary>
    public class SetupSelection : PeldaRa.Controls.General.ComboBox
    {
        private List<Setup> setups = new List<Setup>();

        /// <summary>The setups listed; setting it rebuilds the list and clears the selection.</summary>
        public new List<Setup> Items
        {
            get { return setups; }
            set
            {
                setups = value ?? new List<Setup>();
                base.Items.Clear();
                foreach (Setup setup in setups) base.Items.Add(setup);
            }
        }

        /// <summary>Null when nothing is selected; setting a setup that is not listed clears the selection.</summary>
        public Setup SelectedSetup
        {
            get { return SelectedItem as Setup; }
            set { SelectedItem = value != null && setups.Contains(value) ? value : null; }
        }

        /// <summary>Selects the first setup of that name (none when there is none).</summary>
        public string SelectedSetupByName
        {
            set { SelectedSetup = setups.FirstOrDefault(s => s.Name == value); }
        }
    }
}
