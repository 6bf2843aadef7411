// Stand-in for the Actipro edit box parts that the callers' part edit boxes hold: a number part and an enum label part.
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace ActiproSoftware.Windows.Controls.Editors.Parts
{
    public class DoublePart : DoubleEditBox
    {
    }

    /// <summary>Shows the [Description] of its enum Value, or its name where the member has none.</summary>
    public class EnumPart : TextBlock
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(EnumPart),
            new PropertyMetadata(null, (d, e) => ((EnumPart)d).Text = GetDisplayText(e.NewValue)));

        /// <summary>The [Description] of the enum member that holds value, else value's name.</summary>
        public static string GetDisplayText(object value)
        {
            if (value == null) return null;
            Type type = value.GetType();
            if (!type.IsEnum) return value.ToString();
            DescriptionAttribute description = type.GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(field => Equals(field.GetValue(null), value))
                .Select(field => field.GetCustomAttribute<DescriptionAttribute>())
                .FirstOrDefault(attribute => attribute != null);
            return description != null ? description.Description : value.ToString();
        }

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public string StringValue { get { return Text; } }
    }
}
