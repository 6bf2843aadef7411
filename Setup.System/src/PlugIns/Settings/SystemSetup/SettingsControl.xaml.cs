/*
 * Code-behind for the settings panel of one optical setup. It fills the laser and detector
 * pickers, adds one SettingsSpec per spectrometer stage on the route, and adds one editor per
 * motor, Raman box or power-board device in the setup. Update must run first: it takes the setup
 * held by the global settings control, stores it in the Setup field and rebuilds both child stacks
 * from it. AcceptChanges(setup) reads the pickers, lets each stage editor and child editor save
 * itself, and sets the detection and excitation modes from the stages in use through GetMode. The
 * context-menu handlers keep the custom-settings flag in step with Setup and refresh the stage
 * editors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using PeldaRa.Hardware;
using PeldaRa.Hardware.ArduinoHardware;
using PeldaRa.Hardware.LightSource;
using PeldaRa.Hardware.Microscope;
using PeldaRa.Hardware.SinglePointDetector;
using PeldaRa.Hardware.Spectrometer;
using PeldaRa.Hardware.Setup;
using PeldaRa.Hardware.Detector;
using PeldaRa.Library;
using PeldaRa.Library.Classes;
using PeldaRa.Library.Classes.Enumerations;
using PeldaRa.Library.Tools;

using PeldaRa.Controls.General;

using PeldaRa.Designer;
using PeldaRa.Designer.Objects;


using BRARARIO.Hardware.PowerBoard.Devices;
using PeldaRa.PlugIns.Settings.SystemSetup.Controls.PowerBoard;
using BRARARIO.Hardware.PowerBoard;
using ComboBoxItem = System.Windows.Controls.ComboBoxItem;
using Parameter = PeldaRa.Hardware.Setup.Parameter;


namespace PeldaRa.PlugIns.Settings.SystemSetup {
  using Alignment = PeldaRa.PlugIns.Settings.SystemSetup.Controls.PowerBoard.Alignment;

  /// <summary>
  /// Interaction logic for SettingsControl.xaml
  /// </summary>
  public partial class SettingsControl : UserControl {

    #region Public Variables
    public bool isChanged = false;

    public PeldaRa.Controls.General.Expander expanderGeneral = null;
    /// <summary>
    /// Set by Update and null until then, which makes both context-menu handlers return at once.
    /// </summary>
    public Setup Setup = null;

    /// <summary>
    /// Holds the last Raman-box panel Update created. On accept, every child is still reached
    /// through stackPanelMain.
    /// </summary>
    public RamanBoxExpander microscopeExpander = null;
    #endregion Public Variables


    #region Constructor
    /// <summary>
    /// constructor
    /// </summary>
    public SettingsControl() {
      this.InitializeComponent();
    }
    public void Init() {
    }
    #endregion Constructor


    #region Public Functions
    /// <summary>
    /// Matches on the light-source name and selects the first item with that source, so for a
    /// tunable source this is the entry for its first wavelength.
    /// </summary>
    public void SetLaser(string id) {
      if(ctrlLaser == null) return;
      foreach(ComboBoxItem item in ctrlLaser.Items) {
        if(((LightSource)item.Tag).Name == id) {
          ctrlLaser.SelectedItem = item;
          break;
        }
      }
    }
    /// <summary>
    /// The tag is the light source itself. The chosen wavelength exists only in the item text,
    /// which AcceptChanges stores through ctrlLaser.Text.
    /// </summary>
    public LightSource GetLaser()
    {
      if (ctrlLaser == null || ctrlLaser.SelectedItem == null) return null;
      ComboBoxItem item = ctrlLaser.SelectedItem as ComboBoxItem;
      if (item == null) return null;

      return item.Tag as LightSource;
    }

    /// <summary>
    /// Only string items are compared, so the separator between imaging and single-point detectors
    /// is never selected here.
    /// </summary>
    public void SetDetector(string id) {
      if (ctrlDetector == null) return;
      foreach(object item in ctrlDetector.Items) {
        if(item is string) {
          if((string)item == id) {
            ctrlDetector.SelectedItem = (string)item;
            break;
          }
        }
      }
    }
    public string GetDetector()
    {
      if (ctrlDetector == null || ctrlDetector.SelectedItem == null) return null;
      return ctrlDetector.SelectedItem as string;
    }

    /// <summary>
    /// Route entries have the form Type|attributes. Only SpectrometerObject entries add anything,
    /// and an entry without exactly one '|' is ignored.
    /// </summary>
    public void Update(List<string> route)
    {
      stackStages.Children.Clear();
      stackPanelMain.Children.Clear();

      // Reads the setup from the global settings control rather than from a parameter. If there is
      // none, the stacks stay cleared and the properties window is not activated.
      Setup = Global.SystemSetup.settingsControl.Setup;
      if (Setup == null) return;

      foreach (string str in route)
      {
        string[] tmp = str.Split(new char[] { '|' });
        if (tmp.Length == 2)
        {
          string type = tmp[0];
          switch (type)
          {
            case "SpectrometerObject":
              string[] att = tmp[1].Split(';');
              // && binds tighter than ||, so an entry is skipped when its third attribute is
              // "filterwheel", or when it has exactly three attributes and the third contains
              // "shutter". For example, "a;b;filterwheel" gets no stage editor. Otherwise the
              // whole attribute text is used as the spectrometer hardware ID.
              if (att.Length > 2 && att[2] == "filterwheel" || att.Length == 3 && att[2].Contains("shutter"))
              {
              }
              else
              {
                Spectrometer spectrometer = Global.application.Hardware.GetSpectrometerByHardwareID(tmp[1]);
                if (spectrometer != null) stackStages.Children.Add(new SettingsSpec(spectrometer, Setup));
              }
              break;
          }
        }
      }

      // laser
      int LaserSelectedIndex = -1;
      ctrlLaser.Items.Clear();
      int index = 0;
      // Fixed-wavelength sources add one item; other sources add one item per wavelength, each
      // tagged with the same source. The last match wins. A tunable source matched only by name
      // ends on its last wavelength, while stored text saved from ctrlLaser.Text matches its exact
      // item.
      foreach (LightSource lightSource in Global.application.Hardware.LightSources)
      {
        if (lightSource.FixedWavelength)
        {
          ComboBoxItem item1 = new ComboBoxItem();
          item1.Content = lightSource.Name;
          item1.Tag = lightSource;
          index = ctrlLaser.Items.Add(item1);
          if (lightSource.Name == Setup.LightSource) LaserSelectedIndex = index;
        }
        else
        {
          foreach (double wavelength in lightSource.Wavelengths)
          {
            ComboBoxItem item1 = new ComboBoxItem();
            item1.Content = lightSource.Name + " (" + XML.DoubleToString(wavelength, false) + ")";
            item1.Tag = lightSource;
            index = ctrlLaser.Items.Add(item1);
            if (lightSource.Name == Setup.LightSource) LaserSelectedIndex = index;
            if ((string)item1.Content == Setup.LightSource) LaserSelectedIndex = index;
          }
        }
      }
      // Stays -1 when nothing matched, leaving no laser selected.
      ctrlLaser.SelectedIndex = LaserSelectedIndex;

      // camera
      ctrlDetector.Items.Clear();
      // Index 0 is "Not defined". The imaging detectors follow and, only if any exist, a Separator
      // and then the single-point detectors.
      ctrlDetector.Items.Add("Not defined");
      foreach (DetectorBase detector in Global.application.Hardware.Detectors) ctrlDetector.Items.Add(detector.Name);

      if (Global.application.Hardware.SinglePointDetectors != null && Global.application.Hardware.SinglePointDetectors.Count > 0)
      {
        ctrlDetector.Items.Add(new Separator());

        foreach (SinglePointDetector detector in Global.application.Hardware.SinglePointDetectors) ctrlDetector.Items.Add(detector.Name);
      }

      for (int i = 0; i < ctrlDetector.Items.Count; i++) {
        // Casting the Separator to string throws, and the empty catch skips it. The first item
        // equal to Setup.DetectorName is selected.
        try {
          if((string)ctrlDetector.Items[i] == Setup.DetectorName) {
            ctrlDetector.SelectedIndex = i;
            break;
          }
        } catch {
        }
      }

      ctrlVisibleForAllUsers.IsChecked = Setup.IsVisibleForUser;

      // this adds motor, microscope etc. expanders
      foreach (PeldaRa.Hardware.Setup.Object o in Setup.Objects)
      {
        // An entry needs both ObjectType and HardwareID to get an editor.
        Parameter objectType = o.GetParameter("ObjectType");
        Parameter hardwareID = o.GetParameter("HardwareID");

        if (objectType != null && hardwareID != null)
        {
          switch (objectType.Value)
          {
            case "MotorObject":
              PeldaRa.Hardware.ArduinoHardware.Motor motor = ArduinoHardware.GetMotorByHardwareID(hardwareID.Value);
              if (motor != null)
              {
                if (motor.Type == eMotorType.ExternalControlAdapter)
                {
                  MotorExpander me = new MotorExpander(o, motor);
                  stackPanelMain.Children.Add(me);
                }
                else
                {
                  MotorExpander me = new MotorExpander(o, motor);
                  stackPanelMain.Children.Add(me);
                }
              }
              break;

            case "MicroscopeObject":
              // A Raman-box panel is added only when the microscope reports its Raman box as
              // available.
              Microscope microscope = Microscope.ByID(hardwareID.Value);
              if (microscope != null && microscope.RamanBoxAvailable == true)
              {
                microscopeExpander = new RamanBoxExpander(o);
                stackPanelMain.Children.Add(microscopeExpander);
              }
              break;

            case "PowerBoardMotorObject":
              // Laser-safety IDs are skipped first, even when they also contain "motor". Only IDs
              // containing "motor" are then resolved to a power-board device.
              if (hardwareID.Value.Contains("lasersafety"))
                break;
              if (hardwareID.Value.Contains("motor"))
              {
                BRARARIO.Hardware.PowerBoard.Devices.Motor powerBoardMotor = PeldaRa.Library.Global.application.Hardware.PowerBoards.GetMotorByCompleteID(hardwareID.Value);
                // The device is tested against six subtypes in order, and the first match gets its
                // editor, initialised with both the motor and the setup entry. A device of any
                // other type adds nothing.
                if (powerBoardMotor is MotorND_Linear)
                {
                  ND_Linear nd = new ND_Linear() { Motor = powerBoardMotor as MotorND_Linear };
                  nd.Init(powerBoardMotor as MotorND_Linear, o);
                  stackPanelMain.Children.Add(nd);
                }
                else if (powerBoardMotor is MotorAlignment)
                {
                  Alignment alignment = new Alignment();
                  alignment.Motor = powerBoardMotor as MotorAlignment;
                  alignment.Init(powerBoardMotor as MotorAlignment, o);
                  stackPanelMain.Children.Add(alignment);
                }
                else if (powerBoardMotor is MotorFilterwheel)
                {
                  Filterwheel fw = new Filterwheel();
                  fw.Motor = powerBoardMotor as MotorFilterwheel;
                  fw.Init(powerBoardMotor as MotorFilterwheel, o);
                  stackPanelMain.Children.Add(fw);
                }
                else if (powerBoardMotor is MotorLinearStage)
                {
                  LinearStage ls = new LinearStage();
                  ls.Motor = powerBoardMotor as MotorLinearStage;
                  ls.Init(powerBoardMotor as MotorLinearStage, o);
                  stackPanelMain.Children.Add(ls);
                }
                else if (powerBoardMotor is MotorPolarizer)
                {
                  Polarizer pol = new Polarizer();
                  pol.Motor = powerBoardMotor as MotorPolarizer;
                  pol.Init(powerBoardMotor as MotorPolarizer, o);
                  stackPanelMain.Children.Add(pol);
                }
                else if (powerBoardMotor is MotorRotaryStage)
                {
                  RotaryStage rs = new RotaryStage();
                  rs.Motor = powerBoardMotor as MotorRotaryStage;
                  rs.Init(powerBoardMotor as MotorRotaryStage, o);
                  stackPanelMain.Children.Add(rs);
                }
              }
              break;
            case "PowerBoardMirrorObject":
              // continue moves on to the next setup entry, which here has the same effect as break
              // because nothing follows the switch.
              continue;
            default:
              continue;
          }
        }
      }

      // this assures the Properties window is shown.
      Global.application.UserInterface.ActivatePropertiesWindow();
      return;
    }

    /// <summary>
    /// Expects Update to have filled the pickers and stacks for the same setup. It marks the setup
    /// for reset, then saves laser, detector, visibility, stages and child editors in that order.
    /// The modes are set last, from the stage usage gathered along the way.
    /// </summary>
    public void AcceptChanges(Setup setup) {
      if (setup == null) return;
      setup.SetupShouldReset = true;

      // laser
      if (ctrlLaser != null) setup.LightSource = ctrlLaser.Text;

      // detector
      if (ctrlDetector != null) {
        // The stored name is the combo text, so choosing "Not defined" saves that text as it
        // stands.
        setup.DetectorName = ctrlDetector.Text;

        DetectorBase detectorBase = Global.application.Hardware.GetDetectorByName(setup.DetectorName);
        // Only imaging detectors resolve by name, so choosing one switches the method to CCD.
        // Single-point detectors and "Not defined" leave Method unchanged.
        if (detectorBase != null) setup.Method = MethodEnum.CCD;
      }

      // Writes to the setup parameter, the configuration the caller passes.
      setup.IsVisibleForUser = ctrlVisibleForAllUsers.IsChecked.Value;

      #region Stages
      // this loop checks which stages are used
      bool[] stagesUsed = { false, false, false, false };
      // The flag arrays are indexed by StageNumber 0 to 3. Detection and excitation stages are
      // tracked separately, depending on whether the spectrometer is used as a light source.
      bool subtractive = false;

      bool[] stagesExcitationUsed = { false, false, false, false };
      bool subtractiveExcitation = false;

      foreach (object child in stackStages.Children)
      {
        // Children are identified by runtime type name, and any other child in the stack is
        // ignored.
        if (child.GetType().Name == "SettingsSpec")
        {
          SettingsSpec ss = (SettingsSpec)child;

          // could be -1
          Stage s = setup.GetStageByID(ss.HardwareID);
          // An editor whose stage is not in the setup, or whose StageNumber is negative, is not
          // saved and does not count toward the mode.
          if (s != null && ss.StageNumber >= 0)
          {          

            if (ss.spectrometer.UsedAsLightsource)
            {
              stagesExcitationUsed[ss.StageNumber] = true;
            }
            else
            {
              stagesUsed[ss.StageNumber] = true;
            }
            // The subtractive flag is read only from the editor with StageNumber 1, the second
            // stage, and only when its ModeIndex is 1.
            if (ss.StageNumber == 1)
            {
              if (ss.spectrometer.UsedAsLightsource)
              {
                if (ss.ModeIndex == 1) subtractiveExcitation = true;
              }
              else
              {
                if (ss.ModeIndex == 1) subtractive = true;
              }
            }

            if (ss.spectrometer.UsedAsLightsource)
            {
              s.IsExcistationStage = true;
            }

            // Settings are saved before the mirror states are copied, so the designer's entrance
            // and exit states are what the stage ends up with.
            ss.SaveSettings(s);

            // update mirror positions after mode selection affects mirrors
            var designerSpectrometers = Global.SystemSetup.mainControl.designer.SpectrometerObjects;
            var setupSpectrometer = Global.application.Hardware.GetSpectrometerByHardwareID(ss.HardwareID);
            // The designer spectrometer is found by serial number and COM port. If none matches,
            // this step leaves the stage's mirror states unchanged.
            SpectrometerObject designerSpec = Global.SystemSetup.mainControl.designer.GetSpectrometerByHardwareID(setupSpectrometer.Serialnumber, setupSpectrometer.ComPortSpec);
            if (designerSpec != null)
            {
              s.MirrorEntranceState = designerSpec.StateEntrance;
              s.MirrorExitState = designerSpec.StateExit;
            }
          }
        }
      }
      #endregion

      // Each child editor writes its own values. Dispatch is by runtime type name, so a child of
      // an unlisted type is skipped.
      foreach (object o in stackPanelMain.Children)
      {
        switch (o.GetType().Name)
        {
          case "RamanBoxExpander":
            RamanBoxExpander r = (RamanBoxExpander)o;
            r.AcceptChanges();
            break;
          case "MotorExpander":
            MotorExpander me = (MotorExpander)o;
            me.AcceptChanges();
            break;
          case "ND_Linear":
            ((ND_Linear)o).AcceptChanges();
            break;
          case "Alignment":
            ((Alignment)o).AcceptChanges();
            break;
          case "Filterwheel":
            ((Filterwheel)o).AcceptChanges();
            break;
          case "LinearStage":
            ((LinearStage)o).AcceptChanges();
            break;
          case "Polarizer":
            ((Polarizer)o).AcceptChanges();
            break;
          case "RotaryStage":
            ((RotaryStage)o).AcceptChanges();
            break;
        }
      }

      #region Set setup.Mode
      // For example, detection stages 0 and 1 in use, with ModeIndex 1 on the second stage, give
      // Double_Subtractive.
      setup.Mode = GetMode(stagesUsed, subtractive);

      // Determine the modes of excitation path as well
      setup.ExcitationMode = GetMode(stagesExcitationUsed, subtractiveExcitation);
      #endregion Set setup.Mode
    }


    /// <summary>
    /// Maps the used stages to a mode, e.g. stages 1, 2 and 3 with stage 2 subtractive give
    /// Triple_Subtractive. Stage 4 (index 3) is ignored. Combinations not listed, including none used,
    /// fall back to Stage_1.
    /// </summary>
    private ModeEnum GetMode(bool[] stagesUsed, bool stage2Subtractive)
    {
      // Stage_1 is both the first case and the fallback. The subtractive flag matters only when
      // stages 1 and 2 are both used, so stage 2 alone gives Stage_2 either way.
      ModeEnum mode = ModeEnum.Stage_1;
      if (stagesUsed[0] && !stagesUsed[1] && !stagesUsed[2]) mode = ModeEnum.Stage_1;
      else if (!stagesUsed[0] && stagesUsed[1] && !stagesUsed[2]) mode = ModeEnum.Stage_2;
      else if (!stagesUsed[0] && !stagesUsed[1] && stagesUsed[2]) mode = ModeEnum.Stage_3;
      else if (stagesUsed[0] && stagesUsed[1] && !stagesUsed[2] && stage2Subtractive == false) mode = ModeEnum.Double_Additive;
      else if (stagesUsed[0] && stagesUsed[1] && !stagesUsed[2] && stage2Subtractive == true) mode = ModeEnum.Double_Subtractive;
      else if (stagesUsed[0] && stagesUsed[1] && stagesUsed[2] && stage2Subtractive == false) mode = ModeEnum.Triple_Additive;
      else if (stagesUsed[0] && stagesUsed[1] && stagesUsed[2] && stage2Subtractive == true) mode = ModeEnum.Triple_Subtractive;
      return mode;
    }


    /// <summary>
    /// Searches the main stack in order for the first MotorExpander whose Motor is equal under ==.
    /// Returns null when none matches, including before Update has run.
    /// </summary>
    public MotorExpander SearchMotorExpander(PeldaRa.Hardware.ArduinoHardware.Motor motor)
    {
      foreach (object o in stackPanelMain.Children)
      {
        if (o.GetType().Name == "MotorExpander")
        {
          MotorExpander me = (MotorExpander)o;
          if (me.Motor == motor) return me;
        }
      }
      return null;
    }
    #endregion Public Functions


    #region Control Events
    /// <summary>
    /// sets currents settings values on opening context menu
    /// </summary>
    private void ContextMenu_Opened(object sender, RoutedEventArgs e)
    {
      if (Setup == null) return;

      cbCustomSettings.IsChecked = Setup.UseCustomSettings;
    }

    /// <summary>
    /// readsout the values of the control elements on closing the context menu
    /// </summary>
    private void ContextMenu_Closed(object sender, RoutedEventArgs e)
    {
      if (Setup == null) return;

      Setup.UseCustomSettings = cbCustomSettings.IsChecked;
      // Update adds only SettingsSpec editors to stackStages, so every child casts. Each editor
      // refreshes after the custom-settings flag has been written.
      foreach (SettingsSpec ss in stackStages.Children) ss.Update();
    }
    #endregion

  }
}
