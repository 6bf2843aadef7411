/*
 * Selects full-sensor binning. Init fills two combo boxes with the camera's allowed horizontal and
 * vertical binning factors, selects the stored ones, and mirrors the stored mode in the radio.
 * Changing either box writes that factor back to FullSensorBinX or FullSensorBinY and refreshes
 * the label that shows the binned image size. Checking the radio records FullSensorBinned and
 * raises OnSelected. RegionsControl then copies these factors into the active binning.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Library.Tools;

namespace DetectorSYSALIO.Controls.ROI
{
	public partial class FullSensorBinned : UserControl
	{
        public event RoutedEventHandler OnSelected;
		
        internal SettingsControl parentControl = null;
        internal Size chipSize = new Size();

        public bool IsSelected
		{
			get { return (bool)this.ctrlRadio.IsChecked; }
			set { this.ctrlRadio.IsChecked = value; }
		}

		public FullSensorBinned()
		{
			this.InitializeComponent();
		}

        public void Init()
        {
            // The handlers are detached while the lists are rebuilt, because clearing items and
            // setting SelectedIndex raise SelectionChanged and would write back into the settings.
            // They are reattached at the end of Init.
            this.ctrlBinWidth.SelectionChanged -= new SelectionChangedEventHandler(CtrlBin_SelectionChanged);
            this.ctrlBinHeight.SelectionChanged -= new SelectionChangedEventHandler(CtrlBin_SelectionChanged);
            this.IsSelected = false;
            this.chipSize = new Size((int)parentControl.detector.Size.Width, (int)parentControl.detector.Size.Height);
            this.ctrlBinWidth.Items.Clear();
            foreach (ushort x in parentControl.detector.camDescription.binning_horz_vec)
            {
                // Tag holds the factor as an int, so the handler can cast it straight back.
                this.ctrlBinWidth.Items.Add(new ComboBoxItem() { Content = x.ToString(), Tag = (int)x });
            }
            // The index is the position of the stored factor in the camera's list, which the items
            // follow.
            this.ctrlBinWidth.SelectedIndex = parentControl.detector.camDescription.binning_horz_vec.IndexOf((ushort)parentControl.detector.Settings.ROI.FullSensorBinX);

            this.ctrlBinHeight.Items.Clear();
            foreach (ushort x in parentControl.detector.camDescription.binning_vert_vec)
            {
                this.ctrlBinHeight.Items.Add(new ComboBoxItem() { Content = x.ToString(), Tag = (int)x });
            }
            // If the stored factor is not in the list, IndexOf returns -1 and the box shows no
            // selection.
            this.ctrlBinHeight.SelectedIndex = parentControl.detector.camDescription.binning_vert_vec.IndexOf((ushort)parentControl.detector.Settings.ROI.FullSensorBinY);
            Update();
            if (parentControl.detector.Settings.ROI.Mode == RegionOfInterestMode.FullSensorBinned)
            {
                this.IsSelected = true;
            }
            else
                this.IsSelected = false;
            this.ctrlBinWidth.SelectionChanged += new SelectionChangedEventHandler(CtrlBin_SelectionChanged);
            this.ctrlBinHeight.SelectionChanged += new SelectionChangedEventHandler(CtrlBin_SelectionChanged);
        }

        void CtrlBin_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender == ctrlBinWidth)
            {
                // Only the box that raised the event is written. The other factor keeps its stored
                // value.
                parentControl.detector.Settings.ROI.FullSensorBinX = (int)((ComboBoxItem)ctrlBinWidth.SelectedItem).Tag;
            }
            else if (sender == ctrlBinHeight)
            {
                parentControl.detector.Settings.ROI.FullSensorBinY = (int)((ComboBoxItem)ctrlBinHeight.SelectedItem).Tag;
            }
            Update();
        }

        public void Update()
        {
            if (parentControl == null)
                return;
            // A width of 2048 with factor 2 shows 1024. A factor that does not divide evenly gives
            // a fractional size, because chipSize holds doubles.
            ctrlLabel.Text = String.Format("Full Sensor, Binned ({0} x {1})", (chipSize.Width / parentControl.detector.Settings.ROI.FullSensorBinX), (chipSize.Height / parentControl.detector.Settings.ROI.FullSensorBinY));
        }

        void radio_Checked(object sender, RoutedEventArgs e)
        {
            this.parentControl.detector.Settings.ROI.Mode = RegionOfInterestMode.FullSensorBinned;

            if (this.OnSelected != null) this.OnSelected(this, null);
        }
	}
}
