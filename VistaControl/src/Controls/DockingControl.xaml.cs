/*
 * Hosts a docking site and keeps the application's main window in step with it. When a docking
 * window is activated, deactivated, closing or closed, the main window's active document, active
 * control and shared panels are updated. Helpers open a control in a floating or document
 * ContentWindow. For floating windows, the starting size comes from plug-in initial sizes, the
 * measured desired size or the control's minimum size, with defaults of 300 by 200. The docking
 * layout is saved to and loaded from layout.xml under the library's settings path, and any failure
 * is ignored.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Controls;
using PeldaRa.Controls.Acquisition;
using PeldaRa.Controls.Docking;
using PeldaRa.Controls.Document;
using PeldaRa.Library;
using Control = System.Windows.Controls.Control;

namespace PeldaRa.Controls
{
    /// <summary>
    /// Interaction logic for DockingControl.xaml
    /// </summary>
    public partial class DockingControl : UserControl
    {

        public DockingControl()
        {
            // dockSite is created by InitializeComponent, so this call must come before any of the
            // dockSite settings and event subscriptions below.
            InitializeComponent();

            // Double-clicking a floating (rafting) window maximizes it.
            dockSite.AreRaftingWindowsMaximizedOnDoubleClick = true;

            dockSite.Focusable = false;
            dockSite.WindowActivated += OnDockSiteWindowActivated;
            dockSite.WindowClosed += OnDockSiteWindowClosed;
            dockSite.WindowClosing += OnDockSiteWindowClosing;
            dockSite.WindowContextMenu += OnDockSiteWindowContextMenu;
            dockSite.WindowDeactivated += OnDockSiteWindowDeactivated;
            dockSite.WindowDragged += OnDockSiteWindowDragged;
            dockSite.WindowDragging += OnDockSiteWindowDragging;
            dockSite.WindowOpened += OnDockSiteWindowOpened;
            dockSite.WindowOpening += OnDockSiteWindowOpening;
            dockSite.WindowStateChanged += OnDockSiteWindowStateChanged;

            Loaded += OnLoaded;
        }

        #region public properties
        public ActiproSoftware.Windows.Controls.Docking.DockingWindow ActiveWindow
        {
            get { return dockSite.ActiveWindow; }
        }

        /// <summary>
        /// Reads the global main window on every access. The handlers below need it to be set
        /// before any docking window event fires.
        /// </summary>
        public PeldaRa.MainWindow mainWindow
        {
            get { return PeldaRa.Global.mainWindow; }
        }

        /// <summary>
        /// Builds a new array on each call, and it is empty when no document window can be
        /// converted.
        /// </summary>
        public ContentWindow[] DocumentWindows
        {
            get
            {
                List<ContentWindow> windows = new List<ContentWindow>();

                foreach (ActiproSoftware.Windows.Controls.Docking.DocumentWindow win in dockSite.DocumentWindows)
                {
                    // The cast goes through object. A document window that is not a ContentWindow
                    // throws InvalidCastException, which is swallowed, so that window is left out
                    // of the result.
                    try
                    { windows.Add((ContentWindow)(object)win); }
                    catch
                    { }
                }

                return windows.ToArray();
            }
        }

        public ToolWindow[] ToolWindows
        {
            get
            {
                List<ToolWindow> windows = new List<ToolWindow>();

                foreach (object win in dockSite.ToolWindows)
                {
                    // Entries that are not a ToolWindow give null and are skipped.
                    ToolWindow toolWindow = win as ToolWindow;
                    if (toolWindow != null)
                        windows.Add(toolWindow);
                }

                return windows.ToArray();
            }
        }
        #endregion

        #region Open Content in Docking Window
        /// <summary>
        /// A plug-in is sized from InitialWidth and InitialHeight, and any other control from
        /// MinWidth and MinHeight. A missing dimension defaults to 300 wide or 200 high. For
        /// example, a plug-in with InitialWidth 450 and InitialHeight 0 opens at 450 by 200.
        /// </summary>
        public ContentWindow OpenControlInFloatingWindow(string title, Control control)
        {
            if (control is PeldaRa.Library.PlugInSystem.PlugInBase)
            {
                PeldaRa.Library.PlugInSystem.PlugInBase plugIn = control as PeldaRa.Library.PlugInSystem.PlugInBase;

                // && binds tighter than ||, so an explicit size is used when either dimension is
                // positive and finite. If neither is, the window opens at the docking site's own
                // default size.
                if (plugIn.InitialWidth > 0 && !(double.IsInfinity(plugIn.InitialWidth))
                    || plugIn.InitialHeight > 0 && !(double.IsInfinity(plugIn.InitialHeight)))
                {
                    double width = plugIn.InitialWidth;
                    if (width == 0 || double.IsInfinity(width)) width = 300;

                    double height = plugIn.InitialHeight;
                    if (height == 0 || double.IsInfinity(height)) height = 200;
                    return ContentWindow.OpenControlFloating(dockSite, title, control, new Size(width, height));
                }
                else
                    return ContentWindow.OpenControlFloating(dockSite, title, control);
            }
            else
            {
                if (control.MinWidth > 0 && !(double.IsInfinity(control.MinWidth))
                    || control.MinHeight > 0 && !(double.IsInfinity(control.MinHeight)))
                {
                    double width = control.MinWidth;
                    if (width == 0 || double.IsInfinity(width)) width = 300;

                    double height = control.MinHeight;
                    if (height == 0 || double.IsInfinity(height)) height = 200;
                    return ContentWindow.OpenControlFloating(dockSite, title, control, new Size(width, height));
                }
                else
                    return ContentWindow.OpenControlFloating(dockSite, title, control);
            }
        }

        /// <summary>
        /// A call with only a title and a control resolves to the overload above, because that
        /// overload needs no default arguments. This overload is reached only when a position or
        /// size is passed.
        /// </summary>
        public ContentWindow OpenControlInFloatingWindow(string title, Control control, Point? position = null, Size? size = null)
        {
            if (control is PeldaRa.Library.PlugInSystem.PlugInBase)
            {
                PeldaRa.Library.PlugInSystem.PlugInBase plugIn = control as PeldaRa.Library.PlugInSystem.PlugInBase;

                // Measuring with unbounded space gives the plug-in's natural size in DesiredSize.
                plugIn.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

                // These checks fill InitialWidth and InitialHeight on the plug-in itself, and only
                // when they are zero. A later call therefore reuses the stored values. For
                // example, a desired size of 400 by 300 becomes 408 by 316.
                if (plugIn.InitialWidth == 0 && plugIn.DesiredSize.Width > 0)
                    plugIn.InitialWidth = plugIn.DesiredSize.Width + 8; // 8 for window border width

                if (plugIn.InitialHeight == 0 && plugIn.DesiredSize.Height > 0)
                    plugIn.InitialHeight = plugIn.DesiredSize.Height + 16; // 16 for window title bar height

                if (plugIn.InitialWidth > 0 && !(double.IsInfinity(plugIn.InitialWidth))
                    || plugIn.InitialHeight > 0 && !(double.IsInfinity(plugIn.InitialHeight)))
                {
                    double width = plugIn.InitialWidth;
                    // An infinite or zero initial size falls back to the measured size here, not
                    // to 300 by 200.
                    if (width == 0 || double.IsInfinity(width))
                        width = plugIn.DesiredSize.Width;

                    double height = plugIn.InitialHeight;
                    if (height == 0 || double.IsInfinity(height))
                        height = plugIn.DesiredSize.Height;

                    // When a size is derived from the plug-in, the caller's size argument is
                    // ignored. The position is passed on in both plug-in branches.
                    return ContentWindow.OpenControlFloating(dockSite, title, control, new Size(width, height), position);
                }
                else
                    return ContentWindow.OpenControlFloating(dockSite, title, control, size, position);
            }
            else
            {
                // Non-plug-in controls are sized from their minimum size first, as in the
                // two-argument overload, then from the caller's size. The position argument is not
                // passed on for these controls.
                if (control.MinWidth > 0 && !(double.IsInfinity(control.MinWidth))
                    || control.MinHeight > 0 && !(double.IsInfinity(control.MinHeight)))
                {
                    double width = control.MinWidth;

                    if (width == 0 || double.IsInfinity(width))
                        width = 300;

                    double height = control.MinHeight;

                    if (height == 0 || double.IsInfinity(height))
                        height = 200;

                    return ContentWindow.OpenControlFloating(dockSite, title, control, new Size(width, height));
                }
                else if (size.HasValue)
                    return ContentWindow.OpenControlFloating(dockSite, title, control, size);
                else
                    return ContentWindow.OpenControlFloating(dockSite, title, control);
            }

        }

        /// <summary>
        /// Opens the control docked as a document tab rather than floating.
        /// </summary>
        public ContentWindow OpenControlAsDocument(string title, Control control)
        {
            return ContentWindow.OpenControlAsDocument(dockSite, title, control);
        }
        #endregion


        #region Other Methods
        /// <summary>
        /// The file name is appended straight to SettingsPath, so that path is expected to end with
        /// a separator. A missing or unreadable file leaves the layout from XAML in place.
        /// </summary>
        public void LoadLayout()
        {
            try
            {
                ActiproSoftware.Windows.Controls.Docking.Serialization.DockSiteLayoutSerializer serializer =
                    new ActiproSoftware.Windows.Controls.Docking.Serialization.DockSiteLayoutSerializer();
                serializer.LoadFromFile(PeldaRa.Library.Global.SettingsPath + "layout.xml", dockSite);
            }
            catch { }
        }

        /// <summary>
        /// Writes to the same file that LoadLayout reads. Any exception is swallowed, so a failed
        /// save just leaves the layout unsaved.
        /// </summary>
        public void SaveLayout()
        {
            try
            {
                ActiproSoftware.Windows.Controls.Docking.Serialization.DockSiteLayoutSerializer serializer =
                    new ActiproSoftware.Windows.Controls.Docking.Serialization.DockSiteLayoutSerializer();
                serializer.SaveToFile(PeldaRa.Library.Global.SettingsPath + "layout.xml", dockSite);
            }
            catch { }
        }

        /// <summary>
        /// Set when a plain ContentWindow is activated. It is cleared when any ContentWindow
        /// closes, not only the window it refers to.
        /// </summary>
        public ActiproSoftware.Windows.Controls.Docking.DockingWindow LastActiveContentWindow = null;

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        #region DockHandlers

        /// <summary>
        /// The type checks run in order, so a window that matches an earlier branch never reaches a
        /// later one. The plug-in button refresh at the end runs on every activation, tool windows
        /// included.
        /// </summary>
        void OnDockSiteWindowActivated(object sender, ActiproSoftware.Windows.Controls.Docking.DockingWindowEventArgs e)
        {
            if (e.Window is DocumentWindow)
            {
                DocumentWindow win = (DocumentWindow)e.Window;

                // The update runs only when the control changes, so reactivating the same document
                // does not repeat Activated or ActiveDocumentChanged. The window is told it is
                // active before the main window is notified of the change.
                if (mainWindow.ActiveDocumentControl != win.DocumentControl)
                {
                    mainWindow.ActiveDocument = win.DocumentControl.Document;
                    mainWindow.ActiveDocumentControl = win.DocumentControl;
                    win.Activated();
                    mainWindow.ActiveDocumentChanged();
                }
            }
            else if (e.Window is AcquisitionWindow)
            {
                AcquisitionWindow win = (AcquisitionWindow)e.Window;
                // Unlike document windows, a change of acquisition window does not call
                // ActiveDocumentChanged.
                if (mainWindow.ActiveDocumentControl != win.AcquisitionControl)
                {
                    mainWindow.ActiveDocument = win.AcquisitionControl.Document;
                    mainWindow.ActiveDocumentControl = win.AcquisitionControl;
                    win.Activated();
                }
                // The closing handler empties the settings panel. This check calls Activated again
                // when the panel is empty, even for the same acquisition control, so the panel is
                // filled again. On a change of control, Activated can run twice.
                if (win != null && DocSettingsScrollViewer.Content == null)
                {
                    win.Activated();
                }
            }
            else if (e.Window is ContentWindow)
            {
                ContentWindow win = (ContentWindow)e.Window;
                LastActiveContentWindow = win;
            }

            mainWindow.UpdateRegisteredPlugInButtons();
        }

        void OnDockSiteWindowDeactivated(object sender, ActiproSoftware.Windows.Controls.Docking.DockingWindowEventArgs e)
        {
            // Only windows that are ContentWindow are told of deactivation.
            if (e.Window is ContentWindow)
            {
                ContentWindow win = (ContentWindow)e.Window;
                win.Deactivated();
            }
        }

        void OnDockSiteWindowClosed(object sender, ActiproSoftware.Windows.Controls.Docking.DockingWindowEventArgs e)
        {
            if (e.Window is ContentWindow)
                LastActiveContentWindow = null;

            // Runs for every closed window, whatever its type.
            mainWindow.ActiveDocumentChanged();
        }

        void OnDockSiteWindowClosing(object sender, ActiproSoftware.Windows.Controls.Docking.DockingWindowEventArgs e)
        {
            // These analysis view controls are disabled for any closing window, tool windows
            // included, before the type-specific clean-up below.
            mainWindow.ctrlAnalysisViewsTime.IsEnabled = false;
            mainWindow.ctrlAnalysisViewsStage.IsEnabled = false;
            mainWindow.ctrlAnalysisViewsTemperature.IsEnabled = false;
            mainWindow.ctrlAnalysisViewsAngle.IsEnabled = false;
            mainWindow.ctrlAnalysisViewsCustom.IsEnabled = false;
            mainWindow.ctrlAnalysisViewsCrossSection.IsEnabled = false;

            // Closing a document or acquisition window clears the main window's active window and
            // document, and empties the info, settings and properties panels.
            if ((e.Window is DocumentWindow || e.Window is AcquisitionWindow))
            {
                mainWindow.ActiveWindow = null;
                mainWindow.ActiveDocument = null;
                DocInfo.Content = null;
                DocSettingsScrollViewer.Content = null;
                DocPropertiesScrollViewer.Content = null;
            }
            else if (e.Window is ContentWindow)
            {
                ContentWindow win = (ContentWindow)e.Window;

                // Setting win.Content to null removes the hosted control from the closing window,
                // so it no longer has this window as its parent. The settings panel title is also
                // reset to its default text.
                mainWindow.ToolsWindowContent = null;
                DocSettingsScrollViewer.Content = null;
                DocSettings.Title = "Settings";
                win.Content = null;
                mainWindow.ActiveWindow = null;
                mainWindow.ActiveDocument = null;
            }
        }

        /// <summary>
        /// The context menu, drag, open, opening and state-change events are subscribed in the
        /// constructor but take no action here.
        /// </summary>
        private void OnDockSiteWindowContextMenu(object sender, ActiproSoftware.Windows.Controls.Docking.DockingWindowContextMenuEventArgs e)
        {

        }

        private void OnDockSiteWindowDragged(object sender, RoutedEventArgs e)
        {

        }

        private void OnDockSiteWindowDragging(object sender, RoutedEventArgs e)
        {

        }

        private void OnDockSiteWindowOpened(object sender, ActiproSoftware.Windows.Controls.Docking.DockingWindowEventArgs e)
        {
        }

        private void OnDockSiteWindowOpening(object sender, ActiproSoftware.Windows.Controls.Docking.DockingWindowEventArgs e)
        {

        }

        private void OnDockSiteWindowStateChanged(object sender, ActiproSoftware.Windows.Controls.Docking.DockingWindowStateChangedEventArgs e)
        {

        }
        #endregion

        #region Output Tool Methods



        private void DocOutputOnClear(object sender, RoutedEventArgs e)
		{
			// Removes every entry from the output tree view.
			ctrlTreeViewOutput.Items.Clear();
		}

		#endregion

	}
}
