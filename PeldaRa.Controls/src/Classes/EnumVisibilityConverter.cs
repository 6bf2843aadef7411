/*
 * Converts a Unit enum value for WPF bindings, using the enum member's ComVisible attribute as the
 * test. One converter maps it to Visible or Collapsed; the other returns the flag itself for
 * IsEnabled. Both work only one way.
 */
using System;
using System.Windows;
using System.Windows.Data;
using PeldaRa.Controls.General.Classes;
using PeldaRa.Library;
using PeldaRa.Library.Math;

namespace PeldaRa.Controls.Classes
{
    public class EnumVisibilityConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The cast through Unit means a bound value of any other type throws
            // InvalidCastException. A true result gives Visible; false gives Collapsed, which
            // takes no layout space.
            if (PeldaRa.Controls.General.Classes.Enumerations.GetEnumComVisibleAttribute((Enum)(Unit)value))
                return Visibility.Visible;
            else
                return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returning null makes this a one-way converter.
            return null;
        }
        #endregion
    }
    public class EnumIsEnabledConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Uses the Library helper, not the Controls.General helper used above, and returns a
            // boxed bool, not a Visibility.
            return PeldaRa.Library.Enumerations.GetEnumComVisibleAttribute((Enum)(Unit)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
        #endregion
    }
}
