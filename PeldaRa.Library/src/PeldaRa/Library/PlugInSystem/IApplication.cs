using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using ActiproSoftware.Windows.Controls.Docking;
using PeldaRa.Document;
using PeldaRa.Hardware;
using PeldaRa.Hardware.Setup;
using PeldaRa.Library.Math;

namespace PeldaRa.Library.PlugInSystem
{
    using Document = PeldaRa.Document.Document;

    /// <summary>
    /// Root contract that plug-ins use to reach the host's documents, settings, UI, acquisition and
    /// hardware.
    /// </summary>
    public interface IApplication
    {
        event RoutedEventHandler OnThemeChanged;

        event RoutedEventHandler OnApplicationInitialized;

        event RoutedEventHandler OnApplicationClosing;

        /// <summary>
        /// Document information for current or new application session.
        /// </summary>
        IApplicationDocument Document { get; }

        /// <summary>
        /// Application version information and application settings.
        /// </summary>
        IApplicationSettings ApplicationSettings { get; }

        /// <summary>
        /// User interface elements and settings.
        /// </summary>
        IApplicationUserInterface UserInterface { get; }

        /// <summary>
        /// Postprocessing for current or new application session.
        /// </summary>
        IApplicationPostProcessing PostProcessing { get; }

        /// <summary>
        /// Data Acquisiition for current or new application session.
        /// </summary>
        IApplicationAcquisition Acquisition { get; }

        /// <summary>
        /// Status of the root application. True if created, otherwise false.
        /// </summary>
        bool Created { get; }

        /// <summary>
        /// Application is currently busy (e.g. acquiring data or processing data and cannot accept user's external input).
        /// </summary>
        bool IsBusy { get; set; }

        /// <summary>
        /// Current text information about application status.
        /// </summary>
        string BusyText { get; set; }

        /// <summary>
        /// Special mode for spectrometer devices. Spectrometer has two entrance ports.
        /// </summary>
        bool IsDoubleMode { get; set; }

        /// <summary>
        /// Demo mode without real detector and hardware connection
        /// </summary>
        bool IsDemoMode { get; set; }

        /// <summary>
        /// Set all views to black levels.
        /// </summary>
        void SetScreensBlack();


        /// <summary>
        /// Check for minimum user level for the current active user (login user check)
        /// </summary>
        /// <param name="minLevel">Minimum required user level to pass the check</param>
        /// <returns>True if current user level is greater than minLevel, otherwise false</returns>
        bool CheckUserLevel(UserLevels minLevel, bool showWindow=true);

        /// <summary>
        /// Get current active user level.
        /// </summary>
        UserLevels UserLevel { get; }


        /// <summary>
        /// IsKeyAvailableWithoutCameraCheck is the same key check with the camera check left out.
        /// </summary>
        bool IsKeyAvailable { get; }

        bool IsKeyAvailableWithoutCameraCheck { get; }
        
        /// <summary>
        /// The int and eKeyFeature overloads take the same feature numbers; eKeyFeature starts at
        /// 1.
        /// </summary>
        bool IsFeatureAvailable(int featureNum);
        bool IsFeatureAvailable(eKeyFeature featureNum);
        /// <summary>
        /// Returns defaultString when the resource for tagName cannot be used.
        /// </summary>
        string GetResourceString(string tagName, string defaultString);

        /// <summary>
        /// Dispatch events for the entire application.
        /// Used, when continuing the current plugin while loading other plugins or opening files.
        /// </summary>
        void DoEvents(bool checkOSVersion = false);

        /// <summary>
        /// Root object to access hardware and devices.
        /// </summary>
        PeldaRa.Hardware.Hardware Hardware { get; }

        /// <summary>
        /// Root object to access setupfile.
        /// </summary>
        SetupFile SetupFile { get; }
}

/// <summary>
/// Access to the single acquisition docking window.
/// </summary>
public interface IApplicationAcquisition
    {
        void ActivateAcquisitionWindow();

        bool IsAcquisitionWindowActive { get; }

        bool IsAcquisitionWindowVisible { get; }

        /// <summary>
        /// Create the acquisition window as a new window.
        /// </summary>
        /// <param name="checkIfWindowIsOpenBefore">If true checks if acquisition window is open. Do not create a new window (old window only gets activated) only if not open before.</param>
        /// <param name="activateWindow">Activates the newly created window.</param>
        /// <returns>Newly created re-used window</returns>
        DockingWindow OpenAcquisitionWindow(bool checkIfWindowIsOpenBefore = true, bool activateWindow = true);
    }

    /// <summary>
    /// Open documents, file I/O and undo for the session. ActiveDocument and ActiveDocumentControl
    /// are settable.
    /// </summary>
    public interface IApplicationDocument
    {
        List<DocumentFile> OpenDocumentFiles { get; }
        
        Document ActiveDocument { get; set; }

        /// <summary>
        /// Current document interface of application. 
        /// </summary>
        IDocumentControl ActiveDocumentControl { get; set; }

        /// <summary>
        /// Opens a file using a browser dialog.
        /// </summary>
        /// <returns>Opened spectra file.</returns>
        DocumentFile OpenFile(bool addToOpenDocuments = true);

        /// <summary>
        /// Open a document from hard drive.
        /// </summary>
        /// <param name="filename">Filename with path.</param>
        DocumentFile OpenFile(string filename, bool addToOpenDocuments = true, bool openInWindow = true);

        /// <summary>
        /// Open an existing document file obtained by a program (e.g. from hardware).
        /// </summary>
        DocumentFile OpenFile(DocumentFile docFile, bool addToOpenDocuments = true);

        /// <summary>
        /// Obtain all opened documents' filenames.
        /// </summary>
        string[] OpenFilesFilenamesOnly();

        /// <summary>
        /// Opens files using a browser dialog.
        /// </summary>
        /// <returns>Opened spectra files.</returns>
        List<DocumentFile> OpenFiles(bool addToOpenDocuments = true);

        /// <summary>
        /// Create a document file with a new empty document.
        /// </summary>
        /// <param name="xDim">Length of x dimension</param>
        /// <param name="yDim">Length of y dimension</param>
        /// <param name="zDim">Length of z dimension</param>
        Document CreateNewDocument(int xDim, int yDim, int zDim);

        /// <summary>
        /// Opens a new window with an empty document.
        /// </summary>
        void CreateNewDocument(Document doc);

        /// <summary>
        /// Save as a given filename.
        /// </summary>
        bool SaveFile(DocumentFile docFile, string filename);

        /// <summary>
        /// Open a save file dialog for saving a file.
        /// </summary>
        bool SaveFileAs(DocumentFile docFile, bool addToOpenDocuments = true);

        /// <summary>
        /// Open a save file dialog for saving a file.
        /// </summary>
        bool SaveFileAs(Document document, bool addToOpenDocuments = true);

        /// <summary>
        /// Set redo point.
        /// </summary>
        void SetUndo(Document document);

        /// <summary>
        /// Check if the current document in memory is supported by the application, e.g. for maximum number of vectors.
        /// </summary>
        bool CheckActiveDocument();

        /// <summary>
        /// When matchExactly is false, the filename is matched loosely rather than as an exact
        /// string.
        /// </summary>
        DocumentFile SearchDocumentFileByFilename(string filename, bool matchExactly = true);

        /// <summary>
        /// A blank title is the default; the host decides the caption in that case.
        /// </summary>
        void OpenDocumentWindow(Document document, string title = "");
    }

    /// <summary>
    /// Properties of the application.
    /// </summary>
    public interface IApplicationSettings
    {
        /// <summary>
        /// Persisted application settings; setters are expected to store the new value.
        /// </summary>
        Settings Settings { get; set; }
        Unit DefaultUnit { get; set; }

        string DefaultCameraDriverName { get; set; }
        string DefaultCameraName { get; set; }
        
        string DefaultDeviceSettingsFile { get; set; }
        string DefaultPlugIn { get; set; }
        string DefaultFileType { get; set; }

        bool LaserPowerCalculationIsEnabled { get; set; }

        bool AcquisitionSpectrometerSpecialMode { get; set; }
        bool AcquisitionImagingButtonIsEnabled { get; set; }

        /// <summary>
        /// Remoting enabled or disabled.
        /// </summary>
        bool RemotingIsEnabled { get; set; }

        /// <summary>
        /// Name of the remoting communication port.
        /// </summary>
        string RemotingCommunicationName { get; set; }

        /// <summary>
        /// Port number of communication port.
        /// </summary>
        int RemotingCommunicationPort { get; set; }

        /// <summary>
        /// Remoting enabled or disabled.
        /// </summary>
        bool RemotingIPIsEnabled { get; set; }

        /// <summary>
        /// Port number of communication port.
        /// </summary>
        int RemotingIPCommunicationPort { get; set; }
    }

    /// <summary>
    /// Post-processing setups; CurrentSetup is one entry of PostprocessingSetups.
    /// </summary>
    public interface IApplicationPostProcessing
    {
        /// <summary>
        /// Current active postprocessing setup object.
        /// </summary>
        PostprocessingSetup CurrentSetup { get; set; }

        /// <summary>
        /// Collection of postprocessing setup objects.
        /// </summary>
        PostprocessingSetups PostprocessingSetups { get; }
    }

    /// <summary>
    /// Host UI surface: dockable tool windows, status bar, message output and toolbar integration.
    /// </summary>
    public interface IApplicationUserInterface
    {
        #region Events

        /// <summary>
        /// Raised when a different document becomes active.
        /// </summary>
        event RoutedEventHandler OnActiveDocumentChanged;

        #endregion

        /// <summary>
        /// All currently open windows.
        /// </summary>
        List<System.Windows.Window> OpenWindows { get; }

        /// <summary>
        /// Tools window instance.
        /// </summary>
        object ToolsWindow { get; }

        /// <summary>
        /// Raise window in front of all others and set focus.
        /// </summary>
        void ActivateToolsWindow();

        /// <summary>
        /// Tools window's current title
        /// </summary>
        string ToolsWindowHeader { get; set; }

        /// <summary>
        /// Tools window's content UI element.
        /// </summary>
        object ToolsWindowContent { get; set; }

        /// <summary>
        /// Information window instance.
        /// </summary>
        object InfoWindow { get; }

        /// <summary>
        /// Raise window in front of all others and set focus.
        /// </summary>
        void ActivateInfoWindow();

        /// <summary>
        /// Info window's current title
        /// </summary>
        string InfoWindowHeader { get; set; }

        /// <summary>
        /// Info window's content UI element.
        /// </summary>
        object InfoWindowContent { get; set; }

        /// <summary>
        /// Settings window instance.
        /// </summary>
        object SettingsWindow { get; }

        /// <summary>
        /// Raise window in front of all others and set focus.
        /// </summary>
        void ActivateSettingsWindow();

        /// <summary>
        /// Settings window's current title
        /// </summary>
        string SettingsWindowHeader { get; set; }

        /// <summary>
        /// Settings window's content UI element.
        /// </summary>
        object SettingsWindowContent { get; set; }

        /// <summary>
        /// Properties window instance.
        /// </summary>
        object PropertiesWindow { get; }

        /// <summary>
        /// Raise window in front of all others and set focus.
        /// </summary>
        void ActivatePropertiesWindow();

        /// <summary>
        /// Properties window's current title
        /// </summary>
        string PropertiesWindowHeader { get; set; }

        /// <summary>
        /// properties window's content UI element.
        /// </summary>
        object PropertiesWindowContent { get; set; }

        /// <summary>
        /// Ouput control window
        /// </summary>
        object OutputWindow { get; }

        /// <summary>
        /// Status text bar on main application
        /// </summary>
        TextBlock StatusText { get; }

        /// <summary>
        /// Status progressbar on main application
        /// </summary>
        ProgressBar StatusProgressBar { get; }

        /// <summary>
        /// Status cancel button on status bar on main application
        /// </summary>
        Button StatusCancelButton { get; }

        /// <summary>
        /// Activate status bar (visibility).
        /// </summary>
        /// <param name="minValue">Min Value for Progressbar</param>
        /// <param name="maxValue">Max Value for Progressbar</param>
        /// <param name="ShowCancelButton">True, if cancel button shall be visible</param>
        void ActivateStatusBar(string text = "", double minValue = 0, double maxValue = 1, bool ShowCancelButton = false);

        /// <summary>
        /// Deactivate status bar (visibility).
        /// </summary>
        void DeactivateStatusBar();

        /// <summary>
        /// Create a document window with the given title without any contents.
        /// </summary>
        /// <param name="title">Title of the window.</param>
        IDocumentControl CreateEmptyDocumentWindow(string title);

        /// <summary>
        ///  Current document control. Only works if there is ONE open document control.
        /// </summary>
        IDocumentControl GetActiveDocumentWindow();

        /// <summary>
        /// Try's to find an open document, update its contents and re-render.
        /// </summary>
        /// <param name="docFile">DocumentFile object</param>
        void UpdateDocumentFile(DocumentFile docFile);

        /// <summary>
        /// Get the screen position (x, y) of a UIElement
        /// </summary>
        Point GetScreenPosition(UIElement element);

        /// <summary>
        /// Write to the message window
        /// </summary>
        /// <param name="TimeStamp">if true time stamp should be prepended to the text</param>
        void DebugWrite(string Message, bool TimeStamp = true);

        /// <summary>
        /// >Write line to the message window
        /// </summary>
        /// <param name="TimeStamp">if true time stamp should be prepended to the text</param>
        void DebugWriteLine(string Message, bool TimeStamp = true);

        /// <summary>
        /// Returns false when a plug-in with this name cannot be started.
        /// </summary>
        bool StartPlugIn(string name);
        bool OpenControlInFloatingWindow(string title, Control control, Point? position = null, Size? size = null);
        /// <summary>
        /// Passing NaN for width or height leaves that size to the window.
        /// </summary>
        bool OpenControlInWindow(string title, Control control, bool ShowAsDialog = true, double initialWidth=double.NaN, double initialHeight=double.NaN);
        bool OpenControlAsDocument(string title, Control control);
        
        void OpenDocumentWindow(Document document, string title = "");
        void AddDocument(Document document, string title = "");

        /// <summary>
        /// The overloads differ only in icon, image or URL source, and in optional description,
        /// module and link.
        /// </summary>
        void AddMessage(string Message);
        void AddMessage(string Message, string Description, string Module);
        void AddMessage(System.Drawing.Icon icon, string Message);
        void AddMessage(System.Drawing.Icon icon, string Message, string Description, string Module);
        void AddMessage(System.Drawing.Icon icon, string Message, string Description, string Module, string url);
        void AddMessage(Image image, string Message, string Description, string Module);
        void AddMessage(Image image, string Message, string Description, string Module, string url);
        void AddMessage(string ImageURL, string Message, string Description=null, string Module=null);
        /// <summary>
        /// Error message variant; Description and Module are required here.
        /// </summary>
        void AddErrorMessage(string Message, string Description, string Module);

        /// <summary>
        /// Update the plugin controls (on toolbar) and add fixed/free plugins.
        /// </summary>
        void UpdatePluginControls();

        /// <summary>
        /// Returns false when the control cannot be added to the given tab, group and panel.
        /// </summary>
        bool AddControlToApplicationToolBar(UIElement CustomControl, PlugInTab Tab, string GroupName, string PanelName);

        void RemoveGroupFromApplicationToolBar(PlugInTab Tab, string GroupName);

        /// <summary>
        /// ClickMethod runs on each button click; the image is looked up by file name.
        /// </summary>
        bool AddButtonToApplicationToolBar(string Label, string ImageFilename, PlugInTab Tab, string GroupName, string PanelName, Action ClickMethod);
    }

    /// <summary>
    /// A view bound to a Document; after changing the document, call Update to re-render.
    /// </summary>
    public interface IDocumentControl
    {
        /// <summary>
        /// Current document associated with visualization view.
        /// </summary>
        Document Document { get; set; }

        /// <summary>
        /// Current cursor position in document/view.
        /// </summary>
        Point3D CursorPosition { get; set; }

        /// <summary>
        /// Rectangular area selected with mouse.
        /// </summary>
        Selection SelectedRectangle { get; set; }

        /// <summary>
        /// Update and re-render the view.
        /// </summary>
        /// <param name="ClearChildDocuments">Clear existing child documents. Should be true if plugin generates new child documents.</param>
        void Update(bool ClearChildDocuments = false);

        /// <summary>
        /// Set the current cursorposition using an x, y and z value. x and y are the positions in pixel. 
        /// Z is identical to the spectral row position within a spectra document. Null values are not changed.
        /// </summary>
        void SetCursorPosition(Point3D newPosition);

        /// <summary>
        /// Arguments left null keep their current coordinate, so one axis can be moved alone.
        /// </summary>
        void SetCursorPosition(int? x = null, int? y = null, int? z = null);

        /// <summary>
        /// Reset zoom to 100%
        /// </summary>
        void ResetZoom();
    }

    /// <summary>
    /// Toolbar tabs; None is the default value.
    /// </summary>
    public enum PlugInTab
    { 
        None,
        Acquisition,
        Postprocessing, 
        Analysis, 
        Setup, 
        Tools,
        View,
        Help
    }

    /// <summary>
    /// Plug-in category; the Driver* members are hardware driver plug-ins, not toolbar entries.
    /// </summary>
    public enum PlugInType
    {
        Default,
        Acquisition,
        Postprocessing,
        PostprocessingOnline,
        Tools,
        Setup,
        Help,
        Analysis,
        View,
        FileImport,
        FileExport,
        DriverSpectrometer,
        DriverDetector,
        DriverMotorizedStage,
        DriverSinglePointDetector,
        ComboBoxSelection,
        Init
    }

    /// <summary>
    /// How a post-processing step relates to child documents it creates.
    /// </summary>
    public enum PostprocessingBehavior
    {
        None,
        HasChildren,
        IsChild,
    }

    /// <summary>
    /// Ordered privilege levels; comparisons use the numeric values, so the order must be kept.
    /// </summary>
    public enum UserLevels
    {
        None = 0,
        User = 1,
        System = 2,
        Admin = 3, 
        SuperAdmin = 4,
        Installer = 5,
        Developer = 6
    }

    /// <summary>
    /// Feature numbers match the int overload of IsFeatureAvailable, so the values must not change.
    /// </summary>
    public enum eKeyFeature
    {
        Application = 1,
        StageControl = 2,
        Cryostat = 3,
        Polarization = 4,
        AFM = 5,
        PvCamNet = 6
    }

    /// <summary>
    /// Exceptions that implement this carry an AdviceText for the user.
    /// </summary>
    public interface IApplicationException
    {
        string AdviceText { get; }
    }
}
