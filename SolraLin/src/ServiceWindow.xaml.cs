/*
 * Wraps the service panel in a window. The parameterless constructor starts the panel with a new,
 * unconnected Device and builds a Connect menu from the serial port names present at that moment.
 * The other constructor reuses a supplied device, hides the menu and does not call Init, so no
 * graph worker starts.
 */
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SolraLin
{
    /// <summary>
    /// Interaction logic for ServiceWindow.xaml
    /// </summary>
    public partial class ServiceWindow : Window
    {
 		public ServiceWindow ()
		{
			InitializeComponent ();

            serviceControl.Init (new Device ());

            mnuConnect.Items.Clear ();

            // find all devices
            string[] ports = SerialPort.GetPortNames ();
            foreach (string s in ports)
            {
                MenuItem item = new MenuItem ();
                item.Header = s;
                // Keeps the port name in Tag for the click handler.
                item.Tag = s;

                mnuConnect.Items.Add (item);

                item.Click += new RoutedEventHandler (itemConnect_Click);
            }

            // Ends the worker loop on unload; only this constructor attaches the handler.
            Unloaded += ServiceWindow_Unloaded;
        }

        private void ServiceWindow_Unloaded (object sender, RoutedEventArgs e)
        {
            serviceControl.doLoop = false;
        }

        public ServiceWindow (Device lf210)
		{
			InitializeComponent ();

            menu.Visibility = Visibility.Collapsed;

			serviceControl.lf210 = lf210;
		}

        void itemConnect_Click (object sender, RoutedEventArgs e)
        {
            string portName = (sender as MenuItem).Tag as string;

            if (serviceControl.lf210.OpenPort (portName))
            {
                // A null status means an LF210 gave no reply; if the port fails to open, nothing
                // is written.
                if (serviceControl.lf210.GetStatus () == null)
                    serviceControl.AddOutputLine ("Error GetStatus", Colors.Red);
                else
                    serviceControl.AddOutputLine ("Connected", Colors.Green);
            }
        }

		private void mnuDisconnect_Click (object sender, RoutedEventArgs e)
		{
			serviceControl.lf210.ClosePort ();
			serviceControl.AddOutputLine ("Disconnected", Colors.Green);
		}
	}
}
