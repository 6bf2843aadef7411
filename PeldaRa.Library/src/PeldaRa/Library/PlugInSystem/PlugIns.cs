/*
 * Discovers plug-in assemblies, keeps process-wide registries for them, and defines the parameter
 * containers and motorized-stage base classes that plug-ins build on. SearchForPlugIns loads the
 * saved enable flags from XML, scans the PlugIns folder for .dll and then .exe files, and loads
 * each enabled assembly. In each assembly it creates every exported register class and calls its
 * parameterless main method. New file entries go into AllPlugins and are saved back at the end of
 * the scan. Params and CameraParameters store each value as text, and convert it to and from typed
 * values by a declared parameter type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PeldaRa.Library.Tools;
using System.IO;
using System.Data;
using PeldaRa.Library.PlugInSystem.Parameters;
using PeldaRa.Library.PlugInSystem.MotorizedStage;

namespace PeldaRa.Library.PlugInSystem
{
    public static class PlugIns
    {
        /// <summary>
        /// One entry per scanned file, matched by file name without extension; an entry whose
        /// IsEnabled is false makes the scan skip that file without loading it.
        /// </summary>
        public static List<PluginToCheck> AllPlugins = new List<PluginToCheck>();
        /// <summary>
        /// Entries are keyed by Name together with GroupName and are saved next to PlugIns.xml;
        /// SearchRegisteredPluginToCheck is the lookup.
        /// </summary>
        public static List<RegisteredPlugInToCheck> UserAdvancedPlugins = new List<RegisteredPlugInToCheck>();
        public static List<object> PlugInsRegistered = new List<object>();
        public static List<object> PlugInsRegisteredAcquisition = new List<object>();
        public static List<PeldaRa.Hardware.Spectrometer.ISpectrometerDriver> PlugInsRegisteredDriversSpectrometers = new List<PeldaRa.Hardware.Spectrometer.ISpectrometerDriver>();
        public static List<PeldaRa.Hardware.Detector.DetectorDriverBase> PlugInsRegisteredDriversDetector = new List<PeldaRa.Hardware.Detector.DetectorDriverBase>();
        /// <summary>
        /// GetMotorizedStageDriverByName searches this list.
        /// </summary>
        public static List<PeldaRa.Library.PlugInSystem.MotorizedStage.DriverBase> PlugInsRegisteredDriversMotorizedStages = new List<DriverBase>();
        public static List<PeldaRa.Hardware.Cryostat.DriverBase> PlugInsRegisteredDriversCryostat = new List<PeldaRa.Hardware.Cryostat.DriverBase>();
        public static List<RegisteredPlugIn_PostprocessingOnline> PlugInsRegisteredPostprocessingOnline = new List<RegisteredPlugIn_PostprocessingOnline>();
        public static List<RegisteredPlugIn_UI> PlugInsRegisteredUI = new List<RegisteredPlugIn_UI>();
        public static List<RegisteredPlugIn_FileImport> PlugInsRegisteredFileImport = new List<RegisteredPlugIn_FileImport>();
        public static List<RegisteredPlugIn_FileExport> PlugInsRegisteredFileExport = new List<RegisteredPlugIn_FileExport>();



        /// <summary>
        /// Paths are built by plain concatenation, so StartupPath must end with a separator. Any
        /// serialization error is swallowed, so a failed save leaves the old files and reports
        /// nothing.
        /// </summary>
        public static void SaveAllPluginsToCheck()
        {
            try
            {
                XmlSerializationHelper.Serialize<List<PluginToCheck>>(Global.StartupPath + "PlugIns.xml", AllPlugins);
                XmlSerializationHelper.Serialize<List<RegisteredPlugInToCheck>>(Global.StartupPath + "UserAdvancedPlugins.xml", UserAdvancedPlugins);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// The two files load independently. A missing or unreadable file yields an empty list, so
        /// every plug-in in it then counts as new and enabled.
        /// </summary>
        public static void LoadAllPluginsToCheck()
        {
            try
            {
                // The field gets a new list object, so code still holding the previous list no
                // longer sees updates.
                AllPlugins = XmlSerializationHelper.Deserialize<List<PluginToCheck>>(Global.StartupPath + "PlugIns.xml");
            }
            catch (Exception)
            {
                AllPlugins = new List<PluginToCheck>();
            }
            try
            {
                UserAdvancedPlugins = XmlSerializationHelper.Deserialize<List<RegisteredPlugInToCheck>>(Global.StartupPath + "UserAdvancedPlugins.xml");
            }
            catch (Exception)
            {
                UserAdvancedPlugins = new List<RegisteredPlugInToCheck>();
            }
        }

        /// <summary>
        /// search in the path for dll-files that use "PlugInRegister"
        /// </summary>
        public static void SearchForPlugIns(IApplication baseApplication)
        {
            // The argument is only tested for null; everything after it goes through
            // Global.application.
            if (baseApplication == null) return;
            
            // Loading first lets the saved IsEnabled flags gate the scan. Entries for newly found
            // plug-ins are added during the scan and persisted by the save below.
            LoadAllPluginsToCheck();

            // The .dll files are scanned before the .exe files. Only the top directory is
            // searched, not subfolders.
            SearchRegisteredPlugins(AppDomain.CurrentDomain.BaseDirectory + "PlugIns", "*.dll");
            SearchRegisteredPlugins(AppDomain.CurrentDomain.BaseDirectory + "PlugIns", "*.exe");

            SaveAllPluginsToCheck();

            // The cryostat controllers are fetched once both scans have finished.
            Global.application.Hardware.Cryostats = PeldaRa.Hardware.Cryostat.Cryostats.GetControllers();
        }

        /// <summary>
        /// Uses the same helper call that names new entries during the scan, so stored names and
        /// lookups agree. The first match wins, and null means the file has never been recorded.
        /// </summary>
        public static PluginToCheck SearchPluginToCheck(string filename)
        {
            foreach (PluginToCheck p in AllPlugins)
            {
                if (p.Name == File.Tools.GetFilenameWithoutExtension(filename, false))
                {
                    return p;
                }
            }

            return null;
        }

        /// <summary>
        /// Both Name and GroupName must match exactly; null if no entry does.
        /// </summary>
        public static RegisteredPlugInToCheck SearchRegisteredPluginToCheck(string name, string groupName)
        {
            foreach (RegisteredPlugInToCheck p in UserAdvancedPlugins)
            {
                if (p.Name == name && p.GroupName == groupName)
                {
                    return p;
                }
            }

            return null;
        }

        public static void SearchRegisteredPlugins(string path, string pattern)
        {
            if (!Directory.Exists(path)) return;

            string[] files = Directory.GetFiles(path, pattern);
            // Full paths containing "Driver" (case-sensitive, anywhere in the path) are placed
            // first, and the rest follow, each group in GetFiles order. For example, [A.dll,
            // StageDriver.dll, B.dll] becomes [StageDriver.dll, A.dll, B.dll].
            List<string> sortedList = new List<string>();
            foreach (string filename in files)
            {
                if (filename.Contains("Driver")) sortedList.Add(filename);                
            }
            foreach (string filename in files)
            {
                if (!filename.Contains("Driver")) sortedList.Add(filename);
            }
            foreach (string filename in sortedList)
            {
                Global.application.UserInterface.DebugWrite("Try to add '" + filename + "'", true);
                try
                {
                    // A file is loaded when it has no saved entry or its entry is enabled. A
                    // disabled file is never loaded.
                    PluginToCheck p = SearchPluginToCheck(filename);
                    if (p == null || p.IsEnabled)
                    {
                        Assembly assembly = Assembly.LoadFrom(filename);
                        Type[] typ = assembly.GetExportedTypes();
                        Module[] mod = assembly.GetLoadedModules();

                        foreach (Type t in typ)
                        {
                            // A type qualifies only if its direct base type is named
                            // PlugInBaseRegister, in any namespace, and it has a public method
                            // named main. If main is overloaded, GetMethod throws
                            // AmbiguousMatchException, and the catch below ends that file.
                            if (t.IsClass && t.BaseType != null &&
                                t.BaseType.Name == "PlugInBaseRegister" && t.GetMethod("main") != null)
                            {
                                // An entry is created only once a qualifying type is found. A file
                                // with no register class therefore gets no entry and is loaded
                                // again on every scan.
                                if (p == null)
                                {
                                    p = new PluginToCheck() { Name = File.Tools.GetFilenameWithoutExtension(filename, false), Filename = filename };
                                    AllPlugins.Add(p);
                                }
                                // CreateInstance needs a public parameterless constructor, and
                                // Invoke with null needs main to take no arguments. An exception
                                // raised inside main arrives wrapped in TargetInvocationException.
                                object o1 = assembly.CreateInstance(t.FullName);
                                MethodInfo mInfo1 = o1.GetType().GetMethod("main");
                                object result1 = mInfo1.Invoke(o1, null);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    String r = e.Message;
                    String report = " -> Failed (" + r;
                    // The inner message carries the real cause of a wrapped exception. For
                    // example, message "X" with inner "Y" gives " -> Failed (X...Y)", and without
                    // an inner exception it gives " -> Failed (X)".
                    if (e.InnerException != null && e.InnerException.Message != null) report += "..." + e.InnerException.Message + ")";
                    else report += ")";
                    Global.application.UserInterface.DebugWrite(report, false);
                }
                finally
                {
                    // Ends the line begun by the "Try to add" message, on success and on failure
                    // alike.
                    Global.application.UserInterface.DebugWriteLine("", false);
                }
            }
        }

        /// <summary>
        /// Loads one file directly. It consults no IsEnabled flag and adds no AllPlugins entry, and
        /// it works when Global.application is null by skipping all output. On failure it reports
        /// only " -&gt; Failed", without the message.
        /// </summary>
        public static void AddRegisteredPlugin(string filename)
        {
            if (Global.application != null) Global.application.UserInterface.DebugWrite("Try to add '" + filename + "'", true);
            try
            {
                Assembly assembly = Assembly.LoadFrom(filename);
                Type[] typ = assembly.GetExportedTypes();
                Module[] mod = assembly.GetLoadedModules();

                foreach (Type t in typ)
                {
                    if (t.IsClass && t.BaseType != null &&
                        t.BaseType.Name == "PlugInBaseRegister" && t.GetMethod("main") != null)
                    {
                        object o1 = assembly.CreateInstance(t.FullName);
                        MethodInfo mInfo1 = o1.GetType().GetMethod("main");
                        object result1 = mInfo1.Invoke(o1, null);
                    }
                }
            }
            catch (Exception e)
            {
                String r = e.Message;
                if (Global.application != null) Global.application.UserInterface.DebugWriteLine(" -> Failed", false);
            }
            finally
            {
                if (Global.application != null) Global.application.UserInterface.DebugWriteLine("", false);
            }
        }

        /// <summary>
        /// Returns the first driver whose DriverName equals the argument exactly, or null if none
        /// does.
        /// </summary>
        public static DriverBase GetMotorizedStageDriverByName(string drivername)
        {
            foreach (DriverBase dr in PlugInsRegisteredDriversMotorizedStages)
            {
                if (dr.DriverName == drivername) return dr;
            }
            return null;
        }
    }

    public class PluginToCheck
    {
        public string Name = "";
        public string Filename = "";
        public bool IsEnabled = true;
        public override string ToString()
        {
            // For example, "FooDriver; True".
            return String.Format("{0}; {1}", Name, IsEnabled);
        }
    }

    public class RegisteredPlugInToCheck
    {
        public string Name = "";
        public string GroupName = "";
        public bool IsEnabled = true;
    }

    /// <summary>
    /// A named, ordered list of functions. Each function's Settings may be null.
    /// </summary>
    public class PostprocessingSetup
    {
        public string Name { get; set; }
        public List<PostprocessingFunction> Functions = new List<PostprocessingFunction>();
    }

    public class PostprocessingFunction
    {
        public string Name { get; set; }
        public Params Settings { get { return settings; }
                                 set { settings = value; } }
        private Params settings = null; 
    }

}

namespace PeldaRa.Library.PlugInSystem.Parameters
{
    /// <summary>
    /// Parameters is null until it is assigned, and every lookup runs foreach over it, so it must
    /// be set before SearchParam, GetValue, SetValue or CheckType is called. Lookups are linear by
    /// Name, and the first match wins.
    /// </summary>
    public class Params
    {
        public Param[] Parameters = null;
        public Params() { }
        public Params(Param[] parameters)
        {
            this.Parameters = parameters;
        }

        /// <summary>
        /// Returns false when the name is unknown, the value is null, or the value's runtime type
        /// is not exactly the one CheckType(Type) maps. For example, an int passed for a ppDouble
        /// parameter is refused.
        /// </summary>
        public bool SetValue(string paramName, object value)
        {
            Param param = SearchParam(paramName);
            if (param != null && value != null)
            {
                if (param.CheckType(value.GetType()))
                {
                    param.SetValue(value);
                    return true;
                }
            }            
            return false;
        }

        public object GetValue(string paramName)
        {
            Param param = SearchParam(paramName);
            if (param != null) return param.GetValue();
            else return null;
        }

        /// <summary>
        /// Returns null for an unknown name.
        /// </summary>
        public Param SearchParam(string paramName)
        {
            foreach (Param param in Parameters)
            {
                if (param.Name == paramName)
                {
                    return param;
                }
            }
            return null;
        }

        public bool CheckType(string paramName, ParamTypes type)
        {
            Param param = SearchParam(paramName);
            if (param != null) return param.CheckType(type);
            else return false;
        }
    }
    
    /// <summary>
    /// Value holds every type's text form. ValueObject is used only by ppDocument.
    /// </summary>
    public class Param
    {
        public string Name;
        public ParamTypes Type;
        public string Value;
        public Object ValueObject;
        public string Description;
        public bool IsOnlineAvailable = true;

        public Param() { }

        /// <summary>
        /// A null value leaves Value null.
        /// </summary>
        public Param(string name, ParamTypes type, object value)
        {
            this.Name = name;
            this.Type = type;
            this.Value = value?.ToString();
        }

        /// <summary>
        /// value.ToString() is called without a null test here, so value must not be null with this
        /// constructor.
        /// </summary>
        public Param(string name, ParamTypes type, object value, string description)
        {
            this.Name = name;
            this.Type = type;
            this.Value = value.ToString();
            this.Description = description;
        }

        public Param(string name, ParamTypes type, object value, string description, bool isOnlineAvailable)
        {
            this.Name = name;
            this.Type = type;
            if (value != null) this.Value = value.ToString();
            this.Description = description;
            this.IsOnlineAvailable = isOnlineAvailable;
        }

        /// <summary>
        /// Parses Value on every call using the current culture. ppFloat yields a double, which
        /// matches the double that CheckType maps for it. Types without a case, such as ppString
        /// and ppFilename, return the raw text.
        /// </summary>
        public object GetValue()
        {
            switch (Type)
            {
                case ParamTypes.ppBool:
                    return Boolean.Parse(Value);
                case ParamTypes.ppDouble:
                    return Double.Parse(Value);
                case ParamTypes.ppFloat:
                    return Double.Parse(Value);
                case ParamTypes.ppInt:
                    return Int32.Parse(Value);
                case ParamTypes.ppDoubleArray:
                    // Empty entries are dropped, so "1.5|2|" reads as {1.5, 2} and an empty string
                    // reads as an empty array.
                    string[] values = Value.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                    double[] retD = new double[values.Length];
                    for (int i = 0; i < retD.Length; i++) retD[i] = Double.Parse(values[i]);
                    return retD;
                case ParamTypes.ppFloatArray:
                    string[] values1 = Value.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                    float[] retF = new float[values1.Length];
                    for (int i = 0; i < retF.Length; i++) retF[i] = float.Parse(values1[i]);
                    return retF;
                case ParamTypes.ppDocument:
                    // A document is read from ValueObject, not from Value. Anything else gives
                    // null.
                    if (this.ValueObject is PeldaRa.Document.Document) return (PeldaRa.Document.Document)this.ValueObject;
                    else return null;
            }
            return Value;
        }

        public void SetValue(object value)
        {
            string ret = "";
            switch (Type)
            {
                case ParamTypes.ppInt:
                case ParamTypes.ppDouble:
                case ParamTypes.ppFloat:
                case ParamTypes.ppBool:
                    Value = value.ToString();
                    break;
                case ParamTypes.ppDoubleArray:
                    double[] retD = (double[])value;
                    // Each element is written followed by '|', for example {1.5, 2} gives
                    // "1.5|2|". The empty last entry is then dropped by GetValue's split.
                    foreach (double d in retD) ret += d.ToString() + '|';
                    ret.TrimEnd('|');
                    Value = ret;
                    return;
                case ParamTypes.ppFloatArray:
                    // The input is a double[], matching the type that CheckType maps for
                    // ppFloatArray.
                    double[] retF = (double[])value;
                    foreach (double d in retF) ret += d.ToString() + '|';
                    ret.TrimEnd('|');
                    Value = ret;
                    return;
                case ParamTypes.ppDocument:
                    // A value that is not a Document is ignored, and Value and ValueObject stay
                    // unchanged.
                    if (value is PeldaRa.Document.Document) this.ValueObject = (PeldaRa.Document.Document)value;
                    return;
            }
            Value = value.ToString();
        }

        public bool CheckType(ParamTypes type)
        {
            if (Type == type) return true;
            else return false;
        }

        /// <summary>
        /// An enum value without a case keeps the typeof(int) default. The match is exact, so a
        /// subclass of Document does not pass.
        /// </summary>
        public bool CheckType(Type type)
        {
            Type tParam = typeof(int);
            switch (Type)
            {
                case ParamTypes.ppBool:
                    tParam = typeof(bool);
                    break;
                case ParamTypes.ppDouble:
                    tParam = typeof(double);
                    break;
                case ParamTypes.ppDoubleArray:
                    tParam = typeof(double[]);
                    break;
                case ParamTypes.ppFloat:
                    tParam = typeof(double);
                    break;
                case ParamTypes.ppFloatArray:
                    tParam = typeof(double[]);
                    break;
                case ParamTypes.ppInt:
                    tParam = typeof(int);
                    break;
                case ParamTypes.ppString:
                case ParamTypes.ppFilename:
                    tParam = typeof(string);
                    break;
                case ParamTypes.ppDocument:
                    tParam = typeof(PeldaRa.Document.Document);
                    break;
            }

            if (type == tParam) return true;
            else return false;
        }
    }

    /// <summary>
    /// Works like Params, but each parameter declares a CLR Type, and a successful set can raise a
    /// change event.
    /// </summary>
    public class CameraParameters
    {
        public event ParamterChangedEventHandler OnParamterChanged;
        public CameraParameter[] Parameters = null;
        public CameraParameters() { }

        public CameraParameters(CameraParameter[] parameters)
        {
            this.Parameters = parameters;
        }

        /// <summary>
        /// The event fires only after a successful set, and only when throwEvent is true.
        /// value.GetType() is called on a found parameter, so value must not be null there.
        /// </summary>
        public bool SetValue(string paramName, object value, bool throwEvent=false)
        {
            CameraParameter param = SearchParam(paramName);
            if (param != null)
            {                
                if (param.CheckType(value.GetType()))
                {
                    param.SetValue(value);
                    if (OnParamterChanged != null && throwEvent)
                        OnParamterChanged(new ParameterChangedEventArgs(param));
                    return true;
                }
            }
            return false;
        }

        public object GetValue(string paramName)
        {
            CameraParameter param = SearchParam(paramName);
            if (param != null) return param.GetValue();
            else return null;
        }

        /// <summary>
        /// The default is returned only when the name is absent.
        /// </summary>
        public object GetValue(string paramName, object defaultValue)
        {
            CameraParameter param = SearchParam(paramName);
            if (param != null) return param.GetValue();
            else return defaultValue;
        }

        /// <summary>
        /// Gives the same answer as SearchParam(paramName) != null.
        /// </summary>
        public bool IsAvailable(string paramName)
        {
            foreach (CameraParameter param in Parameters)
            {
                if (param.Name == paramName)
                {
                    return true;
                }
            }
            return false;
        }

        public CameraParameter SearchParam(string paramName)
        {
            foreach (CameraParameter param in Parameters)
            {
                if (param.Name == paramName)
                {
                    return param;
                }
            }
            return null;
        }

        public bool CheckType(string paramName, Type type)
        {
            CameraParameter param = SearchParam(paramName);
            if (param != null) return param.CheckType(type);
            else return false;
        }
    }

    /// <summary>
    /// Type is excluded from binary serialization, so after such a round-trip it must be assigned
    /// again before GetValue or SetValue, which both read Type.Name.
    /// </summary>
    [Serializable]
    public class CameraParameter
    {
        public string Name;
        [NonSerialized]
        public Type Type;
        public string Value;
        public string Description;
        public bool IsOnlineAvailable = true;
        System.ComponentModel.TypeConverter converter = new System.ComponentModel.TypeConverter();

        public CameraParameter() { }

        /// <summary>
        /// Type is assigned before SetValue because SetValue switches on Type.Name.
        /// </summary>
        public CameraParameter(string name, Type type, object value)
        {
            this.Name = name;
            this.Type = type;
            this.SetValue(value);
        }

        public CameraParameter(string name, Type type, object value, string description)
        {
            this.Name = name;
            this.Type = type;
            this.SetValue(value);
            this.Description = description;
        }

        public CameraParameter(string name, Type type, object value, string description, bool isOnlineAvailable)
        {
            this.Name = name;
            this.Type = type;
            this.SetValue(value);
            this.Description = description;
            this.IsOnlineAvailable = isOnlineAvailable;
        }

        public object GetValue()
        {
            // Matches the lowercased CLR name. typeof(bool) gives "boolean", float gives "single",
            // int gives "int32", double[] gives "double[]" and float[] gives "single[]".
            switch (Type.Name.ToLower())
            {
                case "bool":
                case "boolean":
                    return Boolean.Parse(Value);
                case "float":
                case "single":
                    return float.Parse(Value);
                case "double":
                    return Double.Parse(Value);
                case "int":
                case "int32":
                    return Int32.Parse(Value);
                case "double[]":
                    // Reads the format written by XML.DoubleArrayToString in SetValue.
                    return XML.DoubleArrayFromString(Value);
                case "float[]":
                case "single[]":
                    string[] values1 = Value.Split('|');
                    float[] retF = new float[values1.Length];
                    // Unlike Params, empty elements are kept, so an empty string gives one empty
                    // element and float.Parse throws.
                    for (int i = 0; i < retF.Length; i++) retF[i] = float.Parse(values1[i]);
                    return retF;
            }
            return Value;
        }

        public void SetValue(object value)
        {
            string ret = "";
            // Uses the same lowercased names as GetValue. Bool, float and int appear as "boolean",
            // "single" and "int32", so they reach the ToString at the end, which stores the same
            // text.
            switch (Type.Name.ToLower())
            {
                case "bool":
                case "float":
                case "double":                
                case "int":
                    Value = value.ToString();
                    break;
                case "double[]":
                    Value = XML.DoubleArrayToString((double[])value);
                    return;
                case "float[]":
                case "single[]":
                    // A null array is stored as an empty string.
                    if (value == null) value = new float[0];
                    float[] retF = (float[])value;
                    // For example, {1.5f, 2f} becomes "1.5|2|", and the trim below leaves "1.5|2".
                    foreach (float d in retF) ret += d.ToString() + '|';
                    ret = ret.TrimEnd('|');
                    Value = ret;
                    return;
                case "rect":
                    System.Windows.Rect roi = (System.Windows.Rect)value;
                    return;
            }
            Value = value.ToString();
        }

        /// <summary>
        /// Requires exact Type equality; a derived type does not match.
        /// </summary>
        public bool CheckType(Type type)
        {
            if (Type == type) return true;
            else return false;
        }
    }

    public class ParameterChangedEventArgs : EventArgs
    {
        public CameraParameter Parameter;

        public ParameterChangedEventArgs(CameraParameter param)
        {
            this.Parameter = param;
        }
    }
}

namespace PeldaRa.Library.PlugInSystem.MotorizedStage
{
    /// <summary>
    /// Base for stage settings controls. Application reads Global.application on every access. The
    /// virtual defaults do nothing, and Init accepts any stage by returning true.
    /// </summary>
    public class SettingsUIBase : System.Windows.Controls.UserControl
    {
        public IApplication Application
        {
            get { return Global.application; }
        }
        public virtual bool IsAcquisitionActive { get; set; }

        public virtual bool Init(StageBase stage) 
        {
            return true;
        }

        public virtual void Exit()
        {
        }

        public virtual void SaveSettings()
        {
        }
    }

    /// <summary>
    /// The defaults do nothing useful: DriverName is "Name", Open and Close return false,
    /// GetAvailableStages returns a new empty list and CreateNewStage returns null. IsOpen is never
    /// set here.
    /// </summary>
    public class DriverBase
    {
        /// <summary>
        /// Keeps the global application object out of Json.NET serialization of a driver.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public IApplication Application { get { return Global.application; } }

        public virtual string DriverName
        {
            get
            {
                return "Name";
            }
        }

        public virtual string Description
        {
            get
            {
                return "Driver";
            }
        }

        /// <summary>
        /// MotorizedStages returns this same list instance, so callers add and remove stages on it
        /// directly.
        /// </summary>
        private List<StageBase> detectors = new List<StageBase>();
        public List<StageBase> MotorizedStages { get { return this.detectors; } }

        public bool IsOpen { get; set; }

        /// <summary>
        /// opens driver
        /// </summary>
        /// <returns>true, if successful</returns>
        public virtual bool Open()
        {
            return false;            
        }


        /// <summary>
        /// closes driver
        /// </summary>
        /// <returns>true, if successful</returns>
        public virtual bool Close()
        {
            return false;
        }
        public virtual List<StageBase> GetAvailableStages()
        {
            return new List<StageBase>();
        }

        public virtual void SearchStages()
        {
        }

        /// <summary>
        /// Returns the first stage whose ControllerName equals the argument exactly, or null if
        /// none does.
        /// </summary>
        public StageBase StageByControllerName(string name)
        {
            foreach (StageBase stage in MotorizedStages)
            {
                if (stage.ControllerName == name) return stage;
            }
            return null;
        }

        public virtual StageBase CreateNewStage(string name) { 
            return null;
        }
    }
}
