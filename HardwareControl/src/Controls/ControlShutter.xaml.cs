/*
 * Shows and moves one shutter of a shutter card, picked by the index that the card places in Tag.
 * btnPos1 opens the shutter and btnPos2 closes it. After a click the card refreshes all shutters,
 * and UpdatePosition lights the button that matches the reported position. device, card and an int
 * Tag must be set before the control loads.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BRARARIO.Hardware.PowerBoard;
using BRARARIO.Hardware.PowerBoard.Devices;

namespace HardwareControl.Controls
{
    /// <summary>
    /// Interaction logic for ControlShutter.xaml
    /// </summary>
    public partial class ControlShutter : UserControl
    {
        #region Constructors
        public ControlShutter()
        {
            InitializeComponent();

            // Captures the default background so that a button no longer highlighted can be
            // restored to it.
            controlBackground = btnPos1.Background;

            Loaded += Control_Loaded;
        }

        private void Control_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= Control_Loaded;

            index = (int)Tag;

            // Shown counting from 1, e.g. index 1 appears as "Shutter 2".
            groupBoxMain.Header = $"Shutter {index + 1}";

            UpdatePosition();
        }
        #endregion

        #region Variables
        internal DeviceShutterCard device;
        internal ControlShutterCard card;

        private int index = 0;

        private Brush controlBackground;
        #endregion

        #region Methods

        internal void UpdatePosition()
        {
            eShutterState position = device.Shutters[index].GetPosition();

            // Only Open lights btnPos1; any other reported position, not just Close, lights
            // btnPos2.
            if (position == eShutterState.Open)
            {
                btnPos1.Background = Brushes.Lime;
                btnPos2.Background = controlBackground;
            }
            else
            {
                btnPos1.Background = controlBackground;
                btnPos2.Background = Brushes.Lime;
            }
        }
        #endregion

        #region Event procedures
        private void btn_Click(object sender, RoutedEventArgs e)
        {
            if (sender == btnPos1)
            {
                device.Shutters[index].SetPosition(eShutterState.Open);
            }
            else if (sender == btnPos2)
            {
                device.Shutters[index].SetPosition(eShutterState.Close);
            }
            
            // Refreshing through the card updates every shutter row, not only this one.
            card.UpdatePositions();
        }
        #endregion
    }
}
