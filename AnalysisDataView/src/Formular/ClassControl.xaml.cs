/*
 * Binds the text box ctrlFormular to the shared Global.Settings.Formular.formular value: Init
 * copies the stored text into the box, and SaveSettings copies it back and writes the settings
 * file.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Library;
using PeldaRa.Library.Tools;
using PeldaRa.Library.Math;
using PeldaRa.Library.Math.Parser;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Document;

namespace Analysis.DataView.Formular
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
            ctrlFormular.Text = Global.Settings.Formular.formular;

            return true;
        }

        public override void SaveSettings()
        {
            Global.Settings.Formular.formular = ctrlFormular.Text;
            // Without this call the edited text stays only in memory, and the next load reads the
            // old file again.
            Global.SaveSettings();
        }
    }
}
