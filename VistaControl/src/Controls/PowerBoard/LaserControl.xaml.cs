/*
 * Drives a power-board output from two buttons and mirrors its state in the ctrlStatus fill,
 * refreshing on load and after each click once the owner has set output.
 */
using BRARARIO.Hardware.PowerBoard;
using BRARARIO.Hardware.PowerBoard.Devices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PeldaRa.Controls.PowerBoard
{
    public partial class LaserControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Assigned by the owner; while it is null, loading and clicks do nothing.
        /// </summary>
        public Output output;

        public LaserControl()
        {
            this.InitializeComponent();

            this.Loaded += LaserControl_Loaded;
        }

        private void LaserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.UpdateState();
        }

        private void UpdateState()
        {
            if (this.output == null)
            {
                return;
            }

            // Lime for On and transparent for Off; any other state leaves the previous fill
            // unchanged.
            switch (this.output.GetState())
            {
                case eOutputState.On:
                    this.ctrlStatus.Fill = Brushes.Lime;
                    break;
                case eOutputState.Off:
                    this.ctrlStatus.Fill = Brushes.Transparent;
                    break;
                default:
                    break;
            }
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            if (this.output == null)
            {
                return;
            }

            // Both buttons share this handler and are told apart by sender; any other sender only
            // refreshes the indicator.
            if (sender == this.btnOn)
            {
                this.output.SetState(eOutputState.On);
            }
            else if (sender == this.btnOff)
            {
                this.output.SetState(eOutputState.Off);
            }

            // Reads the state back from the output instead of assuming the requested state took
            // effect.
            this.UpdateState();
        }
    }
}
