using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using PeldaRa.Controls.Acquisition;
using PeldaRa.Controls.Document;
using PeldaRa.Controls.Document.Views;
using ViewBase = PeldaRa.Controls.Document.Views.ViewBase;
using PeldaRa.Controls.General;
using PeldaRa.Document;
using PeldaRa.Hardware.Detector;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Library.Tools;
using File = System.IO.File;
using PeldaRa.PlugIns.Acquisition.CCD.Normalize.Pages;

namespace PeldaRa.PlugIns.Acquisition.CCD.Normalize
{
    /// <summary>
    /// Interaction logic for PlugInControl.xaml
    /// </summary>
    public partial class PlugInControl : PlugInBase
    {
        #region New<Interactions User<->Plugin>
        /// <summary>
        /// The window is kept as the interface; the cast to AcquisitionControl waits until Loaded,
        /// and every acquisition feature checks that cast result for null.
        /// </summary>
        public PlugInControl(IAcquisitionControl docWindow)
        {
            this.InitializeComponent();
            this.docWindow = docWindow;
        }

        /// <summary>
        /// Determines the identifier of this PlugIn instance
        /// </summary>
        public override String Identifier
        {
            get
            {
                return Global.Settings.Normalize.Identifier;
            }
        }

        #region PlugIn settings handling

        /// <summary>
        /// This method is called from the framework before closing the application window or unloading the control.
        /// It provides the PlugIn the possibility to serialize its current settings to an xml formatted string.
        /// </summary>
        /// <returns>An xml formatted string containing the serialized settings.</returns>
        public override string GetSettingsString()
        {
            // Any serialization failure yields an empty string, which SetSettingsFromString treats
            // as "nothing to restore" rather than an error.
            try
            {
                // Open a new textwriter
                XmlSerializer writer = new XmlSerializer(typeof(SettingsNormalize));
                TextWriter txtWriter = new StringWriter();

                // try to write the settings to the string
                writer.Serialize(txtWriter, Global.Settings.Normalize);
                txtWriter.Close();

                // StringWriter keeps its buffer after Close, so ToString still returns the written
                // XML.
                return txtWriter.ToString();
            }
            catch
            {
            }

            return "";
        }

        /// <summary>
        /// This method is called by the framework on creation of the PlugIn window (Program start or loading the PlugIn in an existing Application).
        /// It provides the PlugIn with the serialized settings of its last session in an xml formatted string.
        /// </summary>
        /// <param name="settings">The xml formatted string containing the settings of the last PlugIn session.</param>
        /// <returns>True if the settings were successfully restored, else False.</returns>
        public override bool SetSettingsFromString(string settings)
        {
            // Null or empty input means no earlier session, which counts as a successful restore
            // so the defaults stay in place.
            if (String.IsNullOrEmpty(settings)) return true;

            try
            {
                // Deserialize the settings
                XmlSerializer reader = new XmlSerializer(typeof(SettingsNormalize));
                TextReader txtReader = new StringReader(settings);
                SettingsNormalize set = (SettingsNormalize)reader.Deserialize(txtReader);
                txtReader.Close();

                // Register the settings
                if (Global.Settings.Normalize.Identifier == set.Identifier)
                {
                    // Settings saved under another identifier are parsed but dropped, yet the
                    // method still reports success.
                    Global.Settings.Normalize = set;
                }

                return true;
            }
            catch
            {
                // Malformed XML or a type mismatch ends here and leaves the current settings
                // untouched.
                return false;
            }
        }

        #endregion

        #region Plugin Events

        /// <summary>
        /// Handling the Loaded event of the PlugIn
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Settings are loaded before anything reads Global.Settings.Normalize, such as the
            // filename just below.
            Global.LoadSettings();

            if (docWindow != null)
                acqControl = docWindow as AcquisitionControl;

            ctrlFileSelection.Filename = Global.Settings.Normalize.Filename;

            // The page fields depend on the order of wizard children in the XAML; reordering them
            // makes these casts return null.
            page1LightSource = wizard.Children[0] as Page1LightSource;
            page2ReferenceSpectrum = wizard.Children[1] as Page2ReferenceSpectrum;
            page3RamanSpectrum = wizard.Children[2] as Page3RamanSpectrum;
            page4Calculate = wizard.Children[3] as Page4Calculate;
        }

        /// <summary>
        /// Handling the Unloaded event of the PlugIn
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // The handler is only attached once an experiment button is pressed, so removing it
            // here is harmless if it was never added.
            if (acqControl != null)
                acqControl.DocumentViewChanged -= new DocumentViewChangedEventHandler(acqControl_DocumentViewChanged);

            // Saved on unload so edits made after the last explicit save survive.
            Global.SaveSettings();
        }

        #endregion

        #endregion

        #region props
        IAcquisitionControl docWindow = null;
        internal Page1LightSource page1LightSource;
        internal Page2ReferenceSpectrum page2ReferenceSpectrum;
        internal Page3RamanSpectrum page3RamanSpectrum;
        internal Page4Calculate page4Calculate;
        #endregion

        internal AcquisitionControl acqControl = null;
        DetectorBase detector = null;

        private void btnExperiment_Click(object sender, RoutedEventArgs e)
        {
            Control ctrl = sender as Control;
            if (ctrl != null && ctrl.Tag != null)
            {
                // Without a detector nothing is started and no handler is attached.
                if (acqControl == null || acqControl.SelectedDetector == null) return;

                // Removing before adding keeps exactly one subscription however often Start or
                // Stop is pressed.
                acqControl.DocumentViewChanged -= new DocumentViewChangedEventHandler(acqControl_DocumentViewChanged);
                acqControl.DocumentViewChanged += new DocumentViewChangedEventHandler(acqControl_DocumentViewChanged);

                String opt = (String)ctrl.Tag;
                switch (opt)
                {
                    case "start":
                        // The filename is stored before validation, so even an empty choice is
                        // persisted.
                        Global.Settings.Normalize.Filename = ctrlFileSelection.Filename;
                        Global.SaveSettings();

                        if (String.IsNullOrEmpty(Global.Settings.Normalize.Filename))
                        {
                            MessageBox.Show("Select a filename for acquisition data before starting!", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                            return;
                        }
                        // Check if file alread exists and ask the user to overwrite
                        if (File.Exists(Global.Settings.Normalize.Filename))
                        {
                            if (MessageBox.Show("The file '" + Global.Settings.Normalize.Filename + "' exists. Should it be overwritten?",
                                "Overwrite file?", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No) return;
                        }

                        // The result is ignored; a failed start leaves the handler attached.
                        if (acqControl.AcquireStart(true, true, false, false))
                        {
                        }

                        break;

                    case "stop":
                        acqControl.AcquireStop();
                        // Stop re-enables the acquisition settings; the start path never changes
                        // that flag itself.
                        acqControl.SettingsControl.IsEnabled = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Copies the spectrum at the cursor's x column across all z positions into the first row
        /// of the plug-in's own document.
        /// </summary>
        void acqControl_DocumentViewChanged(DocumentControl sender, ViewBase view)
        {
            // Sum up data
            int index = (int)acqControl.CursorPosition.X;

            for (int i = 0; i < acqControl.Document.zDim; i++)
            {
                double val = acqControl.Document.GetDataValue(index, 0, i);
                docControl.Document.SetDataValue(val, i, 0, 0);
            }

            // The view has to be told to refresh, or it keeps showing the old data.
            docControl.CurrentView.UpdateData();
        }

        private void btnFile_Click(object sender, RoutedEventArgs e)
        {
            // File I/O
            if (sender == btnFileSave)
            {
                // Saving only happens when there is data, so an empty plot never opens a save
                // dialog.
                if (docControl.Document != null && docControl.Document.HasData)
                {
                    Application.Document.SaveFileAs(docControl.Document, true);
                }
            }
        }
    }
}
