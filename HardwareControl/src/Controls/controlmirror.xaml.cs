/*
 * Shows one mirror of a mirror card as two buttons and highlights in lime the button matching the
 * mirror's current position. The mirror index comes from Tag when the control loads, and device
 * must already be set by then. A click on the first button requests Open and a click on the second
 * requests Close. Each click then reads the position back from the device to refresh the
 * highlight.
 */
using System.Windows;
using System.Windows.Controls;
using BRARARIO.Hardware.PowerBoard.Devices;
using System.Windows.Media;

namespace HardwareControl.Controls
{
    public partial class ControlMirror : UserControl
    {
        /// <summary>
        /// Zero-based position into device.Mirrors, taken from Tag in Control_Loaded.
        /// </summary>
        private int index = 0;
        Brush controlBackground;
        internal DeviceMirrorCard device;

        public ControlMirror()
        {
            InitializeComponent();
            // Keeps the default button background so the button that is not highlighted can be
            // reset to it.
            controlBackground = btnPos1.Background;
            this.Loaded += Control_Loaded;
        }

        private void UpdatePosition()
        {
            var pos = device.Mirrors[index].GetPosition();
            // Any state other than Open highlights the second button.
            if(pos == global::BRARARIO.Hardware.PowerBoard.eMirrorState.Open)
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

        private void Control_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing means the setup runs once, even if Loaded fires again when the control
            // re-enters the visual tree.
            this.Loaded -= Control_Loaded;
            // Tag must hold a boxed int or this cast throws.
            this.index = (int)this.Tag;

            // The header is one-based, so index 0 shows "Mirror 1".
            groupBoxMain.Header = $"Mirror {this.index + 1}";

            UpdatePosition();

        }

        private void btn_Click(object sender, RoutedEventArgs e)
        {
            if(sender == this.btnPos1)
            {
                device.Mirrors[index].SetPosition(global::BRARARIO.Hardware.PowerBoard.eMirrorState.Open);
            }
            else if (sender == this.btnPos2)
            {
                device.Mirrors[index].SetPosition(global::BRARARIO.Hardware.PowerBoard.eMirrorState.Close);
            }

            // The highlight follows the state read back from the device, not the state that was
            // requested.
            UpdatePosition();
        }
    }
}
