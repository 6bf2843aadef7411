/*
 * Converts a Shutter to and from one line of text holding its name, state and position separated
 * by semicolons, so it can be shown and edited as a single string while its properties can still
 * be expanded. ConvertTo joins the three fields with "; ", and ConvertFrom splits the text back on
 * ';' and parses both enum parts by name, ignoring case.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace PeldaRa.Hardware.Spectrometer
{
    [Serializable]
    public class ShutterTypeConverter : ExpandableObjectConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(Shutter))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, Object value, Type destinationType)
        {
            if ((destinationType == typeof(String)) && (value is Shutter))
            {
                Shutter aShutter = (Shutter)value;

                // For example, a shutter named "Entrance" becomes "Entrance; " followed by its
                // state name, "; " and its position name, so the second and third parts carry a
                // leading space when split below.
                return (aShutter.Name + "; " + aShutter.State.ToString() + "; " + aShutter.Position.ToString());
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(String))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, Object value)
        {
            if (value is String)
            {
                try
                {
                    string v = (string)value;
                    Shutter aShutter = new Shutter();
                    string[] stringArray = v.Split(';');
                    // Any other part count, such as a name that itself contains ';', returns a
                    // Shutter with default field values instead of failing.
                    if (stringArray.Length == 3)
                    {
                        aShutter.Name = stringArray[0];
                        aShutter.State = (ShutterState)Enum.Parse(typeof(ShutterState), stringArray[1], true);
                        aShutter.Position = (ShutterPosition)Enum.Parse(typeof(ShutterPosition), stringArray[2], true);
                    }
                    return aShutter;
                }
                catch
                {
                }
            }
            // A part that Enum.Parse rejects throws, the empty catch swallows it, and the string
            // is handed to the base converter.
            return base.ConvertFrom(context, culture, value);
        }
    }
}
