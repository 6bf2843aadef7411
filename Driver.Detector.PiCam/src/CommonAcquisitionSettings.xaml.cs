/*
 * Edits a detector's common acquisition settings (exposure, intensifier, accumulations, frames,
 * on-CCD accumulations and safe mode) and imports or exports a whole settings file. Init copies
 * values from detector.Settings into the editors, lets the sub-controls initialise themselves
 * against this control, and then calls Update. Update refreshes the sub-controls and derives the
 * visibility of the intensifier group and the advanced stack from theirs. SaveSettings copies the
 * editor values back, marks the common section and hands the whole Settings object to the
 * detector. SaveSettings does nothing unless the stored detector is open.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

using PeldaRa.Library;
using PeldaRa.Library.File;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Library.Tools;
using PeldaRa.Controls.General;
using PeldaRa.Controls.General.Editors;

using ActiproSoftware.Windows.Controls.Docking;

using DetectorPiCam.Classes;
using Button = System.Windows.Controls.Button;

namespace DetectorPiCam.Controls
{
  public partial class CommonAcquisitionSettings : UserControl
  {
    public IApplication Application { get { return Global.application; } }

    public Detector detector = null;
    public Settings parent = null;

    public CommonAcquisitionSettings()
    {
      InitializeComponent();
    }

    #region PROPERTIES

    #endregion

    #region SUBROUTINES

    private void UserControl_Loaded( object sender, RoutedEventArgs e )
    {

    }

    public void Init( Detector detector, Settings parentControl )
    {
      this.detector = detector;
      this.parent = parentControl;

      // With a null or closed detector the method stops after storing the references, so no
      // sub-control is initialised and Update is not called.
      if( this.detector == null || this.detector.IsOpen == false )  return;

      ctrlExposureTime.Init( this );

      ctrlEnableIntensifier.Init( this );
      ctrlEnableRFModulation.Init( this );
      ctrlIntensifierGain.Init( this );
      ctrlemICCDGain.Init( this );

      ctrlAdvanced.Init( this.detector, this );

      ctrlOnCCDAccumulations.Init( this );

      // Plain editors are filled straight from Settings.Common and Settings.View here, while the
      // exposure, intensifier and on-CCD controls were initialised by their own Init calls above.
      ctrlNumberOfAccumulations.Value            = this.detector.Settings.Common.NumberOfAccumulations;
      ctrlAccumulationsBackground.IsChecked      = this.detector.Settings.Common.AccumulationsInBackground;
      ctrlAccumulationsAverage.IsChecked         = this.detector.Settings.Common.AccumulationsCalcAverage;
      ctrlGeneralAccumulationsViewAverage.IsChecked = this.detector.Settings.View.UseMultiplicationFactor;

      ctrlNumberOfFrames.Value                   = this.detector.Settings.Common.NumberOfFrames;
      ctrlFramesBackground.IsChecked             = this.detector.Settings.Common.FramesInBackground;
      // The delay is held in milliseconds together with its display unit, and SaveSettings writes
      // both back as a pair.
      ctrlNumberOfFramesDelay.ValueInMilliseconds = this.detector.Settings.Common.NumberOfFramesDelay; 
      ctrlNumberOfFramesDelay.Unit                = this.detector.Settings.Common.NumberOfFramesDelayUnit;

      ctrlOnCCDAccumulations.Value               = this.detector.Settings.Common.OnCCDAccumulations;

      ctrlUseSafeMode.IsChecked                  = this.detector.Settings.Common.UseSafeMode;

      Update();
    }

    public void Update()
    {
      // Sub-controls are refreshed first because the group visibilities computed below read their
      // Visibility values.
      ctrlExposureTime.Update();

      ctrlEnableIntensifier.Update();
      ctrlEnableRFModulation.Update();
      ctrlIntensifierGain.Update();
      ctrlemICCDGain.Update();

      ctrlAdvanced.Update();

      ctrlOnCCDAccumulations.Update();

      groupIntensifier.Visibility = ( ctrlEnableIntensifier.Visibility  == Visibility.Collapsed &&
                                      ctrlEnableIntensifier.Visibility  == Visibility.Collapsed && 
                                      ctrlEnableIntensifier.Visibility  == Visibility.Collapsed ) ? Visibility.Collapsed : Visibility.Visible;

      // The advanced stack is hidden only when both phosphor decay controls inside ctrlAdvanced
      // are collapsed; if either one is visible, the stack stays shown.
      stackAdvanced.Visibility    = ( ctrlAdvanced.ctrlPhosphorDecayDelay.Visibility == Visibility.Collapsed &&
                                      ctrlAdvanced.ctrlPhosphorDecayDelayResolution.Visibility  == Visibility.Collapsed ) ? Visibility.Collapsed : Visibility.Visible;
    }

    public void SaveSettings()
    {
      if( detector == null || detector.IsOpen == false )  return;

      detector.Settings.Common.ExposureTimeMilliseconds        = ctrlExposureTime.ValueInMilliseconds;
      detector.Settings.Common.ExposureTimeUnit                = ctrlExposureTime.Unit;

      detector.Settings.Common.NumberOfAccumulations           = ctrlNumberOfAccumulations.Value;
      // IsChecked.Value throws InvalidOperationException if a check box is in the indeterminate
      // (null) state.
      detector.Settings.Common.AccumulationsInBackground       = ctrlAccumulationsBackground.IsChecked.Value;
      detector.Settings.Common.AccumulationsCalcAverage        = ctrlAccumulationsAverage.IsChecked.Value;
      detector.Settings.View.UseMultiplicationFactor           = ctrlGeneralAccumulationsViewAverage.IsChecked.Value;

      detector.Settings.Common.NumberOfFrames                  = ctrlNumberOfFrames.Value;
      detector.Settings.Common.FramesInBackground              = ctrlFramesBackground.IsChecked.Value;
      detector.Settings.Common.NumberOfFramesDelay             = ctrlNumberOfFramesDelay.ValueInMilliseconds;
      detector.Settings.Common.NumberOfFramesDelayUnit         = ctrlNumberOfFramesDelay.Unit;

      detector.Settings.Common.OnCCDAccumulations              = ctrlOnCCDAccumulations.Value;

      detector.Settings.Common.UseSafeMode                     = ctrlUseSafeMode.IsChecked.Value;

      // The common-section flag is raised before the full Settings object is passed to
      // SetupDetectorParameters; SensorCleaning does the same with setupSensorCleaning.
      detector.setupCommon = true;
      detector.SetupDetectorParameters( detector.Settings );
    }

    #endregion

    /// <summary>
    /// Frame delays only matter between frames, so a value of 1 or less disables stackDeltaT and a
    /// value of 2 or more enables it.
    /// </summary>
    private void ctrlNumberOfFrames_ValueChanged( object sender, IntegerValueChangedEventArgs e )
    {
      // The handler can fire while the XAML is still loading, before stackDeltaT has been created,
      // so it returns until that element exists.
      if( stackDeltaT == null ) return;

      // Enable Frame Delays
      if( ctrlNumberOfFrames.Value > 1 )  stackDeltaT.IsEnabled = true;
      else                                stackDeltaT.IsEnabled = false;
    }

    private void btnFile_Click( object sender, RoutedEventArgs e )
    {
      Button button = sender as Button;
      if( button == null ) return;

      // Construct file names with paths
      System.Reflection.Assembly Assembly = System.Reflection.Assembly.GetExecutingAssembly();

      // Builds a default name from the plug-in assembly path. For example, C:\Plugins\X.dll with
      // detector name Cam1 becomes C:\Plugins\X_Cam1.settings, and the next line drops the colon
      // to give C\Plugins\X_Cam1.settings.
      string filename = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace( ".dll", "_" + detector.Name + ".settings" );
      filename = filename.Replace( ":", "" );
      // That name goes through GetFilenameWithoutExtension and gets the .settings extension again.
      // The result is appended to SettingsCamerasPath and used as the initial name for the import
      // dialog.
      string settingsFileName = PeldaRa.Library.File.Tools.GetFilenameWithoutExtension( filename, false ) + ".settings";
  
      filename = PeldaRa.Library.Global.SettingsCamerasPath + settingsFileName;

      string file;

      // The button's Tag selects the action; any Tag other than import or export does nothing.
      switch( (string)button.Tag )
      {
        case "import":
          file = FileDialogs.OpenFileDialog( filename, "*.settings", "Settings-File", Global.SettingsCamerasPath );
          // A null or empty result means the dialog was cancelled.
          if( String.IsNullOrEmpty( file ) == true )  break;

          try
          {
            // If LoadFromFile throws, detector.Settings keeps its previous object. Once it
            // returns, the new object replaces the old one and the whole settings UI is
            // re-initialised from it through SettingsControl.Init.
            this.detector.Settings = Classes.Settings.LoadFromFile( file );
            this.detector.SettingsControl.Init( this.detector );
          }
          catch( Exception )
          {
            MessageBox.Show( "Failed to load settings!" );
          }
          break;
        case "export":
          // Export starts from an empty file name, unlike import, and writes the in-memory
          // Settings, so editor changes not yet copied by SaveSettings are not in the file.
          file = FileDialogs.SaveFileDialog( "", "*.settings", "Settings-File", Global.SettingsCamerasPath );
          if( String.IsNullOrEmpty( file ) == true )  break;

          try
          {
            this.detector.Settings.SaveToFile( file );
          }
          catch( Exception )
          {
            MessageBox.Show( "Failed to save settings!" );
          }
          break;
      }
    }

    private void ctrlNumberOfAccumulations_ValueChanged( object sender, IntegerValueChangedEventArgs e )
    {
      
    }

    private void ctrlAdvanced_PopupClosed( object sender, RoutedEventArgs e )
    {
      
    }

  }
}
