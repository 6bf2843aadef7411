/*
 * Edits data-file options (file name, mode, overwrite confirmation, auto-increment and its start
 * value) through a WPF user control. LoadSettings stores the given detector and fills the controls
 * from that detector's settings, or from the application-wide acquisition settings when the
 * detector or its SettingsBase is null. SaveSettings writes the controls back to the target picked
 * by the stored detector. If LoadSettings was never called, that detector is null and saving goes
 * to the global settings.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Controls.General.Editors;
using PeldaRa.Controls.General;
using PeldaRa.Hardware.Detector;
using PeldaRa.Hardware.Setup;
using PeldaRa.Library;

namespace PeldaRa.Controls.Acquisition;

/// <summary>
/// Interaction logic for SettingsControlDataFile.xaml
/// </summary>
public partial class SettingsControlDataFile : UserControl
{
    public Settings? SettingsControl;
    public Setup? Setup;

    /// <summary>
    /// Set by LoadSettings and read by SaveSettings, so both methods branch on the same detector.
    /// </summary>
    private DetectorBase? Detector;

    public SettingsControlDataFile()
    {
        InitializeComponent();
    }

    // ************************** Load settings ***************************

    public void LoadSettings(DetectorBase? detector)
    {
        Detector = detector;

        // Falls back to the global settings when there is no detector, and also when a detector
        // exists but has no SettingsBase.
        if (detector is not null && detector.SettingsBase is not null)
        {
            // Settings to controls
            ctlFilename.Filename = detector.SettingsBase.DataFile.Filename;
            // The mode is kept as the combo box item index, so reordering its items changes what
            // stored values mean.
            ctrlMode.SelectedIndex = detector.SettingsBase.DataFile.ModeIndex;
            ctrlConfirmOverwrite.IsChecked = detector.SettingsBase.DataFile.ConfirmBeforeOverwriting;
            ctrlAutoIncrementEnable.IsChecked = detector.SettingsBase.DataFile.IsIncrementEnabled;
            ctrlAutoIncrementStartValue.Value = detector.SettingsBase.DataFile.IncrementValue;
        }
        else
        {
            // Load from general settings
            ctlFilename.Filename = Global.application.ApplicationSettings.Settings.AcquisitionGeneral.DataFileName;
            ctrlMode.SelectedIndex = Global.application.ApplicationSettings.Settings.AcquisitionGeneral.DataFileTypeIndex;
            ctrlConfirmOverwrite.IsChecked = Global.application.ApplicationSettings.Settings.AcquisitionGeneral.DataFileConfirmBeforeOverwriting;
            ctrlAutoIncrementEnable.IsChecked = Global.application.ApplicationSettings.Settings.AcquisitionGeneral.IsDataFileIncrementEnabled;
            ctrlAutoIncrementStartValue.Value = Global.application.ApplicationSettings.Settings.AcquisitionGeneral.DataFileIncrementValue;
        }
    }

    // ************************** Save settings ***************************

    public void SaveSettings()
    {
        // The check is repeated at save time, so a SettingsBase that has become null since loading
        // sends the values to the global settings instead.
        if (Detector is not null && Detector.SettingsBase is not null)
        {
            // Controls to settings
            Detector.SettingsBase.DataFile.Filename = ctlFilename.Filename;
            Detector.SettingsBase.DataFile.ModeIndex = ctrlMode.SelectedIndex;
            // IsChecked is a nullable bool, and .Value needs it to hold true or false, not null.
            Detector.SettingsBase.DataFile.ConfirmBeforeOverwriting=ctrlConfirmOverwrite.IsChecked.Value;
            Detector.SettingsBase.DataFile.IsIncrementEnabled = ctrlAutoIncrementEnable.IsChecked.Value;
            Detector.SettingsBase.DataFile.IncrementValue = ctrlAutoIncrementStartValue.Value;
        }
        else
        {
            // Control to general settings
            Global.application.ApplicationSettings.Settings.AcquisitionGeneral.DataFileName = ctlFilename.Filename;
            Global.application.ApplicationSettings.Settings.AcquisitionGeneral.DataFileTypeIndex = ctrlMode.SelectedIndex;
            Global.application.ApplicationSettings.Settings.AcquisitionGeneral.DataFileConfirmBeforeOverwriting = ctrlConfirmOverwrite.IsChecked.Value;
            Global.application.ApplicationSettings.Settings.AcquisitionGeneral.IsDataFileIncrementEnabled = ctrlAutoIncrementEnable.IsChecked.Value;
            Global.application.ApplicationSettings.Settings.AcquisitionGeneral.DataFileIncrementValue = ctrlAutoIncrementStartValue.Value;
        }
    }

}
