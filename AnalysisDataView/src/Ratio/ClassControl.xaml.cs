/*
 * Settings panel for the ratio analysis, mirroring the shared Ratio settings. Init fills the two
 * position fields, the search switch and the search range from them. SaveSettings copies the
 * controls back and writes the settings file.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Library;
using PeldaRa.Library.Tools;
using PeldaRa.Library.Math;
using PeldaRa.Library.Math.Parser;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Document;

namespace Analysis.DataView.Ratio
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
            ctrlRefPosition.Value = Global.Settings.Ratio.Pos1;
            ctrlRatioPosition.Value = Global.Settings.Ratio.Pos2;
            ctrlSearchEnabled.IsChecked = Global.Settings.Ratio.searchEnabled;
            ctrlSearchArea.Value = Global.Settings.Ratio.searchRange;

            return true;
        }


        public override void SaveSettings()
        {
            Global.Settings.Ratio.Pos1 = ctrlRefPosition.Value;
            Global.Settings.Ratio.Pos2 = ctrlRatioPosition.Value;
            // IsChecked.Value throws if the check box is left in the indeterminate null state.
            Global.Settings.Ratio.searchEnabled = ctrlSearchEnabled.IsChecked.Value;
            Global.Settings.Ratio.searchRange = ctrlSearchArea.Value;

            // Saves every analysis's settings, not only the ratio ones.
            Global.SaveSettings();
        }
    }
}
