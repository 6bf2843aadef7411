/*
 * Edits the detector's common exposure time, which the settings keep as milliseconds plus the unit
 * it is displayed in. Init loads both from the settings of the parent CommonAcquisitionSettings
 * control into the ctrlValue editor, and only a Return key press in the editor writes them back.
 * Value and Unit expose the editor's own state, while SettingsValue reads and writes the stored
 * milliseconds, so the two can differ until Return is pressed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Controls.Editors;

namespace GalneTec.Controls.Common
{
    /// <summary>
    ///     Interaction logic for ExposureTime.xaml
    /// </summary>
    public partial class ExposureTime : UserControl
    {
        //---------------------------------------------------------------
        // Events
        //---------------------------------------------------------------

        //---------------------------------------------------------------
        // Members
        //---------------------------------------------------------------

        internal CommonAcquisitionSettings parentControl = null;

        //---------------------------------------------------------------
        // Constructors
        //---------------------------------------------------------------

        public ExposureTime()
        {
            InitializeComponent();
        }

        //---------------------------------------------------------------
        // Properties
        //---------------------------------------------------------------

        public Double SettingsValue
        {
            get { return parentControl.detector.Settings.Common.ExposureTimeMilliseconds; }
            set { parentControl.detector.Settings.Common.ExposureTimeMilliseconds = value; }
        }

        public Double Value
        {
            get { return ctrlValue.Value; }
            set { ctrlValue.Value = value; }
        }

        public Double ValueInMilliseconds
        {
            get { return ctrlValue.ValueInMilliseconds; }
            set { ctrlValue.ValueInMilliseconds = value; }
        }

        public TimeUnit Unit
        {
            get { return ctrlValue.Unit; }
            set { ctrlValue.Unit = value; }
        }

        //---------------------------------------------------------------
        // Methods
        //---------------------------------------------------------------

        public void Init(CommonAcquisitionSettings parentControl)
        {
            // Stored first because SettingsValue and the unit lookup below both go through
            // parentControl.
            this.parentControl = parentControl;

            // Uses ValueInMilliseconds to match the settings, which store milliseconds; the
            // display unit is restored on the next line.
            ValueInMilliseconds = SettingsValue;
            ctrlValue.Unit = parentControl.detector.Settings.Common.ExposureTimeUnit;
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

        private void ctrlValue_ValueChangedByReturnKey(object sender, PeldaRa.Controls.General.Editors.DoubleValueChangedEventArgs e)
        {
            // The millisecond value and the unit are committed together, so the next Init shows
            // the same number in the same unit.
            SettingsValue = ValueInMilliseconds;

            parentControl.detector.Settings.Common.ExposureTimeUnit = ctrlValue.Unit;
        }
    }
}
