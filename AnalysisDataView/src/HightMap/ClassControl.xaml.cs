/*
 * Settings panel for the height map with nothing to load: Init always reports success, and saving
 * only persists the shared global settings.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Library.PlugInSystem;

namespace Analysis.DataView.HightMap
{
    /// <summary>
    /// Interaktionslogik für ClassControl.xaml
    /// </summary>
    public partial class ClassControl : AnalysisDataViewUIBase
    {
        public ClassControl()
        {
            InitializeComponent();
        }

        public override bool Init(AnalysisDataViewBase analysisDataViewBase)
        {
            return true;
        }

        public override void SaveSettings()
        {
            Global.SaveSettings();
        }
    }
}
