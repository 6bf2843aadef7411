/*
 * Shows the detector's stored region-of-interest values and lets the user change them in a modal
 * dialog, which makes this the custom ROI selector. The owning RegionsControl must set
 * parentControl before calling Init, because Init reads the detector through it with no null
 * check. Init and the edit button both call Update to refresh the six labels. Checking the radio
 * records Custom as the mode and raises OnSelected.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Library.Tools;

namespace DetectorSYSALIO.Controls.ROI
{
	public partial class CustomRegion : UserControl
	{
        public event RoutedEventHandler OnSelected;
		
        /// <summary>
        /// Set by RegionsControl before Init. Update returns early while it is null.
        /// </summary>
        internal SettingsControl parentControl = null;
        internal Size chipSize = new Size();

        public IApplication Application
        {
            get { return Global.application; }
        }

        public bool IsSelected
		{
			get { return (bool)this.ctrlRadio.IsChecked; }
			set { this.ctrlRadio.IsChecked = value; }
		}

		public CustomRegion()
		{
			this.InitializeComponent();
		}

        public void Init()
        {
            this.IsSelected = false;
            // The sensor size is truncated to whole pixels before it is stored.
            this.chipSize = new Size((int)parentControl.detector.Size.Width, (int)parentControl.detector.Size.Height);
            Update();
            // The radio mirrors the stored mode, so reopening the panel shows the earlier choice.
            if (parentControl.detector.Settings.ROI.Mode == RegionOfInterestMode.Custom)
            {
                this.IsSelected = true;
            }
            else
                this.IsSelected = false;
        }

        public void Update()
        {
            if (parentControl == null)
                return;
            this.CtrlROI.labelX.Text = parentControl.detector.Settings.ROI.Left.ToString();
            this.CtrlROI.labelW.Text = parentControl.detector.Settings.ROI.GetWidth().ToString();
            this.CtrlROI.labelY.Text = parentControl.detector.Settings.ROI.Top.ToString();
            this.CtrlROI.labelH.Text = parentControl.detector.Settings.ROI.GetHeight().ToString();
            this.CtrlROI.labelBinX.Text = parentControl.detector.Settings.ROI.BinningX.ToString();
            this.CtrlROI.labelBinY.Text = parentControl.detector.Settings.ROI.BinningY.ToString();
        }

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			if (sender == this.buttonEdit)
			{
				DetectorSYSALIO.Windows.WindowRoiSelection dlg = new DetectorSYSALIO.Windows.WindowRoiSelection();
                dlg.detector = this.parentControl.detector;
                dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                dlg.Owner = (Window)Application;
                dlg.ShowDialog();
                // Refreshes the labels after the dialog closes, so values it wrote to the detector
                // settings show up here.
                Update();
				this.IsSelected = true;
			}
		}

        void ctrlRadio_Checked(object sender, RoutedEventArgs e)
        {
            this.parentControl.detector.Settings.ROI.Mode = RegionOfInterestMode.Custom;

            if (this.OnSelected != null) this.OnSelected(this, null);
        }
	}
}
