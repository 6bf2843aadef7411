/*
 * Hosts a service panel that sends commands to a Device, shows the replies in an output list and
 * plots the sensor profile. A BackgroundWorker started by Init polls the device's lastData, draws
 * it on the UI thread and clears it, and the cleared field signals that the next profile may be
 * read. The graph-on button runs a loop on the UI thread that asks for a new spot position
 * whenever lastData has been consumed. Between passes it pumps the dispatcher so that other clicks
 * are still handled.
 */
using ActiproSoftware.Windows.Controls.Charts;
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace SolraLin
{
    /// <summary>
    /// Interaction logic for ServiceControl.xaml
    /// </summary>
    public partial class ServiceControl : UserControl
    {
		/// <summary>
		/// Shared device; ServiceWindow may assign it directly, which bypasses Init and its worker.
		/// </summary>
		public Device lf210 = null;
		bool testModeEnabled = false;
		BackgroundWorker worker = null;
		/// <summary>
		/// Keeps the worker loop running; ServiceWindow clears it on unload to end the worker.
		/// </summary>
		public bool doLoop = false;

		public ServiceControl ()
		{
			InitializeComponent ();
		}

        /// <summary>
        /// Creates the worker only once per control; a later call swaps the device, and the running
        /// loop picks it up because it reads this field on every pass. A null device returns false
        /// and changes nothing.
        /// </summary>
        public bool Init (Device lf210)
        {
			if (lf210 != null)
			{
				this.lf210 = lf210;

				// create a watch thread
				if (worker == null)
				{
					worker = new BackgroundWorker ();
					worker.WorkerSupportsCancellation = true;
					doLoop = true;

                    // only connect the event, if a not existing connection is available
                    worker.DoWork -= Worker_DoWork;
                    worker.DoWork += Worker_DoWork;

                    worker.RunWorkerAsync ();
				}

				return true;
			}
			else
				return false;
		}

        private void Worker_DoWork (object sender, DoWorkEventArgs e)
        {
            // Polls continuously; SetGraphData blocks until the UI thread has drawn the data, and
            // only then is lastData cleared.
            while (doLoop)
            {
                if (lf210.lastData != null)
                {
                    SetGraphData (lf210.lastData);
                    lf210.lastData = null;
                }
            }
        }

        /// <summary>
        /// Add a text line with color in output window
        /// </summary>
        /// <param name="text">text</param>
        /// <param name="color">color</param>
	    public void AddOutputLine (string text, Color color)
		{
			// Null replies from SendCommand are dropped here, so a failed command shows only the
			// echoed input.
			if (text == null)
				return;

			var brush = new SolidColorBrush (color);

			ListBoxItem item = new ListBoxItem { Content = text, Foreground = brush, VerticalContentAlignment = VerticalAlignment.Center };

			int index = ctrlOutput.Items.Add (item);

			// Selecting and scrolling to the new item keeps the latest line visible.
			ctrlOutput.SelectedIndex = index;

			ctrlOutput.ScrollIntoView (item);
		}

		/// <summary>
		/// Adds the data to the graph.
		/// </summary>
		/// <param name="data">The data.</param>
        public void SetGraphData (double[] data)
        {
            // Invoke runs synchronously on the UI thread, so the calling worker waits until the
            // chart has been updated.
            Application.Current.Dispatcher.Invoke (() =>
            {
                GraphDataObject[] items = new GraphDataObject[data.Length];

                for (int i = 0; i < data.Length; i++)
                {
                    items [i] = new GraphDataObject { Index = i, Intensity = data [i] };
                }

                chartLineSeries.ItemsSource = items;

                try
                {
					var loc = Math.SearchMaxPeakPosition (data);

					if (loc != null)
					{
						// use curve fitting 
						var fitData = VistaControl.Math.NumericalMethods.Fit.FitSingleCurve (data, (int)loc.Value.X, new VistaControl.Math.Curves.Gaussian ());

                        // Uses the same mapping as Device.GetSpotPosition but keeps the fraction
                        // and shows three decimals; 64.0 of 128 samples gives 0.000.
                        double index = 131070.0 * (fitData [1] / data.Length) - 65535.0;
						ctrlGraphInfo.Text = index.ToString ("#0.000");
					}
					else
						ctrlGraphInfo.Text = "";

				}
                catch (Exception)
                {
                }
            });
        }

        void btnStatus_Click (object sender, RoutedEventArgs e)
        {
            lf210.ClearBuffer ();
            AddOutputLine ("?", Colors.Green);
            AddOutputLine (lf210.GetStatus (), Colors.Blue);
        }

        void ctrlInput_KeyUp (object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                var command = ctrlInput.Text;

                if (!string.IsNullOrEmpty (command))
                {
                    AddOutputLine (ctrlInput.Text, Colors.Green);
                    AddOutputLine (lf210.SendCommand (command), Colors.Blue);
                    ctrlInput.Text = "";

                    // Drops any further lines the device sent after the first reply.
                    lf210.ClearBuffer ();
                }
            }
        }

        void btnLaser_Click (object sender, RoutedEventArgs e)
        {
            if (sender == btnLaserOn)
            {
                AddOutputLine ("laser on", Colors.Green);
                AddOutputLine (lf210.LaserOn (), Colors.Blue);
            }
            else if (sender == btnLaserOff)
            {
                AddOutputLine ("laser off", Colors.Green);
                AddOutputLine (lf210.LaserOff (), Colors.Blue);
            }
        }

        void btnTest_Click (object sender, RoutedEventArgs e)
		{
			if (sender == btnGraphOn)
			{
				testModeEnabled = true;

				// test mode, loop
				do
				{
                    // A new reading is requested only after the worker has taken the previous
                    // profile, so profiles are not read faster than they are drawn.
                    if (lf210.lastData == null)
                    {
                        lf210.GetSpotPosition ();
                    }

                    // An empty delegate at ContextIdle priority lets the dispatcher handle pending
                    // input and rendering first; this is how a btnGraphOff click reaches this
                    // handler and ends the loop.
                    Dispatcher.Invoke (DispatcherPriority.ContextIdle, new ThreadStart (delegate
                    {

                    }));
                }
                while (testModeEnabled);
			}
			else if (sender == btnGraphOff)
			{
				testModeEnabled = false;
			}
		}

        /// <summary>
        /// Each button applies a fixed percentage: for example, 20 percent gives 819 on the 0 to
        /// 4095 scale and "laser 51" on the wire. The last button sets the full scale directly,
        /// leaving the stored percentages unchanged.
        /// </summary>
        void rbLaserIntensity_Click (object sender, RoutedEventArgs e)
        {
            if (sender == rbLaserIntensity200)
            {
                AddOutputLine ("laser 400", Colors.Green);
                AddOutputLine (lf210.SetLaserIntensityPercent (10), Colors.Blue);
            }
            else if (sender == rbLaserIntensity500)
            {
                AddOutputLine ("laser 800", Colors.Green);
                AddOutputLine (lf210.SetLaserIntensityPercent (20), Colors.Blue);
            }
            else if (sender == rbLaserIntensity1000)
            {
                AddOutputLine ("laser 2000", Colors.Green);
                AddOutputLine (lf210.SetLaserIntensityPercent (50), Colors.Blue);
            }
            else if (sender == rbLaserIntensity2000)
            {
                AddOutputLine ("laser 3000", Colors.Green);
                AddOutputLine (lf210.SetLaserIntensityPercent (75), Colors.Blue);
            }
            else if (sender == rbLaserIntensity4095)
            {
                AddOutputLine ("laser 4095", Colors.Green);
                AddOutputLine (lf210.SetLaserIntensity (4095), Colors.Blue);
            }
        }

        void btnClearOutput_Click (object sender, RoutedEventArgs e)
        {
            ctrlOutput.Items.Clear ();
        }

		void TabControl_SelectionChanged (object sender, SelectionChangedEventArgs e)
		{
		}

        private void CtrlBinningSelection_SelectionChanged (object sender, SelectionChangedEventArgs e)
        {
            var combo = (sender as ComboBox)?.SelectedItem as ComboBoxItem;

            if (combo == null || lf210 == null)
                return;

            // The item text must be a whole number; it takes effect on the next GetSpotPosition
            // call.
            int binning = int.Parse (combo.Content as string);

            lf210.binning = binning;
        }
    }
}
