/*
 * Shows sensor cooling and geometry controls: temperature set point, current temperature, cooling
 * fan, a custom-sensor popup and a sensor-cleaning popup. Init binds the sub-controls when the
 * detector is open and reads the temperature once. Each popup handler saves its contents when the
 * popup closes, and the set point is applied to the hardware as soon as Return is pressed.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Controls.General;
using PeldaRa.Controls.General.Editors;

using ActiproSoftware.Windows.Controls.Docking;

using DetectorPiCam.Classes;

namespace DetectorPiCam.Controls
{
  public partial class SensorControl : UserControl
  {
    public IApplication Application { get { return Global.application; } }

    public Detector detector = null;
    public Settings parent = null;

    public SensorControl()
    {
      InitializeComponent();
    }

    private void UserControl_Loaded( object sender, RoutedEventArgs e )
    {

    }

    #region PROPERTIES

    #endregion

    #region SUBROUTINES

    public void Init( Detector detector, Settings parentControl )
    {
      parent    = parentControl;
      this.detector   = detector;
      
      if( this.detector == null || this.detector.IsOpen == false ) return;

      ctrlTemperatureSetpoint.Init( this );
      ctrlCurrentTemp.Init( this );
      ctrlDisableCoolingFan.Init( this );

      ctrlCustomSensor.Init( this.detector, parent );
      // The button that opens the custom-sensor editor is shown only when ctrlCustomSensor reports
      // that it is editable.
      if( ctrlCustomSensor.IsEditable ) buttonCustomSensor.Visibility = Visibility.Visible;
      else                              buttonCustomSensor.Visibility = Visibility.Collapsed;

      ctrlSensorCleaning.Init( this.detector, parent );

      UpdateCurrentTemperature();
    }

    #region FUNCTIONS

    public void Update()
    {
      ctrlTemperatureSetpoint.Update();
      ctrlCurrentTemp.Update();
      ctrlDisableCoolingFan.Update();
    }

    #endregion

    public void SaveSettings()
    {
      if( detector == null || detector.IsOpen == false )  return;

      // Only the cooling-fan flag is copied into Settings.Sensor here; the set point and the
      // active area are stored by their own event handlers.
      detector.Settings.Sensor.DisableCoolingFan = ctrlDisableCoolingFan.IsChecked;
    }

    #endregion

    #region SUBROUTINES

    private void UpdateCurrentTemperature()
    {
      ctrlCurrentTemp.Update();
    }

    #endregion

    private void ctrlCustomSensor_PopupClosed( object sender, RoutedEventArgs e )
    {
      // The active area is written back only when width or height differs from Settings.Sensor
      // (for example, 1024 stored and 2048 edited), and it is then persisted with SaveProperties.
      // ctrlCustomSensor.SaveSettings runs again after the branch in either case.
      if( ctrlCustomSensor.ctrlActiveAreaWidth.Value  != detector.Settings.Sensor.ActiveAreaWidth ||
          ctrlCustomSensor.ctrlActiveAreaHeight.Value != detector.Settings.Sensor.ActiveAreaHeight )
      {
        ctrlCustomSensor.SaveSettings();

        detector.Settings.Sensor.ActiveAreaWidth  = ctrlCustomSensor.ctrlActiveAreaWidth.Value;
        detector.Settings.Sensor.ActiveAreaHeight = ctrlCustomSensor.ctrlActiveAreaHeight.Value;
        detector.SaveProperties();

        Image imgWarning = Global.GetImageFromURI( "pack://application:,,,/PeldaRa.Resources;component/Images/Info/Warning.png", 16, 16 );
      }

      ctrlCustomSensor.SaveSettings();
    }

    private void ctrlSensorCleaning_PopupClosed( object sender, RoutedEventArgs e )
    {
      ctrlSensorCleaning.SaveSettings();
    }

    private void ctrlTemperatureSetpoint_ValueChangedByReturnKey( object sender, IntegerValueChangedEventArgs e )
    {
      // The set point is stored first because WriteTemperature is given the stored value; the
      // reading is then refreshed and the settings are persisted.
      detector.Settings.Sensor.TemperatureSetPoint = ctrlTemperatureSetpoint.Value;
      detector.WriteTemperature( detector.Settings.Sensor.TemperatureSetPoint );

      UpdateCurrentTemperature();
      detector.SaveSettings();
    }

    private void btnTempUpdate_Click( object sender, RoutedEventArgs e )
    {
      UpdateCurrentTemperature();
    }

  }
}
