/*
 * Chooses how many readout ports the detector uses from the counts the camera offers, storing the
 * count itself, not a list index, in the shared detector settings. Init lists the counts and
 * restores the stored count or the camera default; when the parameter is missing it writes the
 * default straight to the detector. Each selection change stores the count, writes it, commits and
 * refreshes the parent.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Controls.General.Editors;

using DetectorPiCam.Classes;

namespace DetectorPiCam.Controls.ADC
{
    /// <summary>
    /// Interaction logic for ReadoutPortsUsed.xaml
    /// </summary>
    public partial class ReadoutPortsUsed : UserControl
    {
        internal AnalogToDigitalConversion parentControl = null;
        internal PiCam.PicamParameter parameter = PiCam.PicamParameter.PicamParameter_ReadoutPortCount;
        

        public ReadoutPortsUsed()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// -1 marks that no count is stored; when the camera has no default, Init stores 1 without
        /// selecting an item.
        /// </summary>
        public int SettingsValueReadoutPortsUsed
        {
            get { return parentControl.detector.Settings.ADC.ReadoutPortsUsed; }
            set { parentControl.detector.Settings.ADC.ReadoutPortsUsed = value; }
        }

        /// <summary>
        /// Item tags hold the counts as doubles and are truncated to int, so a tag of 2.0 reads as
        /// 2; the getter returns -1 with no selection.
        /// </summary>
        public int SelectedValue
        {
            get
            {
                ComboBoxItem item = this.ctrlMode.SelectedItem as ComboBoxItem;
                if (item != null)
                {
                    return (int)((double)item.Tag);
                }
                else
                    return -1;
            }
            set
            {
                // Any exception raised during the search, such as a tag that is not a double, is
                // dropped and the selection stays as it was.
                try
                {
                    int i = 0;
                    foreach (ComboBoxItem item in this.ctrlMode.Items)
                    {
                        if ((int)((double)item.Tag) == value)
                        {
                            this.ctrlMode.SelectedIndex = i;
                            break;
                        }
                        i++;
                    }
                }
                catch(Exception exc)
                {
                }
            }
        }

        // initialize part
        public void Init(AnalogToDigitalConversion parentControl)
        {
            this.parentControl = parentControl;
            this.Visibility = Visibility.Collapsed;
            
            
            if (PiCam.DoesParameterExist(parentControl.detector.handle, parameter))
            {
                // Counts come from the parameter's collection, and each label is the number
                // itself, for example "2".
                EnumerationStringDouble[] items = PiCam.GetEnumerationFromCollection(parentControl.detector.handle, parameter);
                if (items != null)
                {
                    this.ctrlMode.SelectionChanged -= this.ctrlMode_SelectionChanged;
                    this.ctrlMode.Items.Clear();
                    foreach (EnumerationStringDouble item in items)
                    {
                        this.ctrlMode.Items.Add(new ComboBoxItem()
                        {
                            Content = item.Value.ToString() + "",
                            Tag = item.Value
                        });
                    }
                }
                // Attached before the selection below, so picking an item through SelectedValue
                // fires the handler and commits the restored count.
                this.ctrlMode.SelectionChanged += this.ctrlMode_SelectionChanged;

                if (this.SettingsValueReadoutPortsUsed == -1)
                {
                    int? defaultValue = PiCam.GetParameterIntegerDefaultValue(parentControl.detector.handle, parameter);
                    if (defaultValue != null)
                    {
                        SelectedValue = defaultValue.Value;
                    }
                    else
                        this.SettingsValueReadoutPortsUsed = 1;
                }
                else
                    SelectedValue = this.SettingsValueReadoutPortsUsed;
            }
            else
            {
                // Written without a commit.
                int? defaultValue = PiCam.GetParameterIntegerDefaultValue(parentControl.detector.handle, this.parameter);
                if (defaultValue != null)
                    parentControl.detector.SetParameterValue(parameter, defaultValue.Value);
            }
            Update();
        }

        public void Update()
        {
            if(this.parentControl == null)
                return;

            this.Visibility = PiCam.IsParameterRelevant(parentControl.detector.handle, parameter) ? Visibility.Visible : Visibility.Collapsed;
        }

        private void ctrlMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The count is stored rather than the index, and Init finds its item again by value.
            this.SettingsValueReadoutPortsUsed = this.SelectedValue;
            this.parentControl.detector.SetParameterValue(parameter, this.SelectedValue);
            bool res = this.parentControl.detector.CommitParameters();
            
            parentControl.Update();
        }
    }
}
