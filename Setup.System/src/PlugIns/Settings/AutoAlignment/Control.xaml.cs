/*
 * Looks up the power-meter devices when the control loads, then opens the device with one fixed
 * serial number, reads its power once and closes it again.
 */
using System.Windows;
using System.Windows.Controls;

namespace PeldaRa.PlugIns.Settings.AutoAlignment
{
    /// <summary>
    /// Interaction logic for Control.xaml
    /// </summary>
    public partial class Control : UserControl
    {
        public Control()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(Control_Loaded);
        }

        void Control_Loaded(object sender, RoutedEventArgs e)
        {
            PM101U.Driver pmd = new PM101U.Driver();
            var pmList = pmd.SearchDevices();



            // A null result skips the read entirely, and the device is closed only after Open
            // succeeded.
            PM101U.Device dev = pmd.GetDeviceBySerialnumber("M01056434");
            if(dev != null)
            {
                if(dev.Open())
                {
                    var get = dev.GetPower();
                    dev.Close();
                }
            }
        }
    }
}
