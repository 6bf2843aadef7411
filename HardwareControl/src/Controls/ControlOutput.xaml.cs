/*
 * Shows and switches one output of an output card, picked by the index that ControlOutputCard
 * places in Tag. btnPos1 sets the output on and btnPos2 sets it off. After either click, the card
 * refreshes every output row, and UpdateState lights the button that matches the current state.
 * The name box and the type combo mirror the output's name and type: UpdateName reads them and
 * SaveName writes them back when the card asks. device, card and an int Tag must be set before the
 * control loads.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BRARARIO.Hardware.PowerBoard;
using BRARARIO.Hardware.PowerBoard.Devices;

namespace HardwareControl.Controls
{
    /// <summary>
    /// Interaction logic for ControlOutput.xaml
    /// </summary>
    public partial class ControlOutput : UserControl
    {
        #region Constructors
        public ControlOutput()
        {
            InitializeComponent();

            // Lists the values of eOutputType in their order.
            ctrlTypeSelection.ItemsSource = Enum.GetValues(typeof(eOutputType));

            // The default button background is captured once so that a button can be reset to it
            // after being highlighted.
            controlBackground = btnPos1.Background;

            Loaded += Control_Loaded;
        }

        private void Control_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= Control_Loaded;

            // Tag is unboxed to int, so it must hold an int; the creating card sets it.
            index = (int)Tag;

            // Shown counting from 1, e.g. index 0 appears as "Output 1".
            groupBoxMain.Header = $"Output {index + 1}";

            UpdateName();
            UpdateState();
        }
        #endregion

        #region Variables
        internal DeviceOutputCard device;
        internal ControlOutputCard card;

        private int index = 0;

        private Brush controlBackground;
        #endregion

        #region Methods

        internal void UpdateState()
        {
            eOutputState state = device.Outputs[index].GetState();

            // None leaves both buttons plain, On lights btnPos1, and every other state lights
            // btnPos2.
            if (state == eOutputState.None)
            {
                btnPos1.Background = controlBackground;
                btnPos2.Background = controlBackground;
            }
            else if (state == eOutputState.On)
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

        internal void UpdateName()
        {
            ctrlName.Text = device.Outputs[index].GetName();
            // The type's numeric value is used as the combo position, which matches because
            // ItemsSource lists the enum values in their declared order.
            ctrlTypeSelection.SelectedIndex = (int)device.Outputs[index].GetType();
        }

        internal void SaveName()
        {
            device.Outputs[index].SetName(ctrlName.Text);
            // This reverses the mapping in UpdateName: the selected position is cast back to
            // eOutputType.
            device.Outputs[index].SetType((eOutputType)ctrlTypeSelection.SelectedIndex);
        }
        #endregion

        #region Event procedures
        private void btn_Click(object sender, RoutedEventArgs e)
        {
            if (sender == btnPos1)
            {
                device.Outputs[index].SetState(eOutputState.On);
            }
            else if (sender == btnPos2)
            {
                device.Outputs[index].SetState(eOutputState.Off);
            }
            
            // The card refreshes all rows, not only this one, after clearing the device's pending
            // input.
            card.UpdateStates();
        }
        #endregion
    }
}
