/*
 * Builds a drag-and-drop palette of hardware tiles, grouped into expandable panels, from the
 * device lists in Global.application.Hardware and Library.Global.Hardware.PowerBoards. Each tile
 * is a WrapPanelObject that wraps a designer object whose HardwareID names the device, and most
 * tiles also hold the hardware object itself. Preview mouse handlers on stackMain remember which
 * tile was pressed and start a drag once the pointer has moved far enough, packing that tile into
 * a DataObject. Init fills every panel and can be called again, because each Init step clears its
 * own panel first. The enable and disable methods find tiles by HardwareID and change their look,
 * so they only find tiles after Init has run.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;


namespace PeldaRa.PlugIns.Settings.AssemblyDesign
{
    public partial class ToolsControl : UserControl
    {
        #region init

        public PeldaRa.Library.PlugInSystem.IApplication application
        {
            get { return app; }
            set { app = value; }
        }

        /// <summary>
        /// Backing field for the public application property, whose getter and setter read and
        /// write it directly.
        /// </summary>
        PeldaRa.Library.PlugInSystem.IApplication app = null;
        /// <summary>
        /// True only while DragDrop.DoDragDrop is running in the move handler, because that call
        /// blocks until the drop ends.
        /// </summary>
        bool isDragging = false;

        /// <summary>
        /// The tile under the pointer at the last left-button press, or null when that press landed
        /// on anything else; the move handler drags this tile.
        /// </summary>
        PeldaRa.Designer.Classes.WrapPanelObject selectedItem = null;
        /// <summary>
        /// Press point relative to the window root (GetPosition(null)), so the move handler
        /// compares it with a point taken in the same frame.
        /// </summary>
        System.Windows.Point startMousePosition = new Point();
        /// <summary>
        /// Pointer position relative to this control, overwritten on every preview move whether or
        /// not a button is held.
        /// </summary>
        System.Windows.Point mousePosition = new Point();

        public ToolsControl()
        {
            InitializeComponent();

            // Tunnelling preview events reach stackMain before the tiles inside it see the mouse,
            // so the press and move are seen even if a tile handles them itself.
            stackMain.PreviewMouseLeftButtonDown += stackMain_PreviewMouseLeftButtonDown;
            stackMain.PreviewMouseMove += stackMain_PreviewMouseMove;
        }

        void stackMain_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a press whose source is a tile arms a drag; a press anywhere else clears
            // selectedItem, so later moves start nothing.
            if (e.Source is PeldaRa.Designer.Classes.WrapPanelObject wpo)
            {
                startMousePosition = e.GetPosition(null);
                selectedItem = wpo;
            }
            else
                selectedItem = null;
        }

        void stackMain_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            mousePosition = e.GetPosition(this);

            // As written, the test goes on when the left button is pressed, or when the right
            // button is pressed and no drag is running.
            if (e.LeftButton == MouseButtonState.Pressed || e.RightButton == MouseButtonState.Pressed && !isDragging)
            {
                var position = e.GetPosition(null);

                // Either axis alone is enough to start a drag. For example, if the system
                // horizontal minimum were 4 pixels, a press at X 100 and a move to X 106 gives 6 >
                // 4 and starts one.
                if (Math.Abs(position.X - startMousePosition.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(position.Y - startMousePosition.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    // A move with the button held that began outside a tile leaves selectedItem
                    // null, so nothing is dragged.
                    if (selectedItem != null)
                    {
                        isDragging = true;

                        var f = selectedItem;
                        // The drop target must ask for the same format string "siwpdata" to get
                        // the data back, and what it gets is the WrapPanelObject tile itself, not
                        // only its designer item.
                        var dataObject = new DataObject("siwpdata", f);

                        if (dataObject != null)
                        {
                            // DoDragDrop blocks here until the user drops or cancels, and it
                            // offers only the Move effect to drop targets.
                            DragDropEffects de = DragDrop.DoDragDrop(this, dataObject, DragDropEffects.Move);
                        }

                        // Cleared when DoDragDrop returns, whether the drop succeeded or was
                        // cancelled.
                        isDragging = false;
                    }
                }
            }
        }







        /// <summary>
        /// Rebuilds every palette section from the current hardware lists in Global.application.
        /// Call it again after hardware changes; every section is cleared first.
        /// </summary>
        public void Init()
        {
            // Each step clears and refills only its own panel. Spectrometers flagged as light
            // sources are left out of the spectrometer panel and are added to the light-source
            // panel by InitLightSources.
            InitSpectrometer();
            InitCameras();
            InitLightSources();
            InitSiMotors();
            InitSiMirrors();
            InitMicroscope();
            InitGeneral();
        }

        void InitSpectrometer()
        {
            // Clearing first keeps repeated Init calls from stacking duplicate tiles, which would
            // also make lookups by HardwareID ambiguous.
            this.panelSpectrometers.Children.Clear();

            foreach (PeldaRa.Hardware.Spectrometer.Spectrometer sp in Global.application.Hardware.Spectrometers)
            {

            
            // Spectrometers used as light sources are skipped here; InitLightSources gives them a
            // tile in the light-source panel.
            if (sp.UsedAsLightsource == false)
            {
                var spectrometerObject = new PeldaRa.Designer.Objects.SpectrometerObject();
                // The ID is serial number and COM port joined by ';'. For example, serial "A1" on
                // "COM3" gives "A1;COM3", and SearchObjectByHardwareID matches on exactly this
                // string.
                spectrometerObject.HardwareID = sp.Serialnumber + ";" + sp.ComPortSpec;

                // Focal length picks the tile type: 300, 500 and 750 map to SP300, SP500 and
                // SP750, 85 maps to LS785, and any other value falls back to SP500, so 320 also
                // shows as SP500.
                switch (sp.FocalLength)
                {
                    case 300:
                        spectrometerObject.Type = Designer.Objects.SpectrometerType.SP300;
                        break;

                    case 500:
                        spectrometerObject.Type = Designer.Objects.SpectrometerType.SP500;
                        break;

                    case 750:
                        spectrometerObject.Type = Designer.Objects.SpectrometerType.SP750;
                        break;

                    case 85:
                        spectrometerObject.Type = Designer.Objects.SpectrometerType.LS785;
                        break;

                    default:
                        spectrometerObject.Type = Designer.Objects.SpectrometerType.SP500;
                        break;
                }

                // The as cast yields null instead of throwing if CreateContent returns something
                // other than a Grid.
                var grid = (spectrometerObject.CreateContent()) as Grid;
                // The caption puts the serial number and the port on two lines, and the tile
                // carries both the designer object and the spectrometer.
                this.panelSpectrometers.Children.Add(new PeldaRa.Designer.Classes.WrapPanelObject(grid, sp.Serialnumber + "\n" + sp.ComPortSpec, spectrometerObject, sp));
            }
            }

            // A second pass adds the accessory tiles after all spectrometer bodies, so the panel
            // lists every spectrometer first and then the filter wheels and shutters.
            foreach (PeldaRa.Hardware.Spectrometer.Spectrometer sp in Global.application.Hardware.Spectrometers)
            {
                if (sp.UsedAsLightsource == false)
                {
                    if (sp.FilterWheel.State == PeldaRa.Hardware.Spectrometer.FilterWheelState.available)
                    {
                        var spectrometerObject = new PeldaRa.Designer.Objects.SpectrometerObject();
                        // The ";filterwheel" suffix keeps this ID apart from the spectrometer's
                        // own, so "A1;COM3;filterwheel" can be disabled without touching
                        // "A1;COM3".
                        spectrometerObject.HardwareID = sp.Serialnumber + ";" + sp.ComPortSpec + ";filterwheel";
                        spectrometerObject.Type = Designer.Objects.SpectrometerType.Filterwheel;
                        var grid = (spectrometerObject.CreateContent()) as Grid;
                        this.panelSpectrometers.Children.Add(new PeldaRa.Designer.Classes.WrapPanelObject(grid, sp.Serialnumber + "\n" + sp.ComPortSpec, spectrometerObject, sp));
                    }

                    // Checked separately from the filter wheel, so a spectrometer that has both
                    // gets two accessory tiles, with the shutter one using the ";shutter" suffix.
                    if (sp.Shutter.State == PeldaRa.Hardware.Spectrometer.ShutterState.available)
                    {
                        var spectrometerObject = new PeldaRa.Designer.Objects.SpectrometerObject();
                        spectrometerObject.HardwareID = sp.Serialnumber + ";" + sp.ComPortSpec + ";shutter";
                        spectrometerObject.Type = Designer.Objects.SpectrometerType.Shutter;
                        var grid = (spectrometerObject.CreateContent()) as Grid;
                        this.panelSpectrometers.Children.Add(new PeldaRa.Designer.Classes.WrapPanelObject(grid, sp.Serialnumber + "\n" + sp.ComPortSpec, spectrometerObject, sp));
                    }
                }
            }
        }

        void InitCameras()
        {
            this.panelCameras.Children.Clear();

            // Each detector gets a camera tile keyed by its Name, and the camera type is left at
            // the CameraObject default.
            foreach (PeldaRa.Hardware.Detector.DetectorBase cam in Global.application.Hardware.Detectors)
            {
                var cameraObject = new PeldaRa.Designer.Objects.CameraObject();
                cameraObject.HardwareID = cam.Name;
                this.panelCameras.Children.Add(new PeldaRa.Designer.Classes.WrapPanelObject(cameraObject.CreateContent(), cam.Name, cameraObject, cam));
            }

            // Single-point detectors go into the same panel but are typed Photomultiplier. Lookup
            // returns the first match in panel order, so if a detector and a single-point detector
            // share a name, the detector tile is found.
            foreach (PeldaRa.Hardware.SinglePointDetector.SinglePointDetector sp in Global.application.Hardware.SinglePointDetectors)
            {
                var cameraObject = new PeldaRa.Designer.Objects.CameraObject();
                cameraObject.HardwareID = sp.Name;
                cameraObject.Type = PeldaRa.Designer.Objects.CameraType.Photomultiplier;
                this.panelCameras.Children.Add(new PeldaRa.Designer.Classes.WrapPanelObject(cameraObject.CreateContent(), sp.Name, cameraObject, sp));
            }
        }

        void InitLightSources()
        {
            this.panelLightSources.Children.Clear();

            foreach (PeldaRa.Hardware.LightSource.LightSource ls in Global.application.Hardware.LightSources)
            {
                var lightsourceObject = new PeldaRa.Designer.Objects.LightsourceObject();
                lightsourceObject.HardwareID = ls.Name;
                
                // Contains is case-sensitive, so only names holding "Lamp" with that casing start
                // as calibration lamps; every other name starts as a laser.
                if(ls.Name.Contains("Lamp"))
                    lightsourceObject.Type = Designer.Objects.LightsourceType.CalibrationLamp;
                else
                    lightsourceObject.Type = Designer.Objects.LightsourceType.Laser;

                // This check can only turn a laser into a lamp, never the reverse, so a source
                // becomes a calibration lamp if either its name or its hardware type says so.
                if(ls.Type == PeldaRa.Hardware.LightSource.Type.CalibrationLamp)
                    lightsourceObject.Type = Designer.Objects.LightsourceType.CalibrationLamp;

                var grid = (lightsourceObject.CreateContent()) as Grid;
                this.panelLightSources.Children.Add(new PeldaRa.Designer.Classes.WrapPanelObject(grid, ls.Name, lightsourceObject, ls));
            }

            // Spectrometers flagged as light sources get the same HardwareID and focal-length
            // mapping as in InitSpectrometer, so their IDs look the same whichever panel they land
            // in.
            foreach (PeldaRa.Hardware.Spectrometer.Spectrometer sp in Global.application.Hardware.Spectrometers)
            {
                if (sp.UsedAsLightsource == true)
                {
                    var spectrometerObject = new PeldaRa.Designer.Objects.SpectrometerObject();
                    spectrometerObject.HardwareID = sp.Serialnumber + ";" + sp.ComPortSpec;

                    switch (sp.FocalLength)
                    {
                        case 300:
                            spectrometerObject.Type = Designer.Objects.SpectrometerType.SP300;
                            break;

                        case 500:
                            spectrometerObject.Type = Designer.Objects.SpectrometerType.SP500;
                            break;

                        case 750:
                            spectrometerObject.Type = Designer.Objects.SpectrometerType.SP750;
                            break;

                        case 85:
                            spectrometerObject.Type = Designer.Objects.SpectrometerType.LS785;
                            break;

                        default:
                            spectrometerObject.Type = Designer.Objects.SpectrometerType.SP500;
                            break;
                    }

                    var grid = (spectrometerObject.CreateContent()) as Grid;
                    this.panelLightSources.Children.Add(new PeldaRa.Designer.Classes.WrapPanelObject(grid, sp.Serialnumber + "\n" + sp.ComPortSpec, spectrometerObject, sp));
                }
            }
        }

        void InitSiMotors()
        {
            // The expander starts collapsed, and any branch below that finds matching hardware
            // makes it visible again.
            this.expanderSiMotors.Visibility = System.Windows.Visibility.Collapsed;

            #region ardiono motors

            this.panelSiMotors.Children.Clear();

            foreach (PeldaRa.Hardware.ArduinoHardware.ArduinoHardware arduinoHardware in Global.application.Hardware.ArduinoHardware)
            {
                // Dispatch is on the runtime type's simple name, so only these exact class names
                // are handled and any other board is passed over. The three motor names share one
                // path that casts to MotorControl.
                switch (arduinoHardware.GetType().Name)
                {
                    case "MotorControl":
                    case "MultiControl":
                    case "MotorControlV5":

                        this.expanderSiMotors.Visibility = System.Windows.Visibility.Visible;

                        // Motor count starts at 7, becomes 4 if Model contains "V4" or if the
                        // motors list holds exactly 4, and becomes 6 for MotorControlV5, the last
                        // check winning. For example, a MotorControlV5 whose Model contains "V4"
                        // gets 6. The loop indexes motors[i], so the list needs at least that many
                        // entries.
                        int numberOfMotors = 7;
                        if (((PeldaRa.Hardware.ArduinoHardware.MotorControl)(arduinoHardware)).Model.Contains("V4"))
                            numberOfMotors = 4;

                        if (((PeldaRa.Hardware.ArduinoHardware.MotorControl)(arduinoHardware)).motors.Count == 4)
                            numberOfMotors = 4;

                        if (arduinoHardware is PeldaRa.Hardware.ArduinoHardware.MotorControlV5)
                            numberOfMotors = 6;

                        for (int i = 0; i < numberOfMotors; i++)
                        {
                            var motor = ((PeldaRa.Hardware.ArduinoHardware.MotorControl)(arduinoHardware)).motors[i];

                            PeldaRa.Designer.Objects.MotorObject mobj = new PeldaRa.Designer.Objects.MotorObject();
                            // The port text is the raw motor number and the HardwareID is
                            // "serial;port", while captions show the number plus one, so motor 0
                            // appears as "Motor 1" with ID "serial;0".
                            string port = motor.motorNumber.ToString();
                            mobj.HardwareID = arduinoHardware.Serialnumber + ";" + port;

                            // Motor types not listed below add no tile.
                            switch (motor.Type)
                            {
                                case PeldaRa.Hardware.ArduinoHardware.eMotorType.FilterWheel:
                                case PeldaRa.Hardware.ArduinoHardware.eMotorType.FilterWheel2:
                                case PeldaRa.Hardware.ArduinoHardware.eMotorType.FilterWheel3:

                                    mobj.Type = Designer.Objects.MotorType.FilterWheel;
                                    this.panelSiMotors.Children.Add(new PeldaRa.Designer.Classes.WrapPanelObject(mobj.CreateContent(), arduinoHardware.Serialnumber + "\nMotor " + (motor.motorNumber + 1).ToString(), mobj, arduinoHardware, port));

                                    break;

                                case PeldaRa.Hardware.ArduinoHardware.eMotorType.LinearStage:

                                    mobj.Type = Designer.Objects.MotorType.LinearStage;
                                    this.panelSiMotors.Children.Add(new PeldaRa.Designer.Classes.WrapPanelObject(mobj.CreateContent(), arduinoHardware.Serialnumber + "\nMotor " + (motor.motorNumber + 1).ToString(), mobj, arduinoHardware, port));

                                    break;

                                case PeldaRa.Hardware.ArduinoHardware.eMotorType.LinearStageLong:

                                    mobj.Type = Designer.Objects.MotorType.LinearStageLong;
                                    this.panelSiMotors.Children.Add(new PeldaRa.Designer.Classes.WrapPanelObject(mobj.CreateContent(), arduinoHardware.Serialnumber + "\nMotor " + (motor.motorNumber + 1).ToString(), mobj, arduinoHardware, port));

                                    break;

                                case PeldaRa.Hardware.ArduinoHardware.eMotorType.RotaryStage:

                                    mobj.Type = Designer.Objects.MotorType.RotaryStage;
                                    this.panelSiMotors.Children.Add(new PeldaRa.Designer.Classes.WrapPanelObject(mobj.CreateContent(), arduinoHardware.Serialnumber + "\nMotor " + (motor.motorNumber + 1).ToString(), mobj, arduinoHardware, port));

                                    break;

                                case PeldaRa.Hardware.ArduinoHardware.eMotorType.Polarizer:

                                    mobj.Type = Designer.Objects.MotorType.Polarizer;
                                    this.panelSiMotors.Children.Add(new PeldaRa.Designer.Classes.WrapPanelObject(mobj.CreateContent(), arduinoHardware.Serialnumber + "\nMotor " + (motor.motorNumber + 1).ToString(), mobj, arduinoHardware, port));

                                    break;

                                case PeldaRa.Hardware.ArduinoHardware.eMotorType.Shutter:

                                    // The shutter ID uses ";Shutter" in place of the motor number,
                                    // so each board has at most one shutter ID whichever motor
                                    // drives it.
                                    mobj.HardwareID = arduinoHardware.Serialnumber + ";Shutter";
                                    mobj.Type = Designer.Objects.MotorType.Shutter;
                                    this.panelSiMotors.Children.Add(new PeldaRa.Designer.Classes.WrapPanelObject(mobj.CreateContent(), arduinoHardware.Serialnumber + "\nShutter", mobj, arduinoHardware, port));

                                    break;






                                case PeldaRa.Hardware.ArduinoHardware.eMotorType.Alignment:

                                    // Only even-numbered alignment motors add a tile, so a pair
                                    // such as motors 2 and 3 yields one AlignmentMirror tile keyed
                                    // "serial;2".
                                    if ((motor.motorNumber & 1) == 0)
                                    {
                                        mobj.Type = Designer.Objects.MotorType.AlignmentMirror;
                                        int  j = motor.motorNumber;
                                        mobj.HardwareID = arduinoHardware.Serialnumber + ";" + j.ToString();
                                        this.panelSiMotors.Children.Add(new PeldaRa.Designer.Classes.WrapPanelObject(mobj.CreateContent(), arduinoHardware.Serialnumber + "\n" + PeldaRa.Designer.Objects.MotorType.AlignmentMirror.ToString(), mobj, arduinoHardware, port));
                                    }

                                    break;


                            }
                        }
                        break;

                    // AlignmentControl boards are cast to MotorControl and checked at fixed slots:
                    // 0, 2 and 4 for alignment motors and 6 for a shutter. The motors list
                    // therefore needs at least 7 entries, and the captions number the mirrors by
                    // slot, not by motorNumber.
                    case "AlignmentControl":

                        this.expanderSiMotors.Visibility = System.Windows.Visibility.Visible;

                        PeldaRa.Hardware.ArduinoHardware.Motor m = null;

                        if(((PeldaRa.Hardware.ArduinoHardware.MotorControl)(arduinoHardware)).motors[0].Type == PeldaRa.Hardware.ArduinoHardware.eMotorType.Alignment)
                        {
                            m = ((PeldaRa.Hardware.ArduinoHardware.MotorControl)(arduinoHardware)).motors[0];

                            PeldaRa.Designer.Objects.MotorObject mobj = new PeldaRa.Designer.Objects.MotorObject();
                            string port = m.motorNumber.ToString();
                            mobj.HardwareID = arduinoHardware.Serialnumber + ";" + port;
                            mobj.Type = Designer.Objects.MotorType.AlignmentMirror;
                            this.panelSiMotors.Children.Add(new PeldaRa.Designer.Classes.WrapPanelObject(mobj.CreateContent(), arduinoHardware.Serialnumber + "\nAlignment 1", mobj, arduinoHardware, port));
                        }

                        if (((PeldaRa.Hardware.ArduinoHardware.MotorControl)(arduinoHardware)).motors[2].Type == PeldaRa.Hardware.ArduinoHardware.eMotorType.Alignment)
                        {
                            m = ((PeldaRa.Hardware.ArduinoHardware.MotorControl)(arduinoHardware)).motors[2];

                            PeldaRa.Designer.Objects.MotorObject mobj = new PeldaRa.Designer.Objects.MotorObject();
                            string port = m.motorNumber.ToString();
                            mobj.HardwareID = arduinoHardware.Serialnumber + ";" + port;
                            mobj.Type = Designer.Objects.MotorType.AlignmentMirror;
                            this.panelSiMotors.Children.Add(new PeldaRa.Designer.Classes.WrapPanelObject(mobj.CreateContent(), arduinoHardware.Serialnumber + "\nAlignment 2", mobj, arduinoHardware, port));
                        }

                        if (((PeldaRa.Hardware.ArduinoHardware.MotorControl)(arduinoHardware)).motors[4].Type == PeldaRa.Hardware.ArduinoHardware.eMotorType.Alignment)
                        {
                            m = ((PeldaRa.Hardware.ArduinoHardware.MotorControl)(arduinoHardware)).motors[4];

                            PeldaRa.Designer.Objects.MotorObject mobj = new PeldaRa.Designer.Objects.MotorObject();
                            string port = m.motorNumber.ToString();
                            mobj.HardwareID = arduinoHardware.Serialnumber + ";" + port;
                            mobj.Type = Designer.Objects.MotorType.AlignmentMirror;
                            this.panelSiMotors.Children.Add(new PeldaRa.Designer.Classes.WrapPanelObject(mobj.CreateContent(), arduinoHardware.Serialnumber + "\nAlignment 3", mobj, arduinoHardware, port));
                        }

                        // The shutter gets the same ";Shutter" ID form as on motor boards, so one
                        // lookup string works for both board kinds.
                        if (((PeldaRa.Hardware.ArduinoHardware.MotorControl)(arduinoHardware)).motors[6].Type == PeldaRa.Hardware.ArduinoHardware.eMotorType.Shutter)
                        {
                            
                                PeldaRa.Designer.Objects.MotorObject mobj = new PeldaRa.Designer.Objects.MotorObject();
                                mobj.HardwareID = arduinoHardware.Serialnumber + ";Shutter";
                                mobj.Type = Designer.Objects.MotorType.Shutter;
                                this.panelSiMotors.Children.Add(new PeldaRa.Designer.Classes.WrapPanelObject(mobj.CreateContent(), arduinoHardware.Serialnumber + "\nShutter", mobj, arduinoHardware, 6));
                        }

                        break;
                }
            }
            #endregion

            #region power board

                    // The power-board part runs only when PowerBoards exists; inside it, the motor
                    // and shutter lists are iterated directly, while the laser-safety list is
                    // checked for null first.
                    if (Library.Global.Hardware.PowerBoards != null)
                    {
                        List<BRARARIO.Hardware.PowerBoard.Devices.Motor> motors = Library.Global.Hardware.PowerBoards.GetMotors();


                        foreach (BRARARIO.Hardware.PowerBoard.Devices.Motor motor in motors)
                        {
                            // Visibility is set before the type switch, so a board whose motors
                            // add no tile still shows the expander.
                            this.expanderSiMotors.Visibility = System.Windows.Visibility.Visible;

                            PeldaRa.Designer.Objects.PowerBoardMotorObject mobj = new PeldaRa.Designer.Objects.PowerBoardMotorObject();

                            // Motor IDs are shifted by one. For example, parent device 2 with
                            // motor ID 0 gives "dev2;motor1", and this string also serves as the
                            // caption and the port argument.
                            mobj.HardwareID = string.Format("dev{0};motor{1}", motor.ParentDevice.ID, (motor.ID + 1));

                        

                            // The power-board motor type picks the tile type;
                            // FilterWheel_ND_StepModeSensor and any unlisted type add no tile.
                            switch (motor.Parameters.GetMotorType())
                            {
                                case BRARARIO.Hardware.PowerBoard.Classes.MotorType.Rotarystage:

                                    mobj.Type = Designer.Objects.PowerBoardObjectType.Motor_Rotarystage;
                                    this.panelSiMotors.Children.Add(new PeldaRa.Designer.Classes.WrapPanelObject(mobj.CreateContent(), mobj.HardwareID, mobj, motor, mobj.HardwareID));

                                    break;

                                case BRARARIO.Hardware.PowerBoard.Classes.MotorType.Linearstage:

                                    mobj.Type = Designer.Objects.PowerBoardObjectType.Motor_Linearstage;
                                    this.panelSiMotors.Children.Add(new PeldaRa.Designer.Classes.WrapPanelObject(mobj.CreateContent(), mobj.HardwareID, mobj, motor, mobj.HardwareID));

                                    break;

                                case BRARARIO.Hardware.PowerBoard.Classes.MotorType.Polarizer:

                                    mobj.Type = Designer.Objects.PowerBoardObjectType.Motor_Polarizer;
                                    this.panelSiMotors.Children.Add(new PeldaRa.Designer.Classes.WrapPanelObject(mobj.CreateContent(), mobj.HardwareID, mobj, motor, mobj.HardwareID));

                                    break;

                                case BRARARIO.Hardware.PowerBoard.Classes.MotorType.ND_Filterwheel:

                                    mobj.Type = Designer.Objects.PowerBoardObjectType.Motor_ND_Filterwheel;
                                    this.panelSiMotors.Children.Add(new PeldaRa.Designer.Classes.WrapPanelObject(mobj.CreateContent(), mobj.HardwareID, mobj, motor, mobj.HardwareID));

                                    break;

                                case BRARARIO.Hardware.PowerBoard.Classes.MotorType.ND_Linear1:

                                    mobj.Type = Designer.Objects.PowerBoardObjectType.Motor_ND_Linear;
                                    this.panelSiMotors.Children.Add(new PeldaRa.Designer.Classes.WrapPanelObject(mobj.CreateContent(), mobj.HardwareID, mobj, motor, mobj.HardwareID));

                                    break;

                                case BRARARIO.Hardware.PowerBoard.Classes.MotorType.FilterWheel_ND_StepModeSensor:

                                    break;

                                case BRARARIO.Hardware.PowerBoard.Classes.MotorType.AlignX:

                                    mobj.Type = Designer.Objects.PowerBoardObjectType.Motor_Align;
                                    this.panelSiMotors.Children.Add(new PeldaRa.Designer.Classes.WrapPanelObject(mobj.CreateContent(), mobj.HardwareID, mobj, motor, mobj.HardwareID));

                                    break;

                            }

                        }

                        List<BRARARIO.Hardware.PowerBoard.Devices.Shutter> lshutters = Library.Global.Hardware.PowerBoards.GetShutters();

                        foreach (BRARARIO.Hardware.PowerBoard.Devices.Shutter shutter in lshutters)
                        {
                            this.expanderSiMotors.Visibility = System.Windows.Visibility.Visible;

                            PeldaRa.Designer.Objects.PowerBoardMotorObject mobj = new PeldaRa.Designer.Objects.PowerBoardMotorObject();
                            mobj.Type = Designer.Objects.PowerBoardObjectType.Shutter;
                            // The shutter ID comes from GetCompleteID, so its format is set by the
                            // shutter device class rather than by this control.
                            mobj.HardwareID = shutter.GetCompleteID();

                           

                            this.panelSiMotors.Children.Add(new PeldaRa.Designer.Classes.WrapPanelObject(mobj.CreateContent(), mobj.HardwareID, mobj, shutter, mobj.HardwareID));
                        }


                        
                        // Laser-safety devices use the same tile object as shutters but with the
                        // LaserSafetyShutter type, and they are keyed by their own GetCompleteID.
                        List<BRARARIO.Hardware.PowerBoard.Devices.DeviceLaserSafety> lls = Library.Global.Hardware.PowerBoards.GetLaserSafetyDevices();
                        if (lls != null)
                        {
                            foreach (BRARARIO.Hardware.PowerBoard.Devices.DeviceLaserSafety shutter in lls)
                            {
                                this.expanderSiMotors.Visibility = System.Windows.Visibility.Visible;

                                PeldaRa.Designer.Objects.PowerBoardMotorObject mobj = new PeldaRa.Designer.Objects.PowerBoardMotorObject();
                                mobj.Type = Designer.Objects.PowerBoardObjectType.LaserSafetyShutter;
                                mobj.HardwareID = shutter.GetCompleteID();



                                this.panelSiMotors.Children.Add(new PeldaRa.Designer.Classes.WrapPanelObject(mobj.CreateContent(), mobj.HardwareID, mobj, shutter, mobj.HardwareID));
                            }
                        }
                    }
            #endregion
        }

        void InitSiMirrors()
        {
            // Same pattern as the motors: collapse first, then show the expander only when a
            // mirror board or power-board mirror turns up.
            this.expanderSiMirrors.Visibility = System.Windows.Visibility.Collapsed;

            this.panelSiMirrors.Children.Clear();

            foreach (PeldaRa.Hardware.ArduinoHardware.ArduinoHardware arduinoHardware in Global.application.Hardware.ArduinoHardware)
            {
                // The type checks run in order MirrorControl, MultiControl, AlignmentControl, and
                // the first match wins, so a board matching more than one is handled only once.
                if (arduinoHardware is PeldaRa.Hardware.ArduinoHardware.MirrorControl)
                {
                    PeldaRa.Hardware.ArduinoHardware.MirrorControl mirrorcontrol = (PeldaRa.Hardware.ArduinoHardware.MirrorControl)arduinoHardware;

                    this.expanderSiMirrors.Visibility = System.Windows.Visibility.Visible;

                    // A version string containing "2." gives 12 mirrors and anything else gives 4;
                    // for example, "2.1" gives IDs "serial;0" to "serial;11", while "1.3" stops at
                    // "serial;3".
                    if (mirrorcontrol.Version.Contains("2."))
                    {

                        for (int i = 0; i < 12; i++)
                        {
                            PeldaRa.Designer.Objects.MirrorObject mobj = new PeldaRa.Designer.Objects.MirrorObject();
                            mobj.HardwareID = arduinoHardware.Serialnumber + ";" + i.ToString();
                            this.panelSiMirrors.Children.Add(new PeldaRa.Designer.Classes.WrapPanelObject(mobj.CreateContent(), arduinoHardware.Serialnumber + "\nMirror " + (i + 1).ToString(), mobj, arduinoHardware, i.ToString()));
                        }
                    }
                    else
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            PeldaRa.Designer.Objects.MirrorObject mobj = new PeldaRa.Designer.Objects.MirrorObject();
                            mobj.HardwareID = arduinoHardware.Serialnumber + ";" + i.ToString();
                            this.panelSiMirrors.Children.Add(new PeldaRa.Designer.Classes.WrapPanelObject(mobj.CreateContent(), arduinoHardware.Serialnumber + "\nMirror " + (i + 1).ToString(), mobj, arduinoHardware, i.ToString()));
                        }
                    }
                }
                else 
                if (arduinoHardware is PeldaRa.Hardware.ArduinoHardware.MultiControl)
                {
                    PeldaRa.Hardware.ArduinoHardware.MultiControl multicontrol = (PeldaRa.Hardware.ArduinoHardware.MultiControl)arduinoHardware;
                    this.expanderSiMirrors.Visibility = System.Windows.Visibility.Visible;
                    // MultiControl boards get 4 mirrors, or 2 when Model contains "V4". Their IDs
                    // use ";m" as in "serial;m0", which keeps them apart from that board's motor
                    // IDs such as "serial;0".
                    int numberofmirrors = 4;
                    if(multicontrol.Model.Contains("V4"))
                        numberofmirrors = 2;

                    for (int i = 0; i < numberofmirrors; i++)
                    {
                        PeldaRa.Designer.Objects.MirrorObject mobj = new PeldaRa.Designer.Objects.MirrorObject();
                        mobj.HardwareID = arduinoHardware.Serialnumber + ";m" + i.ToString();
                        this.panelSiMirrors.Children.Add(new PeldaRa.Designer.Classes.WrapPanelObject(mobj.CreateContent(), arduinoHardware.Serialnumber + "\nMirror " + (i+1).ToString(), mobj, arduinoHardware, i.ToString()));
                    }
                }
                else
                if (arduinoHardware is PeldaRa.Hardware.ArduinoHardware.AlignmentControl)
                {
                    PeldaRa.Hardware.ArduinoHardware.AlignmentControl multicontrol = (PeldaRa.Hardware.ArduinoHardware.AlignmentControl)arduinoHardware;
                    this.expanderSiMirrors.Visibility = System.Windows.Visibility.Visible;
                    // AlignmentControl boards always get 4 mirror tiles with the ";m" form of ID,
                    // alongside the alignment motor tiles added in InitSiMotors.
                    int numberofmirrors = 4;

                    for (int i = 0; i < numberofmirrors; i++)
                    {
                        PeldaRa.Designer.Objects.MirrorObject mobj = new PeldaRa.Designer.Objects.MirrorObject();
                        mobj.HardwareID = arduinoHardware.Serialnumber + ";m" + i.ToString();
                        this.panelSiMirrors.Children.Add(new PeldaRa.Designer.Classes.WrapPanelObject(mobj.CreateContent(), arduinoHardware.Serialnumber + "\nMirror " + (i + 1).ToString(), mobj, arduinoHardware, i.ToString()));
                    }
                }
            }

            #region power board

            // A missing PowerBoards object yields an empty list, so the loop runs zero times and
            // leaves the expander as the board loop set it.
            List<BRARARIO.Hardware.PowerBoard.Devices.Mirror> mirrors = Library.Global.Hardware.PowerBoards != null ? Library.Global.Hardware.PowerBoards.GetMirrors() : new List<BRARARIO.Hardware.PowerBoard.Devices.Mirror>();

            foreach (BRARARIO.Hardware.PowerBoard.Devices.Mirror mirror in mirrors)
            {
                PeldaRa.Designer.Objects.PowerBoardMirrorObject mobj = new PeldaRa.Designer.Objects.PowerBoardMirrorObject();
                // Unlike power-board motor IDs, the mirror ID is not shifted; parent 1 with mirror
                // ID 3 gives "dev1;mirror3".
                mobj.HardwareID = string.Format("dev{0};mirror{1}", mirror.ParentDevice.ID, mirror.ID);
                this.panelSiMirrors.Children.Add(new PeldaRa.Designer.Classes.WrapPanelObject(mobj.CreateContent(), mobj.HardwareID, mobj, mirror, mobj.HardwareID));

                this.expanderSiMirrors.Visibility = System.Windows.Visibility.Visible;
            }

            #endregion
        }

        void InitMicroscope()
        {
            // One tile is created per enum value. This panel is cleared first, so each call to
            // Init leaves exactly one full set.
            this.panelMicroscope.Children.Clear();

            foreach (PeldaRa.Designer.Objects.MicroscopeType mtype in Enum.GetValues(typeof(PeldaRa.Designer.Objects.MicroscopeType)))
            {
                PeldaRa.Designer.Objects.MicroscopeObject mobj = new PeldaRa.Designer.Objects.MicroscopeObject();
                // The ID joins the new object's ID with the enum name, so it depends on whatever
                // MicroscopeObject assigns to ID when constructed.
                mobj.HardwareID = mobj.ID.ToString() + ";" + mtype.ToString();
                mobj.Type = mtype;

                // No hardware object is passed, since these tiles stand for enum values rather
                // than detected devices.
                this.panelMicroscope.Children.Add(new PeldaRa.Designer.Classes.WrapPanelObject(mobj.CreateContent(), mtype.ToString(), mobj, null));
            }
        }

        void InitGeneral()
        {
            this.panelGeneral.Children.Clear();

            // One tile per GeneralType value, each with no hardware object attached and captioned
            // with the enum name.
            foreach (PeldaRa.Designer.Objects.GeneralType gtype in Enum.GetValues(typeof(PeldaRa.Designer.Objects.GeneralType)))
            {
                PeldaRa.Designer.Objects.GeneralObject gobj = new PeldaRa.Designer.Objects.GeneralObject();
                gobj.HardwareID = "";
                gobj.Type = gtype;

                this.panelGeneral.Children.Add(new PeldaRa.Designer.Classes.WrapPanelObject(gobj.CreateContent(), gtype.ToString(), gobj, null));
            }
        }
        #endregion

        #region disable/enable

        /// <summary>
        /// Disabled tiles can't take input and are dimmed to 40% opacity; an ID that matches no
        /// tile does nothing.
        /// </summary>
        public void DisableObject(string HardwareID)
        {
            PeldaRa.Designer.Classes.WrapPanelObject wpo = SearchObjectByHardwareID(HardwareID);
            if (wpo == null)
                return;

            wpo.IsEnabled = false;
            wpo.Opacity = 0.4;
        }

        /// <summary>
        /// Returns early for a null item or an empty HardwareID before any lookup is made.
        /// </summary>
        public void DisableObject(PeldaRa.Designer.DesignerItem item)
        {
            if (item == null || item.HardwareID == "")
                return;

            DisableObject(item.HardwareID);
        }



        /// <summary>
        /// Restores the tile to enabled and full opacity; an ID that matches no tile does nothing.
        /// </summary>
        public void EnableObject(string HardwareID)
        {
            PeldaRa.Designer.Classes.WrapPanelObject wpo = SearchObjectByHardwareID(HardwareID);
            if (wpo == null)
                return;

            wpo.IsEnabled = true;
            wpo.Opacity = 1;
        }

        /// <summary>
        /// Same guards as the DisableObject(item) overload before it looks up the tile.
        /// </summary>
        public void EnableObject(PeldaRa.Designer.DesignerItem item)
        {
            if (item == null || item.HardwareID == "")
                return;

            EnableObject(item.HardwareID);
        }

        /// <summary>
        /// Each tile is re-enabled through a fresh lookup of its own ID, so tiles that share an ID
        /// all resolve to the first match, and the work grows with the square of the tile count.
        /// </summary>
        public void EnableAllObjects()
        {
            foreach (PeldaRa.Designer.Classes.WrapPanelObject wpo in this.panelSpectrometers.Children)
                EnableObject(wpo.Item.HardwareID);

            foreach (PeldaRa.Designer.Classes.WrapPanelObject wpo in this.panelCameras.Children)
                EnableObject(wpo.Item.HardwareID);

            foreach (PeldaRa.Designer.Classes.WrapPanelObject wpo in this.panelLightSources.Children)
                EnableObject(wpo.Item.HardwareID);

            foreach (PeldaRa.Designer.Classes.WrapPanelObject wpo in this.panelSiMotors.Children)
                EnableObject(wpo.Item.HardwareID);

            foreach (PeldaRa.Designer.Classes.WrapPanelObject wpo in this.panelSiMirrors.Children)
                EnableObject(wpo.Item.HardwareID);

            foreach (PeldaRa.Designer.Classes.WrapPanelObject wpo in this.panelMicroscope.Children)
                EnableObject(wpo.Item.HardwareID);
        }
        #endregion

        #region common
         
        /// <summary>
        /// Scans the panels in a fixed order and returns the first tile whose designer item's
        /// HardwareID equals id, compared by ordinal, case-sensitive string equality. If none
        /// matches, it returns null, and it also returns null if anything throws during the scan,
        /// such as a panel child that fails the foreach cast to WrapPanelObject or a tile whose
        /// Item is null.
        /// </summary>
        public PeldaRa.Designer.Classes.WrapPanelObject SearchObjectByHardwareID(string id)
        {
            try
            {
                foreach (PeldaRa.Designer.Classes.WrapPanelObject wpo in this.panelSpectrometers.Children)
                    if (wpo.Item.HardwareID == id) return wpo;

                foreach (PeldaRa.Designer.Classes.WrapPanelObject wpo in this.panelCameras.Children)
                    if (wpo.Item.HardwareID == id) return wpo;

                foreach (PeldaRa.Designer.Classes.WrapPanelObject wpo in this.panelLightSources.Children)
                    if (wpo.Item.HardwareID == id) return wpo;

                foreach (PeldaRa.Designer.Classes.WrapPanelObject wpo in this.panelSiMotors.Children)
                    if (wpo.Item.HardwareID == id) return wpo;

                foreach (PeldaRa.Designer.Classes.WrapPanelObject wpo in this.panelSiMirrors.Children)
                    if (wpo.Item.HardwareID == id) return wpo;

                foreach (PeldaRa.Designer.Classes.WrapPanelObject wpo in this.panelMicroscope.Children)
                    if (wpo.Item.HardwareID == id) return wpo;
            }
            catch(Exception ex)
            {
                return null;
            }

            return null;
        }
        #endregion
    }
}
