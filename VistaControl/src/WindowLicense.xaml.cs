/*
 * Fills in the status, file and feature texts from the IApplication in its public field. The file
 * line only shows the expected path and does not check that the file exists.
 */
using System.IO;
using System.Reflection;
using System.Windows;
using PeldaRa.Library.PlugInSystem;

namespace PeldaRa
{
    /// <summary>
    /// Shows the state of the licence key and of each licensed feature, as the application's own
    /// check reports them.
    /// </summary>
    public partial class WindowLicense : PeldaRa.Controls.General.Windows.Window
    {
        /// <summary>
        /// The caller sets this before OnLoaded runs, because OnLoaded reads it without checking
        /// it.
        /// </summary>
        public IApplication application = null;

        public WindowLicense()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            textStatus.Text = "Licence key: " + (application.IsKeyAvailable ? "available" : "not available");
            // The licence file is looked for beside the running assembly, not in the current
            // working directory.
            textFile.Text = "Licence file: " + Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "license.lic");

            // Only these six features are listed, one line each, in this order.
            eKeyFeature[] features = { eKeyFeature.Application, eKeyFeature.StageControl, eKeyFeature.Cryostat, eKeyFeature.Polarization, eKeyFeature.AFM, eKeyFeature.PvCamNet };
            foreach (eKeyFeature feature in features)
                listFeatures.Items.Add(feature + ": " + (application.IsFeatureAvailable(feature) ? "available" : "not available"));
        }
    }
}
