// Stand-in for the Actipro edit box parts that the parts' part edit boxes hold: a number part and an enum label part.
using System.Windows;
using System.Windows.Controls;

namespace ActiproSoftware.Windows.Controls.Editors.Parts
{
    public class DoublePart : DoubleEditBox
    {
    }

    /// <summary>Shows the name of its enum Value.</summary>
    public class EnumPart : TextBlock
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(EnumPart),
            new PropertyMetadata(null, (d, e) => ((EnumPart)d).Text = e.NewValue?.ToString()));

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public string StringValue { get { return Text; } }
    }
}
