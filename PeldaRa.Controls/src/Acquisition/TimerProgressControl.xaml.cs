/*
 * Animates an exposure progress gauge from a DispatcherTimer. Start records the exposure and total
 * durations, resets both ranges and attaches the tick handler. Each tick grows the coloured range
 * through the exposure and the red range through any remaining delay, then stops everything once
 * the total time has passed. Stop detaches the handler, clears the label and hides both ranges.
 */
using System;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PeldaRa.Controls.Acquisition
{
    /// <summary>
    /// Interaction logic for TimerProgressControl.xaml
    /// </summary>
    public partial class TimerProgressControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// A DispatcherTimer ticks on the UI thread, so the handler can update the gauge and label
        /// directly.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer _timer = new System.Windows.Threading.DispatcherTimer();
        private DateTime _startTime;
        private DateTime _endTime;
        private double completeTime = 0;
        private double delayTime = 0;
        private double exposureTime = 0;
        private System.Windows.Media.Color shapeColor = System.Windows.Media.Colors.Lime;
        //------------------------------------
        public TimerProgressControl()
        {
            this.InitializeComponent();
            label.Content = "";
        }

        private void _timer_Tick(object sender, EventArgs e)
        {
            double progressTime = DateTime.Now.Subtract(_startTime).TotalMilliseconds;
            // The seconds count appears only for runs of at least 2000 ms and is rounded to whole
            // seconds, so 1499 ms shows "1 sec".
            if(completeTime >= 2000) label.Content = (progressTime/1000.0).ToString("#0")+" sec";
            //------------------
            if (completeTime >= 500)
            {
                if (progressTime <= exposureTime)
                {
                    rangeGreen.EndValue = progressTime;
                }
                else
                if (delayTime > 0)
                {
                    // Past the exposure, red runs from the end of green to now: Start(1000, 1500)
                    // fills green over 0–1000, then red over 1000–1500.
                    rangeRed.StartValue = exposureTime;
                    rangeRed.EndValue = progressTime;
                }
            }
            else
            {
                rangeGreen.EndValue = completeTime - 1;
            }

            // Ends on the first tick after the end time, and Stop also clears the label.
            if (DateTime.Now > _endTime) Stop();

        }

        /// <summary>
        /// Estimated exposure time , ms
        /// </summary>
        public double EstimatedTime { get; set; }

        /// <summary>
        /// Gets or sets progress bar color
        /// Acquisition - Lime
        /// Focus - Blue
        /// </summary>
        public System.Windows.Media.Color ShapeColor
        {
            set { shapeColor = value; rangeGreen.Background = new SolidColorBrush(value); }
            get { return shapeColor; }
        }

        /// <summary>
        /// True when acquisition is active
        /// </summary>
        public bool IsRunning
        {
            get
            {
                if(_timer != null && _timer.IsEnabled) return true;
                else                                    return false;
            }
        }

        /// <summary>
        /// Starts progress animation
        /// </summary>
        /// <param name="exposureTime">Exposure time, ms</param>
        /// <param name="completeTime">Complete time,ms </param>
        public void Start(double exposureTime,double completeTime = 0)
        {
            // Stopping first detaches any earlier tick handler, so repeated Start calls never
            // attach it twice. Exposures under 20 ms then leave the control stopped and hidden.
            Stop();
            if(exposureTime < 20) return;

            this.exposureTime = exposureTime;
            // A completeTime below the exposure is raised to it, so delayTime is never negative
            // and red grows only when a longer total was given.
            this.completeTime = Math.Max(completeTime, exposureTime);
            this.delayTime = this.completeTime - exposureTime;
            gaugeRange.Maximum = this.completeTime;

            rangeGreen.Visibility = Visibility.Visible;
            rangeGreen.StartValue = 0;
            rangeGreen.EndValue = 0;

            rangeRed.Visibility = Visibility.Visible;
            rangeRed.StartValue = 0;
            rangeRed.EndValue = 0;
            _startTime = DateTime.Now;
            _endTime   = _startTime.AddMilliseconds(this.completeTime);
            _timer.Tick += new EventHandler(_timer_Tick);
            _timer.Interval = new TimeSpan(0, 0, 0, 0, 10);
            _timer.Start();
        }

        /// <summary>
        /// Stops progress animation
        /// </summary>
        public void Stop()
        {
            _timer.Stop();
            _timer.Tick -= _timer_Tick;
            label.Content = "";
            rangeGreen.Visibility = Visibility.Hidden;
            rangeRed.Visibility = Visibility.Hidden;
        }
    }
}
