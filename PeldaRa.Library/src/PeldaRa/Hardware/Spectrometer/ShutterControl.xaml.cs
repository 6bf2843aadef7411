/*
 * A user control that lets the user open or close a spectrometer's shutter. Button clicks are
 * routed by each button's Tag, "open" or "close", to Shutter.Position on the spectrometer given to
 * the constructor. Failures are reported through the application's message interface.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PeldaRa.Library;

namespace PeldaRa.Hardware.Spectrometer
{
    /// <summary>
    /// Interaction logic for ShutterControl.xaml
    /// </summary>
    public partial class ShutterControl : UserControl
    {
        public Spectrometer spectrometer = null;

        public ShutterControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stores the spectrometer and tries to open it once. A failure is shown as an error
        /// message naming its ComPortSpec, and the control is still created.
        /// </summary>
        public ShutterControl(Spectrometer spectrometer)
        {
            InitializeComponent();
            this.spectrometer = spectrometer;
            if (spectrometer == null)
                return;
            if (!spectrometer.Open())
            {
                Global.application.UserInterface.AddErrorMessage("Spectrometer("+spectrometer.ComPortSpec +") Open() failed", null, "Shutter-Control");
                return;
            }
        }

        /// <summary>
        /// Calls Open again on every click and returns silently if the spectrometer is missing or
        /// will not open. Any exception from setting the shutter, or a Tag that is not a string, is
        /// caught and shown as an error message.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (spectrometer == null || !spectrometer.Open())
                return;
            Button button = (sender as Button);
            try
            {
                string tag = (string)button.Tag;
                switch (tag)
                {
                    case "open":
                        spectrometer.Shutter.Position = ShutterPosition.Open;
                        break;
                    case "close":
                        spectrometer.Shutter.Position = ShutterPosition.Close;
                        break;
                 }
            }
            catch (Exception exc)
            {
                Global.application.UserInterface.AddMessage(System.Drawing.SystemIcons.Error, exc.Message);
            }
        }

    }
}
