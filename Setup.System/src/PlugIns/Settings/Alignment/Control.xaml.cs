/*
 * Lets the user pick a spectrometer setup and store an alignment reference for it. Loading fills
 * the setup selector from the global setup file and preselects the active setup, and each new
 * selection copies that setup's light source into the laser name box. The align button stores a
 * grayscale copy of the acquisition's first frame, the laser name and, in some cases, a filter
 * position in Settings, then writes Settings to disk. LoadSettings reads the same file back. The
 * move button applies only the mirror positions of the selected setup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using PeldaRa.Controls.Selection;
using PeldaRa.Hardware.ArduinoHardware;
using PeldaRa.Hardware.Spectrometer;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Library.Tools;

namespace PeldaRa.PlugIns.Settings.Alignment
{
    /// <summary>
    /// Interaction logic for Control.xaml
    /// </summary>
    public partial class Control : PlugInBase
    {
        string selectedConfiguration = "";
        bool newConfig = false;

        /// <summary>
        /// LoadSettings replaces this instance, so references taken before loading go stale.
        /// </summary>
        public Settings Settings = new Settings();

        public Control()
        {
            InitializeComponent();

            // In design mode the selection handler is never attached, so the laser name box is not
            // filled there.
            if (DesignerProperties.GetIsInDesignMode(this)) return;


            ctrlSetupSelection.SelectionChanged += ctrlSetupSelection_SelectionChanged;
        }

        public void LoadSettings()
        {
            // The path is the executing assembly's folder plus Alignment.settings, and
            // SaveSettings builds the same path; change both together.
            string filename = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\Alignment.settings";
            // When the file is missing, the current Settings stay as they are.
            if (System.IO.File.Exists(filename))
            {
                try
                {
                    Settings = JsonHelpers.CreateFromJsonFile<Settings>(filename);
                }
                catch (Exception)
                {
                    // Any read or parse failure falls back to default values instead of throwing.
                    Settings = new Settings();
                }
            }
        }

        public void SaveSettings()
        {
            string filename = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\Alignment.settings";
            // The whole file is overwritten, reference frame included.
            JsonHelpers.WriteTextObject(filename, Settings);


        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this)) return;

            Global.application = Application;

            if (PeldaRa.Library.Global.SetupFile != null)
            {
                // Setups are listed only when a setup file is loaded; the one preselected is named
                // by the general ActiveSetup setting.
                ctrlSetupSelection.Items = PeldaRa.Library.Global.SetupFile.Setups;
                ctrlSetupSelection.SelectedSetupByName = Application.ApplicationSettings.Settings.General.ActiveSetup;
            }

            if (!Application.CheckUserLevel(UserLevels.Installer, false))
            {
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
           
        }

        public override void Closing()
        {
            // The unload handler is reused with null arguments, so it must not depend on them.
            UserControl_Unloaded(null, null);

            base.Closing();
        }


        private void ctrlSetupSelection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // When the selection is cleared, the laser name keeps its previous text.
            if (ctrlSetupSelection != null && ctrlSetupSelection.SelectedSetup != null)
            {
                ctrlLaserName.Text = ctrlSetupSelection.SelectedSetup.LightSource;
            }
        }

        private void btnAlign_Click(object sender, RoutedEventArgs e)
        {

            // Of the buttons that can share this handler, only the save-reference button acts.
            if (sender == btnAlignSaveReference)
            {
                // Nothing is stored unless a document with data exists and a setup is selected.
                if (acqControl.Document != null &&
                    acqControl.Document.HasData && ctrlSetupSelection.SelectedSetup != null)
                {
                    // Cloning keeps the frame's other fields; only Data is swapped for the
                    // grayscale version, which uses the document's color mode.
                    PeldaRa.Document.Frame dst = acqControl.Document.Frames[0].Clone();
                    dst.Data = acqControl.Document.Frames[0].GetDataAsGrayscale(acqControl.Document.ColorMode);
                    Settings.FrameReferenceImage = dst;
                    Settings.Laser = ctrlLaserName.Text;
                    var motors = ctrlSetupSelection.SelectedSetup.GetMotorsByType(eMotorType.FilterWheel,true);
                    var motors2 = ctrlSetupSelection.SelectedSetup.GetMotorsByType(eMotorType.FilterWheel2,true);
                    motors.AddRange(motors2);

                    // The filter position is recorded only when exactly one motor of type FilterWheel
                    // or FilterWheel2 exists. With none or several, the previous FilterPosition is
                    // kept.
                    if (motors.Count == 1)
                    {
                        Settings.FilterPosition = motors[0].ReadPosition();
                    }

                    // The reference is written at once, so no separate save step is needed.
                    SaveSettings();
                }
            }
        }

        private void btnSetupMove_Click(object sender, RoutedEventArgs e)
        {
            // Grating and slits are left untouched; only mirrors move.
            if (ctrlSetupSelection.SelectedSetup != null) ctrlSetupSelection.SelectedSetup.SetSetup(new SetSpectrometerArgs() { SetMirrors = true, SetGrating = false, SetSlits = false}, true);
        }
    }
}
