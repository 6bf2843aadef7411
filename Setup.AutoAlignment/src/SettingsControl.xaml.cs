/*
 * Copies the alignment settings held in Global.Settings into a set of selection controls and check
 * boxes, and writes the user's choices back. Init and Exit cover the same fields in the same
 * order: the reference linear stage, then the Align1, Align2, pinhole and entrance blocks, each
 * with an enabled flag, a mirror, and where present a power meter or a linear stage position. The
 * child selection controls only select among items already loaded, so their own Init calls must
 * come before Init here. Exit reads whatever the controls hold at the moment it is called.
 */
using System.Windows;
using System.Windows.Controls;
using BRARARIO.Hardware.PowerBoard.Devices;
using PeldaRa.Library;

namespace Setup.AutoAlignment
{
    /// <summary>
    /// Interaction logic for SettingsControl.xaml
    /// </summary>
    public partial class SettingsControl : UserControl
    {
        #region Construction

        public SettingsControl()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Methods

        internal void Init()
        {
            // A stored name that matches no loaded item keeps that control's previous selection,
            // which after a fresh Init of its list is none, and a later Exit then writes null back
            // for it.
            this.CtrlRefLinearStage.SelectedMotorName = Global.Settings.LinearStageMotorName;

            this.ctrlAlign1Enabled.IsChecked = Global.Settings.Align1.IsEnabled;
            this.CtrlAlign1Powermeter.SelectedDeviceSerialnumber = Global.Settings.Align1.PowermeterSerial;
            this.CtrlAlign1Mirror.SelectedMotorName = Global.Settings.Align1.MirrorName;

            this.ctrlAlign2Enabled.IsChecked = Global.Settings.Align2.IsEnabled;
            this.CtrlAlign2Powermeter.SelectedDeviceSerialnumber = Global.Settings.Align2.PowermeterSerial;
            this.CtrlAlign2Mirror.SelectedMotorName = Global.Settings.Align2.MirrorName;
            this.CtrlAlign2LinearPosition.SelectedPosition = Global.Settings.Align2.LinearStagePositionName;

            // The pinhole and entrance blocks carry no power meter setting here.
            this.ctrlAlignPinholeEnabled.IsChecked = Global.Settings.AlignPinhole.IsEnabled;
            this.CtrlAlignPinholeMirror.SelectedMotorName = Global.Settings.AlignPinhole.MirrorName;
            this.CtrlAlignPinholeLinearPosition.SelectedPosition = Global.Settings.AlignPinhole.LinearStagePositionName;

            this.ctrlAlignEntranceEnabled.IsChecked = Global.Settings.AlignEntrance.IsEnabled;
            this.CtrlAlignEntranceMirror.SelectedMotorName = Global.Settings.AlignEntrance.MirrorName;
            this.CtrlAlignEntranceLinearPosition.SelectedPosition = Global.Settings.AlignEntrance.LinearStagePositionName;
        }

        internal void Exit()
        {
            // An empty selection reads as null, so Exit overwrites the stored name or serial with
            // null in that case.
            Global.Settings.LinearStageMotorName = this.CtrlRefLinearStage.SelectedMotorName;

            // IsChecked.Value assumes each check box holds true or false; a null state throws
            // InvalidOperationException.
            Global.Settings.Align1.IsEnabled = this.ctrlAlign1Enabled.IsChecked.Value;
            Global.Settings.Align1.PowermeterSerial = this.CtrlAlign1Powermeter.SelectedDeviceSerialnumber;
            Global.Settings.Align1.MirrorName = this.CtrlAlign1Mirror.SelectedMotorName;

            Global.Settings.Align2.IsEnabled = this.ctrlAlign2Enabled.IsChecked.Value;
            Global.Settings.Align2.PowermeterSerial = this.CtrlAlign2Powermeter.SelectedDeviceSerialnumber;
            Global.Settings.Align2.MirrorName = this.CtrlAlign2Mirror.SelectedMotorName;
            Global.Settings.Align2.LinearStagePositionName = this.CtrlAlign2LinearPosition.SelectedPosition;

            Global.Settings.AlignPinhole.IsEnabled = this.ctrlAlignPinholeEnabled.IsChecked.Value;
            Global.Settings.AlignPinhole.MirrorName = this.CtrlAlignPinholeMirror.SelectedMotorName;
            Global.Settings.AlignPinhole.LinearStagePositionName = this.CtrlAlignPinholeLinearPosition.SelectedPosition;

            Global.Settings.AlignEntrance.IsEnabled = this.ctrlAlignEntranceEnabled.IsChecked.Value;
            Global.Settings.AlignEntrance.MirrorName = this.CtrlAlignEntranceMirror.SelectedMotorName;
            Global.Settings.AlignEntrance.LinearStagePositionName = this.CtrlAlignEntranceLinearPosition.SelectedPosition;
        }

        #endregion
    }
}
