/*
 * Opens a shutter card, passing the Tag string to Open, and builds one ControlShutter row per
 * shutter, giving each its index, the device and this card. Unlike the output card, it has no
 * separate readout step. Rows call UpdatePositions after a click, which discards pending input and
 * then refreshes every row.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BRARARIO.Hardware.PowerBoard;
using BRARARIO.Hardware.PowerBoard.Devices;

namespace HardwareControl.Controls
{
    /// <summary>
    /// Interaction logic for ControlShutterCard.xaml
    /// </summary>
    public partial class ControlShutterCard : UserControl
    {
        #region Constructors
        public ControlShutterCard()
        {
            InitializeComponent();

            Loaded += Control_Loaded;
        }
        #endregion

        #region Properties
        public DeviceShutterCard? Device { get; set; } = null;
        public string ID { get; set; }
        #endregion

        #region Motherclass event-procedures
        private void Control_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= Control_Loaded;

            // Clearing first removes any earlier rows; any failure below leaves the stack empty or
            // only partly filled, with no message.
            stackMain.Children.Clear();

            try
            {
                if (Device != null)
                {
                    // Tag as string yields null when Tag is unset or not a string, and Open then
                    // receives that null.
                    if (Device.Open(Tag as string))
                    {
                        ctrlSerialnumber.Text = Device.Serialnumber;

                        int index = 0;
                        foreach (Shutter s in Device.Shutters)
                        {
                            ControlShutter cs = new ControlShutter() { Tag = index, device = Device, card = this };
                            stackMain.Children.Add(cs);
                            index++;
                        }
                    }
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Called by any row after a click, so every shutter's position is read again, not just the
        /// one that moved.
        /// </summary>
        internal void UpdatePositions()
        {
            Device.DiscardInBuffer();

            foreach (ControlShutter cs in stackMain.Children) cs.UpdatePosition();
        }
        #endregion
    }
}
