/*
 * Lets a property grid show a Grating as one "GrooveDensity; Blaze; Turret" line and rebuild a
 * grating from such text. ConvertTo builds the line and ConvertFrom splits it on ';'. Other types,
 * and text whose parsing throws, go to the base converter.
 */
using System;

namespace PeldaRa.Hardware.Spectrometer
{
    [Serializable]
    public class GratingTypeConverter : System.ComponentModel.ExpandableObjectConverter
    {

        public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, Type destinationType)
        {
            // Reports conversion to Grating as supported; the string output itself comes from
            // ConvertTo.
            if (destinationType == typeof(Grating))
            {
                return true;
            }

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is Grating)
            {
                Grating grating = (Grating)value;
                return grating.GrooveDensity + "; " + grating.Blaze + "; " + grating.Turret.ToString();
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
                    Grating l = new Grating();

                    string[] parts = s.Split(';');
                    // Fields are set only when there are exactly three parts. "1200; 500nm; 2"
                    // gives GrooveDensity "1200", Blaze " 500nm" with its leading space, and
                    // Turret 2. Any other part count returns an empty Grating.
                    if (parts.Length == 3)
                    {
                        l.GrooveDensity = parts[0];
                        l.Blaze = parts[1];
                        // A non-numeric turret throws, and the catch then passes the string to the
                        // base converter.
                        l.Turret = int.Parse(parts[2]);
                    }

                    return l;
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
