/*
 * Lets a property grid show a Mirror as one "Name; State; Position" line and rebuild a mirror from
 * such text. ConvertTo joins the three values with "; ". ConvertFrom splits on ';' and parses both
 * enum values. Any other type, and text whose parsing throws, goes to the base converter.
 */
using System;

using PeldaRa.Library.Tools;
using PeldaRa.Library.Classes;

namespace PeldaRa.Hardware.Spectrometer
{
    [Serializable]
    public class MirrorTypeConverter : System.ComponentModel.ExpandableObjectConverter
    {

        public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, Type destinationType)
        {
            // Reports conversion to Mirror as supported; the string output itself comes from
            // ConvertTo.
            if (destinationType == typeof(Mirror))
            {
                return true;
            }

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is Mirror)
            {
                Mirror mirror = (Mirror)value;
                return mirror.Name + "; " + mirror.State.ToString() + "; " + mirror.Position.ToString();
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
                    // Returned with default fields when the text does not split into exactly three
                    // parts.
                    Mirror d = new Mirror();

                    string[] parts = s.Split(';');
                    if (parts.Length == 3)
                    {
                        d.Name = parts[0];
                        // Enum names match case-insensitively, and Enum.Parse skips the space left
                        // after each ';'. A name that is not a member throws into the catch below.
                        d.State = (MirrorState)Enum.Parse(typeof(MirrorState), parts[1], true);
                        d.Position = (MirrorPosition)Enum.Parse(typeof(MirrorPosition), parts[2], true);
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
