/*
 * Shows one laser of the board held by a PowerBoardV4 parent, picked by Index: its name, operating
 * hours and on/off state. The parent's timer calls UpdateControls on every tick while holding the
 * parent's lockObject. The button handler renames or toggles the laser under that same lock, so
 * board traffic from a click and from a tick cannot interleave. parentControl and Index must be
 * set before the control loads.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using BRARARIO.Hardware.PowerBoard;
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace HardwareControl.Controls
{
    /// <summary>
    /// Interaction logic for ControlLaser.xaml
    /// </summary>
    public partial class ControlLaser : UserControl
    {
        #region Constructors
        public ControlLaser()
        {
            InitializeComponent();

            Loaded += Control_Loaded;
        }
        #endregion

        #region Variables
        private string header = "";
        #endregion

        public PowerBoardV4 parentControl = null;

        #region Properties
        public int Index { get; set; }
        public string Header
        {
            get { return header; }
            set 
            { 
                header = value;
                // The value is always kept in header, but it only reaches the group box if
                // groupMain exists when the setter runs.
                if (groupMain != null) groupMain.Header = header; 
            }
        }
        #endregion

        public void UpdateControls()
        {
            // The #0.0 format always shows at least one integer digit and one decimal, e.g. 12.345
            // hours shows as 12.3 and 0.04 as 0.0.
            ctrlTime.Text = $"{parentControl.parentBoard.Lasers[Index].GetOperationHours():#0.0}";
            // Lime only when the state is exactly On; every other state shows white.
            ctrlStatus.Fill = parentControl.parentBoard.Lasers[Index].GetState() == eLaserState.On ? Brushes.Lime : Brushes.White;
        }

        #region Motherclass event-procedures
        private void Control_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing makes the name load only once, so a later reload does not overwrite
            // text the user has typed.
            Loaded -= Control_Loaded;

            if (parentControl.parentBoard == null) return;

            // The designer has no live board, so the name is only read at run time.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                ctrlName.Text = parentControl.parentBoard.Lasers[Index].GetName();
            }
        }

        #endregion

        #region Event procedures
        private void btnCommand_Click(object sender, RoutedEventArgs e)
        {
            if (parentControl.parentBoard == null) return;

            // Both buttons share this handler, and the sender decides which action runs.
            if (sender == btnSetName)
            {
                lock (parentControl.lockObject)
                {
                    // The names are only stored on the board with the save command when SetName
                    // reports success.
                    if (parentControl.parentBoard.Lasers[Index].SetName(ctrlName.Text)) parentControl.parentBoard.SendAndReceive("save lasernames", 1000);
                }
            }

            if (sender == btnSetStatus)
            {
                lock (parentControl.lockObject)
                {
                    // Any state other than On switches the laser on, so an unknown state toggles
                    // to On rather than Off.
                    if (parentControl.parentBoard.Lasers[Index].GetState() != eLaserState.On) parentControl.parentBoard.Lasers[Index].SetState(eLaserState.On);
                    else parentControl.parentBoard.Lasers[Index].SetState(eLaserState.Off);
                }
            }
        }

        #endregion
    }
}
