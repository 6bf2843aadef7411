/*
 * Holds the filter-wheel string converter used by property grids and the Grating class that
 * describes one installed grating. FilterWheelTypeConverter writes a wheel as "Name; State;
 * Position" text and builds a new FilterWheel from three semicolon-separated parts. Grating
 * exposes groove density, blaze, turret and per-wavelength offsets as property-grid fields. It
 * also derives a numeric groove density from the text. It saves and restores itself as a Grating
 * XML element with a nested Offsets element that holds one child per offset.
 */
using System;

using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using PeldaRa.Library;
using Microsoft.Win32;
using System.Windows.Resources;




using PeldaRa.Library.Tools;
using PeldaRa.Library.General;
using Newtonsoft.Json;
using System.Xml;
using System.Windows.Threading;
using PeldaRa.Library.Classes;
using PeldaRa.Controls.General;

using PeldaRa.Library.Classes.Enumerations;
using PeldaRa.Library.Processing;




using PeldaRa.Hardware.ArduinoHardware.Motors.Controls;
using PeldaRa.Hardware.ArduinoHardware.Motors;


namespace PeldaRa.Hardware.Spectrometer
{
    [Serializable]
    public class FilterWheelTypeConverter : System.ComponentModel.ExpandableObjectConverter
    {

        public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, Type destinationType)
        {
            // Reports conversion to FilterWheel as supported; the text output itself comes from
            // ConvertTo when the destination is string.
            if (destinationType == typeof(FilterWheel))
            {
                return true;
            }

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is FilterWheel)
            {
                FilterWheel wheel = (FilterWheel)value;
                // ConvertFrom reads this text back by splitting on ';'. The space after each ';'
                // does no harm there, because Enum.Parse and int.Parse skip leading white space.
                return wheel.Name + "; " + wheel.State.ToString() + "; " + wheel.Position.ToString();
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }

            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is string)
            {
                try
                {
                    string s = (string)value;
                    // If the text does not split into exactly three parts, this default
                    // FilterWheel is returned with none of its fields set.
                    FilterWheel d = new FilterWheel();

                    string[] parts = s.Split(';');
                    if (parts.Length == 3)
                    {
                        d.Name = parts[0];
                        // State names match case-insensitively. An unknown name or a non-numeric
                        // position throws, and the catch below then hands the string to the base
                        // converter.
                        d.State = (FilterWheelState)Enum.Parse(typeof(FilterWheelState), parts[1], true);
                        d.Position = int.Parse(parts[2]);
                        
                    }

                    return d;
                }
                catch
                {
                    //just reenter the normal message generator for barfing as we had done before.
                }
            }

            return base.ConvertFrom(context, culture, value);
        }
    }

    /// <summary>
    /// The TypeConverter attribute lets a property grid show a grating as one line and expand it
    /// into its fields.
    /// </summary>
    [TypeConverter(typeof(GratingTypeConverter))]
    public class Grating
    {
        [Description("The Gratings Groove-Density")]
        [Category("Grating")]
        public string GrooveDensity
        {
            get
            {
                return grooveDensity;
            }
            set
            {
                grooveDensity = value;
            }
        }

        /// <summary>
        /// Reads the numeric groove density from the leading digits of the text. "1200 g/mm" gives
        /// 1200 and "Mirror" gives 0. Text with no leading digit, including the empty default,
        /// gives -1, and so does a digit run too long for an int.
        /// </summary>
        public double GrooveDensityValue
        {
            get
            {
                if (grooveDensity == "Mirror")
                    return 0;

                string num = "";
                foreach (char ch in grooveDensity.ToCharArray())               
                {
                    if (char.IsNumber(ch))
                        num += ch.ToString();
                    else
                        break;
                }
                int value;
                bool flag = int.TryParse(num, out value);

                if (!flag)
                    return -1;
                else
                    return value;
            }

        }


        [Description("The Gratings Blaze")]
        [Category("Grating")]
        public string Blaze
        {
            get
            {
                return blaze;
            }
            set
            {
                blaze = value;
            }
        }

        [Description("The Turret where the Grating is installed")]
        [Category("Grating")]
        public int Turret
        {
            get
            {
                return turret;
            }
            set
            {
                turret = value;
            }
        }      

        [Description("The Offsets for this Grating")]
        [Category("Grating")]
        public List<Offset> Offsets
        {
            get
            {
                return offsets;
            }
            set
            {
                offsets = value;
            }
        }


        /// <summary>
        /// These are plain fields, so a property grid, which lists properties, does not show them;
        /// WriteXml and ReadXml keep them.
        /// </summary>
        public double MinValue = 0;
        public double MaxValue = 0;

        private string grooveDensity = "";
        private string blaze = "";
        private int turret = 0;
        /// <summary>
        /// Starts as an empty list, and ReadXml fills this same instance.
        /// </summary>
        private List<Offset> offsets = new List<Offset>();

        public Grating()
        {
        }

        /// <summary>
        /// Attributes are written before the nested Offsets element because XML attributes must
        /// come before child content. A null Offsets list is written as Count 0 with no children.
        /// </summary>
        public void WriteXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("Grating");
            xmlOut.WriteAttributeString("GrooveDensity", GrooveDensity);
            xmlOut.WriteAttributeString("Blaze", Blaze);
            xmlOut.WriteAttributeString("Turret", Turret.ToString());
            xmlOut.WriteAttributeString("MinValue", XML.DoubleToString(MinValue, false));
            xmlOut.WriteAttributeString("MaxValue", XML.DoubleToString(MaxValue, false));
            xmlOut.WriteStartElement("Offsets");
            if (Offsets == null)
                xmlOut.WriteAttributeString("Count", "0");
            else
            {
                xmlOut.WriteAttributeString("Count", Offsets.Count.ToString());
                foreach (Offset _Offset in Offsets)
                {
                    _Offset.WriteXml(xmlOut);
                }
            }
            xmlOut.WriteEndElement();
            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Expects the reader to be on the Grating element. It reads the attributes first, then
        /// steps to the Offsets element, and then steps once more for each counted Offset.
        /// </summary>
        public void ReadXml(XmlTextReader xmlIn)
        {
            GrooveDensity = XML.GetAttribute(xmlIn, "GrooveDensity", "");
            Blaze = XML.GetAttribute(xmlIn, "Blaze", "");
            Turret = (int)XML.ConvertFromString(typeof(int), XML.GetAttribute(xmlIn, "Turret", "0"));
            MinValue = XML.StringToDouble(XML.GetAttribute(xmlIn, "MinValue", "0"));
            MaxValue = XML.StringToDouble(XML.GetAttribute(xmlIn, "MaxValue", "0"));
            XML.MoveToNextElement(xmlIn); //At Offsets Node Now
            int CountOffsets = (int)XML.ConvertFromString(typeof(int), XML.GetAttribute(xmlIn, "Count", "0"));
            // With a Count of 0 the existing offsets are kept rather than cleared.
            if (CountOffsets > 0)
            {
                Offsets.Clear();
                for (int _Index = 0; _Index < CountOffsets; _Index++)
                {
                    XML.MoveToNextElement(xmlIn); //At ith Offset_ Node Now
                    Offset _offset = new Offset();
                    _offset.ReadXml(xmlIn);
                    // Adds to the backing field, which is the same list that Offsets.Clear emptied
                    // above.
                    offsets.Add(_offset);
                }
            }
        }
 
    }  
}
