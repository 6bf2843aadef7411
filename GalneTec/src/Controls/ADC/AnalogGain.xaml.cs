/*
 * Binds a combo box's selected index to the ADC gain index held in the detector settings owned by
 * the parent AnalogToDigitalConversion control. Init must run before the user makes any selection,
 * because the properties and the selection handler all reach the settings through parentControl.
 * Init copies the stored index into the combo box, and each later selection writes the new index
 * back and asks the parent to refresh.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GalneTec.Raptor.Classes;

namespace GalneTec.Controls.ADC
{
    /// <summary>
    /// Interaction logic for AnalogGain.xaml
    /// </summary>
    public partial class AnalogGain : UserControl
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

        internal AnalogToDigitalConversion parentControl = null;

        //---------------------------------------------------------------
        // Constructors
        //---------------------------------------------------------------

        public AnalogGain()
        {
            InitializeComponent();
        }

        //---------------------------------------------------------------
        // Properties
        //---------------------------------------------------------------

        public Int32 SettingsValueGainIndex
        {
            get { return parentControl.detector.Settings.ADC.GainIndex; }
            set { parentControl.detector.Settings.ADC.GainIndex = value; }
        }

        public Int32 SelectedValue
        {
            get { return ctrlMode.SelectedIndex; }
            set { ctrlMode.SelectedIndex = value; }
        }

        //---------------------------------------------------------------
        // Methods
        //---------------------------------------------------------------

        public void Init(AnalogToDigitalConversion parentControl)
        {
            // Assigned before the selection is set below, because setting SelectedIndex can raise
            // ctrlMode_SelectionChanged, which reads parentControl.
            this.parentControl = parentControl;

            ctrlMode.SelectedIndex = SettingsValueGainIndex;

            Update();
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
            // The combo box position is stored directly as the gain index, so the item order in
            // the list and the index numbering must match.
            SettingsValueGainIndex = ctrlMode.SelectedIndex;

            parentControl.Update();
        }
    }
}
