// Stand-in for the Actipro typed edit boxes: a TextBox that holds a typed Value, commits typed text on Return or lost focus and steps with the arrow keys.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ActiproSoftware.Windows.Controls.Editors
{
    public abstract class ValueEditBox<T> : TextBox where T : struct, IFormattable
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(T?), typeof(ValueEditBox<T>),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((ValueEditBox<T>)d).OnValueChanged((T?)e.OldValue, (T?)e.NewValue)));

        public T? Value
        {
            get { return (T?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public T? Minimum { get; set; }
        public T? Maximum { get; set; }
        public T StepValue { get; set; }
        /// <summary>
        /// These three properties are only stored. No spinner or drop-down is ever shown, unlike
        /// the Actipro edit boxes, which show them according to these values.
        /// </summary>
        public Visibility SpinnerVisibility { get; set; }
        public Visibility DropDownButtonVisibility { get; set; }
        public bool IsDropDownOpen { get; set; }

        string format;
        public string Format
        {
            get { return format; }
            set { format = value; Text = FormatValue(Value); }
        }

        /// <summary>The typed text as a value (boxed T), or null while it does not parse.</summary>
        public object DisplayValue
        {
            get { T value; return TryParse(Text, out value) ? (object)value : null; }
        }

        public event EventHandler<PropertyChangedRoutedEventArgs<T?>> ValueChanged;
        public event EventHandler<PropertyChangingRoutedEventArgs<T?>> ValueChanging;

        /// <summary>
        /// Selects the whole text, whereas the Actipro box selects only its first part group.
        /// </summary>
        public void SelectFirstGroup()
        {
            Focus();
            SelectAll();
        }

        protected abstract bool TryParse(string text, out T value);
        protected virtual T Step(T value, int direction) { return value; }
        protected virtual string FormatValue(T? value)
        {
            return value.HasValue ? value.Value.ToString(format, CultureInfo.CurrentCulture) : "";
        }

        /// <summary>Up/Down step the value here, before the TextBox's own line commands take them.</summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if ((e.Key == Key.Up || e.Key == Key.Down) && Value.HasValue)
            {
                Change(Step(Value.Value, e.Key == Key.Up ? 1 : -1));
                e.Handled = true;
            }
            base.OnPreviewKeyDown(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                Commit();
            base.OnKeyDown(e);
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            Commit();
            base.OnLostFocus(e);
        }

        /// <summary>Takes the typed text as the new value; text that was not edited keeps the value's full precision.</summary>
        void Commit()
        {
            T value;
            if (Text == FormatValue(Value))
                return;
            if (TryParse(Text, out value))
                Change(value);
            else
                Text = FormatValue(Value);
        }

        void Change(T value)
        {
            if (Minimum.HasValue && Comparer<T>.Default.Compare(value, Minimum.Value) < 0) value = Minimum.Value;
            if (Maximum.HasValue && Comparer<T>.Default.Compare(value, Maximum.Value) > 0) value = Maximum.Value;
            ValueChanging?.Invoke(this, new PropertyChangingRoutedEventArgs<T?>(null, this, Value, value));
            Value = value;
            Text = FormatValue(Value);
        }

        void OnValueChanged(T? oldValue, T? newValue)
        {
            Text = FormatValue(newValue);
            ValueChanged?.Invoke(this, new PropertyChangedRoutedEventArgs<T?>(null, this, oldValue, newValue));
        }
    }

    public class DoubleEditBox : ValueEditBox<double>
    {
        protected override bool TryParse(string text, out double value) { return double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value); }
        protected override double Step(double value, int direction) { return value + direction * StepValue; }
    }

    public class Int32EditBox : ValueEditBox<int>
    {
        protected override bool TryParse(string text, out int value) { return int.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out value); }
        protected override int Step(int value, int direction) { return value + direction * StepValue; }
    }
}
