/*
 * A WPF settings panel for a uEye camera detector. Init copies the detector's capabilities and
 * stored Settings into the controls, and SaveSettings copies the controls back. The event handlers
 * push single changes to the camera, such as gain and pixel clock, or copy the whole form into
 * Settings and then call the detector's own SaveSettings. While Init runs, the isInit flag keeps
 * the Click and value handlers from saving half-filled controls. Picking a binning resets
 * subsampling to "None", and the reverse also holds. A flat-field image can be captured,
 * normalized and written to a file whose name depends on the selected objective; a warning shows
 * when that file is missing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Document;
using PeldaRa.Hardware.Detector;
using System.IO;
using System.Windows.Threading;
using System.Threading;
using PeldaRa.Hardware;
using PeldaRa.Library;
using System.Diagnostics.Eventing;

namespace Detector
{
    /// <summary>
    /// Interaction logic for SettingsControl.xaml
    /// </summary>
    public partial class SettingsControl : SettingsUIBase
    {
        #region Member-Variables

        /// <summary>
        /// Set by Init from the DetectorBase it receives; every other member reads the detector's
        /// Settings, Properties and camera through this field.
        /// </summary>
        private Detector detector = null;
        /// <summary>
        /// True only while Init fills the controls. Handlers that check it return early, so the
        /// control updates made by Init do not write back into Settings or call the detector's
        /// SaveSettings.
        /// </summary>
        private bool isInit = false;

        #endregion


        #region Construction / Destruction

        public SettingsControl()
        {
            InitializeComponent();
        }

        #endregion


        #region Methods

        /// <summary>
        /// Fills every control from the detector and returns false only when the given detector is
        /// null. Call it before Exit, SaveSettings or any handler, because they all read the field
        /// it sets.
        /// </summary>
        public override bool Init(DetectorBase detector)
        {
            // The cast runs before the null check. A null argument therefore just stores null, and
            // the method returns false without touching any control.
            this.detector = (Detector)detector;
            
            if (detector == null)
                return false;

            isInit = true;

            // The binning and subsampling handlers are detached while the lists are rebuilt and
            // their selections restored. They are reattached further down, so restoring one
            // selection does not reset the other list to "None".
            ctrlBinnings.SelectionChanged -= new SelectionChangedEventHandler(ctrlBinnings_SelectionChanged);
            ctrlSubsamplings.SelectionChanged -= new SelectionChangedEventHandler(ctrlSubsamplings_SelectionChanged);

            ctrlResolution.Items.Clear();

            //Resolutions
            foreach (var format in this.detector.Properties.ImageFormatInfos)
            {
                // Both branches add an entry, so every format in ImageFormatInfos gets one.
                // Position in this list therefore matches position in ImageFormatInfos, which is
                // what ResolutionIndex relies on below.
                if (CheckFormat(format))
                {
                    // The label is the format name plus its binning factor, for example a format
                    // with factor 2 shows as "Name (2x)".
                    string str = format.FormatName + " (" + this.detector.GetBinningFactor((int)format.BinningMode).ToString() + "x)";

                    ctrlResolution.Items.Add(new ComboBoxItem()
                    { Content = str, Tag = format });
                }
                else
                {
                    string str = format.FormatName + " (" + this.detector.GetBinningFactor((int)format.BinningMode).ToString() + "x)";

                    ctrlResolution.Items.Add(new ComboBoxItem()
                    { Content = str, Tag = format, Visibility = System.Windows.Visibility.Visible });
                } 
            }
            // Restores the saved resolution by position. This only holds because every format was
            // added above, in source order.
            ctrlResolution.SelectedIndex = this.detector.Settings.ResolutionIndex;
            
            //Binning
            ctrlBinnings.Items.Clear();
            // "None" is always the first entry, at index 0. The subsampling handler resets binning
            // to index 0, so this ordering matters.
            ctrlBinnings.Items.Add(new ComboBoxItem()
            { Content = "None", Tag = uEye.Defines.BinningMode.Disable });

            // Properties.Binnings is a bit mask. Each horizontal flag that is set adds one entry,
            // tagged with the matching combined BinningMode; factors whose flag is absent are not
            // offered.
            if ((this.detector.Properties.Binnings & uEye.Defines.BinningMode.Horizontal2) != 0)
                ctrlBinnings.Items.Add(new ComboBoxItem()
                { Content = "2x", Tag = uEye.Defines.BinningMode.Binning2X });

            if ((this.detector.Properties.Binnings & uEye.Defines.BinningMode.Horizontal3) != 0)
                ctrlBinnings.Items.Add(new ComboBoxItem()
                { Content = "3x", Tag = uEye.Defines.BinningMode.Binning3X });

            if ((this.detector.Properties.Binnings & uEye.Defines.BinningMode.Horizontal4) != 0)
                ctrlBinnings.Items.Add(new ComboBoxItem()
                { Content = "4x", Tag = uEye.Defines.BinningMode.Binning4X });

            if ((this.detector.Properties.Binnings & uEye.Defines.BinningMode.Horizontal5) != 0)
                ctrlBinnings.Items.Add(new ComboBoxItem()
                { Content = "5x", Tag = uEye.Defines.BinningMode.Binning5X });

            if ((this.detector.Properties.Binnings & uEye.Defines.BinningMode.Horizontal6) != 0)
                ctrlBinnings.Items.Add(new ComboBoxItem()
                { Content = "6x", Tag = uEye.Defines.BinningMode.Binning6X });

            if ((this.detector.Properties.Binnings & uEye.Defines.BinningMode.Horizontal8) != 0)
                ctrlBinnings.Items.Add(new ComboBoxItem()
                { Content = "8x", Tag = uEye.Defines.BinningMode.Binning8X });

            if ((this.detector.Properties.Binnings & uEye.Defines.BinningMode.Horizontal16) != 0)
                ctrlBinnings.Items.Add(new ComboBoxItem()
                { Content = "16x", Tag = uEye.Defines.BinningMode.Binning16X });

            // Selects the entry whose Tag, cast to int, equals the stored Settings.Binning. If no
            // entry matches, the selection is left as it was after the list was cleared.
            for (int i = 0; i < ctrlBinnings.Items.Count; i++)
            {
                if (this.detector.Settings.Binning == (int)((ctrlBinnings.Items[i] as System.Windows.Controls.ComboBoxItem).Tag))
                {
                    ctrlBinnings.SelectedIndex = i;
                    break;
                }
            }
           
                    
            //Subsampling
            ctrlSubsamplings.Items.Clear();
            // As with binning, "None" sits at index 0, which the binning handler relies on when it
            // resets subsampling.
            ctrlSubsamplings.Items.Add(new ComboBoxItem()
            { Content = "None", Tag = uEye.Defines.SubsamplingMode.Disable });

            // Properties.Subsamplings is tested flag by flag, the same way as the binning mask
            // above.
            if ((this.detector.Properties.Subsamplings & uEye.Defines.SubsamplingMode.Horizontal2) != 0)
                ctrlSubsamplings.Items.Add(new ComboBoxItem()
                { Content = "2x", Tag = uEye.Defines.SubsamplingMode.Subsampling2X });

            if ((this.detector.Properties.Subsamplings & uEye.Defines.SubsamplingMode.Horizontal3) != 0)
                ctrlSubsamplings.Items.Add(new ComboBoxItem()
                { Content = "3x", Tag = uEye.Defines.SubsamplingMode.Subsampling3X });

            if ((this.detector.Properties.Subsamplings & uEye.Defines.SubsamplingMode.Horizontal4) != 0)
                ctrlSubsamplings.Items.Add(new ComboBoxItem()
                { Content = "4x", Tag = uEye.Defines.SubsamplingMode.Subsampling4X });

            if ((this.detector.Properties.Subsamplings & uEye.Defines.SubsamplingMode.Horizontal5) != 0)
                ctrlSubsamplings.Items.Add(new ComboBoxItem()
                { Content = "5x", Tag = uEye.Defines.SubsamplingMode.Subsampling5X });

            if ((this.detector.Properties.Subsamplings & uEye.Defines.SubsamplingMode.Horizontal6) != 0)
                ctrlSubsamplings.Items.Add(new ComboBoxItem()
                { Content = "6x", Tag = uEye.Defines.SubsamplingMode.Subsampling6X });

            if ((this.detector.Properties.Subsamplings & uEye.Defines.SubsamplingMode.Horizontal8) != 0)
                ctrlSubsamplings.Items.Add(new ComboBoxItem()
                { Content = "8x", Tag = uEye.Defines.SubsamplingMode.Subsampling8X });

            if ((this.detector.Properties.Subsamplings & uEye.Defines.SubsamplingMode.Horizontal16) != 0)
                ctrlSubsamplings.Items.Add(new ComboBoxItem()
                { Content = "16x", Tag = uEye.Defines.SubsamplingMode.Subsampling16X });
                       
            // Restores the stored subsampling by comparing Tags as ints, the same way as the
            // binning loop.
            for (int i = 0; i < ctrlSubsamplings.Items.Count; i++)
            {
                if (this.detector.Settings.Subsampling == (int)((ctrlSubsamplings.Items[i] as System.Windows.Controls.ComboBoxItem).Tag))
                {
                    ctrlSubsamplings.SelectedIndex = i;
                    break;
                }
            }        

            //Misc
            ctrlExposureTime.StepValue = 0.5;
            // The exposure editor's range and step come from the camera's reported
            // ExposureTimeRange, so the stored value is set only after the limits are in place.
            ctrlExposureTime.Minimum = this.detector.Properties.ExposureTimeRange.Minimum;
            ctrlExposureTime.Maximum = this.detector.Properties.ExposureTimeRange.Maximum;
            ctrlExposureTime.StepValue = this.detector.Properties.ExposureTimeRange.Increment;

            ctrlExposureTime.Value = this.detector.Settings.ExposureTime.Value;
            ctrlExposureAutomatic.IsChecked = this.detector.Settings.UseAutomaticExposureTime;
            // With automatic exposure on, the manual exposure editor is disabled.
            // ctrlExposureAutomatic_Click keeps this the same way.
            this.ctrlExposureTime.IsEnabled = !ctrlExposureAutomatic.IsChecked.Value;

            ctrlGain.Value = this.detector.Settings.GainValue;
            // Detach then reattach, so calling Init more than once leaves exactly one gain handler
            // subscribed.
            ctrlGain.ValueChanged -= new PeldaRa.Controls.General.Editors.DoubleValueChangedEventHandler(ctrlGainValue_ValueChanged);
            ctrlGain.ValueChanged += new PeldaRa.Controls.General.Editors.DoubleValueChangedEventHandler(ctrlGainValue_ValueChanged);
            // The pixel clock limits come from the camera before the stored value is applied, just
            // as for exposure.
            ctrlPixelclock.Minimum = this.detector.Properties.PixelClockRange.Minimum;
            ctrlPixelclock.Maximum = this.detector.Properties.PixelClockRange.Maximum;
            ctrlPixelclock.Value = this.detector.Settings.PixelclockValue;
            // Same detach-then-attach pattern as for gain, so repeated Init calls do not stack
            // pixel clock handlers.
            ctrlPixelclock.ValueChanged -= new PeldaRa.Controls.General.Editors.DoubleValueChangedEventHandler(ctrlPixelclockValue_ValueChanged);
            ctrlPixelclock.ValueChanged += new PeldaRa.Controls.General.Editors.DoubleValueChangedEventHandler(ctrlPixelclockValue_ValueChanged);
            ctrlImageFlipHorizontal.IsChecked = this.detector.Settings.FlipHorizontal;
            ctrlImageFlipVertical.IsChecked = this.detector.Settings.FlipVertical;
            ctrlImageRotate.IsChecked = this.detector.Settings.RotateImage;
            ctrlImageGrayscale.IsChecked = this.detector.Settings.Grayscale;

            ctrlGammaEnabled.IsChecked = this.detector.Settings.GammaCorrection.isEnabled;
            ctrlGammaUseSeperateColors.IsChecked = this.detector.Settings.GammaCorrection.useSeperateColors;
            ctrlGammaValue.Value = this.detector.Settings.GammaCorrection.Value;
            ctrlGammaValueR.Value = this.detector.Settings.GammaCorrection.ValueRed;
            ctrlGammaValueG.Value = this.detector.Settings.GammaCorrection.ValueGreen;
            ctrlGammaValueB.Value = this.detector.Settings.GammaCorrection.ValueBlue;

            ctrlWhiteBalanceEnabled.IsChecked = this.detector.Settings.WhiteBalance.isEnabled; 
            ctrlWhiteBalanceValueR.Value = this.detector.Settings.WhiteBalance.FactorRed; 
            ctrlWhiteBalanceValueG.Value = this.detector.Settings.WhiteBalance.FactorGreen; 
            ctrlWhiteBalanceValueB.Value = this.detector.Settings.WhiteBalance.FactorBlue; 

            ctrlBinnings.SelectionChanged += new SelectionChangedEventHandler(ctrlBinnings_SelectionChanged);
            ctrlSubsamplings.SelectionChanged += new SelectionChangedEventHandler(ctrlSubsamplings_SelectionChanged);

            ctrlFlatfieldEnabled.IsChecked = this.detector.Settings.Flatfield.isEnabled;
            // Shows the objective that names the flat-field file, or "None" when no objective is
            // selected; CheckFlatfieldFile uses the same choice.
            if (Global.Hardware.SelectedObjective != null)
                ctrlFlatfieldSelectedObjective.Text = Global.Hardware.SelectedObjective.ToString();
            else
                ctrlFlatfieldSelectedObjective.Text = "None";

            if (Global.Hardware.ControlSelectedObjective != null)
            {
                // Subscribes to objective changes on the shared hardware control so the flat-field
                // label and file check follow the objective. The -= keeps repeated Init calls from
                // adding duplicates.
                Global.Hardware.ControlSelectedObjective.SelectionChanged -= new System.Windows.Controls.SelectionChangedEventHandler(controlSelectedObjective_SelectionChanged);
                Global.Hardware.ControlSelectedObjective.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(controlSelectedObjective_SelectionChanged);
            }

            // Sets Settings.Flatfield.Filename for the current objective and shows or hides the
            // missing-file warning.
            CheckFlatfieldFile();

            isInit = false;

            return true;
        }

        /// <summary>
        /// Accepts a format only if its width and height divide the sensor's maximum width and
        /// height with no remainder. Example: a 2560x1920 sensor accepts 1280x960 (both remainders
        /// 0) but rejects a 1000-wide format, because 2560 % 1000 = 560.
        /// </summary>
        private bool CheckFormat(uEye.Types.ImageFormatInfo format)
        {

            int BinningFactor = detector.GetBinningFactor((int)format.BinningMode);

            int Rest = 0;
            Math.DivRem(detector.Properties.SensorInfo.MaxSize.Width, format.Size.Width, out Rest);
            if (Rest > 0) return false;
            Math.DivRem(detector.Properties.SensorInfo.MaxSize.Height, format.Size.Height, out Rest);
            if (Rest > 0) return false;
            return true;
        }

        /// <summary>
        /// Leaving the panel copies the controls into detector.Settings; the detector's own
        /// SaveSettings is not called here.
        /// </summary>
        public override void Exit()
        {
            SaveSettings();
        }

        /// <summary>
        /// Refreshes only the red, green and blue gamma editors from Settings, and does nothing
        /// while Init is running. Any exception is swallowed, so a missing detector leaves the
        /// editors unchanged.
        /// </summary>
        public void InitGammaValuesOnly()
        {
            if (isInit) return;
            try
            {
                ctrlGammaValueR.Value = detector.Settings.GammaCorrection.ValueRed;
                ctrlGammaValueG.Value = detector.Settings.GammaCorrection.ValueGreen;
                ctrlGammaValueB.Value = detector.Settings.GammaCorrection.ValueBlue;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Refreshes only the three white-balance factor editors from Settings, with the same Init
        /// guard and the same silent failure as the gamma version.
        /// </summary>
        public void InitWhiteBalanceValuesOnly()
        {
            if (isInit) return;
            try
            {
                ctrlWhiteBalanceValueR.Value = detector.Settings.WhiteBalance.FactorRed; 
                ctrlWhiteBalanceValueG.Value = detector.Settings.WhiteBalance.FactorGreen; 
                ctrlWhiteBalanceValueB.Value = detector.Settings.WhiteBalance.FactorBlue; 
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Copies every control into detector.Settings, the reverse of Init. It returns early when
        /// no detector has been set. It writes to the Settings object only; the callers below call
        /// detector.SaveSettings themselves afterwards.
        /// </summary>
        public override void SaveSettings()
        {
            if (detector == null)
                return;

            detector.Settings.ResolutionIndex = ctrlResolution.SelectedIndex;
            // The selected item's Tag holds the mode value, and it is stored as an int so that
            // Init can later match it against each item's Tag.
            detector.Settings.Binning = (int)((ctrlBinnings.SelectedItem as System.Windows.Controls.ComboBoxItem).Tag);
            detector.Settings.Subsampling = (int)((ctrlSubsamplings.SelectedItem as System.Windows.Controls.ComboBoxItem).Tag);

            //Misc
            detector.Settings.GainValue = (int)ctrlGain.Value;
            // Gain and pixel clock are truncated to whole numbers when stored, for example 5.7
            // becomes 5.
            detector.Settings.PixelclockValue = (int)ctrlPixelclock.Value;
            detector.Settings.ExposureTime.Value = ctrlExposureTime.Value;
            detector.Settings.UseAutomaticExposureTime = (bool)ctrlExposureAutomatic.IsChecked;
            detector.Settings.FlipHorizontal = (bool)ctrlImageFlipHorizontal.IsChecked;
            detector.Settings.FlipVertical = (bool)ctrlImageFlipVertical.IsChecked;
            detector.Settings.RotateImage = (bool)ctrlImageRotate.IsChecked;
            detector.Settings.Grayscale = (bool)ctrlImageGrayscale.IsChecked;

            detector.Settings.GammaCorrection.isEnabled = ctrlGammaEnabled.IsChecked.Value;
            detector.Settings.GammaCorrection.useSeperateColors = ctrlGammaUseSeperateColors.IsChecked.Value;
            detector.Settings.GammaCorrection.Value = ctrlGammaValue.Value;
            detector.Settings.GammaCorrection.ValueRed = ctrlGammaValueR.Value;
            detector.Settings.GammaCorrection.ValueGreen = ctrlGammaValueG.Value;
            detector.Settings.GammaCorrection.ValueBlue = ctrlGammaValueB.Value;

            detector.Settings.WhiteBalance.isEnabled = ctrlWhiteBalanceEnabled.IsChecked.Value;
            detector.Settings.WhiteBalance.FactorRed = ctrlWhiteBalanceValueR.Value;
            detector.Settings.WhiteBalance.FactorGreen = ctrlWhiteBalanceValueG.Value;
            detector.Settings.WhiteBalance.FactorBlue = ctrlWhiteBalanceValueB.Value;

            // Falls gerade ein anderes Objektiv ausgewählt ist.
            CheckFlatfieldFile();
        }

        /// <summary>
        /// Builds the flat-field file name from the cameras settings path and the selected
        /// objective, replacing ';' with '_' in the objective's text, and stores it in Settings. It
        /// returns true and hides the warning when the file exists. Any failure, including a
        /// missing file or a missing detector, lands in the catch block, which shows the warning
        /// and returns false.
        /// </summary>
        public bool CheckFlatfieldFile()
        {
            try
            {
                // Prüfen ob Flatfieldfile im Ordner ist, sonst warnen
                if (Global.Hardware.SelectedObjective != null)
                    detector.Settings.Flatfield.Filename = PeldaRa.Library.Global.SettingsCamerasPath + "IDS_Flatfield_" + Global.Hardware.SelectedObjective.ToString().Replace(";", "_") + ".tvb";
                else
                    detector.Settings.Flatfield.Filename = PeldaRa.Library.Global.SettingsCamerasPath + "IDS_Flatfield.tvb";
                // A missing file is turned into an exception so it ends up on the same warning
                // path as every other failure.
                if (!System.IO.File.Exists(detector.Settings.Flatfield.Filename)) throw new Exception();
                ctrlFlatfieldWarning.Visibility = System.Windows.Visibility.Collapsed;
                return true;
            }
            catch (Exception)
            {
                ctrlFlatfieldWarning.Visibility = System.Windows.Visibility.Visible;
                return false;
            }
        }

        #endregion


        #region Events

        /// <summary>
        /// Toggling gamma correction copies the whole form into Settings and then calls the
        /// detector's SaveSettings. Nothing is saved while Init runs, and errors are ignored.
        /// </summary>
        private void ctrlGammaEnabled_Click(object sender, RoutedEventArgs e)
        {
            if (isInit) return;
            try
            {
                SaveSettings();
                detector.SaveSettings();
            }
            catch
            { }
        }

        /// <summary>
        /// Saves the form only while Settings.DoGammaCorrection is false. A value change that
        /// arrives while that flag is set is not saved.
        /// </summary>
        private void ctrlGammaValue_ValueChanged(object sender, PeldaRa.Controls.General.Editors.DoubleValueChangedEventArgs e)
        {
            if ((detector == null) || (isInit)) return;
            if (!detector.Settings.DoGammaCorrection)
            {
                try
                {
                    SaveSettings();
                    detector.SaveSettings();
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Start only sets DoGammaCorrection. Reset sets the three channel values to 0 and copies
        /// them into the editors while DoGammaCorrection is true, so the value handler skips saving
        /// during that update; it then clears the flag.
        /// </summary>
        private void btnGamma_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender == btnGammaStart)
                {
                    detector.Settings.DoGammaCorrection = true;
                }
                else if (sender == btnGammaReset)
                {
                    detector.Settings.GammaCorrection.ValueRed = 0;
                    detector.Settings.GammaCorrection.ValueGreen = 0;
                    detector.Settings.GammaCorrection.ValueBlue = 0;
                    detector.Settings.DoGammaCorrection = true;
                    ctrlGammaValueR.Value = detector.Settings.GammaCorrection.ValueRed;
                    ctrlGammaValueG.Value = detector.Settings.GammaCorrection.ValueGreen;
                    ctrlGammaValueB.Value = detector.Settings.GammaCorrection.ValueBlue;
                    detector.Settings.DoGammaCorrection = false;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Same save path as the gamma toggle: copy the form into Settings, call the detector's
        /// SaveSettings, and ignore errors.
        /// </summary>
        private void ctrlWhiteBalanceEnabled_Click(object sender, RoutedEventArgs e)
        {
            if (isInit) return;
            try
            {
                SaveSettings();
                detector.SaveSettings();
            }
            catch
            { }
        }
        
        /// <summary>
        /// Saves only while Settings.DoWhiteBalance is false, so value changes made while the flag
        /// is set are not written.
        /// </summary>
        private void ctrlWhiteBalance_ValueChanged(object sender, PeldaRa.Controls.General.Editors.DoubleValueChangedEventArgs e)
        {
            if ((detector == null) || (isInit)) return;
            if (!detector.Settings.DoWhiteBalance)
            {
                try
                {
                    SaveSettings();
                    detector.SaveSettings();
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Start sets DoWhiteBalance. Reset sets every factor to 1.0 and copies them into the
        /// editors while DoWhiteBalance is true, so the value handler does not save during that
        /// update; it then clears the flag.
        /// </summary>
        private void btnWhiteBalance_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender == btnWhiteBalanceStart)
                {
                    detector.Settings.DoWhiteBalance = true;
                }
                else if (sender == btnWhiteBalanceReset)
                {
                    detector.Settings.WhiteBalance.FactorRed = 1.0;
                    detector.Settings.WhiteBalance.FactorGreen = 1.0;
                    detector.Settings.WhiteBalance.FactorBlue = 1.0;
                    detector.Settings.DoWhiteBalance = true;
                    ctrlWhiteBalanceValueR.Value = detector.Settings.WhiteBalance.FactorRed;
                    ctrlWhiteBalanceValueG.Value = detector.Settings.WhiteBalance.FactorGreen;
                    ctrlWhiteBalanceValueB.Value = detector.Settings.WhiteBalance.FactorBlue;
                    detector.Settings.DoWhiteBalance = false;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Applies the gain to the camera at once, then saves the form. The cast applies before the
        /// multiplication, so an editor value of 5.7 becomes 5 and then 50 is sent as the master
        /// gain factor. Unlike the Click handlers, this one does not check isInit.
        /// </summary>
        private void ctrlGainValue_ValueChanged(object sender, PeldaRa.Controls.General.Editors.DoubleValueChangedEventArgs e)
        {
            if (detector == null) return;
            var res = detector.cam.Gain.Hardware.Factor.SetMaster((int)ctrlGain.Value * 10);
            try
            {
                SaveSettings();
                detector.SaveSettings();
            }
            catch
            { }
        }
        
        /// <summary>
        /// Sends the truncated pixel clock value straight to the camera's timing, then saves the
        /// form the same way as the gain handler.
        /// </summary>
        private void ctrlPixelclockValue_ValueChanged(object sender, PeldaRa.Controls.General.Editors.DoubleValueChangedEventArgs e)
        {
            if (detector == null) return;
            var res = detector.cam.Timing.PixelClock.Set((int)ctrlPixelclock.Value);
            try
            {
                SaveSettings();
                detector.SaveSettings();
            }
            catch
            { }
        }
        
        /// <summary>
        /// Binning and subsampling are mutually exclusive here: choosing a binning forces
        /// subsampling back to "None". Both handlers are detached around the change so the
        /// subsampling handler does not fire and reset the binning just chosen.
        /// </summary>
        private void ctrlBinnings_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ctrlBinnings.SelectionChanged -= new SelectionChangedEventHandler(ctrlBinnings_SelectionChanged);
            ctrlSubsamplings.SelectionChanged -= new SelectionChangedEventHandler(ctrlSubsamplings_SelectionChanged);

            ctrlSubsamplings.SelectedIndex = 0;
            
            ctrlBinnings.SelectionChanged += new SelectionChangedEventHandler(ctrlBinnings_SelectionChanged);
            ctrlSubsamplings.SelectionChanged += new SelectionChangedEventHandler(ctrlSubsamplings_SelectionChanged);
        }


        /// <summary>
        /// The mirror of the binning handler: choosing a subsampling forces binning back to "None",
        /// with both handlers detached around the change.
        /// </summary>
        private void ctrlSubsamplings_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ctrlBinnings.SelectionChanged -= new SelectionChangedEventHandler(ctrlBinnings_SelectionChanged);
            ctrlSubsamplings.SelectionChanged -= new SelectionChangedEventHandler(ctrlSubsamplings_SelectionChanged);
            
            ctrlBinnings.SelectedIndex = 0;

            ctrlBinnings.SelectionChanged += new SelectionChangedEventHandler(ctrlBinnings_SelectionChanged);
            ctrlSubsamplings.SelectionChanged += new SelectionChangedEventHandler(ctrlSubsamplings_SelectionChanged);
        }

        /// <summary>
        /// Stores the enable flag directly in Settings, without the full SaveSettings, then
        /// re-checks whether the file for the current objective exists.
        /// </summary>
        private void ctrlFlatfieldEnabled_Click(object sender, RoutedEventArgs e)
        {
            detector.Settings.Flatfield.isEnabled = ctrlFlatfieldEnabled.IsChecked.Value;
            CheckFlatfieldFile();
        }

        /// <summary>
        /// Runs when the shared objective selection changes. It updates the label, re-derives the
        /// flat-field file name and warning, and sets the detector's widthFlatfield to 0.
        /// </summary>
        private void controlSelectedObjective_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (Global.Hardware.SelectedObjective != null)
                ctrlFlatfieldSelectedObjective.Text = Global.Hardware.SelectedObjective.ToString();
            else
                ctrlFlatfieldSelectedObjective.Text = "None";
            CheckFlatfieldFile();
            detector.widthFlatfield = 0;
        }

        /// <summary>
        /// Captures a new flat-field reference for the current objective and writes it to the file
        /// named in Settings. It first saves the form, then sets Binning and Subsampling in
        /// Settings to 0 before asking the detector to set up acquisition; nothing is captured if
        /// that setup fails.
        /// </summary>
        private void ctrlFlatfield_Click(object sender, RoutedEventArgs e)
        {
            SaveSettings();

            detector.Settings.Binning = 0;
            detector.Settings.Subsampling = 0;
            if (detector.SetupAcquisition(false, false))
            {
                System.Threading.Thread.Sleep(200);    //Need time to stabilize after shutdown and restart.
                PeldaRa.Document.Frame frame = detector.AcquireFrame();

                // The reference is stored as a single grayscale channel, whatever the camera's
                // colour mode is.
                frame.Data = frame.GetDataAsGrayscale(PeldaRa.Document.ColorMode.Grayscale);

                // Möglichst starkes Binning für im Anschluss möglichst schnelle Smoothing Befehle
                // Den größten Faktor aus 8, 4, 2 suchen, der X und Y der Frame Größe teilt
                int xDim = frame.xDim;
                // Example: a 1280x1024 frame divides by 8 on both axes and gets factor 8. A
                // 1100x800 frame fails at 8 (1100 % 8 = 4) but passes at 4. If both sides are odd,
                // the loop ends at 1, which means no binning.
                int yDim = frame.yDim;
                int Factor = 8;
                while (Factor != 1)
                {
                    if ((xDim % Factor == 0) && (yDim % Factor == 0))
                    {
                        break;
                    }
                    Factor /= 2;
                }
                frame.Binning(Factor, Factor);

                // Smoothing uses the radius and iteration count stored in the flat-field settings,
                // applied to the binned frame.
                frame.Smoothing(null, detector.Settings.Flatfield.SmoothingRadius, detector.Settings.Flatfield.SmoothingIterations, true);

                // The frame has to be normalized!
                frame.DivideValue(frame.MaxValue);

                //Normiertes Flatfield wird mit WriteBinaryFile abgespeichert.
                Document document = new Document(frame);
                // Writes the normalized frame, wrapped in a Document, to the file name set by
                // CheckFlatfieldFile. The check that follows then hides the missing-file warning.
                document.WriteBinaryFile(detector.Settings.Flatfield.Filename);
                CheckFlatfieldFile();
            }
        }

        /// <summary>
        /// Only enables or disables the manual exposure editor. The automatic flag itself reaches
        /// Settings through the next SaveSettings call.
        /// </summary>
        private void ctrlExposureAutomatic_Click(object sender, RoutedEventArgs e)
        {
            this.ctrlExposureTime.IsEnabled = !ctrlExposureAutomatic.IsChecked.Value;
        }

        #endregion

    }
}
