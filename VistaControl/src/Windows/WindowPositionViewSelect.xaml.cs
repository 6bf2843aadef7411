/*
 * A window that chooses which analysis data view plug-in is used, hosts that plug-in's own
 * settings control, and stores the choices in the application settings. On load the combo box is
 * filled from the registered plug-ins and the stored index is reselected. Each selection change
 * stores the index and swaps the hosted settings control. Unloading, or pressing update, writes
 * the flip flag, the index and the plug-in's settings back and saves the global settings; the
 * update button also tells the active document window that its view changed.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;


using PeldaRa.Controls.AnalysisWindows;


namespace PeldaRa.Windows {
    /// <summary>
    /// Interaction logic for WindowPositionViewSelect.xaml
    /// </summary>
    public partial class PositionViewSelect : Controls.General.Windows.Window {
        public PositionViewSelect() {
            InitializeComponent();
        }

        /// <summary>
        /// Notify the active document window that the view has been updated.
        /// </summary>
        private void UpdateDocumentWindow() {
            // Every settings call goes through the global application object, so without one there
            // is nothing to notify.
            if (Library.Global.application == null) return;

            var active = Library.Global.application.UserInterface.GetActiveDocumentWindow();
            // Only a document control can be told about the new view; any other kind of active
            // window is ignored.
            if ((active != null) && (active is Controls.Document.DocumentControl)) {
                ((Controls.Document.DocumentControl)active).CallViewUpdated();
            }
        }

        /// <summary>
        /// Update the Results Control settings.
        /// </summary>
        private void UpdateSettingsControl() {
            // The previous settings control is detached before the panel is cleared, so a
            // plug-in's control can be hosted again when its view is reselected.
            if (stackResultSettings.Children.Count > 0)
                RemoveLogicalChild(stackResultSettings.Children[0]);
            stackResultSettings.Children.Clear();

            // With nothing selected the panel stays empty.
            if (ctrlView.SelectedItem == null) return;           

            // Each combo item carries its plug-in in Tag, as set in Window_Loaded.
            var view = ((ComboBoxItem)ctrlView.SelectedItem).Tag as Library.PlugInSystem.AnalysisDataViewBase;
            stackResultSettings.Children.Add(view.SettingsControl);
            // The control is handed its owning view only after it has been added to the panel.
            view.SettingsControl.Init(view);            

            //special case for position viewwindow autoupdate
            //autoupdate slows down the whole process so it should always be false except on these windows
            foreach (Window window in Application.Current.Windows) {
                // Every open position view window takes the AutoUpdate flag of the view that was
                // just selected.
                if (window is PositionViewWindow) {
                    ((PositionViewWindow)(window)).CursorPositionChangedAutoUpdate = view.AutoUpdate;
                }
            }
        }

        /// <summary>
        /// Update Controls from settings.
        /// </summary>
        public void Update() {
            // Update sets only the view index and the flip checkbox. Called before the combo box
            // has items, the index selects nothing, which is why Window_Loaded sets the index
            // again after filling it.
            if (Library.Global.application == null) return;

            var application = Library.Global.application;
            //Update Analysis Window Settings
            ctrlView.SelectedIndex = application.ApplicationSettings.Settings.DocControlView.ViewStage.DataViewIndex;
            ctrlPositionFlipVertical.IsChecked = application.ApplicationSettings.Settings.DocControlView.ViewStage.PositionView.FlipVertical;
        }

        /// <summary>
        /// Save Control in to settings.
        /// </summary>
        public void SaveSettings() {
            if (Library.Global.application == null) return;

            var application = Library.Global.application;
            //Save analysis window settings
            application.ApplicationSettings.Settings.DocControlView.ViewStage.DataViewIndex = ctrlView.SelectedIndex;
            application.ApplicationSettings.Settings.DocControlView.ViewStage.PositionView.FlipVertical = ctrlPositionFlipVertical.IsChecked.Value;

            // Only a hosted control derived from AnalysisDataViewUIBase can save its own settings;
            // anything else is skipped.
            if (stackResultSettings.Children.Count > 0) {
                var settings = stackResultSettings.Children[0] as Library.PlugInSystem.AnalysisDataViewUIBase;
                if (settings != null) {
                    settings.SaveSettings();
                }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            // The handler is detached while the items are rebuilt, so clearing and refilling the
            // combo box neither overwrites the stored index nor rebuilds the settings panel
            // midway.
            ctrlView.SelectionChanged -= ctrlView_SelectionChanged;          
            Update();
            
            //Setup combobox
            ctrlView.Items.Clear();
            foreach (Library.PlugInSystem.AnalysisDataViewBase factory in Library.PlugInSystem.AnalysisDataView.PlugIns) {
                ctrlView.Items.Add(new System.Windows.Controls.ComboBoxItem() { Content = factory.Name, Tag = factory});
            }
            ctrlView.SelectionChanged += ctrlView_SelectionChanged;
            // The handler is attached again before this assignment, so selecting the stored index
            // stores it and builds the settings control.
            ctrlView.SelectedIndex = Library.Global.application.ApplicationSettings.Settings.DocControlView.ViewStage.DataViewIndex;

            // Called directly as well, because the handler fires only when the selected index
            // actually changes.
            UpdateSettingsControl();
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e) {
            // Settings are first written into the in-memory settings objects; the global settings
            // are saved to storage afterwards.
            SaveSettings();

            if (stackResultSettings.Children.Count > 0)
                RemoveLogicalChild(stackResultSettings.Children[0]);
            stackResultSettings.Children.Clear();

            Global.Settings.Save(Global.Settings); 
        }

        private void ctrlView_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // SelectionChanged can fire while InitializeComponent is still running, before the
            // named elements are assigned; the null checks skip that case.
            if (ctrlView == null || stackResultSettings == null) return;
            Library.Global.application.ApplicationSettings.Settings.DocControlView.ViewStage.DataViewIndex = ctrlView.SelectedIndex;
            UpdateSettingsControl();
        }

        private void btn_Update_Click(object sender, RoutedEventArgs e) {
            SaveSettings();

            Global.Settings.Save(Global.Settings);            
            // The document window is notified only after the settings have been saved, so it
            // redraws with the new values.
            UpdateDocumentWindow();            
        }
    }
}
