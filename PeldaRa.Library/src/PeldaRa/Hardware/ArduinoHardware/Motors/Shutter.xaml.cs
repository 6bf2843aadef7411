/*
 * Open and close buttons for a shutter driven through the motor's parent controller, which must be
 * a MultiControl or an AlignmentControl; any other parent makes the buttons do nothing. A false
 * return from the controller becomes an exception, which is shown as an error message in the
 * application's user interface and not propagated.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Library;

namespace PeldaRa.Hardware.ArduinoHardware.Motors
{
    /// <summary>
    /// Interaction logic for Shutter.xaml
    /// </summary>
    public partial class Shutter : UserControl
    {
        public Motor motor = null;

        public Shutter()
        {
            InitializeComponent();
        }

        public Shutter(Motor motor)
        {
            InitializeComponent();
            this.motor = motor;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (motor == null) return;

            Button btn = sender as Button;
            // Controller
            MultiControl multi = motor.parent as MultiControl;
            AlignmentControl align = motor.parent as AlignmentControl;
            // The as-casts yield null for other types, so both being null means the parent is
            // neither controller type, and the click is ignored.
            if (multi == null && align == null) return;
            try 
            { 
                switch ((string)btn.Tag)
                {
                    case ("open"):
                        if (multi != null)
                        {
                            // Turning false into an exception lets both controller branches share
                            // the one error report in the catch.
                            if (!multi.OpenShutter()) throw new Exception("Error open shutter!");
                            // Set only after a successful open; closing does not reset it here.
                            multi.shutterOpenedFromTools = true;
                        }
                        else
                        {
                            if (!align.OpenShutter()) throw new Exception("Error open shutter!");
                            align.shutterOpenedFromTools = true;
                        }

                        break;

                    case ("close"):
                        if (multi != null)
                        {
                            if (!multi.CloseShutter()) throw new Exception("Error close shutter!");
                        }
                        else
                        {
                            if (!align.CloseShutter()) throw new Exception("Error close shutter!");
                        }
                        break;
                }
            }
            catch (Exception err)
            {
                // Shows err.Message with the system error icon, and the exception is not rethrown.
                Global.application.UserInterface.AddMessage(System.Drawing.SystemIcons.Error, err.Message);
            }
        }
    }
}
