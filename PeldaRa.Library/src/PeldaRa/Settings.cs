using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using System.Windows;
using PeldaRa;
using System.Windows.Media;
using PeldaRa.Document;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem.MotorizedStage;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Library.Math;

namespace PeldaRa
{
    /// <summary>
    /// Stores all settings of the software.
    /// 
    /// Makes use of the serializable attributes .NET: it is thus possible to store the settings by simple XML serialization. 
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// Specifies the name of the settings that should be used when the application starts. However,
        /// not only the 'Settings' file contains the mentioned settings, but also other files which are
        /// marked with this string.
        /// </summary>
        public string ActiveConfiguration = "Configuration";
        /// <summary>
        /// XmlSerializer writes every public field as an element. The initializers act as defaults:
        /// an element missing from the file keeps its initial value, so a newly added field loads
        /// with its default from an older file. Renaming a field changes its element name and drops
        /// the stored value on the next load.
        /// </summary>
        public SettingsGeneral General = new SettingsGeneral();
        public SettingsStartup Startup = new SettingsStartup();
        public SettingsUserInterface UserInterface = new SettingsUserInterface();
        public SettingsColors Colors = new SettingsColors();
        public SettingsHardware Hardware = new SettingsHardware();
        public SettingsDocControlView DocControlView = new SettingsDocControlView();
        public SettingsPeakSearch PeakSearch = new SettingsPeakSearch();
        public SettingsSmoothing EditSmoothing = new SettingsSmoothing();
        public SettingsSpikes Spikes = new SettingsSpikes();
        public SettingsBackgroundSubtracion BackgroundSubtracion = new SettingsBackgroundSubtracion();
        public SettingsFileExport FileExport = new SettingsFileExport();

        
        public SettingsAcquisitionGeneral AcquisitionGeneral = new SettingsAcquisitionGeneral();

        public SettingsAcquisitionCorrections AcquisitionOnlineCorrections = new SettingsAcquisitionCorrections();
        /// <summary>
        /// Default colors set of light theme - always present and never serialized in settings.xml file. This colors are used for new installation and resize if needed.
        /// </summary>
        public ApplicationColorSet ColorsLightTheme = new ApplicationColorSet(Themes.Light);
        /// <summary>
        /// Default colors set of dark theme - always present and never serialized in settings.xml file. This colors are used for new installation and resize if needed.
        /// </summary>
        public ApplicationColorSet ColorsDarkTheme = new ApplicationColorSet(Themes.Dark);

        /// <summary>
        /// Reads the settings from the XML configuration file.
        /// </summary>
        /// <param name="settings">Specifies the object where the read data is stored in.</param>
        /// <returns>True if settings were loaded properly, otherwise false.</returns>
        public bool Load(ref Settings settings)
        {
            // The file name is appended to Global.SettingsPath by plain concatenation, so the path
            // must end with a separator. A missing or unreadable file returns false. Load writes
            // into the ref argument, not into this instance.
            try
            {
                XmlSerializer xml = new XmlSerializer(typeof(Settings));
                TextReader tr = new StreamReader(@Global.SettingsPath + "settings.xml");


                // On success the caller's reference is replaced by a new object; if reading or
                // parsing fails, it is left as it was.
                settings = (Settings)xml.Deserialize(tr);

                tr.Close();
                return true;
            }
            catch (Exception ex)
            {
                // The message is not passed on; the false return is the only failure signal.
                string s = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Writes the settings to the XML configuration file.
        /// </summary>
        /// <param name="settings">Settings to be written to XML configuration file.</param>
        /// <returns>True if successful, otherwise false.</returns>
        public bool Save(Settings settings)
        {
            // Serializes the passed settings, not this instance, to the same file Load reads.
            try
            {
                XmlSerializer xml = new XmlSerializer(typeof(Settings));


                // StreamWriter creates the file or overwrites an existing one.
                TextWriter tw = new StreamWriter(@Global.SettingsPath + "settings.xml");
                xml.Serialize(tw, settings);
                tw.Close();
                return true;
            }
            catch (Exception ex)
            {
                string s = ex.Message;
                return false;
            }
        }
    }

    /// <summary>
    /// Window, language and ribbon state kept between sessions.
    /// </summary>
    public class SettingsUserInterface
    {
        /// <summary>
        /// Stores the last window state of the software main window.
        /// </summary>
        public WindowState WindowState = WindowState.Maximized;

        /// <summary>
        /// Stores the last position of the software main window.
        /// </summary>
        public Point WindowPosition = new Point(0.0, 0.0);

        /// <summary>
        /// Gets the size of the currently active window.
        /// </summary>
        public Size WindowSize = new Size(1024, 768);

        /// <summary>
        /// Defines the currently selected language of the software.
        /// </summary>
        public string Language = "English";

        /// <summary>
        /// Defines the currently selected resource file of the software in the developing state.
        /// </summary>
        public string RecourceFile = "lang.en.resources";

        /// <summary>
        /// Stores the list of recent files (most frequently used files).
        /// </summary>
        public string RecentFileList = "";

        /// <summary>
        /// Stores the last window layout of the software main window.
        /// </summary>
        public string Layout = "";

        /// <summary>
        /// Specifies whether the ribbon is minimized/collapsed or not.
        /// </summary>
        public bool RibbonMinimized = false;

        /// <summary>
        /// Which Ribbon controls on the main window are visible (-> UI is customizable).
        /// </summary>
        public List<ButtonControl> UIButtonControls = new List<ButtonControl>();
    }

    /// <summary>
    /// Defines which button controls are visible.
    /// </summary>
    public class ButtonControl
    {
        /// <summary>
        /// Identifier of controls, such as button 'Scaling'
        /// </summary>
        public string Identifier = "";

        /// <summary>
        /// True of button is visible, otherwise false.
        /// </summary>
        public bool IsVisible = true;
    }

    /// <summary>
    /// Saves selected software colors.
    /// </summary>
    public class SettingsColors
    {
        /// <summary>
        /// Defines the color of the graph viewer area.
        /// </summary>
        public Color GraphBackground = System.Windows.Media.Colors.Black;

        /// <summary>
        /// Defines the color of the main graph.
        /// </summary>
        public Color Graph = System.Windows.Media.Colors.Magenta;

        /// <summary>
        /// Defines the color of the text in the graph.
        /// </summary>
        public Color GraphText = System.Windows.Media.Colors.Yellow;

        /// <summary>
        /// Defines the color of the cursors in the graph.
        /// </summary>
        public Color GraphCursor = System.Windows.Media.Colors.Lime;

        /// <summary>
        /// Saves all available color filters.
        /// </summary>
        public List<SettingsColorFilter> ColorFilters = new List<SettingsColorFilter>();
    }

    /// <summary>
    /// Specifies a color filter.
    /// </summary>
    public class SettingsColorFilter
    {
        /// <summary>
        /// Returns a color filter for PeldaRaControl.
        /// </summary>
        /// <returns>Color filter.</returns>
        public ColorFilter GetColorFilter()
        {
            // Fewer than two colors are padded so the table always has at least two entries: none
            // gives black to white, one gives that color at both ends.
            ColorFilter cf = new ColorFilter();
            if (Colors.Count == 0)
                cf.ColorTable = new Color[] { System.Windows.Media.Colors.Black, System.Windows.Media.Colors.White };
            else if (Colors.Count == 1)
                cf.ColorTable = new Color[] { Colors[0], Colors[0] };
            else
                cf.ColorTable = Colors.ToArray();
            cf.GenerateLookupTable(cf.ColorTable, 4096);
            return cf;
        }

        /// <summary>
        /// Specifies the name of the color filter.
        /// </summary>
        public string Name = "filter";

        /// <summary>
        /// Specifies the content of the color filter.
        /// </summary>
        public List<Color> Colors = new List<Color>();

        /// <summary>
        /// Specifies whether the color filter can be edited and/or deleted or not.
        /// </summary>
        public bool CanEdit = true;
    }

    /// <summary>
    /// Saves hardware-related settings.
    /// </summary>
	public class SettingsHardware
    {
        /// <summary>
        /// Saves the name of the default camera driver to be used.
        /// </summary>
        public string DefaultCameraDriverName = "";

        /// <summary>
        /// Saves the name of the default camera to be used.
        /// </summary>
        public string DefaultCameraName = "";

        /// <summary>
        /// Saves the filename of the default frame to be used.
        /// </summary>
        public string DefaultDeviceSettingsFile = "";

        /// <summary>
        /// Saves settings of autofocus functionality used in GridMode. 
        /// </summary>
        public SettingsAutofocus MotorizedStageAutofocusSettings = new SettingsAutofocus();

    }

    /// <summary>
    /// Saves all general settings.
    /// </summary>
	public class SettingsGeneral
    {
        /// <summary>
        /// True of the moving window settings are set to MovingWindow.
        /// </summary>
        public bool IsDoubleMode = false;

        /// <summary>
        /// Defines the default unit used within the software. Important for the x-axis of the graph.
        /// </summary>
        public Unit DefaultUnit = Unit.Nanometer;

        /// <summary>
        /// Gets or sets the default plugin to be used for save, close or open processes when no plugin is specified.
        /// </summary>
        public string DefaultPlugIn = "None";

        /// <summary>
        /// Matches the default PluginExtension of SettingsFileExport.
        /// </summary>
        public string DefaultFileType = "tvf";

		/// <summary>
		/// The named remoting channel and the IP channel each have their own enable flag and
		/// default to different ports, 8000 and 8001.
		/// </summary>
		public bool RemotingIsEnabled = false;
		public string RemotingCommunicationName = "VistaControl";
        public int RemotingCommunicationPort = 8000;
        public bool RemotingIPIsEnabled = false;
        public int RemotingIPCommunicationPort = 8001;
        public bool LaserPowerCalculationIsEnabled = false;
        public bool AcquisitionImagingButtonIsEnabled = false;

        /// <summary>
        /// Specifies whether special spectroscopy functions should be available or not.
        /// </summary>
        public bool AcquisitionSpectrometerSpecialMode = false;
        public string ActiveSetup = "";
        public string Theme = "MetroDark";

        public bool UseBeginnerExpertMode = false;
        public bool UseBeginnerModeAsDefault = false;
        public bool MoveFilterWheelsAtStartup = false;

        /// <summary>
        /// LastFilename written and read by SaveAttachment() and ReadAttachment()
        /// LastFilename - is a path and filename to import from (Excitation Profile, Excitation Corrections, Emission Corrections) or export to (Excitation Profile)
        /// </summary>
        public string LastFilename = "";

    }


    /// <summary>
    /// Saves all startup settings.
    /// </summary>
    public class SettingsStartup
    {
        public bool StartupHardwareSearchForUSBDevices = true;
    }

    /// <summary>
    /// Base class defining all settings of PeldaRaControl.
    /// </summary>
    public class SettingsDocControlView
    {
        /// <summary>
        /// One AxisSetting per axis, each with its own range, label and scaling flags.
        /// </summary>
        public AxisSetting xAxis = new AxisSetting();
        public AxisSetting yAxis = new AxisSetting();
        public AxisSetting zAxis = new AxisSetting();

        public SettingsDefaultView ViewDefault = new SettingsDefaultView();
        public SettingsTimeView ViewTime = new SettingsTimeView();
        public SettingsStageView ViewStage = new SettingsStageView();
        /// <summary>
        /// Gets or sets the smoothing used to visualize the data points.
        /// </summary>
        public int AntialiasingFactor = 4;

        /// <summary>
        /// True if SoftwareRenderer is turnedon (better quality, slower) or false if HardwareRenderer is used (low quality, faster).
        /// </summary>
        public bool UseSoftwareRenderer = false;
    }

    /// <summary>
    /// Saves all settings related to the peak search algorithm.
    /// </summary>
    public class SettingsPeakSearch
    {
        /// <summary>
        /// Defines the maximum number of peaks to be found during a peak search process.
        /// </summary>
        public int maxPeaks = 20;

        /// <summary>
        /// Graph is spiked: enables a value (max intensity) to be located, which is not given as data (x,y) array.
        /// </summary>
        public bool ManualMode = false;

        /// <summary>
        /// Describes the peak threshold, i.e. the peak intensity must exceed 'Threshold' times 'Average' in oder to be founda as a peak. Usually, a value of 25 is suitable.
        /// </summary>
        public double Threshold = 2;

        /// <summary>
        /// True, if the data is smoothed before peak search is executed (smoothing settings see below).
        /// </summary>
        public bool useSmoothing = true;

        /// <summary>
        /// Defines the smoothing radius. 5 may be used as value.
        /// </summary>
        public double SmoothingRadius = 5;

        /// <summary>
        /// Specifies the number of iterations of the smoothing process.
        /// </summary>
        public int SmoothingIterations = 10;

        /// <summary>
        /// If true, only the maximum peak is searched.
        /// </summary>
        public bool useMaximumPeakOnly = false;
    }

    /// <summary>
    /// Saves all settings related to the PeldaRaControl smoothing process.
    /// </summary>
    public class SettingsSmoothing
    {
        /// <summary>
        /// Defines the smoothing radius. 5 is used as standard value.
        /// </summary>
        public double Radius = 5;

        /// <summary>
        /// Specifies the number of iterations of the smoothing process.
        /// </summary>
        public int Iterations = 1;

        /// <summary>
        /// True if imaging mode is enabled.
        /// </summary>
        public bool ImagingMode = false;
    }

    /// <summary>
    /// Saves all settings related to the background subtraction functionality.
    /// </summary>
    public class SettingsBackgroundSubtracion
    {
        /// <summary>
        /// Defines the smoothing radius of the background.
        /// </summary>
        public double Radius = 20;
    }

    /// <summary>
    /// Saves all settings related to the spike removal process.
    /// </summary>
    public class SettingsSpikes
    {
        /// <summary>
        /// Specifies the number of iterations of the background fitting process.
        /// </summary>
        public int MaxIterations = 1;

        /// <summary>
        /// Specifies the maximum half width accepted by the check routine.
        /// </summary>
        public double MaxHalfWidth = 4;
    }

    /// <summary>
    /// Saves all settings related to each axis of PeldaRaControl.
    /// </summary>
    public class AxisSetting
    {
        /// <summary>
        /// True if axis is enabled.
        /// </summary>
        public bool IsEnabled = true;

        /// <summary>
        /// Saves whether data points are located in normal or reversed order.
        /// </summary>
        public bool IsReversed = false;

        /// <summary>
        /// Stores the field mode index. 
        /// </summary>
        public int ModeIndex = 0;

        /// <summary>
        /// If 'Fixed' is selected, then, this value holds the start value of the range
        /// </summary>
        public double Range1 = 0;

        /// <summary>
        /// If 'Fixed' is selected, then, this value holds the stop value of the range
        /// </summary>
        public double Range2 = 0;

        /// <summary>
        /// Stores the label of the given axis.
        /// </summary>
        public string Label = "";
        /// <summary>
        /// If 'AutoScale' is selected, the highest 5% of the data values are discarded.
        /// </summary>
        public bool Scale95 = false;
        public bool Logarithmic = false;
    }

    /// <summary>
    /// Saves settings related to the controlview when shown in default mode.
    /// </summary>
    public class SettingsDefaultView
    {

    }

    /// <summary>
    /// Saves settings related to the controlview when shown in Timemode.
    /// </summary>
    public class SettingsTimeView
    {
        /// <summary>
        /// Stores the Index of the TimeView Integral.
        /// </summary>
        public int Integral = 1;
    }

    /// <summary>
    /// Saves settings related to the controlview when shown in Stagemode.
    /// </summary>
    public class SettingsStageView
    {
        /// <summary>
        /// Index of DataView - Depricated
        /// </summary>
        public int DataViewIndex = 0;

        /// <summary>
        /// Stores settings of the stageview positionview.
        /// </summary>
        public SettingsStageViewPosition PositionView = new SettingsStageViewPosition();
    }

    /// <summary>
    /// Saves settings related to the controlview SubView when shown in Stagemode.
    /// </summary>
    public class SettingsStageViewPosition
    {
        /// <summary>
        /// Defines whether the positionview is flipped vertical or not. Currently ignored as scanStage grid always seems to move from bottom to top.
        /// </summary>
        public bool FlipVertical = false;

        /// <summary>
        /// True if the SubView is enabled.
        /// </summary>
        public bool IsEnabled = false;

        /// <summary>
        /// Stores the size of the PositionView SubView Window.
        /// </summary>
        public Size WindowSize = new Size(10, 10);

        /// <summary>
        /// Stores the last position of the PositionView SubView Window.
        /// </summary>
        public Point Offset = new Point();
    }

    /// <summary>
    /// Specifies the settings of an export file.
    /// </summary>
    public class SettingsFileExport
    {
        /// <summary>
        /// Defines the file extension used when saving a file.
        /// </summary>
        public string PluginExtension = "tvf";

        /// <summary>
        /// Saves the filename used during saving the file.
        /// </summary>
        public string Filename = "";
    }

    /// <summary>
    /// Saves all settings related to the acquisition UI.
    /// </summary>
    public class SettingsAcquisitionGeneral
    {
        /// <summary>
        /// Stores the name of the data file in which all acquired spectra are stored
        /// </summary>
        public string DataFileName = "";

        /// <summary>
        /// Acquisition's Acquire Tab - data file type index, 0 for TVF (VistaControl), 1 RSI1-compatible
        /// </summary>
        public int DataFileTypeIndex = 0;

        /// <summary>
        /// Stores the related flag of the overwrite confimration message relating to the data file name.
        /// </summary>
        public bool DataFileConfirmBeforeOverwriting = true;

        /// <summary>
        /// Determines whether the data file number shall be incremented after saving all spectra.
        /// </summary>
        public bool IsDataFileIncrementEnabled = false;

        /// <summary>
        /// Determines by how much the data file number shall be incremented after saving all spectra.
        /// </summary>
        public int DataFileIncrementValue = 0;
    }

    /// <summary>
    /// Saves all settings relating to the data correction functinalitites during acquisition time.
    /// </summary>
    public class SettingsAcquisitionCorrections
    {
        /// <summary>
        /// Defines whether cosmic ray removal shall be performed after acquisition or not.
        /// </summary>
        public bool CosmicRayRemoval = false;

        /// <summary>
        /// Defines whether cosmic ray removal shall be performed after accumulations or not.
        /// </summary>
        public bool CosmicRayRemovalAfterAccumulations = false;
    }
}
