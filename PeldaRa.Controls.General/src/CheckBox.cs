/*
 * Check box that takes the application's shared check box style, centering itself vertically only
 * when that style is found, and exposes its content as text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using ActiproSoftware.Windows;
using ActiproSoftware.Windows.Themes;
using ActiproSoftware.Windows.Controls;

namespace PeldaRa.Controls.General
{
    public class CheckBox : System.Windows.Controls.CheckBox
    {
        public CheckBox() : base() 
        {
            var style = System.Windows.Application.Current == null ? null : System.Windows.Application.Current.FindResource(SharedResourceKeys.CheckBoxStyleKey) as Style;
            if (style != null)
            {
                Style = style;
                VerticalAlignment = VerticalAlignment.Center;
            }
        }

        public String Text
        {
            // Returns null when Content holds anything other than a string.
            get { return(Content as String); }
            set 
            { 
                Content = value; 
            }
        }
    }
}
