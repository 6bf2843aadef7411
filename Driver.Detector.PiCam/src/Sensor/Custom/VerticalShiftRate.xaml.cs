/*
 * Presents a floating-point camera parameter as a combo box of named choices read from the camera,
 * with the detector's saved sensor setting holding the chosen number. Init builds the items,
 * resolves an unset setting from the camera default, and selects the matching item. Selection
 * changes, whether made by the user or by code, go through the SelectionChanged handler, which
 * stores the value and sets and commits it on the camera. Init must run before the members that
 * read the settings.
 */
using DetectorPiCam.Classes;
using static DetectorPiCam.PiCam;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DetectorPiCam.Controls.Sensor.Custom
{
    /// <summary>
    /// Interaction logic for VerticalShiftRate.xaml
    /// </summary>
    public partial class VerticalShiftRate : UserControl
    {
        /// <summary>
        /// Null until Init. Update checks for this, but the settings accessors do not.
        /// </summary>
        internal SensorCustom parentControl = null;
        /// <summary>
        /// The enumeration returned by the camera in Init. Each combo item's Tag refers to one of
        /// its entries.
        /// </summary>
        internal EnumerationStringDouble[] items = null;
        internal PicamParameter parameter = PicamParameter.PicamParameter_VerticalShiftRate;

        public VerticalShiftRate()
        {
            InitializeComponent();
        }

        public double SettingsValue
        {
            get
            {
                return parentControl.detector.Settings.Sensor.VerticalShiftTime;
            }
            set
            {
                parentControl.detector.Settings.Sensor.VerticalShiftTime = value;
            }
        }

        public double SelectedValue
        {
            get
            {
                ComboBoxItem item = ctrlMode.SelectedItem as ComboBoxItem;
                if (item != null)
                {
                    EnumerationStringDouble val = item.Tag as EnumerationStringDouble;
                    // Init creates each item with an EnumerationStringDouble Tag, so the cast
                    // matches for those items.
                    return val.Value;
                }
                else
                    return -1;
            }
            set
            {
                Int32 i = 0;
                foreach (ComboBoxItem item in ctrlMode.Items)
                {
                    // Uses exact double equality. The first matching item is selected. If none
                    // matches, the selection is left unchanged and nothing is sent.
                    if ((item.Tag as EnumerationStringDouble).Value == value)
                    {
                        ctrlMode.SelectedIndex = i;
                        break;
                    }
                    i++;
                }
            }
        }

        public void Init(SensorCustom parentControl)
        {
            this.parentControl = parentControl;
            this.Visibility = Visibility.Collapsed;
            if (PiCam.DoesParameterExist(parentControl.detector.handle, parameter) == true)
            {
                items = PiCam.GetEnumerationFromCollection(parentControl.detector.handle, parameter);
                // With no entries, Init returns before Update, so the control stays collapsed.
                if (items == null || items.Length < 1)
                    return;

                // Detached while the list is rebuilt so that clearing and refilling cannot run the
                // handler and push a value to the camera.
                ctrlMode.SelectionChanged -= ctrlMode_SelectionChanged;
                ctrlMode.Items.Clear();
                foreach (var item in items)
                    ctrlMode.Items.Add(new ComboBoxItem() { Content = item.Name, Tag = item });
                ctrlMode.SelectionChanged += ctrlMode_SelectionChanged;

                // A value of zero or below counts as unset. For example, 0 with a default of 0.5
                // stores 0.5. With no default, the setting becomes 0.0.
                if (SettingsValue <= 0d)
                {
                    double? val = PiCam.GetParameterFloatingPointDefaultValue(parentControl.detector.handle, parameter);
                    if (val != null)
                        SettingsValue = (double)val;
                    else
                        SettingsValue = 0.0;
                }

                // After the rebuild nothing is selected, so a match changes SelectedIndex and
                // raises SelectionChanged. That handler, not Init, writes the value to the camera.
                SelectedValue = SettingsValue;
            }
            Update();
        }

        public void Update()
        {
            if (parentControl == null)
                return;

            this.Visibility = PiCam.IsParameterRelevant(parentControl.detector.handle, parameter) ? Visibility.Visible : Visibility.Collapsed;
        }

        public void SetDefault()
        {
            double? val = PiCam.GetParameterFloatingPointDefaultValue(parentControl.detector.handle, parameter);
            if (val != null)
            {
                SettingsValue = (double)val;
            }

            // If the default matches the item already selected, SelectedIndex does not change, no
            // SelectionChanged fires, and nothing is sent to the camera.
            SelectedValue = SettingsValue;
            Update();
        }

        private void ctrlMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selection is copied into the settings before the camera call. If the selection
            // was cleared, SelectedValue is -1.
            SettingsValue = SelectedValue;

            parentControl.detector.SetParameterValue(parameter, SelectedValue);
            bool ret = parentControl.detector.CommitParameters();
            parentControl.Update();
        }
    }
}
