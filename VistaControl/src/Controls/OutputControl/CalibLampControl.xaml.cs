/*
 * Drives two power-board outputs as mutually exclusive lamp choices with an off button and a
 * status indicator. The owner assigns the public output fields before the control loads; Loaded
 * then labels the buttons from the outputs and reads their states. Each click switches both
 * outputs off first and then turns on at most the selected one, and the display is re-read from
 * the hardware afterwards.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BRARARIO.Hardware.PowerBoard;
using BRARARIO.Hardware.PowerBoard.Devices;

namespace PeldaRa.Controls.OutputControl
{
    public partial class CalibLampControl : UserControl
    {
        /// <summary>
        /// Assigned by the owner; not used inside this control.
        /// </summary>
        public DeviceOutputCard devCard;
        public Output button1Output;
        public Output button2Output;

        public CalibLampControl()
        {
            InitializeComponent();
            this.Loaded += CalibLampControl_Loaded;
        }

        private void CalibLampControl_Loaded(object sender, RoutedEventArgs e)
        {           
            if (button1Output != null) button1.Content = button1Output.GetName();
            if (button2Output != null) button2.Content = button2Output.GetName();
            UpdateState();
        }

        private void UpdateState()
        {
            // Both outputs must be set, otherwise the buttons and indicator keep their current
            // look.
            if (button1Output == null || button2Output == null) return;
            eOutputState state1 = button1Output.GetState();
            eOutputState state2 = button2Output.GetState();
            
            // Output 1 wins: button 2 is checked only when output 1 is off and output 2 is on;
            // neither branch unchecks the other button.
            if (state1 == eOutputState.On) button1.IsChecked = true;
            else if (state2 == eOutputState.On) button2.IsChecked = true;
            else
            {
                button1.IsChecked = false;
                button2.IsChecked = false;
            }

            // Lime shows that either lamp button is checked, transparent that none is.
            ctrlStatus.Fill = (button1.IsChecked == true || button2.IsChecked == true) ? Brushes.Lime : Brushes.Transparent;
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender == button1)
                {
                    // Both outputs go off before the selected one goes on, so both are never on at
                    // once.
                    if (button1Output != null) button1Output.SetState(eOutputState.Off);
                    if (button2Output != null) button2Output.SetState(eOutputState.Off);
                    if (button1Output != null) button1Output.SetState(eOutputState.On);
                }
                else if (sender == button2)
                {
                    if (button1Output != null) button1Output.SetState(eOutputState.Off);
                    if (button2Output != null) button2Output.SetState(eOutputState.Off);
                    if (button2Output != null) button2Output.SetState(eOutputState.On);
                }
                else if (sender == btnOff)
                {
                    if (button1Output != null) button1Output.SetState(eOutputState.Off);
                    if (button2Output != null) button2Output.SetState(eOutputState.Off);
                }
                // If any SetState throws, this refresh is skipped and the error is swallowed, so
                // the buttons may not match the hardware.
                UpdateState();
            }
            catch (Exception)
            {
            }
        }
    }
}
