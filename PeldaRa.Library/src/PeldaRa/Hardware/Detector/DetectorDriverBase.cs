/*
 * Base class for detector drivers. It holds the detectors a driver has found and provides default
 * open, close and discovery methods that do nothing until a derived driver overrides them. It also
 * offers two helpers. SearchRegistryKey walks the registry below a given key for the first value
 * whose text contains a search string. DetectorByName looks up a detector in the Detectors list by
 * name. Application is read from the library's global instance and is left out of JSON
 * serialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using System.Windows.Controls;
using Newtonsoft.Json;

namespace PeldaRa.Hardware.Detector
{
    public class DetectorDriverBase
    {

        [JsonIgnore]
        public PeldaRa.Library.PlugInSystem.IApplication Application { get => PeldaRa.Library.Global.application; }

        public virtual string DriverName { get { return "Name"; } }
        public virtual string Description { get { return "Demo Driver"; } }

        List<DetectorBase> detectors = new List<DetectorBase>();

        /// <summary>
        /// Returns the list itself, so callers that add or clear items change the driver's own
        /// collection.
        /// </summary>
        public List<DetectorBase> Detectors { get { return detectors; } }

        List<DemoDetector> demoDetectors = new List<DemoDetector>();
        public List<DemoDetector> DemoDetectors { get { return demoDetectors; } }


        public bool IsOpen { get; set; }


        public UserControl SettingsControl = null;

        /// <summary>
        /// Open and Close both report false unless a derived driver overrides them, and neither
        /// changes IsOpen.
        /// </summary>
        public virtual bool Open()
        {
            return false;
        }
        public virtual bool Close()
        {
            return false;
        }

        public virtual void GetAvailableDetectors()
        {
        }

        public virtual void SearchDetectors()
        {
        }

        /// <summary>
        /// Depth-first, case-insensitive substring search that returns the first matching value
        /// text. For each child key it checks that child's values, then each grandchild's values,
        /// then recurses into the grandchild. A null key, no match, or any exception while reading
        /// (such as a value that reads as null) all yield an empty string.
        /// </summary>
        public string SearchRegistryKey(Microsoft.Win32.RegistryKey key, string value)
        {
            try
            {
                if (key != null)
                {
                    string[] subKeyNames = key.GetSubKeyNames();
                    foreach (string subKeyName in subKeyNames)
                    {
                        RegistryKey nKey = key.OpenSubKey(subKeyName);
                        string[] valueNames = nKey.GetValueNames();
                        foreach (string name in valueNames)
                        {
                            string sValue = nKey.GetValue(name).ToString();
                            if (sValue.ToLower().Contains(value.ToLower()))
                                return sValue;
                        }
                        string[] nKeyNames = nKey.GetSubKeyNames();
                        foreach (string name in nKeyNames)
                        {
                            RegistryKey n2Key = nKey.OpenSubKey(name);
                            foreach (string n2Name in n2Key.GetValueNames())
                            {
                                string s2Value = n2Key.GetValue(n2Name).ToString();
                                if (s2Value.ToLower().Contains(value.ToLower()))
                                    return s2Value;
                            }
                            string sReturn = SearchRegistryKey(n2Key, value);
                            if (sReturn != "")
                                return sReturn;
                        }
                    }
                }
                return "";
            }
            catch (Exception ex)
            { return ""; }
        }

        /// <summary>
        /// Linear scan with an exact, case-sensitive comparison of names; returns the first match
        /// or null.
        /// </summary>
        public DetectorBase DetectorByName(string name)
        {
            foreach (DetectorBase d in Detectors)
            {
                if (d.Name == name)
                    return d;
            }
            return null;
        }
    }
}
