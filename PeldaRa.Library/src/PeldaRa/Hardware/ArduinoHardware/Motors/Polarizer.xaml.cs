/*
 * Control for a polarizer motor that shows its position, moves to a typed or stepped value, homes
 * it, and edits a position offset. After each move, home or button click it calls motor.Disable.
 * The offset is kept per light source when the acquisition window can be activated and the active
 * setup's light source found. Otherwise it falls back to the motor's single Offset, and closing
 * the popup saves the hardware configuration.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Controls.General.Editors;
using PeldaRa.Library;

namespace PeldaRa.Hardware.ArduinoHardware.Motors
{
    /// <summary>
    /// Interaction logic for Polarizer.xaml
    /// </summary>
    public partial class Polarizer : UserControl
    {
        public Motor motor = null;

        public Polarizer()
        {
            InitializeComponent();
        }

        public Polarizer(Motor motor)
        {
            InitializeComponent();
            this.motor = motor;

            // Reads the position only when the controller opens; otherwise ctrlPosition keeps its
            // XAML default.
            if (motor.parent.Open())
            {
                var value = motor.GetPolarizerPosition();
                if (value.HasValue) ctrlPosition.Value = value.Value;
            }
        }

        /// <summary>
        /// The Tag "move" does nothing here, because moves are sent by the value-changed and Return
        /// handlers; whatever the Tag, Disable runs after the switch.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;

            switch ((string)btn.Tag)
            {
                case ("move"):
                    break;

                case ("home"):
                    motor.Home();
                    // Re-reads the position after homing so that the display shows where the motor
                    // ended up.
                    var value = motor.GetPolarizerPosition();
                    if (value.HasValue) ctrlPosition.Value = value.Value;
                    break;
            }

            motor.Disable();
        }

        /// <summary>
        /// Pressing Return in the position box sends its value to the motor and then disables the
        /// motor, like the other move paths.
        /// </summary>
        private void ctrlPosition_OnKeyReturn(object sender, RoutedEventArgs e)
        {
            motor.SetPolarizerPosition(ctrlPosition.Value);
            motor.Disable();
        }

        private void MoveControl_ValueChanged(object sender, DoubleValueChangedEventArgs e)
        {
            // The box is disabled for the move; the move and Disable run synchronously on the UI
            // thread, so it stays blocked until both return.
            ctrlPosition.IsEnabled = false;
            motor.SetPolarizerPosition(e.Value);
            motor.Disable();
            ctrlPosition.IsEnabled = true;
        }

        /// <summary>
        /// Any exception goes to the catch, which then shows the motor's shared Offset instead of
        /// the value for the light source. This includes the explicit one raised when the
        /// acquisition window is not active, or a failed setup or light source lookup.
        /// </summary>
        private void PopupButtonAdvanced_PopupOpening(object sender, ActiproSoftware.Windows.CancelRoutedEventArgs e)
        {
            try
            {
                // Active acquisition
                Global.application.Acquisition.ActivateAcquisitionWindow();
                // Thrown only to jump to the catch and its fallback.
                if (!Global.application.Acquisition.IsAcquisitionWindowActive) throw new Exception();

                // Find active setup and light sourve
                Setup.Setup setup = Setup.Setup.ByName(Global.application.ApplicationSettings.Settings.General.ActiveSetup);
                // The light source's GUID string is the key under which the polarizer offset is
                // read and written.
                LightSource.LightSource src = LightSource.LightSource.ByName(setup.LightSource);

                // get offset
                ctrlSettingsOffset.Value = motor.GetPolarizerOffset(src.GUID.ToString());

            }
            catch (Exception)
            {
                ctrlSettingsOffset.Value = motor.Offset;
            }
        }

        /// <summary>
        /// Mirrors PopupOpening: it writes the edited offset under the active light source's GUID,
        /// or to motor.Offset when that path fails, and in both cases then saves the hardware
        /// configuration.
        /// </summary>
        private void PopupButtonAdvanced_PopupClosed(object sender, RoutedEventArgs e)
        {
            try
            {
                // Active acquisition
                Global.application.Acquisition.ActivateAcquisitionWindow();
                if (!Global.application.Acquisition.IsAcquisitionWindowActive) throw new Exception();

                // Find active setup and light sourve
                Setup.Setup setup = Setup.Setup.ByName(Global.application.ApplicationSettings.Settings.General.ActiveSetup);
                LightSource.LightSource src = LightSource.LightSource.ByName(setup.LightSource);

                // set offset
                motor.SetPolarizerOffset(src.GUID.ToString(), ctrlSettingsOffset.Value);

            }
            catch (Exception)
            {
                motor.Offset = ctrlSettingsOffset.Value;
            }

            Hardware.SaveHardware();
        }
    }
}
