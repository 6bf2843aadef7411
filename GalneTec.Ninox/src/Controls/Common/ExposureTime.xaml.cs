/*
 * Connects an exposure-time editor to Settings.Common of the parent CommonAcquisitionSettings
 * control's detector. The setting is exchanged with the editor in milliseconds, while the editor's
 * display unit is stored separately in ExposureTimeUnit. Init copies both into the editor. Changes
 * are written back only from the editor's return-key value event, which stores both value and
 * unit.
 */
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls;
using PeldaRa.Controls.Editors;
using PeldaRa.Controls.General.Editors;
using GalneTec.Ninox.Controls.Common;

namespace GalneTec.Ninox.Controls.Common
{
	public partial class ExposureTime : UserControl
    {
        #region Init
        public ExposureTime()
		{
			this.InitializeComponent();
        }
        #endregion

        #region helper
        internal CommonAcquisitionSettings parentControl = null;
        public double SettingsValue
        {
            get { return parentControl.detector.Settings.Common.ExposureTimeMilliseconds; }
            set { parentControl.detector.Settings.Common.ExposureTimeMilliseconds = value; }
        }
        public double Value { get { return ctrlValue.Value; } set { ctrlValue.Value = value; } }
        public double ValueInMilliseconds { get { return ctrlValue.ValueInMilliseconds; } set { ctrlValue.ValueInMilliseconds = value; } }
        public TimeUnit Unit { get { return ctrlValue.Unit; } set { ctrlValue.Unit = value; } }
        #endregion
        
        #region Methods
        public void Init(CommonAcquisitionSettings parentControl)
        { 
            this.parentControl = parentControl;

            // The millisecond value is loaded first, and then the saved display unit is restored.
            ValueInMilliseconds = SettingsValue;
            ctrlValue.Unit = parentControl.detector.Settings.Common.ExposureTimeUnit;
        }
        public void Update()
        {
            if (parentControl == null)
                return;
        }
        #endregion

        private void ctrlValue_ValueChangedByReturnKey(object sender, DoubleValueChangedEventArgs e)
        {
            // Both the millisecond value and the current unit are saved, so the next Init shows
            // the same unit.
            SettingsValue = ValueInMilliseconds;

            parentControl.detector.Settings.Common.ExposureTimeUnit = ctrlValue.Unit;
        }
    }
}
