/*
 * Holds the main window's state and its start steps: read settings, read hardware and search
 * plug-ins, open the detector drivers, restore the layout, show the window, start the default
 * plug-in, and open the remote control servers. Opening the cameras works on the detector drivers
 * that the plug-in search registered. Closing notifies listeners, stops both remote servers,
 * stores window state and layout, closes the open windows and the open detector drivers, and then
 * shuts the application down. The file also routes application menu commands and Undo/Redo to the
 * active document, and finds or creates the acquisition windows in the docking site.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.DocumentManagement;
using ActiproSoftware.Windows.Themes;
using PeldaRa.Controls.Acquisition;
using PeldaRa.Document;
using PeldaRa.Library.PlugInSystem;
using Button = ActiproSoftware.Windows.Controls.Ribbon.Controls.Button;

namespace PeldaRa
{
    /// <summary>
    /// The main window's state, its start (called in this order by the SplashWindow), its end, and
    /// the acquisition windows.
    /// </summary>
    public partial class MainWindow
    {
        #region Variables
        /// <summary>
        /// The splash window that started this window; null until it is set.
        /// </summary>
        internal SplashWindow splashWindow = null;
        internal Navigator navigator = new Navigator();
        internal RecentDocumentManager recentDocManager = new RecentDocumentManager();
        internal List<Button> RegisteredPlugInsUIButtons = new List<Button>();

        private UserLevels userLevel;
        private UserLevels oldLevel;
        private Document.Document activeDocument = null;
        private string busyText = "";
        private int busyCounter = 0;
        private Thread busyThread = null;
        private WindowBusy busyWindow = null;
        private bool isDemoMode = false;
        private List<Windows.WindowBlack> windowsBlack = new List<Windows.WindowBlack>();
        private List<Window> openWindows = new List<Window>();
        private Controls.General.Windows.InfoWindow infoWindow = null;
        private WindowPostprocessingSetup windowPostprocessingSetup = null;
        private Windows.PositionViewSelect wndPositionViewSelect = null;
        private bool noRemoveClick = false;
        private Point _mouseStartPoint;
        private bool _processDragDrop = false;
        /// <summary>
        /// Null while the server is disabled or failed to open; OnClosing closes it only when set.
        /// </summary>
        private Remoting remoting = null;
        /// <summary>
        /// Null while TCP/IP remoting is disabled or StartServer failed; OnClosing stops it only
        /// when set.
        /// </summary>
        private RemotingIP remotingIP = null;

        /// <summary>
        /// The docking window last made active by the application.
        /// </summary>
        public DockingWindow ActiveWindow { get; set; }
        #endregion

        /// <summary>
        /// The constructor publishes this window in both global references, so that code reaching
        /// it through them works only after construction.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            PeldaRa.Library.Global.application = this;
            Global.mainWindow = this;

            // the navigator is the content of the tools window
            ToolsWindowContent = null;
            // Selection changes in the navigator and changes of the user mode are handled from
            // construction on.
            navigator.SelectedDocumentChanged += navigator_SelectedDocumentChanged;
            Library.Global.UserModeChanged += Global_UserModeChanged;
        }

        #region Startup
        public void StartupReadSettings()
        {
            Library.Global.SendTextToSplashWindow("Read settings");
            // Library.Global.Init runs before the theme is read from the settings, and UpdateUI
            // comes last so the ribbon shows the mode chosen here.
            Library.Global.Init();
            ThemeManager.CurrentTheme = Global.Settings.General.Theme;
            SetTheme(ThemeManager.CurrentTheme);
            // Only switches to beginner; when beginner is not the default, the current mode stays
            // as it is.
            if (Library.Global.UseBeginnerModeAsDefault)
                Library.Global.CurrentUserMode = Library.UserMode.Beginner;
            UpdateUI();
        }

        /// <summary>
        /// Reads the hardware and setups of the active configuration, then searches the plug-ins:
        /// they put their cryostat controllers into that hardware and their detector drivers find
        /// its detectors. The registered spectrometer drivers are then initialized.
        /// </summary>
        public void StartupSearchPlugins()
        {
            Library.Global.SendTextToSplashWindow("Read hardware");
            PeldaRa.Hardware.Hardware.ReadHardware();
            PeldaRa.Hardware.Hardware.ReadSetups();

            Library.Global.SendTextToSplashWindow("Search plug-ins");
            SearchForPlugIns();
            PeldaRa.Hardware.Hardware.InitializeSpectrometerDrivers();
        }

        /// <summary>
        /// Searches the PowerBoards and opens the detector drivers, then adds the hardware buttons.
        /// </summary>
        public void StartupOpenCameras()
        {
            Hardware.Init();

            Library.Global.SendTextToSplashWindow("Open cameras");
            foreach (var driver in PlugIns.PlugInsRegisteredDriversDetector)
            {
                try
                {
                    // IsOpen takes the result of Open; a driver that throws keeps its former
                    // IsOpen value, its error is reported, and the loop goes on with the next
                    // driver.
                    driver.IsOpen = driver.Open();
                }
                catch (Exception ex)
                {
                    AddErrorMessage("Opening the driver failed", ex.Message, driver.DriverName);
                }
            }
            // The hardware plug-ins are set up only after every detector driver has been tried.
            SetupHardwarePlugIns();
        }

        /// <summary>
        /// The saved position is used only when it lies on the screen, as the splash window does.
        /// </summary>
        public void RestoreLayout()
        {
            Point position = Global.Settings.UserInterface.WindowPosition;
            // Only the upper bound is checked: with a saved X of 2500 on a virtual screen 1920
            // wide, Left becomes 0, while 300 is kept.
            Left = position.X < SystemParameters.VirtualScreenWidth ? position.X : 0;
            Top = position.Y < SystemParameters.VirtualScreenHeight ? position.Y : 0;
            Width = Global.Settings.UserInterface.WindowSize.Width;
            Height = Global.Settings.UserInterface.WindowSize.Height;
            // The docking layout is loaded after position and size are set.
            docking.LoadLayout();
        }

        public void ShowMainWindow()
        {
            // The saved state, for example Maximized, is applied only here, after the layout is
            // restored.
            WindowState = Global.Settings.UserInterface.WindowState;
            Activate();
        }

        public void StartupStartPlugin()
        {
            // An empty name and the text "None" both mean that no plug-in starts.
            if (!String.IsNullOrEmpty(DefaultPlugIn) && DefaultPlugIn != "None")
                StartPlugIn(DefaultPlugIn);
        }

        /// <summary>
        /// Last step of the start: the remote control servers open when their settings enable
        /// them, on this thread, so that the WCF calls run on the user interface's thread.
        /// </summary>
        public void DoApplicationInitialized()
        {
            // A failed open leaves remoting null, so OnClosing does not try to close it, and the
            // start goes on.
            if (RemotingIsEnabled)
            {
                try
                {
                    remoting = new Remoting();
                    remoting.Open(RemotingCommunicationName, RemotingCommunicationPort);
                }
                catch (Exception ex)
                {
                    remoting = null;
                    AddErrorMessage("Remoting could not be started", ex.Message, "Remoting");
                }
            }
            if (RemotingIPIsEnabled)
            {
                remotingIP = new RemotingIP();
                // StartServer reports failure by returning false; the error message names the
                // port.
                if (!remotingIP.StartServer(RemotingIPCommunicationPort))
                {
                    remotingIP = null;
                    AddErrorMessage("TCP/IP remoting could not be started", "Port " + RemotingIPCommunicationPort, "RemotingIP");
                }
            }

            // Listeners learn of the finished start only after both servers have been tried.
            OnApplicationInitialized?.Invoke(this, null);
        }
        #endregion

        #region Closing
        protected override void OnClosing(CancelEventArgs e)
        {
            // base.OnClosing runs first so that a handler can cancel; on cancel nothing is stopped
            // or saved and the window stays open.
            base.OnClosing(e);
            if (e.Cancel)
                return;

            // Listeners are told while the remote servers are still running and the drivers still
            // open.
            OnApplicationClosing?.Invoke(this, null);

            if (remoting != null)
                remoting.Close();
            if (remotingIP != null)
                remotingIP.StopServer();

            // A minimized window is stored as Normal so the next start does not open minimized;
            // Maximized is stored as it is.
            Global.Settings.UserInterface.WindowState = WindowState == WindowState.Minimized ? WindowState.Normal : WindowState;
            // Position and size are stored only in the Normal state, so closing a maximized window
            // keeps the bounds saved before.
            if (WindowState == WindowState.Normal)
            {
                Global.Settings.UserInterface.WindowPosition = new Point(Left, Top);
                Global.Settings.UserInterface.WindowSize = new Size(Width, Height);
            }
            Global.Settings.Save(Global.Settings);
            docking.SaveLayout();

            // Open windows are closed before the detector drivers they may use.
            CloseAllOpenWindows();
            foreach (var driver in PlugIns.PlugInsRegisteredDriversDetector)
            {
                try
                {
                    // Only drivers that opened are closed, and their exceptions are dropped so
                    // every driver is still reached.
                    if (driver.IsOpen)
                        driver.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Shutdown ends the application when this window closes, whatever other windows are
            // still open.
            Application.Current.Shutdown();
        }
        #endregion

        /// <summary>
        /// Shows the settings in the ribbon: the imaging button, the beginner/expert switch and the
        /// double mode.
        /// </summary>
        public void UpdateUI()
        {
            btnAcquisitionImaging.Visibility = AcquisitionImagingButtonIsEnabled ? Visibility.Visible : Visibility.Collapsed;
            btnBeginnerExpert.Visibility = Library.Global.UseBeginnerExpertMode ? Visibility.Visible : Visibility.Collapsed;
            // The second argument is passed as false; the state is true exactly in expert mode.
            btnBeginnerExpert.SetState(Library.Global.CurrentUserMode == Library.UserMode.Expert, false);
            IsDoubleMode = IsDoubleMode;
        }

        /// <summary>
        /// Saves the file of the active report or document under its name; where no export plug-in
        /// writes that name, the save dialog asks for one.
        /// </summary>
        public void Save()
        {
            // An active report window wins over the active document, so saving from a report
            // writes the report's document.
            ReportWindow report = docking.ActiveWindow as ReportWindow;
            CheckActiveDocument();
            Document.Document doc = report != null ? report.Document : ActiveDocument;
            if (doc == null || doc.DocFile == null)
                return;

            // When SaveFile reports failure the file goes through the save-as dialog instead; only
            // a successful save clears SaveAsNew.
            if (SaveFile(doc.DocFile, doc.DocFile.Filename))
                doc.DocFile.SaveAsNew = false;
            else
                SaveFileAs(doc.DocFile, false);
        }

        #region Application menu
        private void OnAppMenuFile(object sender, RoutedEventArgs e)
        {
            CheckActiveDocument();
            DocumentFile docFile = ActiveDocument == null ? null : ActiveDocument.DocFile;

            // The button's Tag selects the command; a Tag with no case does nothing.
            switch ((string)((Button)sender).Tag)
            {
                case "open":
                    OpenFiles();
                    break;
                case "save":
                    Save();
                    break;
                case "saveAs":
                    // Save as and export need a document file; without one the command is ignored.
                    if (docFile != null)
                        SaveFileAs(docFile, false);
                    break;
                case "export":
                    if (docFile != null)
                        ExportFileAs(docFile);
                    break;
            }
        }

        private void OnAppMenuUndo(object sender, RoutedEventArgs e)
        {
            CheckActiveDocument();
            if (ActiveDocumentControl == null || ActiveDocumentControl.Document == null)
                return;
            // The Undo button stays enabled while Undo reports more to undo, and Redo is enabled
            // because an undone step can be redone.
            btnAppMenuUndo.IsEnabled = ActiveDocumentControl.Document.Undo();
            btnAppMenuRedo.IsEnabled = true;
            ActiveDocumentControl.Update(false);
        }

        private void OnAppMenuRedo(object sender, RoutedEventArgs e)
        {
            CheckActiveDocument();
            if (ActiveDocumentControl == null || ActiveDocumentControl.Document == null)
                return;
            // Mirrors the undo handler: Redo's result enables the Redo button and Undo is enabled
            // again.
            btnAppMenuRedo.IsEnabled = ActiveDocumentControl.Document.Redo();
            btnAppMenuUndo.IsEnabled = true;
            ActiveDocumentControl.Update(false);
        }

        private void OnPostprocessingSetup(object sender, RoutedEventArgs e)
        {
            OpenWindowPostprocessing(CurrentSetup);
        }
        #endregion

        #region IApplicationAcquisition
        public DockingWindow OpenAcquisitionWindow(bool checkIfWindowIsOpenBefore = true, bool activateWindow = true)
        {
            // With checkIfWindowIsOpenBefore false a new acquisition window is created even when
            // one exists; a new window is activated per activateWindow.
            AcquisitionWindow window = checkIfWindowIsOpenBefore ? docking.DocumentWindows.OfType<AcquisitionWindow>().FirstOrDefault() : null;
            if (window == null)
            {
                window = new AcquisitionWindow(docking.dockSite);
                window.Activate(activateWindow);
            }
            else if (activateWindow)
                window.Activate();
            return window;
        }

        public DockingWindow OpenAcquisitionImagingWindow()
        {
            // Only one imaging window is kept: an existing one is reused, and either way it is
            // activated.
            AcquisitionImagingWindow window = docking.DocumentWindows.OfType<AcquisitionImagingWindow>().FirstOrDefault();
            if (window == null)
                window = new AcquisitionImagingWindow(docking.dockSite);
            window.Activate();
            return window;
        }

        public void ActivateAcquisitionWindow()
        {
            AcquisitionWindow window = docking.DocumentWindows.OfType<AcquisitionWindow>().FirstOrDefault();
            if (window != null)
                window.Activate();
        }

        public bool IsAcquisitionWindowActive
        {
            // True only when the docking site's active window is an acquisition window.
            get { return docking.ActiveWindow is AcquisitionWindow; }
        }

        public bool IsAcquisitionWindowVisible
        {
            // True when any acquisition window is among the document windows, active or not.
            get { return docking.DocumentWindows.OfType<AcquisitionWindow>().Any(); }
        }
        #endregion
    }
}
