/*
 * Drives a six-button filter-wheel panel for a spectrometer. The constructor labels the buttons
 * from the wheel's filter strings and marks the wheel's current position as active. Clicking a
 * filter button stages a selection, and the tagged command buttons either move the wheel to that
 * selection or home it. Button states carry the flow: Active is the position the wheel was last
 * set to, Selected is a staged choice, and None is neither. Wheel positions count from 1 while
 * StackWheel1.Children counts from 0, so lookups from a position subtract one.
 */
using System.Windows;
using System.Windows.Controls;

using PeldaRa.Library;
using PeldaRa.Library.Classes;
using PeldaRa.Library.Tools;
using PeldaRa.Library.General;
using Newtonsoft.Json;
using PeldaRa.Hardware.Spectrometer;
using PeldaRa.Library.Classes.Enumerations;


using PeldaRa.Hardware.ArduinoHardware.Motors.Controls;
using PeldaRa.Hardware.ArduinoHardware.Motors;


namespace PeldaRa.Hardware.Spectrometer
{
    /// <summary>
    /// Interaction logic for FilterWheelControl.xaml
    /// </summary>
    public partial class FilterWheelControl : UserControl
    {

        /// <summary>
        /// Only the second constructor sets this; with the parameterless constructor it stays null.
        /// </summary>
        public Spectrometer spectrometer = null;


        /// <summary>
        /// Zero-based button index of the wheel position read at construction; it keeps its initial
        /// 0 when Open returns false.
        /// </summary>
        public int Wheel1Position = 0;

        /// <summary>
        /// Button that was last clicked or made active; the move command reads its Position string
        /// as the target.
        /// </summary>
        private FilterWheelButton Filter1Selected = null;

        public FilterWheelControl()
        {
            InitializeComponent();
            
        }

        public FilterWheelControl(Spectrometer spectrometer)
        {
            InitializeComponent();

            this.spectrometer = spectrometer;






            // Expects StackWheel1 to hold at least six FilterWheelButton children, in position
            // order, one per filter string.
            for (int index = 0; index < 6; index++)
            {
                ((FilterWheelButton)StackWheel1.Children[index]).Text = spectrometer.FilterWheel.FilterStrings[index];
                ((FilterWheelButton)StackWheel1.Children[index]).State = State.None;
            }







            if (spectrometer.Open())
            {
                
                // Position counts from 1, so wheel position 3 gives index 2, the third button; a
                // position of 0 gives -1, and then no button is marked.
                Wheel1Position = spectrometer.FilterWheel.Position - 1;

                
            }

            // When Open returned false, Wheel1Position is still 0, so the first button is marked
            // active.
            if (Wheel1Position >= 0)
                Filter1Selected = (FilterWheelButton)StackWheel1.Children[Wheel1Position];

            if (Filter1Selected != null)
                Filter1Selected.State = State.Active;
        }

        /// <summary>
        /// Removes every button's highlight and forgets the staged selection.
        /// </summary>
        private void ClearButtonStates()
        {
            
            Filter1Selected = null;

            foreach (FilterWheelButton button in StackWheel1.Children)
                button.State = State.None;
        }
        
        private void FilterWheelButton1_Click(object sender, RoutedEventArgs e)
        {
            // A sender that is not a FilterWheelButton leaves Filter1Selected null, so nothing is
            // marked Selected and move then does nothing.
            Filter1Selected = sender as FilterWheelButton;
            // The Active button is never downgraded here, so the wheel's current position stays
            // visible while another filter is staged.
            foreach (FilterWheelButton button in StackWheel1.Children)
            {
                if (Filter1Selected == button)
                {
                    if (button.State != State.Active)
                        button.State = State.Selected;
                }
                else
                    if (button.State != State.Active)
                        button.State = State.None;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            // The command comes from the button's Tag, which must be a string; a tag other than
            // move or home skips both cases but still refreshes the plugins.
            string command = (string)button.Tag;
            switch (command)
            {
                case "move":
                    if (Filter1Selected != null)
                    {
                        // Filter1Selected.Position is a 1-based string, so "4" sends the wheel to
                        // position 4 and the code below marks Children[3] active; the highlight
                        // moves even when Open returns false.
                        if (spectrometer.Open())
                            spectrometer.FilterWheel.Position = int.Parse(Filter1Selected.Position);

                        for (int n = 0; n < 6; n++)
                        {
                            ((FilterWheelButton)StackWheel1.Children[n]).State = State.None;
                        }


                        ((FilterWheelButton)StackWheel1.Children[int.Parse(Filter1Selected.Position) - 1]).State = State.Active;
                    }
                    break;                    
                case "home":
                    if (spectrometer.Open())
                    {
                        // After homing, the first button is treated as the current position and
                        // also becomes the staged selection.
                        spectrometer.FilterWheel.Home();
                        for (int n = 0; n < 6; n++)
                        {
                            ((FilterWheelButton)StackWheel1.Children[n]).State = State.None;
                        }
                        Filter1Selected = (FilterWheelButton)StackWheel1.Children[0];
                        Filter1Selected.State = State.Active;
                    }
                    break;
                    
            }

            //This will write the updated state to the plugins which are expecting it.
            Global.application.UserInterface.UpdatePluginControls();


        }

    }
}
