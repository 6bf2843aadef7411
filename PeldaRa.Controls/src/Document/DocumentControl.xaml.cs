/*
 * Hosts a chart control and shows one or more documents through an exchangeable view (graph,
 * image, XZ image, 3D) chosen by display mode, with the first entry of the document list acting as
 * the primary document. When the control loads, it creates the chart through the dispatcher,
 * subscribes to theme changes and picks a display mode from the document type. The display-mode
 * selector's SelectionChanged handler then clears the old view and chart series, builds the new
 * ViewBase and wires it back to this control. A shared cursor (column X, row Y, frame Z) is moved
 * by keys, frame buttons, a playback timer and the frame slider, and is shown one-based in the
 * status bar. The properties and info panels are handed to the application's user interface on
 * activation and refreshed whenever the document changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using LightningChartLib.WPF.Charting;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using System.IO;
using System.Windows.Media.Imaging;
using PeldaRa.Controls.Document.Views;
using PeldaRa.Library.Math;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Library.Tools;
using System.Windows.Documents;
using System.Windows.Controls.Primitives;
using ActiproSoftware.Windows.Controls;
using PeldaRa.Controls.General;
using PeldaRa.Document;
using PeldaRa.Library;
using PeldaRa.Library.General;
using ViewBase = PeldaRa.Controls.Document.Views.ViewBase;
using TextBlock = System.Windows.Controls.TextBlock;
using Button = System.Windows.Controls.Button;

namespace PeldaRa.Controls.Document
{
    /// <summary>
    /// Interaktionslogik für DocumentControl.xaml
    /// </summary>
    public partial class DocumentControl : UserControl, IDocumentControl
    {

        #region variables
        #region control embedding
        /// <summary>
        /// Properties panel created once in the constructor, placed into the application's
        /// properties window by Activated and refreshed by DocumentChanged and SetDocument.
        /// </summary>
        Properties PropertiesControl = null;
        /// <summary>
        /// Info panel that is given a back reference to this control before each Update, so it can
        /// read the cursor and view state of the control it belongs to.
        /// </summary>
        DocumentInfo DocumentInfoControl = null;
        #endregion

        #region LightningChart variables
        /// <summary>
        /// The chart placed in gridMain. It is null until the deferred CreateGraph call in Loaded
        /// runs, and null again after RemoveGraph (Unloaded) or Dispose, so every user must check
        /// it.
        /// </summary>
        private LightningChart m_chart;
        /// <summary>
        /// Set to true by the chart's BeforeRendering handler and to false by AfterRendering, so it
        /// reads true only while a render pass is running.
        /// </summary>
        public bool IsRendering = false; //indicates if rendering is in progress
        #endregion

        #region ContextMenu variables
        /// <summary>
        /// Right-button-down position relative to this control, compared with the release position
        /// in gridMain_MouseRightButtonUp.
        /// </summary>
        private System.Windows.Point ContextMenuMousePosition;
        /// <summary>
        /// Distance the pointer travelled between right-button down and up. A short click opens the
        /// context menu and a longer drag does not.
        /// </summary>
        private System.Windows.Vector ContextMenuMouseVector;
        #endregion

        /// <summary>
        /// Active view for the selected display mode, replaced on each selection change. Many
        /// methods return early or skip work while it is null.
        /// </summary>
        private ViewBase currentView;
        /// <summary>
        /// Frame playback timer. A new instance is created on every "start" click, and "stop" and
        /// the tick handler stop it.
        /// </summary>
        private DispatcherTimer dispatcherTimer;
        /// <summary>
        /// When false, both Update overloads skip currentView.UpdateData, so data changes are not
        /// pushed to the view.
        /// </summary>
        public bool DisplayEnabled = true;
        /// <summary>
        /// Cached legend visibility. It is refreshed from the view on each get and is the value
        /// returned when no view exists.
        /// </summary>
        private bool isLegendBoxVisible = true;

        /// <summary>
        /// Cursor as zero-based data indices: X is the column, Y is the row and Z is the frame.
        /// Point3D is a struct, so this field is changed in place by the SetCursorPosition
        /// overloads and the Next/Previous methods.
        /// </summary>
        internal Point3D cursorPosition = new Point3D();

        /// <summary>
        /// Last value assigned through the Document setter or SetDocument. The Document property
        /// instead returns documents[0], so code that changes only the list (Documents setter,
        /// drop, ClearChildDocuments) can leave the two apart.
        /// </summary>
        private PeldaRa.Document.Document document = null;
        /// <summary>
        /// Primary document at index 0, with dropped documents appended after it. Documents are
        /// compared by reference.
        /// </summary>
        private List<PeldaRa.Document.Document> documents = new List<PeldaRa.Document.Document>();

        /// <summary>
        /// is used in image view. can be used to export the selected data range
        /// </summary>
        public BitmapSource DocumentImage = null;
        /// <summary>
        /// Backing field for SelectedRectangle, exposed read/write without any checks.
        /// </summary>
        internal PeldaRa.Library.PlugInSystem.Selection selectedRectangle = new PeldaRa.Library.PlugInSystem.Selection();

        /// <summary>
        /// Modes offered to the selector. The constructor fills it with the six defaults, and
        /// Loaded falls back to its first entry when no document is set.
        /// </summary>
        private List<DisplayMode> displayModes = new List<DisplayMode>();

        /// <summary>
        /// Use this to prevent changing of the properties and info control. Is used for the cleanroom assembly to use a different approach.
        /// </summary>
        public bool UseDocumentChanged = true;
        /// <summary>
        /// When false, OnPreviewKeyDown returns before either the view or the cursor keys see the
        /// key.
        /// </summary>
        private bool canHandleKeyEvents = true;

        #endregion variables

        #region constructor
        public DocumentControl()
        {
            InitializeComponent();

            // The two target controls start collapsed. Nothing in this class makes them visible
            // again.
            ctrlTargetX.Visibility = Visibility.Collapsed;
            ctrlTargetY.Visibility = Visibility.Collapsed;

            //DesignerProperties.GetIsInDesignMode gets true if executed from visual studio
            //important, all functions called from here become visible in visual studio designer!

            if (DesignerProperties.GetIsInDesignMode(this)) //best place to execute design optimized code
                return;
            // The designer returns above, so it never reaches the global application objects used
            // below. The default mode order puts Graph first, which makes it the fallback that
            // Loaded selects when there is no document.
            displayModes.Clear();
            displayModes.Add(DisplayMode.Graph);
            displayModes.Add(DisplayMode.ImageXY);
            displayModes.Add(DisplayMode.ImageXZ);
            displayModes.Add(DisplayMode.Image3DXY);
            displayModes.Add(DisplayMode.Image3DXZ);
            displayModes.Add(DisplayMode.XYZ3D);

            // This handler is what actually builds a view. Until a mode is selected, currentView
            // stays null.
            displayModeSelection.SelectionChanged += displayModeSelection_SelectionChanged;

            // The chart is created in Loaded and disposed in Unloaded, so its lifetime follows the
            // control's presence in the visual tree rather than the constructor.
            Loaded += DocumentControl_Loaded;
            Unloaded += DocumentControl_Unloaded;

            SizeChanged += DocumentControl_SizeChanged;

            // Both panels live as long as the control and are reused across document changes
            // instead of being recreated.
            PropertiesControl = new Properties();
            DocumentInfoControl = new DocumentInfo();
            // The info window is pointed at this control's panel right away, before Activated is
            // ever called.
            Application.UserInterface.InfoWindowContent = DocumentInfoControl;
            DocumentInfoControl.DocumentControl = this;
            // Kept hidden until UpdateDocumentStatus finds a frame that carries a stage position.
            stackStagePos.Visibility = Visibility.Collapsed;
        }
        #endregion
        #region Scaling stuff

        void DocumentControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this)) //best place to execute design optimized code
                return;
            // Any exception from reading the current view's chart or the grid sizes during a
            // resize is written to the log instead of propagating out of the event.
            try //workaround for setting the canvas size
            {
                if (currentView != null)
                {
                    LightningChart xyChart = currentView.ChartControl;
                    var margins = xyChart.ViewXY.GetMarginsRect(true);
                    double scaleX = xyChart.ActualWidth / gridMain.ActualWidth;
                    double scaleY = xyChart.ActualHeight / gridMain.ActualHeight;
                }
            }
            catch (Exception ex)
            {
                Logfile.AddString("DocumentControl(DocumentControl_SizeChanged): " + ex.Message);
            }
        }

        #endregion
        #region init methods
        /// <summary>
        /// Inits the graph from scratch. 
        /// </summary>
        private void CreateGraph()
        {
            // An existing chart is disposed and removed first, so calling CreateGraph again leaves
            // only one chart in gridMain.
            RemoveGraph();
            // When the application setting asks for the software renderer, the device type is
            // switched to bitmap rendering before the chart is added to the visual tree.
            m_chart = new LightningChart();
            //bugfix for bad resolution on some hardware
            if(Library.Global.application.ApplicationSettings.Settings.DocControlView.UseSoftwareRenderer) m_chart.ChartRenderOptions.DeviceType = RendererDeviceType.BitmapRendering;
            

            // On load the chart asks the current view to reapply its theme, so a view created
            // before the chart finished loading still gets its colors.
            m_chart.Loaded += M_chart_Loaded;
            
            m_chart.Title.Visible = false; //we will add our own
            // Drag and drop is accepted on the chart itself. The two handlers below accept only
            // navigator items that wrap a Document.
            m_chart.AllowDrop = true;
            m_chart.DragEnter += m_chart_DragEnter;
            m_chart.Drop += m_chart_Drop;
            // Rendering notifications only toggle IsRendering.
            m_chart.BeforeRendering += m_chart_BeforeRendering;
            m_chart.AfterRendering += m_chart_AfterRendering;

            // The preview double-click is forwarded as this control's MouseDoubleClick, with this
            // control as the sender.
            m_chart.PreviewMouseDoubleClick += m_chart_MouseDoubleClick;
            
            // The chart is added to the grid before ChartCreated is raised, so handlers can
            // already reach it through ChartControl.
            gridMain.Children.Add(m_chart); 
            DoChartCreated();
            m_chart.Initialized += M_chart_Initialized;
        }

        private void M_chart_Loaded(object sender, RoutedEventArgs e)
        {
            // CurrentView can be null here when the chart loads before any display mode has been
            // selected.
            if(CurrentView!=null)
            {
                CurrentView.UpdateTheme();
            }
        }

        void M_chart_Initialized(object sender, EventArgs e)
        {
            
            View_ViewInitializedEvent(sender);
        }

        private void m_chart_BeforeRendering(object sender, BeforeRenderingEventArgs e)
        {
            IsRendering = true;
        }
        private void m_chart_AfterRendering(object sender, AfterRenderingEventArgs e)
        {
            IsRendering = false;
        }

        private void m_chart_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The original mouse arguments are passed through, but the sender becomes this control
            // instead of the chart.
            if(MouseDoubleClick!=null) MouseDoubleClick(this, e); //throw events to chart window
        }

        /// <summary>
        /// Removes the chart from the grid container
        /// </summary>
        private void RemoveGraph()
        {
            // Clearing gridMain removes every child of the grid, not only the chart. Setting
            // m_chart to null is what tells Loaded and CreateGraph to build a new one.
            if (m_chart != null)
            {
                m_chart.Dispose();
                gridMain.Children.Clear();
                RemoveLogicalChild(m_chart);
                m_chart = null;
            }
        }
        #endregion
        #region methodes
        /// <summary>
        /// This sets up the LightningChart control and sets the light or dark theme.
        /// </summary>
        private void SetTheme()
        {
            // Before the chart exists there is nothing to theme. Theme changes are reapplied later
            // through application_OnThemeChanged.
            if (m_chart == null)
                return;
            // BeginUpdate and EndUpdate bracket the color change, so the chart applies it as one
            // update.
            m_chart.BeginUpdate();
            // Maps the theme manager's current theme name to a chart color theme. "MetroDark" and
            // "OfficeBlack" give Dark; "MetroLight" and "OfficeBlue" give Light; any other name
            // leaves the chart's theme unchanged.
            switch(ActiproSoftware.Windows.Themes.ThemeManager.CurrentTheme)
            {
                case "MetroDark":
                case "OfficeBlack":
                    m_chart.ColorTheme = ColorTheme.Dark;
                    break;
                case "MetroLight":
                    m_chart.ColorTheme = ColorTheme.Light;
                    break;
                case "OfficeBlue":
                    m_chart.ColorTheme = ColorTheme.Light;
                    break;
            }
            
            m_chart.EndUpdate();
        }

        /// <summary>
        /// Creates the view according the to displaymode. a graph will give a ViewGraph instance.
        /// </summary>
        /// <param name="mode">the displaymode</param>
        /// <returns></returns>
        private ViewBase CreateView(DisplayMode mode)
        {
            // Each of the six modes maps to its own view class. Any other value yields ViewNone,
            // so a mode change never leaves currentView null.
            switch (mode)
            {
                case DisplayMode.Graph: return new ViewGraph();
                case DisplayMode.ImageXY: return new ViewImage();
                case DisplayMode.ImageXZ: return new ViewImageXZ();
                case DisplayMode.Image3DXY: return new View3DXY();
                case DisplayMode.Image3DXZ: return new View3DXZ();
                case DisplayMode.XYZ3D: return new View3DXYZ();
            }
            return new ViewNone();
        }


        internal void UpdateFrameControls()
        {
            // Invoke runs the lambda on the UI dispatcher and waits for it, so callers on other
            // threads can use this method. The frame bar is shown only when the primary document
            // has more than one frame.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (!(Document != null && Document.Frames != null && Document.Frames.Count > 1))
                {
                    dockFrameControl.Visibility = Visibility.Collapsed;
                }
                else
                {
                    dockFrameControl.Visibility = Visibility.Visible;
                    // The slider range is 0 to frames minus one, matching the zero-based
                    // cursorPosition.Z. For example, 5 frames give Maximum 4.
                    ctrlFrameSlider.Maximum = Document.Frames.Count - 1;
                    ctrlFrameSlider.Value = cursorPosition.Z;
                }
                ctrlFrameSlider.ViewportSize = 1;
            }));


        }
        #endregion

        #region General

        public IApplication Application
        {
            get { return Global.application; }
        }
        /// <summary>
        /// Indicates or sets weather a selection element of the display modes is shown.
        /// </summary>
        public bool IsDisplayModeSelectionVisible 
        {
            // Only Visible counts as shown. Hidden and Collapsed both read as false.
            get { if (toolBarDisplayMode.Visibility == System.Windows.Visibility.Visible) return true; else return false; }
            set { if (value) toolBarDisplayMode.Visibility = System.Windows.Visibility.Visible; else toolBarDisplayMode.Visibility = System.Windows.Visibility.Collapsed; }
        }

        /// <summary>
        /// Sets or gets the visibility of the LegendBox in View and ViewImage
        /// </summary>
        public bool IsLegendBoxVisible
        {
            // Reading pulls the value back from the view, so a change made through the context
            // menu's legend item is reflected and cached here.
            get
            {
                if (currentView != null) isLegendBoxVisible = currentView.IsLegendBoxVisible;
                return isLegendBoxVisible;
            }
            set
            {
                // The value is cached even when no view exists yet. It is pushed only to the view
                // that is current at the moment of setting.
                isLegendBoxVisible = value;
                if (currentView != null) currentView.IsLegendBoxVisible = isLegendBoxVisible;
            }
        }
        /// <summary>
        /// Shows or hides the move entry of the context menu.
        /// </summary>
        public bool IsMoveButtonVisible
        {
            // Set-only. Loaded sets it to false every time the control loads, so a host that wants
            // the Move entry must set it after loading.
            set
            {
                if (value)
                {
                    menuItem_Move.Visibility = Visibility.Visible;
                    menuItem_Move_Separator.Visibility = Visibility.Visible;                    
                }
                else
                {
                    menuItem_Move.Visibility = Visibility.Collapsed;
                    menuItem_Move_Separator.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Gets the status bars progress bar
        /// </summary>
        public ProgressBar ProgressBar
        {
            get { return ctrlStatusBarProgressBar; }
        }

        /// <summary>
        /// Gets the status bars progress text
        /// </summary>
        public TextBlock ProgressText
        {
            get { return ctrlStatusBarProgressText; }
        }

        /// <summary>
        /// gets or sets the cursor position
        /// </summary>
        public Point3D CursorPosition
        {
            // Point3D is a struct, so the getter returns a copy. Changing X on the returned value
            // does not move the cursor; use SetCursorPosition instead.
            get { return cursorPosition; }
            set { cursorPosition = value; }
        }

        /// <summary>
        /// document from type Document
        /// </summary>
        public PeldaRa.Document.Document Document
        {
            // The primary document is the first list entry. The getter returns null when the list
            // is empty or has been set to null through Documents.
            get
            {
                if (documents == null || documents.Count == 0)
                    return null;
                return documents[0];
            }
            set
            {
                // Stays true unless both the old field value and the new document are non-null and
                // have equal x, y and z sizes. For example, 1024x1x1 replaced by 1024x1x1 skips
                // the view's DocumentChanged, while 512x1x1 triggers it.
                bool changedDataDim = true;
                if(document!=null && value!=null)
                {
                    if(document.xDim == value.xDim && document.yDim == value.yDim && document.zDim == value.zDim) changedDataDim = false;
                }

                document = value;

                // An existing entry is removed before the insert at index 0, so the document moves
                // to the front instead of appearing twice. For example, setting B on [A, B, C]
                // gives [B, A, C].
                if (documents.Exists(element => element == document))
                {
                    int i = documents.FindIndex(element => element == document);
                    if (i >= 0)
                        documents.RemoveAt(i);
                }
                // Assigning null inserts nothing and leaves the list unchanged, so the Document
                // getter keeps returning the previous first entry while the field is null.
                if (document != null)
                {
                    documents.Insert(0, document);
                }
                if (currentView != null && changedDataDim)
                {
                    currentView.DocumentChanged();
                }
                // DocumentChanged refreshes the panels and may switch the display mode.
                // UpdateDocumentStatus then posts a status-bar refresh for after the UI is idle.
                DocumentChanged();
                UpdateDocumentStatus();
            }
        }

        /// <summary>
        /// Unlike the Document setter, this replaces the whole list, dropping any child documents.
        /// It calls the view's DocumentChanged without the dimension check, so currentView must
        /// already exist. It also ignores UseDocumentChanged.
        /// </summary>
        public void SetDocument(PeldaRa.Document.Document document)
        {
            this.document = document;
            documents = new List<PeldaRa.Document.Document>();
            // A null argument leaves a list holding one null entry, so Document returns null and
            // the mode switch below is skipped.
            documents.Add(document);
            currentView.DocumentChanged();
            PropertiesControl.Update(Document);
            DocumentInfoControl.DocumentControl = this;
            DocumentInfoControl.Update(Document);

            if (Document != null)
            {
                // Spectra selects Graph and Image selects ImageXY. Any other document type keeps
                // the currently selected mode.
                if (Document.Type == DocType.Spectra)
                    DisplayMode = DisplayMode.Graph;
                else if (Document.Type == DocType.Image)
                    DisplayMode = DisplayMode.ImageXY;
                UpdateFrameControls();
            }
            UpdateDocumentStatus();
        }
        
        /// <summary>
        /// datas of the view: index/encoded treviewitem containing documents
        /// </summary>
        public List<PeldaRa.Document.Document> Documents
        {
            // Returns the live list, which the drop handler and ClearChildDocuments change in
            // place. Assigning a new list does not update the document field or notify anything.
            get { return documents; }
            set { documents = value; }
        }

        /// <summary>
        /// rowS of graph / x,y of image
        /// this is using the range calibration p(range)
        /// </summary>
        public PeldaRa.Library.PlugInSystem.Selection SelectedRectangle
        {
            get { return selectedRectangle;}
            set { selectedRectangle = value; }
        }

        /// <summary>
        /// possible displaymodes - set before setting Document -> 
        /// CreateView(mode) might visible modes in the GUI(display mode selection dropdown menu)
        /// </summary>
        public List<DisplayMode> DisplayModes
        {
            // Replacing the list discards the constructor's six defaults. Loaded reads the first
            // entry as its fallback mode.
            get { return displayModes; }
            set { displayModes = value; }
        }

        /// <summary>
        /// Get or set the current display mode
        /// </summary>
        public DisplayMode DisplayMode
        {
            // The display mode is held only by the selector control; this property reads and
            // writes its SelectedItem.
            get { return displayModeSelection.SelectedItem; ; }
            set { displayModeSelection.SelectedItem = value; }
        }
        #region GUI references

        public ToolBarTray ToolBarTray
        {
            get { return toolBarTray; }
        }

        public DockPanel StatusBar
        {
            get { return statusBar; }
        }

        #endregion
        
        /// <summary>
        /// The current instance of the view4graph, view4image or any other (nested class)
        /// </summary>
        public ViewBase CurrentView
        {
            get { return currentView; }
        }

        /// <summary>
        /// Provides direct access to the LightningChart.
        /// </summary>
        public LightningChart ChartControl
        {
            // Null before the deferred chart creation in Loaded has run, and after Unloaded or
            // Dispose.
            get { return m_chart; }
        }

        /// <summary>
        /// Indicates if the control can handle key events directly or other controls handle the input (like textboxes).
        /// </summary>
        public bool CanHandleKeyEvents 
        {
            get
            {
                return canHandleKeyEvents;
            }
            set
            {
                canHandleKeyEvents = value;
            }
        }

        /// <summary>
        /// called when switching to a new DocumentControl
        /// stuff like updating the properties window
        /// </summary>
        public virtual void Activated()
        {
            if (DesignerProperties.GetIsInDesignMode(this)) //best place to execute design optimized code
                return;
            // When the host disables UseDocumentChanged, activation leaves the properties and info
            // windows as they are.
            if(!UseDocumentChanged) return;
            // The panel's content is set before ActivatePropertiesWindow so the window shows this
            // control's properties when it comes forward.
            Application.UserInterface.PropertiesWindowContent = PropertiesControl;
            PropertiesControl.DocumentControl = this;
            Application.UserInterface.ActivatePropertiesWindow();
            Application.UserInterface.InfoWindowContent = DocumentInfoControl;
            DocumentInfoControl.DocumentControl = this;
        }

        /// <summary>
        /// called when this control is switched out of the DocumentView
        /// stuff like removing views with its button&menuitem lists
        /// </summary>
        public virtual void Deactivated()
        {
            // Only the view releases its resources here. The chart, document list and cursor stay
            // as they are.
            if (currentView != null) currentView.CleanUp();
        }
        
        /// <summary>
        /// disposes of this document every reachable papper
        /// </summary>
        public void Dispose()
        {
            if (DesignerProperties.GetIsInDesignMode(this)) //best place to execute design optimized code
                return;
            // CleanUp runs before the chart is disposed because it clears the chart's series and
            // annotations through m_chart.
            CleanUp();

            // The disposed chart is not removed from gridMain here, unlike in RemoveGraph.
            if (m_chart != null)
            {
                m_chart.Dispose();
                m_chart = null;
            }
        }

        /// <summary>
        /// removes all references/clears lists 
        /// resets everything to an "new document" state
        /// </summary>
        /// 
        public void CleanUp()
        {
            // The view's event handlers are detached before it cleans up. currentView itself is
            // kept, and callers such as the selection handler replace it afterwards.
            if (currentView != null)
            {
                currentView.ResetEvents();
                currentView.CleanUp();
            }

            //remove all toolbars with no tag
            List<ToolBar> toolBarsToRemove = new List<ToolBar>();
            // Toolbars that carry a Tag are kept and untagged ones are removed. They are collected
            // first because removing from ToolBars while enumerating it with foreach would throw.
            foreach (ToolBar toolBar in this.toolBarTray.ToolBars)
            {
                if (toolBar.Tag == null)
                    toolBarsToRemove.Add(toolBar);
            }
            foreach (ToolBar toolBar in toolBarsToRemove)
                this.toolBarTray.ToolBars.Remove(toolBar);

            //clear chart
            if (m_chart != null)
            {
                // Annotations, point-line series, intensity grids and 3D surface grids are emptied
                // so the next view starts with empty collections. Other series types on the chart
                // are left in place.
                m_chart.ViewXY.Annotations.Clear();
                m_chart.ViewXY.PointLineSeries.Clear();
                m_chart.ViewXY.IntensityGridSeries.Clear();
                m_chart.View3D.SurfaceGridSeries3D.Clear();
            }
        }
        #region event catch wrapper

        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);
        }
        #endregion
        #endregion

        /// <summary>
        /// Pans by forwarding the deltas to the current view. Without a view the call does nothing.
        /// </summary>
        public void PanView(double deltaX, double deltaY)
        {
            if (currentView == null)
                return;
            currentView.PanView(deltaX, deltaY);
        }

        ///<summary>
        ///is normally executed when a new file is loaded or a other new document is selected 
        ///</summary>
        public virtual void DocumentChanged()
        {
            // With UseDocumentChanged false, everything below is skipped, including the global
            // DocumentViewUpdate notification.
            if (!UseDocumentChanged)
                return;
            PropertiesControl.Update(Document);
            DocumentInfoControl.DocumentControl = this;
            DocumentInfoControl.Update(Document);

            if (Document != null)
            {
                if (Document.Type == DocType.Spectra)
                    DisplayMode = DisplayMode.Graph;
                else if (Document.Type == DocType.Image)
                    DisplayMode = DisplayMode.ImageXY;

                UpdateFrameControls();
                displayModeSelection.UpdateItems();
            }

            // The global update runs even when Document is null, after the panels have already
            // been refreshed.
            Global.DocumentViewUpdate(this);
        }

        /// <summary>
        /// Clears all loaded documents except the first/primary one.
        /// </summary>
        public void ClearChildDocuments()
        {
            // Keeps only index 0. For example, with 3 entries RemoveRange(1, 2) leaves one; with 0
            // or 1 entries nothing happens.
            if (Documents.Count > 1)
            {
                Documents.RemoveRange(1, Documents.Count - 1);
            }
        }
        /// <summary>
        /// The steps run in order: clamp the cursor, refresh the selector synchronously on the UI
        /// thread, optionally drop child documents, update the frame controls, then push data to
        /// the view. Clamping first means the view reads valid indices. For example, X 300 with
        /// xDim 256 becomes 255 before UpdateData.
        /// </summary>
        public void Update(bool ClearChildDocuments = false)
        {
            CheckAndUpdateCursorPosition();
            // The selector refresh has its own try/catch, so a failure there is logged and does
            // not stop the data update below.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    displayModeSelection.UpdateItems();
                }
                catch (Exception ex)
                {
                    Logfile.AddString("DocumentControl[Update(bool ClearChildDocuments = false)->displayModeSelection.UpdateItems()]" + ex.Message);
                }
            }));
            try
            {
                // Inside this method the parameter hides the ClearChildDocuments method, so the
                // removal is written out inline instead of calling it.
                if (ClearChildDocuments && Documents.Count > 1)
                {
                    Documents.RemoveRange(1, Documents.Count - 1);
                }
                UpdateFrameControls();
                if (currentView != null && DisplayEnabled)
                    currentView.UpdateData();
            }
            catch (Exception ex)
            {
                Logfile.AddString("DocumentControl[Update(bool ClearChildDocuments = false)->#2]" + ex.Message);
            }
        }

        /// <summary>
        /// The mode switch is posted at ApplicationIdle and runs only after this method returns.
        /// The UpdateData call below therefore goes to the view that was current before the switch.
        /// This overload neither clamps the cursor nor updates the frame controls.
        /// </summary>
        public void Update(DisplayMode displayMode, bool ClearChildDocuments = false)
        {
            if (ClearChildDocuments && Documents.Count > 1)
            {
                Documents.RemoveRange(1, Documents.Count - 1);
            }
            System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, (Action)(() =>
            {
                displayModeSelection.UpdateItems();
                // The mode is assigned only when it differs from the current selection.
                if (DisplayMode != displayMode)
                    DisplayMode = displayMode;
            }));

            if (currentView != null && DisplayEnabled)
                currentView.UpdateData();

        }

        /// <summary>
        /// Updates the calibrations and calls the update() method afterwards.
        /// </summary>
        /// <param name="setup"></param>
        /// <param name="calibration"></param>
        public void UpdateCalibration(PeldaRa.Hardware.Setup.Setup setup, CalibrationBase calibration)
        {
            // A null calibration does nothing, not even an Update. Otherwise setup and
            // setup.Detector are passed on, so setup must be non-null, and Update then clamps the
            // cursor and refreshes the view.
            if (calibration != null)
            {
                calibration.CreateCalibration(setup, setup.Detector, Document);
                Update();
            }
        }

        public void UpdateDocumentStatus()
        {
            try
            {
                // The refresh is posted at ApplicationIdle, so the status bar updates after
                // pending UI work. The outer catch covers only posting the work, not the lambda's
                // own execution.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, (Action)(() =>
                {
                    // Reads the document field rather than Documents[0], and does nothing while
                    // there is no view.
                    if (document != null && currentView != null)
                    {
                        // Dimensions are shown joined by "x", for example "1024x1x1".
                        statusTextDim.Text = document.xDim + "x" + document.yDim + "x" + document.zDim;
                        // Positions are shown one-based. For example, cursor (0, 0, 2) is
                        // displayed as "1,1,3".
                        statusPosPixel.Text = string.Format("{0},{1},{2}", CursorPosition.X + 1, CursorPosition.Y + 1, CursorPosition.Z + 1);

                        //assuming to have a selected frame in the document control....
                        double val = currentView.GetDataValue((int) CursorPosition.X, (int) CursorPosition.Y, (int) CursorPosition.Z);
                        // Values below 1e-3 (including zero and negatives) or above 1e7 use
                        // exponential format, and the rest use five decimals. For example, 0
                        // becomes "0.000000E+000" and 1234.5 becomes "1234.50000".
                        if (val < 1e-3 || val > 1e+7) statusValue.Text = val.ToString("E");
                        else statusValue.Text = val.ToString("#0.00000");

                        //assume to have a corresponding calibration (if not show x/y)
                        //catch overview exceptions
                        try
                        {
                            int xPos = (int)CursorPosition.X;
                            // The x calibration turns the column index into an axis value in
                            // display units. A null result shows "error", and an exception leaves
                            // the previous text in place.
                            double? axisPos = document.xCalibration.GetValueAtPositionInDisplayUnit(xPos);
                            if (axisPos != null) statusPosValue.Text = axisPos.Value.ToString("#0.000");
                            else statusPosValue.Text = "error";
                        }
                        catch
                        {

                        }
                        //assuming a 2d document
                        try
                        {
                            int yPos = (int)CursorPosition.Y;
                            // The length check allows yPos equal to the length, which throws and
                            // is caught by the empty handler.
                            if (document.yCalibration.ValueArray != null && document.yCalibration.ValueArray.Length >= yPos)
                            {
                                // The y axis value comes straight from the calibration's value
                                // array by row index. It is appended after a comma, so a 2D
                                // document reads as "x, y".
                                double? axisPos = document.yCalibration.ValueArray[yPos];
                                if (axisPos != null) statusPosValue.Text += ", " + axisPos.Value.ToString("#0.000");
                            }
                        }
                        catch
                        {

                        }

                        #region get Stageposition
                        try
                        {
                            // The frame index is the truncated cursor Z. A frame without a stage
                            // position, or an index out of range, leaves the panel and its last
                            // text as they were.
                            int frame = (int) CursorPosition.Z;                            
                            if (document.Frames[frame].ValuePosition.HasValue)
                            {
                                Point3D pos = document.Frames[frame].ValuePosition.Value;
                                stackStagePos.Visibility = Visibility.Visible;
                                statusStagePos.Text = string.Format("{0:#0.000};{1:#0.000};{2:#0.000}", pos.X, pos.Y, pos.Z);
                            }
                        }
                        catch
                        {
                        }
                        
                        #endregion
                        // The info panel is refreshed only from inside this posted lambda, after
                        // the status texts above have been set.
                        UpdateDocumentInfo();
                    }
                }));
            }
            catch
            {
                
            }
        }

        public void UpdateDocumentInfo()
        {
            // The current view decides whether the info panel follows the cursor. currentView must
            // be non-null here because it is read without a check.
            if (currentView.UpdateDocumentInfo)
            {
                DocumentInfoControl.DocumentControl = this;
                DocumentInfoControl.Update(Document);
            }
        }

        /// <summary>
        /// set the visual cursor to a new position
        /// </summary>
        /// <param name="newPosition"></param>

        public void SetCursorPosition(Point3D newPosition)
        {
            // Only stores the position. It triggers no clamping, no view redraw and no
            // CursorPositionChanged event.
            CursorPosition = newPosition;
        }

        /// <summary>
        /// Set the visual cursor to a new position. Null values won't be changed.
        /// </summary>
        /// <param name="x">x position (use strukture1)</param>
        /// <param name="y">y position (use strukture1)</param>
        /// <param name="z">frame/z-position</param>
        public void SetCursorPosition(int? x=null, int? y=null, int? z=null)
        {
            // A null argument leaves its coordinate unchanged. For example, SetCursorPosition(z:
            // 3) moves only the frame. Values are not limited here; CheckAndUpdateCursorPosition
            // does that.
            if (x.HasValue) cursorPosition.X = x.Value;
            if (y.HasValue) cursorPosition.Y = y.Value;
            if (z.HasValue) cursorPosition.Z = z.Value;
        }

        /// <summary>
        /// Limits the cursor position to the document dimensions without rendering the views.
        /// </summary>
        public void CheckAndUpdateCursorPosition()
        {
            if (document == null)
                return;
            // The bounds are 0 and the dimension minus one, matching zero-based indices. For
            // example, with zDim 10, Z is limited against 0 and 9.
            cursorPosition.X = Functions.limit(cursorPosition.X, 0, document.xDim - 1);
            cursorPosition.Y = Functions.limit(cursorPosition.Y, 0, document.yDim - 1);
            cursorPosition.Z = Functions.limit(cursorPosition.Z, 0, document.zDim - 1);
        }
        
        public void ResetZoom()
        {
            if(currentView!=null) currentView.ResetZoom();
        }

        /// <summary>
        /// Conversion of string to DisplayMode - obsolet
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static DisplayMode GetDisplayModeFromDocument(PeldaRa.Document.Document doc)
        {
            if(doc != null)
            {
                // The match ignores case, so "Graph" and "IMAGE" both match. "image3d" maps to
                // Image3DXY, and a null document or any other string gives Graph.
                switch (doc.ViewDisplayMode.ToLower())
                {
                    case "graph":
                        return DisplayMode.Graph;
                    case "image":
                        return DisplayMode.ImageXY;
                    case "image3d":
                        return DisplayMode.Image3DXY;
                }
            }
            return DisplayMode.Graph;
        }

        /// <summary>
        /// Keep in mind the return value can indicate true even if the data might invalid or irregular. data must have none-zero dimension.
        /// If this function might is false other functions might cause exceptions when using the display modes.
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        internal bool IsDisplayModePossible(DisplayMode mode)
        {
            // Only the XZ and XYZ 3D modes are checked; every other mode reports true even without
            // a document. For example, 512x1x20 allows ImageXZ but not XYZ3D, while 512x256x20
            // allows XYZ3D but not ImageXZ.
            switch (mode)
            {
                case DisplayMode.ImageXZ:
                case DisplayMode.Image3DXZ:
                    if (!(document != null && document.HasData && document.xDim > 1 && document.yDim == 1 && document.zDim > 1)) return false; break;
                case DisplayMode.XYZ3D:
                    if (!(document != null && document.HasData && document.xDim > 1 && document.yDim > 1 && document.zDim > 1)) return false; break;
            }
            return true;
        }
        #region handle cursor movements
        /// <summary>
        /// The six Next/Previous methods move one axis by one step, stay within 0 and the dimension
        /// minus one, and redraw only that axis's cursor in the view. They need a current view,
        /// which they use without a null check.
        /// </summary>
        internal void SetNextCursorPositionX()
        {
            if (Document == null)
                return;
            // At the upper edge the cursor stays put. For example, with xDim 256 and X 255,
            // Min(255, 256) keeps X at 255.
            cursorPosition.X = Math.Min(Document.xDim - 1, CursorPosition.X + 1);
            currentView.UpdateCursor(true);
        }

        internal void SetPreviousCursorPositionX()
        {
            if (Document == null)
                return;
            cursorPosition.X = Math.Max(0, CursorPosition.X - 1);
            currentView.UpdateCursor(true);
        }

        internal void SetNextCursorPositionY()
        {
            if (Document == null)
                return;
            cursorPosition.Y = Math.Min(Document.yDim - 1, CursorPosition.Y + 1);
            currentView.UpdateCursor(false, true);
        }

        internal void SetPreviousCursorPositionY()
        {
            if (Document == null)
                return;
            cursorPosition.Y = Math.Max(0, CursorPosition.Y - 1);
            currentView.UpdateCursor(false, true);
        }

        internal void SetNextCursorPositionZ()
        {
            if (Document == null)
                return;
            cursorPosition.Z = Math.Min(Document.zDim - 1, CursorPosition.Z + 1);
            currentView.UpdateCursor(false, false, true);
            // The slider is moved to match. Its ValueChanged handler then finds pos equal to Z and
            // does not redraw a second time.
            ctrlFrameSlider.Value = cursorPosition.Z;
        }

        internal void SetPreviousCursorPositionZ()
        {
            if (Document == null) 
                return;
            cursorPosition.Z = Math.Max(0, CursorPosition.Z - 1);
            currentView.UpdateCursor(false, false, true);
            ctrlFrameSlider.Value = cursorPosition.Z;
        }

        #endregion
        #region event handling

        #region public events

        public event RoutedEventHandler ViewInitialized;
        /// <summary>
        /// Raised by DataUpdatedEvent with this control as the sender and null arguments.
        /// </summary>
        public event RoutedEventHandler DataUpdated;
        #endregion

        #region internal events

        /// <summary>
        /// Hook events for Theme changes of the application
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void application_OnThemeChanged(object sender, RoutedEventArgs e)
        {
            // On a theme change the chart colors are reapplied, then the view is reinitialized and
            // fully updated. Focus is called on m_chart without a null check, so a view is
            // expected to exist only while the chart does.
            if (DesignerProperties.GetIsInDesignMode(this)) //best place to execute design optimized code
                return;
            SetTheme();

            if (currentView != null)
            {
                currentView.Init();
                Update();
                m_chart.Focus();
            }
        }

        #endregion

        #region internal handling

        private void View_ViewInitializedEvent(object sender)
        {
            if (DesignerProperties.GetIsInDesignMode(this)) //best place to execute design optimized code
                return;
        }


        private void DataUpdatedEvent(object sender)
        {
            if (DesignerProperties.GetIsInDesignMode(this)) //best place to execute design optimized code
                return;
            // Re-raised with this control as the sender and no event arguments.
            if (DataUpdated != null) DataUpdated(this, null); //throw events to chart window
        }

        #endregion

        #region control handling

        /// <summary>
        /// The whole setup is posted with BeginInvoke at Send priority, so it runs after this
        /// handler returns. Exceptions thrown while posting are swallowed by the empty catch.
        /// </summary>
        private void DocumentControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this)) //best place to execute design optimized code
                return;

            try
            {
                IsMoveButtonVisible = false;
                //Important!!! use invoke to avoid invalid sizes while creating the chart control
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() => {

                    if (m_chart == null)
                        CreateGraph();

                    // Loaded can occur more than once for the same control, which is why the
                    // handler is removed before being added.
                    if (Library.Global.application != null)
                    {
                        Library.Global.application.OnThemeChanged -= application_OnThemeChanged; //break doubles
                        Library.Global.application.OnThemeChanged += application_OnThemeChanged;
                    }

                    displayModeSelection.DocumentControl = this;
                    // Spectra selects Graph and Image selects ImageXY. A document of another type
                    // keeps the current selection, and with no document the first entry of
                    // DisplayModes (Graph by default) is used.
                    if (Document != null)
                    {
                        if (Document.Type == DocType.Spectra)
                            DisplayMode = DisplayMode.Graph;
                        else if (Document.Type == DocType.Image)
                            DisplayMode = DisplayMode.ImageXY;
                    }
                    else if (displayModes != null && displayModes.Count > 0)
                        DisplayMode = displayModes[0];

                    ChartControl.Focus();
                    // Data is pushed once more after the mode choice so the view shows the
                    // document right after the chart appears.
                    if (CurrentView != null) CurrentView.UpdateData();
                }), DispatcherPriority.Send);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Unloading unhooks the theme event and disposes the chart, but keeps the documents and
        /// currentView. A later Loaded sees m_chart as null and builds a new chart.
        /// </summary>
        private void DocumentControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this)) //best place to execute design optimized code
                return;

            //unhook global events
            if (Library.Global.application != null)
                Library.Global.application.OnThemeChanged -= application_OnThemeChanged;

            RemoveGraph();
        }

        private void displayModeSelection_SelectionChanged(DisplayModeChangedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this)) //best place to execute design optimized code
                return;
                
                // The old view's events and series are cleared before the new view is created, so
                // the new view starts on an empty chart.
                CleanUp();
                currentView = CreateView(e.NewDisplayMode);
                //bug fix for issue on laptops
                if (m_chart != null && currentView != null)
                {
                    // The back reference is set before Init and the calls that follow. The new
                    // view is set up only when the chart exists; otherwise currentView is replaced
                    // but left uninitialized.
                    currentView.DocumentControl = this;
                    currentView.Init();
                    currentView.UpdateData();
                    currentView.UpdateToolbar();
                    currentView.ResetZoom();

                    if(m_chart!=null)
                        m_chart.Focus();
                    // The new view is passed as the routed arguments' Source (with no routed
                    // event), so handlers read the view from e.Source.
                    if(DisplayModeChanged!=null) DisplayModeChanged(this, new RoutedEventArgs(null, currentView));
                }
        }
        #endregion
        #region status bar

        private void statusPopupButtonWindow_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this)) //best place to execute design optimized code
                return;
            switch (((ListBox)sender).SelectedIndex)
            {
                case (0):
                    break;
                case (1):
                    break;
            }
        }
        #endregion
        #region keyboard
        /// <summary>
        /// The view gets the key first. Only keys it leaves unhandled move the cursor: Left/Right
        /// change X, Up/Down change Y, PageUp/PageDown change the frame, and Enter resets the zoom.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this)) //best place to execute design optimized code
                return;

            if (currentView == null || !CanHandleKeyEvents)
                return;
            currentView.HandleKeyDown(e); //lets the views' method decide to handle keys or not

            //global handling
            if (!e.Handled)
            {
                switch (e.Key)
                {
                    case Key.Left:SetPreviousCursorPositionX();break;
                    case Key.Right:SetNextCursorPositionX();break;
                    // Up increases the row index and Down decreases it.
                    case Key.Up:SetNextCursorPositionY();break;
                    case Key.Down:SetPreviousCursorPositionY();break;
                    case Key.PageUp: SetNextCursorPositionZ(); break;
                    case Key.PageDown: SetPreviousCursorPositionZ(); break;
                    case Key.Enter: currentView.ResetZoom(); break;
                    case Key.End:break;
                    case Key.Home:break;
                }
            }
            // The status bar is refreshed after every key that reaches this point, including keys
            // the view has already handled.
            UpdateDocumentStatus();
        }
        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            //first - let the views decide to handle the key events
            if (currentView == null)
                return;
            // Key-up is only offered to the view. Nothing else happens when it leaves the key
            // unhandled.
            currentView.HandleKeyUp(e);//lets the views' method decide to handle keys or not
            if (!e.Handled)
            {

            }
        }
        #endregion
        #region drag and drop functionality
        /// <summary>
        /// Only a tree item stored under the "sitvdata" format, tagged with a NavigatorItemTag
        /// whose Object is a Document, gets the Copy effect. Anything else keeps the default
        /// effects.
        /// </summary>
        private void m_chart_DragEnter(object sender, DragEventArgs e)
        {
            //check if the item contains the correct prefix - its important because some objects dont have any data of type sitvdata - like the chart control
            object o = e.Data.GetData("sitvdata");
            if (o != null)
            {
                PeldaRa.Controls.General.TreeViewItem c = o as PeldaRa.Controls.General.TreeViewItem;
                if (c != null && c.Tag != null && c.Tag is NavigatorItemTag)
                {
                    NavigatorItemTag t = ((NavigatorItemTag)c.Tag);
                    if (t.Object is PeldaRa.Document.Document)
                    {
                        PeldaRa.Document.Document doc = t.Object as PeldaRa.Document.Document;
                        e.Effects = DragDropEffects.Copy;
                        e.Handled = true;
                    }
                    else if (t.Object is DocumentFile)
                    {
                    }
                }
            }
        }
        /// <summary>
        /// A dropped document is appended as a child unless the same instance is already in the
        /// list. DocumentDropped and a full Update follow only when something was added.
        /// </summary>
        private void m_chart_Drop(object sender, DragEventArgs e)
        {

            //check if the item contains the correct prefix - its important because some objects dont have any data of type sitvdata - like the chart control
            object o = e.Data.GetData("sitvdata");
            if (o != null)
            {
                PeldaRa.Controls.General.TreeViewItem c = o as PeldaRa.Controls.General.TreeViewItem;
                if (c != null && c.Tag!=null && c.Tag is NavigatorItemTag)
                {
                    NavigatorItemTag t = ((NavigatorItemTag)c.Tag);
                    if (t.Object is PeldaRa.Document.Document)
                    {
                        PeldaRa.Document.Document doc = t.Object as PeldaRa.Document.Document;
                        //if already exist - dont add it
                        if (!documents.Exists(element => element == doc))
                        {
                            documents.Add(doc);
                            // Document cannot be null here because the list now holds at least the
                            // dropped document. If the primary has no data, the dropped one takes
                            // its place. For example, [A (empty)] plus B becomes [A, B] and then
                            // [B, A].
                            if (!Document.HasData) Document = doc;

                            if (DocumentDropped != null) DocumentDropped(this, null); //throw events to chart window
                            Update();
                        }
                    }
                    else if (t.Object is DocumentFile)
                    {

                    }
                }
            }
        }

        #endregion
        #region context menu
        private void gridMain_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Recorded relative to this control, the same reference frame used on release.
            ContextMenuMousePosition = e.GetPosition(this);
        }

        private void gridMain_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            ContextMenuMouseVector = System.Windows.Point.Subtract(e.GetPosition(this), ContextMenuMousePosition);

            // The menu opens only when the pointer moved less than 3 units between down and up.
            // For example, a move of (2, 2) has length 2.83 and opens it, while (3, 0) has length
            // 3 and does not.
            if (ContextMenuMouseVector.Length >= 3)
            {
            }
            else
                gridMain.ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// sets the visibility and check state of the menu items according to the current view
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menu_Opened(object sender, RoutedEventArgs e)
        {
            // Graph-only items appear only for ViewGraph, and "save as image" only for ViewImage.
            // The legend item appears for the six concrete view types and is checked from the
            // view's current legend state.
            if (currentView == null)
                return;
            ViewGraph graphView = currentView as ViewGraph;
            ViewImage imageView = currentView as ViewImage;

            if (graphView != null)
            {
                menuViewGraph_TrackPeak.Visibility = Visibility.Visible;
                menuViewGraph_ShowLogarithmic.Visibility = Visibility.Visible;
                menuItem_NormalizeView.Visibility = Visibility.Visible;
            }
            else
            {
                menuViewGraph_TrackPeak.Visibility = Visibility.Collapsed;
                menuViewGraph_ShowLogarithmic.Visibility = Visibility.Collapsed;
                menuItem_NormalizeView.Visibility = Visibility.Collapsed;
            }

            if(currentView is ViewImage) menuItem_SaveDocAsImage.Visibility = Visibility.Visible;
            else menuItem_SaveDocAsImage.Visibility = Visibility.Collapsed;

            if (currentView is ViewGraph || currentView is ViewImage ||
                currentView is ViewImageXZ || currentView is View3DXY || currentView is View3DXZ || currentView is View3DXYZ)
            {
                menuViewImage_ShowLegend.Visibility = Visibility.Visible;               
                menuViewImage_ShowLegend.IsChecked = currentView.IsLegendBoxVisible;
            }
            else
            {
                menuViewImage_ShowLegend.Visibility = Visibility.Collapsed;                
            }
        }

        /// <summary>
        /// all menuitems' click handling
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuItem_Click(object sender, RoutedEventArgs e)
        {
            // One handler serves every menu item by comparing the sender. It needs a view, a chart
            // and a document, and logs any exception instead of throwing.
            try
            {
                if (currentView == null || m_chart == null)
                    return;
                if (Document == null && document == null)
                    return;
                // The document field is filled from Documents[0] when empty, because the
                // image-export and save branches below read the field.
                if(Document!=null && document==null) document = Document;

                ViewGraph graphView = currentView as ViewGraph;
                ViewImage imageView = currentView as ViewImage;

                // Move works only in an image view and only raises MoveButtonClicked for the host
                // to act on.
                if (sender == menuItem_Move && imageView != null)
                {
                    if (MoveButtonClicked != null)
                    {
                        MoveButtonClicked(this, null);
                    }
                }
                else if (sender == menuItem_Reset)
                {                    
                    // Reset drops every dropped child document and then runs a full Update, which
                    // also clamps the cursor.
                    ClearChildDocuments();         
                    Update();
                }
                else if(sender == menuItem_NormalizeView)
                {
                    // This item is shown only for graph views in menu_Opened, so graphView is
                    // expected to be non-null here.
                    graphView.NormalizeView();
                }
                
                else if (sender == menuItem_Print)
                {
                    m_chart.PrintPreview();
                }
                else if (sender == menuItem_SetInDocuments)
                {
                    // The primary document is handed to the application's user interface under the
                    // name "new Document".
                    Global.application.UserInterface.AddDocument(Document, "new Document");
                }
                else if (sender == menuItem_Copy)
                {
                    m_chart.CopyToClipboard();
                }
                else if (sender == menuView_ShowCursor)
                {
                    // An unchecked item hides the cursor, and UpdateCursor(false) redraws with the
                    // new setting.
                    currentView.HideCursor = !menuView_ShowCursor.IsChecked;
                    currentView.UpdateCursor(false);
                }
                else if (sender == menuViewGraph_ShowHistory && graphView != null)
                {
                    graphView.ShowHistoricData = menuViewGraph_ShowHistory.IsChecked;
                }
                else if (sender == menuViewGraph_ShowLogarithmic && graphView != null)
                {
                    if (menuViewGraph_ShowLogarithmic.IsChecked)
                    {
                        // Only the first Y axis switches to a base-10 logarithmic scale with
                        // labels shown as powers. Unchecking restores a linear scale.
                        graphView.ChartControl.ViewXY.YAxes[0].ScaleType = ScaleType.Logarithmic;
                        graphView.ChartControl.ViewXY.YAxes[0].LogBase = 10;
                        graphView.ChartControl.ViewXY.YAxes[0].LogLabelsType = LogLabelsType.Powers;
                        graphView.ChartControl.ViewXY.YAxes[0].LogZeroClamp = 0.5;
                    }
                    else
                    {
                        graphView.ChartControl.ViewXY.YAxes[0].ScaleType = ScaleType.Linear;
                    }
                }
                else if (sender == menuViewGraph_TrackPeak && graphView != null)
                {
                    graphView.TrackPeak = menuViewGraph_TrackPeak.IsChecked;
                }
                else if(sender == menuViewImage_ShowLegend)
                {
                    currentView.IsLegendBoxVisible = menuViewImage_ShowLegend.IsChecked;                   
                }
                else if (sender == menuItem_Save)
                {
                    // A null filename means the dialog produced no file, so nothing is saved.
                    // Otherwise the chart's rendering is written to that file.
                    string filename = FileDialogs.SaveFileDialog(
                        "",
                        "*.jpg", "Jpeg File", null);
                    if (filename != null)
                        m_chart.SaveToFile(filename);
                }
                else if (sender == menuItem_SaveDocAsImage)
                {                    
                    string filename = FileDialogs.SaveFileDialog(
                        "",
                        "*.jpg", "Jpeg File", null);
                    if (filename != null)
                    {
                        BitmapSource bmp = null;
                        // Exports the document's first frame as a JPEG rather than the chart. A
                        // color filter is applied only in an image view whose filter name is not
                        // "None"; if getting the filter fails, the frame is exported unfiltered.
                        if (imageView != null && imageView.SelectedColorFilterName != "None")
                        {
                            ColorFilter filter = null;
                            try
                            {
                                filter = imageView.selectedColorFilter.GetColorFilter();
                            }
                            catch (Exception)
                            {
                                filter = null;
                            }
                            if (filter == null) bmp = document.FirstFrame.ToBitmapSource(document.ColorMode);
                            else bmp = document.FirstFrame.ToBitmapSource(document.ColorMode, filter);
                        }
                        else
                            bmp = document.FirstFrame.ToBitmapSource(document.ColorMode);
                        // FileMode.Create overwrites an existing file, and the encoder writes a
                        // single JPEG frame built from the bitmap.
                        using (FileStream stream = new FileStream(filename, FileMode.Create))
                        {
                            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                            BitmapFrame resultFrame = BitmapFrame.Create(bmp);
                            encoder.Frames.Add(resultFrame);
                            encoder.Save(stream);
                        }
                    }
                }
                else if (sender == menuItem_SaveTVF)
                {
                    // A document with one frame is saved unchanged. Otherwise, in a graph view
                    // only the cursor's row of the displayed frame is saved as a spectrum; in an
                    // image view the document or the displayed frame is saved; any other view
                    // saves the whole primary document.
                    if (Document != null)
                    {

                        if (Document.zDim == 1)
                        {
                            //no first save as dialog
                            Global.application.Document.SaveFileAs(Document, true);
                            return;
                        }
                        // The displayed frame is read by the truncated cursor Z from the document
                        // field.
                        PeldaRa.Document.Frame displayed = document.Frames[(int) cursorPosition.Z];
                        if (displayed == null) return;
                        // The Clone result has its frame list cleared and then receives exactly
                        // one frame below, keeping the document's other settings.
                        PeldaRa.Document.Document saveDoc = Document.Clone();
                        if (saveDoc == null) return;
                        saveDoc.Frames.Clear();
                        if (graphView != null)
                        {
                            // The row at cursor Y becomes the data of a frame produced by
                            // CloneAsNull, with yDim set to 1 so the saved document has a single
                            // line.
                            double[] line =
                                displayed.GetLine((int) cursorPosition.Y);//save the currently selected not all frames
                            saveDoc.Type = DocType.Spectra;
                            PeldaRa.Document.Frame newFrame = displayed.CloneAsNull();
                            newFrame.Data = line;
                            newFrame.yDim = 1;
                            saveDoc.Frames.Add(newFrame);
                            Global.application.Document.SaveFileAs(saveDoc, true);
                            //save only cursored graph not the whole document
                        }
                        else if (imageView != null)
                        {
                            if (document.zDim > 1)
                            {
                                //save the whole document
                                Global.application.Document.SaveFileAs(document, true);
                            }
                            else
                            {
                                //save the currently selected not all frames
                                saveDoc.Type = DocType.Image;
                                PeldaRa.Document.Frame newFrame = displayed.Clone();
                                saveDoc.Frames.Add(newFrame);
                                Global.application.Document.SaveFileAs(saveDoc, true);
                            }
                        }
                        else Global.application.Document.SaveFileAs(Document, true);
                    }
                }
                else if (sender == menuView_ShowHalfWidth && graphView != null)
                {
                    // Half-width display can be switched only in a graph view; other views ignore
                    // this item.
                    graphView.ShowHalfWidth = menuView_ShowHalfWidth.IsChecked;
                }
                else if (sender == menuView_ShowValue)
                {
                    // The value window is switched in a graph or image view; any other view
                    // ignores the item.
                    if (graphView != null)
                        graphView.ShowValueWindow = menuView_ShowValue.IsChecked;
                    else if(imageView!=null)
                        imageView.ShowValueWindow = menuView_ShowValue.IsChecked;
                }
            }
            catch (Exception ex)
            {
                Logfile.AddString("DocumentControl[menuItem_Click]: " + ex.Message);
            }
        }
        #endregion
        #region frame control
        /// <summary>
        /// The button's Tag string chooses the action. "start" and "stop" swap which of the play
        /// and stop buttons is enabled, while "previous" and "next" step one frame.
        /// </summary>
        private void btnFrame_Click(object sender, RoutedEventArgs e)
        {
            //mode: next, previous, start, stop
            string mode = (string)((Button)sender).Tag;
            //play button
            switch (mode)
            { 
                case "start":
                    //make the buttons work
                    btnFramePlay.IsEnabled = false;
                    btnFrameStop.IsEnabled = true;
                    //use Dispatchertimer to playing the frames
                    dispatcherTimer = new DispatcherTimer();
                    dispatcherTimer.Tick += dispatcherTimer_Tick;
                    // With a 20 ms interval, playback advances at most about 50 frames per second,
                    // depending on dispatcher load.
                    dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 20);
		            dispatcherTimer.Start();  
                    break;
                case "stop":
                    dispatcherTimer.Stop();
                    btnFramePlay.IsEnabled = true;
                    btnFrameStop.IsEnabled = false;
                    break;
                case "previous":
                    SetPreviousCursorPositionZ();
                    break;
                case "next":
                    SetNextCursorPositionZ();
                    break;
            }
        }

        /// <summary>
        /// Each tick advances one frame and stops playback at the last frame. For example, with 5
        /// frames Z goes 0, 1, 2, 3, 4 and the timer stops once Z reaches 4; starting at the last
        /// frame stops on the first tick.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            SetNextCursorPositionZ();
            if (cursorPosition.Z >= Document.Frames.Count - 1)
            {
                dispatcherTimer.Stop();
                btnFramePlay.IsEnabled = true;
                btnFrameStop.IsEnabled = false;
            }
        }

        /// <summary>
        /// The update is posted at Background priority. The cast truncates, so 2.7 gives frame 2,
        /// and the view is redrawn only when that differs from the current Z.
        /// </summary>
        private void ctrlFrameSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (currentView == null)
                return;
            try
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
                {
                    int pos = (int)e.NewValue;
                    if (pos != cursorPosition.Z)
                    {
                        cursorPosition.Z = pos;
                        currentView.UpdateCursor(false, false, true);
                    }
                }));
            }
            catch(Exception ex)
            {
                Logfile.AddString("DocumentControl(ctrlFrameSlider_ValueChanged): " + ex.Message);
            }
        }

        private void ctrlFrameSlider_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                // A resize of the slider re-runs UpdateFrameControls, which re-applies its
                // visibility and range; errors are logged.
                UpdateFrameControls();
            }
            catch(Exception ex)
            {
                Logfile.AddString("DocumentControl(ctrlFrameSlider_SizeChanged): " + ex.Message);
            }
        }
        #endregion
        #endregion

        #region events

        /// <summary>
        /// Gets invoked after a DisplayMode change occured and a new view class has been created.
        /// </summary>
        public event DocumentViewChangedEventHandler DocumentViewChanged;
        /// <summary>
        /// Raised with the view passed as the second argument, for handlers that need the view
        /// object itself.
        /// </summary>
        internal void DoDocumentViewChanged(ViewBase view)
        {
            if (DocumentViewChanged != null)
                DocumentViewChanged(this, view);
        }

        public event DefaultArgsHandler ChartCreated;
        /// <summary>
        /// Called from CreateGraph after the chart has been added to gridMain.
        /// </summary>
        internal void DoChartCreated()
        {
            if(ChartCreated!=null) ChartCreated.Invoke();
        }
            
        public event DefaultArgsHandler ViewUpdated;
        internal void DoViewUpdated()
        {
	        if (ViewUpdated != null)
            {
                ViewUpdated.Invoke();
            }
        }

    /// <summary>
        /// Used for the plugins to invoke a view update (graph,...)
        /// </summary>
        public void CallViewUpdated()
        {
            // Public entry point so code outside this assembly can raise the internal ViewUpdated
            // event.
            DoViewUpdated();
        }

        public event RoutedEventHandler CursorPositionChanged;
        /// <summary>
        /// Raised with this control as the sender and null arguments, like the other events.
        /// </summary>
        internal void DoCursorPositionChanged()
        {
	        if (CursorPositionChanged != null)
		        CursorPositionChanged(this, null);
        }

        /// <summary>
        /// MouseDoubleClick comes from the chart's preview double-click, DisplayModeChanged from
        /// the selection handler, DocumentDropped from a successful drop and MoveButtonClicked from
        /// the Move menu item.
        /// </summary>
        public event RoutedEventHandler MouseDoubleClick;
        public event RoutedEventHandler DisplayModeChanged;
        public event RoutedEventHandler DocumentDropped;
        public event RoutedEventHandler MoveButtonClicked;
        #endregion        
    }
}
