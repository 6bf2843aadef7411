/*
 * Builds the online-correction panel for a setup. Init replaces the setup's UsedOnlineCorrections
 * with fresh instances of every online-correction plug-in and stacks their settings controls, and
 * UnInit, which runs on Unloaded, removes them again. Setup and SettingsControl must be assigned
 * before Init.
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


#endregion


namespace PeldaRa.Controls.Acquisition
{
  /// <summary>
  /// Settings UserControl
  /// </summary>
  public partial class SettingsControlCorrections : UserControl
  {


    #region Fields

    public Settings SettingsControl;
    public Setup Setup;

    #endregion


    #region Constructor

    public SettingsControlCorrections()
    {

      InitializeComponent();

      if (DesignerProperties.GetIsInDesignMode(this)) return;

    
      this.Loaded +=new RoutedEventHandler(SettingsControlCorrections_Loaded);
      this.Unloaded += new RoutedEventHandler(SettingsControlCorrections_Unloaded);
     
    }

    
 
    #endregion


    #region Methods

    public void Init()
    {
      this.stackMain.Children.Clear();

      // The setup's list is rebuilt from scratch, so corrections added earlier are dropped each
      // time Init runs.
      Setup.UsedOnlineCorrections.Clear();
      foreach (OnlineCorrectionBase onlineCorrection in OnlineCorrection.PlugIns)
      {
      
        // Every plug-in is added to the setup, even when it has no usable settings control.
        OnlineCorrectionBase corr = (OnlineCorrectionBase)Activator.CreateInstance(onlineCorrection.GetType());
        Setup.UsedOnlineCorrections.Add(corr);
        corr.Setup = this.Setup;
        corr.AcquisitionControl = this.SettingsControl.AcquisitionControl;

        UserControl settingsControl = corr.SettingsControl;
        if (settingsControl != null)
        {
            // Only a settings control derived from OnlineCorrectionUIBase is shown, and corr.Init
            // runs only in that case.
            OnlineCorrectionUIBase ctrl = settingsControl as OnlineCorrectionUIBase;
            if (ctrl != null)
            {
                this.stackMain.Children.Add(ctrl);
                corr.Init();
            }
        }

      }


    }

    /// <summary>
    /// UsedOnlineCorrections is not touched here, so the setup keeps the corrections that Init
    /// created.
    /// </summary>
    public void UnInit()
    {
      foreach (UIElement ctrl in this.stackMain.Children)
      {
        this.RemoveLogicalChild(ctrl);
      }

      this.stackMain.Children.Clear();
    }

    #endregion


    #region Event Handling

    // --- UserControl ---

    void SettingsControlCorrections_Loaded(object sender, RoutedEventArgs e)
    {
    }


    void SettingsControlCorrections_Unloaded(object sender, RoutedEventArgs e)
    {
      this.UnInit();
    }

    #endregion
  }
}
