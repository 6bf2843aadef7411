/*
 * Holds process-wide state as static members: settings folder paths, hardware and setup
 * references, busy flags for acquisition and motor movement, the user mode, the color set and
 * notification events. The static constructor sets default paths under the application folder and
 * registers three calibration plug-ins before any member is used. Init then creates the settings
 * folders and checks for demo mode, and needs application assigned for that last step. The
 * HasChanged methods raise their events with null sender and arguments, and the Wait methods poll
 * the movement flags while pumping application messages.
 */
using System;
using System.Windows;
using System.Runtime.InteropServices;
using System.Diagnostics;
using PeldaRa.Library.Math.Calibration;
using PeldaRa.Hardware;
using PeldaRa.Library.PlugInSystem;
using System.IO;


namespace PeldaRa.Library
{
    public static class Global
    {
        /// <summary>
        /// Must be assigned before the Wait methods or the demo-mode check in Init are used. The
        /// settings properties below catch the failure when it is null and report false.
        /// </summary>
        public static IApplication application = null;

        public static string StartupPath = AppDomain.CurrentDomain.BaseDirectory;
        public static string SettingsPath
        {
            get;
            set;
        }
        public static string SettingsPluginsPath
        {
            get;
            set;
        }
        public static string SettingsCamerasPath
        {
            get;
            set;
        }

        public static bool ViewModeOnly = false;

        public static bool DebugMode = false;

        public static PeldaRa.Hardware.Hardware Hardware = null;
        public static PeldaRa.Hardware.Setup.SetupFile SetupFile = null;

        /// <summary>
        /// Shared busy flags. The Wait methods poll the two movement flags, so whatever starts a
        /// movement must clear its flag, or a wait with no timeout never returns.
        /// </summary>
        public static bool IsAcquisitionInProgress = false;
        public static bool IsSetupMovementInProgress = false;
        public static bool IsSpectrometerMovementInProgress = false;

        public static OperatingSystem OperatingSystem = Environment.OSVersion;

        public static UserMode CurrentUserMode = UserMode.Expert;

        public static ApplicationColorSet ApplicationColors = new ApplicationColorSet(Themes.Light);

        /// <summary>
        /// Writes a string to the splash window
        /// </summary>
        public static event SendTextDelegate OnSendTextToSplashWindow;

        public static event RoutedEventHandler OnDocumentViewUpdate;
        public static event RoutedEventHandler UserModeChanged;
        public static event RoutedEventHandler UserLevelChanged;


        /// <summary>
        /// inform the GUI about changed setup elements (Filter, Grating, ...)
        /// </summary>
        public static event RoutedEventHandler SetupListChanged;

        /// <summary>
        /// Notifies that the current usermode has changed.
        /// </summary>
        /// <remarks>Call this function after changing <see cref="Global.CurrentUserMode">CurrentUserMode</see></remarks>
        public static void UserModeHasChanged()
        {
            if (UserModeChanged != null) UserModeChanged(null, null);
        }

        /// <summary>
        /// Notifies that the current userlevel has changed.
        /// </summary>
        /// <remarks>Call this function after loading the current <see cref="Global.CurrentUserMode">CurrentUserMode</see></remarks>
        public static void UserLevelHasChanged()
        {
            if (UserLevelChanged != null) UserLevelChanged(null, null);

        }

        /// <summary>
        /// Notifies that the setup list has changed.
        /// </summary>
        public static void SetupListHasChanged()
        {
            if (SetupListChanged != null) SetupListChanged(null, null);
        }

        /// <summary>
        /// Waits for the end of an movement of a motor in an setup
        /// </summary>
        /// <returns>True if movement was successfully finished, otherwise false</returns>
        public static bool WaitForSetupMovement(int timeoutSeconds = 0)
        {
            // A timeout of zero or less waits without limit. For example, with timeoutSeconds 5
            // and the flag still set five seconds later, the loop ends and false is returned.
            if (IsSetupMovementInProgress == false) return true;

            DateTime exitTime = DateTime.Now.AddSeconds(timeoutSeconds);
            bool returnvalue = true;
            bool calc = true;
            while (calc)
            {
                // The loop spins without sleeping, calling DoEvents on each pass so queued
                // application messages keep being handled.
                application.DoEvents();

                if (IsSetupMovementInProgress == false) calc = false;
                if (timeoutSeconds > 0)
                {
                    if (DateTime.Now > exitTime)
                    {
                        returnvalue = false;
                        calc = false;
                    }
                }

            }
            Application.Current.Dispatcher.Invoke(new Action(() => { }));
            return returnvalue;
        }

        /// <summary>
        /// Waits for the end of an movement of the spectrometer
        /// </summary>
        /// <returns>True if movement was successfully finished, otherwise false</returns>
        public static bool WaitForSpectrometerMovement(int timeoutSeconds = 0)
        {
            // Same polling and timeout rules as WaitForSetupMovement, applied to the spectrometer
            // flag.
            if (IsSpectrometerMovementInProgress == false) return true;

            DateTime exitTime = DateTime.Now.AddSeconds(timeoutSeconds);
            bool returnvalue = true;
            bool calc = true;
            while (calc)
            {
                application.DoEvents();

                if (IsSpectrometerMovementInProgress == false) calc = false;
                if (timeoutSeconds > 0)
                {
                    if (DateTime.Now > exitTime)
                    {
                        returnvalue = false;
                        calc = false;
                    }
                }
            }
            Application.Current.Dispatcher.Invoke(new Action(() => { }));
            return returnvalue;
        }

        public static void DocumentViewUpdate(object control)
        {
            if (OnDocumentViewUpdate != null) OnDocumentViewUpdate(control, null);
        }

        /// <summary>
        /// Writes a string to the splash window displayed below the splash screen while starting the application
        /// </summary>
        public static void SendTextToSplashWindow(string text)
        {
            if (OnSendTextToSplashWindow != null) OnSendTextToSplashWindow(text);
        }

        public static bool UseBeginnerExpertMode
        {
            get
            {
                try
                {
                    // A null application or a missing settings object throws, and the catch turns
                    // that into false.
                    return application.ApplicationSettings.Settings.General.UseBeginnerExpertMode;
                }
                catch (Exception) { return false; }
            }
        }
        public static bool UseBeginnerModeAsDefault
        {
            get
            {
                try
                {
                    return application.ApplicationSettings.Settings.General.UseBeginnerModeAsDefault; 
                }
                catch (Exception) { return false; }
            }
        }

        public static bool ShowAdvancedControls
        {
            get
            {
                try
                {
                    // When beginner/expert switching is off, advanced controls always show;
                    // otherwise they show only in Expert mode, so any other CurrentUserMode gives
                    // false.
                    if (UseBeginnerExpertMode == false) return true;
                    else return CurrentUserMode == UserMode.Expert;
                }
                catch (Exception) { return false; }
            }
        }


        public static Themes CurrentTheme
        {
            get
            {
                // Maps the theme manager's current theme name. Only MetroDark gives Dark, and
                // every other name, known or not, gives Light.
                switch (ActiproSoftware.Windows.Themes.ThemeManager.CurrentTheme)
                {
                    case ("MetroDark"): return Themes.Dark;
                    case ("MetroLight"): return Themes.Light;
                    case ("OfficeBlue"): return Themes.Light;
                    default: return Themes.Light;
                }
            }
        }

        public static void ChangeSettingsPath(string settingsPath)
        {
            // settingsPath is a folder name relative to the application folder. For "Custom",
            // SettingsPath becomes the base directory plus Custom\, with Plugins\ and Cameras\
            // under it. If the folder does not exist, a message box appears and all three paths
            // stay unchanged.
            string new_SettingsPath = AppDomain.CurrentDomain.BaseDirectory+settingsPath+"\\";
            if (Directory.Exists(new_SettingsPath))
            {
                SettingsPath = AppDomain.CurrentDomain.BaseDirectory+settingsPath+"\\";
                SettingsPluginsPath = SettingsPath + "Plugins\\";
                SettingsCamerasPath = SettingsPath + "Cameras\\";
               
            }
            else
                MessageBox.Show("Couldn't change 'Settings' directory to: " + new_SettingsPath);
        }


        /// <summary>
        /// Win32 call used by UpdateGC; passing -1 for both sizes asks Windows to trim the process
        /// working set.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern int SetProcessWorkingSetSize(IntPtr process, int minimumWorkingSetSize, int maximumWorkingSetSize);

        static Global()
        {
            SettingsPath = AppDomain.CurrentDomain.BaseDirectory + "Settings\\";
            SettingsPluginsPath = AppDomain.CurrentDomain.BaseDirectory + "Settings\\Plugins\\";
            SettingsCamerasPath = AppDomain.CurrentDomain.BaseDirectory + "Settings\\Cameras\\";

            // Registered once per process, since a static constructor runs only once.
            Calibration.PlugIns.Add(new PeldaRa.Library.Math.Calibration.Standard());
            Calibration.PlugIns.Add(new PeldaRa.Library.Math.Calibration.Manual());
            Calibration.PlugIns.Add(new PeldaRa.Library.Math.Calibration.ZalteNix.Calibration());
        }

        public static void Init()
        {
            try
            {
                // Only the settings and plugin folders are created here; the cameras folder is
                // not.
                if (Directory.Exists(SettingsPath) == false)
                    Directory.CreateDirectory(SettingsPath);
                if (Directory.Exists(SettingsPluginsPath) == false)
                    Directory.CreateDirectory(SettingsPluginsPath);

                // The power board gets its own subfolder under the current SettingsPath, so
                // calling ChangeSettingsPath before Init moves it as well.
                BRARARIO.Hardware.PowerBoard.Board.SettingsPath = SettingsPath + "PowerBoard\\";
                
                // The demo marker is looked for in the application folder, not the settings
                // folder. Any exception, including one from a null application, is swallowed after
                // the folders have been handled.
                if (System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + "demomode.txt"))
                {
                    application.IsDemoMode = true;
                }

            }
            catch
            { }
        }

        /// <summary>
        /// The resources assembly's image loader, under the name the plug-ins call.
        /// </summary>
        public static System.Windows.Controls.Image GetImageFromURI(string uri)
        {
            return PeldaRa.Resources.Global.GetImageFromURI(uri);
        }

        public static void UpdateGC()
        {
            // Collect, wait for finalizers, then trim the working set, so memory freed by
            // finalizers is released before pages are trimmed.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            SetProcessWorkingSetSize(System.Diagnostics.Process.GetCurrentProcess().Handle, -1, -1);
        }
    }
}
