/*
 * Loads one SettingsUsage object into mode radio buttons, rough and fine range and step fields and
 * a fine-enabled check box, and writes them back to the given object in Exit.
 */
using System.Windows;
using System.Windows.Controls;

namespace Setup.AutoAlignment
{
    /// <summary>
    /// Interaction logic for SettingsControlUsage.xaml
    /// </summary>
    public partial class SettingsControlUsage : UserControl
    {
        #region Construction

        public SettingsControlUsage()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Methods

        internal void Init(SettingsUsage settings)
        {
            // Only Mapping and Cross set a button; any other mode leaves both buttons as they
            // were.
            switch (settings.Mode)
            {
                case JobModes.Mapping:
                    this.CtrlModeMapping.IsChecked = true;
                    break;

                case JobModes.Cross:
                    this.CtrlModeCross.IsChecked = true;
                    break;
            }

            this.ctrlRoughRange.Value = settings.RangeRough;
            this.ctrlRoughSteps.Value = settings.StepsRough;

            this.ctrlFineIsEnabled.IsChecked = settings.FineIsEnabled;
            this.ctrlFineRange.Value = settings.RangeFine;
            this.ctrlFineSteps.Value = settings.StepsFine;
        }

        internal void Exit(SettingsUsage settings)
        {
            // Every state other than Mapping checked is stored as Cross, so a mode not matched in
            // Init comes back as Cross unless Mapping was already checked.
            settings.Mode = (this.CtrlModeMapping.IsChecked.Value ? JobModes.Mapping : JobModes.Cross);

            settings.RangeRough = this.ctrlRoughRange.Value;
            settings.StepsRough = this.ctrlRoughSteps.Value;

            settings.FineIsEnabled = this.ctrlFineIsEnabled.IsChecked.Value;
            settings.RangeFine = this.ctrlFineRange.Value;
            settings.StepsFine = this.ctrlFineSteps.Value;
        }

        #endregion
    }
}
