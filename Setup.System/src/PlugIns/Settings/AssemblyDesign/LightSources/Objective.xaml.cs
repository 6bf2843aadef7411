/*
 * Shows one laser power value in a group box with a settable header, loaded from a light source's
 * LaserPower entry at a given index.
 */
namespace PeldaRa.PlugIns.Settings.AssemblyDesign.LightSources {
    /// <summary>
    /// Interaction logic for Objective.xaml
    /// </summary>
    public partial class Objective : System.Windows.Controls.UserControl {
        private string title = "#1";

        public Objective() {
            this.InitializeComponent();
        }

        public string Header {
            get { return title; }
            set {
                title = value;
                groupBoxObjective1.Header = value;
            }
        }

        public double Power {
            get { return (double)ctrlPower.Value; }
            set { ctrlPower.Value = value; }
        }

        public void Init(PeldaRa.Hardware.LightSource.LightSource light, int index) {
            try {
                // Any exception while reading the entry is swallowed, and the control keeps the
                // power it showed before.
                Power = light.LaserPower[index];
            } catch(System.Exception) {
            }
        }
    }
}
