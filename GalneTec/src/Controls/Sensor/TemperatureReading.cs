/*
 * Shows the device's CCD temperature as text, read afresh on each Update through the parent
 * SensorControl's detector; Update does nothing until Init has supplied the parent.
 */
using GalneTec.Raptor.Classes;
using System.Windows;

namespace GalneTec.Controls.Sensor
{
    public partial class TemperatureReading : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
    {
        internal SensorControl parentControl = null;

        public TemperatureReading() => this.InitializeComponent();

        public void Init(SensorControl parentControl)
        {
            this.parentControl = parentControl;
            this.Update();
        }

        public void Update()
        {
            if (this.parentControl == null)
                return;
            // Format "#0.0" always gives one decimal, for example -20.04 becomes "-20.0" and 5
            // becomes "5.0".
            this.ctrlInfo.Text = this.parentControl.detector.device.GetCCDTemperature().ToString("#0.0");
        }
    }
}
