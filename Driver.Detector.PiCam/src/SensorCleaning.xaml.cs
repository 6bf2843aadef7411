/*
 * Groups the sensor-cleaning editors. Init binds six sub-controls to this control when the
 * detector is open, Update refreshes them, and the reset button returns each one to its default.
 * SaveSettings copies no values itself; it raises the sensor-cleaning flag and passes the current
 * detector.Settings to SetupDetectorParameters.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Controls.General;

using ActiproSoftware.Windows.Controls.Docking;

using DetectorPiCam.Classes;

namespace DetectorPiCam.Controls
{
  public partial class SensorCleaning : UserControl
  {
    public IApplication Application { get { return Global.application; } }

    public Detector detector = null;
    public Settings parent = null;

    public SensorCleaning()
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
      parent         = parentControl;
      this.detector  = detector;

      // References are stored before the check, so SaveSettings sees the same detector through its
      // own guard even when the detector is null or closed.
      if( this.detector == null || this.detector.IsOpen == false )  return;
      
      ctrlCleanUntilTrigger.Init( this );
      ctrlCleanSerialRegister.Init( this );
      ctrlCleanCycles.Init( this );
      ctrlCleanCycleHeight.Init( this );
      ctrlFinalSectionHeight.Init( this );
      ctrlFinalSections.Init( this );
    }

    #region FUNCTIONS

    public void Update()
    {
      ctrlCleanUntilTrigger.Update();
      ctrlCleanSerialRegister.Update();
      ctrlCleanCycles.Update();
      ctrlCleanCycleHeight.Update();
      ctrlFinalSectionHeight.Update();
      ctrlFinalSections.Update();
    }

    #endregion

    public void SaveSettings()
    {
      if( detector == null || detector.IsOpen == false )  return;

      detector.setupSensorCleaning = true;
      detector.SetupDetectorParameters( detector.Settings );
    }

    #endregion

    /// <summary>
    /// Resetting only changes the editors; nothing reaches the detector until SaveSettings runs,
    /// which SensorControl triggers when its cleaning popup closes.
    /// </summary>
    private void Button_Click( object sender, RoutedEventArgs e )
    {
      ctrlCleanUntilTrigger.SetDefault();
      ctrlCleanSerialRegister.SetDefault();
      ctrlCleanCycles.SetDefault();
      ctrlCleanCycleHeight.SetDefault();
      ctrlFinalSectionHeight.SetDefault();
      ctrlFinalSections.SetDefault();
    }

  }
}
