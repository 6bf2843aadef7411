/*
 * Hosts the assembly-design editor for the active settings configuration. It combines a designer
 * surface where hardware objects are placed, a tools palette held in
 * Global.AssemblyDesign.toolsControl, and a settings window that shows an editor for the clicked
 * item. Loading reads SettingsPath + ActiveConfiguration + ".assembly" into the designer, and
 * saving writes hardware data and then that same file. The palette is kept in step with the
 * canvas: placed items, and Raman box parts that their microscope reports available, are disabled
 * in it, and deleting an item re-enables its entry. Designer events set the IsChanged flag, which
 * unloading or closing uses to offer a save.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using PeldaRa.Designer;
using PeldaRa.Designer.Objects;
using PeldaRa.Hardware;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;

namespace PeldaRa.PlugIns.Settings.AssemblyDesign
{
    public partial class Control : PlugInBase
    {
        /// <summary>
        /// Backs IsChanged; it becomes true once the design differs from what was last loaded or
        /// saved, as far as the handlers below record it.
        /// </summary>
        private bool isChanged = false;
        public Control()
        {
            this.InitializeComponent();
        }

        public bool IsChanged
        {
            set { isChanged = value; }
            get { return isChanged; }
        }

        /// <summary>
        /// Clears the change flag first, then saves hardware data and writes the design to the
        /// active configuration's file; e.g. an ActiveConfiguration of "Default" gives SettingsPath
        /// + "Default.assembly". Save As writes elsewhere and does not go through here.
        /// </summary>
        internal void SaveAll()
        {
            this.IsChanged = false;

            Hardware.Hardware.SaveHardware();

            this.designer.SaveFile(PeldaRa.Library.Global.SettingsPath + this.Application.ApplicationSettings.Settings.ActiveConfiguration + ".assembly");
        }

        /// <summary>
        /// Rebuilds the palette state from scratch instead of patching it: every entry is enabled,
        /// each item on the canvas is disabled again, and then microscope parts are handled. Delete
        /// relies on this to re-enable entries that no longer have an item.
        /// </summary>
        private void UpdateToolsControl()
        {
            Global.AssemblyDesign.toolsControl.EnableAllObjects();

            foreach (DesignerItem item in this.designer.DesignerItems)
                Global.AssemblyDesign.toolsControl.DisableObject(item);

            this.UpdateMicroscopeObjects();
        }

        internal void UpdateMicroscopeObjects()
        {
            // Nothing is done while the hardware lists no microscopes.
            if (Global.application.Hardware.Microscopes.Count == 0)
                return;

            // Each microscope item whose hardware record has a Raman box gets the same handling
            // for each of its four parts. An available part has its connected hardware disabled in
            // the palette and its image drawn at full opacity; an unavailable part's image is
            // dimmed to half. Items whose HardwareID matches no microscope are left alone.
            foreach (DesignerItem item in this.designer.DesignerItems)
            {
                if (item is MicroscopeObject)
                {
                    MicroscopeObject microObj = item as MicroscopeObject;
                    PeldaRa.Hardware.Microscope.Microscope microscope = PeldaRa.Hardware.Microscope.Microscope.ByID(item.HardwareID);
                    if (microscope != null)
                    {
                        if (microscope.RamanBoxAvailable)
                        {
                            if(microObj == null)
                            {
                                return;
                            }
                            if (microscope.RamanBoxLinearStage.Available)
                            {
                                Global.AssemblyDesign.toolsControl.DisableObject(microscope.RamanBoxLinearStage.ConnectedHarwareID);
                                microObj.imgRamanBoxLinearStage.Opacity = 1.0;
                            }
                            else
                                microObj.imgRamanBoxLinearStage.Opacity = 0.5;

                            if (microscope.RamanBoxFilterWheel.Available)
                            {
                                Global.AssemblyDesign.toolsControl.DisableObject(microscope.RamanBoxFilterWheel.ConnectedHarwareID);
                                microObj.imgRamanBoxFilterWheel.Opacity = 1.0;
                            }
                            else
                                microObj.imgRamanBoxFilterWheel.Opacity = 0.5;

                            // The beam splitter is shown through the second rotary stage image,
                            // and the notch filter below through the first.
                            if (microscope.RamanBoxBeamSplitter.Available)
                            {
                                Global.AssemblyDesign.toolsControl.DisableObject(microscope.RamanBoxBeamSplitter.ConnectedHarwareID);
                                microObj.imgRamanBoxRotaryStage2.Opacity = 1.0;
                            }
                            else
                                microObj.imgRamanBoxRotaryStage2.Opacity = 0.5;

                            if (microscope.RamanBoxNotchFilter.Available)
                            {
                                Global.AssemblyDesign.toolsControl.DisableObject(microscope.RamanBoxNotchFilter.ConnectedHarwareID);
                                microObj.imgRamanBoxRotaryStage1.Opacity = 1.0;
                            }
                            else
                                microObj.imgRamanBoxRotaryStage1.Opacity = 0.5;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the settings editor by the item's runtime class name, so a subclass with a
        /// different name falls to the default and clears the settings window. Each editor is
        /// created, initialized with the item and placed in the settings window; a null item also
        /// clears that window.
        /// </summary>
        private void ShowProperties(DesignerItem item)
        {
            if (item != null)
            {
                switch (item.GetType().Name)
                {
                    case "CameraObject":
                        CameraObject cameraObj = (item) as CameraObject;

                        // Only the two listed camera types get an editor; for any other type the
                        // switch does nothing and the settings window keeps what it showed before.
                        // The microscope and general switches below behave the same way.
                        switch (cameraObj.Type)
                        {
                            case CameraType.PixisStyle:
                                Camera.SettingsControl ctrlCamera = new Camera.SettingsControl();
                                ctrlCamera.Initialize(item);
                                Global.application.UserInterface.SettingsWindowContent = ctrlCamera;
                                break;

                            case CameraType.Photomultiplier:
                                Camera.PMT_SettingsControl ctrlPhotomultiplier = new Camera.PMT_SettingsControl();
                                ctrlPhotomultiplier.Initialize(item);
                                Global.application.UserInterface.SettingsWindowContent = ctrlPhotomultiplier;
                                break;
                        }
                        break;

                    case "LightsourceObject":
                        Laser.SettingsControl ctrlLightsource = new Laser.SettingsControl();
                        ctrlLightsource.Initialize(item);
                        Global.application.UserInterface.SettingsWindowContent = ctrlLightsource;
                        break;

                    case "MicroscopeObject":
                        switch ((item as MicroscopeObject).Type)
                        {
                            case MicroscopeType.Microscope:
                                Microscope.SettingsControl ctrlMicroscope = new Microscope.SettingsControl();
                                ctrlMicroscope.Initialize(item);
                                Global.application.UserInterface.SettingsWindowContent = ctrlMicroscope;
                                break;

                            case MicroscopeType.RamanBox:
                                Microscope.SettingsControlRamanBox ctrlRamanBox = new Microscope.SettingsControlRamanBox();
                                ctrlRamanBox.Initialize(item);
                                Global.application.UserInterface.SettingsWindowContent = ctrlRamanBox;
                                break;
                        }
                        break;

                    case "MirrorObject":
                        Mirror.SettingsControl ctrlMirror = new Mirror.SettingsControl();
                        ctrlMirror.Initialize(item);
                        Global.application.UserInterface.SettingsWindowContent = ctrlMirror;
                        break;

                    case "MotorObject":
                        Motor.SettingsControl ctrlMotor = new Motor.SettingsControl();
                        ctrlMotor.Initialize(item);
                        Global.application.UserInterface.SettingsWindowContent = ctrlMotor;
                        break;

                    case "SpectrometerObject":
                        // Spectrometer objects double as shutters: a HardwareID containing
                        // "shutter" (case-sensitive) selects the shutter editor, and anything else
                        // selects the spectrometer editor.
                        if (item.HardwareID.Contains("shutter"))
                        {
                            Shutter.SettingsControl ctrlShutter = new Shutter.SettingsControl();
                            ctrlShutter.Initialize(item);
                            Global.application.UserInterface.SettingsWindowContent = ctrlShutter;
                        }
                        else
                        {
                            Spectrometer.SettingsControl ctrlSpectrometer = new Spectrometer.SettingsControl();
                            ctrlSpectrometer.Initialize(item);
                            Global.application.UserInterface.SettingsWindowContent = ctrlSpectrometer;
                        }
                        break;

                    case "GeneralObject":
                        switch ((item as GeneralObject).Type)
                        {
                            case GeneralType.Mirror:
                                General.SettingsControlMirror ctrlGeneralMirror = new General.SettingsControlMirror();
                                ctrlGeneralMirror.Initialize(item);
                                Global.application.UserInterface.SettingsWindowContent = ctrlGeneralMirror;
                                break;

                            case GeneralType.Text:
                                General.SettingsControlText ctrlGeneralText = new General.SettingsControlText();
                                ctrlGeneralText.Initialize(item);
                                Global.application.UserInterface.SettingsWindowContent = ctrlGeneralText;
                                break;
                        }
                        break;

                    case "PowerBoardMotorObject":
                        PowerboardMotor.SettingsControl ctrlPowerboardMotor = new PowerboardMotor.SettingsControl();
                        ctrlPowerboardMotor.Initialize(item);
                        Global.application.UserInterface.SettingsWindowContent = ctrlPowerboardMotor;
                        break;

                    case "PowerBoardMirrorObject":
                        PowerboardMirror.SettingsControl ctrlPowerboardMirror = new PowerboardMirror.SettingsControl();
                        ctrlPowerboardMirror.Initialize(item);
                        Global.application.UserInterface.SettingsWindowContent = ctrlPowerboardMirror;
                        break;

                    default:
                        Global.application.UserInterface.SettingsWindowContent = null;
                        break;
                }
            }
            else
                Global.application.UserInterface.SettingsWindowContent = null;
        }

        /// <summary>
        /// Pushes an item's angle into the open settings editor, both as the editor's backup and as
        /// its displayed value. The editor is identified by its full type name, and only the laser
        /// and pixis-style camera editors are updated; with any other editor, or none, nothing
        /// happens.
        /// </summary>
        private void AcceptRotationAngle(DesignerItem item)
        {
            if (PeldaRa.Library.Global.application.UserInterface.SettingsWindowContent == null) return;

            switch (PeldaRa.Library.Global.application.UserInterface.SettingsWindowContent.GetType().ToString())
            {
                case "PeldaRa.PlugIns.Settings.AssemblyDesign.Laser.SettingsControl":
                    PeldaRa.PlugIns.Settings.AssemblyDesign.Laser.SettingsControl ctrlLightsource = Global.application.UserInterface.SettingsWindowContent as PeldaRa.PlugIns.Settings.AssemblyDesign.Laser.SettingsControl;
                    ctrlLightsource.rotationAngleBackup = item.RotationAngle;
                    ctrlLightsource.ctrlRotationAngle.Value = item.RotationAngle;
                    break;

                case "PeldaRa.PlugIns.Settings.AssemblyDesign.Camera.SettingsControl":
                    PeldaRa.PlugIns.Settings.AssemblyDesign.Camera.SettingsControl ctrlCamera = Global.application.UserInterface.SettingsWindowContent as PeldaRa.PlugIns.Settings.AssemblyDesign.Camera.SettingsControl;
                    ctrlCamera.rotationAngleBackup = item.RotationAngle;
                    ctrlCamera.ctrlRotationAngle.Value = item.RotationAngle;
                    break;
            }
        }

        private bool first = true;
        /// <summary>
        /// Repeats the Loaded setup without setting the globals or activating the settings window,
        /// reloading the active configuration's design; the palette is replaced only when a tools
        /// window exists.
        /// </summary>
        public void Init()
        {
            if (Global.application.UserInterface.ToolsWindow != null)
            {
                // The palette is replaced before the file is loaded, because
                // designer_DocumentIsLoaded calls UpdateToolsControl, which works on whichever
                // instance Global.AssemblyDesign.toolsControl holds.
                Global.AssemblyDesign.toolsControl = new ToolsControl();
                Global.application.UserInterface.ToolsWindowContent = Global.AssemblyDesign.toolsControl;
                Global.AssemblyDesign.toolsControl.Init();
                Global.application.UserInterface.SettingsWindowContent = null;
            }
            if (this.first)
            {
                this.first = false;
            }
            this.designer.Focus();
            this.designer.LoadFile(PeldaRa.Library.Global.SettingsPath + this.Application.ApplicationSettings.Settings.ActiveConfiguration + ".assembly");

            // Cleared after loading so that any change events raised while the file is read do not
            // count as user edits.
            this.IsChanged = false;
        }
        #region event handling
        /// <summary>
        /// Publishes this control and its application through the shared Global fields that the
        /// palette and editors read. It then builds the palette and loads the active
        /// configuration's design as Init does.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Global.IsAssemblyDesignOpen = true;
            Global.application = this.Application;
            Global.AssemblyDesign.mainControl = this;

            if (Global.application.UserInterface.ToolsWindow != null)
            {
                Global.AssemblyDesign.toolsControl = new ToolsControl();
                Global.application.UserInterface.ToolsWindowContent = Global.AssemblyDesign.toolsControl;
                Global.AssemblyDesign.toolsControl.Init();
                Global.application.UserInterface.SettingsWindowContent = null;
                Global.application.UserInterface.ActivateSettingsWindow();
            }
            if (this.first)
            {
                this.first = false;
            }
            this.designer.Focus();
            this.designer.LoadFile(PeldaRa.Library.Global.SettingsPath + this.Application.ApplicationSettings.Settings.ActiveConfiguration + ".assembly");
            this.IsChanged = false;
        }

        /// <summary>
        /// Runs on unload and from Closing. An unsaved design prompts once, and Yes saves through
        /// SaveAll, which writes to the active configuration's file rather than to a file picked by
        /// Open or Save As. The flag is reset either way, and the tools and settings windows are
        /// emptied.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.IsAssemblyDesignOpen = false;

            if (this.IsChanged)
            {
                if (MessageBox.Show("The design is changed. Do you want to save the changes?", "Save changes", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    this.SaveAll();
            }
            this.IsChanged = false;

            this.Application.UserInterface.ToolsWindowContent = null;
            this.Application.UserInterface.SettingsWindowContent = null;
        }

        public override void Closing()
        {
            // The handler never reads its arguments, so nulls are accepted here.
            UserControl_Unloaded(null, null);
            base.Closing();
        }

        /// <summary>
        /// Only activation is acted on, and it puts the shared palette back into the tools window
        /// because unloading empties that window. Deactivation changes nothing here.
        /// </summary>
        public override bool IsActivated
        {
            set
            {
                if (value)
                    this.Application.UserInterface.ToolsWindowContent = Global.AssemblyDesign.toolsControl;
            }
        }

        /// <summary>
        /// Starts an empty design by clearing the canvas and re-enabling every palette entry. It is
        /// marked changed so that unloading offers to save the empty design over the active
        /// configuration.
        /// </summary>
        private void OnFileNew(object sender, RoutedEventArgs e)
        {
            this.designer.Children.Clear();

            Global.AssemblyDesign.toolsControl.EnableAllObjects();

            this.IsChanged = true;
        }

        private void OnOpen(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "assembly files|*.assembly";
            // The application object is cast to Window to own the dialog; the cast throws
            // InvalidCastException if it is not one.
            if (openFileDialog.ShowDialog((Window)Global.application) == true)
            {
                this.designer.LoadFile(openFileDialog.FileName);
            }

            // Set whether or not a file was picked, so a later unload prompt covers the opened
            // design.
            this.IsChanged  = true;
        }

        /// <summary>
        /// Saves hardware and the design, then asks the user interface to refresh plug-in controls
        /// so they reflect the saved state.
        /// </summary>
        private void OnSave(object sender, RoutedEventArgs e)
        {
            this.SaveAll();
            this.Application.UserInterface.UpdatePluginControls();
        }

        /// <summary>
        /// Writes only the design to the chosen file; hardware is not saved and the change flag is
        /// left as it is.
        /// </summary>
        private void OnSaveAs(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "assembly files|*.assembly";
            if (saveFileDialog.ShowDialog((Window)Global.application) == true)
            {
                this.designer.SaveFile(saveFileDialog.FileName);
            }
        }

        private void OnPrint(object sender, RoutedEventArgs e)
        {
            this.designer.Print();
        }

        private void designer_DocumentIsLoaded(object sender, RoutedEventArgs e)
        {
            // After a document loads, the palette is recomputed to match the items it contains.
            this.UpdateToolsControl();
        }

        private void designer_DocumentIsChanged(object sender, RoutedEventArgs e)
        {
            this.IsChanged = true;
        }

        private void designer_Click(object sender, RoutedEventArgs e)
        {
            // A click on anything that is not a designer item gives null, which ShowProperties
            // treats as clearing the settings window.
            DesignerItem item = e.Source as DesignerItem;

            ShowProperties(item);
        }

        /// <summary>
        /// Edit buttons follow the selection size. With none selected, all are disabled. With one,
        /// delete and arrange are enabled, plus rotate and flip when the item can rotate. With
        /// several, only delete is enabled.
        /// </summary>
        private void designer_SelectionChanged(SelectionChangedEventArgs e)
        {
            switch (e.SelectedItems.Count)
            {
                case 0:
                    this.btnEditDelete.IsEnabled = false;
                    this.btnEditRotateLeft.IsEnabled = false;
                    this.btnEditRotateRight.IsEnabled = false;
                    this.btnEditFlipHorizontal.IsEnabled = false;
                    this.btnEditFlipVertical.IsEnabled = false;
                    this.btnArrangeForward.IsEnabled = false;
                    this.btnArrangeBackward.IsEnabled = false;
                    this.btnArrangeToFront.IsEnabled = false;
                    this.btnArrangeToBack.IsEnabled = false;
                    break;

                case 1:
                    this.btnEditDelete.IsEnabled = true;
                    if (e.SelectedItems[0].CanRotate)
                    {
                        this.btnEditRotateLeft.IsEnabled = true;
                        this.btnEditRotateRight.IsEnabled = true;
                        this.btnEditFlipHorizontal.IsEnabled = true;
                        this.btnEditFlipVertical.IsEnabled = true;
                    }
                    else
                    {
                        this.btnEditRotateLeft.IsEnabled = false;
                        this.btnEditRotateRight.IsEnabled = false;
                        this.btnEditFlipHorizontal.IsEnabled = false;
                        this.btnEditFlipVertical.IsEnabled = false;
                    }
                    this.btnArrangeForward.IsEnabled = true;
                    this.btnArrangeBackward.IsEnabled = true;
                    this.btnArrangeToFront.IsEnabled = true;
                    this.btnArrangeToBack.IsEnabled = true;
                    break;

                default:
                    this.btnEditDelete.IsEnabled = true;
                    this.btnEditRotateLeft.IsEnabled = false;
                    this.btnEditRotateRight.IsEnabled = false;
                    this.btnEditFlipHorizontal.IsEnabled = false;
                    this.btnEditFlipVertical.IsEnabled = false;
                    this.btnArrangeForward.IsEnabled = false;
                    this.btnArrangeBackward.IsEnabled = false;
                    this.btnArrangeToFront.IsEnabled = false;
                    this.btnArrangeToBack.IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Handles an item newly dropped onto the canvas, then shows its settings and marks the
        /// design changed.
        /// </summary>
        private void designer_ObjectIsDropped(object sender, RoutedEventArgs e)
        {
            if (e.Source is MicroscopeObject)
            {
                MicroscopeObject microObj = e.Source as MicroscopeObject;
                PeldaRa.Hardware.Microscope.Microscope microscope = PeldaRa.Hardware.Microscope.Microscope.ByID(microObj.HardwareID);
                if (microscope != null)
                {
                    // Dropping a Raman box marks that microscope's Raman box as present and
                    // refreshes the Raman box parts. Microscope items are not disabled in the
                    // palette by this handler.
                    switch (microObj.Type)
                    {
                        case PeldaRa.Designer.Objects.MicroscopeType.Microscope:
                            break;
                            
                        case PeldaRa.Designer.Objects.MicroscopeType.RamanBox:
                            microscope.RamanBoxAvailable = true;
                            this.UpdateMicroscopeObjects();
                            break;

                        case PeldaRa.Designer.Objects.MicroscopeType.ConnectionBox:
                            break;

                        default:
                            break;
                    }
                }
            }
            else if (e.Source is GeneralObject)
            {
                // Each dropped fixed mirror gets a new Guid as ID, and that Guid's string becomes
                // its HardwareID, so fixed mirrors do not share a hardware ID.
                if ((e.Source as GeneralObject).Type == GeneralType.MirrorFixed)
                {
                    (e.Source as GeneralObject).ID = Guid.NewGuid();
                    (e.Source as GeneralObject).HardwareID = (e.Source as GeneralObject).ID.ToString();
                }
                Global.AssemblyDesign.toolsControl.DisableObject(e.Source as DesignerItem);
            }
            else
                Global.AssemblyDesign.toolsControl.DisableObject(e.Source as DesignerItem);

            ShowProperties(e.Source as DesignerItem);
            this.IsChanged = true;
        }

        private void btnEditDelete_Click(object sender, RoutedEventArgs e)
        {
            // For each selected item, a Raman box first clears its microscope's Raman box flag;
            // then the item's palette entry is enabled and the item removed. Afterwards the
            // settings window is cleared, and UpdateToolsControl disables again any entry still
            // used by a remaining item.
            foreach (DesignerItem item in designer.SelectedItems)
            {
                if (item is MicroscopeObject)
                {
                    MicroscopeObject microObj = item as MicroscopeObject;
                    if(microObj.Type == MicroscopeType.RamanBox)
                    {
                        // The microscope is looked up by item.HardwareID, as in the drop handler
                        // and UpdateMicroscopeObjects.
                        PeldaRa.Hardware.Microscope.Microscope microscope = PeldaRa.Hardware.Microscope.Microscope.ByID(item.HardwareID);
                        if (microscope != null)
                            microscope.RamanBoxAvailable = false;
                    }
                }
                Global.AssemblyDesign.toolsControl.EnableObject(item);
                this.designer.RemoveItem(item);
                this.IsChanged = true;
            }
            Global.application.UserInterface.SettingsWindowContent = null;

            this.UpdateToolsControl();
        }

        private void btnEditRotateRight_Click(object sender, RoutedEventArgs e)
        {
            // Each selected item turns by 90 degrees with no wrapping, so 270 becomes 360;
            // AcceptRotationAngle then refreshes the open editor.
            foreach (DesignerItem item in this.designer.SelectedItems)
            {
                item.RotationAngle += 90;
                this.AcceptRotationAngle(item);
            }
        }

        private void btnEditRotateLeft_Click(object sender, RoutedEventArgs e)
        {
            // Mirrors rotate right; angles can go negative, e.g. 0 becomes -90.
            foreach (DesignerItem item in this.designer.SelectedItems)
            {
                item.RotationAngle -= 90;
                this.AcceptRotationAngle(item);
            }
        }

        private void btnEditFlipHorizontal_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the flag on each selected item on its own, so a selection with mixed flags
            // stays mixed.
            foreach (DesignerItem item in designer.SelectedItems)
            {
                if (item.FlipHorizontal) 
                    item.FlipHorizontal = false;
                else 
                    item.FlipHorizontal = true;
            }
        }

        private void btnEditFlipVertical_Click(object sender, RoutedEventArgs e)
        {
            // Same toggle as the horizontal flip, applied to the vertical flag.
            foreach (DesignerItem item in designer.SelectedItems)
            {
                if (item.FlipVertical) 
                    item.FlipVertical = false; 
                else 
                    item.FlipVertical = true;
            }
        }


        private void btnArrangeForward_Click(object sender, RoutedEventArgs e)
        {
            // Raises each selected item by one in drawing order. Values are not clamped or
            // compared with other items, so tied items stay tied.
            foreach (DesignerItem item in this.designer.SelectedItems)
            {
                item.ZIndex++;
            }

            this.IsChanged = true;
        }

        private void btnArrangeBackward_Click(object sender, RoutedEventArgs e)
        {
            foreach (DesignerItem item in this.designer.SelectedItems)
            {
                item.ZIndex--;
            }

            this.IsChanged = true;
        }

        private void btnArrangeToFront_Click(object sender, RoutedEventArgs e)
        {
            // Finds the highest ZIndex among unselected items, starting from 0, and puts every
            // selected item one above it; e.g. unselected items at 2 and 5 give the selection 6.
            // With no unselected item, or all of them below 1, the selection gets 1.
            int z = 0;
            foreach (DesignerItem item in this.designer.DesignerItems)
                if (!item.IsSelected && item.ZIndex > z)
                    z = item.ZIndex;

            foreach (DesignerItem item in this.designer.SelectedItems)
                item.ZIndex = z + 1;

            this.IsChanged = true;
        }

        private void btnArrangeToBack_Click(object sender, RoutedEventArgs e)
        {
            // Finds the lowest ZIndex among unselected items, starting from 100, and puts every
            // selected item one below it; e.g. unselected items at 4 and 9 give the selection 3.
            // With no unselected item, or all of them at 100 or above, the selection gets 99.
            int z = 100;
            foreach (DesignerItem item in this.designer.DesignerItems)
                if (!item.IsSelected && item.ZIndex < z)
                    z = item.ZIndex;

            foreach (DesignerItem item in this.designer.SelectedItems)
                item.ZIndex = z - 1;

            this.IsChanged = true;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Keyboard editing acts only when something is selected, except that Shift is always
            // let through so it can hide adorners.
            if (this.designer.SelectedItems.Count > 0 || e.Key == Key.LeftShift || e.Key == Key.RightShift)
            {
                // Arrow keys build a one-unit vector and add it to each selected item's position;
                // Up is negative Y because WPF's Y axis grows downward.
                Point moveVector = new Point();

                switch (e.Key)
                {
                    case Key.Left:
                        moveVector.X -= 1;
                        foreach (DesignerItem item in this.designer.SelectedItems)
                            item.AddPosition(moveVector);
                        e.Handled = true;
                        break;
                    case Key.Right:
                        moveVector.X += 1;
                        foreach (DesignerItem item in this.designer.SelectedItems)
                            item.AddPosition(moveVector);
                        e.Handled = true;
                        break;
                    case Key.Up:
                        moveVector.Y -= 1;
                        foreach (DesignerItem item in this.designer.SelectedItems)
                            item.AddPosition(moveVector);
                        e.Handled = true;
                        break;
                    case Key.Down:
                        moveVector.Y += 1;
                        foreach (DesignerItem item in this.designer.SelectedItems)
                            item.AddPosition(moveVector);
                        e.Handled = true;
                        break;
                    case Key.R:
                        this.btnEditRotateRight_Click(null, null);
                        e.Handled = true;
                        break;
                    case Key.H:
                        this.btnEditFlipHorizontal_Click(null, null);
                        e.Handled = true;
                        break;
                    case Key.V:
                        this.btnEditFlipVertical_Click(null, null);
                        e.Handled = true;
                        break;
                    // The Delete key runs the same deletion as the Delete button.
                    case Key.Delete:
                        this.btnEditDelete_Click(null, null);
                        e.Handled = true;
                        break;

                    case Key.LeftShift:
                    case Key.RightShift:
                        // While the designer is editable, Shift hides the adorners of every item,
                        // not only the selected ones. It does not mark the event handled, so the
                        // redraw step below is skipped.
                        if (designer.IsEditable)
                        {
                            foreach (var item in designer.DesignerItems)
                            {
                                item.HideAdornerLayer();
                            }
                        }
                        break;

                    default:
                        break;
                }
                // After any handled key, every item's connection lines are redrawn, because a
                // moved or rotated item changes where its lines meet; then designer.IsChanged() is
                // called.
                if (e.Handled)
                {
                    foreach (DesignerItem item in this.designer.DesignerItems)
                        item.UpdateConnectionLines();

                    this.designer.IsChanged();
                }
            }
            base.OnPreviewKeyDown(e);
        }


        protected override void OnKeyUp(KeyEventArgs e)
        {
            // Releasing Shift shows adorners again, but only on selected items; unselected items
            // keep the adorners hidden on key-down hidden.
            switch (e.Key)
            {
                case Key.LeftShift:
                case Key.RightShift:
                    if (designer.IsEditable)
                    {
                        foreach (var item in designer.SelectedItems)
                        {
                            item.ShowAdornerLayer();
                        }
                    }
                    break;
                default:
                    break;
            }
            base.OnKeyUp(e);
        }

        private void designer_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Marking the wheel event handled stops it from acting further along its route, so the
            // wheel does nothing over the designer.
            e.Handled = true;
        }
        #endregion event handling
    }
}
