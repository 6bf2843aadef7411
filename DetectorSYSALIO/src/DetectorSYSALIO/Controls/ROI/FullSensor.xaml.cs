/*
 * Selects the whole-sensor ROI mode. Init syncs the radio with the stored mode and labels it with
 * the sensor size. Checking the radio records FullSensor and raises OnSelected, so RegionsControl
 * can write the actual bounds. parentControl must be set before Init.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Library.Tools;

namespace DetectorSYSALIO.Controls.ROI
{
	public partial class FullSensor : UserControl
	{
        public event RoutedEventHandler OnSelected;

        internal SettingsControl parentControl = null;
        internal Size chipSize = new Size();

        public bool IsSelected
		{
			get { return (bool)this.ctrlRadio.IsChecked; }
			set { this.ctrlRadio.IsChecked = value; }
		}

		public FullSensor()
		{
			this.InitializeComponent();
		}

        public void Init()
        {
            this.IsSelected = false;
            this.chipSize = new Size((int)parentControl.detector.Size.Width, (int)parentControl.detector.Size.Height);
            if (parentControl.detector.Settings.ROI.Mode == RegionOfInterestMode.FullSensor)
            {
                this.IsSelected = true;
            }
            else
                this.IsSelected = false;
            Update();
        }

        public void Update()
        {
            if (parentControl == null)
                return;
            // The size is truncated to integers, so a 2048.0 x 2048.0 sensor shows as "Full Sensor
            // (2048 x 2048)".
            ctrlLabel.Text = String.Format("Full Sensor ({0} x {1})", (int)parentControl.detector.Size.Width, (int)parentControl.detector.Size.Height);
        }

        void ctrlRadio_Checked(object sender, RoutedEventArgs e)
        {
            this.parentControl.detector.Settings.ROI.Mode = RegionOfInterestMode.FullSensor;

            if (this.OnSelected != null) this.OnSelected(this, null);
        }
	}
}
