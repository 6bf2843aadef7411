/*
 * Hosts the user interface for one motorized stage. On load it opens the stage, binds the three
 * axis controls and mirrors the power state. After that, a 200 ms dispatcher timer repeatedly
 * calls Update to refresh positions and the autofocus-control status. Update reports X/Y movement
 * through StagePositionChanged and reacts to a Stop state by switching autofocus control off. The
 * constructor only shows or hides toolbars and the AFC group according to the stage's
 * capabilities, and because the timer starts on load and stops on unload, StartTimer and StopTimer
 * must be called in pairs.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Library.PlugInSystem;
using System.Windows.Media.Media3D;
using PeldaRa.Library.PlugInSystem.MotorizedStage;
using System.Windows.Threading;




namespace MotorizedStage.Control
{
  /// <summary>
  /// Interaktionslogik für plugincontrol.xaml
  /// </summary>
  public partial class PlugInControl : PlugInBase
  {


    /// <summary>
    /// Stage instance
    /// </summary>
    private StageBase stage = null;

    PeldaRa.Document.Document newDoc = null;

    int posCnt = 0;

    /// <summary>
    /// contains last values used for status check
    /// </summary>
    Point3D oldPosition;


    /// <summary>
    /// status polling timer
    /// </summary>
    System.Windows.Threading.DispatcherTimer timer = null;


    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="stage"></param>
    public PlugInControl(StageBase stage)
    {
      InitializeComponent();

      this.stage = stage;


      if (stage.PowerSwitchesAvailable)
        toolBarPower.Visibility = Visibility.Visible;
      else
        toolBarPower.Visibility = Visibility.Collapsed;


      if (stage.AutofocusAvailable)
        toolBarAutofocus.Visibility = Visibility.Visible;
      else
        toolBarAutofocus.Visibility = Visibility.Collapsed;


      // When the stage supports AFC, the control gets the larger initial width so the AFC group
      // fits; otherwise the group is collapsed and the narrower width is used.
      if (stage.AFCAvailable)
      {
        InitialWidth = 393;
        groupAFC.Visibility = Visibility.Visible;
      }
      else
      {
        InitialWidth = 248;
        groupAFC.Visibility = Visibility.Collapsed;
      }


      // set up position update polling
      timer = new System.Windows.Threading.DispatcherTimer(DispatcherPriority.Background, Dispatcher);
      // Ticks every 200 ms at background priority on this control's dispatcher, so Update runs on
      // the UI thread and can touch controls directly; the Tick handler is attached in StartTimer,
      // not here.
      timer.Interval = new TimeSpan(0, 0, 0, 0, 200);

    }



    /// <summary>
    /// read current position values from stages, and display them
    /// </summary>
    void Update()
    {
      // Any exception is caught and dropped so the timer keeps ticking; a failed read skips the
      // rest of this pass, possibly after some axes were already refreshed.
      try
      {
        // update the position of all axes. show may be limited, so get back the real position
        double valX = xAxis.UpdatePosition();
        double valY = yAxis.UpdatePosition();
        double valZ = zAxis.UpdatePosition();

        // if the position really changed, notify other components (like spectrograph centering control)
        if (valX != oldPosition.X || valY != oldPosition.Y)
        {
          // Only X or Y changes trigger the notification, and Z is stored only alongside them. An
          // axis returns NaN while its field has focus or its position is unknown, and NaN never
          // equals the stored value, so in that case the notification fires on every tick. Because
          // oldPosition starts at 0,0,0, the first nonzero X or Y reading notifies as well.
          oldPosition.X = valX;
          oldPosition.Y = valY;
          oldPosition.Z = valZ;

          stage.StagePositionChanged();
        }

        // AFC
        switch (stage.AdFoConState)
        {
          case AFCState.None: break; // do nothing
          case AFCState.Searching: ctrlAFCStatus.Text = "Searching"; break;
          case AFCState.SearchReference: ctrlAFCStatus.Text = "Reference"; break;
          // Stop is handled once: autofocus is switched off, the buttons are reset and the state
          // is set back to None, so later ticks leave the text at Stopped without calling AFC_Stop
          // again.
          case AFCState.Stop: AFC_Stop(); ctrlAFCStatus.Text = "Stopped"; stage.AdFoConState = AFCState.None; break;
          case AFCState.OutOfRange: ctrlAFCStatus.Text = "Out of Range"; break;
          case AFCState.InFocus: ctrlAFCStatus.Text = "In Focus"; break;
        }
      }
      catch (Exception)
      {
      }

    }


    /// <summary>
    /// position update polling
    /// </summary>
    public void StartTimer()
    {
      // Each call adds another Tick handler, so calling this twice without StopTimer makes Update
      // run twice per tick; StopTimer removes only one subscription.
      timer.Tick += new EventHandler(timer_Tick);
      timer.Start();
    }
    void timer_Tick(object sender, EventArgs e)
    {
      Update();
    }


    /// <summary>
    /// stop status polling
    /// </summary>
    public void StopTimer()
    {
      timer.Stop();
      timer.Tick -= new EventHandler(timer_Tick);
    }




    /// <summary>
    /// Opens the stage link, and a failure is only reported while setup continues. It then
    /// initializes the axis controls, enables each axis group only if its axis exists, and sets the
    /// power buttons so that only the opposite action is clickable before polling starts.
    /// </summary>
    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
      // open stage communication
      if (!stage.Open())
        Application.UserInterface.AddMessage("Could not open communication for motorized stage '" + stage.Name + "' !");

      // Axis control
      xAxis.Init(stage, stage.xAxis);
      yAxis.Init(stage, stage.yAxis);
      zAxis.Init(stage, stage.zAxis);

      groupX.IsEnabled = stage.xAxis.IsAvailable;
      groupY.IsEnabled = stage.yAxis.IsAvailable;
      groupZ.IsEnabled = stage.zAxis.IsAvailable;


      // Power toggle buttons
      Boolean power = stage.IsControllerPowerEnabled;
      btnPowerOn.IsEnabled = !power;
      btnPowerOff.IsEnabled = power;
      if (power) imgPowerOff.Visibility = Visibility.Collapsed;
      else imgPowerOff.Visibility = Visibility.Visible;


      StartTimer();
    }

    /// <summary>
    /// Stops polling first, then clears Global.ControlStage.
    /// </summary>
    private void UserControl_Unloaded(object sender, RoutedEventArgs e)
    {
      StopTimer();


      // reset global control stage
      Global.ControlStage = null;
    }


    /// <summary>
    /// update position data
    /// </summary>
    private void btnUpdate_Click(object sender, RoutedEventArgs e)
    {
      Update();
    }





    private void btnAutofocusStart_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        btnAF.IsEnabled = false;
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
      }
      finally
      {
        btnAF.IsEnabled = true;
      }


    }




    /// <summary>
    /// Shared handler for both power buttons, told apart by sender. The button and image state
    /// follows the requested value rather than being read back from the stage, and if
    /// SetControllerPower throws, the UI stays unchanged.
    /// </summary>
    private void btnPower_Click(object sender, RoutedEventArgs e)
    {
      if (sender == btnPowerOn)
      {
        stage.SetControllerPower(true);
        btnPowerOn.IsEnabled = false;
        btnPowerOff.IsEnabled = true;
        imgPowerOff.Visibility = Visibility.Collapsed;
      }
      else if (sender == btnPowerOff)
      {
        stage.SetControllerPower(false);
        btnPowerOn.IsEnabled = true;
        btnPowerOff.IsEnabled = false;
        imgPowerOff.Visibility = Visibility.Visible;
      }
    }


    private void btnAF_Click(object sender, RoutedEventArgs e)
    {

    }


    /// <summary>
    /// Autofocus control
    /// </summary>
    /// 
    private void AFC_Start()
    {
      // get current setup (needed for excitation and zoom factor!)
      PeldaRa.Controls.Acquisition.AcquisitionWindow acqWin = Application.Acquisition.OpenAcquisitionWindow(true, false) as PeldaRa.Controls.Acquisition.AcquisitionWindow;
      // Each missing link in the chain of window, acquisition control and selected setup aborts
      // with a message before anything is sent to the stage.
      if (acqWin == null)
      {
        MessageBox.Show("An acquisition window is needed to recognize the setup. Please open one and move the selected setup before.", "Select Setup",
        MessageBoxButton.OK, MessageBoxImage.Asterisk);
        return;
      }
      PeldaRa.Controls.Acquisition.AcquisitionControl acqControl = acqWin.AcquisitionControl;
      if (acqControl == null)
      {
        MessageBox.Show("An acquisition window is needed to recognize the setup. Please open one and move the selected setup before.", "Select Setup",
              MessageBoxButton.OK, MessageBoxImage.Asterisk);
        return;
      }
      PeldaRa.Hardware.Setup.Setup setup = acqControl.SettingsControl.SelectedSetup;
      if (setup == null)
      {
        MessageBox.Show("There is no setup selected. Please open one and move the selected setup before.", "Select Setup",
                          MessageBoxButton.OK, MessageBoxImage.Asterisk);
        return;
      }

      try
      {
        // get selected control mode
        AFCMode mode = AFCMode.Raman;
        // IsChecked is a nullable bool, so comparing with true treats an unset radio as unchecked;
        // Raman and Stop are the defaults.
        if (ctrlAFC_ModeWhitelight.IsChecked == true)
          mode = AFCMode.Whitelight;
        // get OOR behavior
        AFCFailureMode failuremode = AFCFailureMode.Stop;
        if (ctrlAFC_FailureSearchReference.IsChecked == true)
          failuremode = AFCFailureMode.Reference;

        // Starts AFC at the current Z position. If that position is unknown, Value throws and the
        // message box below shows the error, leaving the buttons unchanged.
        stage.EnableAFC(stage.zAxis.PositionInMillimeter.Value, setup.LaserWavelength, mode, failuremode, PeldaRa.Library.Global.Hardware.SelectedObjective.Magnification);

        // change control status
        btnAFCOn.IsEnabled = false;
        btnAFCOff.IsEnabled = true;
      }
      catch (Exception escan)
      {
        string scanErr = escan.Message;
        MessageBox.Show(scanErr, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
      }

    }

    private void AFC_Stop()
    {
      try
      {
        // Errors while disabling are dropped, and the buttons are then left as they were.
        stage.DisableAFC();
        // change control status
        btnAFCOn.IsEnabled = true;
        btnAFCOff.IsEnabled = false;
      }
      catch (Exception)
      {
      }
    }


    private void btnAFC_Click(object sender, RoutedEventArgs e)
    {
      // One handler serves both AFC buttons, and which action runs depends on sender.
      if (sender == btnAFCOn)
      {
        AFC_Start();
      }
      else if (sender == btnAFCOff)
      {
        AFC_Stop();
      }
    }

  }



}
