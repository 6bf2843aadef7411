/*
 * Implements the application-facing interfaces of the main window, so plug-ins and other code
 * receive the window itself as acquisition, document, settings, user interface and post-processing
 * service. Document calls run a peak search on the frame and row under the cursor and open
 * analysis views bound to the active document control. User-interface calls expose the docking
 * panes (tools, info, settings, properties, output) as pane, header and content triples, and drive
 * the status bar, the debug window and the message tree in the output pane. Output calls from
 * worker code are marshalled to the UI thread through the dispatcher. Plug-in calls start
 * registered plug-ins or host a control in a floating window, a plain window or a document tab,
 * and the settings members read and write straight through to Global.Settings.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Reflection;
using System.Diagnostics;

using ActiproSoftware.Windows.Controls.Docking;

using PeldaRa.Library.PlugInSystem;
using PeldaRa.Controls;
using System.Windows.Interop;
using PeldaRa.Document;
using PeldaRa.Controls.Docking;


namespace PeldaRa
{
    /// <summary>
    /// Main Window of the main application
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : ActiproSoftware.Windows.Controls.Ribbon.RibbonWindow, IApplicationAcquisition, IApplicationUserInterface, IApplicationSettings, IApplicationPostProcessing, IApplication, IApplicationDocument
    {
        #region IApplication Members

        /// <summary>
        /// Each sub-interface property returns this window, so a caller holding only IApplication
        /// reaches every service through the same object and its shared state.
        /// </summary>
        public IApplicationAcquisition Acquisition
        {
            get { return this; }
        }
        public IApplicationDocument Document
        {
            get { return this; }
        }
        public IApplicationSettings ApplicationSettings
        {
            get { return this; }
        }
        public IApplicationUserInterface UserInterface
        {
            get { return this; }
        }
        public IApplicationPostProcessing PostProcessing
        {
            get { return this; }
        }

        #endregion

        #region IApplicationDocument Members

        /// <summary>
        /// Replaces the peak list of the frame selected by the cursor's Z with peaks found along
        /// the row given by the cursor's Y. The search runs on a clone of the frame, but the kept
        /// peaks get their Value from the stored frame. Manual mode passes threshold and smoothing
        /// settings; otherwise the automatic search is used. Kept peaks are turned into positions
        /// through the calibration array and finally sorted by pixel position.
        /// </summary>
        private void SearchPeaks()
        {
            // The active document is checked before ActiveDocumentControl is read, the same order
            // GetActiveDocumentWindow uses; with no document control or document the method
            // returns and leaves every peak list as it was.
            this.CheckActiveDocument();
            IDocumentControl win = this.ActiveDocumentControl;
            if (win == null) return;
            Document.Document doc = win.Document;
            if (doc == null) return;
            int line = (int)win.CursorPosition.X;
            // The calibration array is indexed by pixel, so its length is the upper bound for the
            // pixel positions accepted in the loop below.
            double[] calibration = doc.GetCalibrationArray(false, true, 1);

            // The list is cleared before searching, so a search that finds nothing leaves the
            // frame with an empty peak list rather than the old peaks.
            doc.Frames[(int)win.CursorPosition.Z].Peaks.Clear();
            Document.Frame f = doc.Frames[(int)win.CursorPosition.Z].Clone();
            List<Peak> pl = null;
            if (Settings.PeakSearch.ManualMode)
                pl = f.SearchPeaks((int)win.CursorPosition.Y, Settings.PeakSearch.Threshold, Settings.PeakSearch.useSmoothing, (int)Settings.PeakSearch.SmoothingRadius,Settings.PeakSearch.SmoothingIterations);
            else
                pl = f.SearchPeaksAutomatic((int)win.CursorPosition.Y, -1);

            // cnt counts every found peak, including those dropped for lying beyond the
            // calibration array, so maxPeaks limits how many of the first results are considered,
            // not how many are stored. With maxPeaks 3 and found pixels 10, 5000 (array length
            // 1024), 20, 30, only 10 and 20 are added.
            int cnt = 0;
            foreach (Peak p in pl)
            {
                // A fresh Peak is built instead of storing the search result, so only
                // PixelPosition is taken from the search and Position and Value are set here.
                Peak pk = new Peak();
                pk.PixelPosition = p.PixelPosition;
                if (pk.PixelPosition < calibration.Length && cnt < Settings.PeakSearch.maxPeaks)
                {
                    pk.Position = calibration[pk.PixelPosition];
                    // NaN is passed as the fallback, so a pixel that GetValueAt cannot read gives
                    // a NaN value instead of stopping the loop.
                    pk.Value = doc.Frames[(int)win.CursorPosition.Z].GetValueAt(pk.PixelPosition, (int)win.CursorPosition.Y, double.NaN);
                    doc.Frames[(int)win.CursorPosition.Z].Peaks.Add(pk);
                }
                cnt++;
            }

            //sort peaklist
            doc.Frames[(int)win.CursorPosition.Z].Peaks.Sort(ComparePeaksByPixelPosition);
        }

        /// <summary>
        /// Orders peaks ascending by pixel position, returning -1, 0 or 1 by comparison rather than
        /// by subtraction, which cannot overflow. List.Sort is not stable, so peaks with equal
        /// pixel positions may change order.
        /// </summary>
        private static int ComparePeaksByPixelPosition(Peak x, Peak y)
        {
            if (x.PixelPosition == y.PixelPosition)
                return 0;
            else if (x.PixelPosition > y.PixelPosition)
                return 1;
            else return -1;
        }

        #endregion

        /// <summary>
        /// Ribbon handler shared by all analysis-view buttons; sender selects which view opens.
        /// Each view except the settings window is created anew on every click, so several can be
        /// open at once, each owned by and centred on this window.
        /// </summary>
        private void ctrlOpenView_Click(object sender, ActiproSoftware.Windows.Controls.Ribbon.Controls.ExecuteRoutedEventArgs e)
        {
            // When no document control is active, the document control of the active docking
            // window is used if that window is a DocumentWindow.
            if (ActiveDocumentControl == null)
            {
                if (ActiveWindow != null)
                    if (ActiveWindow is Controls.Document.DocumentWindow)
                        ActiveDocumentControl = ((Controls.Document.DocumentWindow)ActiveWindow).DocumentControl;

            }
            // Without a document control, no view opens at all, including the settings window,
            // which does not itself read the document here.
            if (ActiveDocumentControl == null) return;
            if (sender == ctrlAnalysisViewsTime)
            {
                Controls.AnalysisWindows.AnalysisWindow wnd = new Controls.AnalysisWindows.AnalysisWindow(PeldaRa.Document.AnalysisType.Time);
                wnd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                wnd.Owner = this;
                wnd.Show();
                // UpdateData is called after Show, so the view is already displayed when it loads
                // its data.
                wnd.UpdateData();
            }
            else if (sender == ctrlAnalysisViewsStage)
            {
                Controls.AnalysisWindows.PositionViewWindow wnd = new Controls.AnalysisWindows.PositionViewWindow();
                wnd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                wnd.Owner = this;
                wnd.Show();
                wnd.UpdateData();

            }
            else if (sender == ctrlAnalysisViewsTemperature)
            {
                Controls.AnalysisWindows.TemperatureView wnd = new Controls.AnalysisWindows.TemperatureView();
                wnd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                wnd.Owner = this;
                wnd.Show();
                wnd.UpdateData();

            }
            else if (sender == ctrlAnalysisViewsAngle)
            {
                Controls.AnalysisWindows.AnalysisWindow wnd = new Controls.AnalysisWindows.AnalysisWindow(PeldaRa.Document.AnalysisType.Angle);
                wnd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                wnd.Owner = this;
                wnd.Show();
                wnd.UpdateData();
            }
            else if (sender == ctrlAnalysisViewsCustom)
            {
                Controls.AnalysisWindows.AnalysisWindow wnd = new Controls.AnalysisWindows.AnalysisWindow(PeldaRa.Document.AnalysisType.Custom);
                wnd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                wnd.Owner = this;
                wnd.Show();
                wnd.UpdateData();
            }
            else if (sender == ctrlAnalysisViewsSettings)
            {
                // Only one settings window is kept: the field is cleared in its Closed handler, so
                // a click while it is open does nothing and a click after closing creates a new
                // one.
                if (wndPositionViewSelect != null)
                    return;
                wndPositionViewSelect = new PeldaRa.Windows.PositionViewSelect();
                wndPositionViewSelect.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                wndPositionViewSelect.Owner = this;
                wndPositionViewSelect.Closed += delegate
                {
                    wndPositionViewSelect = null;
                };
                wndPositionViewSelect.Show();
            }
            else if (sender == ctrlAnalysisViewsCrossSection)
            {
                Controls.AnalysisWindows.AnalysisWindow wnd = new Controls.AnalysisWindows.AnalysisWindow(PeldaRa.Document.AnalysisType.CrossSection);
                wnd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                wnd.Owner = this;
                wnd.Show();
                wnd.UpdateData();
            }

        }

        private void OnAppMenuLicense(object sender, ActiproSoftware.Windows.Controls.Ribbon.Controls.ExecuteRoutedEventArgs e)
        {
            // The license window is modal and gets this window through its application field
            // before ShowDialog blocks.
            WindowLicense wnd = new WindowLicense();
            wnd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            wnd.Owner = this;
            wnd.application = this;
            wnd.ShowDialog();
        }
        /// <summary>
        /// Expert mode needs the System level. When the check fails, the button is reset to
        /// unchecked instead of leaving the UI in expert state.
        /// </summary>
        private void btnBeginnerExpert_OnCheckedChanged(object sender, RoutedEventArgs e)
        {
            if (btnBeginnerExpert.IsChecked)
            {
                // Expert mode is set and announced only when the System level check passes.
                if (CheckUserLevel(UserLevels.System, true))
                {
                    Library.Global.CurrentUserMode = Library.UserMode.Expert;
                    Library.Global.UserModeHasChanged();
                }
                else
                {
                    // A failed check puts the toggle back to unchecked, so the button never shows
                    // expert mode while Global still holds the previous mode.
                    btnBeginnerExpert.SetState(false, false);
                }
            }
            else
            {
                // UserModeHasChanged is called after the mode is stored in both branches, so
                // listeners read the new mode.
                Library.Global.CurrentUserMode = Library.UserMode.Beginner;
                userLevel = UserLevels.User; // user mode copied into user level. so if user Level is not enough for expert mode, user has to enter a password to reach it
                Library.Global.UserModeHasChanged();
            }
        }

        private void OnClickScreensBlack(object sender, ActiproSoftware.Windows.Controls.Ribbon.Controls.ExecuteRoutedEventArgs e)
        {
            this.SetScreensBlack();
        }

        #region IApplicationUserInterface Members

        /// <summary>
        /// Returns the field's own list, not a copy, so changes made by callers are seen by this
        /// window.
        /// </summary>
        public List<Window> OpenWindows
        {
            get { return openWindows; }
        }
        /// <summary>
        /// Runs the same active-document check as SearchPeaks before returning; the result can
        /// still be null when no document is open.
        /// </summary>
        public IDocumentControl GetActiveDocumentWindow()
        {
            CheckActiveDocument();
            return ActiveDocumentControl;
        }

        public object   ToolsWindow
        {
            get
            {
                return this.docking.DocTools;
            }
        }
        public void ActivateToolsWindow()
        {
            docking.DocTools.Activate(false);
        }
        public string ToolsWindowHeader
        {
            get
            {
                return this.docking.DocTools.Title;
            }
            set
            {
                this.docking.DocTools.Title=value;
            }
        }
        /// <summary>
        /// Setting content detaches the old content with RemoveLogicalChild first. Assigning null
        /// restores the document navigator and the header "Documents"; any other value sets the
        /// header to "Tools", so the tools pane doubles as the navigator when empty.
        /// </summary>
        public object ToolsWindowContent
        {
            get
            {
                return this.docking.DocTools.Content;
            }
            set
            {
                if (this.docking.DocTools.Content != null)
                    RemoveLogicalChild(this.docking.DocTools.Content);
                this.docking.DocTools.Content=value;
                if (value==null)
                {
                    this.docking.DocTools.Content =navigator;
                    ToolsWindowHeader="Documents";

                }
                    else
                    {
                    ToolsWindowHeader="Tools";
                }
            }
        }
        public object InfoWindow
        {
            get
            {
                return this.docking.DocInfo;
            }
        }
        public void ActivateInfoWindow()
        {
            docking.DocInfo.Activate(false);
        }
        public string InfoWindowHeader
        {
            get
            {
                return this.docking.DocInfo.Title;
            }
            set
            {
                this.docking.DocInfo.Title=value;
            }
        }
        /// <summary>
        /// As with the tools pane, old content is detached first, but the header is set to "Info"
        /// whatever value is assigned.
        /// </summary>
        public object InfoWindowContent
        {
            get
            {
                return this.docking.DocInfo.Content;
            }
            set
            {
                if (this.docking.DocInfo.Content != null)
                    RemoveLogicalChild(this.docking.DocInfo.Content);
                this.docking.DocInfo.Content=value;
                if (value==null)
                    InfoWindowHeader="Info";
                else
                    InfoWindowHeader="Info";
            }
        }
        public object SettingsWindow
        {
            get
            {
                return this.docking.DocSettings;
            }
        }
        public void ActivateSettingsWindow()
        {
            docking.DocSettings.Activate(false);
        }
        public string SettingsWindowHeader
        {
            get
            {
                return this.docking.DocSettings.Title;
            }
            set
            {
                this.docking.DocSettings.Title=value;
            }
        }
        /// <summary>
        /// Content goes into the scroll viewer inside the settings pane rather than the pane
        /// itself, and unlike the tools pane the header is not touched and null is stored as given.
        /// </summary>
        public object SettingsWindowContent
        {
            get
            {
                return this.docking.DocSettingsScrollViewer.Content;
            }
            set
            {
                if (this.docking.DocSettingsScrollViewer.Content != null)
                    RemoveLogicalChild(this.docking.DocSettingsScrollViewer.Content);
                this.docking.DocSettingsScrollViewer.Content=value;
            }
        }
        public object PropertiesWindow
        {
            get
            {
                return this.docking.DocProperties;
            }
        }
        public void ActivatePropertiesWindow()
        {
            docking.DocProperties.Activate(false);
        }
        public string PropertiesWindowHeader
        {
            get
            {
                return this.docking.DocProperties.Title;
            }
            set
            {
                this.docking.DocProperties.Title=value;
            }
        }
        /// <summary>
        /// Same pattern as SettingsWindowContent: the content lives in the pane's scroll viewer and
        /// the old content is detached before the new one is set.
        /// </summary>
        public object PropertiesWindowContent
        {
            get
            {
                return this.docking.DocPropertiesScrollViewer.Content;
            }
            set
            {
                if (this.docking.DocPropertiesScrollViewer.Content != null)
                    RemoveLogicalChild(this.docking.DocPropertiesScrollViewer.Content);
                this.docking.DocPropertiesScrollViewer.Content=value;
            }
        }

        public void ActivateOutputWindow()
        {
            docking.DocOutput.Activate(false);
        }
        public object OutputWindow
        {
            get
            {
                return docking.DocOutput;
            }
        }

        /// <summary>
        /// Creates a document window on the dock site, activates it and makes it the active window
        /// before the title is set. Any exception during creation returns null instead of throwing,
        /// so callers must check the result.
        /// </summary>
        public IDocumentControl CreateEmptyDocumentWindow(string title)
        {
            try
            {
                PeldaRa.Controls.Document.DocumentWindow doc;

                doc = new Controls.Document.DocumentWindow(docking.dockSite);
                doc.Activate(true);
                ActiveWindow = doc;
                Dispatcher.BeginInvoke(new Action(() =>
                        {
                        })
                        , System.Windows.Threading.DispatcherPriority.SystemIdle);

                doc.Title = title;
                return doc.DocumentControl;
            }
            catch (Exception)
            {
                return null;
            }


        }
        /// <summary>
        /// CreateNewDocumentWindow builds the window for the given document; the title is then set
        /// inside a try, so any failure there, including a null window, is swallowed and the method
        /// returns normally.
        /// </summary>
        public void OpenDocumentWindow(Document.Document document, string title = "")
        {
            PeldaRa.Controls.Document.DocumentWindow doc = CreateNewDocumentWindow(document);
            try
            {
                doc.Title = title;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Adds a copy of the document to the navigator, so the navigator works on a clone rather
        /// than the caller's instance. A null document is ignored.
        /// </summary>
        public void AddDocument(Document.Document document, string title = "new Document (not saved)")
        {
            if (document == null)
            {
                return;
            }

            Document.Document doc = document.Clone();

            Document.DocumentFile docFile = doc.DocFile;

            // A clone without a document file gets a new DocumentFile wrapping it and is renamed
            // to title; in every case the file's Filename is then set to title.
            if (docFile == null)
            {
                docFile = new PeldaRa.Document.DocumentFile(doc, null);
                doc.Name = title;
            }

            docFile.Filename = title;
            // Dispatcher.Invoke at Send priority runs synchronously on the UI thread, so this can
            // be called from a worker thread and the document is in the navigator once the method
            // returns.
            App.Current.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Send,
                new Action(() =>
                {
                    navigator.AddDocumentFile(docFile, false, false);
                })
            );
        }

        #endregion

        #region  Statusbar
        
        public TextBlock StatusText
        {
            get { return statusText; }
        }
        public ProgressBar StatusProgressBar
        {
            get { return statusProgressBar; }
        }
        public Button StatusCancelButton
        {
            get { return statusCancelButton; }
        }

        /// <summary>
        /// Prepares the status bar for a task: sets the text and progress range, resets progress to
        /// 0 and shows the cancel button only on request. For example, ActivateStatusBar("Loading",
        /// 0, 100, true) gives an empty bar out of 100 with a visible cancel button. DoEvents is
        /// called after all controls are set.
        /// </summary>
        public void ActivateStatusBar(string text = "", double minValue = 0, double maxValue = 1, bool ShowCancelButton = false)
        {
            statusText.Text = text;
            statusProgressBar.Minimum = minValue;
            statusProgressBar.Maximum = maxValue;
            statusProgressBar.Value = 0;
            if (ShowCancelButton)
                statusCancelButton.Visibility = Visibility.Visible;
            else
                statusCancelButton.Visibility = Visibility.Collapsed;
            DoEvents(false);
        }
        /// <summary>
        /// Clears text and progress and hides the cancel button; Minimum and Maximum keep the last
        /// values set.
        /// </summary>
        public void DeactivateStatusBar()
        {
            statusText.Text = "";
            statusProgressBar.Value = 0;
            statusCancelButton.Visibility = Visibility.Collapsed;
        }
        #endregion
        
        #region Debugging

        /// <summary>
        /// Does nothing unless debug mode is on and a debug window exists. Otherwise the text is
        /// written on the UI thread through Dispatcher.Invoke, so the caller waits until it is
        /// written; DebugWriteLine below does the same with a line end.
        /// </summary>
        public void DebugWrite(string Message, bool TimeStamp = true)
        {
            if (!Library.Global.DebugMode || Global.DebugWindow==null)
                return;

            App.Current.Dispatcher.Invoke (new Action(() =>
                {
                Global.DebugWindow.Write(Message, TimeStamp);
                }));
            
        }
        public void DebugWriteLine(string Message, bool TimeStamp = true)
        {
            if (!Library.Global.DebugMode || Global.DebugWindow == null)
                return;

            App.Current.Dispatcher.Invoke(new Action(() =>
                {
                    Global.DebugWindow.WriteLine(Message, TimeStamp);
                }));

        }
        #endregion

        #region Messages
        
        /// <summary>
        /// Shortcut for a message with no description and no module.
        /// </summary>
        public void AddMessage(string Message)
        {
            AddMessage(Message,"","");
        }
        /// <summary>
        /// Queues the item with BeginInvoke, so the message shows up after the method returns. The
        /// header always ends with "(in Module:...)", even when Module is empty, unlike the image
        /// overload. The try only covers queuing the delegate, not the work done inside it.
        /// </summary>
        public void	AddMessage(string Message,string Description, string Module)
        {
            try
            {

                Dispatcher.BeginInvoke(new VoidDelegate(delegate()
                            {
                                TreeViewItem item = new TreeViewItem();
                                TextBlock text = new TextBlock();
                                text.SnapsToDevicePixels = true;
                                text.VerticalAlignment = VerticalAlignment.Center;
                                text.Text = Message + " (in Module:" + Module + ")";
                                item.Header = text;

                                // The description becomes a child node under the message only when
                                // it is not the empty string.
                                if (Description != "")
                                {
                                    TreeViewItem subitem = new TreeViewItem();
                                    subitem.Header = Description;
                                    item.Items.Add(subitem);
                                }
                                docking.ctrlTreeViewOutput.Items.Add(item);
                            }), null);
            }
            catch
            {
            }
        }
        public void	AddMessage(System.Drawing.Icon icon,string Message)
        {
            AddMessage(icon,Message,"","","");
        }
        public void	AddMessage(System.Drawing.Icon icon,string Message,string Description,string Module)
        {
            AddMessage(icon,Message,Description,Module,"");
        }
        /// <summary>
        /// Posts the error message and then, at the same SystemIdle priority, activation of the
        /// output pane; the dispatcher runs same-priority work in posting order, so the message is
        /// added before the pane is brought forward.
        /// </summary>
        public void AddErrorMessage(string Message, string Description, string Module)
        {
            AddMessage(System.Drawing.SystemIcons.Error, Message, Description, Module, "");

            App.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                ActivateOutputWindow();
            }), System.Windows.Threading.DispatcherPriority.SystemIdle);
        }

      
        /// <summary>
        /// Converts the icon to a 16 by 16 bitmap and builds the tree item on the UI thread at
        /// SystemIdle priority, so it is safe to call from other threads; a null icon gives a
        /// message without an image.
        /// </summary>
        public void	AddMessage(System.Drawing.Icon icon,string Message,string Description,string Module,string url)
        {
            App.Current.Dispatcher.BeginInvoke(new  Action(() =>
            {
                 Image image = null;
                 if (icon != null)
                 {
                     image = new Image();
                      BitmapSource IconBitmap = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, new Int32Rect(0, 0, 0, 0), BitmapSizeOptions.FromWidthAndHeight(16, 16));	image.SnapsToDevicePixels = true;
                    image.Source = IconBitmap;
                 }
                    AddMessage(image, Message, Description, Module,url);

            }), System.Windows.Threading.DispatcherPriority.SystemIdle);
        }
        public void	AddMessage(System.Windows.Controls.Image image,string Message,string Description,string Module)
        {
            AddMessage(image,Message,Description,Module,"");
        }
        /// <summary>
        /// Builds the output tree item directly without the dispatcher, so it must run on the UI
        /// thread; the other overloads reach it through BeginInvoke. The header is a horizontal
        /// panel with the optional image and the text, and the module is appended only when it is
        /// not null or empty.
        /// </summary>
        public void  AddMessage(Image image, string Message, string Description="", string Module = "", string url = "")
        {
            TreeViewItem item = new TreeViewItem();
       
            StackPanel panel = new StackPanel();

            panel.Orientation = Orientation.Horizontal;
            if (image!=null)
            {            
                image.Margin = new Thickness(2, 2, 2, 2);
                image.SnapsToDevicePixels = true;
                panel.Children.Add(image);
            }
            TextBlock text = new TextBlock();
            text.VerticalAlignment = VerticalAlignment.Center;

            if (!string.IsNullOrEmpty(Module))
                Message = Message + " (in Module:" + Module + ")";
            text.Text = Message;
            panel.Children.Add(text);
            item.Header = panel;

            // A child row is added when there is a description or a url; it holds the description
            // text and, after it, a hyperlink for the url.
            if ((Description!=null && Description!="")
                || (url != ""))
            {
                StackPanel panel2 = new StackPanel();
                panel2.Orientation = Orientation.Horizontal;
                
                if (Description != "")
                {
                    TextBlock text2 = new TextBlock();
                    text2.Margin = new Thickness(0, 0, 4, 0);
                    text2.VerticalAlignment = VerticalAlignment.Center;
                    text2.Text = Description;
                    panel2.Children.Add(text2);
                }

                if (url != "")
                {
                    Hyperlink hyperlink = new Hyperlink(new Run(url));
                    // new Uri(url) accepts only an absolute URI and throws UriFormatException
                    // otherwise, so url must be a full address.
                    hyperlink.NavigateUri = new Uri(url);
                    hyperlink.Click += new RoutedEventHandler(this.OnHyperlink_Click);
                    TextBlock text3 = new TextBlock();
                    text3.Inlines.Add(hyperlink);
                    panel2.Children.Add(text3);
                }
                TreeViewItem item2 = new TreeViewItem();
                item2.Header = panel2;
                item.Items.Add(item2);
            }
            int index=docking.ctrlTreeViewOutput.Items.Add(item);
        
        }
        /// <summary>
        /// Loads a 16-unit image from the given URI on the UI thread and passes it to the image
        /// overload; description and module default to null here.
        /// </summary>
        public void AddMessage(string ImageURL, string Message, string Description = null, string Module = null)
        {
            Dispatcher.BeginInvoke(new VoidDelegate(delegate()     
            {
                 Image image = PeldaRa.Resources.Global.GetImageFromURI(ImageURL, double.NaN, 16);

                AddMessage(image, Message, Description, Module);
            }), null);
        }
        /// <summary>
        /// Opens the link's absolute URI through the shell's protocol handler via rundll32; the URI
        /// is quoted so it stays one argument.
        /// </summary>
        private void OnHyperlink_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Documents.Hyperlink link = (System.Windows.Documents.Hyperlink)sender;
            System.Diagnostics.Process.Start("rundll32.exe", "url.dll,FileProtocolHandler \"" + link.NavigateUri.AbsoluteUri + "\"");
        }
        #endregion 

        /// <summary>
        /// Translates the element's top-left corner into this window's coordinates and then into
        /// screen coordinates. TranslatePoint throws InvalidOperationException when the element
        /// shares no visual ancestor with this window.
        /// </summary>
        public Point GetScreenPosition(System.Windows.UIElement element)
        {
         Point myPoint = element.TranslatePoint(new Point(0,0),this);
         return PointToScreen(myPoint);
        }

        #region PlugIns

        /// <summary>
        /// Forwards to the navigator so its view of the document file is refreshed.
        /// </summary>
        public void UpdateDocumentFile(DocumentFile docFile)
        {
            navigator.UpdateDocumentFile(docFile);
        }

        /// <summary>
        /// Starts the registered plug-in named "Group.Name" or "Name". "Acquisition" (the plug-ins
        /// ask for "CCD.Acquisition") is the program's own acquisition window.
        /// </summary>
        public bool StartPlugIn(string name)
        {
            // The first registered entry whose Name equals name, or whose Group + "." + Name
            // equals it, is started, and the search stops there; entries that are not
            // RegisteredPlugIn are skipped. With Group "Tools" and Name "Fit", both "Fit" and
            // "Tools.Fit" match. No match returns false.
            bool ret = false;
            if (name == "Acquisition" || name == "CCD.Acquisition")
                return OpenAcquisitionWindow(true, true) != null;
            foreach (object item in PlugIns.PlugInsRegistered)
            {
                RegisteredPlugIn plugin = item as RegisteredPlugIn;
                if (plugin != null && (plugin.Name == name || plugin.Group + "." + plugin.Name == name))
                {
                    plugin.Start();
                    ret = true;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Calls each UI plug-in's update method with its own registration as argument; exceptions
        /// are swallowed so one failing plug-in does not stop the rest from updating.
        /// </summary>
        public void UpdatePluginControls()
        {
            foreach (RegisteredPlugIn_UI regPlugIn in PlugIns.PlugInsRegisteredUI)            
            {
                try
                {
                    regPlugIn.MethodUpdate.Invoke(regPlugIn);
                }
                catch
                {
                }
             }
        }

        /// <summary>
        /// Refuses a null control or one that still has a parent, so a control is never hosted
        /// twice. The docking layer builds the floating window; its minimum size is cleared, and a
        /// PlugInBase control learns its host through ParentControl.
        /// </summary>
        public bool OpenControlInFloatingWindow(string title, Control control,Point? position=null,Size? size=null)
        {

            if (control == null
                || control.Parent != null
                )
                return false;
            if (title == "")
                title = "Window";

            ContentWindow wnd = docking.OpenControlInFloatingWindow(title, control, position, size);
            if (wnd == null)
                return false;
            wnd.MinWidth = 0;
            wnd.MinHeight = 0;

            if (control is PlugInBase)
                ((PlugInBase)control).ParentControl = wnd;

            return true;
        }
        /// <summary>
        /// Hosts the control in a new window owned by and centred on this window. Like the other
        /// Open methods it refuses null or already-parented controls and replaces an empty title
        /// with a default. It returns true once the window is shown, and for a dialog only after
        /// the window closes.
        /// </summary>
        public bool OpenControlInWindow(string title,Control control,bool ShowAsDialog = true,double initialWidth=double.NaN,double initialHeight=double.NaN)
        {
            
            if (control == null
                ||control.Parent!=null
                )
                return false;

            if(title=="")
                title="Window";

            bool RestoreDimensions=false;
            Window wnd = new Window();
            wnd.Title = title;
            wnd.Content = control;
            wnd.Owner = this;
            wnd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // A plug-in with a valid saved startup position (X and Y not negative, X left of the
            // virtual screen width) gets its saved width and height. The position itself is not
            // applied, so the window still starts centred on its owner.
            if (control is PlugInBase)
            {
                ((PlugInBase)control).ParentControl = wnd;
                if(((PlugInBase)control).BaseSettings.WindowStartupPosition.X>=0 && 
                    ((PlugInBase)control).BaseSettings.WindowStartupPosition.Y>=0 && 
                    ((PlugInBase)control).BaseSettings.WindowStartupPosition.X<SystemParameters.VirtualScreenWidth)
                {
                wnd.Width = ((PlugInBase)control).BaseSettings.WindowSize.Width;
                wnd.Height = ((PlugInBase)control).BaseSettings.WindowSize.Height;
                RestoreDimensions = true;
                }
            }

            // Without saved dimensions, an explicit width and height win when both are given.
            // Otherwise the control's minimums choose: none means size to content, one sets that
            // side to the minimum plus 16 and sizes the other to content, and both give a manual
            // window of width plus 16 and height plus 64. MinWidth 300 and MinHeight 200 give 316
            // by 264.
            if (!RestoreDimensions)
            {
                if (!double.IsNaN(initialWidth) && !double.IsNaN(initialHeight))
                {
                    wnd.Width = initialWidth;
                    wnd.Height = initialHeight; ;
                }
                else
                    if (control.MinWidth == 0 && control.MinHeight == 0)
                    {
                        wnd.SizeToContent = SizeToContent.WidthAndHeight;
                    }
                    else
                        if (control.MinWidth != 0 && control.MinHeight == 0)
                        {
                            wnd.SizeToContent = SizeToContent.Height;
                            wnd.Width = control.MinWidth + 16;
                        }
                        else
                            if (control.MinWidth == 0 && control.MinHeight != 0)
                            {
                                wnd.SizeToContent = SizeToContent.Width;
                                wnd.Height = control.MinHeight + 16;
                            }
                            else
                            {
                                wnd.SizeToContent = SizeToContent.Manual;
                                wnd.Width = control.MinWidth + 16;
                                wnd.Height = control.MinHeight + 64;
                            }
            }
            if (ShowAsDialog)
                wnd.ShowDialog();
            else
            {
                wnd.Show();
                // For a non-modal window the explicit initial size is applied once more after
                // Show.
                if (!RestoreDimensions)
                {
                    if (!double.IsNaN(initialWidth) && !double.IsNaN(initialHeight))
                    {
                        wnd.Width = initialWidth;
                        wnd.Height = initialHeight; ;
                    }
                    else
                    {
                    }
                }
            }
            return true;

        }

        /// <summary>
        /// Docks the control as a document tab with the default title "Document". After docking,
        /// the control's own minimum size is cleared so it no longer constrains the tab; a null
        /// window from the docking layer returns false.
        /// </summary>
        public bool OpenControlAsDocument(string title, Control control)
        {

            if (control == null
                || control.Parent != null
                )
                return false;

            if (title == "")
                title = "Document";
            ContentWindow wnd = docking.OpenControlAsDocument(title, control);
            if (wnd == null)
            {
                return false;
            }
            control.MinHeight = 0;
            control.MinWidth = 0;
            return true;
        }
        #endregion

        #region IApplicationSettings Members

        /// <summary>
        /// This and the Default*, Remoting* and feature-flag properties below all read and write
        /// Global.Settings directly. Replacing Settings swaps the global object, so later reads
        /// through these properties see the new object's values.
        /// </summary>
        public Settings Settings
        {
            get
            {
                return Global.Settings;
            }
            set
            {
                Global.Settings = value;
            }
        }

        public Library.Math.Unit DefaultUnit
        {
            get
            {
                return Global.Settings.General.DefaultUnit;
            }
            set
            {
                Global.Settings.General.DefaultUnit=value;
            }
        }

        public string DefaultPlugIn
        {
            get
            {
                return Global.Settings.General.DefaultPlugIn;
            }
            set
            {
                Global.Settings.General.DefaultPlugIn=value;
            }
        }

        public string DefaultCameraDriverName
        {
            get
            {
                return Global.Settings.Hardware.DefaultCameraDriverName;
            }
            set
            {
                Global.Settings.Hardware.DefaultCameraDriverName=value;
            }
        }

        public string DefaultCameraName
        {
            get
            {
                return Global.Settings.Hardware.DefaultCameraName;
            }
            set
            {
                Global.Settings.Hardware.DefaultCameraName=value;
            }
        }

        public string DefaultDeviceSettingsFile
        {
            get
            {
                return Global.Settings.Hardware.DefaultDeviceSettingsFile;
            }
            set
            {
                Global.Settings.Hardware.DefaultDeviceSettingsFile=value;
            }
        }

        public string DefaultFileType
        {
            get
            {
                return Global.Settings.General.DefaultFileType;
            }
            set
            {
                Global.Settings.General.DefaultFileType=value;
            }
        }

        public string RemotingCommunicationName
        {
            get
            {
                return Global.Settings.General.RemotingCommunicationName;
            }
            set
            {
                Global.Settings.General.RemotingCommunicationName=value; 
            }
        }

        public int RemotingCommunicationPort
        {
            get
            {
                return Global.Settings.General.RemotingCommunicationPort;
            }
            set
            {
                Global.Settings.General.RemotingCommunicationPort=value; 
            }
        }

        public bool RemotingIsEnabled
        {
            get
            {
                return Global.Settings.General.RemotingIsEnabled;
            }
            set
            {
                Global.Settings.General.RemotingIsEnabled=value;
            }
        }

        public int RemotingIPCommunicationPort
        {
            get
            {
                return Global.Settings.General.RemotingIPCommunicationPort;
            }
            set
            {
                Global.Settings.General.RemotingIPCommunicationPort=value;
            }
        }

        public bool RemotingIPIsEnabled
        {
            get
            {
                return Global.Settings.General.RemotingIPIsEnabled;
            }
            set
            {
                Global.Settings.General.RemotingIPIsEnabled=value;
            }
        }

        public bool LaserPowerCalculationIsEnabled
        {
            get
            {
                return Global.Settings.General.LaserPowerCalculationIsEnabled;
            }
            set
            {
                Global.Settings.General.LaserPowerCalculationIsEnabled= value;
            }
        }

        public bool AcquisitionImagingButtonIsEnabled
        {
            get
            {
                return Global.Settings.General.AcquisitionImagingButtonIsEnabled;
            }
            set
            {
                Global.Settings.General.AcquisitionImagingButtonIsEnabled = value;
            }
        }

        public bool AcquisitionSpectrometerSpecialMode
        {
            get
            {
                return Global.Settings.General.AcquisitionSpectrometerSpecialMode;
            }
            set
            {
                Global.Settings.General.AcquisitionSpectrometerSpecialMode = value;
            }
        }

        #endregion

        #region IApplicationPostProcessing Members

        /// <summary>
        /// Postprocessing Setups
        /// see class PostprocessingSetup
        /// </summary>
        public PostprocessingSetups PostprocessingSetups
        {
            // Returns the global collection, so every holder of this interface shares the same
            // setups.
            get
            {
                return Global.PostprocessingSetups;
            }
        }

        /// <summary>
        /// the currently active postprocessing setup
        /// </summary>
        public PostprocessingSetup CurrentSetup
        {
            // A plain auto-property: nothing here checks that the assigned setup belongs to
            // PostprocessingSetups.
            get;
            set;
        }

        #endregion
        
        /// <summary>
        /// Shows the security dialog modally and afterwards copies its Level into userLevel,
        /// however the dialog was closed.
        /// </summary>
        internal void ShowWindowSecurity()
        {
            WindowSecurity wnd = new WindowSecurity();
            wnd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            wnd.Owner = this;
            wnd.ShowDialog();
            userLevel = wnd.Level;
        }

        #region IApplication Members


        /// <summary>
        /// Reports the global Created flag rather than any state of this window.
        /// </summary>
        public bool Created
        {
            get
            {
                return Global.Created;
            }
        }

        #endregion
    }
}
