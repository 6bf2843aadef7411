/*
 * Lets the user take a calibration lamp spectrum either from a file or from a connected light
 * source device, and previews it on a chart with its serial number and X range. Device selection
 * and .clf file loading both replace CalibLampFile, which GetDocument converts into a document.
 * Other file types are opened as documents for preview only and leave CalibLampFile unchanged. The
 * last lamp file loaded or saved is kept in the normalize settings, which are written out at once.
 * CalibrationLampFile is the JSON form of a lamp spectrum: model, serial number and a list of X/Y
 * points.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using TorleTo.SpectralDevices;
using System.Collections.Generic;
using TorleTo.Interop.Arc.LightSourceDevice;
using Newtonsoft.Json;
using System.IO;
using System.Linq;
using PeldaRa.Library;
using PeldaRa.Library.Tools;
using File = System.IO.File;

namespace PeldaRa.PlugIns.Acquisition.CCD.Normalize.Pages
{
    public partial class Page1LightSource : UserControl
    {
        PlugInControl parentControl;
        LightSourceDevice selectedLightSource;

        /// <summary>
        /// For communications with light sources using ARC Dlls.
        /// </summary>
        private TorleTo.Interop.Arc.LightSourceDevice.Communication lightSourceCom = new TorleTo.Interop.Arc.LightSourceDevice.Communication();

        /// <summary>
        /// True until a device scan completes. The lamp option scans automatically only while it is
        /// set, and it stays set when the manager returns no device list.
        /// </summary>
        private bool firstUpdate = true;

        public Page1LightSource()
        {
            InitializeComponent();
            if (!DesignerProperties.GetIsInDesignMode(this)) Loaded += Page_Loaded;
        }

        //-------------------------------------------------
        #region Public

        public CalibrationLampFile CalibLampFile { get; set; }
        //-------------------------------------------------

        internal PeldaRa.Document.Document GetDocument()
        {
            // Copies each point's X into a linear nanometer x calibration and each Y into the
            // first frame, so point i maps to channel i. For points (400,10), (401,12), (402,9)
            // the calibration is [400,401,402] and the data [10,12,9]. Any exception yields null,
            // the same as having no lamp file.
            try
            {
                if (CalibLampFile == null) return null;

                int count = CalibLampFile.DataPoints.Count;

                PeldaRa.Document.Document doc = new PeldaRa.Document.Document(count, 1, 1);
                doc.xCalibration.Unit = Library.Math.Unit.Nanometer;
                doc.xCalibration.Type = Document.CalibType.Linear;
                doc.xCalibration.ValueArray = new double[count];
                for (int i = 0; i < count; i++)
                {
                    doc.xCalibration.ValueArray[i] = CalibLampFile.DataPoints[i].X;
                    doc.Frames[0].Data[i] = CalibLampFile.DataPoints[i].Y;
                }
                return doc;
            }
            catch(Exception)
            {
                return null;
            }
         }

        //-------------------------------------------------
        #endregion
        #region Private


        //-------------------------------------------------

        private void UpdateLamps()
        {
            parentControl.labelStatus.Content = "Updating calibration lamps...";
            PeldaRa.Library.Global.application.DoEvents();
            DeviceManager manager = DeviceManager.Instance();
            manager.ScanForDevices();
            ctrlLamps.Items.Clear();
            if (manager.LightSourceDevices == null) return;

            foreach (LightSourceDevice dev in manager.LightSourceDevices)
            {
                // Each entry shows model and serial number and carries the device in Tag, which
                // the selection handler reads back.
                ctrlLamps.Items.Add(new ComboBoxItem() { Content = dev.ModelName + " (" + dev.SerialNumber + ")", Tag = dev });
            }

            if (ctrlLamps.Items.Count > 0)
            {
                // Selecting the first device raises the combo box's SelectionChanged, which loads
                // that device's spectrum into the preview.
                ctrlLamps.SelectedIndex = 0;
            }

            firstUpdate = false;
            parentControl.labelStatus.Content = "";

        }

        private void UpdateLightSource()
        {
            try
            {
                if (selectedLightSource == null) return;
                

                ctrLightsourceSerialnumber.Text = selectedLightSource.SerialNumber;

                // A device without sources ends in the catch below, which hides the chart and
                // keeps the previous CalibLampFile.
                if (selectedLightSource.AvailableSources != null && selectedLightSource.AvailableSources.Count > 0)
                {
                    LightSource source = selectedLightSource.AvailableSources[0];  // First

                    CalibLampFile = new CalibrationLampFile() { Model = selectedLightSource.ModelName, SerialNumber = selectedLightSource.SerialNumber };
                    List<Point> points = new List<Point>(source.Data.Length);
                    // Point i gets X = DataStart + i * DataIncrement and Y = Data[i]. With
                    // DataStart 350 and increment 0.5, the fifth point (i = 4) sits at X 352.
                    for (int i = 0; i < source.Data.Length; i++)
                    {
                        points.Add(new Point(source.DataStart + i * source.DataIncrement, source.Data[i]));
                    }
                    CalibLampFile.DataPoints = points;

                    ctrlLightSourceChart.Update(CalibLampFile.DataPoints);
                    ctrlLightSourceChart.Visibility = Visibility.Visible;

                    // The range text shows the first and last X rounded to whole numbers, for
                    // example 350 - 1050 for 350.0 and 1049.7. An empty Data array makes points[0]
                    // throw, so the chart is hidden while CalibLampFile already holds the empty
                    // list.
                    ctrRange.Text = points[0].X.ToString("#0") + " - " + points[points.Count - 1].X.ToString("#0");
                }
                else throw new Exception();
            }
            catch (Exception)
            {
                // The chart is hidden here and made visible again by a later successful update.
                ctrlLightSourceChart.Visibility = Visibility.Hidden;
            }
            
        }




        //-------------------------------------------------

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // The PlugInControl found from this page supplies the status label used by lamp
                // scans and switch errors.
                parentControl = PeldaRa.Library.Tools.Visuals.SearchUIElement<PlugInControl>(this);

                rbFile.IsChecked = true;

                // Reloads the last remembered lamp file through the same handler the file selector
                // uses.
                if( !string.IsNullOrEmpty(Global.Settings.Normalize.CalibrationLampFilename))
                {
                    ctrlFileSelection.Filename = Global.Settings.Normalize.CalibrationLampFilename;
                    ctrlFileSelection_SelectionChanged();
                }
            }
        }

        private void btnUpdateLamps_Click(object sender, RoutedEventArgs e)
        {
            UpdateLamps();
        }

        private void ctrlLamps_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // A change that only removes items, as when the list is cleared for a rescan, has
                // no added item and leaves selectedLightSource as it was.
                if (e.AddedItems.Count > 0)
                {
                    // An entry that is not a ComboBoxItem makes item null, and the resulting
                    // exception clears selectedLightSource.
                    ComboBoxItem item = e.AddedItems[0] as ComboBoxItem;
                    selectedLightSource = item.Tag as LightSourceDevice;

                    UpdateLightSource();
                }
            }
            catch (Exception)
            {
                selectedLightSource = null;
            }
        }

        private void ctrlLightsourceSwitch_OnCheckedChanged(object sender, RoutedEventArgs e)
        {
            if (ctrlLightsourceSwitch == null || selectedLightSource == null) return;

            int res = 0;
            if (ctrlLightsourceSwitch.IsChecked)
            {
                lightSourceCom.TurnOn(selectedLightSource.SerialNumber, out res);

                // A nonzero result code counts as failure and is only reported in the status
                // label. The switch stays in its new position.
                if (res != 0)
                {
                    parentControl.labelStatus.Content = "Error switch on lightsource";
                }
            }
            else
            {
                lightSourceCom.TurnOff(selectedLightSource.SerialNumber, out res);
                if (res != 0)
                {
                    parentControl.labelStatus.Content = "Error switch off lightsource";
                }
            }
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Both groups are hidden first, so only the group of the checked button remains
            // visible.
            fileGroup.Visibility = Visibility.Hidden;
            lampGroup.Visibility = Visibility.Hidden;

            
            if(sender == rbFile)
            {
                fileGroup.Visibility = Visibility.Visible;
            }
            else if(sender == rbLamp)
            {
                lampGroup.Visibility = Visibility.Visible;
                // Scans automatically only the first time. Later rescans go through the update
                // button.
                if (firstUpdate) UpdateLamps();

            }
        }

        private void ctrlFileSelection_SelectionChanged()
        {
            if (!string.IsNullOrEmpty(ctrlFileSelection.Filename))
            {
                // The extension test is case-sensitive, so a name ending in .CLF goes to the
                // document branch.
                if (ctrlFileSelection.Filename.EndsWith(".clf"))
                {
                    CalibLampFile = CalibrationLampFile.LoadFromFile(ctrlFileSelection.Filename);
                    // A file that cannot be read or parsed, or holds no data points, leaves the old
                    // preview and settings in place.
                    if (CalibLampFile == null || CalibLampFile.DataPoints == null || CalibLampFile.DataPoints.Count == 0) return;

                    ctrLightsourceSerialnumber.Text = CalibLampFile.SerialNumber;

                    ctrlLightSourceChart.Update(CalibLampFile.DataPoints);
                    ctrlLightSourceChart.Visibility = Visibility.Visible;

                    // At least one data point is present here.
                    ctrRange.Text = CalibLampFile.DataPoints[0].X.ToString("#0") + " - " +  CalibLampFile.DataPoints[CalibLampFile.DataPoints.Count-1].X.ToString("#0");

                    // The name is remembered only after the file loaded with data points. The
                    // document branch never stores it.
                    Global.Settings.Normalize.CalibrationLampFilename = ctrlFileSelection.Filename;
                }
                else
                {
                    PeldaRa.Document.DocumentFile file = PeldaRa.Library.Global.application.Document.OpenFile(ctrlFileSelection.Filename);

                    // Serial and range are cleared first. If the document cannot be opened they
                    // stay empty while the chart keeps its previous curve.
                    ctrLightsourceSerialnumber.Text = "";
                    ctrRange.Text = "";
                    if (file != null)
                    {
                        PeldaRa.Document.Document doc = file.Documents.First();

                         double[] ar = doc.xCalibration.GetArrayByValueArray();
                         ctrRange.Text = ar[0].ToString("#0") + " - " + ar[ar.Length - 1].ToString("#0");

                        ctrlLightSourceChart.Update(ar, doc.FirstFrame.Data);
                        ctrlLightSourceChart.Visibility = Visibility.Visible;
                    }
                }
                

                // Settings are written on every non-empty selection, whichever branch ran.
                Global.SaveSettings();
            }
        }

        private void btnSaveToFile_Click(object sender, RoutedEventArgs e)
        {
            if (CalibLampFile != null)
            {
                // Suggests Model_SerialNumber as the name, with the .clf extension, starting in
                // the Data folder under the startup path.
                string filename = PeldaRa.Library.Tools.FileDialogs.SaveFileDialog(CalibLampFile.Model + "_" + CalibLampFile.SerialNumber, ".clf", "Calibration Lamp File", PeldaRa.Library.Global.StartupPath + @"Data");
                if (!string.IsNullOrEmpty(filename))
                {
                    CalibLampFile.SaveToFile(filename);
                    // The saved file becomes the lamp file reloaded on the next start.
                    Global.Settings.Normalize.CalibrationLampFilename = filename;
                    Global.SaveSettings();
                }
            }
        }


        //-------------------------------------------------
        #endregion
        //-------------------------------------------------
    }

//-------------------------------------------------

    public class CalibrationLampFile
    {
        public string Model;
        public string SerialNumber;
        /// <summary>
        /// X/Y pairs. GetDocument treats X as nanometers and Y as data values. The list starts
        /// empty, but a JSON file can still set it to null.
        /// </summary>
        public List<Point> DataPoints = new List<Point>();

        public bool SaveToFile(string filename)
        {
            try
            {
                // Type names are not written, so the JSON holds only the public fields Model,
                // SerialNumber and DataPoints.
                JsonSerializerSettings settings = new JsonSerializerSettings() { Formatting = Formatting.Indented, TypeNameHandling = TypeNameHandling.None };
                string text = JsonConvert.SerializeObject(this, Formatting.Indented, settings);
                File.WriteAllText(filename, text);

                return true;
            }
            catch (Exception)
            {
                // Any write or serialization error is reported only as false.
                return false;
            }
        }

        public static CalibrationLampFile LoadFromFile(string filename)
        {
            try
            {
                string text = File.ReadAllText(filename);

                JsonSerializerSettings settings = new JsonSerializerSettings() { Formatting = Formatting.Indented, TypeNameHandling = TypeNameHandling.None };
                var param = JsonConvert.DeserializeObject<CalibrationLampFile>(text, settings);

                return param;
            }
            catch(Exception)
            {
                // Missing, unreadable or malformed files give null. Callers must also check
                // DataPoints, which the JSON may set to null or leave empty.
                return null;
            }
        }
    }

//-------------------------------------------------
}
