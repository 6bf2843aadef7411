/*
 * Lets the user pick a calibration plug-in for a setup and hosts the chosen plug-in's own settings
 * control. The constructor fills the combo box with a fresh instance of each plug-in. Init selects
 * the setup's calibration by name and loads its settings string. Each later selection change
 * assigns the chosen instance to the setup held by SettingsControl and saves all setups, so the
 * owner must set SettingsControl for selections to reach a setup.
 */
#region Using Directives

using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

using PeldaRa.Hardware;
using PeldaRa.Hardware.Setup;

using PeldaRa.Library;
using PeldaRa.Controls.General;
using PeldaRa.Library.PlugInSystem;
using ComboBoxItem = System.Windows.Controls.ComboBoxItem;
using Calibration = PeldaRa.Library.PlugInSystem.Calibration;


#endregion


namespace PeldaRa.Controls.Acquisition
{
  /// <summary>
  /// Settings UserControl
  /// </summary>
  public partial class SettingsControlCalibration : UserControl
  {


    #region Fields

    public Settings SettingsControl = null;
    private CalibrationBase selectedCalibration = null;

    #endregion


    #region Constructor

    public SettingsControlCalibration()
    {

      InitializeComponent();

      // In the designer the plug-in list is skipped, leaving the combo box as declared in XAML.
      if (DesignerProperties.GetIsInDesignMode(this)) return;


      ctrlMode.Items.Clear();
      foreach (CalibrationBase calibration in Calibration.PlugIns)
      {
        // Each item gets its own instance created from the plug-in's type, so the plug-in needs a
        // parameterless constructor, and the instances in Calibration.PlugIns are not the ones
        // edited here.
        CalibrationBase calib = (CalibrationBase)Activator.CreateInstance(calibration.GetType());

        System.Windows.Controls.ComboBoxItem cbi = new System.Windows.Controls.ComboBoxItem()
      {
        Content = calib.Name,
        Tag = calib

      };
        ctrlMode.Items.Add(cbi);
      }

      ctrlMode.SelectionChanged += new SelectionChangedEventHandler(ctrlMode_SelectionChanged);
      // The handler is subscribed before this selection, so it runs now. Since SettingsControl is
      // still null, it takes the branch that updates the item's instance with no setup.
      this.SelectedCalibration = Calibration.PlugIns[0];
     
    }

    #endregion


    #region Properties

    public IApplication Application
    {
      get { return Global.application; }
    }

   

    /// <summary>
    /// Matches by Name, not by reference, and selects the first combo box item whose instance has
    /// that name. A null value or an unknown name leaves the selection unchanged.
    /// </summary>
    public CalibrationBase SelectedCalibration
    {
      get
      {
        return this.selectedCalibration;
      }

      set
      {
        int index = 0;
        foreach (ComboBoxItem cbi in this.ctrlMode.Items)
        {
          if (cbi.Tag != null)
          {
            CalibrationBase cb = cbi.Tag as CalibrationBase;

            if (cb != null && value != null)
              if (cb.Name == value.Name)
              {
                selectedCalibration = (CalibrationBase)cbi.Tag;
                this.ctrlMode.SelectedIndex = index;
                break;
              }
          }
          index++;
        }
      }
    }

    #endregion


    #region Methods

    public void Init(Setup setup)
    {
      if (setup == null || setup.Calibration == null)
      {
        this.ctrlMode.SelectedIndex = 0;
      } else
      {
        SelectedCalibration = setup.Calibration;
        // The getter returns the combo box's own instance, so the settings string goes to that
        // instance and not to setup.Calibration.
        SelectedCalibration.SettingsString = setup.CalibrationSettingsString;
      }
      selectedCalibration.Setup = setup;
      selectedCalibration.Update(); 
      contentControl.Content = selectedCalibration.SettingsControl;
    }

    public void SaveSettings()
    {
    }

    #endregion


    #region Event Handling

    // --- UserControl ---
    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
    }




    private void ctrlMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (contentControl == null) return;

      if (contentControl.Content != null)
      {
        // Detaches the previous plug-in settings control before a new one can be shown.
        this.RemoveLogicalChild(contentControl.Content);
        contentControl.Content = null;
      }

      ComboBoxItem cbi = ctrlMode.SelectedItem as ComboBoxItem;
      if (cbi != null)
        if (cbi.Tag != null)
        {
          this.selectedCalibration = cbi.Tag as CalibrationBase;
          // Only when SettingsControl has a selected setup is the calibration stored on that
          // setup, loaded from its settings string and persisted through SaveSetups. Otherwise the
          // instance is updated with no setup and nothing is shown.
          if (this.selectedCalibration != null && this.SettingsControl != null && this.SettingsControl.SelectedSetup != null)
          {
            
            this.SettingsControl.SelectedSetup.Calibration = this.selectedCalibration;
            
            this.selectedCalibration.Setup = this.SettingsControl.SelectedSetup;
            this.selectedCalibration.SettingsString = this.SettingsControl.SelectedSetup.CalibrationSettingsString;
            this.selectedCalibration.Update();

            contentControl.Content = this.selectedCalibration.SettingsControl;

            PeldaRa.Hardware.Hardware.SaveSetups();
          } else
          {
            this.selectedCalibration.Setup = null;
           
            this.selectedCalibration.Update();

            contentControl.Content = null;
           
          }

      

        }
      // The refresh button is offered only for the calibration named Manual.
      btnRefresh.Visibility = (this.SelectedCalibration.Name == "Manual" ? Visibility.Visible : Visibility.Collapsed);
    }

    private void btnRefresh_Click(object sender, RoutedEventArgs e)
    {
      // Passes the current setup and calibration to the acquisition control, and does nothing
      // until SettingsControl and its AcquisitionControl are set.
      if (this.SettingsControl != null && this.SettingsControl.AcquisitionControl != null)
        this.SettingsControl.AcquisitionControl.UpdateCalibration(this.SettingsControl.SelectedSetup, this.SelectedCalibration);
    }

    #endregion
  }
}
