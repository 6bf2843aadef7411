/*
 * Displays the sensor temperature read from the detector of the owning SensorControl. Init stores
 * the owner and takes a first reading. Later readings happen only when Update is called.
 */
using System.Windows;
using System.Windows.Controls;

using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;

namespace GalneTec.Ninox.Controls.Sensor
{
    /// <summary>
    /// Interaction logic for TemperatureReading.xaml
    /// </summary>
    public partial class TemperatureReading : UserControl
    {
        internal SensorControl parentControl = null;

        //**************************************************************************************

        public TemperatureReading()
        {
            InitializeComponent();
        }

        //**************************************************************************************

        public void Init(SensorControl parentControl)
        {
            this.parentControl = parentControl;

            Update();
        }

        //**************************************************************************************

        public void Update()
        {
            if (parentControl == null) return;

            // Formats with one decimal place and at least one integer digit: 5 shows as "5.0" and
            // -20.46 as "-20.5".
            ctrlInfo.Text = parentControl.detector.GetCCDTemperature().ToString("#0.0");
        }
    }
}
