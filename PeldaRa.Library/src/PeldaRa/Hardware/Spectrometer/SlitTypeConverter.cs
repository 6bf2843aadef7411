/*
 * Converts a Slit to and from one line of text "name; state; position", where state is a SlitState
 * name and position a whole number, so the slit can be shown and edited as a single string.
 * ConvertTo joins the fields with "; ", and ConvertFrom splits on ';', parsing state by name
 * without regard to case and position as an int.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace PeldaRa.Hardware.Spectrometer
{
    [Serializable]
    public class SlitTypeConverter : ExpandableObjectConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(Slit))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, Object value, Type destinationType)
        {
            if ((destinationType == typeof(String)) && (value is Slit))
            {
                Slit aSlit = (Slit)value;

                // For example, a slit named "Exit" at position 250 becomes "Exit; " followed by
                // its state name and "; 250".
                return (aSlit.Name + "; " + aSlit.State.ToString() + "; " + aSlit.Position.ToString());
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
                    Slit slit = new Slit();
                    string[] stringArray = v.Split(';');
                    // Text that does not split into exactly three parts yields a default Slit
                    // rather than an error.
                    if (stringArray.Length == 3)
                    {
                        slit.Name = stringArray[0];
                        slit.State = (SlitState)Enum.Parse(typeof(SlitState), stringArray[1], true);
                        // int.Parse accepts the leading space in " 250". Non-numeric text, or a
                        // value outside the int range, throws, and the catch then passes the
                        // string to the base converter.
                        slit.Position = int.Parse(stringArray[2]);
                    }
                    return slit;
                }
                catch
                {
                }
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
