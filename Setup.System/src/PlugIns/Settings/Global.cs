using System.Windows;
using System.Windows.Controls;
using PeldaRa.Library.PlugInSystem;

namespace PeldaRa.PlugIns.Settings
{
    /// <summary>
    /// Shared state of the settings plug-in: the open panels and the objects they edit, small UI
    /// helpers, and the application, hardware and paths of the core's Global.
    /// </summary>
    public static class Global
    {
        public static IApplication application
        {
            get { return PeldaRa.Library.Global.application; }
            set { PeldaRa.Library.Global.application = value; }
        }
        public static PeldaRa.Hardware.Hardware Hardware { get { return PeldaRa.Library.Global.Hardware; } }
        public static string SettingsPath { get { return PeldaRa.Library.Global.SettingsPath; } }

        /// <summary>
        /// The serial ports of this computer, read on every call.
        /// </summary>
        public static string[] AvailableComPorts { get { return System.IO.Ports.SerialPort.GetPortNames(); } }

        public static bool IsDevicesOpen = false;
        public static bool IsAssemblyDesignOpen = false;
        public static bool IsSystemSetupOpen = false;
        public static bool UseSystemSetupAsAdmin = false;

        /// <summary>
        /// Window that hosts the devices panel, if any; it is taken out of topmost during a readout.
        /// </summary>
        public static Window parent = null;

        public static AssemblyDesignGlobals AssemblyDesign = new AssemblyDesignGlobals();

        private static SystemSetupGlobals systemSetup = null;
        /// <summary>
        /// Created on first use, so its panels are built on the UI thread.
        /// </summary>
        public static SystemSetupGlobals SystemSetup
        {
            get
            {
                if (systemSetup == null) systemSetup = new SystemSetupGlobals();
                return systemSetup;
            }
        }

        public static PeldaRa.Controls.General.ComboBox GetComboBox(double width, double height)
        {
            return new PeldaRa.Controls.General.ComboBox() { Width = width, Height = height };
        }
        public static Label GetLabel(string text, double width, double height)
        {
            return new Label() { Content = text, Width = width, Height = height };
        }
        /// <summary>
        /// One row: the two elements side by side.
        /// </summary>
        public static StackPanel GetStackPanel(UIElement element1, UIElement element2)
        {
            StackPanel panel = new StackPanel() { Orientation = Orientation.Horizontal };
            panel.Children.Add(element1);
            panel.Children.Add(element2);
            return panel;
        }
    }

    /// <summary>
    /// The assembly design panel, its tools and the hardware its open editor shows.
    /// </summary>
    public class AssemblyDesignGlobals
    {
        public AssemblyDesign.Control mainControl = null;
        public AssemblyDesign.ToolsControl toolsControl = null;
        public PeldaRa.Hardware.LightSource.LightSource lightSource = null;
        public PeldaRa.Hardware.Spectrometer.Spectrometer spectrometer = null;
        public PeldaRa.Hardware.Detector.DetectorBase detector = null;
        public PeldaRa.Hardware.SinglePointDetector.SinglePointDetector singlePointDetector = null;
    }

    /// <summary>
    /// The system setup panel with its properties (settings) and tools (setup list) panes.
    /// </summary>
    public class SystemSetupGlobals
    {
        public SystemSetup.Control mainControl = null;
        public SystemSetup.SettingsControl settingsControl = new SystemSetup.SettingsControl();
        public SystemSetup.ToolsControl toolsControl = new SystemSetup.ToolsControl();

        /// <summary>
        /// The setup shown in the settings pane.
        /// </summary>
        public PeldaRa.Hardware.Setup.Setup Setup { get { return settingsControl.Setup; } }
    }
}
