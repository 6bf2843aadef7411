/*
 * Manages the main window's document windows and builds the ribbon from plug-in, postprocessing
 * and hardware registrations. SearchForPlugIns runs plug-in discovery first and then fills the
 * ribbon tabs in three passes: registered plug-in buttons, registered controls and postprocessing
 * entries. Each pass finds or creates a tab, then a group through GetRibbonGroup (matched by
 * label) and then a stack panel through GetButtonPanel (matched by tag), so entries that name the
 * same group or panel share one container. Buttons carry their plug-in object in Tag, and the
 * click handlers read it back to start it. Each postprocessing button is stored in its entry's
 * ApplicationButton, which CheckPostprocessingButtons later enables or disables against the active
 * document. SetupHardwarePlugIns adds a Hardware group to the Tools tab from the detected motors,
 * power board devices and spectrometer accessories.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.Ribbon;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives;
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Media;

using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Library.Hardware;
using PeldaRa.Windows;
using PeldaRa.Controls;
using PeldaRa.Controls.Acquisition;
using PeldaRa.Hardware;
using PeldaRa.Hardware.ArduinoHardware;
using PeldaRa.Hardware.Spectrometer;
using PeldaRa.Document;

using Button = ActiproSoftware.Windows.Controls.Ribbon.Controls.Button;
using StackPanel = ActiproSoftware.Windows.Controls.Ribbon.Controls.StackPanel;
using Separator = ActiproSoftware.Windows.Controls.Ribbon.Controls.Separator;
using Group = ActiproSoftware.Windows.Controls.Ribbon.Controls.Group;
using ContentWindow = PeldaRa.Controls.Docking.ContentWindow;


namespace PeldaRa
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : RibbonWindow, IApplicationAcquisition, IApplicationUserInterface, IApplicationSettings, IApplicationPostProcessing
    {
        #region Mehtods
        /// <summary>
        /// Close the document file, if a document is open using the file.
        /// </summary>
        /// <param name="docFile">Document file.</param>
        public void CloseDocumentFile(DocumentFile docFile)
        {
            // Holds the matching window, if any. Because the loop does not stop at the first hit,
            // the last matching window in DocumentWindows is the one closed.
            ContentWindow cw = null;

            // find open document winodw
            foreach (ContentWindow dw in docking.DocumentWindows)
            {
                // Windows whose content is not an IDocumentControl, or that have no document, are
                // skipped.
                IDocumentControl docCont = dw.Content as IDocumentControl;
                if (docCont != null)
                {
                    if (docCont.Document != null)
                        try
                        {
                            // A window matches if it holds the same DocumentFile object or a file
                            // with an equal Filename. An exception while comparing, for example
                            // from a null DocFile, is swallowed and that window is treated as not
                            // matching.
                            if (docFile == docCont.Document.DocFile || docFile.Filename == docCont.Document.DocFile.Filename)
                                cw = dw;
                        }
                        catch
                        {
                        }
                }
            }

            // file is open
            if ((cw != null) && !(cw.Content is AcquisitionControl)) cw.Close();
        }
        /// <summary>
        /// Close all open documents.
        /// </summary>
        public void CloseAllOpenDocuments()
        {
            // The windows are first copied into a separate list, so the enumeration does not
            // depend on DocumentWindows while Close changes the set of open windows.
            List<ContentWindow> closeDocs = new List<ContentWindow>();

            // find open document window
            foreach (ContentWindow dw in docking.DocumentWindows)
                closeDocs.Add(dw);

            // find open document window
            foreach (var dw in closeDocs)
                dw.Close();
        }
        /// <summary>
        /// Searches for a new document name that is not already used.
        /// </summary>
        /// <returns>New document nmae.</returns>
        public string GetDocumentName()
        {
            // index keeps the highest number found after "Document" in any existing file name. It
            // stays 0 if none is found, so the first name returned is "Document1".
            int i, index = 0;

            foreach (DocumentFile doc in Global.DocumentFiles) 
            {
                // Only names containing "Document" are examined. Splitting on it must give exactly
                // two parts, so a name where the word appears twice is ignored.
                if (doc.Filename.Contains("Document") && doc.Filename.Length > 1) 
                {
                    string[] sa = doc.Filename.Split(new string[] { "Document" }, StringSplitOptions.None);
                    if (sa.Length == 2) 
                    {
                        // A tail that does not parse leaves i at 0 and has no effect. For example,
                        // "Document3" and "Document7" give 7, so "Document8" is returned, while
                        // "Document" alone splits into two empty parts and counts as 0.
                        int.TryParse(sa[1], out i);
                        if (i > index)
                            index = i;
                    }
                }
            }

            index ++;

            return ("Document" + index.ToString());
        }
        /// <summary>
        /// Sets the undo buffer.
        /// </summary>
        /// <param name="document">Active document.</param>
        public void SetUndo(Document.Document document)
        {
            // Without a document there is nothing to record, and the undo and redo buttons keep
            // their state.
            if (document == null)
                return;

            document.SetUndo();

            // Once a new undo point is recorded, undo becomes available and redo is switched off.
            btnAppMenuUndo.IsEnabled = true;
            btnAppMenuRedo.IsEnabled = false;
        }
     
        private void SearchForPlugIns()
        {
            // IsBusy stays true while plug-ins are searched and the ribbon is built, and is reset
            // only after all three UI passes have run.
            IsBusy = true;

            // earch for plugins
            PlugIns.SearchForPlugIns(this);

            // setup tabs
            SetRegisteredPlugInsUI();
            // Runs after SetRegisteredPlugInsUI, so plug-in buttons are added to a shared group
            // before the controls are.
            SetRegisteredControls();

            SetPostprocessingPlugInsUI();

            IsBusy = false;
        }
        /// <summary>
        /// With minimal set, plug-ins meant for the Acquisition tab get no button. Every other tab
        /// is filled as usual.
        /// </summary>
        private void SetRegisteredPlugInsUI(bool minimal=false)
        {
            Tab tab = null;
            Group group = null;

            // Only the tracking list is cleared here. The ribbon buttons from this pass are
            // appended to groups and panels found or created again.
            RegisteredPlugInsUIButtons.Clear();

            // create all registered buttons
            var l = PlugIns.PlugInsRegistered.Where(p => p.GetType() == typeof(RegisteredPlugIn));
            // The exact type test keeps out entries whose runtime type is a subclass of
            // RegisteredPlugIn.
            foreach (RegisteredPlugIn plugin in l)
            {
                tab = null;
                // get tab
                switch (plugin.ShowIn)
                {
                    case PlugInType.Acquisition:
                        // A ShowIn value not listed in this switch leaves tab null, and the
                        // plug-in gets no button.
                        if(!minimal)
                            tab = RibbonTabAcquisition; 
                        break;

                    case PlugInType.Postprocessing:
                        tab = RibbonTabPostprocessing;
                        break;

                    case PlugInType.Tools:
                        tab = RibbonTabTools;
                        break;

                    case PlugInType.Setup:
                        tab = RibbonTabSetup;
                        break;

                    case PlugInType.Analysis:
                        tab = RibbonTabAnalysis;
                        break;

                    case PlugInType.View:
                        tab = RibbonTabView;
                        break;

                    case PlugInType.Help:
                        tab = RibbonTabHelp;
                        break;
                }

                // GroupIndex decides where a new group is inserted. An existing group with the
                // same label is reused, and its position does not change.
                if (tab != null)
                {
                    // get panelgroup
                    group = GetRibbonGroup(tab, plugin.Group, plugin.GroupIndex);

                    // create panel
                    StackPanel panel = GetButtonPanel(group, plugin.Panel);

                    // create buton
                    Button button = new Button() { Tag = plugin };
                    // Without UI_ShowText the button has no label and shows only its icon.
                    if (plugin.UI_ShowText)
                    {
                        button.Label = plugin.Name;
                    }

                    // get ico
                    var img = plugin.Class.GetIcon(plugin);
                    if (img != null)
                    {
                        // The panel's ItemVariantBehavior applies to all its buttons. The last
                        // plug-in added to a shared panel decides whether it shows small icons
                        // only or text only.
                        if (plugin.UI_UseSmallImage)
                        {
                            if (panel != null)
                                panel.ItemVariantBehavior = StackPanelItemVariantBehavior.SmallIconsOnly;
                            button.ImageSourceSmall = img.Source;
                        }
                        else
                        {
                            button.ImageSourceLarge = img.Source;
                        }
                    }
                    else
                    {
                        // Without an icon the panel is switched to text only. A button created
                        // with UI_ShowText false would then have neither image nor label.
                        if (panel != null)
                            panel.ItemVariantBehavior = StackPanelItemVariantBehavior.TextOnly;
                    }

                    if (plugin.Description != "")
                        button.ToolTip = plugin.Description;

                    button.Click += OnRegisteredPlugIn_Click;

                    // A null panel means the plug-in named no panel, so the button goes straight
                    // into the group.
                    if (panel != null)
                        panel.Children.Add(button);
                    else
                        group.Items.Add(button);

                    // The list is used by UpdateRegisteredPlugInButtons, which runs at the end of
                    // this method.
                    RegisteredPlugInsUIButtons.Add(button);
                }
            }

            // add acquisition button
            btnAcquisition.Tag = new RegisteredPlugIn() { Name = "Acquisition", Group = "Standard", ShowInUserMode = true};
            RegisteredPlugInsUIButtons.Insert(0, btnAcquisition);

            // Update UI
            UpdateRegisteredPlugInButtons();
        }
        private void SetRegisteredControls()
        {
            Tab tab = null;
            Group group = null;

            // Places controls supplied by plug-ins rather than creating buttons. The tab mapping
            // matches the one above, except that there is no minimal mode.
            var l = PlugIns.PlugInsRegisteredUI.Where(p => p.GetType() == typeof(RegisteredPlugIn_UI));
            foreach (var plugin in l)
            {
                tab = null;
                // get tab
                switch (plugin.ShowIn)
                {
                    case PlugInType.Acquisition:
                        tab = RibbonTabAcquisition;
                        break;

                    case PlugInType.Postprocessing:
                        tab = RibbonTabPostprocessing;
                        break;

                    case PlugInType.Tools:
                        tab = RibbonTabTools;
                        break;

                    case PlugInType.Setup:
                        tab = RibbonTabSetup;
                        break;

                    case PlugInType.Analysis:
                        tab = RibbonTabAnalysis;
                        break;

                    case PlugInType.View:
                        tab = RibbonTabView;
                        break;

                    case PlugInType.Help:
                        tab = RibbonTabHelp;
                        break;
                }

                if (tab != null)
                {
                    // get panelgroup
                    group = GetRibbonGroup(tab, plugin.Group, -1);

                    // create panel
                    StackPanel panel = GetButtonPanel(group, plugin.Panel);
                    // Top alignment keeps controls of different heights lined up at the top of the
                    // panel.
                    if (panel != null)
                        panel.VerticalAlignment = VerticalAlignment.Top;

                    // add control
                    if (panel != null)
                        panel.Children.Add(plugin.Control);
                    else
                        group.Items.Add(plugin.Control);

                    // set tooltip
                    if (!String.IsNullOrEmpty(plugin.Description))
                        plugin.Control.ToolTip = plugin.Description;

                    // MethodUpdate is called only after the control is placed and its tooltip set,
                    // so it acts on the control as shown in the ribbon.
                    plugin.MethodUpdate(plugin);
                }
            }
        }

        private void OnRegisteredPlugIn_Click(object sender, RoutedEventArgs e)
        {
            // The Tag is cast directly, so any button wired to this handler must carry a
            // RegisteredPlugIn (or null) in Tag, or the cast throws.
            Button btn = sender as Button;
            if (btn != null)
            {
                RegisteredPlugIn plugin = (RegisteredPlugIn)btn.Tag;
                if (plugin != null)
                    plugin.Start();
            }
        }

        /// <summary>
        /// Groups are matched by Label, and the first match wins. A new group gets 3 units of
        /// padding and is appended when index is -1, otherwise inserted at index, which must not
        /// exceed the tab's item count.
        /// </summary>
        private Group GetRibbonGroup(Tab panel, string header, int index = -1)
        {
            Group result = null;

            // find group
            foreach (Group group in panel.Items)
            {
                // The loop casts every tab item to Group, so the tab's items are expected to be
                // groups only.
                if (group.Label == header)
                {
                    result = group;
                    break;
                }
            }

            // create new group
            if (result == null)
            {
                result = new Group();
                result.Padding = new Thickness(3);
                result.Label = header;
                if(index == -1)
                    panel.Items.Add(result);
                else
                    panel.Items.Insert(index, result);
            }

            return result;
        }
        /// <summary>
        /// Maps the postprocessing tab setting to a ribbon tab. Any other value returns null, and
        /// the caller then skips the entry.
        /// </summary>
        private Tab GetRibbonTab(PlugInTab tab)
        {
            switch(tab)
            {
                case PlugInTab.Acquisition: return RibbonTabAcquisition;
                case PlugInTab.Postprocessing: return RibbonTabPostprocessing;
                case PlugInTab.Analysis: return RibbonTabAnalysis;
                case PlugInTab.Setup: return RibbonTabSetup;
                case PlugInTab.Tools: return RibbonTabTools;
                case PlugInTab.View: return RibbonTabView;
                case PlugInTab.Help: return RibbonTabHelp;
                    
                default: return null;
            }
        }
        /// <summary>
        /// A null name returns null, and callers then add items straight to the group. An empty
        /// name never matches an existing panel, because empty tags are excluded, so each call with
        /// "" creates another panel.
        /// </summary>
        private StackPanel GetButtonPanel(Group bar, string name)
        {
            if (name == null)
                return null;

            StackPanel result = null;

            // find panel
            foreach (Object item in bar.Items)
            {
                if (item is StackPanel)
                {
                    StackPanel panel = (StackPanel)item;
                    // Non-null tags are cast to string, so every StackPanel in the group is
                    // expected to carry a string tag or none.
                    if (panel.Tag != null)
                        if (((string)panel.Tag != "") && (string)panel.Tag == name)
                        {
                            result = panel;
                            break;
                        }
                }
            }

            // create new group
            if (result == null)
            {
                result = new StackPanel();
                result.Tag = name;
                bar.Items.Add(result);
            }

            return result;
        }

        /// <summary>
        /// Entries are handled in Postprocessing.PlugIns order, which matters for IsChild entries
        /// below. Each entry goes to its tab, then to its group (appended if new), then to its
        /// optional panel.
        /// </summary>
        private void SetPostprocessingPlugInsUI()
        {
            // setup UI
            foreach (PostprocessingBase postproc in Postprocessing.PlugIns)
            {
                // get tab
                Tab tab = GetRibbonTab(postproc.Tab);
                // An unknown tab leaves the entry without a button, and ApplicationButton is not
                // assigned for it.
                if (tab != null)
                {
                    // get groupn
                    Group group = GetRibbonGroup(tab, postproc.GroupName, -1);
                    if (group != null)
                    {
                        // get panel
                        StackPanel panel = GetButtonPanel(group, postproc.PanelName);

                        // create button
                        Button button = new Button();
                        SplitButton Splitbutton = new SplitButton();

                        // IsChild and None both produce a plain Button. HasChildren produces a
                        // SplitButton whose popup a later child can fill.
                        switch (postproc.Behavior)
                        {
                            case PostprocessingBehavior.IsChild:
                            case PostprocessingBehavior.None: 
                                if (postproc.ShowName)
                                    button.Label = postproc.Name;

                                button.HorizontalAlignment = HorizontalAlignment.Stretch;

                                // Icon.Source is read without a check, so every postprocessing
                                // entry is expected to provide an Icon.
                                if (postproc.UseSmallImage)
                                {
                                    if (panel != null)
                                        panel.ItemVariantBehavior = StackPanelItemVariantBehavior.SmallIconsOnly;
                                    button.ImageSourceSmall = postproc.Icon.Source;
                                }
                                else
                                    button.ImageSourceLarge = postproc.Icon.Source;

                                button.Tag = postproc;

                                if (!String.IsNullOrEmpty(postproc.Description))
                                    button.ToolTip = postproc.Description;

                                button.Click += buttonRegisteredPostprocessing_Click;

                                // An IsChild entry without a Parent is placed in the ribbon like a
                                // None entry.
                                if (postproc.Behavior == PostprocessingBehavior.None || postproc.Parent == null)
                                {
                                    if (panel != null)
                                        panel.Children.Add(button);
                                    else
                                        group.Items.Add(button);
                                }
                                else
                                {
                                    // An IsChild entry with a Parent is not placed in the ribbon but
                                    // becomes the PopupContent of the parent's SplitButton. This
                                    // only works if the parent came earlier in
                                    // Postprocessing.PlugIns, because its ApplicationButton is set
                                    // only once it has been handled. A later child with the same
                                    // parent replaces an earlier one.
                                    PostprocessingBase root = postproc.Parent;
                                    SplitButton sb = root.ApplicationButton as SplitButton;
                                    if (sb != null)
                                    {
                                        sb.PopupContent = button;
                                    }
                                }

                                // The button is kept even when it lives only inside a parent's
                                // popup, so CheckPostprocessingButtons can still enable or disable
                                // it.
                                postproc.ApplicationButton = button;

                                break;

                            case PostprocessingBehavior.HasChildren:

                                if (postproc.ShowName)
                                    Splitbutton.Label = postproc.Name;

                                Splitbutton.HorizontalAlignment = HorizontalAlignment.Stretch;


                                // Unlike the plain button path, a small image here does not change
                                // the panel's ItemVariantBehavior.
                                if (postproc.UseSmallImage)
                                {
                                    Splitbutton.ImageSourceSmall = postproc.Icon.Source;
                                }
                                else
                                    Splitbutton.ImageSourceLarge = postproc.Icon.Source;

                                Splitbutton.Tag = postproc;

                                if (!String.IsNullOrEmpty(postproc.Description))
                                    Splitbutton.ToolTip = postproc.Description;

                                Splitbutton.Click += buttonRegisteredPostprocessing_Click;

                                if (panel != null)
                                    panel.Children.Add(Splitbutton);
                                else
                                    group.Items.Add(Splitbutton);

                                // Stored here so that IsChild entries processed later can find
                                // this SplitButton through their Parent and attach their button as
                                // its popup content.
                                postproc.ApplicationButton = Splitbutton;

                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Enables the postprocessing buttons according to the document. 
        /// </summary>
        private void CheckPostprocessingButtons()
        {
            // Read once, so every entry is checked against the same document.
            Document.Document doc = ActiveDocument;
            // setup postprocessing UI
            foreach (PostprocessingBase postproc in Postprocessing.PlugIns)
            {
                // Every entry reached here is expected to have an ApplicationButton, which
                // SetPostprocessingPlugInsUI assigns. With no document open, all of them are
                // disabled.
                if (doc == null)
                    postproc.ApplicationButton.IsEnabled = false;
                else
                {
                    postproc.ApplicationButton.IsEnabled = postproc.CheckDocument(doc);
                }
            }
        }

        private void buttonRegisteredPostprocessing_Click(object sender, RoutedEventArgs e)
        {
            // Both plain and split buttons arrive here, and the entry is recovered from Tag.
            Control c = sender as Control;
            if (c == null || c.Tag == null)
                return;
            PostprocessingBase doc = c.Tag as PostprocessingBase;
            if (doc != null)
            {
                
                // The active document is refreshed before anything is checked, so the steps below
                // act on the current document.
                CheckActiveDocument();
                if (ActiveDocument != null )
                {
                    if (ActiveDocumentControl != null)
                    {
                        // CheckDocument is asked again at click time, so a button that is still
                        // enabled cannot run on a document it no longer accepts.
                        if (doc.CheckDocument(ActiveDocument))
                        {
                            // Check UI if available
                            PostprocessingUIBase cont = doc.GetSettingsControl();
                            // An entry that supplies a settings control only shows it in the
                            // settings window. Nothing is processed in this handler.
                            if (cont != null)
                            {
                                SettingsWindowContent = cont;
                                ActivateSettingsWindow();
                            }
                            else
                            {
                                // The undo point is taken before Process, so the earlier state can
                                // be restored. The changed data is added to the undo buffer
                                // afterwards, and the view is refreshed last.
                                SetUndo(activeDocument);
                                // activeDocument is passed by ref, so Process may replace it, and
                                // the following calls use whatever document it leaves there.
                                doc.Process(ref activeDocument, false);
                                activeDocument.AddChangedDataToUndoBuffer();
                                ActiveDocumentControl.Update(false);
                            }
                        }
                    }
                }
            }
        }
        #endregion Mehtods

        #region Hardware
        /// <summary>
        /// Sets up the plugin hardware.
        /// </summary>
        private void SetupHardwarePlugIns()
        {
            // build list of controllers
            List<Button> hwpluginStandardButtons = new List<Button>();
            // Standard buttons are added to the group first and the extra motor buttons after
            // them. A null entry in the standard list becomes a separator.
            List<Button> hwpluginSubButtons = new List<Button>();

            // Becomes true as soon as any hardware button is added. If none is, no Hardware group
            // is created and the Tools tab's visibility is left unchanged.
            bool visible = false;

            // Arduino
            foreach (var hw in Hardware.ArduinoHardware)
            {
                if (hw is MotorControl)
                {
                    MotorControl mc = (MotorControl)hw;

                    // Only motors whose type is not Disabled and that are flagged for the tools
                    // hardware menu get a button, labelled by their motor number.
                    foreach (var mot in mc.motors.Where(mot => mot.Type != eMotorType.Disabled && mot.ShowInToolsHardwareMenu))
                    {
                        var b = CreateToolsMotorButton(mot, mot.motorNumber.ToString());
                        if (b != null)
                        {
                            // The backpack focus, filter slide, polarizer and shutter types join
                            // the standard buttons. Any other motor type is placed after them.
                            switch (mot.Type)
                            {
                                case eMotorType.backpack_Focus:
                                case eMotorType.backpack_Filterslide:
                                case eMotorType.backpack_Polarizer:
                                case eMotorType.backpack_Shutter:
                                    hwpluginStandardButtons.Add(b);
                                    break;

                                default:
                                    hwpluginSubButtons.Add(b);
                                    break;
                            }
                            visible = true;
                        }
                    }
                }
            }

            // PowerBoards
            if (Library.Global.application.Hardware.PowerBoards != null)
            {
                // Laser Control panels
                Button btn1 = new Button();
                // The Laser button is added whenever PowerBoards exists, even if no laser safety
                // device is found. It opens a modal dialog centred on this window.
                btn1.Label = "Laser";
                btn1.ImageSourceLarge = PeldaRa.Resources.Global.GetImageFromURI("pack://application:,,,/VistaControl;component/images/laser.png", 32, 32).Source;
                btn1.Click += (obj, args) =>
                {
                    WindowLaserControl win = new WindowLaserControl();
                    win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    win.ShowInTaskbar = true;
                    win.Owner = this;
                    win.ShowDialog();

                };
                hwpluginStandardButtons.Add(btn1);
                visible = true;
 
                foreach (var ld in Library.Global.Hardware.PowerBoards.GetLaserSafetyDevices())
                {
                    // A null from the creator means no button for that device, and visible is left
                    // unchanged.
                    Button button = CreateToolsPowerBoardMotorButton(ld, ld.ID);
                    if (button != null)
                    {
                        hwpluginStandardButtons.Add(button);
                        visible = true;
                    }
                }

                List<BRARARIO.Hardware.PowerBoard.Devices.Motor> motors = Library.Global.Hardware.PowerBoards.GetMotors();
                // The collection button appears only if at least one motor is reported. The null
                // entries around it become separators, and its window opens without an owner and
                // is not modal.
                if (motors != null && motors.Count > 0)
                {
                    Button btn = new Button();
                    btn.Label = "Motor Collection";
                    btn.ToolTip = "Open window for motor collections";
                    btn.ImageSourceLarge = PeldaRa.Resources.Images.Motors.Collection.Source;
                    btn.Click += (object sender, ExecuteRoutedEventArgs args) =>
                    {
                        WindowPowerBoardMotorCollection win = new WindowPowerBoardMotorCollection();
                        win.Show();
                    };
                    hwpluginStandardButtons.Add(null); // blank
                    hwpluginStandardButtons.Add(btn);
                    hwpluginStandardButtons.Add(null); // blank

                    foreach (var mot in motors)
                    {
                        Button button = CreateToolsPowerBoardMotorButton(mot, mot.GetCompleteID());
                        if (button != null)
                        {
                            hwpluginStandardButtons.Add(button);
                            visible = true;
                        }
                    }
                }

                // Shutters follow the motors in the same group and use the same button creator,
                // each identified by its complete ID.
                List<BRARARIO.Hardware.PowerBoard.Devices.Shutter> shutters = Library.Global.Hardware.PowerBoards.GetShutters();
                if (shutters != null && shutters.Count > 0)
                {
                    foreach (var shutter in shutters)
                    {
                        Button button = CreateToolsPowerBoardMotorButton(shutter, shutter.GetCompleteID());
                        if (button != null)
                        {
                            hwpluginStandardButtons.Add(button);
                            visible = true;
                        }
                    }
                }
            }
	    
            // Solratec
            foreach (var spec in Hardware.Spectrometers)
            {
                // Each spectrometer adds a filter-wheel button and a shutter button only when that
                // accessory reports the available state.
                if (spec.FilterWheel.State == FilterWheelState.available)
                {
                    Button button = CreateToolsSolratecFilterwheelButton(spec);
                    hwpluginStandardButtons.Add(button);

                    visible = true;
                }
                if (spec.Shutter.State == ShutterState.available)
                {
                    Button button = CreateToolsSolratecShutterButton(spec);
                    hwpluginStandardButtons.Add(button);
                    visible = true;
                }
            }

            // The Hardware group is found by label or appended to the Tools tab, so the buttons
            // are added to an existing group if one is already there.
            if (visible)
            {
                // create hardware buttons inside group
                Group group = GetRibbonGroup(RibbonTabTools, "Hardware");

                foreach (var b in hwpluginStandardButtons)
                {
                    // A null entry stands for a blank and is drawn as a ribbon Separator.
                    if (b == null)
                        group.Items.Add(new Separator());
                    else
                        group.Items.Add(b);
                }

                foreach (var b in hwpluginSubButtons)
                    group.Items.Add(b);

                // make tab visible
                RibbonTabTools.Visibility = Visibility.Visible;
            }
        }
        #endregion Hardware
    }
}
