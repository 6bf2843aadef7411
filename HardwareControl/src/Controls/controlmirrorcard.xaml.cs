/*
 * Opens the assigned mirror card device, reads it out and shows its serial number. It then adds
 * one ControlMirror per entry in Device.Mirrors to the stack panel, passing each one the shared
 * device and its zero-based position through Tag. If Device is null, Open or Readout returns
 * false, or an exception is thrown, the stack is left empty.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace HardwareControl.Controls
{
    public partial class ControlMirrorCard : UserControl
    {
        #region Constructor
        public ControlMirrorCard()
        {
            this.InitializeComponent();
            this.Loaded += MirrorControlV6_Loaded;
        }
        #endregion Constructor

        #region Eigenschaften
        /// <summary>
        /// Must be assigned before the control loads, because it is only read in the Loaded
        /// handler.
        /// </summary>
        public global::BRARARIO.Hardware.PowerBoard.Devices.DeviceMirrorCard Device { get; set; }

        public string ID { get; set; }
        #endregion Eigenschaften

        private void MirrorControlV6_Loaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= MirrorControlV6_Loaded;

            // Cleared first so that the stack holds only the controls created from this readout.
            this.stackMain.Children.Clear();

            try
            {
                // Short-circuiting means Readout runs only after Open returns true, and neither
                // runs when Device is null.
                if (Device != null &&
                    Device.Open(null) == true &&
                    Device.Readout() == true
                    )
                {
                    this.ctrlSerialnumber.Text = Device.Serialnumber;

                    int index = 0;

                    foreach (var mirror in Device.Mirrors)
                    {
                        // Tag carries the mirror's position, which ControlMirror casts back to int
                        // when it loads.
                        var control = new Controls.ControlMirror()
                        {
                            Tag = index,
                            device = Device
                        };
                        this.stackMain.Children.Add(control);

                        index++;
                    }
                }
            }
            catch (Exception)
            {
                // Not available
            }
        }
    }
}
