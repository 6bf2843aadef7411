using System;
using System.Collections.Generic;
using System.Linq;
using PeldaRa.Library.Tools;
using System.Windows;
using System.Xml;
using PeldaRa.Hardware.Detector;

namespace PeldaRa.Hardware.Setup
{
    /// <summary>
    /// This is more or less a abstract class to define the experiment specification.
    /// </summary>
    [Serializable]
    public class Experiment
    {
        public Hardware Hardware = null;
        public Setup Setup = null;
       
        /// <summary>
        /// Contained experiment data.
        /// </summary>
        public object ExperimentData = null;

        /// <summary>
        /// constructor.
        /// </summary>
        public Experiment()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="experimentData">The data of the experiment.</param>
        public Experiment(object experimentData)
        {
            ExperimentData = experimentData;
        }

        /// <summary>
        /// Writes this experiment data to the given XML file.
        /// </summary>
        /// <param name="xmlOut">out stream.</param>
        /// <returns>true on success.</returns>
        public bool WriteXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("Experiment");
            if (ExperimentData != null)
            {
                // The type is matched by the last segment of its full name, so a class with the
                // same short name in another namespace is written the same way.
                string type = ExperimentData.GetType().ToString();
                string[] sections = type.Split('.');

                if (sections.Length > 0)
                {
                    switch (sections[sections.Length - 1])
                    {
                        case "ExperimentCCD":
                           ExperimentCCD ccd = (ExperimentCCD)ExperimentData;
                            xmlOut.WriteAttributeString("Type", "CCD");
                            xmlOut.WriteAttributeString("Wavelength", XML.ConvertToString(ccd.Wavelength));
                            xmlOut.WriteAttributeString("ExposureTime", XML.ConvertToString(ccd.ExposureTime));
                            xmlOut.WriteAttributeString("DetectorWidth", XML.ConvertToString(ccd.DetectorWidth));
                            break;

                        case "ExperimentPMT":
                            ExperimentPMT pmt = (ExperimentPMT)ExperimentData;
                            xmlOut.WriteAttributeString("Type", "PMT");
                            xmlOut.WriteAttributeString("FromWavelength", XML.ConvertToString(pmt.FromWavelength));
                            xmlOut.WriteAttributeString("ToWavelength", XML.ConvertToString(pmt.ToWavelength));
                            xmlOut.WriteAttributeString("Step", XML.ConvertToString(pmt.Step));
                            break;

                        case "ExperimentIVT":
                            ExperimentIVT ivt = (ExperimentIVT)ExperimentData;
                            xmlOut.WriteAttributeString("Type", "IVT");
                            xmlOut.WriteAttributeString("NumPoints", XML.ConvertToString(ivt.NumPoints));
                            break;
                    }
                }
            }
            // Data of an unrecognised type, or null data, still produces an empty Experiment
            // element, and the method returns true in every case.
            xmlOut.WriteEndElement();
            return true;
        }

        /// <summary>
        /// Reads this experiment data from the given XML file.
        /// </summary>
        /// <param name="xmlIn">in stream.</param>
        public void ReadXml(XmlTextReader xmlIn)
        {
            string type = XML.GetAttribute(xmlIn, "Type", "");

            // An unknown or missing Type leaves ExperimentData unchanged.
            switch (type)
            {
                case "CCD":
                    ExperimentCCD ccd = new ExperimentCCD();
                    ccd.Wavelength = XML.StringToDouble(XML.GetAttribute(xmlIn, "Wavelength", "0"));
                    ccd.ExposureTime = XML.StringToDouble(XML.GetAttribute(xmlIn, "ExposureTime", "0"));
                    // The default of 26 matches the field initialiser in ExperimentCCD, so files
                    // without this attribute read the same as a fresh instance.
                    ccd.DetectorWidth = XML.StringToDouble(XML.GetAttribute(xmlIn, "DetectorWidth", "26"));
                    ExperimentData = ccd;
                    break;

                case "PMT":
                    ExperimentPMT pmt = new ExperimentPMT();
                    pmt.FromWavelength = XML.StringToDouble(XML.GetAttribute(xmlIn, "FromWavelength", "0"));
                    pmt.ToWavelength = XML.StringToDouble(XML.GetAttribute(xmlIn, "ToWavelength", "0"));
                    pmt.Step = XML.StringToDouble(XML.GetAttribute(xmlIn, "Step", "0"));
                    ExperimentData = pmt;
                    break;

                case "IVT":
                    ExperimentIVT ivt = new ExperimentIVT();
                    ivt.NumPoints = (int)XML.ConvertFromString(typeof(int), XML.GetAttribute(xmlIn, "NumPoints", "0"));
                    ExperimentData = ivt;
                    break;
            }
        }
    }

    /// <summary>
    /// A ccd experiment specification,contains information about a single CCD experiment.
    /// </summary>
    [Serializable]
    public class ExperimentCCD
    {
        /// <summary>
        /// The wavelegth for this experiment.
        /// </summary>
        public double Wavelength = 0;

        /// <summary>
        /// The exposure time for a ccd based experiment.
        /// </summary>
        public double ExposureTime = 0;

        /// <summary>
        /// The detector width need for the calculation of the full wavelength.
        /// </summary>
        public double DetectorWidth = 26;

        /// <summary>
        /// A reference to the detector.
        /// </summary>
        public DetectorBase Detector = null;

        /// <summary>
        /// constructor.
        /// </summary>
        public ExperimentCCD()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="wavelength">The desired wavelength for the experiment.</param>
        public ExperimentCCD(double wavelength)
        {
            Wavelength = wavelength;
        }
    }

    /// <summary>
    /// A pmt experiment specification,contains information about a single PMT experiment.
    /// </summary>
    [Serializable]
    public class ExperimentPMT
    {
        /// <summary>
        /// The from wavelegth for this experiment.
        /// </summary>
        public double FromWavelength = 0;

        /// <summary>
        /// The to wavelegth for this experiment.
        /// </summary>
        public double ToWavelength = 0;

        /// <summary>
        /// The increment of the wavelength
        /// </summary>
        public double Step = 0;

        /// <summary>
        /// constructor.
        /// </summary>
        public ExperimentPMT()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="fromWavelength">The from desired wavelength for the experiment.</param>
        /// <param name="toWavelength">The to desired wavelength for the experiment.</param>
        /// <param name="step">The increment of the wavelength.</param>
        public ExperimentPMT(double fromWavelength, double toWavelength, double step)
        {
            FromWavelength = fromWavelength;
            ToWavelength = toWavelength;
            Step = step;
        }
    }

    /// <summary>
    /// A ivt experiment specification,contains information about a single IVT experiment.
    /// </summary>
    [Serializable]
    public class ExperimentIVT
    {
        /// <summary>
        /// Number of pixel points to record.
        /// </summary>
        public int NumPoints = 0;

        /// <summary>
        /// constructor.
        /// </summary>
        public ExperimentIVT()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="numPoints">The number of pixel to take into account.</param>
        public ExperimentIVT(int numPoints)
        {
            NumPoints = numPoints;
        }
    }

    /// <summary>
    /// A calibration specification.
    /// </summary>
    public class Calibration
    {
        /// <summary>
        /// Not written to XML; it is set only through the constructor.
        /// </summary>
        internal Setup Parent = null;

        /// <summary>
        /// The calibrated wavelength.
        /// </summary>
        public double Wavelength = 0;

        /// <summary>
        /// Pixel wavelength; pixel lateral shift;
        /// </summary>
        public List<Point> CalibPoints = new List<Point>();

        /// <summary>
        /// Constructor
        /// </summary>
        public Calibration()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="parent">The parent setup.</param>
        public Calibration(Setup parent)
        {
            Parent = parent;
        }

        /// <summary>
        /// Write this calibration to a XML file.
        /// </summary>
        /// <param name="xmlOut">the xml stream.</param>
        public void WriteXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("Calibration");
            xmlOut.WriteAttributeString("Wavelength", XML.ConvertToString(Wavelength));
            xmlOut.WriteAttributeString("CalibPoints", XML.PointListToString(CalibPoints));
            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Read state from an xmlreader.
        /// </summary>
        /// <param name="xmlIn">A xml stream to read from.</param>
        public void ReadXml(XmlTextReader xmlIn)
        {
            Wavelength= XML.StringToDouble(XML.GetAttribute(xmlIn, "Wavelength", "0")); 
            // The whole list is replaced, not merged, and the fallback string "0" goes to
            // PointListFromString when the attribute is missing.
            CalibPoints = XML.PointListFromString(XML.GetAttribute(xmlIn, "CalibPoints", "0"));
        }
    }

    /// <summary>
    /// This is more or less a abstract class and only to 
    /// define the experiment specification.
    /// </summary>
    [Serializable]
    public class Object
    {
        public List<Parameter> Parameters = new List<Parameter>();

        /// <summary>
        /// Override the to string method
        /// </summary>
        /// <returns>a hardware string.</returns>
        public override string ToString()
        {
            // Returns null when no HardwareID parameter exists.
            return GetValue("HardwareID");
        }


        public Parameter GetParameter(string name)
        {
            // Names are compared case-sensitively, and the first match is returned when names
            // repeat.
            foreach (Parameter para in Parameters)
                if (para.Name == name)
                    return para;
            return null;
        }

        public void SetValue(string name, string val)
        {
            Parameter para = GetParameter(name);
            // Adds a parameter when the name is new and overwrites it otherwise, so SetValue never
            // creates duplicates.
            if (para == null) Parameters.Add(new Parameter(name, val));
            else para.Value = val;
        }

        /// <summary>
        /// Get a parameter value.
        /// </summary>
        /// <param name="name">Parameter name.</param>
        /// <returns>The parameter value or null.</returns>
        public string GetValue(string name)
        {
            Parameter para = GetParameter(name);
            if (para != null) return para.Value;
            return null;
        }

        public string GetValue(string name, string defaultString)
        {
            Parameter para = GetParameter(name);
            if (para != null) return para.Value;
            return defaultString;
        }

        /// <summary>
        /// Write current config of this object/hardware to the given xml stream.
        /// </summary>
        /// <param name="xmlOut">the xml stream to write to.</param>
        public bool WriteXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("Object");
            // Each parameter becomes an attribute, so names must be valid XML attribute names and
            // unique, or the writer fails.
            foreach (Parameter para in Parameters)
                xmlOut.WriteAttributeString(para.Name, para.Value);
            xmlOut.WriteEndElement();
            return true;
        }

        /// <summary>
        /// Read from xml;
        /// </summary>
        /// <param name="xmlIn">in stream</param>
        public void ReadXml(XmlTextReader xmlIn)
        {
            // The list is replaced, not merged, so parameters absent from the element are lost.
            Parameters.Clear();
            int cnt = xmlIn.AttributeCount;
            for (int i = 0; i < cnt; i++)
            {
                // in xml document the hardware settings are stored in the xml attributes
                // here we iterate thorugh the attributes and add them to the new hardware
                // class
                xmlIn.MoveToAttribute(i);
                // Attributes are read in document order, so the list keeps the file order.
                Parameter para = new Parameter(xmlIn.Name, xmlIn.Value);
                Parameters.Add(para);
            }
        }
    }

    /// <summary>
    /// A generic parameter.
    /// </summary>
    public class Parameter
    {
        public string Name = "";
        public string Value = "";

        public Parameter(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }

    /// <summary>
    /// A class containing offsets.
    /// </summary>
    public class Offset
    {
        /// <summary>
        /// Parent setup.
        /// </summary>
        internal Setup Parent = null;

        /// <summary>
        /// The wavelength the offset applies to.
        /// </summary>
        public double Wavelength = 0;

        /// <summary>
        /// The offsets for the stages in order X,Y,Z.
        /// </summary>
        public double[] StageOffsets = new double[3];

        /// <summary>
        /// Constructor
        /// </summary>
        public Offset()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="parent">The parent setup.</param>
        public Offset(Setup parent)
        {
            Parent = parent;
        }

        /// <summary>
        /// Write this offset to a XML file.
        /// </summary>
        /// <param name="xmlOut">the xml stream.</param>
        public void WriteXml(XmlTextWriter xmlOut)
        {
            // An offset whose Wavelength is NaN is skipped completely, so it does not survive a
            // save and reload.
            if (double.IsNaN(Wavelength)) 
                return;

            xmlOut.WriteStartElement("Offset");
            xmlOut.WriteAttributeString("Wavelength",  XML.ConvertToString(Wavelength));
            xmlOut.WriteAttributeString("StageOffsets",  XML.DoubleArrayToString(StageOffsets));
            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Read state from an xmlreader.
        /// </summary>
        /// <param name="xmlIn">A xml stream to read from.</param>
        public void ReadXml(XmlTextReader xmlIn)
        {
            Wavelength = XML.StringToDouble(XML.GetAttribute(xmlIn, "Wavelength", "0"));
            // Array length follows the file, not the three slots of the initialiser, so code
            // indexing X,Y,Z must not assume length 3.
            StageOffsets = XML.DoubleArrayFromString(XML.GetAttribute(xmlIn, "StageOffsets", "0"));

            //---------------------------------------------------------
            // handle the legancy format ( backward compatibility )
            // earlier offsets containing calibation data, too.
            string attr = XML.GetAttribute(xmlIn, "CalibPointsValid", "new");
            // The "new" sentinel separates current files, which have no CalibPointsValid
            // attribute, from older ones that carry calibration data inside the offset.
            if (attr != "new")
            {
                // The attribute is read a second time, and a value that is not a bool fails inside
                // ConvertFromString.
                bool calibValid = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, "CalibPointsValid", "new"));
                if (calibValid)
                {
                    // Build an artificial calibration and store them

                    Calibration calib = new Calibration(Parent);
                    calib.Wavelength = Wavelength;
                    calib.CalibPoints = XML.PointListFromString(XML.GetAttribute(xmlIn, "CalibPoints", "0"));
                    // Parent must be set through the Offset(Setup) constructor before reading,
                    // otherwise this line throws when it loads an older file with valid
                    // calibration data.
                    Parent.Calibrations.Add(calib);
                }
            }
        }
    }
}
