/*
 * Offers the ADC speeds the camera recommends, labels them in MHz or KHz, and keeps the chosen
 * combo index in the shared detector settings. Init builds the list from the recommended
 * collection and restores the stored index or the camera's current speed. SelectLowestSpeed and
 * SelectHighestSpeed pick by value, and the quality control calls the first after a quality
 * change. Each selection change stores the index, writes the speed, commits and refreshes the
 * parent.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Controls.General.Editors;

using DetectorPiCam.Classes;

namespace DetectorPiCam.Controls.ADC
{
    /// <summary>
    /// Interaction logic for Speed.xaml
    /// </summary>
    public partial class Speed : UserControl
    {
        internal AnalogToDigitalConversion parentControl = null;
        internal EnumerationString[] items = null;
        internal PiCam.PicamParameter parameter = PiCam.PicamParameter.PicamParameter_AdcSpeed;
        
        public Speed()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Holds a list index; Init treats 0 or less as nothing stored.
        /// </summary>
        public int SettingsValue
        {
            get { return parentControl.detector.Settings.ADC.SpeedIndex; }
            set { parentControl.detector.Settings.ADC.SpeedIndex = value; }
        }

        /// <summary>
        /// Tags hold the speeds as doubles, and the getter returns -1 with no selection. The setter
        /// matches by exact equality, so only a value from the same collection finds its item.
        /// </summary>
        public double SelectedValue
        {
            get
            {
                ComboBoxItem item = this.ctrlMode.SelectedItem as ComboBoxItem;
                if (item != null)
                {
                    return (double)item.Tag;
                }
                else
                    return -1;
            }
            set
            {
                int i = 0;
                foreach (ComboBoxItem item in this.ctrlMode.Items)
                {
                    if ((double)item.Tag == value)
                    {
                        this.ctrlMode.SelectedIndex = i;
                        break;
                    }
                    i++;
                }
            }
        }
        
        /// <summary>
        /// Takes the smallest tag and selects it; with an empty list the minimum stays
        /// double.MaxValue, nothing matches and the selection is unchanged. A new selection fires
        /// the handler, which commits.
        /// </summary>
        public void SelectLowestSpeed()
        {
            double lowest = double.MaxValue;
            foreach (ComboBoxItem item in this.ctrlMode.Items)
            {
                lowest = Math.Min(lowest, (double)item.Tag);
            }
            SelectedValue = lowest;
        }

        public void SelectHighestSpeed()
        {
            double highest = double.MinValue;
            foreach (ComboBoxItem item in this.ctrlMode.Items)
            {
                highest = Math.Max(highest, (double)item.Tag);
            }
            SelectedValue = highest;
        }

        // initialize part
        public void Init(AnalogToDigitalConversion parentControl)
        {
            this.parentControl = parentControl;
            this.Visibility = Visibility.Collapsed;
            
            
            if (PiCam.DoesParameterExist(parentControl.detector.handle, parameter))
            {
                // Uses recommended rather than capable values; a missing or empty collection
                // leaves the control hidden without calling Update.
                PiCam.PicamCollectionConstraintNet collection = PiCam.GetParameterCollectionConstraint(parentControl.detector.handle, parameter, PiCam.PicamConstraintCategory.PicamConstraintCategory_Recommended);
                if (collection == null || collection.values_array.Count < 1)
                    return;

                this.ctrlMode.SelectionChanged -= this.ctrlMode_SelectionChanged;
                this.ctrlMode.Items.Clear();
                for (int i = 0; i < collection.values_array.Count; ++i)
                {
                    double value = collection.values_array[i];
                    this.ctrlMode.Items.Add(new ComboBoxItem()
                    {
                        Content = this.GetName(value),
                        Tag = value
                    });
                }
                this.ctrlMode.SelectionChanged += this.ctrlMode_SelectionChanged;

                // Reads the parameter's current value, not a default. Example: a stored 0 and a
                // current speed of 1.0 held by the third item select index 2, the handler stores 2
                // and commits, and the next assignment reapplies 2.
                if(this.SettingsValue <= 0)
                {
                    double? defaultValue = PiCam.GetParameterFloatingPointValue(parentControl.detector.handle, parameter);
                    if (defaultValue != null)
                    {
                        SelectedValue = defaultValue.Value;
                    }
                    else
                        this.SettingsValue = 0;
                }
                this.ctrlMode.SelectedIndex = this.SettingsValue;
            }
            Update();
        }

        /// <summary>
        /// Treats the value as MHz: 2.0 gives "2 MHz" and 0.1 gives "100 KHz".
        /// </summary>
        public string GetName(double Value)
        {
            if (Value >= 1.0)
                return Value.ToString() + " MHz";
            else
                return (Value * 1000.0).ToString() + " KHz";
        }
        
        public void Update()
        {
            if(this.parentControl == null)
                return;
            this.Visibility = PiCam.IsParameterRelevant(parentControl.detector.handle, parameter) ? Visibility.Visible : Visibility.Collapsed;
        }

        private void ctrlMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Stores the index, which matches the right speed only while the recommended list
            // keeps the same order.
            this.SettingsValue = this.ctrlMode.SelectedIndex;
            this.parentControl.detector.SetParameterValue(parameter, this.SelectedValue);
            bool res = this.parentControl.detector.CommitParameters();

            parentControl.Update();
        }
    }
}
