/*
 * Settings panel for the balance-point peak shift: Init copies the shared
 * Global.Settings.Peakshift values into its controls, and SaveSettings writes them back and
 * persists them. The curve-fit panel edits the same settings object.
 */
using System.Windows.Controls;
using PeldaRa.Library.PlugInSystem;

namespace Analysis.DataView.Peakshift_BalancePoint
{
    public partial class ClassControl : AnalysisDataViewUIBase
    {
        public ClassControl()
        {
            InitializeComponent();
        }

        public override bool Init(AnalysisDataViewBase analysisDataViewBase)
        {
            // Index 0 selects the relative shift in the analysis; any other index selects the
            // absolute position.
            ctrlMode.SelectedIndex = Global.Settings.Peakshift.modeIndex;
            ctrlUseReference.IsChecked = Global.Settings.Peakshift.UseReference;
            ctrlReferencePosition.Value = Global.Settings.Peakshift.ReferencePosition;

            ctrUseIntegralThreshold.IsChecked = Global.Settings.Peakshift.UseIntegralThreshold;
            ctrlIntegralThreshold.Value = Global.Settings.Peakshift.IntegralThreshold;

            return true;
        }

        public override void SaveSettings()
        {
            Global.Settings.Peakshift.modeIndex = ctrlMode.SelectedIndex;
            // IsChecked.Value throws if a checkbox is in the indeterminate (null) state, so these
            // boxes are expected to be two-state.
            Global.Settings.Peakshift.UseReference = ctrlUseReference.IsChecked.Value;
            Global.Settings.Peakshift.ReferencePosition = ctrlReferencePosition.Value;

            Global.Settings.Peakshift.UseIntegralThreshold = ctrUseIntegralThreshold.IsChecked.Value;
            Global.Settings.Peakshift.IntegralThreshold = ctrlIntegralThreshold.Value;

            // Persists the updated settings after all fields are written.
            Global.SaveSettings();
        }
    }
}
