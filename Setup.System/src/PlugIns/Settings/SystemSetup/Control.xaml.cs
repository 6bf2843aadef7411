/*
 * Drives the system-setup page, where a designer canvas shows the optical path from the selected
 * light source and this control maps that diagram to and from the Setup held by the shared
 * settings control. Loading, through UserControl_Loaded or Init, loads the active configuration's
 * .assembly file into the designer and wires the properties and tools panels. It then calls
 * Update, which copies the setup's stored object states onto the matching designer items and
 * redraws the route. Canvas clicks toggle mirrors, pick the detector and laser, or open a position
 * popup for stage motors, and each handled click redraws the route. AcceptChanges turns the route
 * back into the setup's Objects list and saves the setups; Global.SystemSetup is the shared state
 * that all of these steps read and write.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Xml.Serialization;
using ActiproSoftware.Windows;
using ActiproSoftware.Windows.Controls.Docking;
using BRARARIO.Hardware.PowerBoard.Devices;
using PeldaRa.Designer;
using PeldaRa.Designer.Classes;
using PeldaRa.Designer.Objects;
using PeldaRa.Hardware;
using PeldaRa.Hardware.ArduinoHardware;
using PeldaRa.Hardware.Spectrometer;
using PeldaRa.Hardware.Microscope;
using PeldaRa.Hardware.LightSource;
using PeldaRa.Hardware.Setup;
using PeldaRa.Library;
using PeldaRa.Library.Classes;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Library.Tools;
using PeldaRa.Controls.Windows;

using Window = System.Windows.Window;

using Setup = PeldaRa.Hardware.Setup.Setup;
using MirrorState = PeldaRa.Library.Hardware.ArduinoHardware.MirrorState;
using ModeEnum = PeldaRa.Library.Classes.Enumerations.ModeEnum;
using SelectionChangedEventArgs = System.Windows.Controls.SelectionChangedEventArgs;
using System.Security.AccessControl;
using System.Windows.Media.Animation;
using System.Linq;

namespace PeldaRa.PlugIns.Settings.SystemSetup
{
    /// <summary>
    /// Interaction logic for the SystemSetup plug-in user control.
    /// </summary>
    public partial class Control : PlugInBase
    {
        #region Private members

        /// <summary>
        /// Reference to the info window.
        /// </summary>
        private WindowInfo windowInfo = null;

        /// <summary>
        /// Lightsource object to handle the changing of the color.
        /// </summary>
        private LightsourceObject lightObject = null;

        /// <summary>
        /// Single popup reused for every motor click. Its child list is replaced on each
        /// stage-motor click, and it closes on a click on empty canvas or once a position is
        /// chosen.
        /// </summary>
        private Popup popup = new Popup();
        /// <summary>
        /// Motor hardware and designer item behind the open popup, set in designer_Click and read
        /// by box_SelectionChanged, which does nothing unless both are set.
        /// </summary>
        private PeldaRa.Hardware.ArduinoHardware.Motor popupMotor = null;
        private MotorObject popupMotorObject = null;
        private bool first = true;

        #endregion
        #region Constructor

        public Control()
        {
            this.InitializeComponent();
            // The flag is reset first so an earlier admin session does not carry over.
            // ModifierKeys is compared for equality, so Control held together with Shift or Alt
            // does not enable admin mode.
            Global.UseSystemSetupAsAdmin = false;
            if (System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.Control)
                Global.UseSystemSetupAsAdmin = true;
        }
        #endregion 

        #region Private Methods

        /// <summary>
        /// Accepts changes on the current setup and saves it to file.
        /// </summary>
        private void AcceptChanges()
        {
            // The target is the setup edited in the properties panel. Without one there is nothing
            // to save and neither the setup list nor the designer is touched.
            Setup setupToSave = Global.SystemSetup.settingsControl.Setup;
            if (setupToSave == null) return;

            // Handle changes from option control 
            Global.SystemSetup.settingsControl.AcceptChanges(setupToSave);

            // Each route entry is split on '|' below. Only entries with exactly two parts, the
            // object type and the hardware ID, become saved objects.
            List<string> route = designer.SearchRouteWithStateObjects(lightObject);
            
            // The object list is rebuilt from scratch on every save, so items that are no longer
            // on the route drop out of the saved setup.
            setupToSave.Objects.Clear();
            foreach (string objects in route)
            {
                string[] items = objects.Split('|');
                if (items.Length == 2)
                {
                    // Every saved record starts with ObjectType and HardwareID. Update needs
                    // exactly these two parameters to find the designer item again.
                    PeldaRa.Hardware.Setup.Object newObject = new PeldaRa.Hardware.Setup.Object();
                    newObject.Parameters.Add(new Parameter("ObjectType", items[0]));
                    newObject.Parameters.Add(new Parameter("HardwareID", items[1]));

                    DesignerItem designerItem = designer.DesignerItemByID(items[1]);
                    // An ID with no matching designer item is not added to the setup, even though
                    // its record was already built.
                    if (designerItem != null)
                    {
                        PeldaRa.Hardware.Spectrometer.Spectrometer grating;
                        MirrorObject mirrorObject;
                        MotorObject motorObject;
                        GeneralObject generalObject;
                        MicroscopeObject microscopeObject;
                        PowerBoardMotorObject pbMotorObject;
                        PowerBoardMirrorObject mirrorPowerBoardObject;
                        // Dispatch is on the type string taken from the route, and each branch
                        // casts the designer item to the class named by that string.
                        switch (items[0])
                        {
                            case "SpectrometerObject":
                                // Spectrometers are looked up in the application hardware. An ID
                                // unknown there adds no stage parameters, but the record is still
                                // saved with its type and ID.
                                grating = Global.application.Hardware.GetSpectrometerByHardwareID(items[1]);
                                if (grating != null)
                                {
                                    // An existing stage is reused, so its grating, order, offset
                                    // and slit values survive and its mirror states are not
                                    // touched here. Only a newly created stage copies
                                    // StateEntrance and StateExit from the designer item.
                                    Stage stage = setupToSave.GetStageByID(items[1]);
                                    if (stage == null)
                                    {
                                        SpectrometerObject spectrometerObject = designerItem as SpectrometerObject;
                                        if (spectrometerObject != null)
                                        {
                                            // The new stage is linked back to its setup through
                                            // Parent and then appended to the setup's Stages, so
                                            // later saves find it through GetStageByID.
                                            stage = new Stage
                                            {
                                                Parent = setupToSave, HardwareID = grating.HardwareID, MirrorEntranceState = spectrometerObject.StateEntrance, MirrorExitState = spectrometerObject.StateExit
                                            };
                                            setupToSave.Stages.Add(stage);
                                        }
                                    }
                                    if (stage != null)
                                    {
                                        // Stage values are stored as strings. The offset goes
                                        // through XML.DoubleToString with false as its second
                                        // argument, enum states through XML.ConvertToString, and
                                        // the rest through ToString.
                                        newObject.Parameters.Add(new Parameter("StageNumber", stage.StageNumber.ToString()));
                                        newObject.Parameters.Add(new Parameter("GratingIndex", stage.GratingIndex.ToString()));
                                        newObject.Parameters.Add(new Parameter("Order", stage.Order.ToString()));
                                        newObject.Parameters.Add(new Parameter("Offset", XML.DoubleToString(stage.Offset, false)));
                                        newObject.Parameters.Add(new Parameter("MirrorEntranceState", XML.ConvertToString(stage.MirrorEntranceState)));
                                        newObject.Parameters.Add(new Parameter("MirrorExitState", XML.ConvertToString(stage.MirrorExitState)));
                                        newObject.Parameters.Add(new Parameter("SlitEntranceFrontValue", stage.SlitEntranceFrontValue.ToString()));
                                        newObject.Parameters.Add(new Parameter("SlitEntranceSideValue", stage.SlitEntranceSideValue.ToString()));
                                        newObject.Parameters.Add(new Parameter("SlitExitFrontValue", stage.SlitExitFrontValue.ToString()));
                                        newObject.Parameters.Add(new Parameter("SlitExitSideValue", stage.SlitExitSideValue.ToString()));
                                        newObject.Parameters.Add(new Parameter("FilterIndex", stage.FilterIndex.ToString()));
                                        // Custom focal length, inclusion angle and detector angle
                                        // are written only when the setup uses custom settings, so
                                        // they are absent from the record otherwise.
                                        if (setupToSave.UseCustomSettings)
                                        {
                                            newObject.Parameters.Add(new Parameter("CustomFocallength", stage.CustomFocallength.ToString()));
                                            newObject.Parameters.Add(new Parameter("CustomInclusionAngle", stage.CustomInclusionAngle.ToString()));
                                            newObject.Parameters.Add(new Parameter("CustomDetectorAngle", stage.CustomDetectorAngle.ToString()));
                                        }
                                    }
                                }
                                break;
                            case "MirrorObject":
                                // Plain mirrors save their open or closed state, which Update
                                // casts back to MirrorState.
                                mirrorObject = (MirrorObject)designerItem;
                                newObject.Parameters.Add(new Parameter("MirrorState", XML.ConvertToString(mirrorObject.State)));
                                break;
                            case "MotorObject":
                                motorObject = (MotorObject)designerItem;
                                newObject.Parameters.Add(new Parameter("Type", XML.ConvertToString(motorObject.Type)));
                                // Each motor type writes its own subset of position values after
                                // Type. A type not listed here saves Type alone.
                                switch (motorObject.Type)
                                {
                                    case MotorType.FilterWheel:
                                        newObject.Parameters.Add(new Parameter("PositionIsValid", XML.ConvertToString(motorObject.PositionIsValid)));
                                        newObject.Parameters.Add(new Parameter("Position1", XML.ConvertToString(motorObject.Position1)));
                                        newObject.Parameters.Add(new Parameter("UsedInput", XML.ConvertToString(motorObject.UsedInput)));
                                        break;
                                    case MotorType.LinearStage:
                                        newObject.Parameters.Add(new Parameter("Position1", XML.ConvertToString(motorObject.Position1)));
                                        // The connected motor ID is written only when it is
                                        // non-empty, so a missing parameter means the linear stage
                                        // has no connected motor.
                                        if (!String.IsNullOrEmpty(motorObject.LinearStageConnectedMotorID))
                                            newObject.Parameters.Add(new Parameter("LinearStageConnectedMotorID", XML.ConvertToString(motorObject.LinearStageConnectedMotorID)));
                                        break;
                                    case MotorType.RotaryStage:
                                    case MotorType.LinearStageLong:
                                        newObject.Parameters.Add(new Parameter("Position1", XML.ConvertToString(motorObject.Position1)));
                                        break;
                                    case MotorType.AlignmentMirror:
                                        newObject.Parameters.Add(new Parameter("Position1", XML.ConvertToString(motorObject.Position1)));
                                        newObject.Parameters.Add(new Parameter("Position2", XML.ConvertToString(motorObject.Position2)));
                                        break;
                                    case MotorType.Polarizer:
                                        newObject.Parameters.Add(new Parameter("PositionIsValid", XML.ConvertToString(motorObject.PositionIsValid)));
                                        newObject.Parameters.Add(new Parameter("Position1", XML.ConvertToString(motorObject.Position1)));
                                        break;
                                }
                                break;
                            case "GeneralObject":
                                // Type and State are written for every general object, although
                                // Update restores State only for the Mirror and FluoroVista types.
                                generalObject = (GeneralObject)designerItem;
                                newObject.Parameters.Add(new Parameter("Type", XML.ConvertToString(generalObject.Type)));
                                newObject.Parameters.Add(new Parameter("State", XML.ConvertToString(generalObject.State)));
                                break;
                            case "MicroscopeObject":
                                microscopeObject = designerItem as MicroscopeObject;
                                newObject.Parameters.Add(new Parameter("Type", XML.ConvertToString(microscopeObject.Type)));
                                if (microscopeObject.Type != MicroscopeType.ConnectionBox)
                                {
                                    // For anything other than a connection box, the Raman box
                                    // stage position comes from which output connector has a solid
                                    // link. Connector 1 gives 0, connector 2 gives 1, and neither
                                    // gives -1. A link whose line has a StrokeDashArray does not
                                    // count, and connector 1 is checked first.
                                    if (microscopeObject.Connectors[1].ConnectedObject != null && microscopeObject.Connectors[1].ConnectedObject.ConnectionLine.StrokeDashArray == null)
                                        newObject.Parameters.Add(new Parameter("RamanBoxLinearStagePosition", "0"));
                                    else if (microscopeObject.Connectors[2].ConnectedObject != null && microscopeObject.Connectors[2].ConnectedObject.ConnectionLine.StrokeDashArray == null)
                                        newObject.Parameters.Add(new Parameter("RamanBoxLinearStagePosition", "1"));
                                    else
                                        newObject.Parameters.Add(new Parameter("RamanBoxLinearStagePosition", "-1"));
                                    // The Raman box filter wheel, beam splitter and notch filter
                                    // values are copied from the designer item as they stand,
                                    // whatever stage position was chosen above.
                                    newObject.Parameters.Add(new Parameter("RamanBoxFilterWheelPositionIsValid", XML.ConvertToString(microscopeObject.RamanBoxFilterWheelPositionIsValid)));
                                    newObject.Parameters.Add(new Parameter("RamanBoxFilterWheelPosition1", XML.ConvertToString(microscopeObject.RamanBoxFilterWheelPosition1)));
                                    newObject.Parameters.Add(new Parameter("RamanBoxFilterWheelPosition2", XML.ConvertToString(microscopeObject.RamanBoxFilterWheelPosition2)));
                                    newObject.Parameters.Add(new Parameter("RamanBoxBeamSplitterPosition", XML.ConvertToString(microscopeObject.RamanBoxBeamSplitterPosition)));
                                    newObject.Parameters.Add(new Parameter("RamanBoxNotchFilterPosition", XML.ConvertToString(microscopeObject.RamanBoxNotchFilterPosition)));
                                }
                                break;
                            case "PowerBoardMotorObject":
                                pbMotorObject = designerItem as PowerBoardMotorObject;
                                // Power-board items are told apart by substrings of their hardware
                                // ID. An ID containing 'lasersafety' is matched first even if it
                                // also contains 'motor', and an ID matching neither saves only
                                // type and ID.
                                if (pbMotorObject.HardwareID.Contains("lasersafety"))
                                {
                                    // hier ist eigentlich nichts zu sichern...
                                }
                                else if (pbMotorObject.HardwareID.Contains("motor"))
                                {
                                    // The motor is found by its complete ID. If no motor is
                                    // returned, none of the class tests match and no extra
                                    // parameters are added.
                                    BRARARIO.Hardware.PowerBoard.Devices.Motor motor = PeldaRa.Library.Global.application.Hardware.PowerBoards.GetMotorByCompleteID(pbMotorObject.HardwareID);
                                    if (motor is BRARARIO.Hardware.PowerBoard.Devices.MotorFilterwheel || motor is BRARARIO.Hardware.PowerBoard.Devices.MotorND_Linear)
                                    {
                                        // The motor's own Type is saved, and the item's
                                        // PositionIsValid is stored under the name
                                        // SetPositionDuringSetup.
                                        newObject.Parameters.Add(new Parameter("Type", XML.ConvertToString(motor.Parameters.Type)));
                                        newObject.Parameters.Add(new Parameter("SetPositionDuringSetup", XML.ConvertToString(pbMotorObject.PositionIsValid)));
                                        newObject.Parameters.Add(new Parameter("Position1", XML.ConvertToString(pbMotorObject.Position1)));
                                        newObject.Parameters.Add(new Parameter("UsedInput", XML.ConvertToString(pbMotorObject.UsedInput)));
                                    }
                                    else if (motor is BRARARIO.Hardware.PowerBoard.Devices.MotorLinearStage || motor is BRARARIO.Hardware.PowerBoard.Devices.MotorRotaryStage)
                                    {
                                        newObject.Parameters.Add(new Parameter("Type", XML.ConvertToString(motor.Parameters.Type)));
                                        newObject.Parameters.Add(new Parameter("SetPositionDuringSetup", XML.ConvertToString(pbMotorObject.PositionIsValid)));
                                        newObject.Parameters.Add(new Parameter("Position1", XML.ConvertToString(pbMotorObject.Position1)));
                                        // Among the stage motors, only linear stages can save a
                                        // connected motor ID, and only when it is non-empty.
                                        if (motor is BRARARIO.Hardware.PowerBoard.Devices.MotorLinearStage && !String.IsNullOrEmpty(pbMotorObject.LinearStageConnectedMotorID))
                                            newObject.Parameters.Add(new Parameter("LinearStageConnectedMotorID", XML.ConvertToString(pbMotorObject.LinearStageConnectedMotorID)));
                                    }
                                    else if (motor is BRARARIO.Hardware.PowerBoard.Devices.MotorAlignment)
                                    {
                                        newObject.Parameters.Add(new Parameter("Type", XML.ConvertToString(motor.Parameters.Type)));
                                        newObject.Parameters.Add(new Parameter("SetPositionDuringSetup", XML.ConvertToString(pbMotorObject.PositionIsValid)));
                                        newObject.Parameters.Add(new Parameter("Position1", XML.ConvertToString(pbMotorObject.Position1)));
                                        newObject.Parameters.Add(new Parameter("Position2", XML.ConvertToString(pbMotorObject.Position2)));
                                    }
                                    else if (motor is BRARARIO.Hardware.PowerBoard.Devices.MotorPolarizer)
                                    {
                                        newObject.Parameters.Add(new Parameter("Type", XML.ConvertToString(motor.Parameters.Type)));
                                        newObject.Parameters.Add(new Parameter("SetPositionDuringSetup", XML.ConvertToString(pbMotorObject.PositionIsValid)));
                                        newObject.Parameters.Add(new Parameter("Position1", XML.ConvertToString(pbMotorObject.Position1)));
                                    }
                                }
                                break;
                            case "PowerBoardMirrorObject":
                                // Power-board mirrors save their state under the same MirrorState
                                // name as plain mirrors.
                                mirrorPowerBoardObject = (PowerBoardMirrorObject)designerItem;
                                newObject.Parameters.Add(new Parameter("MirrorState", XML.ConvertToString(mirrorPowerBoardObject.State)));
                                break;
                        }
                        // The record is added after the switch, so every item found in the
                        // designer is saved, whatever its branch wrote.
                        setupToSave.Objects.Add(newObject);
                    }
                }
            }

            // The steps run in this order: the setup is updated, the setups are saved through the
            // static Hardware.SaveSetups, and then the info window and the setup tree headers are
            // refreshed from the saved state.
            setupToSave.Update();

            Hardware.Hardware.SaveSetups();
            UpdateInfoWindow();

            Global.SystemSetup.toolsControl.UpdateTreeViewItemHeaders();
        }

        /// <summary>
        /// Update the setup.
        /// </summary>
        /// <param name="setup">Setup which should be displayed.</param>
        internal void Update(Setup setup)
        {
            // A null setup leaves both the panel and the diagram unchanged.
            if (setup == null) return;

            // The panel's setup is replaced first, so later calls such as UpdateInfoWindow and
            // AcceptChanges work on this setup.
            Global.SystemSetup.settingsControl.Setup = setup;

            foreach (PeldaRa.Hardware.Setup.Object setupObject in setup.Objects)
            {
                Parameter type = setupObject.GetParameter("ObjectType");
                Parameter id = setupObject.GetParameter("HardwareID");
                // Records lacking ObjectType or HardwareID are skipped, and so are IDs with no
                // designer item.
                if (type != null && id != null)
                {
                    DesignerItem designerItem = designer.DesignerItemByID(id.Value);
                    if (designerItem != null)
                    {
                        Parameter param;
                        MotorObject motorObject;
                        Parameter param1;
                        Parameter param2;
                        Parameter param3;
                        Parameter param4;
                        MicroscopeObject mo;
                        PowerBoardMirrorObject mirrorPowerBoardObject;
                        switch (type.Value)
                        {
                            case "LightsourceObject":
                                // Finding the light source record also sets lightObject, the
                                // origin for the route searches at the end of this method and in
                                // AcceptChanges.
                                lightObject = (LightsourceObject)designerItem;
                                try
                                {
                                    string ll = setup.LightSource;
                                    // LightSource is expected in the form 'name (wavelength)'.
                                    // Splitting on ' (' and ')' turns 'X (532)' into 'X', '532'
                                    // and '', and the middle part is parsed as the wavelength that
                                    // sets the item colour. Any other shape keeps the current
                                    // colour, and the catch swallows every exception, including a
                                    // null string or a failed parse.
                                    string[] ll2 = ll.Split(new string[] { " (", ")" }, StringSplitOptions.None);
                                    if (ll2.Length == 3)
                                    {
                                        var wavelength = XML.StringToDouble(ll2[1]);
                                        lightObject.Color = LightSource.GetColorFromWavelength(wavelength);
                                    }
                                }
                                catch
                                {
                                }
                                break;
                            case "MirrorObject":
                                // Mirror records are expected to carry MirrorState, as
                                // AcceptChanges always writes it, because the value is read here
                                // without a check.
                                param = setupObject.GetParameter("MirrorState");
                                ((MirrorObject)designerItem).State = (MirrorState)XML.ConvertFromString(typeof(MirrorState), param.Value);
                                break;
                            case "MotorObject":
                                motorObject = designerItem as MotorObject;
                                break;
                            case "SpectrometerObject":
                                param1 = setupObject.GetParameter("MirrorEntranceState");
                                param2 = setupObject.GetParameter("MirrorExitState");
                                // Spectrometer mirror states are optional, and a missing parameter
                                // keeps the item's current state.
                                if (param1 != null)
                                    ((SpectrometerObject)designerItem).StateEntrance = (MirrorPosition)XML.ConvertFromString(typeof(MirrorPosition), param1.Value);
                                if (param2 != null)
                                    ((SpectrometerObject)designerItem).StateExit = (MirrorPosition)XML.ConvertFromString(typeof(MirrorPosition), param2.Value);
                                break;
                            case "GeneralObject":
                                param3 = setupObject.GetParameter("Type");
                                param4 = setupObject.GetParameter("State");
                                // Only Mirror and FluoroVista general objects get their saved
                                // State back. Other types keep the state they have in the
                                // designer.
                                if (param3.Value == "Mirror" || param3.Value == "FluoroVista")
                                {
                                    ((GeneralObject)designerItem).State = (GeneralState)XML.ConvertFromString(typeof(GeneralState), param4.Value);
                                }
                                break;
                            case "MicroscopeObject":
                                mo = designerItem as MicroscopeObject;
                                if (id.Value == "microscope;RamanBox")
                                {
                                }
                                break;
                            case "PowerBoardMirrorObject":
                                mirrorPowerBoardObject = (PowerBoardMirrorObject)designerItem;
                                // As with plain mirrors, the MirrorState parameter must be present
                                // for this record.
                                mirrorPowerBoardObject.State = (MirrorState)XML.ConvertFromString(typeof(MirrorState), setupObject.GetParameter("MirrorState").Value);
                                break;
                        }
                    }
                }
            }

            // States are applied before the route search, the same order designer_Click keeps
            // after each toggle. The panel is then refreshed from the route including its state
            // objects.
            List<string> route = designer.SearchRoute(lightObject);
            designer.DisplayRoute(route);

            Global.SystemSetup.settingsControl.Update(designer.SearchRouteWithStateObjects(lightObject));
        }

        /// <summary>
        /// Checks the usage of the stages.
        /// </summary>
        /// <param name="stageNumber">Current stage number.</param>
        /// <param name="usage">Usage of the stages.</param>
        /// <returns>True if Stage is used, false otherwise.</returns>
        private bool InUse(int stageNumber, Setup usage)
        {
            // Each mode maps to a bit mask of zero-based stages, with bit 0x01 for stage 0.
            // Single-stage modes set one bit, double modes set 0x03 (stages 0 and 1), and triple
            // modes set 0x07 (stages 0 to 2). Any other mode leaves the mask at 0, so no stage
            // counts as used.
            int usedBits = 0;
            switch (usage.Mode)
            {
                case ModeEnum.Stage_1:
                    usedBits = 0x01;
                    break;
                case ModeEnum.Stage_2:
                    usedBits = 0x02;
                    break;
                case ModeEnum.Stage_3:
                    usedBits = 0x04;
                    break;
                case ModeEnum.Double_Additive:
                case ModeEnum.Double_Subtractive:
                    usedBits = 0x03;
                    break;
                case ModeEnum.Triple_Additive:
                case ModeEnum.Triple_Subtractive:
                    usedBits = 0x07;
                    break;
            }
            // 2 to the power of stageNumber selects the bit. In Double_Additive, stage 1 gives 2 &
            // 3 = 2, which is true, and stage 2 gives 4 & 3 = 0, which is false. A negative stage
            // number truncates 0.5 to 0, which is false.
            int bitMove = (int)Math.Pow(2, stageNumber);
            if ((usedBits & bitMove) != 0)
                return true;
            return false;
        }

        /// <summary>
        /// Update the info window.
        /// </summary>
        private void UpdateInfoWindow()
        {
            // Does nothing unless the info window is open; windowInfo_Closed clears the reference
            // when it closes.
            if (windowInfo != null)
                windowInfo.Update(Global.SystemSetup.settingsControl.Setup);
        }

        #endregion

        #region Init method

        /// <summary>
        /// Reloads the designer and both panels like UserControl_Loaded. Unlike the load handler,
        /// it keeps the setup already in settingsControl instead of loading the active setup by
        /// name, and it does not touch admin visibility or the Global references.
        /// </summary>
        public void Init()
        {
            designer.Focus();
            // The designer file is named after the active configuration with '.assembly' appended,
            // in the settings folder. It must be loaded before any DesignerItemByID lookup in
            // Update.
            designer.LoadFile(Library.Global.SettingsPath + this.Application.ApplicationSettings.Settings.ActiveConfiguration + ".assembly");
            designer.UpdateDesigner();

            // Each panel is wired only if its host window exists. The control is assigned as
            // content before its Init runs.
            if (Global.application.UserInterface.PropertiesWindow != null)
            {
                Global.application.UserInterface.PropertiesWindowContent = Global.SystemSetup.settingsControl;
                Global.SystemSetup.settingsControl.Init();
            }

            if (Global.application.UserInterface.ToolsWindow != null)
            {
                Global.application.UserInterface.ToolsWindowContent = Global.SystemSetup.toolsControl;
                Global.application.UserInterface.ToolsWindowHeader = "Setups";
                Global.SystemSetup.toolsControl.Init();
            }

            // needed so gui display is being resolved after loading visibility
            if (Global.SystemSetup.settingsControl.Setup != null)
            {
                // The Raman box item is looked up by the microscope GUID followed by ';RamanBox'.
                // Its parts are shown with opacity 1 when available and hidden with opacity 0
                // otherwise, so they stay in the layout.
                PeldaRa.Hardware.Microscope.Microscope m = Global.SystemSetup.settingsControl.Setup.GetUsedMicroscope();
                if (m != null)
                {
                    MicroscopeObject mo = designer.DesignerItemByID(m.GUID + ";RamanBox") as MicroscopeObject;
                    if (mo != null && m.RamanBoxAvailable)
                    {
                        if (mo == null)
                            return;

                        if (m.RamanBoxLinearStage.Available) mo.imgRamanBoxLinearStage.Opacity = 1; else mo.imgRamanBoxLinearStage.Opacity = 0;
                        if (m.RamanBoxFilterWheel.Available) mo.imgRamanBoxFilterWheel.Opacity = 1; else mo.imgRamanBoxFilterWheel.Opacity = 0;
                        // The beam splitter drives the second rotary-stage image and the notch
                        // filter drives the first.
                        if (m.RamanBoxBeamSplitter.Available) mo.imgRamanBoxRotaryStage2.Opacity = 1; else mo.imgRamanBoxRotaryStage2.Opacity = 0;
                        if (m.RamanBoxNotchFilter.Available) mo.imgRamanBoxRotaryStage1.Opacity = 1; else mo.imgRamanBoxRotaryStage1.Opacity = 0;
                    }
                }
            }

            // Update runs last, so the Raman box images already have their opacity when states and
            // the route are applied.
            Update(Global.SystemSetup.settingsControl.Setup);
        }

        #endregion
        #region Event Handling

        /// <summary>
        /// Runs when the control is loaded. It publishes this control and the application through
        /// Global, which every other method here reads, and then repeats the loading steps of Init.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Global.IsSystemSetupOpen = true;
            Global.application = Application;
            Global.SystemSetup.mainControl = this;

            // Mirror controls are hidden by default and shown only when the constructor enabled
            // admin mode.
            separator1.Visibility = Visibility.Collapsed;
            separator2.Visibility = Visibility.Collapsed;
            checkBoxSetMirrors.Visibility = Visibility.Collapsed;
            btnSetMirrors.Visibility = Visibility.Collapsed;

            if (Global.UseSystemSetupAsAdmin)
            {
                separator1.Visibility = Visibility.Visible;
                separator2.Visibility = Visibility.Visible;
                checkBoxSetMirrors.Visibility = Visibility.Visible;
                btnSetMirrors.Visibility = Visibility.Visible;
            }

            designer.Focus();
            designer.LoadFile(Library.Global.SettingsPath + this.Application.ApplicationSettings.Settings.ActiveConfiguration + ".assembly");
            designer.UpdateDesigner();

            if (Global.application.UserInterface.PropertiesWindow != null)
            {
                Global.application.UserInterface.PropertiesWindowContent = Global.SystemSetup.settingsControl;
                Global.SystemSetup.settingsControl.Init();
                // The setup is loaded by name from the active-setup setting, after the panel's
                // Init. Without a properties window the panel keeps whatever setup it already
                // held.
                Global.SystemSetup.settingsControl.Setup = Setup.ByName(global::PeldaRa.Library.Global.application.ApplicationSettings.Settings.General.ActiveSetup);
            }
            if (Global.application.UserInterface.ToolsWindow != null)
            {
                Global.application.UserInterface.ToolsWindowContent = Global.SystemSetup.toolsControl;
                Global.application.UserInterface.ToolsWindowHeader = "Setups";
                Global.SystemSetup.toolsControl.Init();
            }

            // needed so gui display is being resolved after loading visibility
            if (Global.SystemSetup.settingsControl.Setup != null)
            {
                PeldaRa.Hardware.Microscope.Microscope m = Global.SystemSetup.settingsControl.Setup.GetUsedMicroscope();
                if (m != null)
                {
                    MicroscopeObject mo = designer.DesignerItemByID(m.GUID + ";RamanBox") as MicroscopeObject;
                    if (mo != null && m.RamanBoxAvailable)
                    {
                        if (mo == null)
                            return;

                        if (m.RamanBoxLinearStage.Available) mo.imgRamanBoxLinearStage.Opacity = 1; else mo.imgRamanBoxLinearStage.Opacity = 0;
                        if (m.RamanBoxFilterWheel.Available) mo.imgRamanBoxFilterWheel.Opacity = 1; else mo.imgRamanBoxFilterWheel.Opacity = 0;
                        if (m.RamanBoxBeamSplitter.Available) mo.imgRamanBoxRotaryStage2.Opacity = 1; else mo.imgRamanBoxRotaryStage2.Opacity = 0;
                        if (m.RamanBoxNotchFilter.Available) mo.imgRamanBoxRotaryStage1.Opacity = 1; else mo.imgRamanBoxRotaryStage1.Opacity = 0;
                    }
                }
            }

            Update(Global.SystemSetup.settingsControl.Setup);
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Marks the page as closed, closes any open info window and clears both side panels.
            // Closing also calls this with null arguments, so it must not use sender or e.
            Global.IsSystemSetupOpen = false;
            if (windowInfo != null)
                windowInfo.Close();

            Application.UserInterface.ToolsWindowContent = null;
            Application.UserInterface.PropertiesWindowContent = null;
        }

        public override void Closing()
        {
            // Closing runs the same cleanup as unloading before the base class closes the plug-in.
            UserControl_Unloaded(null, null);
            base.Closing();
        }
        public override bool IsActivated
        {
            set
            {
                // Activation re-attaches the shared panels and the tools header, while setting the
                // property to false does nothing.
                if (value)
                {
                    this.Application.UserInterface.PropertiesWindowContent = Global.SystemSetup.settingsControl;
                    this.Application.UserInterface.ToolsWindowContent = Global.SystemSetup.toolsControl;
                    this.Application.UserInterface.ToolsWindowHeader = "Setups";
                }
            }
        }
        /// <summary>
        /// Handles the click on the accept changes button.
        /// </summary>
        /// <param name="sender">calling object</param>
        /// <param name="e">parameters</param>
        private void OnAcceptChanges(object sender, RoutedEventArgs e)
        {
            // The button is disabled while saving so a second click cannot start another save.
            btnAcceptChanges.IsEnabled = false;
            AcceptChanges();
            // The page is reloaded from Global.SystemSetup.Setup so the diagram shows the saved
            // setup, and then listeners are told that the setup list changed.
            Update(Global.SystemSetup.Setup);
            Library.Global.SetupListHasChanged();
            btnAcceptChanges.IsEnabled = true;
        }

        /// <summary>
        /// Handles the click event of the btnShowInfoWindow.
        /// Shows the info window.
        /// </summary>
        /// <param name="sender">calling object</param>
        /// <param name="e">parameters</param>
        private void btnShowInfoWindow_Click(object sender, RoutedEventArgs e)
        {
            // The info window shows the panel's current setup, and AcceptChanges keeps it in step
            // through UpdateInfoWindow. The button stays disabled until windowInfo_Closed runs, so
            // no second window can be opened from it.
            windowInfo = new WindowInfo(Global.application, Global.SystemSetup.settingsControl.Setup);
            windowInfo.Topmost = true;
            windowInfo.Closed += new EventHandler(windowInfo_Closed);
            windowInfo.Show();
            btnShowInfoWindow.IsEnabled = false;
        }

        /// <summary>
        /// Handles the close event of the window info.
        /// Releases the info window.
        /// </summary>
        /// <param name="sender">calling object</param>
        /// <param name="e">parameters</param>
        private void windowInfo_Closed(object sender, EventArgs e)
        {
            btnShowInfoWindow.IsEnabled = true;
            windowInfo = null;
        }

        private void designer_DocumentIsLoaded(object sender, RoutedEventArgs e)
        {
            // Once the designer reports that its document is loaded, the route from the current
            // lightObject is redrawn.
            List<string> route = designer.SearchRoute(lightObject);
            designer.DisplayRoute(route);
        }

        private void designer_Click(object sender, RoutedEventArgs e)
        {
            // A click with no source closes the motor popup and returns without redrawing the
            // route.
            if (e.Source == null)
            {
                popup.IsOpen = false;
                return;
            }

            // Dispatch uses the runtime class name of the clicked element. Any class not listed
            // here only leads to the route redraw at the end.
            switch (e.Source.GetType().Name)
            {
                case "CameraObject":
                    CameraObject camera = e.Source as CameraObject;
                    // A camera click selects that camera as the detector. If its first connector
                    // leads to a spectrometer, the spectrometer's mirror points toward it: an
                    // output named 'out 1' means Front and any other name means Side.
                    Global.SystemSetup.settingsControl.SetDetector(camera.HardwareID);

                    Connector connectorCamera = camera.Connectors[0].ConnectedObject;
                    if (connectorCamera != null)
                        if (connectorCamera.Info.Parent != null)
                        {
                            SpectrometerObject spec = connectorCamera.Info.Parent as SpectrometerObject;
                            if (spec != null)
                            {
                                PeldaRa.Hardware.Spectrometer.Spectrometer grating = global::PeldaRa.Library.Global.application.Hardware.GetSpectrometerByHardwareID(spec.HardwareID);
                                // A spectrometer flagged UseBackwards has its entrance mirror set
                                // instead of its exit mirror, because the camera sits on the other
                                // side of it.
                                if (grating != null && grating.UseBackwards)
                                {
                                    if (connectorCamera.Info.Name == "out 1")
                                        spec.StateEntrance = MirrorPosition.Front;
                                    else
                                        spec.StateEntrance = MirrorPosition.Side;
                                }
                                else
                                {
                                    if (connectorCamera.Info.Name == "out 1")
                                        spec.StateExit = MirrorPosition.Front;
                                    else
                                        spec.StateExit = MirrorPosition.Side;
                                }
                            }
                        }
                    break;
                case "LightsourceObject":
                    // A light source click makes that source the route origin and selects its
                    // hardware as the laser.
                    lightObject = e.Source as LightsourceObject;
                    Global.SystemSetup.settingsControl.SetLaser(lightObject.HardwareID);
                    break;
                case "MirrorObject":
                    MirrorObject mirror = e.Source as MirrorObject;
                    // The designer state always toggles. Hardware is driven only when the
                    // set-mirrors box is checked, and that box is visible only in admin mode.
                    if (mirror.State == MirrorState.Opened) mirror.State = MirrorState.Closed; else mirror.State = MirrorState.Opened;

                    bool? result = checkBoxSetMirrors.IsChecked;
                    if (result.GetValueOrDefault())
                    {
                        // Controllers are tried in the order multi-control, mirror control,
                        // alignment control, and the first that exists and opens gets the command.
                        // The channel is the part of the hardware ID after ';' with leading 'm'
                        // characters removed, so an ID ending in ';m3' gives channel 3.
                        // Int32.Parse throws if the remainder is not a number.
                        PeldaRa.Hardware.ArduinoHardware.MultiControl c1 = PeldaRa.Hardware.ArduinoHardware.ArduinoHardware.GetMultiControlByHardwareID(mirror.HardwareID);
                        PeldaRa.Hardware.ArduinoHardware.MirrorControl c2 = PeldaRa.Hardware.ArduinoHardware.ArduinoHardware.GetMirrorControlByHardwareID(mirror.HardwareID);
                        PeldaRa.Hardware.ArduinoHardware.AlignmentControl c3 = PeldaRa.Hardware.ArduinoHardware.ArduinoHardware.GetAlignmentControl();

                        if (c1 != null && c1.Open())
                        {
                            string[] i = mirror.HardwareID.Split(';');
                            // An ID that does not split into exactly two parts sends no command,
                            // even though the controller was opened.
                            if (i.Length == 2)
                            {
                                int channel = Int32.Parse(i[1].TrimStart('m'));
                                switch (mirror.State)
                                {
                                    case MirrorState.Opened:
                                        // Opened is sent as 0 and Closed as 1.
                                        c1.SetMirror(channel, 0);
                                        break;
                                    case MirrorState.Closed:
                                        c1.SetMirror(channel, 1);
                                        break;
                                }
                            }
                        }
                        else if (c2 != null && c2.Open())
                        {
                            // Same channel parsing and 0 or 1 command as the multi-control branch,
                            // sent through the mirror control.
                            string[] i = mirror.HardwareID.Split(';');
                            if (i.Length == 2)
                            {
                                int channel = Int32.Parse(i[1].TrimStart('m'));
                                switch (mirror.State)
                                {
                                    case MirrorState.Opened:
                                        c2.SetMirror(channel, 0);
                                        break;
                                    case MirrorState.Closed:
                                        c2.SetMirror(channel, 1);
                                        break;
                                }
                            }
                        }
                        else if (c3 != null && c3.Open())
                        {
                            // Same again through the alignment control, which is looked up without
                            // a hardware ID.
                            string[] i = mirror.HardwareID.Split(';');
                            if (i.Length == 2)
                            {
                                int channel = Int32.Parse(i[1].TrimStart('m'));
                                switch (mirror.State)
                                {
                                    case MirrorState.Opened:
                                        c3.SetMirror(channel, 0);
                                        break;
                                    case MirrorState.Closed:
                                        c3.SetMirror(channel, 1);
                                        break;
                                }
                            }
                        }
                    }

                    break;
                case "GeneralObject":
                    GeneralObject general = e.Source as GeneralObject;
                    switch (general.Type)
                    {
                        case GeneralType.FluoroVista:
                        case GeneralType.Mirror:
                            // Only FluoroVista and Mirror general objects switch between State1
                            // and State2. Other types change nothing apart from the route redraw.
                            if (general.State == GeneralState.State1) general.State = GeneralState.State2; else general.State = GeneralState.State1;
                            break;
                    }
                    break;
                case "SpectrometerObject":
                    // Laser and detector are read before the panel is refreshed from the route and
                    // set again afterwards, so the selection is kept. A null or empty detector is
                    // not reapplied.
                    LightSource laser = Global.SystemSetup.settingsControl.GetLaser();
                    string mk = Global.SystemSetup.settingsControl.GetDetector();

                    Global.SystemSetup.settingsControl.Update(designer.SearchRouteWithStateObjects(lightObject));

                    if (laser != null) Global.SystemSetup.settingsControl.SetLaser(laser.Name);
                    if (mk != null && mk != "") Global.SystemSetup.settingsControl.SetDetector(mk);
                    break;
                case "MotorObject":
                    // Linear, rotary and long linear stage motors open a popup at the mouse. The
                    // popup lists each available named position, with Tag 0 to 3 as its index.
                    popupMotorObject = e.Source as MotorObject;
                    switch (popupMotorObject.Type)
                    {
                        case MotorType.LinearStage:
                        case MotorType.RotaryStage:
                        case MotorType.LinearStageLong:
                            popupMotor = PeldaRa.Hardware.ArduinoHardware.ArduinoHardware.GetMotorByHardwareID(popupMotorObject.HardwareID);
                            if (popupMotor != null)
                            {
                                ListBox box = new ListBox() { Width = 100 };
                                box.Background = System.Windows.Media.Brushes.White;
                                box.SelectionChanged += new SelectionChangedEventHandler(box_SelectionChanged);
                                if (popupMotor.Position1IsAvailable) box.Items.Add(new ListBoxItem() { Content = popupMotor.NamePosition1, Tag = 0, Background = System.Windows.Media.Brushes.White, Foreground = System.Windows.Media.Brushes.Black });
                                if (popupMotor.Position2IsAvailable) box.Items.Add(new ListBoxItem() { Content = popupMotor.NamePosition2, Tag = 1, Background = System.Windows.Media.Brushes.White, Foreground = System.Windows.Media.Brushes.Black });
                                if (popupMotor.Position3IsAvailable) box.Items.Add(new ListBoxItem() { Content = popupMotor.NamePosition3, Tag = 2, Background = System.Windows.Media.Brushes.White, Foreground = System.Windows.Media.Brushes.Black });
                                if (popupMotor.Position4IsAvailable) box.Items.Add(new ListBoxItem() { Content = popupMotor.NamePosition4, Tag = 3, Background = System.Windows.Media.Brushes.White, Foreground = System.Windows.Media.Brushes.Black });

                                // StaysOpen is false, so a click outside the popup closes it
                                // without a selection.
                                popup.Child = box; popup.Placement = System.Windows.Controls.Primitives.PlacementMode.Mouse; popup.StaysOpen = false; popup.IsOpen = true;
                            }
                            break;
                    }
                    break;
                case "PowerBoardMirrorObject":
                    // Power-board mirrors toggle only their designer state, and no hardware
                    // command is sent from here.
                    PowerBoardMirrorObject mirrorObject = e.Source as PowerBoardMirrorObject;
                    if (mirrorObject.State == MirrorState.Opened)
                        mirrorObject.State = MirrorState.Closed;
                    else
                        mirrorObject.State = MirrorState.Opened;
                    break;
            }
            // Every handled click ends by recomputing and highlighting the route, so a new light
            // source or a toggled state shows at once.
            List<string> route = designer.SearchRoute(lightObject);
            designer.DisplayRoute(route);

        }
        private void box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Both popup fields from the last motor click must be set for the choice to be stored.
            if (popupMotorObject == null || popupMotor == null)
                return;
            MotorExpander expander = Global.SystemSetup.settingsControl.SearchMotorExpander(popupMotor);
            if (expander != null)
                expander.LinearStageIndex = (int)((ListBoxItem)e.AddedItems[0]).Tag;

            popup.IsOpen = false;
        }

        private void OnPrint(object sender, RoutedEventArgs e)
        {
            designer.Print();
        }

        private void OnSetSystem(object sender, RoutedEventArgs e)
        {
            // Serves the buttons tagged 'system' and 'mirrors'. The diagram is saved through
            // AcceptChanges before anything is applied, so the setup being applied matches what
            // was just saved.
            Button btn = sender as Button;
            if (btn == null || btn.Tag == null)
                return;

            AcceptChanges();

            Setup setup = Global.SystemSetup.settingsControl.Setup;
            if (setup == null) return;

            // Tag 'system' applies the whole setup with SetSetup(true), and 'mirrors' applies only
            // the mirror states. Any other tag saves without applying.
            switch ((string)btn.Tag)
            {
                case "system":
                    setup.SetSetup(true);
                    break;
                case "mirrors":
                    setup.SetMirrorsOnly();
                    break;
            }
        }

        private void btnCalibration_Click(object sender, RoutedEventArgs e)
        {
            // Opens a modal calibration dialog for the current setup, centred on the application
            // window. Setting Owner requires the application object to be a Window. Without a
            // setup the click does nothing.
            if (Global.SystemSetup != null && Global.SystemSetup.settingsControl != null && Global.SystemSetup.settingsControl.Setup != null)
            {
                WindowSetupCalibrations realset = new WindowSetupCalibrations();
                realset.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                realset.Owner = (Window)Application;
                realset.Init(Global.SystemSetup.settingsControl.Setup, true);
                realset.ShowDialog();
            }
        
        }
        private void btnShowOffsetWindow_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern for the offsets dialog, which opens modally on the current setup and
            // does nothing when no setup is selected.
            if (Global.SystemSetup != null && Global.SystemSetup.settingsControl != null && Global.SystemSetup.settingsControl.Setup != null)
            {
                WindowSetupOffsets realOffset = new WindowSetupOffsets();
                realOffset.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                realOffset.Owner = (Window)Application;
                realOffset.Init(Global.SystemSetup.settingsControl.Setup, true);
                realOffset.ShowDialog();
            }
        }
        #endregion        

        private void btnEditLaserPower_Click(object sender, RoutedEventArgs e)
        {
        }

        }
}
