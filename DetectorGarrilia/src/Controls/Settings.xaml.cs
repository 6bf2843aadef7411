/*
 * Hosts seven child panels that edit one Detector's settings, and exposes common acquisition
 * values as properties that read and write those panels' controls directly. Init stores the
 * detector. The Loaded handler then passes it to every panel once. SaveSettings asks each panel to
 * write its values back to the detector. Setting IsAcquisitionActive disables or re-enables all
 * panels on the UI thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Hardware.Detector;

namespace DetectorGarrilia.Controls
{
  /// <summary>
  /// Interaction logic for Settings.xaml
  /// </summary>
  public partial class Settings : SettingsUIBase
  {
    /// <summary>
    /// Hides the inherited Application member and reads the shared global instance on every access
    /// instead of storing it.
    /// </summary>
    public new PeldaRa.Library.PlugInSystem.IApplication Application
    {
      get
      {
        return PeldaRa.Library.Global.application;
      }
    }

    /// <summary>
    /// Set by Init. It stays null when Init received something that is not a Detector, and then
    /// loading and saving do nothing.
    /// </summary>
    public Detector detector = null;
    private bool isLoaded = false;
    public Settings()
    {
      InitializeComponent();
      this.Loaded += UserControl_Loaded;
    }

    /// <summary>
    /// Init must run before the control loads. With a null detector this returns without setting
    /// isLoaded, so a later Loaded event can still fill the panels. Once the panels are filled,
    /// isLoaded stops later Loaded events, such as after re-adding to the visual tree, from reading
    /// the detector into them again.
    /// </summary>
    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
      if (detector == null) return;
      if (isLoaded) return;
      try
      {
        ctrlCommonAcqSettings.Init(detector);
        ctrlADC.Init(detector);    
        ctrlROI.Init(detector);
        ctrlSensor .Init(detector);
        ctrlShutter .Init(detector);
        ctrlTrigger.Init(detector);
        ctrlCorrections.Init(detector);
      }
      catch (Exception)
      {        
      }     
      isLoaded = true;
    }

    /// <summary>
    /// Returns false and leaves the field null when the argument is null or not a Detector. It does
    /// not touch the panels; they are filled on Loaded.
    /// </summary>
    public override bool Init(DetectorBase detector)
    {
      this.detector = detector as Detector;
      if (this.detector == null) return false;

      return true;  
    }

    public override void SaveSettings()
    {
      if (detector == null || detector.IsOpen == false) return;
      ctrlCommonAcqSettings.SaveSettings();
      ctrlADC.SaveSettings();
      ctrlROI.SaveSettings();
      ctrlSensor.SaveSettings();
      ctrlShutter.SaveSettings();
      ctrlTrigger.SaveSettings();
      ctrlCorrections.SaveSettings();
    }

    public override double ExposureTimeInMilliseconds
    {
      get
      {
        return ctrlCommonAcqSettings.ctrlExposureTime.ValueInMilliseconds;
      }
      set
      {
        ctrlCommonAcqSettings.ctrlExposureTime.ValueInMilliseconds = value;
      }      
    }

    public override bool UseClosedShutter
    {
      get
      {
        // No selection (-1) reads as not closed.
        if (ctrlShutter.ctrlMode.SelectedIndex < 0) return false;
        return ctrlShutter.ctrlMode.SelectedIndex == 0;
      }
      set
      {
        // True selects "Closed"; false moves off "Closed" and keeps any other mode already selected.
        if (value) ctrlShutter.ctrlMode.SelectedIndex = 0;
        else if (ctrlShutter.ctrlMode.SelectedIndex == 0) ctrlShutter.ctrlMode.SelectedIndex = 1;
      }
    }

    public override bool UseTriggerMode
    {
      get
      {
        // Index 1 is trigger mode. Index 0, no selection or any other index reads as false, and
        // setting false always selects index 0.
        return ctrlTrigger.ctrlSource.SelectedIndex == 1;
      }
      set
      {
        ctrlTrigger.ctrlSource.SelectedIndex = value ? 1 : 0;
      }
    }

    public override int NoOfFrames
    {
      get
      {
        return ctrlCommonAcqSettings.ctrlNumberOfFrames.Value;
      }
      set
      {
        ctrlCommonAcqSettings.ctrlNumberOfFrames.Value = value;
      }
    }

    public override double NoOfFramesTime
    {
      get
      {
        return ctrlCommonAcqSettings.ctrlNumberOfFramesDelay.ValueInMilliseconds;
      }
      set
      {
        ctrlCommonAcqSettings.ctrlNumberOfFramesDelay.ValueInMilliseconds = value;
      }
    }

    public override int NoOfAccumulations
    {
      get
      {
        return ctrlCommonAcqSettings.ctrlNumberOfAccumulations.Value;
      }
      set
      {
        ctrlCommonAcqSettings.ctrlNumberOfAccumulations.Value = value;
      }
    }

    public override bool AccumulationsInBackground
    {
      get
      {
        // IsChecked.Value needs the check box to hold true or false; an indeterminate (null) state
        // makes this getter throw.
        return ctrlCommonAcqSettings.ctrlAccumulationsBackground.IsChecked.Value;
      }
      set
      {
        ctrlCommonAcqSettings.ctrlAccumulationsBackground.IsChecked = value;
      }
    }

    public override bool AccumulationsCalcAverage
    {
      get
      {
        return ctrlCommonAcqSettings.ctrlAccumulationsAverage.IsChecked.Value; 
      }
      set
      {
        ctrlCommonAcqSettings.ctrlAccumulationsAverage.IsChecked = value;
      }
    }

    public override bool IsAcquisitionActive
    {
      set
      {
        // The flag is stored in the base before the UI update. Dispatcher.Invoke runs the update
        // synchronously on the UI thread, so a caller on another thread returns only after the
        // panels are disabled or enabled again.
        base.IsAcquisitionActive = value;
        System.Windows.Application.Current.Dispatcher.Invoke(()=>
        {
          ctrlCommonAcqSettings.IsEnabled = !value;
          ctrlADC.IsEnabled = !value;
          ctrlROI.IsEnabled = !value;
          ctrlSensor.IsEnabled = !value;
          ctrlShutter.IsEnabled = !value;
          ctrlTrigger.IsEnabled = !value;
          ctrlCorrections.IsEnabled = !value;
        });
      }
      get
      {
        return base.IsAcquisitionActive;
      }
    }
  }
}
