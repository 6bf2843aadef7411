/*
 * Keeps a process-wide list of calibration plug-ins and defines the base class they derive from.
 * Register adds an instance only when no listed entry has the same ID, and ByName and ByID search
 * that list in order and return the first match. CalibrationBase supplies neutral defaults: both
 * Init overloads report false, both conversions return null and CreateCalibration returns null, so
 * a subclass must override these to do anything.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using PeldaRa.Document;
using PeldaRa.Hardware.Detector;
using PeldaRa.Hardware.Setup;

namespace PeldaRa.Library.PlugInSystem
{
    public static class Calibration
    {
        public static List<CalibrationBase> PlugIns = new List<CalibrationBase>();

        /// <summary>
        /// Returns false for null or for an ID already present, so the first registration of an ID
        /// wins and later ones are dropped.
        /// </summary>
        public static bool Register(CalibrationBase obj)
        {
            if (obj == null) return false;

            CalibrationBase curr = ByID(obj.ID);

            if (curr == null)
            {
                PlugIns.Add(obj);
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Names are not checked for uniqueness on registration, so when several plug-ins share a
        /// name the earliest registered is returned; null when none matches.
        /// </summary>
        public static CalibrationBase ByName(string name)
        {
            if (PlugIns.Count > 0)
            {
                foreach (CalibrationBase filter in PlugIns)
                    if (filter.Name == name) return filter;
            }
            return null;
        }
        public static CalibrationBase ByID(string id)
        {
            if (PlugIns.Count > 0)
            {
                foreach (CalibrationBase filter in PlugIns)
                    if (filter.ID == id) return filter;
            }
            return null;
        }
    }
    public class CalibrationBase
    {
        Setup setup;
        public double CenterWavelength = 0;
        public int BinningX = 1;

        public CalibrationBase()
        {
        }

        public CalibrationBase(Setup setup)
        {
        }

        public IApplication Application { get { return Global.application; } }

        #region Properties

        public Setup Setup
        {
            get { return setup; }
            set { setup = value; }
        }
        public virtual string Name
        {
            get { return "Calibration"; }
        }
        public virtual string ID
        {
            // With the default Name this gives "Calibration.Calibration"; a subclass that
            // overrides only Name with "X" still gets the distinct ID "Calibration.X".
            get { return "Calibration." + Name; }
        }
        public virtual UserControl SettingsControl
        {
            get { return null; }
        }
        public virtual string SettingsString
        {
            get { return null; }
            set { }
        }

        #endregion

        public virtual bool Init()
        {
            return false;
        }
        public virtual bool Init(double centerWavelength)
        {
            return false;
        }
        public virtual void Update()
        {
        }
        public virtual void SaveSettings()
        {
        }
        /// <summary>
        /// Nullable results let callers tell "no mapping" (null) apart from a real value; the base
        /// answers null in both directions.
        /// </summary>
        public virtual double? GetValue(int pixelPosition)
        {
            return null;
        }
        public virtual int? GetPixelPosition(double calibrationPosition)
        {
            return null;
        }
        public virtual xCalibration CreateCalibration(Setup setup, DetectorBase detector, Document.Document document)
        {
            return null;
        }
    }
}
