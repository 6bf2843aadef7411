/*
 * Describes one spectrometer operating mode: its mode name, focal length and inclusion angle. It
 * can be edited in a property grid and is stored as a single Mode XML element. ReadXml maps the
 * stored name to ModeEnum and uses a general conversion for names outside its list.
 * ModeTypeConverter writes a mode as "ModeName; FocalLength; InclusionAngle" and parses that text
 * back into a new Mode.
 */
using System;
using System.ComponentModel;

using PeldaRa.Library.Classes.Enumerations;
using PeldaRa.Library.Tools;
using System.Xml;

namespace PeldaRa.Hardware.Spectrometer
{
    [TypeConverter(typeof(ModeTypeConverter))]
    public class Mode
    {

        [Description("Mode")]
        [Category("General")]
        public ModeEnum ModeName
        {
            get
            {
                return modeName;
            }
            set
            {
                modeName = value;
            }
        }

        [Description("Spectrometer-Focal-Length")]
        [Category("General")]
        public double FocalLength
        {
            get
            {
                return focalLength;
            }
            set
            {
                focalLength = value;
            }
        }

        [Description("Spectrometer-Inclusion Angle")]
        [Category("General")]
        public double InclusionAngle
        {
            get
            {
                return inclusionAngle;
            }
            set
            {
                inclusionAngle = value;
            }
        }

       

       

        private ModeEnum modeName = ModeEnum.Stage_1;
        /// <summary>
        /// -1 marks a length or angle that has not been set, but ReadXml uses 0 when an attribute
        /// is missing.
        /// </summary>
        private double focalLength = -1;
        private double inclusionAngle = -1;
       

        public Mode()
        {
        }

        /// <summary>
        /// The focal length arrives as an int here and is widened to double.
        /// </summary>
        public Mode(ModeEnum mode, int focal, double angle)
        {
            ModeName = mode;
            FocalLength = focal;
            InclusionAngle = angle;

        }

        /// <summary>
        /// All three values are attributes on one empty Mode element, and ReadXml reads them back
        /// from that same element.
        /// </summary>
        public void WriteXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("Mode");
            xmlOut.WriteAttributeString("ModeName", XML.ConvertToString(ModeName));
            xmlOut.WriteAttributeString("FocalLength", XML.ConvertToString(FocalLength));
            xmlOut.WriteAttributeString("InclusionAngle", XML.ConvertToString(InclusionAngle));
            xmlOut.WriteEndElement();
        }

        public void ReadXml(XmlTextReader xmlIn)
        {

            // A missing ModeName attribute reads as Stage_1. The listed names map directly, so
            // each must be spelled exactly like its case label.
            switch (XML.GetAttribute(xmlIn, "ModeName", ModeEnum.Stage_1.ToString()))
            {
                case "Stage_1":
                    ModeName = ModeEnum.Stage_1;
                    break;

                case "Stage_2":
                    ModeName = ModeEnum.Stage_2;
                    break;

                case "Stage_3":
                    ModeName = ModeEnum.Stage_3;
                    break;

                case "Double_Additive":
                    ModeName = ModeEnum.Double_Additive;
                    break;

                case "Double_Subtractive":
                    ModeName = ModeEnum.Double_Subtractive;
                    break;

                case "Triple_Additive":
                    ModeName = ModeEnum.Triple_Additive;
                    break;

                case "Triple_Subtractive":
                    ModeName = ModeEnum.Triple_Subtractive;
                    break;

                default:
                    // Any other name is fetched again and converted to ModeEnum by
                    // XML.ConvertFromString.
                    ModeName = (ModeEnum)XML.ConvertFromString(typeof(ModeEnum), XML.GetAttribute(xmlIn, "ModeName", ModeEnum.Stage_1.ToString()));
                    break;

            }

            // The reader is never advanced, so it stays on the Mode element for the caller.
            FocalLength = XML.StringToDouble(XML.GetAttribute(xmlIn, "FocalLength", "0"));
            InclusionAngle = XML.StringToDouble(XML.GetAttribute(xmlIn, "InclusionAngle", "0"));
        }
    }

    [Serializable]
    public class ModeTypeConverter : System.ComponentModel.ExpandableObjectConverter
    {

        public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, Type destinationType)
        {
            // Reports conversion to Mode as supported; the string output itself comes from
            // ConvertTo.
            if (destinationType == typeof(Mode))
            {
                return true;
            }

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is Mode)
            {
                Mode mode = (Mode)value;
                // For example, Stage_2 with focal length 500 and angle 24.5 gives "Stage_2; 500;
                // 24.5", with numbers formatted for the current culture.
                return mode.ModeName.ToString() + "; " + mode.FocalLength.ToString() + "; " + mode.InclusionAngle.ToString();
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
                    Mode d = new Mode();

                    string[] parts = s.Split(';');
                    
                    // Any other part count returns a Mode with its defaults: Stage_1, and -1 for
                    // both numbers.
                    if (parts.Length == 3)
                    {
                        // Here the mode name must match an enum member's case exactly, unlike the
                        // mirror and filter wheel converters.
                        d.ModeName = (ModeEnum)Enum.Parse(typeof(ModeEnum), parts[0]);
                        // This part goes through int.Parse, so " 500" parses, but " 500.5" throws
                        // and the catch passes the string to the base converter.
                        d.FocalLength = int.Parse(parts[1]);
                        d.InclusionAngle = double.Parse(parts[2]);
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

}
