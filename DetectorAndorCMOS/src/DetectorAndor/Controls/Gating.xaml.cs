/*
 * Lets the user edit the gating setup of an open Andor camera: gate mode, MCP gain, insertion
 * delay, MCP gating, the DDG gater and outputs A to C, optical gate width, and the step modes for
 * DDG delay and width. Init stores the detector and fills each control from
 * detector.Settings.Gating, using feature enumerations read through AndorSDK for the combo boxes.
 * Event handlers then write each change straight to the camera through AndorSDK feature objects
 * and usually call UpdateUI, which re-reads which features are writable and what their limits are.
 * SaveSettings copies the control state back into detector.Settings.Gating. Handlers use
 * detector.handle, so Init must run with an open detector before the user interacts with the
 * control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Resources;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Controls.General;
using ComboBox = System.Windows.Controls.ComboBox;
using ComboBoxItem = System.Windows.Controls.ComboBoxItem;
using PeldaRa.Library;
using DetectorAndorCMOS;
using DetectorAndorCMOS.Controls;

namespace DetectorAndor.Controls
{
  /// <summary>
  /// Interaction logic for Gating.xaml
  /// </summary>
  public partial class Gating : UserControl
  {
    /// <summary>
    /// Passes through to the global application instance held by PeldaRa.Library.Global; the class
    /// itself does not read it.
    /// </summary>
    public IApplication Application { get { return PeldaRa.Library.Global.application; } }

    /// <summary>
    /// The camera these controls drive; it is null until Init runs, and every handler dereferences
    /// it without a null check.
    /// </summary>
    public DetectorAndorCMOS.Detector detector = null;
    

    public Gating()
    {
      InitializeComponent();
    }


    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
    }


    private void InitComboBox(ComboBox control, string featureString, int selectedIndex)
    {
      // Rebuilds the combo from the camera's current enumeration list, so item order matches
      // feature.Enumerations order and a stored index refers to that order.
      FeatureEnumerated feature = AndorSDK.GetFeatureEnumerated(detector.handle, featureString);
      control.Items.Clear();
      foreach (EnumerationObject item in feature.Enumerations)
        control.Items.Add(new ComboBoxItem() { Content = item.Name, VerticalContentAlignment = VerticalAlignment.Center, Tag = item });
      // Changing SelectedIndex raises SelectionChanged when the selection actually changes, so any
      // handler wired to this combo runs here, during initialisation.
      control.SelectedIndex = selectedIndex;
    }
    

    public void Init(DetectorAndorCMOS.Detector detector)
    {
      // The reference is stored even when the guard below returns, so a later SaveSettings call
      // repeats the same null-or-closed check.
      this.detector = detector;

      // On a null or closed detector the controls keep whatever values they already had, and no
      // SDK calls are made.
      if ((this.detector == null) || (this.detector.IsOpen == false))
        return;

      // Gate mode and insertion delay are set before the DDG sections, and their selection
      // handlers call UpdateUI, so the enabled states of the later controls already reflect them.
      InitGateMode();
      InitMCPGain();


      InitInsertionDelay();
      InitMCPGating();

      InitDDGUnits();
      InitDDGGater();
      InitOutputA();
      InitOutputB();
      InitOutputC();
      InitOpticalGateWidth();

      InitDDGStepDelay();
      InitDDGStepWidth();

    }

    /// <summary>
    /// Only copies control state into detector.Settings.Gating in memory; unlike the MCP gain
    /// handlers, it does not call detector.SaveSettings itself.
    /// </summary>
    public void SaveSettings()
    {
      if ((this.detector == null) || (this.detector.IsOpen == false))
        return;

      SaveGateMode();
      SaveMCPGain();

      SaveInsertionDelay();
      SaveMCPGating();

      SaveDDGUnits();
      SaveDDGGater();
      SaveOutputA();
      SaveOutputB();
      SaveOutputC();
      SaveOpticalGateWidth();

      SaveDDGStepDelay();
      SaveDDGStepWidth();
    }

    /// <summary>
    /// Enables each control according to whether the camera currently reports its feature as
    /// writable, so it has to run again after any change that alters the camera's mode.
    /// </summary>
    private void UpdateUI()
    {
      FeatureEnumerated fEnum = AndorSDK.GetFeatureEnumerated(detector.handle, "InsertionDelay");
      ctrlInsertionDelay.IsEnabled = fEnum.IsWritable;

      FeatureBool fBool = AndorSDK.GetFeatureBool(detector.handle, "MCPIntelligate");
      ctrlMCPGating.IsEnabled = fBool.IsWritable;

      // DDGOutputEnable, DDGOutputDelay and DDGOutputWidth apply to whichever output the selector
      // points at, so each output is selected in turn (entries 0 to 3) before those features are
      // queried.
      fEnum = AndorSDK.GetFeatureEnumerated(detector.handle, "DDGOutputSelector");
      // SetIndex is given the entry's Value, not its position; the code expects at least four
      // selector entries, and on return the selector is left at the fourth.
      fEnum.SetIndex(detector.handle, fEnum.Enumerations[0].Value);
      ctrlDDGGaterEnabled.IsEnabled = AndorSDK.GetFeatureBool(detector.handle, "DDGOutputEnable").IsWritable;
      FeatureInt fInt = AndorSDK.GetFeatureInt(detector.handle, "DDGOutputDelay");
      // The gater checkbox's checked state follows the writability of the delay feature, so a
      // writable delay always shows the gater as checked.
      ctrlDDGGaterEnabled.IsChecked = fInt.IsWritable;
      ctrlDDGGaterDelayValue.IsEnabled = fInt.IsWritable;
      // Delay and width limits go through the picosecond properties of the TimeEdit.
      ctrlDDGGaterDelayValue.MinimumValueInPicoseconds = fInt.Minimum;
      ctrlDDGGaterDelayValue.MaximumValueInPicoseconds = fInt.Maximum;

      fInt = AndorSDK.GetFeatureInt(detector.handle, "DDGOutputWidth");
      ctrlDDGGaterWidthValue.IsEnabled = fInt.IsWritable;
      ctrlDDGGaterWidthValue.MinimumValueInPicoseconds = fInt.Minimum;
      ctrlDDGGaterWidthValue.MaximumValueInPicoseconds = fInt.Maximum;
      ctrlDDGGaterStep.IsEnabled = AndorSDK.GetFeatureBool(detector.handle, "DDGOutputStepEnable").IsWritable;

      fEnum.SetIndex(detector.handle, fEnum.Enumerations[1].Value);
      // From here on, DDGOutputEnable reports on the second selector entry, and the delay, width,
      // polarity and step controls of output A all follow that one flag instead of querying their
      // own features.
      ctrlDDGOutputAEnabled.IsEnabled = AndorSDK.GetFeatureBool(detector.handle, "DDGOutputEnable").IsWritable;
      ctrlDDGOutputADelayValue.IsEnabled = ctrlDDGOutputAEnabled.IsEnabled;
      ctrlDDGOutputAWidthValue.IsEnabled = ctrlDDGOutputAEnabled.IsEnabled;
      ctrlDDGOutputAPolarity.IsEnabled = ctrlDDGOutputAEnabled.IsEnabled;
      ctrlDDGOutputAStep.IsEnabled = ctrlDDGOutputAEnabled.IsEnabled;

      fEnum.SetIndex(detector.handle, fEnum.Enumerations[2].Value);
      ctrlDDGOutputBEnabled.IsEnabled = AndorSDK.GetFeatureBool(detector.handle, "DDGOutputEnable").IsWritable;
      ctrlDDGOutputBDelayValue.IsEnabled = ctrlDDGOutputBEnabled.IsEnabled;
      ctrlDDGOutputBWidthValue.IsEnabled = ctrlDDGOutputBEnabled.IsEnabled;
      ctrlDDGOutputBPolarity.IsEnabled = ctrlDDGOutputBEnabled.IsEnabled;
      ctrlDDGOutputBStep.IsEnabled = ctrlDDGOutputBEnabled.IsEnabled;

      fEnum.SetIndex(detector.handle, fEnum.Enumerations[3].Value);
      ctrlDDGOutputCEnabled.IsEnabled = AndorSDK.GetFeatureBool(detector.handle, "DDGOutputEnable").IsWritable;
      ctrlDDGOutputCDelayValue.IsEnabled = ctrlDDGOutputCEnabled.IsEnabled;
      ctrlDDGOutputCWidthValue.IsEnabled = ctrlDDGOutputCEnabled.IsEnabled;
      ctrlDDGOutputCPolarity.IsEnabled = ctrlDDGOutputCEnabled.IsEnabled;
      ctrlDDGOutputCStep.IsEnabled = ctrlDDGOutputCEnabled.IsEnabled;

      // The optical width checkbox reads its own feature, which does not depend on the output
      // selector.
      ctrlOpticalGateWidth.IsEnabled = AndorSDK.GetFeatureBool(detector.handle, "DDGOpticalWidthEnable").IsWritable;
      
      // Limits or values may have changed, so the number formats of all eight time editors are
      // recomputed.
      UpdateInputFormats();
    }


    #region GateMode
    private void InitGateMode()
    {
      InitComboBox(ctrlGateMode, "GateMode", detector.Settings.Gating.GateModeIndex);
    }

    private void SaveGateMode()
    {
      detector.Settings.Gating.GateModeIndex = ctrlGateMode.SelectedIndex;
    }

    private void ctrlGateMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      try
      {
        // While items are being cleared SelectedItem can be null, and the resulting exception is
        // caught below, which also skips UpdateUI.
        EnumerationObject item = (ctrlGateMode.SelectedItem as ComboBoxItem).Tag as EnumerationObject;
        // The mode is written only when the cached feature reports itself available; UpdateUI
        // still runs either way.
        if (detector.Properties.FeatureGateMode.IsAvailable)
          detector.Properties.FeatureGateMode.SetIndex(detector.handle, item.Value);
        UpdateUI();
      }
      catch (Exception) { }
    }
    #endregion GateMode

    
    #region MCPGain
    private void InitMCPGain()
    {
      // If the camera has no MCP gain feature, the box and slider keep their XAML ranges and
      // values and nothing is sent to the camera.
      if (detector.Properties.FeatureMCPGain.IsAvailable)
      {
        ctrlMCPGain.Minimum = detector.Properties.FeatureMCPGain.Minimum;
        ctrlMCPGain.Maximum = detector.Properties.FeatureMCPGain.Maximum;
        ctrlMCPGain.Value = detector.Settings.Gating.MCPGain;
        ctrlMCPGainSlider.Minimum = detector.Properties.FeatureMCPGain.Minimum;
        ctrlMCPGainSlider.Maximum = detector.Properties.FeatureMCPGain.Maximum;
        ctrlMCPGainSlider.Value = detector.Settings.Gating.MCPGain;
        // The stored gain is also written to the camera here, so opening the control applies the
        // saved gain to the hardware.
        detector.Properties.FeatureMCPGain.SetValue(detector.handle, detector.Settings.Gating.MCPGain);
      }  
    }

    private void SaveMCPGain()
    {
      detector.Settings.Gating.MCPGain = ctrlMCPGain.Value;
    }

    /// <summary>
    /// Runs only when the user confirms with Return; it writes to the camera first, then mirrors
    /// the value to the slider and to the settings, and asks the detector to save them. Any
    /// exception, such as an out-of-range value rejected by the SDK, is swallowed and the remaining
    /// steps are skipped.
    /// </summary>
    private void ctrlMCPGain_ValueChangedByReturnKey(object sender, PeldaRa.Controls.General.Editors.IntegerValueChangedEventArgs e)
    {
      try
      {
        detector.Properties.FeatureMCPGain.SetValue(detector.handle, e.Value);
        ctrlMCPGainSlider.Value = e.Value;
        detector.Settings.Gating.MCPGain = ctrlMCPGain.Value;
        detector.SaveSettings();
      }
      catch (Exception) { }
    }

    /// <summary>
    /// The camera is written only when a drag ends, not on every slider move; the cast truncates,
    /// so 12.7 becomes 12. Unlike the Return-key path this has no try block, so SDK exceptions
    /// propagate.
    /// </summary>
    private void ctrlMCPGainSlider_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
    {
      detector.Properties.FeatureMCPGain.SetValue(detector.handle, (int)ctrlMCPGainSlider.Value);
      ctrlMCPGain.Value = (int)ctrlMCPGainSlider.Value;
      detector.Settings.Gating.MCPGain = ctrlMCPGain.Value;
      detector.SaveSettings();
    }
    #endregion MCPGain

    #region InsertionDelay
    private void InitInsertionDelay()
    {
      InitComboBox(ctrlInsertionDelay, "InsertionDelay", detector.Settings.Gating.InsertionDelayIndex);
    }

    private void SaveInsertionDelay()
    {
      detector.Settings.Gating.InsertionDelayIndex = ctrlInsertionDelay.SelectedIndex;
    }

    private void ctrlInsertionDelay_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      try
      {
        // The SDK value comes from the item's Tag; the feature is read fresh from the camera
        // instead of from detector.Properties.
        EnumerationObject item = (ctrlInsertionDelay.SelectedItem as ComboBoxItem).Tag as EnumerationObject;
        FeatureEnumerated fInt = AndorSDK.GetFeatureEnumerated(detector.handle, "InsertionDelay");
        // Insertion delay can be read-only in some modes; then the selection changes only in the
        // UI, though the index is still saved by SaveInsertionDelay.
        if (fInt.IsWritable)
          fInt.SetIndex(detector.handle, item.Value);
        UpdateUI();
      }
      catch (Exception) { }
    }
    #endregion InsertionDelay


    #region MCPGating
    private void InitMCPGating()
    {
      ctrlMCPGating.IsChecked = detector.Settings.Gating.MCPGatingEnabled;
    }

    private void SaveMCPGating()
    {
      // IsChecked is a nullable bool, so .Value throws InvalidOperationException if the checkbox
      // is ever in the indeterminate state; the same holds for every IsChecked.Value in this
      // class.
      detector.Settings.Gating.MCPGatingEnabled = ctrlMCPGating.IsChecked.Value;
    }

    private void ctrlMCPGating_Changed(object sender, RoutedEventArgs e)
    {
      // Serves both Checked and Unchecked, as the RoutedEventArgs signature suggests; the camera
      // is updated only when the feature is writable, and UpdateUI runs regardless.
      FeatureBool fBool = AndorSDK.GetFeatureBool(detector.handle, "MCPIntelligate");
      if (fBool.IsWritable)
        fBool.SetValue(detector.handle, ctrlMCPGating.IsChecked.Value);
      UpdateUI();
    }
    #endregion MCPGating

    #region DDGUnits
    private void InitDDGUnits()
    {
      ctrlDDGDelayUnit.SelectedIndex = detector.Settings.Gating.DDGDelayUnitIndex;
      // The combo position is cast straight to TimeUnit, so the unit combo's items must be listed
      // in the same order as the TimeUnit values.
      ctrlDDGGaterDelayValue.Unit = (TimeUnit)ctrlDDGDelayUnit.SelectedIndex;
      ctrlDDGOutputADelayValue.Unit = (TimeUnit)ctrlDDGDelayUnit.SelectedIndex;
      ctrlDDGOutputBDelayValue.Unit = (TimeUnit)ctrlDDGDelayUnit.SelectedIndex;
      ctrlDDGOutputCDelayValue.Unit = (TimeUnit)ctrlDDGDelayUnit.SelectedIndex;

      ctrlDDGWidthUnit.SelectedIndex = detector.Settings.Gating.DDGWidthUnitIndex;
      ctrlDDGGaterWidthValue.Unit = (TimeUnit)ctrlDDGWidthUnit.SelectedIndex;
      ctrlDDGOutputAWidthValue.Unit = (TimeUnit)ctrlDDGWidthUnit.SelectedIndex;
      ctrlDDGOutputBWidthValue.Unit = (TimeUnit)ctrlDDGWidthUnit.SelectedIndex;
      ctrlDDGOutputCWidthValue.Unit = (TimeUnit)ctrlDDGWidthUnit.SelectedIndex;

      UpdateInputFormats();
    }

    private void SaveDDGUnits()
    {
      detector.Settings.Gating.DDGDelayUnitIndex = ctrlDDGDelayUnit.SelectedIndex;
      detector.Settings.Gating.DDGWidthUnitIndex = ctrlDDGWidthUnit.SelectedIndex;
    }

    /// <summary>
    /// The gater and all three outputs share one delay unit and one width unit, so all eight
    /// editors are reformatted together.
    /// </summary>
    private void UpdateInputFormats()
    {
      UpdateInputFormat(ctrlDDGGaterDelayValue);
      UpdateInputFormat(ctrlDDGOutputADelayValue);
      UpdateInputFormat(ctrlDDGOutputBDelayValue);
      UpdateInputFormat(ctrlDDGOutputCDelayValue);

      UpdateInputFormat(ctrlDDGGaterWidthValue);
      UpdateInputFormat(ctrlDDGOutputAWidthValue);
      UpdateInputFormat(ctrlDDGOutputBWidthValue);
      UpdateInputFormat(ctrlDDGOutputCWidthValue);
    }

    private void UpdateInputFormat(TimeEdit edit)
    {
      // A value of exactly zero is shown in plain fixed-point form.
      if (edit.Value == 0.0)
      {
        edit.Format = "F";
      }
      else
      {
        // Values above 0.00001 use six decimals (0.5 shows as 0.500000), while smaller ones,
        // including negative values, use scientific notation (0.000001 shows as 1.000000E-006), so
        // tiny values do not display as zero.
        edit.Format = (edit.Value > 0.00001) ? "F6" : "E";
      }
    }

    /// <summary>
    /// Changing the unit switches how each editor shows its value; the format is recomputed because
    /// the displayed number can cross the 0.00001 threshold.
    /// </summary>
    private void ctrlDDGDelayUnit_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      ctrlDDGGaterDelayValue.Unit = (TimeUnit)ctrlDDGDelayUnit.SelectedIndex;
      ctrlDDGOutputADelayValue.Unit = (TimeUnit)ctrlDDGDelayUnit.SelectedIndex;
      ctrlDDGOutputBDelayValue.Unit = (TimeUnit)ctrlDDGDelayUnit.SelectedIndex;
      ctrlDDGOutputCDelayValue.Unit = (TimeUnit)ctrlDDGDelayUnit.SelectedIndex;
      UpdateInputFormats();
    }

    private void ctrlDDGWidthUnit_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      ctrlDDGGaterWidthValue.Unit = (TimeUnit)ctrlDDGWidthUnit.SelectedIndex;
      ctrlDDGOutputAWidthValue.Unit = (TimeUnit)ctrlDDGWidthUnit.SelectedIndex;
      ctrlDDGOutputBWidthValue.Unit = (TimeUnit)ctrlDDGWidthUnit.SelectedIndex;
      ctrlDDGOutputCWidthValue.Unit = (TimeUnit)ctrlDDGWidthUnit.SelectedIndex;
      UpdateInputFormats();
    }
    #endregion DDGUnits

    #region DDGGater
    private void InitDDGGater()
    {
      ctrlDDGGaterEnabled.IsChecked = detector.Settings.Gating.DDGGaterEnabled;
      // Delay and width are stored as whole picoseconds and handed to the editors in picoseconds,
      // independent of the unit they are displayed in.
      ctrlDDGGaterDelayValue.ValueInPicoSeconds = detector.Settings.Gating.DDGGaterDelay;
      ctrlDDGGaterWidthValue.ValueInPicoSeconds = detector.Settings.Gating.DDGGaterWidth;
      ctrlDDGGaterStep.IsChecked = detector.Settings.Gating.DDGGaterStepEnabled;
    }

    private void SaveDDGGater()
    {
      detector.Settings.Gating.DDGGaterEnabled = ctrlDDGGaterEnabled.IsChecked.Value;
      // The cast truncates toward zero, so 1234.9 ps is stored as 1234.
      detector.Settings.Gating.DDGGaterDelay = (int)ctrlDDGGaterDelayValue.ValueInPicoSeconds;
      detector.Settings.Gating.DDGGaterWidth = (int)ctrlDDGGaterWidthValue.ValueInPicoSeconds;
      detector.Settings.Gating.DDGGaterStepEnabled = ctrlDDGGaterStep.IsChecked.Value;
    }

    /// <summary>
    /// Every value change reformats all eight editors, not just the one that changed.
    /// </summary>
    private void ctrlDDGGaterDelayValue_ValueChanged(object sender, DoubleValueChangedEventArgs e)
    {
      UpdateInputFormats();
    }

    private void ctrlDDGGaterWidthValue_ValueChanged(object sender, DoubleValueChangedEventArgs e)
    {
      UpdateInputFormats();
    }
    #endregion DDGGater

    #region DDGOutputA
    private void InitOutputA()
    {
      ctrlDDGOutputAEnabled.IsChecked = detector.Settings.Gating.DDGOutputAEnabled;
      ctrlDDGOutputADelayValue.ValueInPicoSeconds = detector.Settings.Gating.DDGOutputADelay;
      ctrlDDGOutputAWidthValue.ValueInPicoSeconds = detector.Settings.Gating.DDGOutputAWidth;
      // Outputs A to C each load the same DDGOutputPolarity list, but each keeps its own saved
      // index.
      InitComboBox(ctrlDDGOutputAPolarity, "DDGOutputPolarity", detector.Settings.Gating.DDGOutputAPolarityIndex);
      ctrlDDGOutputAStep.IsChecked = detector.Settings.Gating.DDGOutputAStepEnabled;  
      // Init calls this after each output section, so after InitOutputC every editor has been
      // formatted with the values loaded so far.
      UpdateInputFormats();
    }

    private void SaveOutputA()
    {
      detector.Settings.Gating.DDGOutputAEnabled = ctrlDDGOutputAEnabled.IsChecked.Value;
      // As for the gater, delay and width are kept in picoseconds and truncated to int.
      detector.Settings.Gating.DDGOutputADelay = (int)ctrlDDGOutputADelayValue.ValueInPicoSeconds;
      detector.Settings.Gating.DDGOutputAWidth = (int)ctrlDDGOutputAWidthValue.ValueInPicoSeconds;
      // The polarity is saved as a combo position, which is only meaningful while the camera's
      // polarity list keeps the same order.
      detector.Settings.Gating.DDGOutputAPolarityIndex = ctrlDDGOutputAPolarity.SelectedIndex;
      detector.Settings.Gating.DDGOutputAStepEnabled = ctrlDDGOutputAStep.IsChecked.Value;
    }

    private void ctrlDDGOutputADelayValue_ValueChanged(object sender, DoubleValueChangedEventArgs e)
    {
      UpdateInputFormats();
    }

    private void ctrlDDGOutputAWidthValue_ValueChanged(object sender, DoubleValueChangedEventArgs e)
    {
      UpdateInputFormats();
    }
    #endregion DDGOutputA

    #region DDGOutputB
    private void InitOutputB()
    {
      ctrlDDGOutputBEnabled.IsChecked = detector.Settings.Gating.DDGOutputBEnabled;
      ctrlDDGOutputBDelayValue.ValueInPicoSeconds = detector.Settings.Gating.DDGOutputBDelay;
      ctrlDDGOutputBWidthValue.ValueInPicoSeconds = detector.Settings.Gating.DDGOutputBWidth;
      InitComboBox(ctrlDDGOutputBPolarity, "DDGOutputPolarity", detector.Settings.Gating.DDGOutputBPolarityIndex);
      ctrlDDGOutputBStep.IsChecked = detector.Settings.Gating.DDGOutputBStepEnabled;  
      UpdateInputFormats();
    }

    private void SaveOutputB()
    {
      detector.Settings.Gating.DDGOutputBEnabled = ctrlDDGOutputBEnabled.IsChecked.Value;
      detector.Settings.Gating.DDGOutputBDelay = (int)ctrlDDGOutputBDelayValue.ValueInPicoSeconds;
      detector.Settings.Gating.DDGOutputBWidth = (int)ctrlDDGOutputBWidthValue.ValueInPicoSeconds;
      detector.Settings.Gating.DDGOutputBPolarityIndex = ctrlDDGOutputBPolarity.SelectedIndex;
      detector.Settings.Gating.DDGOutputBStepEnabled = ctrlDDGOutputBStep.IsChecked.Value;
    }

    private void ctrlDDGOutputBDelayValue_ValueChanged(object sender, DoubleValueChangedEventArgs e)
    {
      UpdateInputFormats();
    }

    private void ctrlDDGOutputBWidthValue_ValueChanged(object sender, DoubleValueChangedEventArgs e)
    {
      UpdateInputFormats();
    }
    #endregion DDGOutputB

    #region DDGOutputC
    private void InitOutputC()
    {
      ctrlDDGOutputCEnabled.IsChecked = detector.Settings.Gating.DDGOutputCEnabled;
      ctrlDDGOutputCDelayValue.ValueInPicoSeconds = detector.Settings.Gating.DDGOutputCDelay;
      ctrlDDGOutputCWidthValue.ValueInPicoSeconds = detector.Settings.Gating.DDGOutputCWidth;
      InitComboBox(ctrlDDGOutputCPolarity, "DDGOutputPolarity", detector.Settings.Gating.DDGOutputCPolarityIndex);
      ctrlDDGOutputCStep.IsChecked = detector.Settings.Gating.DDGOutputCStepEnabled;  
      UpdateInputFormats();
    }

    private void SaveOutputC()
    {
      detector.Settings.Gating.DDGOutputCEnabled = ctrlDDGOutputCEnabled.IsChecked.Value;
      detector.Settings.Gating.DDGOutputCDelay = (int)ctrlDDGOutputCDelayValue.ValueInPicoSeconds;
      detector.Settings.Gating.DDGOutputCWidth = (int)ctrlDDGOutputCWidthValue.ValueInPicoSeconds;
      detector.Settings.Gating.DDGOutputCPolarityIndex = ctrlDDGOutputCPolarity.SelectedIndex;
      detector.Settings.Gating.DDGOutputCStepEnabled = ctrlDDGOutputCStep.IsChecked.Value;
    }

    private void ctrlDDGOutputCDelayValue_ValueChanged(object sender, DoubleValueChangedEventArgs e)
    {
      UpdateInputFormats();
    }

    private void ctrlDDGOutputCWidthValue_ValueChanged(object sender, DoubleValueChangedEventArgs e)
    {
      UpdateInputFormats();
    }
    #endregion DDGOutputC

    #region OpticalWidth
    private void InitOpticalGateWidth()
    {
      ctrlOpticalGateWidth.IsChecked = detector.Settings.Gating.OpticalGateWidthEnabled;
    }

    private void SaveOpticalGateWidth()
    {
      detector.Settings.Gating.OpticalGateWidthEnabled = ctrlOpticalGateWidth.IsChecked.Value;
    }

    private void ctrlOpticalGateWidth_Changed(object sender, RoutedEventArgs e)
    {
      // The checkbox is written to the camera only when the feature is writable; UpdateUI then
      // refreshes every enabled state, including this checkbox's own.
      FeatureBool fBool = AndorSDK.GetFeatureBool(detector.handle, "DDGOpticalWidthEnable");
      fBool.GetValue(detector.handle);
      if (fBool.IsWritable)
      {
        fBool.SetValue(detector.handle, ctrlOpticalGateWidth.IsChecked.Value);
      }
      UpdateUI();
    }
    #endregion OpticalWidth

    #region DDGStepDelay
    private void InitDDGStepDelay()
    {
      // InitComboBox already applies the saved mode index; the following assignment uses the same
      // index again.
      InitComboBox(ctrlDDGStepDelayMode, "DDGStepDelayMode", detector.Settings.Gating.DDGStepDelayModeIndex);
      ctrlDDGStepDelayMode.SelectedIndex = detector.Settings.Gating.DDGStepDelayModeIndex;
      // The constant-step unit is stored separately from the shared DDG delay unit, and its
      // SelectionChanged handler maps it to the editor's TimeUnit.
      ctrlDDGStepDelayConstantUnit.SelectedIndex = detector.Settings.Gating.DDGStepDelayConstantUnitIndex;
      ctrlDDGStepDelayConstantValue.Value = detector.Settings.Gating.DDGStepDelayConstant;
      ctrlDDGStepDelayExpCoefficientA.Value = detector.Settings.Gating.DDGStepDelayExpCoefficientA;
      ctrlDDGStepDelayExpCoefficientB.Value = detector.Settings.Gating.DDGStepDelayExpCoefficientB;
      ctrlDDGStepDelayLogCoefficientA.Value = detector.Settings.Gating.DDGStepDelayLogCoefficientA;
      ctrlDDGStepDelayLogCoefficientB.Value = detector.Settings.Gating.DDGStepDelayLogCoefficientB;
    }

    private void SaveDDGStepDelay()
    {
      detector.Settings.Gating.DDGStepDelayModeIndex = ctrlDDGStepDelayMode.SelectedIndex;
      detector.Settings.Gating.DDGStepDelayConstantUnitIndex = ctrlDDGStepDelayConstantUnit.SelectedIndex;
      detector.Settings.Gating.DDGStepDelayConstant = ctrlDDGStepDelayConstantValue.Value;
      detector.Settings.Gating.DDGStepDelayExpCoefficientA = ctrlDDGStepDelayExpCoefficientA.Value;
      detector.Settings.Gating.DDGStepDelayExpCoefficientB = ctrlDDGStepDelayExpCoefficientB.Value;
      detector.Settings.Gating.DDGStepDelayLogCoefficientA = ctrlDDGStepDelayLogCoefficientA.Value;
      detector.Settings.Gating.DDGStepDelayLogCoefficientB = ctrlDDGStepDelayLogCoefficientB.Value;
    }

    private void ctrlDDGStepDelayMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      FeatureEnumerated fEnum = AndorSDK.GetFeatureEnumerated(detector.handle, "DDGStepDelayMode");
      // Unlike gate mode and insertion delay, the combo position is passed to SetIndex instead of
      // the Tag's Value, and there is no writability check or try block.
      fEnum.SetIndex(detector.handle, ctrlDDGStepDelayMode.SelectedIndex);
      // All three parameter panels are hidden first, so exactly one or none stays visible after
      // the switch.
      stackDDGStepDelayConstant.Visibility = Visibility.Collapsed;
      stackDDGStepDelayExponential.Visibility = Visibility.Collapsed;
      stackDDGStepDelayLogarithmic.Visibility = Visibility.Collapsed;
      // Position 0 shows no parameters, and positions 1, 2 and 3 show the constant, exponential
      // and logarithmic panels; any other position, such as -1 while the items are cleared, leaves
      // all panels hidden.
      switch (ctrlDDGStepDelayMode.SelectedIndex)
      {
        case 0: break;
        case 1: stackDDGStepDelayConstant.Visibility = Visibility.Visible; break;
        case 2: stackDDGStepDelayExponential.Visibility = Visibility.Visible; break;
        case 3: stackDDGStepDelayLogarithmic.Visibility = Visibility.Visible; break;
      }
      UpdateUI();
    }

    private void ctrlDDGStepDelayConstantUnit_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // Affects only the constant-step editor; the exponential and logarithmic coefficients are
      // plain numbers with no unit.
      ctrlDDGStepDelayConstantValue.Unit = (TimeUnit)ctrlDDGStepDelayConstantUnit.SelectedIndex;
    }
    #endregion DDGStepDelay

    #region DDGStepWidth
    private void InitDDGStepWidth()
    {
      // Follows the same pattern as the step delay: the list comes from the camera and the saved
      // index is applied twice.
      InitComboBox(ctrlDDGStepWidthMode, "DDGStepWidthMode", detector.Settings.Gating.DDGStepWidthModeIndex);
      ctrlDDGStepWidthMode.SelectedIndex = detector.Settings.Gating.DDGStepWidthModeIndex;
      ctrlDDGStepWidthConstantUnit.SelectedIndex = detector.Settings.Gating.DDGStepWidthConstantUnitIndex;
      ctrlDDGStepWidthConstantValue.Value = detector.Settings.Gating.DDGStepWidthConstant;
      ctrlDDGStepWidthExpCoefficientA.Value = detector.Settings.Gating.DDGStepWidthExpCoefficientA;
      ctrlDDGStepWidthExpCoefficientB.Value = detector.Settings.Gating.DDGStepWidthExpCoefficientB;
      ctrlDDGStepWidthLogCoefficientA.Value = detector.Settings.Gating.DDGStepWidthLogCoefficientA;
      ctrlDDGStepWidthLogCoefficientB.Value = detector.Settings.Gating.DDGStepWidthLogCoefficientB;
    }

    private void SaveDDGStepWidth()
    {
      detector.Settings.Gating.DDGStepWidthModeIndex = ctrlDDGStepWidthMode.SelectedIndex;
      detector.Settings.Gating.DDGStepWidthConstantUnitIndex = ctrlDDGStepWidthConstantUnit.SelectedIndex;
      detector.Settings.Gating.DDGStepWidthConstant = ctrlDDGStepWidthConstantValue.Value;
      detector.Settings.Gating.DDGStepWidthExpCoefficientA = ctrlDDGStepWidthExpCoefficientA.Value;
      detector.Settings.Gating.DDGStepWidthExpCoefficientB = ctrlDDGStepWidthExpCoefficientB.Value;
      detector.Settings.Gating.DDGStepWidthLogCoefficientA = ctrlDDGStepWidthLogCoefficientA.Value;
      detector.Settings.Gating.DDGStepWidthLogCoefficientB = ctrlDDGStepWidthLogCoefficientB.Value;
    }

    private void ctrlDDGStepWidthMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      FeatureEnumerated fEnum = AndorSDK.GetFeatureEnumerated(detector.handle, "DDGStepWidthMode");
      // As for step delay, the combo position goes straight to SetIndex and the panel switch
      // assumes the same 0 to 3 layout.
      fEnum.SetIndex(detector.handle, ctrlDDGStepWidthMode.SelectedIndex);
      stackDDGStepWidthConstant.Visibility = Visibility.Collapsed;
      stackDDGStepWidthExponential.Visibility = Visibility.Collapsed;
      stackDDGStepWidthLogarithmic.Visibility = Visibility.Collapsed;
      switch (ctrlDDGStepWidthMode.SelectedIndex)
      {
        case 0: break;
        case 1: stackDDGStepWidthConstant.Visibility = Visibility.Visible; break;
        case 2: stackDDGStepWidthExponential.Visibility = Visibility.Visible; break;
        case 3: stackDDGStepWidthLogarithmic.Visibility = Visibility.Visible; break;
      }
      UpdateUI();
    }

    private void ctrlDDGStepWidthConstantUnit_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // The width constant's unit is independent of both the shared DDG width unit and the step
      // delay unit.
      ctrlDDGStepWidthConstantValue.Unit = (TimeUnit)ctrlDDGStepWidthConstantUnit.SelectedIndex;
    }
    #endregion DDGStepWidth

    #region IntegrateOnChip
    /// <summary>
    /// Integrate-on-chip follows the same load, save and handler pattern as the other checkboxes,
    /// but neither Init nor SaveSettings calls these two methods.
    /// </summary>
    private void InitIntegrateOnChip()
    {
      ctrlIntegrateOnChip.IsChecked = detector.Settings.Gating.IntegrateOnChip;
    }

    private void SaveIntegrateOnChip()
    {
      detector.Settings.Gating.IntegrateOnChip = ctrlIntegrateOnChip.IsChecked.Value;
    }

    private void ctrlIntegrateOnChip_Changed(object sender, RoutedEventArgs e)
    {
      // The DDGIOCEnable feature is read fresh; the checkbox is written only when the feature is
      // writable, and UpdateUI then refreshes every enabled state.
      FeatureBool fBool = AndorSDK.GetFeatureBool(detector.handle, "DDGIOCEnable");
      if (fBool.IsWritable)
        fBool.SetValue(detector.handle, ctrlIntegrateOnChip.IsChecked.Value);
      UpdateUI();
    }
    #endregion IntegrateOnChip

  }
}
