/*
 * Edits the FilterWheel control's name and eight filter labels for each of its motor's two wheels.
 * The constructor copies these into sixteen text boxes, and OK writes them back into the same
 * motor arrays before closing the hosting window.
 */
using System.Windows;
using System.Windows.Controls;

using Newtonsoft.Json;

namespace PeldaRa.Hardware.ArduinoHardware.Motors
{
    /// <summary>
    /// Interaction logic for FilterWheelSettings.xaml
    /// </summary>
    public partial class FilterWheelSettings : UserControl
    {
        /// <summary>
        /// Keeps this back reference out of Newtonsoft.Json serialization.
        /// </summary>
        [JsonIgnore]
        public FilterWheel Parent = null;

        public FilterWheelSettings(FilterWheel parent)
        {
            InitializeComponent();
            
            Parent = parent;
            // With no parent, every box keeps its XAML default.
            if (Parent == null) return;

            ctrlName.Text = Parent.Name;

            // Both label arrays need at least eight entries, or an IndexOutOfRangeException is
            // thrown here.
            ctrlWheel1Filter1.Text = Parent.motor.Filter1Strings[0];
            ctrlWheel1Filter2.Text = Parent.motor.Filter1Strings[1];
            ctrlWheel1Filter3.Text = Parent.motor.Filter1Strings[2];
            ctrlWheel1Filter4.Text = Parent.motor.Filter1Strings[3];
            ctrlWheel1Filter5.Text = Parent.motor.Filter1Strings[4];
            ctrlWheel1Filter6.Text = Parent.motor.Filter1Strings[5];
            ctrlWheel1Filter7.Text = Parent.motor.Filter1Strings[6];
            ctrlWheel1Filter8.Text = Parent.motor.Filter1Strings[7];
            ctrlWheel2Filter1.Text = Parent.motor.Filter2Strings[0];
            ctrlWheel2Filter2.Text = Parent.motor.Filter2Strings[1];
            ctrlWheel2Filter3.Text = Parent.motor.Filter2Strings[2];
            ctrlWheel2Filter4.Text = Parent.motor.Filter2Strings[3];
            ctrlWheel2Filter5.Text = Parent.motor.Filter2Strings[4];
            ctrlWheel2Filter6.Text = Parent.motor.Filter2Strings[5];
            ctrlWheel2Filter7.Text = Parent.motor.Filter2Strings[6];
            ctrlWheel2Filter8.Text = Parent.motor.Filter2Strings[7];
        }

        /// <summary>
        /// Only the "ok" tag acts. Closing the window any other way discards the edits.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Control button = sender as Control;
            if (button == null) return;

            string tag = (string)button.Tag;
            switch (tag)
            {
                case "ok":
                    Parent.Name = ctrlName.Text;
                    // Labels are replaced in place in the motor's arrays. Buttons that a
                    // FilterWheel built earlier keep their old text; only a FilterWheel
                    // constructed later shows the new labels.
                    Parent.motor.Filter1Strings[0] = ctrlWheel1Filter1.Text;
                    Parent.motor.Filter1Strings[1] = ctrlWheel1Filter2.Text;
                    Parent.motor.Filter1Strings[2] = ctrlWheel1Filter3.Text;
                    Parent.motor.Filter1Strings[3] = ctrlWheel1Filter4.Text;
                    Parent.motor.Filter1Strings[4] = ctrlWheel1Filter5.Text;
                    Parent.motor.Filter1Strings[5] = ctrlWheel1Filter6.Text;
                    Parent.motor.Filter1Strings[6] = ctrlWheel1Filter7.Text;
                    Parent.motor.Filter1Strings[7] = ctrlWheel1Filter8.Text;
                    Parent.motor.Filter2Strings[0] = ctrlWheel2Filter1.Text;
                    Parent.motor.Filter2Strings[1] = ctrlWheel2Filter2.Text;
                    Parent.motor.Filter2Strings[2] = ctrlWheel2Filter3.Text;
                    Parent.motor.Filter2Strings[3] = ctrlWheel2Filter4.Text;
                    Parent.motor.Filter2Strings[4] = ctrlWheel2Filter5.Text;
                    Parent.motor.Filter2Strings[5] = ctrlWheel2Filter6.Text;
                    Parent.motor.Filter2Strings[6] = ctrlWheel2Filter7.Text;
                    Parent.motor.Filter2Strings[7] = ctrlWheel2Filter8.Text;

                    // Expects this control to be hosted inside a Window, because GetWindow returns
                    // null otherwise.
                    Window window = Window.GetWindow(this);
                    window.Close();
                    break;
            }
        }
    }
}
