/*
 * Hosts the advanced ADC settings group. Init stores the detector and the owning settings control,
 * and initialises ctrlCorrectPixelBias only when the detector is open. Update forwards refreshes
 * to that control.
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
  public partial class AdcAdvanced : UserControl
  {
    public IApplication Application { get { return Global.application; } }

    public Detector detector = null;
    public Settings parent = null;

    public AdcAdvanced()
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
      parent = parentControl;

      // The fields are assigned before this check, so a null or closed detector still leaves them
      // set while ctrlCorrectPixelBias stays uninitialised; SaveSettings uses the same guard.
      if( this.detector == null || this.detector.IsOpen == false )  return;

      ctrlCorrectPixelBias.Init( this );
    }

    public void Update()
    {
      ctrlCorrectPixelBias.Update();
    }

    public void SaveSettings()
    {
      if( detector == null || detector.IsOpen == false )  return;
    }

    #endregion

  }
}
