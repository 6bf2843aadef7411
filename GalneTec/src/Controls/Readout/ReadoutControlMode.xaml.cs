/*
 * Binds a combo box's selected index to the readout mode index held in the detector settings of
 * the parent ReadoutControl. Init copies the stored index into the combo box, and each selection
 * after that writes the new index back and asks the parent to refresh.
 */
using System.Windows;
using System.Windows.Controls;
using GalneTec.Raptor.Classes;

namespace GalneTec.Controls.Readout
{
    /// <summary>
    /// Interaction logic for ReadoutControlMode.xaml
    /// </summary>
    public partial class ReadoutControlMode : UserControl
    {
        //---------------------------------------------------------------
        // Events
        //---------------------------------------------------------------

        //---------------------------------------------------------------
        // Delegates
        //---------------------------------------------------------------

        //---------------------------------------------------------------
        // Members
        //---------------------------------------------------------------

        internal ReadoutControl parentControl = null;

        //---------------------------------------------------------------
        // Constructors
        //---------------------------------------------------------------

        public ReadoutControlMode()
        {
            InitializeComponent();
        }

        //---------------------------------------------------------------
        // Properties
        //---------------------------------------------------------------

        public int SettingsValueReadoutControlMode
        {
            get { return parentControl.detector.Settings.Readout.ModeIndex; }
            set { parentControl.detector.Settings.Readout.ModeIndex = value; }
        }

        public int SelectedValueReadoutControlMode
        {
            get { return ctrlMode.SelectedIndex; }
            set { ctrlMode.SelectedIndex = value; }
        }

        //---------------------------------------------------------------
        // Methods
        //---------------------------------------------------------------

        public void Init(ReadoutControl parentControl)
        {
            // Stored before the selection is set, because setting SelectedIndex can raise
            // ctrlMode_SelectionChanged, which calls parentControl.Update.
            this.parentControl = parentControl;

            // If the stored index matches the current selection no event fires; otherwise the
            // handler writes the same index back and refreshes the parent.
            ctrlMode.SelectedIndex = SettingsValueReadoutControlMode;
        }

        public void Update()
        {
            // Returns at once while Init has not yet supplied a parent.
            if (parentControl == null)
                return;
        }

        //---------------------------------------------------------------
        // Event handler
        //---------------------------------------------------------------

        private void ctrlMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The position in ctrlMode is stored directly as the mode index, so the list's item
            // order must match the mode numbering.
            SettingsValueReadoutControlMode = ctrlMode.SelectedIndex;

            parentControl.Update();
        }
    }
}
