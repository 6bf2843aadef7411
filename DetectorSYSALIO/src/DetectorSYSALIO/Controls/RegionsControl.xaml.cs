/*
 * Hosts the four ROI selectors and turns the chosen mode into concrete sensor bounds and binning.
 * When loaded, it finds its SettingsControl, hands it to each selector and initialises them. Each
 * selector's OnSelected then comes back to radio_Checked. That method writes Left, Right, Top,
 * Bottom and both binning factors for the chosen mode, then calls SetImage with the full sensor
 * size. Custom mode keeps whatever bounds are already stored.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Library.Tools;

namespace DetectorSYSALIO.Controls
{
	public partial class RegionsControl : UserControl
	{
		internal SettingsControl parentControl = null;

		public bool IsSelected
		{
			get { return this.radioButtonGourp.GetActiveChild(typeof(RadioButton)) != null; }
		}

		public RegionsControl()
		{
			this.InitializeComponent();
			this.Loaded += new RoutedEventHandler(Control_Loaded);
		}

		public void Init()
		{
            // Detaching first keeps repeated Init calls from stacking duplicate handlers. It also
            // means any OnSelected raised during the selectors' Init reaches no handler here, so
            // stored bounds are not rewritten at load.
            fullSensor.OnSelected -= new RoutedEventHandler(radio_Checked);
            fullSensorBinned.OnSelected -= new RoutedEventHandler(radio_Checked);
            rowsBinned.OnSelected -= new RoutedEventHandler(radio_Checked);
            customRegion.OnSelected -= new RoutedEventHandler(radio_Checked);

            // Each selector needs parentControl before its Init, which reads the detector through
            // it.
            this.fullSensor.parentControl = this.parentControl;
			this.fullSensor.Init();

            this.fullSensorBinned.parentControl = this.parentControl;
            this.fullSensorBinned.Init();

            this.rowsBinned.parentControl = this.parentControl;
            this.rowsBinned.Init();

            this.customRegion.parentControl = this.parentControl;
            this.customRegion.Init();

            fullSensor.OnSelected += new RoutedEventHandler(radio_Checked);
            fullSensorBinned.OnSelected += new RoutedEventHandler(radio_Checked);
            rowsBinned.OnSelected += new RoutedEventHandler(radio_Checked);
            customRegion.OnSelected += new RoutedEventHandler(radio_Checked);
        }

		void Control_Loaded(object sender, RoutedEventArgs e)
		{
            // Init relies on the SettingsControl found here.
            this.parentControl = Visuals.SearchUIElement<SettingsControl>(this);
			this.Init();
		}

        void radio_Checked(object sender, RoutedEventArgs e)
        {
            if (sender == fullSensor)
            {
                //--- set params ---
                this.parentControl.detector.Settings.ROI.Left = 1;
                // Full sensor spans 1 to the sensor size on both axes with no binning. A 2048 x
                // 1024 sensor gives Right 2048 and Bottom 1024.
                this.parentControl.detector.Settings.ROI.Right = (int)parentControl.detector.Size.Width;
                this.parentControl.detector.Settings.ROI.Top = 1;
                this.parentControl.detector.Settings.ROI.Bottom = (int)parentControl.detector.Size.Height;
                this.parentControl.detector.Settings.ROI.BinningX = 1;
                this.parentControl.detector.Settings.ROI.BinningY = 1;
            }
            else if (sender == fullSensorBinned)
            {
                //--- set params ---
                this.parentControl.detector.Settings.ROI.Left = 1;
                this.parentControl.detector.Settings.ROI.Right = (int)parentControl.detector.Size.Width;
                this.parentControl.detector.Settings.ROI.Top = 1;
                this.parentControl.detector.Settings.ROI.Bottom = (int)parentControl.detector.Size.Height;
                // The binning comes from the factors chosen in the FullSensorBinned combo boxes.
                this.parentControl.detector.Settings.ROI.BinningX = this.parentControl.detector.Settings.ROI.FullSensorBinX;
                this.parentControl.detector.Settings.ROI.BinningY = this.parentControl.detector.Settings.ROI.FullSensorBinY;
            }
            else if (sender == rowsBinned)
            {
                //--- set params ---
                this.parentControl.detector.Settings.ROI.Left = 1;
                this.parentControl.detector.Settings.ROI.Right = (int)parentControl.detector.Size.Width;
                // The band is centred on half the sensor height, with half the band height on each
                // side, and integer division drops odd halves. A height of 2048 with a band of 101
                // gives d2 1024, d1 974 and d3 1074.
                int d2 = (int)(parentControl.detector.Size.Height / 2);
                int d1 = d2 - this.parentControl.detector.Settings.ROI.RowsBinnedCenterHeight / 2;
                int d3 = d2 + this.parentControl.detector.Settings.ROI.RowsBinnedCenterHeight / 2;
                this.parentControl.detector.Settings.ROI.Top = d1;
                this.parentControl.detector.Settings.ROI.Bottom = d3;
                this.parentControl.detector.Settings.ROI.BinningX = 1;
                this.parentControl.detector.Settings.ROI.BinningY = 1;
            }
            else if (sender == customRegion)
            {
            }
            // The image size passed here is the full sensor in every mode.
            this.parentControl.detector.SetImage((int)parentControl.detector.Size.Width, (int)parentControl.detector.Size.Height);
        }
    }
}
