/*
 * Handles the main window's ribbon, menu and navigator events. They open the options,
 * post-processing, acquisition and converter windows, switch themes, bring docked panes forward,
 * and open a document picked in the navigator in a new document or report window. They also edit
 * spikes and peaks in the active document. The editing handlers first call CheckActiveDocument,
 * which reads the dock site's active window into ActiveDocumentControl. They then work on the
 * frame at the cursor's Z index and the row at its Y position, mark the file SaveAsNew and refresh
 * the view. State shared between calls includes userLevel and oldLevel for plug-in button
 * visibility, the noRemoveClick flag between spike clicks, and the Settings.Spikes and
 * Settings.PeakSearch values that the settings popups load when they open and write back when they
 * close.
 */
using System.Security.Permissions;
using System.Security.Policy;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Docking;
using PeldaRa.Controls;
using PeldaRa.Controls.Acquisition;
using PeldaRa.Controls.Document;
using PeldaRa.Controls.Document.Views;
using PeldaRa.Document;
using PeldaRa.Library;
using PeldaRa.Library.Hardware;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Resources.Menu.ControlMenu;
using ActiproSoftware.Windows.Themes;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.ServiceModel;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using ActiproSoftware.Windows.Extensions;
using PeldaRa.Library.Acquisition;
using PeldaRa.Library.Tools;
using QLicense;
using Button = ActiproSoftware.Windows.Controls.Ribbon.Controls.Button;
using StackPanel = ActiproSoftware.Windows.Controls.Ribbon.Controls.StackPanel;
using Group = ActiproSoftware.Windows.Controls.Ribbon.Controls.Group;
using File = System.IO.File;
using ContentWindow = PeldaRa.Controls.Docking.ContentWindow;
using DocumentWindow = PeldaRa.Controls.Document.DocumentWindow;
/*
This class is a sub class of Window derived from the main window of Vista Control. Any changes to the UI or UI commands will happen here.
Task are
1 - File open
2 - Window arrangement and selection
3 - Acquisition Buttons
4 - View Buttons
5 - Document Tools
6 - Help and Information
*/
namespace PeldaRa
{
    public partial class MainWindow
    {
        #region Event Handlers

        /// <summary>
        /// Opens the options dialog from the application menu and refreshes the UI once the dialog
        /// closes.
        /// </summary>
        private void OnAppMenuOptions(object sender, RoutedEventArgs e)
        {
            // With beginner/expert mode turned off, options open without any check. With it on,
            // System level is required.
            bool checkUserLevelTrueFalse = !Global.application.ApplicationSettings.Settings.General.UseBeginnerExpertMode;
            if (!checkUserLevelTrueFalse)
                checkUserLevelTrueFalse = CheckUserLevel(UserLevels.System, true);

            if (checkUserLevelTrueFalse)
            {
                // Owner makes the dialog centre over and stay with the main window, and
                // application hands it a reference to this window.
                WindowOptions w = new WindowOptions
                {
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Owner = this,
                    application = this
                };

                // ShowDialog blocks until the dialog is closed, so UpdateUI only runs after the
                // user has finished with the options.
                w.ShowDialog();
                UpdateUI();
            }
        }

        // User level changed
        private void OnClickPassword(object sender, ExecuteRoutedEventArgs e)
        {
            // The security window comes first; the level-change notification and the plug-in
            // refresh below run only after this call returns.
            ShowWindowSecurity();

            // Level hs changed
            Global.UserLevelHasChanged();

            IniFile iniFile = new IniFile(Global.StartupPath + "\\PlugIns\\plugins.ini");

            // Plug-in buttons are refreshed only when the level changes away from None.
            if (userLevel == UserLevels.None)
            {
            }
            else if (oldLevel == UserLevels.None)
            {
                // Example: going from None to System refreshes the buttons, while going from
                // System to Operator does not, because oldLevel is no longer None.
                UpdateRegisteredPlugInButtons();
            }

            // The level is remembered so the next call can detect a change away from
            // None.
            oldLevel = userLevel;
        }

        /// <summary>
        /// Any change of user mode re-evaluates plug-in button visibility without checking the old
        /// mode.
        /// </summary>
        private void Global_UserModeChanged(object sender, RoutedEventArgs e)
        {
            UpdateRegisteredPlugInButtons();
        }

        /// <summary>
        /// Works in two passes. The first sets the visibility of each registered plug-in button.
        /// The second collapses every ribbon group that is left with no visible button, so a group
        /// whose plug-ins are all hidden disappears from its tab.
        /// </summary>
        internal void UpdateRegisteredPlugInButtons()
        {
            IniFile iniPlugInParameters = new IniFile(Global.StartupPath + "\\PlugIns\\plugins.ini"); // not used

            foreach (Button button in RegisteredPlugInsUIButtons)
            {
                // Buttons whose Tag is not a RegisteredPlugIn keep their current visibility.
                RegisteredPlugIn regPlugIn = button.Tag as RegisteredPlugIn;
                if (regPlugIn != null)
                {
                    // With advanced controls shown, every plug-in button is visible whatever its
                    // own settings say.
                    if (Global.ShowAdvancedControls)
                    {
                        button.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        // Otherwise an entry in the to-check list, found by name and group,
                        // decides through IsEnabled and overrides the plug-in's own ShowInUserMode
                        // flag. Without such an entry, ShowInUserMode decides.
                        RegisteredPlugInToCheck regPlugInToCheck = PlugIns.SearchRegisteredPluginToCheck(regPlugIn.Name, regPlugIn.Group);
                        if (regPlugInToCheck != null)
                            button.Visibility = regPlugInToCheck.IsEnabled ? Visibility.Visible : Visibility.Collapsed;
                        else
                            button.Visibility = regPlugIn.ShowInUserMode ? Visibility.Visible : Visibility.Collapsed;
                    }
                }
            }

            // Second pass: every group of every tab is checked, not only groups that hold plug-in
            // buttons.
            foreach (Tab t in ribbon.Tabs)
                foreach (Group g in t.Items)
                {
                    // Despite its name, this becomes true as soon as one visible child is found,
                    // and true keeps the group visible.
                    Boolean invisiblePanel = false;
                    foreach (var item in g.Items)
                    {
                        // For a stack panel, only its UIElement children are checked. Any one of
                        // them being visible is enough.
                        if (item is StackPanel)
                        {                            
                            StackPanel stp = (StackPanel)item;
                            foreach (var o in stp.Children)
                            {
                                UIElement elem = o as UIElement;
                                if (elem != null)
                                {
                                    if (elem.Visibility == Visibility.Visible)
                                        invisiblePanel = true;
                                }
                            }
                        }
                        else if (item is Button)
                        {
                            // Items that are neither a ribbon StackPanel nor a ribbon Button are
                            // not counted, so a group holding only such items is collapsed.
                            Button button = (Button)item;
                            if (button.Visibility == Visibility.Visible)
                                invisiblePanel = true;
                        }
                    }
                    // Example: a group whose two plug-in buttons were both collapsed in the first
                    // pass ends with the flag still false and is collapsed.
                    g.Visibility = invisiblePanel ? Visibility.Visible : Visibility.Collapsed;
                }
        }

        /// <summary>
        /// The field holds at most one post-processing dialog. While it is non-null, further calls
        /// do nothing.
        /// </summary>
        private void OpenWindowPostprocessing(PostprocessingSetup setup)
        {
            if (windowPostprocessingSetup == null)
            {
                windowPostprocessingSetup = new WindowPostprocessingSetup(setup);
                windowPostprocessingSetup.Owner = this;

                // The Closed handler clears the field so the next call can open a fresh dialog. It
                // is attached before ShowDialog because ShowDialog does not return until the
                // window has closed.
                windowPostprocessingSetup.Closed += delegate { windowPostprocessingSetup = null; };
                windowPostprocessingSetup.ShowDialog();
            }
        }
        #endregion

        #region Theme handling
        /// <summary>
        /// Raised by RibbonViewTheme_Clicked after the theme and its color set have been applied,
        /// with null event arguments.
        /// </summary>
        public event RoutedEventHandler OnThemeChanged;
        /// <summary>
        /// Raised through ActiveDocumentChanged, also with null event arguments.
        /// </summary>
        public event RoutedEventHandler OnActiveDocumentChanged;
        public event RoutedEventHandler OnApplicationInitialized;
        public event RoutedEventHandler OnApplicationClosing;

        // Event Handler when User changes the Theme
        private void RibbonViewTheme_Clicked(object sender, ExecuteRoutedEventArgs e)
        {
            // The button's Tag carries the theme name. It is cast straight to string.
            string tag = (string)((Button)sender).Tag;

            // The name is stored in the settings first, then handed to the theme manager, and
            // SetTheme then picks the matching color set.
            Global.Settings.General.Theme = tag;
            ThemeManager.CurrentTheme = Global.Settings.General.Theme;
            SetTheme(ThemeManager.CurrentTheme);

            // Event of change theme
            OnThemeChanged?.Invoke(this, null);
        }

        /// <summary>
        /// Lets other code raise OnActiveDocumentChanged from outside this class.
        /// </summary>
        public void ActiveDocumentChanged()
        {
            OnActiveDocumentChanged?.Invoke(this, null);
        }

        // change the all UI elements to the right theme
        public void SetTheme(string themeName)
        {
            // Maps a theme name to the application color set. OfficeBlue shares the light colors,
            // and any other name leaves ApplicationColors unchanged.
            switch (themeName)
            {
                case "MetroDark":
                    Global.ApplicationColors = Global.Settings.ColorsDarkTheme;
                    break;

                case "MetroLight":
                    Global.ApplicationColors = Global.Settings.ColorsLightTheme;
                    break;

                case "OfficeBlue":
                    Global.ApplicationColors = Global.Settings.ColorsLightTheme;
                    break;
            }
        }

        #endregion

        #region Browser Buttons

        /// <summary>
        /// Each ribbon button's string Tag selects one pane to bring forward. A tag not listed here
        /// does nothing.
        /// </summary>
        private void RibbonViewWindows_Clicked(object sender, RoutedEventArgs e)
        {
            string tag = (string)((Button)sender).Tag;

            switch (tag)
            {
                // Document Browser
                case "Documents":
                    ActivateToolsWindow();
                    break;
                // Info Browser
                case "Info":
                    ActivateInfoWindow();
                    break;
                // Settings Browser
                case "Settings":
                    ActivateSettingsWindow();
                    break;
                // Properties 
                case "Properties":
                    ActivatePropertiesWindow();
                    break;
                // Log Window
                case "Output":
                    ActivateOutputWindow();
                    break;
            }
        }

        #endregion

        #region Acquisiton Buttons

        /// <summary>
        /// The clicked button is disabled while the acquisition window opens and is enabled again
        /// at the end of the handler.
        /// </summary>
        private void RibbonViewAcquisition_Clicked(object sender, ExecuteRoutedEventArgs e)
        {
            ((Button)sender).IsEnabled = false;

            // Built-in acquisition buttons carry a string tag, while plug-in buttons carry a
            // RegisteredPlugIn. The two are matched against different names: "aquire" here and
            // "Acquisition" for plug-ins.
            if (((Button)sender).Tag is string)// from the buttond aq section
            {
                var name = (string)((Button)sender).Tag;
                switch (name)
                {
                    case "aquire":
                        AcquisitionWindow acqControl = (AcquisitionWindow)OpenAcquisitionWindow(true, true);
                        break;
                    case "imaging":

                        AcquisitionImagingWindow acqImagingControl = (AcquisitionImagingWindow)OpenAcquisitionImagingWindow();

                        break;
                }
            }
            else if (((Button)sender).Tag is RegisteredPlugIn)// from the custom buttons
            {
                // Plug-in buttons are dispatched on the plug-in's Name. A name that matches
                // neither case opens nothing.
                switch ((((Button)sender).Tag as RegisteredPlugIn).Name)
                {
                    case "Acquisition":
                        AcquisitionWindow acqControl = (AcquisitionWindow)OpenAcquisitionWindow(true, true);
                        break;
                    case "imaging":
                        
                        AcquisitionImagingWindow acqImagingControl = (AcquisitionImagingWindow)OpenAcquisitionImagingWindow();
                        
                        break;
                }
            }

            ((Button)sender).IsEnabled = true;
        }

        /// <summary>
        /// Opens the converter as a separate, non-modal window with no owner.
        /// </summary>
        private void RibbonFileConverter_Clicked(object sender, ExecuteRoutedEventArgs e)
        {
            Window win = new PeldaRa.Converter.MainWindow();
            win.Show();
        }
        #endregion



        #region Restore Maximize after Activating Window

        /// <summary>
        /// Entering the Normal or Maximized state turns glass off. Minimizing leaves it as it was.
        /// </summary>
        private void RibbonWindow_StateChanged(object sender, EventArgs e)
        {
            WindowState winState = this.WindowState;
            switch (winState)
            {
                case WindowState.Minimized:
                    break;
                case WindowState.Normal:
                    IsGlassEnabled = false;
                    break;
                case WindowState.Maximized:
                    IsGlassEnabled = false;
                    break;
            }
        }

        #endregion
        #region Navigation

        /// <summary>
        /// Opens the document selected in the navigator. A report document already open in a report
        /// window is simply activated. For other documents already open, the user chooses between
        /// the existing window and a new one.
        /// </summary>
        private void navigator_SelectedDocumentChanged(object sender, RoutedEventArgs e)
        {
            // The selected document arrives as the event's OriginalSource. A null source ends the
            // handler.
            PeldaRa.Document.Document doc = (PeldaRa.Document.Document)e.OriginalSource;

            if (doc == null)
                return;

            #region test for already open documents (and plugins)
            // Scans every docked document window to see whether the selected document is already
            // shown.
            bool documentIsAlreadyOpen = false;
            foreach (ContentWindow cw in docking.DocumentWindows)
            {
                // Only plain document controls count here. Acquisition controls are skipped, even
                // when they show the same document.
                if (cw.Content is DocumentControl && !(cw.Content is AcquisitionControl))
                {
                    DocumentControl dc = cw.Content as DocumentControl;
                    if (doc == dc.Document)
                        documentIsAlreadyOpen = true;
                }
                else if (cw is ReportWindow)
                {
                    // A report window showing the same document is activated at once, without
                    // asking, and nothing new is opened.
                    ReportWindow rW = cw as ReportWindow;
                    if (doc == rW.Document){
                        documentIsAlreadyOpen = true;
                        cw.Activate();
                        return;
                    }
                }
                // On a match the user is asked. No activates the existing window and stops; Yes
                // leaves the loop and falls through to open another window.
                if (documentIsAlreadyOpen)
                {
                    MessageBoxResult res = MessageBox.Show("The document is already open. Do you want to open it in another window?", "Open Document", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (res == MessageBoxResult.No)
                    {
                        cw.Activate();
                        return;
                    }
                    break;
                }
            }
            #endregion
            if (doc == doc.DocFile.Documents[0]){
                string[] plugInsplit = doc.DocFile.PlugInName.Split(new string[] { "\\" }, StringSplitOptions.None);
                if (plugInsplit.Length == 2)
                {
                }
            }
            bool flag = true;
            string filename = "";
            string currentTitle = "";
            if(ActiveWindow!= null){
                currentTitle = ActiveWindow.GetType().ToString();
                flag = true;
            }else
                flag = true;

            if (flag){
                // Report documents get a ReportWindow; every other document type gets a new
                // DocumentWindow.
                if (doc.Type != DocType.Report)
                {
                    DocumentWindow dW = CreateNewDocumentWindow((PeldaRa.Document.Document)e.OriginalSource);
                    // The new window becomes ActiveWindow, and ActiveDocumentControl is cleared so
                    // that the next CheckActiveDocument fills it from the dock site.
                    ActiveWindow = dW;
                    ActiveDocumentControl = null;
                    // GetFileName returns the same string only when the path has no directory
                    // part. For example, "a.spe" is used as is, while "C:\data\a.spe" becomes
                    // "..\a.spe".
                    filename = System.IO.Path.GetFileName(dW.DocumentControl.Document.DocFile.Filename);
                    if (filename == dW.DocumentControl.Document.DocFile.Filename)
                        dW.Title = dW.DocumentControl.Document.DocFile.Filename;
                    else
                        dW.Title = "..\\" + filename;
                    dW.Activate(true);
                }
                else
                {
                    // The report window is created on the dock site. Its application reference and
                    // Document are assigned before Initialize, so Initialize works with the
                    // selected document.
                    ReportWindow rw = new ReportWindow(docking.dockSite);
                    rw.application = this;
                    rw.Focusable = true;
                    rw.Document = (PeldaRa.Document.Document)e.OriginalSource;
                    filename = System.IO.Path.GetFileName(rw.Document.DocFile.Filename);
                    if (filename == rw.Document.DocFile.Filename)
                        rw.Title = rw.Document.DocFile.Filename;
                    else
                        rw.Title = "..\\" + filename;
                    
                    rw.Initialize();
                    rw.Activate();

                }
            }
        }
        #endregion

        /// <summary>
        /// Opens the manual from the application base directory using the shell's default handler
        /// for PDF files. If the file is missing, a message is shown instead.
        /// </summary>
        private void RibbonHelpManual_Clicked(object sender, RoutedEventArgs e)
        {
            String fileName = AppDomain.CurrentDomain.BaseDirectory + "Vista Control Manual.pdf";
            if (File.Exists(fileName))
            {
                System.Diagnostics.Process.Start(AppDomain.CurrentDomain.BaseDirectory + "Vista Control Manual.pdf");
            }
            else
            {
                MessageBox.Show("The file 'Vista Control Manual.pdf' doesn't exist in application directory. Please try to reinstall the software.");               
            }            
            
        }

        #region framework for Views

        /// <summary>
        /// Returns true when the dock site's active window is a document, acquisition or tool
        /// window. For a document window only ActiveDocumentControl is set. For an acquisition
        /// window ActiveDocument is also set from its control. For a tool window nothing is
        /// changed, so the last document control stays the target. Any other window clears
        /// ActiveDocumentControl and returns false.
        /// </summary>
        public bool CheckActiveDocument()
        {
            if (docking.dockSite.ActiveWindow is DocumentWindow)
            {
                DocumentWindow dcW = docking.dockSite.ActiveWindow as DocumentWindow;
                ActiveDocumentControl = dcW.DocumentControl;
                return true;

            }
            else if (docking.dockSite.ActiveWindow is AcquisitionWindow)
            {
                AcquisitionWindow aqW = docking.dockSite.ActiveWindow as AcquisitionWindow;
                ActiveDocumentControl = aqW.AcquisitionControl;
                ActiveDocument = ActiveDocumentControl.Document;
  
                return true;

            } else {
                if(docking.dockSite.ActiveWindow is ToolWindow){
                    return true;
                }else{
                    ActiveDocumentControl = null;
                return false;
                }
            }
        }

        /// <summary>
        /// Checks the Document for available Frame Types, Rows and Columns
        /// </summary>
        /// <param name="doc">the selcted document to check</param>
        private void CheckDocumentUI(Document.Document doc)
        {
            // All analysis views start enabled, and each frame can switch some of them off. Only
            // views with a condition per frame can be turned off while frames are present.
            ctrlAnalysisViewsTime.IsEnabled = true;
            ctrlAnalysisViewsStage.IsEnabled = true;
            ctrlAnalysisViewsTemperature.IsEnabled = true;
            ctrlAnalysisViewsAngle.IsEnabled = true;
            ctrlAnalysisViewsCustom.IsEnabled = true;
            ctrlAnalysisViewsCrossSection.IsEnabled = true;
            try
            {
                // A null document, null frame list or empty list falls to the else branch, which
                // disables every view.
                if (doc != null && doc.Frames != null && doc.Frames.Count > 0)
                {
                    foreach (Document.Frame frame in doc.Frames)
                    {
                        // The time view needs every frame to have a non-zero timestamp and the
                        // document to have more than one frame.
                        if (frame.TimeStamp == 0 || doc.Frames.Count == 1) ctrlAnalysisViewsTime.IsEnabled = false;
                        // The stage, temperature and angle views each need every frame to be of
                        // that type. For example, frames of type Position, Position, Temperature
                        // disable both the stage and the temperature views.
                        if (frame.Type != FrameType.Position) ctrlAnalysisViewsStage.IsEnabled = false;
                        if (frame.Type != FrameType.Temperature) ctrlAnalysisViewsTemperature.IsEnabled = false;
                        if (frame.Type != FrameType.Angle) ctrlAnalysisViewsAngle.IsEnabled = false;
                        // A single frame without custom values disables the custom view. The
                        // cross-section view stays enabled whenever at least one frame exists.
                        if (frame.ValueCustom == null) ctrlAnalysisViewsCustom.IsEnabled = false;
                    }
                }
                else
                {
                    ctrlAnalysisViewsTime.IsEnabled = false;
                    ctrlAnalysisViewsStage.IsEnabled = false;
                    ctrlAnalysisViewsTemperature.IsEnabled = false;
                    ctrlAnalysisViewsAngle.IsEnabled = false;
                    ctrlAnalysisViewsCustom.IsEnabled = false;
                    ctrlAnalysisViewsCrossSection.IsEnabled = false;
                }
            }
            catch
            {
                // Any exception while reading the frames disables every view, the same as having
                // no frames.
                ctrlAnalysisViewsTime.IsEnabled = false;
                ctrlAnalysisViewsStage.IsEnabled = false;
                ctrlAnalysisViewsTemperature.IsEnabled = false;
                ctrlAnalysisViewsAngle.IsEnabled = false;
                ctrlAnalysisViewsCustom.IsEnabled = false;
                ctrlAnalysisViewsCrossSection.IsEnabled = false;
            }
        }

        private void ctrlOpenView_Click(object sender, RoutedEventArgs e)
        {

        }


        #endregion


        #region Edit Spikes

        /// <summary>
        /// Runs the spike action named by the button's Tag on the active document. Cursor X is the
        /// column, Y the row and Z the frame index. Each action that changes data first stores an
        /// undo state and enables the Undo button.
        /// </summary>
        private void RibbonEditSpikes_Clicked(object sender, RoutedEventArgs e)
        {

            CheckActiveDocument();           
            IDocumentControl docControl = ActiveDocumentControl;

            #region No active document
            if (docControl == null)
                return;

            Document.Document doc = docControl.Document;
            if (doc == null)
                return;

            // Cursor coordinates are truncated to integers before they are used as indices.
            int xPosition = (int)docControl.CursorPosition.X;

            Document.Frame frame = doc.Frames[(int)docControl.CursorPosition.Z];

            // The Tag is read as a string; the cases below compare it by exact text.
            Control ctr = sender as Control;
            int yPosition = (int)docControl.CursorPosition.Y;
            #endregion
            switch ((string)ctr.Tag){
                case "remove":
                    // After a one-pixel action, the next "remove" click only resets this flag and
                    // changes nothing.
                    if (noRemoveClick == true)
                    {
                        noRemoveClick = false;
                        break;
                    }

                    #region Remove single spike
                    // SetUndo runs before any change, so Undo restores the frame as it was before
                    // this click.
                    doc.SetUndo();
                    btnAppMenuUndo.IsEnabled = true;

                    // The result is a nullable bool. Only true takes the direct path; false and
                    // null both take the negated path.
                    bool? isPositive = frame.IsPeakPositive(xPosition, yPosition);

                    if (isPositive == true){
                        PeldaRa.Document.Tools.Spikes.RemoveSpike(doc, ref frame, xPosition, (int)docControl.CursorPosition.Y, Settings.Spikes.MaxHalfWidth);

                    }else{
                        // multiply with -1 for removing spikes
                        frame.MultiplyValue(-1);
                        // The whole frame is negated around the call so a downward spike becomes
                        // upward for the same RemoveSpike call. The second multiply by -1 restores
                        // the original sign.
                        PeldaRa.Document.Tools.Spikes.RemoveSpike(doc, ref frame, xPosition, (int)docControl.CursorPosition.Y, Settings.Spikes.MaxHalfWidth);
                        frame.MultiplyValue(-1);
                    }

                    // Notify changes and update
                    if (doc.DocFile != null)
                        doc.DocFile.SaveAsNew = true;
                    // Document controls refresh only their current view's data. Any other control
                    // gets a full Update(false).
                    if (docControl is DocumentControl)
                        ((DocumentControl)docControl).CurrentView.UpdateData();
                    else
                        docControl.Update(false);

                    // Clears the flag so the next "remove" click acts normally.
                    noRemoveClick = false;
                    break;
                    #endregion

                case "justOnePixel":
                    // Sets the flag so that a following "remove" click is absorbed.
                    noRemoveClick = true;
                    #region Remove single spike in 1 pixel wide space

                    doc.SetUndo();
                    btnAppMenuUndo.IsEnabled = true;

                    // Repairs one pixel from its neighbours. Edge columns copy their single
                    // neighbour; interior columns take the mean of left and right.
                    if (xPosition == 0)
                    {
                        // Column 0 takes the value of column 1.
                        frame.SetValueAt(0, yPosition, frame.GetValueAt(xPosition + 1, yPosition, double.NaN));
                    }
                    else
                    {
                        // The last column, xDim - 1, takes the value of column xDim - 2.
                        if (xPosition == frame.xDim - 1)
                            frame.SetValueAt(frame.xDim - 1, yPosition, frame.GetValueAt(xPosition - 1, yPosition, double.NaN));
                        else
                        {
                            
                            double[] line = frame.GetLine(yPosition);
                            double oldValue = line[xPosition];
                            double leftValue = line[xPosition - 1];
                            double rightValue = line[xPosition + 1];

                            // Example: a row with neighbours 10 and 14 around a spike of 250 sets
                            // the pixel to (10 + 14) / 2 = 12.
                            frame.SetValueAt(xPosition, yPosition, (leftValue + rightValue) / 2);
                        }
                    }
                    // Notify changes and update
                    if (doc.DocFile != null)
                        doc.DocFile.SaveAsNew = true;
                    if (docControl is DocumentControl)
                        ((DocumentControl)docControl).CurrentView.UpdateData();
                    else
                        docControl.Update(false);

                    break;
                #endregion

                // Applies the same one-pixel repair at the cursor's column and row in every frame,
                // from 0 to zDim - 1. A single SetUndo before the loop covers all of them.
                case "justOnePixelAllFrames":
                    noRemoveClick = true;
                    #region Remove single spikes all frames in 1 pixel wide space
                    doc.SetUndo();
                    btnAppMenuUndo.IsEnabled = true;
                    // The column and row are taken from the cursor once and reused for every
                    // frame, so each frame is repaired at the same position.
                    for (int i = 0; i < doc.zDim; i++)
                    {
                        Document.Frame specFrame = doc.Frames[i];
                        if (xPosition == 0)
                        {
                            specFrame.SetValueAt(0, yPosition, specFrame.GetValueAt(xPosition + 1, yPosition, double.NaN));
                        }
                        else
                        {
                            if (xPosition == specFrame.xDim - 1)
                                specFrame.SetValueAt(specFrame.xDim - 1, yPosition, specFrame.GetValueAt(xPosition - 1, yPosition, double.NaN));
                            else
                            {
                                double[] line = specFrame.GetLine(yPosition);
                                double oldValue = line[xPosition];
                                double leftValue = line[xPosition - 1];
                                double rightValue = line[xPosition + 1]; 
                                specFrame.SetValueAt(xPosition, yPosition, (leftValue + rightValue) / 2);
                                
                            }
                        }
                    }
                    // Notify changes and update
                    if (doc.DocFile != null)
                        doc.DocFile.SaveAsNew = true;
                    if (docControl is DocumentControl)
                        ((DocumentControl)docControl).CurrentView.UpdateData();
                    else
                        docControl.Update(false);

                    break;
                #endregion

                // Removes all spikes in the cursor row of the current frame, using the iteration
                // limit and half-width from the spike settings.
                case "removeAll":
                    #region Remove all spikes
                    doc.SetUndo();
                    btnAppMenuUndo.IsEnabled = true;

                    // This call passes no column, unlike the single-spike removal, which works at
                    // the cursor's X.
                    PeldaRa.Document.Tools.Spikes.RemoveSpikes(doc, ref frame, (int)docControl.CursorPosition.Y, Settings.Spikes.MaxIterations, Settings.Spikes.MaxHalfWidth);

                    // Notify changes and update
                    if (doc.DocFile != null)
                        doc.DocFile.SaveAsNew = true;
                    // This case always uses Update(false), even when the control is a
                    // DocumentControl.
                    docControl.Update(false);
                    break;
                #endregion

                // Interpolates over the selected rectangle in the current frame and cursor row.
                case "interpolate":
                    #region Interpolate area
                    // Need Selection
                    if (!docControl.SelectedRectangle.IsValid)
                        return;

                    doc.SetUndo();
                    btnAppMenuUndo.IsEnabled = true;

                    // The selection is passed in axis coordinates, not pixels.
                    PeldaRa.Document.Tools.Spikes.InterpolateArea(doc, ref frame, docControl.SelectedRectangle.RectangleAxisCoordinates, (int)docControl.CursorPosition.Y);

                    // Notify changes and update
                    if (doc.DocFile != null)
                        doc.DocFile.SaveAsNew = true;
                    docControl.Update(false);
                    break;
                    #endregion
            }
        }


        /// <summary>
        /// Loads the stored spike settings into the popup fields each time the popup opens.
        /// </summary>
        private void ctrlEditSpikesSettings_PopupOpened(object sender, RoutedEventArgs e)
        {
            ctrlEditSpikesMaxIterations.Value = Settings.Spikes.MaxIterations;
            ctrlEditSpikesMaxHalfWidth.Value = Settings.Spikes.MaxHalfWidth;
        }
        private void ctrlEditSpikesSettings_PopupClosed(object sender, RoutedEventArgs e)
        {
            // The values are unwrapped with .Value, so both fields must hold a number when the
            // popup closes.
            Settings.Spikes.MaxIterations = ctrlEditSpikesMaxIterations.Value.Value;
            Settings.Spikes.MaxHalfWidth = ctrlEditSpikesMaxHalfWidth.Value.Value;
        }
        #endregion

        #region Edit Peaks

        /// <summary>
        /// Runs the peak action named by the button's Tag on the frame at the cursor's Z.
        /// Afterwards, if the current view is a graph, it turns peak display on and redraws.
        /// </summary>
        private void RibbonEditPeaks_Clicked(object sender, RoutedEventArgs e)
        {

            CheckActiveDocument();
            IDocumentControl docControl = ActiveDocumentControl;
            if (docControl == null) return;

            // The control is used as a DocumentControl so its CurrentView can be reached at the
            // end.
            DocumentControl dControl = (DocumentControl)docControl;

            Document.Document doc = docControl.Document;
            if (doc == null)
                return;

            int XPosition = (int)docControl.CursorPosition.X;
            // The calibration array maps a pixel index to its calibrated position; a new peak
            // takes its Position from it.
            double[] calibFormula = doc.GetCalibrationArray(false, true, 1);

            Control ctr = sender as Control;
            Document.Frame frame = doc.Frames[(int)docControl.CursorPosition.Z];

            switch ((string)ctr.Tag)
            {
                case "search":
                    #region search peaks
                    SearchPeaks();
                    break;
                #endregion

                // Adds a peak at the cursor column unless one already exists at that pixel. Peaks
                // are kept sorted by pixel position.
                case "add":
                    #region add peak
                    // check existing
                    foreach (Peak p in frame.Peaks)
                    {
                        if (p.PixelPosition == XPosition)
                            return;
                    }

                    Peak newPeak = new Peak();
                    newPeak.PixelPosition = XPosition;
                    // A pixel beyond the end of the calibration array adds nothing, though the
                    // list is still sorted.
                    if (newPeak.PixelPosition < calibFormula.Length)
                    {
                        newPeak.Position = calibFormula[newPeak.PixelPosition];
                        // The peak's value is read from the cursor's row in the current frame.
                        newPeak.Value = doc.Frames[(int)docControl.CursorPosition.Z].GetValueAt(newPeak.PixelPosition, (int)docControl.CursorPosition.Y, double.NaN);
                        frame.Peaks.Add(newPeak);
                    }

                    // sort the peaks
                    frame.Peaks.Sort(ComparePeaksByPixelPosition);

                    break;
                #endregion

                // Removes the peak nearest the cursor. With a single peak it clears it wherever
                // the cursor is.
                case "remove":
                    #region remove peak
                    if (frame.Peaks.Count == 0)
                        return;

                    if (frame.Peaks.Count == 1)
                    {
                        frame.Peaks.Clear();
                        return;
                    }

                    // Sorting first ensures that index 0 and the last index are the outermost
                    // peaks for the checks below.
                    frame.Peaks.Sort(ComparePeaksByPixelPosition);

                    // remove first or last
                    if (XPosition < frame.Peaks[0].PixelPosition)
                        frame.Peaks.RemoveAt(0);
                    else if (XPosition > frame.Peaks[frame.Peaks.Count - 1].PixelPosition)
                        frame.Peaks.RemoveAt(frame.Peaks.Count - 1);
                    else
                    {
                        // between any of the regions of interest
                        for (int i = 0; i < frame.Peaks.Count - 1; i++)
                        {
                            // A peak exactly at the cursor is removed. Otherwise, for a cursor
                            // between two neighbouring peaks, the nearer one is removed.
                            if (XPosition == frame.Peaks[i].PixelPosition)
                                frame.Peaks.RemoveAt(i);
                            else if (XPosition > frame.Peaks[i].PixelPosition && XPosition <= frame.Peaks[i + 1].PixelPosition)
                            {
                                // Example: with peaks at 10 and 20, a cursor at 14 gives 4 < 6 and
                                // removes 10. A cursor at 15 gives 5 < 5, which is false, so the
                                // tie removes 20.
                                if (Math.Abs(XPosition - frame.Peaks[i].PixelPosition) < Math.Abs(XPosition - frame.Peaks[i + 1].PixelPosition))
                                    frame.Peaks.RemoveAt(i);
                                else
                                    frame.Peaks.RemoveAt(i + 1);
                            }
                        }
                    }
                    break;
                #endregion

                // Clears the document-level peak list and every frame's peak list, then refreshes
                // the control.
                case "removeAll":
                    #region remove all peaks
                    CheckActiveDocument();
                    if (ActiveDocumentControl != null && ActiveDocumentControl.Document != null)
                    {
                        Document.Document docu = ActiveDocumentControl.Document;
                        docu.Peaks.Clear();
                        foreach (Document.Frame frame2 in docu.Frames)
                            frame2.Peaks.Clear();
                        ActiveDocumentControl.Update(false);
                    }

                    break;
                #endregion
            }

            // Runs after any case that did not return early. The graph view is switched to show
            // peaks and its data is redrawn.
            if (dControl.CurrentView is ViewGraph)
            {
                ((ViewGraph)dControl.CurrentView).ShowPeaks = true;
                ((ViewGraph)dControl.CurrentView).UpdateData();
            }


        }

        /// <summary>
        /// Loads the stored peak-search settings into the popup fields when the popup opens. The
        /// smoothing radius is cast to int for its field.
        /// </summary>
        private void ctrlEditPeaksSettings_PopupOpened(object sender, RoutedEventArgs e)
        {
            ctrlPeakSearchSettingsMaxPeaks.Value = Settings.PeakSearch.maxPeaks;
            ctrlPeakSearchSettingsManual.IsChecked = Settings.PeakSearch.ManualMode;
            ctrlPeakSearchSettingsThreshold.Value = Settings.PeakSearch.Threshold;
            ctrlPeakSearchSettingsUseSmoothing.IsChecked = Settings.PeakSearch.useSmoothing;
            ctrlPeakSearchSettingsSmoothingRadius.Value = (int)Settings.PeakSearch.SmoothingRadius;
            ctrlPeakSearchSettingsSmoothingIterations.Value = Settings.PeakSearch.SmoothingIterations;
        }
        /// <summary>
        /// Writes every field back to the peak-search settings when the popup closes. Each nullable
        /// value must be set at that point.
        /// </summary>
        private void ctrlEditPeaksSettings_PopupClosed(object sender, RoutedEventArgs e)
        {
            Settings.PeakSearch.maxPeaks = ctrlPeakSearchSettingsMaxPeaks.Value.Value;
            Settings.PeakSearch.ManualMode = ctrlPeakSearchSettingsManual.IsChecked.Value;
            Settings.PeakSearch.Threshold = ctrlPeakSearchSettingsThreshold.Value.Value;
            Settings.PeakSearch.useSmoothing = ctrlPeakSearchSettingsUseSmoothing.IsChecked.Value;
            Settings.PeakSearch.SmoothingRadius = ctrlPeakSearchSettingsSmoothingRadius.Value.Value;
            Settings.PeakSearch.SmoothingIterations = ctrlPeakSearchSettingsSmoothingIterations.Value.Value;
        }

        /// <summary>
        /// Pressing Return in the threshold field stores the threshold and re-runs the peak search
        /// at once, without waiting for the popup to close.
        /// </summary>
        private void ctrlPeakSearchSettingsThreshold_OnKeyReturn(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Settings.PeakSearch.Threshold = ctrlPeakSearchSettingsThreshold.Value.Value;
                SearchPeaks();
            }
        }



        #endregion



    }
}
