/*
 * Settings panel for the curve-fit peak shift: Init copies the shared Global.Settings.Peakshift
 * values into its controls, and SaveSettings writes them back and persists them. The balance-point
 * panel edits these same settings, so a change in one panel shows in the other.
 */
using System.Windows.Controls;
using PeldaRa.Library.PlugInSystem;

namespace Analysis.DataView.Peakshift_CurveFit
{
    public partial class ClassControl : AnalysisDataViewUIBase
    {
        public ClassControl()
        {
            InitializeComponent();
        }

        public override bool Init(AnalysisDataViewBase analysisDataViewBase)
        {
            // Index 0 selects the relative shift; any other index selects the absolute position.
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

            // Persists the settings once all fields are written.
            Global.SaveSettings();
        }
    }
}
