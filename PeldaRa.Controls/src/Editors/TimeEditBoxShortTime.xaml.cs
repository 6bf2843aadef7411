/*
 * Edits a short duration shown in nanoseconds, microseconds or milliseconds, with limits kept in
 * milliseconds. Switching units rescales the number through ChangeUnit so the duration is
 * preserved. ValueInNanoSeconds, ValueInMicroSeconds and ValueInMilliseconds each convert from the
 * current unit on access. Return and a move-button click clamp the value through
 * ValueInMilliseconds and then raise ValueChanged with the number in the current unit.
 * editBox_LostFocus clamps only.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace PeldaRa.Controls.Editors
{
    /// <summary>
    /// Interaction logic for TimeEditBoxShortTime.xaml
    /// </summary>
    public partial class TimeEditBoxShortTime : UserControl
    {
        /// <summary>
        /// Backing field for Unit and the source unit of all three converted views, so it must
        /// match the number held in doubleInput.
        /// </summary>
        TimeUnitShortTime unit = TimeUnitShortTime.millisecond;
        /// <summary>
        /// Limits are in milliseconds even though the units go down to nanoseconds; a maximum of
        /// 0.001 allows at most 1 microsecond, or 1000 nanoseconds.
        /// </summary>
        double maxValue = double.MaxValue;
        double minValue = 0.0;
        bool isSpinnerVisible = false;
        bool useValueChangedWhenLostFocus = false;

        public event TimeUnitShortTimeChangedEventHandler UnitChanged;
        public event PeldaRa.Controls.General.Editors.DoubleValueChangedEventHandler ValueChanged;

        public TimeEditBoxShortTime()
        {
            this.InitializeComponent();
            // Outside the designer, this runs the Unit setter so unitControl shows millisecond.
            // The number is unchanged because the old and new unit are equal.
            if (!DesignerProperties.GetIsInDesignMode(this)) Unit = TimeUnitShortTime.millisecond;
            this.doubleInput.LostFocus += new RoutedEventHandler(doubleInput_LostFocus);

        }



        /// <summary>
        /// Uses factors of 1000 only. For example, 2500 nanosecond to microsecond gives 2.5, and
        /// 0.003 millisecond to nanosecond gives 0.003 * 1000 * 1000 = 3000. An unmatched pair
        /// returns the input unchanged.
        /// </summary>
        public double ChangeUnit(double oldValue, TimeUnitShortTime oldUnit, TimeUnitShortTime newUnit)
        {
            switch (oldUnit)
            {
                case TimeUnitShortTime.nanosecond:
                    switch (newUnit)
                    {
                        case TimeUnitShortTime.nanosecond: return oldValue;
                        case TimeUnitShortTime.microsecond: return oldValue / 1000.0;
                        case TimeUnitShortTime.millisecond: return oldValue / (1000.0 * 1000.0);
                    }
                    break;
                case TimeUnitShortTime.microsecond:
                    switch (newUnit)
                    {
                        case TimeUnitShortTime.nanosecond: return oldValue * 1000.0;
                        case TimeUnitShortTime.microsecond: return oldValue;
                        case TimeUnitShortTime.millisecond: return oldValue / (1000.0);
                    }
                    break;
                case TimeUnitShortTime.millisecond:
                    switch (newUnit)
                    {
                        case TimeUnitShortTime.nanosecond: return oldValue * 1000.0 * 1000.0;
                        case TimeUnitShortTime.microsecond: return oldValue * 1000.0;
                        case TimeUnitShortTime.millisecond: return oldValue;
                    }
                    break;
            }
            return oldValue;
        }

        public TimeUnitShortTime Unit
        {
            get
            {
                return unit;
            }
            set
            {
                TimeUnitShortTime oldUnit = unit;
                unit = value;
                // Converts the displayed number before the unit display changes; 2500 nanosecond
                // becomes 2.5 microsecond.
                this.doubleInput.Value = ChangeUnit((double)this.doubleInput.Value, oldUnit, value);
                this.unitControl.Value = value;

                if (UnitChanged != null) UnitChanged(new TimeUnitShortTimeChangedEventArgs(value));
            }
        }
        /// <summary>
        /// Raw number in the current unit; writing it does not clamp or raise ValueChanged.
        /// </summary>
        public double Value
        {
            get
            {
                return (double)this.doubleInput.Value;
            }
            set
            {
                this.doubleInput.Value = value;
            }

        }

        /// <summary>
        /// With Unit nanosecond and 2500 shown, this reads 2.5. Writing 2.5 while Unit is
        /// millisecond shows 0.0025.
        /// </summary>
        public double ValueInMicroSeconds
        {
            get
            {
                return ChangeUnit((double)this.doubleInput.Value, unit, TimeUnitShortTime.microsecond);
            }
            set
            {
                this.doubleInput.Value = ChangeUnit(value, TimeUnitShortTime.microsecond, unit);
            }
        }

        /// <summary>
        /// With Unit millisecond and 0.003 shown, this reads 3000.
        /// </summary>
        public double ValueInNanoSeconds
        {
            get
            {
                return ChangeUnit((double)this.doubleInput.Value, unit, TimeUnitShortTime.nanosecond);
            }
            set
            {
                this.doubleInput.Value = ChangeUnit(value, TimeUnitShortTime.nanosecond, unit);
            }
        }

        /// <summary>
        /// All clamping goes through this view, so the limits keep their millisecond meaning in
        /// every unit.
        /// </summary>
        public double ValueInMilliseconds
        {
            get
            {
                return ChangeUnit((double)this.doubleInput.Value, unit, TimeUnitShortTime.millisecond);
            }
            set
            {
                this.doubleInput.Value = ChangeUnit(value, TimeUnitShortTime.millisecond, unit);
            }
        }



        /// <summary>
        /// Passes straight through to doubleInput's Format, so it controls how the number is
        /// displayed.
        /// </summary>
        public string Format
        {
            get
            {
                return this.doubleInput.Format;
            }
            set
            {
                this.doubleInput.Format = value;
            }
        }

        public double MaximumValueInMilliseconds
        {
            get
            {
                return maxValue;
            }
            set
            {
                maxValue = value;
            }
        }

        public double MinimumValueInMilliseconds
        {
            get
            {
                return minValue;
            }
            set
            {
                minValue = value;
            }
        }

        public bool IsSpinnerVisible
        {
            get
            {
                return this.isSpinnerVisible;
            }
            set
            {
                this.isSpinnerVisible = value;

                // Hidden keeps the spinner's layout space, unlike Collapsed.
                if (value == true) this.editBox.SpinnerVisibility = System.Windows.Visibility.Visible;
                else this.editBox.SpinnerVisibility = System.Windows.Visibility.Hidden;
            }
        }

        public string GetUnitText()
        {
            return this.unitControl.StringValue;
        }

        public override string ToString()
        {
            // Joins the number in default double formatting, a space and the unit control's text.
            return Value.ToString() + " " + GetUnitText();
        }

        public bool UseValueChangedWhenLostFocus { get => useValueChangedWhenLostFocus; set => useValueChangedWhenLostFocus = value; }

        #region event handler


        private void TextBlockPartGroup_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.editBox.IsDropDownOpen = true;
        }

        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Returns early while listBox is still null, so no unit change happens then.
            if (listBox == null) return;
            Unit = (TimeUnitShortTime)listBox.SelectedValue;
            editBox.IsDropDownOpen = false;

        }

        private void doubleInput_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // The minimum is applied before the maximum. With Unit microsecond and minimum
                // 0.5, a typed 200 is 0.2 ms and becomes 500. When the minimum exceeds the
                // maximum, the maximum is applied last and wins.
                if (this.ValueInMilliseconds < minValue) ValueInMilliseconds = minValue;
                if (this.ValueInMilliseconds > maxValue) ValueInMilliseconds = maxValue;

                // The event carries the clamped number in the displayed unit, not in milliseconds.
                if (ValueChanged != null) ValueChanged(this, new PeldaRa.Controls.General.Editors.DoubleValueChangedEventArgs(this.Value));
            }

        }

        private void moveButtons_OnMoveButtonClick(object sender, RoutedEventArgs e)
        {
            // A move-button click commits like Return does: it clamps first, then raises
            // ValueChanged.
            if (this.ValueInMilliseconds < minValue) ValueInMilliseconds = minValue;
            if (this.ValueInMilliseconds > maxValue) ValueInMilliseconds = maxValue;

            if (this.ValueChanged != null) ValueChanged(this, new PeldaRa.Controls.General.Editors.DoubleValueChangedEventArgs(this.Value));

        }



        #endregion

        private void editBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Focus loss clamps the shown value but raises no ValueChanged.
            if (this.ValueInMilliseconds < minValue) ValueInMilliseconds = minValue;
            if (this.ValueInMilliseconds > maxValue) ValueInMilliseconds = maxValue;
        }

        private void doubleInput_LostFocus(object sender, RoutedEventArgs e)
        {

        }


    }
}
