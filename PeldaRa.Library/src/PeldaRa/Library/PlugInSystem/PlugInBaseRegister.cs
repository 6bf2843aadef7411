/*
 * Builds the registration records through which plug-in assemblies announce commands, file import
 * and export handlers, online post-processing steps, UI controls and hardware drivers, and adds
 * each record to a list on the PlugIns class. Each Register method checks its required text and
 * delegate arguments and returns null without registering when one is missing; otherwise it
 * returns the new record, which is the same object held in the list. Hardware drivers are listed
 * only if they open, except spectrometer drivers. RegisteredPlugIn.Start later dispatches a
 * command by its Type, finding the active document window through the application's user
 * interface.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using PeldaRa.Document;
using PeldaRa.Hardware.Detector;
using PeldaRa.Hardware.Spectrometer;
using PeldaRa.Library.PlugInSystem.MotorizedStage;

namespace PeldaRa.Library.PlugInSystem
{
    /// <summary>
    /// A plug-in subclasses this and calls the Register methods on itself; each command record
    /// stores that instance in Class.
    /// </summary>
    public class PlugInBaseRegister
    {
        public IApplication Application { get { return Global.application; } }

        public virtual Image Icon
        {
            get { return null; }
        }

        public PlugInBaseRegister()
        {
        }

        // Register Plug-In
        public RegisteredPlugIn RegisterPlugIn(string Name, string Group, string Panel, string Description, bool UI_UseSmallImage, bool UI_ShowText, Func<Document.Document, IDocumentControl, object, bool> Method, object data = null, PlugInType Type = PlugInType.Default, bool isDocumentNeeded = true)
        {
            // Name and Group must be non-empty and Method non-null; any failure returns null and
            // nothing is added. Panel and Description are not checked.
            if (Name == null || Name == "")
                return null;
            if (Group == null || Group == "")
                return null;
            if (Method == null)
                return null;

            RegisteredPlugIn rpi = new RegisteredPlugIn();
            // Records the assembly that called RegisterPlugIn, normally the plug-in's own rather
            // than this library.
            rpi.assembly = Assembly.GetCallingAssembly();
            rpi.Type = Type;
            // ShowIn starts equal to Type and may be changed on the returned record without
            // affecting Start, which reads only Type.
            rpi.ShowIn = rpi.Type;
            rpi.Class = this;
            rpi.Method = Method;
            rpi.Name = Name;
            rpi.Group = Group;
            rpi.Panel = Panel;
            rpi.Description = Description;
            rpi.IsDocumentNeeded = isDocumentNeeded;
            rpi.UserData = data;
            rpi.UI_UseSmallImage = UI_UseSmallImage;
            rpi.UI_ShowText = UI_ShowText;

            // No duplicate check is made, so registering the same name twice adds two records.
            PlugIns.PlugInsRegistered.Add(rpi);
            return rpi;
        }

        // Register Import-Plug-Ins
        public RegisteredPlugIn_FileImport RegisterPlugIn_FileImport(string Extension, string Description, Func<string, DocumentFile> MethodImport)
        {
            // Only Extension, Description and MethodImport are filled in; assembly and Class stay
            // null on import records.
            if (string.IsNullOrEmpty(Extension))
                return null;
            if (string.IsNullOrEmpty(Description))
                return null;
            if (MethodImport == null)
                return null;

            RegisteredPlugIn_FileImport rpi = new RegisteredPlugIn_FileImport();
            rpi.Extension = Extension;
            rpi.Description = Description;
            rpi.MethodImport = MethodImport;

            PlugIns.PlugInsRegisteredFileImport.Add(rpi);
            return rpi;
        }

        // Register export-Plug-Ins
        public RegisteredPlugIn_FileExport RegisterPlugIn_FileExport(string Extension, string Description, bool ShowInSaveDialog, Func<string, DocumentFile, bool> MethodExport, Func<PlugInBaseExportControl> MethodGetExportControl)
        {
            if (string.IsNullOrEmpty(Extension))
                return null;
            if (string.IsNullOrEmpty(Description))
                return null;
            // MethodGetExportControl is not checked, so an export record may carry null there.
            if (MethodExport == null)
                return null;

            RegisteredPlugIn_FileExport rpi = new RegisteredPlugIn_FileExport();
            rpi.Extension = Extension;
            rpi.Description = Description;
            rpi.ShowInSaveDialog = ShowInSaveDialog;
            rpi.MethodExport = MethodExport;
            rpi.MethodGetExportControl = MethodGetExportControl;

            PlugIns.PlugInsRegisteredFileExport.Add(rpi);
            return rpi;
        }

        // Register Post-processing-Plug-Ins
        public RegisteredPlugIn RegisterPostprocessingPlugIn(string Name, string Group, string Panel, string Description, bool UI_UseSmallImage, bool UI_ShowText, Func<PeldaRa.Document.Document, IDocumentControl, object, bool> Method, PlugInType Type = PlugInType.Postprocessing)
        {
            if (Name == null || Name == "")
                return null;
            if (Group == null || Group == "")
                return null;
            if (Method == null)
                return null;

            // Same as RegisterPlugIn except Type defaults to Postprocessing and no user data or
            // document flag can be passed, so UserData stays null and IsDocumentNeeded stays true;
            // in Start's default branch the callback is then skipped when the active window has no
            // document.
            RegisteredPlugIn rpi = new RegisteredPlugIn();
            rpi.assembly = Assembly.GetCallingAssembly();
            rpi.Type = Type;
            rpi.ShowIn = rpi.Type;
            rpi.Class = this;
            rpi.Method = Method;
            rpi.Name = Name;
            rpi.Group = Group;
            rpi.Panel = Panel;
            rpi.Description = Description;
            rpi.UI_UseSmallImage = UI_UseSmallImage;
            rpi.UI_ShowText = UI_ShowText;

            PlugIns.PlugInsRegistered.Add(rpi);
            return rpi;
        }

        // Register online Post-processing-Plug-Ins
        public object RegisterPostprocessingOnlinePlugIn(string Name, string Group, string Panel, string Description, bool UI_UseSmallImage, bool UI_ShowText, Func<PeldaRa.Document.Document, Parameters.Params, bool> Method)
        {
            if (Name == null || Name == "")
                return null;
            if (Group == null || Group == "")
                return null;
            if (Method == null)
                return null;

            // Online steps go to their own list, carry a Params-based callback instead of one
            // taking a document control, and are returned typed as object.
            RegisteredPlugIn_PostprocessingOnline rpi = new RegisteredPlugIn_PostprocessingOnline();
            rpi.assembly = Assembly.GetCallingAssembly();
            rpi.Class = this;
            rpi.Method = Method;
            rpi.Name = Name;
            rpi.Group = Group;
            rpi.Panel = Panel;
            rpi.Description = Description;
            rpi.UI_UseSmallImage = UI_UseSmallImage;
            rpi.UI_ShowText = UI_ShowText;

            PlugIns.PlugInsRegisteredPostprocessingOnline.Add(rpi);
            return rpi;
        }

        // Register User Interface elements
        public RegisteredPlugIn_UI RegisterPlugInControl(string Name, string Group, string Panel, string Description, FrameworkElement Control, Func<object, bool> MethodUpdate)
        {
            if (Name == null || Name == "")
                return null;
            if (Group == null || Group == "")
                return null;
            if (MethodUpdate == null)
                return null;

            RegisteredPlugIn_UI rpi = new RegisteredPlugIn_UI();
            rpi.assembly = Assembly.GetCallingAssembly();
            rpi.Class = this;
            // A Func<object, bool> can be stored in the Func<RegisteredPlugIn_UI, bool> field
            // because Func is contravariant in its argument, so whoever invokes MethodUpdate
            // passes the record as the object. Control is not checked and may be null.
            rpi.MethodUpdate = MethodUpdate;
            rpi.Name = Name;
            rpi.Group = Group;
            rpi.Panel = Panel;
            rpi.Description = Description;
            rpi.Control = Control;

            PlugIns.PlugInsRegisteredUI.Add(rpi);
            return rpi;
        }
        // Create User Interface elements
        public RegisteredPlugIn_UI CreatePlugInControl(string Name, string Group, string Panel, string Description, FrameworkElement Control, Func<RegisteredPlugIn_UI, bool> MethodUpdate)
        {
            // Same checks and fields as RegisterPlugInControl, but the record is not added to any
            // list; the caller owns it and must keep it.
            if (Name == null || Name == "")
                return null;
            if (Group == null || Group == "")
                return null;
            if (MethodUpdate == null)
                return null;

            RegisteredPlugIn_UI rpi = new RegisteredPlugIn_UI();
            rpi.assembly = Assembly.GetCallingAssembly();
            rpi.Class = this;
            rpi.MethodUpdate = MethodUpdate;
            rpi.Name = Name;
            rpi.Group = Group;
            rpi.Panel = Panel;
            rpi.Description = Description;
            rpi.Control = Control;

            return rpi;
        }

        // Register Acquisition-Plug-Ins
        public RegisteredPlugIn RegisterAcquisitionPlugIn(string Name, string Group, string Panel, string Description, bool UI_UseSmallImage, bool UI_ShowText, Func<IAcquisitionControl, bool> Method)
        {
            if (Name == null || Name == "")
                return null;
            if (Group == null || Group == "")
                return null;
            if (Method == null)
                return null;

            RegisteredPlugIn rpi = new RegisteredPlugIn();
            rpi.assembly = Assembly.GetCallingAssembly();
            // Type is forced to Acquisition and the callback goes into MethodAcquire, leaving
            // Method null.
            rpi.Type = PlugInType.Acquisition;
            rpi.ShowIn = rpi.Type;
            rpi.Class = this;
            rpi.MethodAcquire = Method;
            rpi.Name = Name;
            rpi.Group = Group;
            rpi.Panel = Panel;
            rpi.Description = Description;
            rpi.UI_UseSmallImage = UI_UseSmallImage;
            rpi.UI_ShowText = UI_ShowText;

            PlugIns.PlugInsRegistered.Add(rpi);
            return rpi;
        }

        // Register detector driver
        public object RegisterDriverDetectorPlugIn(DetectorDriverBase driver)
        {
            // Open is called during registration; a driver whose Open returns false is not listed
            // but is still returned to the caller.
            if (driver.Open())
            {
                PlugIns.PlugInsRegisteredDriversDetector.Add(driver);
            }
            return driver;
        }
        // Register motorised stage driver
        public object RegisterDriverMotorizedStagePlugIn(DriverBase driver)
        {
            if (driver.Open())
            {
                PlugIns.PlugInsRegisteredDriversMotorizedStages.Add(driver);
                // Stage discovery runs only after a successful Open and after the driver is
                // listed; its result is not kept here.
                driver.GetAvailableStages();
            }
            return driver;
        }
        // Register cryostat driver
        public object RegisterDriverCryostatPlugIn(PeldaRa.Hardware.Cryostat.DriverBase driver)
        {
            // Same open-then-list rule for cryostat drivers.
            if (driver.Open())
            {
                PlugIns.PlugInsRegisteredDriversCryostat.Add(driver);
            }
            return driver;
        }
        // Register spectrometer driver
        public object RegisterDriverSpectrometerPlugIn(ISpectrometerDriver driver)
        {
            // Spectrometer drivers are listed without any Open call or check.
            PlugIns.PlugInsRegisteredDriversSpectrometers.Add(driver);
            return driver;
        }

        /// <summary>
        /// Ignores which record is asked about and returns the shared Icon, null unless overridden;
        /// a subclass with several commands can override this to give each record its own icon.
        /// </summary>
        public virtual System.Windows.Controls.Image GetIcon(RegisteredPlugIn plugin)
        {
            return Icon;
        }
        #region Image Methods
        public System.Windows.Controls.Image GetImageFromResource(string name, double width = double.NaN, double height = double.NaN)
        {
            try
            {
                System.Windows.Controls.Image img = null;

                // As in PlugInBase, the PNG is read from the assembly whose code called this
                // method; a missing resource or a decoding failure returns null.
                Assembly assem = Assembly.GetCallingAssembly();
                string[] resNames = assem.GetManifestResourceNames();
                Stream pngStream = assem.GetManifestResourceStream(name);

                if (pngStream != null)
                {
                    PngBitmapDecoder decoder = new PngBitmapDecoder(pngStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                    ImageSource source = decoder.Frames[0];

                    img = new System.Windows.Controls.Image();
                    img.Source = source;
                    if (width != double.NaN) img.Width = width;
                    if (height != double.NaN) img.Height = height;
                }
                return img;
            }
            catch (Exception)
            {
                return null;
            }
        }
        public System.Windows.Controls.Image GetImageFromURI(string uri)
        {
            System.Windows.Controls.Image img = null;
            // Empty string gives null; unlike the PlugInBase helper, exceptions while parsing the
            // URI or creating the bitmap are caught and also give null, including for a null uri.
            if (uri != "")
            {
                try
                {
                    DropShadowEffect de = new DropShadowEffect();
                    de.Color = Colors.LightGray;
                    de.Opacity = 0.9;
                    de.ShadowDepth = 2.0;

                    img = new System.Windows.Controls.Image();
                    img.SnapsToDevicePixels = true;
                    img.Source = new BitmapImage(new Uri(uri, UriKind.RelativeOrAbsolute));
                    img.Effect = de;
                    img.Stretch = Stretch.None;
                }
                catch
                {
                    return null;
                }
            }
            return img;
        }
        #endregion
    }

    /// <summary>
    /// Record for one command. Start reads Type, Method, MethodAcquire, UserData, IsDocumentNeeded
    /// and UseAcquisitionWindow.
    /// </summary>
    public class RegisteredPlugIn
    {
        public Assembly assembly;
        public PlugInType Type;
        public PlugInType ShowIn = PlugInType.Default;
        public PlugInBaseRegister Class;
        public Func<Document.Document, IDocumentControl, object, bool> Method;
        public Func<IAcquisitionControl, bool> MethodAcquire;
        public Func<bool> MethodDriver;
        public Func<IDocumentControl, bool> MethodUpdateButton;
        public string Name;
        public string Group;
        public string Panel;
        public string Description;

        public int GroupIndex = -1;
        /// <summary>
        /// When true (the default), Start skips the callback if the active window has no document;
        /// when false the callback runs with a null document.
        /// </summary>
        public bool IsDocumentNeeded = true;
        /// <summary>
        /// Used only for Acquisition: true routes the call through an acquisition window, false
        /// calls the delegate directly with a null control.
        /// </summary>
        public bool UseAcquisitionWindow = false;
        public bool UI_UseSmallImage;
        public bool UI_ShowText;

        /// <summary>
        /// Passed unchanged as the third argument of every Method call made by Start.
        /// </summary>
        public object UserData = null;
        public bool ShowInUserMode = true;

        /// <summary>
        /// Callback exceptions propagate to the caller except in the direct acquisition path.
        /// </summary>
        public void Start()
        {
            IDocumentControl iDocControl = null;

            switch (Type)
            {
                // Default commands always get a null document and control, whatever window is
                // active.
                case PlugInType.Default:
                    Method(null, null, UserData);
                    break;
                case PlugInType.Acquisition:
                    if (!UseAcquisitionWindow)
                    {
                        try
                        {
                            // MethodAcquire is tried first with a null control and Method is the
                            // fallback; any exception from either is caught and discarded.
                            if (MethodAcquire != null)
                                MethodAcquire(null);
                            else if (Method != null)
                            {
                                Method(null, null, UserData);
                                break;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else
                    {
                        // If the active window is not an acquisition control, the plug-in
                        // registered as "CCD.Acquisition" is started and the active window is read
                        // again; if it still is not an IAcquisitionControl, nothing runs.
                        iDocControl = Global.application.UserInterface.GetActiveDocumentWindow();
                        if (iDocControl == null || !(iDocControl is IAcquisitionControl))
                        {
                            Global.application.UserInterface.StartPlugIn("CCD.Acquisition");
                            iDocControl = Global.application.UserInterface.GetActiveDocumentWindow();
                        }
                        if (iDocControl != null && iDocControl is IAcquisitionControl)
                        {
                            MethodAcquire(((IAcquisitionControl)iDocControl));
                        }
                    }
                    break;
                // Driver entries do nothing when started.
                case PlugInType.DriverDetector:
                    break;
                // Follows the default branch's rules but does not refresh the window afterwards.
                case PlugInType.Setup:
                    iDocControl = Global.application.UserInterface.GetActiveDocumentWindow();
                    if (iDocControl != null)
                    {
                        Document.Document doc = iDocControl.Document;
                        if (doc != null || !IsDocumentNeeded)
                        {
                            Method(doc, iDocControl, UserData);
                        }
                    }
                    else
                        Method(null, null, UserData);
                    break;
                default:
                    // With an active window the callback gets its document and the window; with no
                    // window it runs with nulls whatever IsDocumentNeeded says. Example: window
                    // open, Document null, IsDocumentNeeded true, so the callback is skipped.
                    iDocControl = Global.application.UserInterface.GetActiveDocumentWindow();
                    if (iDocControl != null)
                    {
                        Document.Document doc = iDocControl.Document;
                        if (doc != null || !IsDocumentNeeded)
                        {
                            Method(doc, iDocControl, UserData);
                            // Refreshed after every run in this branch, whether the callback
                            // returned true or false.
                            iDocControl.Update(false);
                        }
                    }
                    else
                        Method(null, null, UserData);
                    break;
            }
        }
    }

    public class RegisteredPlugIn_FileImport
    {
        public Assembly assembly;
        public PlugInBaseRegister Class;
        public string Extension;
        public string Description;
        public Func<string, DocumentFile> MethodImport;
    }

    /// <summary>
    /// Filled by RegisterPlugIn_FileExport; MethodGetExportControl may be null.
    /// </summary>
    public class RegisteredPlugIn_FileExport
    {
        public Assembly assembly;
        public PlugInBaseRegister Class;
        public string Extension;
        public string Description;
        public bool ShowInSaveDialog;
        public Func<string, DocumentFile, bool> MethodExport;
        public Func<PlugInBaseExportControl> MethodGetExportControl;
    }

    /// <summary>
    /// Online post-processing record; unlike RegisteredPlugIn it has no Type and no Start method.
    /// </summary>
    public class RegisteredPlugIn_PostprocessingOnline
    {
        public Assembly assembly;
        public PlugInBaseRegister Class;
        public string Name;
        public string Group;
        public string Panel;
        public string Description;
        public bool UI_UseSmallImage;
        public bool UI_ShowText;
        public Func<PeldaRa.Document.Document, Parameters.Params, bool> Method;
    }

    /// <summary>
    /// ShowIn and UserData are not set by the register methods and keep their defaults, Default and
    /// null.
    /// </summary>
    public class RegisteredPlugIn_UI
    {
        public Assembly assembly;
        public PlugInBaseRegister Class;
        public string Name;
        public string Group;
        public string Panel;
        public string Description;
        public FrameworkElement Control;
        public PlugInType ShowIn = PlugInType.Default;

        public object UserData;
        public Func<RegisteredPlugIn_UI, bool> MethodUpdate;
    }
}
