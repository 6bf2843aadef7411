using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace PeldaRa.Hardware.Spectrometer
{
    /// <summary>
    /// Converts a Spectrometer to and from the text form "Model; Serialnumber", e.g. a model "T1"
    /// with serial "42" shows as "T1; 42".
    /// </summary>
    [Serializable]
    public class SpectrometerTypeConverter : ExpandableObjectConverter
    {

        /// <summary>
        /// This method determines whether this converter can convert an object
        /// to the given destination type.
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Asking for a Spectrometer destination is answered yes here, but ConvertTo below only
            // handles string itself and passes everything else to the base converter.
            if (destinationType == typeof(Spectrometer))
                return true;

            return base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// This method converts the given value object to the destination type.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context,
            CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is Spectrometer)
            {
                Spectrometer b = (Spectrometer)value;

                // The "; " separator must match the split in ConvertFrom. A model or serial that
                // itself contains ';' produces text that no longer reads back.
                return b.Model + "; " + b.Serialnumber;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// This method determines whether this converter can convert an object from the given source
        /// type to the type of this converter. A string is supported.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, System.Type sourceType)
        {
            // We can convert from a string to the Spectrometer type.
            if (sourceType == typeof(string))
                return true;

            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// This method converts the given object to the type of this converter.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context,
           CultureInfo culture, object value)
        {
            if (value is string)
            {
                try
                {

                    string sValue = (string)value;

                    Spectrometer sp = new Spectrometer();

                    // Only an exact two-part split fills the fields. Any other text, including an
                    // empty string, yields a Spectrometer with its default model and serial rather
                    // than an error.
                    string[] parameter = sValue.Split(';');
                    if (parameter.Length == 2)
                    {
                        sp.Model = parameter[0].Trim();
                        sp.Serialnumber = parameter[1].Trim();
                    }
                    return sp;                
                }
                catch { }
            }
            // Non-string input, and any exception thrown while parsing a string, falls through to
            // the base converter.
            return base.ConvertFrom(context, culture, value);
        }



    }

}
