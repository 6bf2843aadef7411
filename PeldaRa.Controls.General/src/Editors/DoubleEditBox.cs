using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using ActiproSoftware.Windows;
using ActiproSoftware.Windows.Controls.Editors;

namespace PeldaRa.Controls.General.Editors
{
    /// <summary>
    /// user control for double textbox
    /// </summary>
    public partial class DoubleEditBox : UserControl
    {
        /// <summary>
        /// value
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register
                ("Value", typeof (double), typeof (DoubleEditBox), new UIPropertyMetadata((double)0));

        /// <summary>
        /// border thickness
        /// </summary>
        public static readonly DependencyProperty BorderThicknessProperty =
            DependencyProperty.Register
                ("BorderThickness", typeof(Thickness), typeof(DoubleEditBox), new UIPropertyMetadata(new Thickness(1)));
        
        
        /// <summary>
        /// string value
        /// </summary>
        private string _text = "";
        /// <summary>
        /// initialitation of object
        /// </summary>
        public DoubleEditBox()
        {
            InitializeComponent();

            // In the designer the inner editor keeps its own defaults and no handlers are
            // attached, so no events are raised there.
            if (DesignerProperties.GetIsInDesignMode(this)) return;

            // due to auto scaling of the double spinners
            control.SpinnerVisibility = Visibility.Visible;

            //standard step value
            control.StepValue = 1.0;

            //standard format
            control.Format = "F3";

            // initial value
            control.Value = 0.0;

            // These handlers are attached only at run time; every public event of this control is
            // raised from one of them.
            control.KeyUp += DoubleEditBox_KeyUp;
            control.ValueChanged += control_ValueChanged;
            control.ValueChanging += Control_ValueChanging;
            control.LostFocus += control_LostFocus;
            control.PreviewTextInput += Control_PreviewTextInput;

        }

        /// <summary>
        /// Double value of the entered decimal number
        /// </summary>
        public double Value
        {
            get
            {
                // Reads the inner editor, not ValueProperty, so a binding on ValueProperty does
                // not reflect typed or spun changes.
                return (double) control.Value;
            }
            set
            {
                // Stores the value in the dependency property first and then pushes it to the
                // inner editor, which may raise ValueChanged.
                SetValue(ValueProperty, value);
                control.Value = value;
            }
        }

        /// <summary>
        /// Text of the unit
        /// </summary>
        public string UnitText
        {
            get { return text.Text; }
            set { text.Text = value; }
        }

        /// <summary>
        /// Format string
        /// </summary>
        public string Format
        {
            get
            {
                return control.Format;
            }
            set
            {
                control.Format = value;
            }
        }

        /// <summary>
        /// Size of the step per tick 
        /// </summary>
        public double StepValue
        {
            get
            {
                return control.StepValue;
            }
            set
            {
                control.StepValue = value;
            }
        }

        /// <summary>
        /// minimum
        /// </summary>
        public double Minimum
        {
            get
            {
                // A null limit means unbounded, reported as the extreme double, so callers never
                // see a nullable value.
                if (control.Minimum != null) return control.Minimum.Value;
                else return Double.MinValue;
            }
            set { control.Minimum = value; }
        }
        /// <summary>
        /// maximum
        /// </summary>
        public double Maximum
        {
            get
            {
                if (control.Maximum != null) return control.Maximum.Value;
                else return Double.MaxValue;
            }
            set { control.Maximum = value; }
        }

        /// <summary>
        /// visibility of spinner buttons
        /// </summary>
        public Visibility SpinnerVisibility
        {
            get
            {
                return control.SpinnerVisibility;
            }
            set
            {
                control.SpinnerVisibility = value;
            }
        }

        /// <summary>
        /// visibility of drop down button
        /// </summary>
        public Visibility DropDownButtonVisibility
        {
            get
            {
                return control.DropDownButtonVisibility;
            }
            set
            {
                control.DropDownButtonVisibility = value;
            }
        }

        /// <summary>
        /// open state of the drop down
        /// </summary>
        public bool IsDropDownOpen
        {
            get
            {
                return control.IsDropDownOpen;
            }
            set
            {
                control.IsDropDownOpen = value;
            }
        }

        /// <summary>
        /// thickness of border
        /// </summary>
        public Thickness BorderThickness
        {
            get
            {
                return control.BorderThickness;
            }
            set
            {
                // Kept in the dependency property as well as on the inner editor so styles and
                // bindings see the same thickness.
                SetValue(BorderThicknessProperty, value);
                control.BorderThickness = value;
            }
        }

        /// <summary>
        /// brush of border
        /// </summary>
        public Brush BorderBrush
        {
            get
            {
                return control.BorderBrush;
            }
            set
            {
                control.BorderBrush = value;
            }
        }

        /// <summary>
        /// raise the return key event when the control loses the focus
        /// </summary>
        private bool useValueChangedWhenLostFocus = false;
        /// <summary>
        /// raise the return key event when the control loses the focus
        /// </summary>
        public bool UseValueChangedWhenLostFocus
        {
            get
            {
                return useValueChangedWhenLostFocus;
            }
            set
            {
                useValueChangedWhenLostFocus = value;
            }
        }

        /// <summary>
        /// use valuechanging event instead valuechanged, as long as the control has the focus
        /// </summary>
        private bool useValueChangedWhenChanging = false;
        /// <summary>
        /// use valuechanging event instead valuechanged, as long as the control has the focus
        /// </summary>
        public bool UseValueChangedWhenChanging
        {
            get
            {
                return useValueChangedWhenChanging;
            }
            set
            {
                useValueChangedWhenChanging = value;
            }
        }

        /// <summary>
        /// select the content
        /// </summary>
        public void Select()
        {
            control.SelectFirstGroup();
        }

        /// <summary>
        /// event when value was changed
        /// </summary>
        public event DoubleValueChangedEventHandler ValueChanged;

        /// <summary>
        /// event when value is changing
        /// </summary>
        public event DoubleValueChangedEventHandler ValueChanging;

        /// <summary>
        /// event when value was confirmed by the return key
        /// </summary>
        public event DoubleValueChangedEventHandler ValueChangedByReturnKey;

        /// <summary>
        /// event when a key is pressed within the control
        /// </summary>
        /// <param name="sender">the double editbox</param>
        /// <param name="e">the key up event arguments</param>
        void DoubleEditBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Reports the value the inner editor currently holds, not the text typed since the
                // last commit; an emptied box is not reported.
                if (ValueChangedByReturnKey != null && control.Value.HasValue) ValueChangedByReturnKey(this, new DoubleValueChangedEventArgs(Value));
                // Clears the typed text so the next keystroke starts a fresh entry.
                _text = "";
            }
        }

        /// <summary>
        /// preview input is calling when we typed a different character
        /// </summary>
        /// <param name="sender">senders</param>
        /// <param name="e">event args</param>
        private void Control_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                // The characters of this input event are appended to the text typed so far, so
                // typing "1" then "2" reports 1 and then 12.
                _text += e.Text;
                var newvalue = StringToDouble(_text);
                // Parse failures, such as a lone minus sign, are swallowed so typing is never
                // interrupted and no event is raised.
                if (ValueChanging != null) ValueChanging(this, new DoubleValueChangedEventArgs(newvalue));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Gibt das aktuelle Dezimaltrennzeichen zurück
        /// </summary>
        /// <returns>Liefert ein string entspechend der eingestellten decimalpoint</returns>
        public static string GetDecimalPoint()
        {
            // Formats 1.1 with the current culture, giving "1.1" or "1,1"; the second character is
            // the separator.
            string str = 1.1.ToString();


            return str.Substring(1, 1);
        }


        /// <summary>
        /// converts a string to double
        /// </summary>
        /// <param name="value">the value</param>
        /// <returns>returns the converted string</returns>
        public static double StringToDouble(string value)
        {
            // sonderfall NaN
            string str = value;
            // NaN is accepted both as the invariant word and as the current culture's spelling,
            // before separators are rewritten.
            if (str == "NaN" || str == double.NaN.ToString()) return Double.NaN;

            // umwandlung in das passende Dezimaltrennzeichen
            str = str.Replace(",", ".");
            // Both comma and point are accepted as input; "2,5" and "2.5" both parse as 2.5
            // whichever separator the culture uses.
            string decPoint = GetDecimalPoint();
            switch (decPoint)
            {
                case ",":
                    str = str.Replace(".", ",");
                    break;
                case ".":
                    str = str.Replace(",", ".");
                    break;
            }
            // Throws FormatException for text that is not a number and ArgumentNullException for
            // null.
            return Double.Parse(str);
        }

        
        /// <summary>
        /// event when value of the edit box was changed
        /// </summary>
        void control_ValueChanged(object sender, PropertyChangedRoutedEventArgs<double?> e)
        {
            // A null new value, such as an emptied box, is not reported.
            if (ValueChanged != null && e.NewValue.HasValue) ValueChanged(this, new DoubleValueChangedEventArgs((double)(e.NewValue)));
            _text = "";

        }

        /// <summary>
        /// event when value of the edit box is changing
        /// </summary>
        void Control_ValueChanging(object sender, PropertyChangingRoutedEventArgs<double?> e)
        {
        }

        /// <summary>
        /// event when value of the edit box was changed by lost focus
        /// </summary>
        void control_LostFocus(object sender, RoutedEventArgs e)
        {
            // Losing focus raises the same event as the return key, so listeners need not tell the
            // two apart.
            if (useValueChangedWhenLostFocus) if (ValueChangedByReturnKey != null) ValueChangedByReturnKey(this, new DoubleValueChangedEventArgs(Value));
        }

    }
}
