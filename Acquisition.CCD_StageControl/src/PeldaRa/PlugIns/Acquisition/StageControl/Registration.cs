/*
 * Registers the stage-control acquisition entries and, for each motorized stage whose ShowButton
 * is set, a stage button plus an objective selector; the registered methods later open the
 * matching floating windows. main registers nothing unless a key and the StageControl feature are
 * available, loads Global settings, then registers the entries and walks the stages. Each
 * objective selector shares one ObjectiveUserData tying a stage, its microscope and the combo box
 * together. UpdateObjectives fills the combo box, and objectivesComboBox_SelectionChanged stores
 * the choice, saves the hardware, adjusts stage offsets and position, calls
 * Global.DoChangeObjective and refreshes an open filter wheel window.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Library.PlugInSystem.MotorizedStage;
using PeldaRa.Hardware.Microscope;
using PeldaRa.PlugIns.Acquisition.StageControl.CustomMapping;
using PeldaRa.Controls.Acquisition;
using PeldaRa.Library;
using PeldaRa.CCDLibrary;
using PeldaRa.PlugIns.Acquisition.StageControl.StagingLight;
using PeldaRa.PlugIns.Acquisition.StageControl.Imaging;
using PeldaRa.PlugIns.Acquisition.StageControl.FastMode;
using PeldaRa.PlugIns.Acquisition.StageControl.MultiLayer;
using PeldaRa.PlugIns.Acquisition.StageControl.PointByPoint;
using PeldaRa.Utility.Library;

namespace PeldaRa.PlugIns.Acquisition.StageControl
{
    public class Registration : PlugInBaseRegister
    {
        /// <summary>
        /// Maps a registered entry's name to a packed resource icon; Point by Point, Custom,
        /// MultiLayer and Fast-Mode share one image.
        /// </summary>
        public override Image GetIcon(RegisteredPlugIn plugin)
        {
            switch (plugin.Name)
            {
                case "Point by Point":
                case "Custom":
                case "MultiLayer":
                    return GetImageFromURI("pack://application:,,,/Acquisition.CCD_StageControl;component/PointByPoint/Icon.png");
                case "Fast-Mode":
                    return GetImageFromURI("pack://application:,,,/Acquisition.CCD_StageControl;component/PointByPoint/Icon.png");
                case "Line-Focus":
                    return GetImageFromURI("pack://application:,,,/Acquisition.CCD_StageControl;component/Acquire LineFocus/Icon.png");
                case "Control":

                    return GetImageFromURI("pack://application:,,,/Acquisition.CCD_StageControl;component/Control/Control.png");
                case "Imaging":

                    return GetImageFromURI("pack://application:,,,/Acquisition.CCD_StageControl;component/Imaging/Icon.png");
                case "Image-Stitching":
                    return GetImageFromURI("pack://application:,,,/Acquisition.CCD_StageControl;component/Stitching/Icon.png");
                default:
                    // Names not listed above get the stage control icon only when their UserData
                    // is a StageBase; everything else gets no icon.
                    if(plugin.UserData != null && plugin.UserData is PeldaRa.Library.PlugInSystem.MotorizedStage.StageBase) return GetImageFromURI("pack://application:,,,/Acquisition.CCD_StageControl;component/Control/Control.png");
                    return null;
            }
        }

        public void main()
        {
            // Without a key, or without the StageControl feature, nothing is registered at
            // all, not even the stage buttons.
            if (!Application.IsKeyAvailable)
                return;

            if (!Application.IsFeatureAvailable(eKeyFeature.StageControl))
                return;
            
            // Loaded before registration because MethodImaging and MethodImageStitching read their
            // window sizes from Global.Settings.
            Global.LoadSettings();
            // Imaging
            RegisterAcquisitionPlugIn("Imaging", "Stage Control", "panelImaging", "Imaging with Stage-Axes", false, true, MethodImaging);   
            // Point by Point
            RegisterAcquisitionPlugIn("Point by Point", "Stage Control", "panel1", "Point by Point Scanning and Mapping", true, true, MethodPointByPoint);
            // Fast-Mode
            RegisterAcquisitionPlugIn("Fast-Mode", "Stage Control", "panel1", "Take data with help of a motorized stage in Fast-Scanning mode", true, true, Method2);     
            // Image-Stitching
            RegisterAcquisitionPlugIn("Image-Stitching", "Stage Control", "panelImaging2", "Image-Stitching with microscope camera", false, true, MethodImageStitching); 

            // Counts only stages that show a button, so panel ids stay consecutive: with three
            // stages where the second hides its button, the ids are panelstage0 and panelstage1.
            int i = 0;
            foreach (StageBase stage in Application.Hardware.MotorizedStages)
            {
                if (stage.ShowButton)
                    {
                    RegisteredPlugIn plugin = RegisterPlugIn(stage.Name, "Stage Control", string.Format("panelstage{0}", i), "Control the motorized stage", false, true,
                                                       Method3, stage, PlugInType.Default, true);
                    i++;

                    // Each stage with a button gets its own ObjectiveUserData, which the
                    // selector's plug-in, its update callback and the combo box's Tag all point
                    // to.
                    ObjectiveUserData od = new ObjectiveUserData();
                    od.stage = stage;
                    foreach (Microscope scope in Library.Global.application.Hardware.Microscopes)
                        {
                        // The first microscope whose StageID equals the stage GUID as a string is
                        // linked; with no match, microscope stays null and UpdateObjectives
                        // returns false.
                        if(scope.StageID == stage.GUID.ToString())
                            {
                            od.microscope = scope;
                            break;
                        }
                        }

                    StackPanel stackPanel;
                    ComboBox comboBox;

                    stackPanel = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(2) };
                    stackPanel.Children.Add(new Label() { Content = "Objective ", Width = 60, VerticalContentAlignment = VerticalAlignment.Center });

                    comboBox = new ComboBox() { Width = 120, Opacity = 0.9 };
                    stackPanel.Children.Add(comboBox);

                    od.objectivesComboBox = comboBox;
                    od.objectivesStackPanel = stackPanel;

                    string tip = "Select the active objective";
                    if(od.microscope != null) tip = "Select the active objective from '" + od.microscope.Name + "'";

                    // UpdateObjectives is both the update callback and the first check: the
                    // selector is added to PlugInsRegisteredUI only if that first call returns
                    // true.
                    RegisteredPlugIn_UI odPlugin = CreatePlugInControl("Objective", "Stage Control", "objective", tip, null, UpdateObjectives);
                    odPlugin.UserData = od;
                    odPlugin.ShowIn = PlugInType.Acquisition;
                    odPlugin.Control = stackPanel;
                    if(UpdateObjectives(odPlugin))
                        {
                        Library.PlugInSystem.PlugIns.PlugInsRegisteredUI.Add(odPlugin);
                    }
                }
            }
        }

        /// <summary>
        /// Opens an acquisition window and shows the Imaging control bound to its
        /// AcquisitionControl in a floating window.
        /// </summary>
        public bool MethodImaging(IAcquisitionControl docWindow)
        {
            AcquisitionWindow acqWin = Application.Acquisition.OpenAcquisitionWindow(true, true) as AcquisitionWindow;

            Imaging.PlugInControl pc = new PeldaRa.PlugIns.Acquisition.StageControl.Imaging.PlugInControl(acqWin.AcquisitionControl);
            Application.UserInterface.OpenControlInFloatingWindow("Imaging - Stage Control", pc, null, Global.Settings.Imaging.WindowSize);

            return true;
        }
        public bool MethodImageStitching(IAcquisitionControl docWindow)
        {
            Stitching.PlugInControl pc = new PeldaRa.PlugIns.Acquisition.StageControl.Stitching.PlugInControl();
            Application.UserInterface.OpenControlInFloatingWindow("Image-Stitching", pc, null, Global.Settings.Stitching.WindowSize);

            return true;
        }
        /// <summary>
        /// Returns false and opens nothing while Global.ControlPointByPoint is non-null; otherwise
        /// the new control is stored there before being shown.
        /// </summary>
        public bool MethodPointByPoint(IAcquisitionControl docWindow)
        {
            if(Global.ControlPointByPoint != null) return false;

            AcquisitionWindow acquisitionWindow = (AcquisitionWindow)Application.Acquisition.OpenAcquisitionWindow(true, true);

            Global.ControlPointByPoint = new StageControl.PointByPoint.PlugInControl(acquisitionWindow.AcquisitionControl);

            Application.UserInterface.OpenControlInFloatingWindow("Point by Point", Global.ControlPointByPoint, null, null);
            return true;
        }
        /// <summary>
        /// Same pattern as MethodPointByPoint, guarded by and stored in Global.ControlMultiLayer.
        /// </summary>
        public bool MethodMultiLayer(IAcquisitionControl docWindow)
        {
            if (Global.ControlMultiLayer != null) return false;

            AcquisitionWindow acquisitionWindow = (AcquisitionWindow)Application.Acquisition.OpenAcquisitionWindow(true, true);

            Global.ControlMultiLayer = new StageControl.MultiLayer.PlugInControl(acquisitionWindow.AcquisitionControl);

            Application.UserInterface.OpenControlInFloatingWindow("Multi Layer", Global.ControlMultiLayer, null, null);
            return true;
        }
        public bool MethodCustom(IAcquisitionControl docWindow)
        {
            if (Global.ControlPointByPoint != null) return false;

            AcquisitionWindow acquisitionWindow = (AcquisitionWindow)Application.Acquisition.OpenAcquisitionWindow(true, true);

            // The new control is kept in Global.ControlCustom.
            Global.ControlCustom = new StageControl.CustomMapping.PlugInControl(acquisitionWindow.AcquisitionControl); 
            
            Application.UserInterface.OpenControlInFloatingWindow("Custom Mapping", Global.ControlCustom, null, null);
            return true;
        }
        /// <summary>
        /// Fast-Mode has no guard field, so each call opens a new acquisition window and control.
        /// </summary>
        public bool Method2(IAcquisitionControl docWindow)
        {
            AcquisitionWindow acquisitionWindow = (AcquisitionWindow)Application.Acquisition.OpenAcquisitionWindow(true, true);

            StageControl.FastMode.PlugInControl pc = new PeldaRa.PlugIns.Acquisition.StageControl.FastMode.PlugInControl(acquisitionWindow.AcquisitionControl);

            Application.UserInterface.OpenControlInFloatingWindow("Fast-Scanning", pc, null, null);
            return true;
        }
        /// <summary>
        /// Callback of the stage buttons; only the data object is passed on.
        /// </summary>
        public bool Method3(Document.Document doc, IDocumentControl docWindow, object data)
        {
            return MethodOpenControl(data);
        }

        /// <summary>
        /// Does nothing for data that is not a StageBase, and returns true in every case.
        /// </summary>
        public static bool MethodOpenControl(object data)
        {
            // data might be StageBase or Objective -> only when it is StageBase we are interested
            StageBase sb = data as StageBase;

            if (sb != null)
                {
                // Looked up again by GUID, so the object acted on is whatever StageBase.ByID
                // returns now rather than the instance passed in.
                sb = StageBase.ByID(sb.GUID);
                if (sb != null && !sb.IsControlOpen)
                {
                    // The stage's own control is tried first; only when OpenControl returns false
                    // is the generic Control.PlugInControl shown in a window.
                    bool b = sb.OpenControl();
                    if (b)
                    {
                        // IsControlOpen is set on both paths, so a later click does not open a
                        // second control while it stays true.
                        sb.IsControlOpen = true;
                    }
                    else
                    {
                        StageControl.Control.PlugInControl pc = new StageControl.Control.PlugInControl(sb);
                        Library.Global.application.UserInterface.OpenControlInWindow(sb.Name, pc, false, double.NaN, double.NaN);
                        sb.IsControlOpen = true;
                    }
                }
                else
                    MessageBox.Show("Motorized Stage is not available!");
            }

            return true;
        }

        /// <summary>
        /// Shared by every objective selector of this instance; it turns false on the first
        /// selection change that gets past the Tag check.
        /// </summary>
        bool firstSelection = true;
        /// <summary>
        /// Returns false when there are no microscopes, the UserData is not an ObjectiveUserData,
        /// or no microscope is linked; otherwise rebuilds the list and returns true, even if no
        /// objective is enabled.
        /// </summary>
        public bool UpdateObjectives(RegisteredPlugIn_UI plugin)
        {
            if(Library.Global.application.Hardware.Microscopes == null || Library.Global.application.Hardware.Microscopes.Count == 0) return false;
            if(plugin == null || plugin.UserData == null || !(plugin.UserData is ObjectiveUserData)) return false;

            ObjectiveUserData od = plugin.UserData as ObjectiveUserData;

            // Removing before adding keeps exactly one subscription however often the update runs.
            od.objectivesComboBox.SelectionChanged -= objectivesComboBox_SelectionChanged;
            od.objectivesComboBox.SelectionChanged += objectivesComboBox_SelectionChanged;

            // The row stays collapsed unless at least one enabled objective is found below.
            od.objectivesStackPanel.Visibility = Visibility.Collapsed;
            od.objectivesComboBox.Items.Clear();

            if (od.microscope == null)
                return false;

            for (int i = 0; i < od.microscope.Objectives.Length; i++)
            {
                Objective obj = od.microscope.Objectives[i];
                if (obj.IsEnabled)
                {
                    od.objectivesStackPanel.Visibility = Visibility.Visible;

                    // The label uses the 1-based position in the microscope's array and the Tag
                    // its 0-based index: if objective 0 is disabled and objective 1 is "Plan" at
                    // 20, the first item reads "#2: Plan (x20)" with Tag 1.
                    ComboBoxItem item = new ComboBoxItem() { Content = "#" + (i + 1).ToString() + ": " + obj.Name + " (x" + obj.Magnification.ToString("#0") + ")", Tag = i };

                    int j = od.objectivesComboBox.Items.Add(item);
                    // Since the handler is already attached, this programmatic selection raises
                    // SelectionChanged; on the first update the Tag is not yet set, so the handler
                    // returns early.
                    if (i == od.microscope.ActiveObjectiveIndex)
                    {
                        od.objectivesComboBox.SelectedIndex = j;
                        Library.Global.Hardware.SelectedObjective = obj;
                    }
                }
            }
            // With several stages, the combo box updated last is the one left in this global.
            Library.Global.Hardware.ControlSelectedObjective = od.objectivesComboBox;
            // Lets the selection handler find its ObjectiveUserData from the sender.
            od.objectivesComboBox.Tag = od;
            
            return true;
        }

        void objectivesComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
            ComboBox cb = sender as ComboBox;
            if (sender == null) return;
            ObjectiveUserData od = cb.Tag as ObjectiveUserData;
            if (od == null) return;

            // Stays at the origin when the stage cannot be found or opened.
            Point3D ptOffsetCurrent = new Point3D() ;
            StageBase sb = StageBase.ByID(od.stage.GUID);

                // Keeps the stored stage in step with the instance ByID returns.
                if (sb != null) od.stage = sb;
            if (sb != null && sb.Open())
                ptOffsetCurrent = sb.GetPositions(); 

            // Read before the new index is written, because the first-selection correction below
            // needs the previous objective's offset.
            int iPrevious = od.microscope.ActiveObjectiveIndex;

            // The Tag is the index into the microscope's Objectives array, not the combo box
            // position.
            int i = (int)((ComboBoxItem)e.AddedItems[0]).Tag;
            
            od.microscope.ActiveObjectiveIndex = i;
            // The new active objective is saved at once, before the stage is touched.
            PeldaRa.Hardware.Hardware.SaveHardware();

            // On the first selection only, the previous objective's offset, scaled by 1/1000, is
            // subtracted: position X 10.0 with offset X 500 becomes 9.5.
            if (firstSelection)
                {
                firstSelection = false;
                    Point3D ptOffset = od.microscope.Objectives[iPrevious].GetObjectiveOffset(PeldaRa.Hardware.Microscope.AcquisitionMode.Normal);
                    ptOffsetCurrent = new Point3D(ptOffsetCurrent.X - (ptOffset.X / 1000.0), ptOffsetCurrent.Y - (ptOffset.Y / 1000.0), ptOffsetCurrent.Z - (ptOffset.Z / 1000.0));
                }

            // Only with a stage that opens and MoveStageAfterObjectiveSelection set are the axis
            // offsets replaced by the new objective's and the stage sent to the computed position.
            if (sb != null && sb.Open() && Global.MoveStageAfterObjectiveSelection)
                {
                    PeldaRa.Hardware.Microscope.Objective objective = od.microscope.Objectives[od.microscope.ActiveObjectiveIndex];
                    Library.Global.Hardware.SelectedObjective = objective;

                    Point3D ptOffset = objective.GetObjectiveOffset(PeldaRa.Hardware.Microscope.AcquisitionMode.Normal);
                    try
                        {
                        sb.xAxis.OffsetInMicrons = ptOffset.X;
                        sb.yAxis.OffsetInMicrons = ptOffset.Y;
                        sb.zAxis.OffsetInMicrons = ptOffset.Z;

                        // Errors while setting offsets or moving are caught here, so the objective
                        // change still reaches DoChangeObjective.
                        sb.SetPositions(ptOffsetCurrent, false);
                        }
                    catch (Exception)
                        {
                        }
                }
                else
                {
                    // no motorized ... set selected objective only
                    PeldaRa.Hardware.Microscope.Objective objective = od.microscope.Objectives[od.microscope.ActiveObjectiveIndex];
                    Library.Global.Hardware.SelectedObjective = objective;
                }


                // Called after SelectedObjective is updated on either path.
                Global.DoChangeObjective(od);


                // update the total ND 
                foreach (Window w in Library.Global.application.UserInterface.OpenWindows)
                {
                    // Takes the first open window whose title contains "filterwheel" in any case
                    // and whose content is the motor Settings, expecting a DockPanel whose first
                    // child is the FilterWheel.
                    if (w.Title.ToLower().Contains("filterwheel") && w.Content is PeldaRa.Hardware.ArduinoHardware.Motors.Settings)
                    {
                        PeldaRa.Hardware.ArduinoHardware.Motors.Settings fw = w.Content as PeldaRa.Hardware.ArduinoHardware.Motors.Settings;
                        DockPanel dp = fw.Content as DockPanel;

                        PeldaRa.Hardware.ArduinoHardware.Motors.FilterWheel filterWheel = dp.Children[0] as PeldaRa.Hardware.ArduinoHardware.Motors.FilterWheel;
                        filterWheel.UpdateTotalND();
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// ObjectiveUserData is used to store needed access objects to the caller
    /// </summary>
    public class ObjectiveUserData
    {
        public StageBase stage = null;
        public StackPanel objectivesStackPanel = null;
        public ComboBox objectivesComboBox = null;
        /// <summary>
        /// Null when no microscope's StageID matches the stage GUID.
        /// </summary>
        public Microscope microscope = null;
    }

    /// <summary>
    /// ObjectiveSelectionChangedEventArgs enables the subscriber to find out which control raised the event
    /// </summary>
    public class ObjectiveSelectionChangedEventArgs : EventArgs
        {
        /// <summary>
        /// The selector state of the control that raised the event.
        /// </summary>
        public ObjectiveUserData UserData;
        public ObjectiveSelectionChangedEventArgs(ObjectiveUserData data)
            {
            UserData = data;
            }
        }
}
