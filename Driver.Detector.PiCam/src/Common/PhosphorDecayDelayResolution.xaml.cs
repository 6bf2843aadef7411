/*
 * Combo box for picking the camera's phosphor decay delay resolution from the values the camera
 * offers; the choice is kept in the detector's common settings. Each list entry carries its
 * numeric value in Tag, and SelectedValue maps between entries and settings values through it.
 * Init, after the camera is opened, rebuilds the list from the camera's enumeration, picks a
 * default when the setting is unset and selects the matching entry. Selecting an entry stores its
 * value. Only while the parameter is relevant is the value also written, committed and followed by
 * a parent refresh.
 */
using static DetectorPiCam.PiCam;
using System.Windows;
using System.Windows.Controls;

namespace DetectorPiCam.Controls.Common
{
    /// <summary>
    /// Interaction logic for PhosphorDecayDelayResolution.xaml
    /// </summary>
    public partial class PhosphorDecayDelayResolution : UserControl
    {
        #region private data
        internal CommonAcquisitionSettings parentControl = null;
        /// <summary>
        /// The choices last read from the camera; each one becomes one combo box entry.
        /// </summary>
        internal Classes.EnumerationStringDouble[] items = null;
        internal PicamParameter parameter = PicamParameter.PicamParameter_PhosphorDecayDelayResolution;
        #endregion private data

        public PhosphorDecayDelayResolution()
        {
            InitializeComponent();
        }

        #region public properties
        public double SettingsValue
        {
            get { return parentControl.detector.Settings.Common.PhosphorDecayDelayResolution; }
            set { parentControl.detector.Settings.Common.PhosphorDecayDelayResolution = value; }
        }

        public double SelectedValue
        {
            get
            {
                // With nothing selected the getter returns -1, and the selection handler stores
                // that -1 as the setting.
                ComboBoxItem cbviAti = ctrlMode.SelectedItem as ComboBoxItem;
                if (cbviAti != null)
                {
                    Classes.EnumerationStringDouble ai = cbviAti.Tag as Classes.EnumerationStringDouble;
                    return ai.Value;
                }
                else
                    return -1;
            }
            set
            {
                int iIteration = 0;
                foreach (ComboBoxItem cbviAti in ctrlMode.Items)
                {
                    // This is an exact double comparison. A value equal to no entry leaves the
                    // current selection unchanged.
                    if ((cbviAti.Tag as Classes.EnumerationStringDouble).Value == value)
                    {
                        ctrlMode.SelectedIndex = iIteration;
                        break;
                    }
                    iIteration++;
                }
            }
        }
        #endregion public properties

        #region public methods
        /// <summary>
        /// Initialize the combo box. 
        /// Notice: It is assumed that parentControl.detector.InitPICam() has been run
        /// </summary>
        public void Init(CommonAcquisitionSettings parentControl)
        {
            this.parentControl = parentControl;
            this.Visibility = Visibility.Collapsed;

            if (PiCam.DoesParameterExist(parentControl.detector.handle, parameter))
            {
                items = PiCam.GetEnumerationFromCollection(parentControl.detector.handle, parameter);
                // With no choices the method returns before reaching Update, so the control stays
                // collapsed.
                if (items == null || items.Length < 1)
                    return;

                // The handler is detached while the list is rebuilt, so clearing and adding
                // entries writes nothing to settings or camera. It is reattached before the
                // initial selection below, which therefore does go through the handler.
                ctrlMode.SelectionChanged -= ctrlMode_SelectionChanged;
                ctrlMode.Items.Clear();

                foreach (Classes.EnumerationStringDouble item in items)
                {
                    // Each value gets its label by exact match against 0.1, 100 and 1000; any
                    // other value keeps this initial label.
                    string unit = "100ns";

                    if (item.Value == 0.1)
                        unit = "100ns";
                    else if (item.Value == 100)
                        unit = "100µs";
                    else if (item.Value == 1000)
                        unit = "1000ms";
                   

                    ctrlMode.Items.Add(new ComboBoxItem() { Content = unit, Tag = item });
                }
                ctrlMode.SelectionChanged += ctrlMode_SelectionChanged;

                //  delayResolution

                if (SettingsValue <= 0)
                {
                    // Zero or a negative value counts as unset. Without a camera default the
                    // setting becomes 0, which selects nothing unless the camera offers 0.
                    double? defaultFloatValue = PiCam.GetParameterFloatingPointDefaultValue(parentControl.detector.handle, parameter);
                    if (defaultFloatValue != null)
                    {
                        SettingsValue = defaultFloatValue.Value;
                    }
                    else
                        SettingsValue = 0;

                }
                // After the rebuild nothing is selected, so any match changes the index and fires
                // ctrlMode_SelectionChanged. For example, a stored 100 selects the entry whose Tag
                // value is 100 and commits it when relevant.
                SelectedValue = SettingsValue;

            }//if DoesParameterExist


         
            Update();
        }

        /// <summary>
        /// Update (hide/show) user Control
        /// </summary>
        public void Update()
        {
            if (parentControl == null)
                return;

            //update visibility
            this.Visibility = PiCam.IsParameterRelevant(parentControl.detector.handle, parameter) ? Visibility.Visible : Visibility.Collapsed;
        }

        void ctrlMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The setting is updated even when the parameter is not relevant; in that case only
            // the camera write is skipped.
            SettingsValue = SelectedValue;

            if (PiCam.IsParameterRelevant(parentControl.detector.handle, parameter))
            {
                // The value is read back from the selected entry and committed, and only then does
                // the parent panel refresh.
                parentControl.detector.SetParameterValue(parameter, SelectedValue);
                bool ok = parentControl.detector.CommitParameters();
                
       
                parentControl.Update();

              

            }
        }

        #endregion public methods
    }
}
