/*
 * WPF user control that holds one power-board motor alignment device, handed over through Init,
 * and shows that device's name.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Controls.General;
using PeldaRa.Controls.General.Editors;

using BRARARIO.Hardware.PowerBoard.Devices;
using BRARARIO.Hardware.PowerBoard;


namespace PeldaRa.Controls.PowerBoard
{
    /// <summary>
    /// Interaction logic for MotorAlignment.xaml
    /// </summary>
    public partial class MotorAlignment : UserControl
    {
        /// <summary>
        /// Device given to Init; it stays null until Init is called with a non-null motor.
        /// </summary>
        BRARARIO.Hardware.PowerBoard.Devices.MotorAlignment motorX;

        public MotorAlignment()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns false for a null motor and leaves the earlier device in place. Any exception
        /// while showing the name also gives false, but motorX may already hold the new motor by
        /// then.
        /// </summary>
        public bool Init(BRARARIO.Hardware.PowerBoard.Devices.MotorAlignment motor)
        {
            try
            {
                if (motor == null)
                    return false;

                motorX = motor;
                ctrlName.Text = motorX.Name;

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }


        /// <summary>
        /// Shared handler for both position editors; the sender tells which one changed.
        /// </summary>
        private void ctrlPos_ValueChanged(object sender, IntegerValueChangedEventArgs e)
        {
            if (sender == ctrlPos1)
            {
            }
            else if (sender == ctrlPos2)
            {
            }

        }

    }
}
