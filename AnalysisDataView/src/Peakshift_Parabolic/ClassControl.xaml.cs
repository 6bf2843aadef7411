/*
 * Settings panel for the parabolic peak-shift analysis. Init copies the shared Parabolic settings
 * into the controls, and SaveSettings writes every control back into the same object and saves the
 * whole settings file. The two methods mirror each other field by field, so a new setting needs a
 * line in both.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Library;

namespace Analysis.DataView.Peakshift_Parabolic
{
    /// <summary>
    /// Interaction logic for ClassControl.xaml
    /// </summary>
    public partial class ClassControl : PeldaRa.Library.PlugInSystem.AnalysisDataViewUIBase
    {
        public ClassControl()
        {
            InitializeComponent();
        }

        public override bool Init(PeldaRa.Library.PlugInSystem.AnalysisDataViewBase analysisDataViewBase)
        {
            ctrlMode.SelectedIndex = Global.Settings.Parabolic.modeIndex;
            ctrlUseReference.IsChecked = Global.Settings.Parabolic.UseReference;
            ctrlReferencePosition.Value = Global.Settings.Parabolic.ReferencePosition;
            ctrUseIntegralThreshold.IsChecked = Global.Settings.Parabolic.UseIntegralThreshold;
            ctrlIntegralThreshold.Value = Global.Settings.Parabolic.IntegralThreshold;
            ctrlCalcRangePixels.Value = Global.Settings.Parabolic.CalcRange;
            ctrlCalcIntegral.Value = Global.Settings.Parabolic.CalcIntegral;
            ctrlCalcThreshold.Value = Global.Settings.Parabolic.CalcThreshold;

            return true;
        }

        public override void SaveSettings()
        {
            Global.Settings.Parabolic.modeIndex = ctrlMode.SelectedIndex;
            // IsChecked is a nullable bool and .Value throws when it is null, so both check boxes
            // must hold true or false when saving.
            Global.Settings.Parabolic.UseReference = ctrlUseReference.IsChecked.Value;
            Global.Settings.Parabolic.ReferencePosition = ctrlReferencePosition.Value;
            Global.Settings.Parabolic.UseIntegralThreshold = ctrUseIntegralThreshold.IsChecked.Value;
            Global.Settings.Parabolic.IntegralThreshold = ctrlIntegralThreshold.Value;
            Global.Settings.Parabolic.CalcRange = ctrlCalcRangePixels.Value;
            Global.Settings.Parabolic.CalcIntegral = ctrlCalcIntegral.Value;
            Global.Settings.Parabolic.CalcThreshold = ctrlCalcThreshold.Value;

            // Writes the file immediately, including every analysis's settings, not only these.
            Global.SaveSettings();
        }

    }
}
