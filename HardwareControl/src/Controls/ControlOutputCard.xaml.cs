/*
 * Builds one ControlOutput row per output of an output card when the control loads, after opening
 * the device and reading it out, and shows the card's serial number. Each row gets its index
 * through Tag, together with references to the device and to this card, which it calls back to
 * refresh all states. The Set names button writes every row's name and type to the device.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BRARARIO.Hardware.PowerBoard;
using BRARARIO.Hardware.PowerBoard.Devices;

namespace HardwareControl.Controls
{
    /// <summary>
    /// Interaction logic for ControlOutputCard.xaml
    /// </summary>
    public partial class ControlOutputCard : UserControl
    {
        #region Constructors
        public ControlOutputCard()
        {
            InitializeComponent();

            Loaded += Control_Loaded;
        }
        #endregion

        #region Properties
        public DeviceOutputCard? Device { get; set; } = null;
        public string ID { get; set; }
        #endregion

        #region Motherclass event-procedures
        private void Control_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= Control_Loaded;

            // If Device is null, opening or readout fails, or an exception is thrown, the stack
            // stays empty or only partly filled, with no message.
            stackMain.Children.Clear();

            try 
            { 
                if (Device != null)
                {
                    if (Device.Open() && Device.Readout())
                    {
                        ctrlSerialnumber.Text = Device.Serialnumber;

                        int index = 0;
                        foreach (Output r in Device.Outputs)
                        {
                            ControlOutput co = new ControlOutput() { Tag = index, device = Device, card = this };
                            stackMain.Children.Add(co);
                            index++;
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        internal void UpdateStates()
        {
            // Pending input is discarded first, and then each row queries its own state in stack
            // order.
            Device.DiscardInBuffer();

            foreach(ControlOutput co in stackMain.Children) co.UpdateState();
        }
        
        #endregion

        #region Event procedures

        private void BtnSetNames_Click(object sender, RoutedEventArgs e)
        {
            // Each row writes both its name and its type, in stack order.
            foreach (ControlOutput co in stackMain.Children) co.SaveName();
        }

        #endregion
    }
}
