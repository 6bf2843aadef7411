/*
 * WPF settings panel that loads the spectrometer held in Global.AssemblyDesign.spectrometer into
 * its controls and writes them back. Init refreshes the COM port list, shows or hides admin-only
 * sections and then fills the controls. AcceptChanges copies the control values onto the same
 * spectrometer object and saves the hardware settings. AcceptChanges reads whatever the controls
 * hold, so calling it without Init would write the controls' starting values. Both methods return
 * early when no spectrometer is set.
 */
using System.Windows.Controls;
using PeldaRa.Hardware.Spectrometer;
using PeldaRa.Library.Hardware;
using PeldaRa.Library.PlugInSystem;

namespace PeldaRa.PlugIns.Settings.AssemblyDesign.Spectrometer
{

    /// <summary>
    /// Interaction logic for General.xaml
    /// </summary>
    public partial class General : UserControl
    {
        public General()
        {
            InitializeComponent();
        }

        public void Init()
        {
            // Non-admin users get the demo mode, backlash and drive direction sections collapsed,
            // so they take no layout space. AcceptChanges still writes those controls' values
            // back.
            if (Global.application.CheckUserLevel(UserLevels.Admin, false))
            {
                stackPanelDemoMode.Visibility = System.Windows.Visibility.Visible;
                stackBacklash.Visibility = System.Windows.Visibility.Visible;
                stackDriveDirection.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                stackPanelDemoMode.Visibility = System.Windows.Visibility.Collapsed;
                stackBacklash.Visibility = System.Windows.Visibility.Collapsed;
                stackDriveDirection.Visibility = System.Windows.Visibility.Collapsed;
            }

            // Clearing first keeps repeated Init calls from adding the same ports twice.
            ctrlComPort.Items.Clear();
            foreach (string item in Global.AvailableComPorts)
            {
                ctrlComPort.Items.Add(item);
            }

            PeldaRa.Hardware.Spectrometer.Spectrometer spectrometer = Global.AssemblyDesign.spectrometer;
            // The port list is refreshed even without a spectrometer, but the other controls then
            // keep their earlier values.
            if (spectrometer == null) return;

            ctrlComPort.Text = spectrometer.ComPortSpec;
            ctrlDemoMode.IsChecked = spectrometer.DemoMode;
            ctrlFocallength.Value = spectrometer.FocalLength;
            ctrlInclusionAngle.Value = spectrometer.InclusionAngle;
            ctrlInclusionAngleAdditive.Value = spectrometer.InclusionAngleAdditive;
            ctrlPixelWidthExitFront.Value = spectrometer.PixelWidthExitFront;
            ctrlPixelWidthExitSide.Value = spectrometer.PixelWidthExitSide;
            // The indices follow the combo box item order: 0 Full, 1 ScanUp, 2 NotUsed.
            // AcceptChanges uses the same mapping, so both must change together. Any other enum
            // value leaves the previous selection in place.
            switch (spectrometer.BacklashCompensation)
            {
                case BacklashEnum.Full:
                    ctrlBacklash.SelectedIndex = 0;
                    break;
                case BacklashEnum.ScanUp:
                    ctrlBacklash.SelectedIndex = 1;
                    break;
                case BacklashEnum.NotUsed:
                    ctrlBacklash.SelectedIndex = 2;
                    break;
            }

            // Reversed selects index 0 and every other direction selects index 1.
            if (spectrometer.DriveDirection == DriveDirection.Reversed)
                ctrlDriveDirection.SelectedIndex = 0;
            else
                ctrlDriveDirection.SelectedIndex = 1;
        }

        public void AcceptChanges()
        {
            PeldaRa.Hardware.Spectrometer.Spectrometer spectrometer = Global.AssemblyDesign.spectrometer;
            if (spectrometer == null) return;

            spectrometer.ComPortSpec = ctrlComPort.Text;
            spectrometer.DemoMode = ctrlDemoMode.IsChecked.Value;
            spectrometer.FocalLength = ctrlFocallength.Value;
            spectrometer.InclusionAngle = ctrlInclusionAngle.Value;
            spectrometer.InclusionAngleAdditive = ctrlInclusionAngleAdditive.Value;
            spectrometer.PixelWidthExitFront = ctrlPixelWidthExitFront.Value;
            spectrometer.PixelWidthExitSide = ctrlPixelWidthExitSide.Value;

            // An index outside 0 to 2, such as -1 for no selection, leaves BacklashCompensation
            // unchanged.
            switch (ctrlBacklash.SelectedIndex)
            {
                case 0:
                    spectrometer.BacklashCompensation = BacklashEnum.Full;
                    break;
                case 1:
                    spectrometer.BacklashCompensation = BacklashEnum.ScanUp;
                    break;
                case 2:
                    spectrometer.BacklashCompensation = BacklashEnum.NotUsed;
                    break;
            }

            // Any other index, including no selection, stores Normal.
            if (ctrlDriveDirection.SelectedIndex == 0)
                spectrometer.DriveDirection = DriveDirection.Reversed;
            else
                spectrometer.DriveDirection = DriveDirection.Normal;

            // Saving comes after every property is assigned, so the stored settings include all
            // edits from this panel.
            PeldaRa.Hardware.Hardware.SaveHardware();
        }
    }
}
