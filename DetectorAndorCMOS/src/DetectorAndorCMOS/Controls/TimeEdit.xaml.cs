/*
 * Wraps a numeric edit field that shows a time in a selectable unit while keeping its limits in
 * picoseconds. Changing the unit rescales the shown value and the limits, then raises UnitChanged;
 * the ValueIn properties read or write the same field converted to a fixed unit. Every conversion
 * goes through ChangeUnit. Pressing Return or leaving the field clamps the value to the picosecond
 * limits, and only Return raises ValueChanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DetectorAndorCMOS.Controls
{
    public class TimeUnitChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The unit that was just set.
        /// </summary>
        public TimeUnit Unit;
        public TimeUnitChangedEventArgs(TimeUnit unit) : base()
        {
            Unit = unit;
        }
    }

    /// <summary>
    /// Interaction logic for TimeEdit.xaml
    /// </summary>
    public partial class TimeEdit : UserControl
    {
        public event TimeUnitTimeChangedEventHandler UnitChanged;
        public event DoubleValueChangedEventHandler ValueChanged;

        /// <summary>
        /// Unit in which ctrlEdit shows its number; millisecond until changed.
        /// </summary>
        private TimeUnit unit = TimeUnit.millisecond;
       
        /// <summary>
        /// Limits are kept in picoseconds so they stay fixed when the display unit changes; the
        /// defaults allow any value from zero upward.
        /// </summary>
        private double maxValue = double.MaxValue;
        private double minValue = 0;

        public TimeEdit()
        {
            InitializeComponent();
        }

        public TimeUnit Unit
        {
            get { return unit; }
            set
            {
                // The old unit is kept so the number already in the field can be rescaled: 5 ms
                // switched to microseconds becomes 5000.
                TimeUnit oldUnit = unit;
                unit = value;
                ctrlEdit.Value = ChangeUnit((double)ctrlEdit.Value, oldUnit, value);

                // The edit's own limits must be rescaled as well, or they would still be expressed
                // in the old unit.
                UpdateMinMax();

                if (UnitChanged != null)
                    UnitChanged(new TimeUnitChangedEventArgs(value));
            }
        }

        public double Value
        {
            get { return (double)ctrlEdit.Value; }
            set { ctrlEdit.Value = value; }
        }

        /// <summary>
        /// The getter converts out of the display unit and the setter into it: with the unit in
        /// nanoseconds, setting 2500 ps shows 2.5.
        /// </summary>
        public double ValueInPicoSeconds
        {
            get { return ChangeUnit((double)ctrlEdit.Value, unit, TimeUnit.picosecond); }
            set { ctrlEdit.Value = ChangeUnit(value, TimeUnit.picosecond, unit); }
        }

        public double ValueInNanoSeconds
        {
            get { return ChangeUnit((double)ctrlEdit.Value, unit, TimeUnit.nanosecond); }
            set { ctrlEdit.Value = ChangeUnit(value, TimeUnit.nanosecond, unit); }
        }

        public double ValueInMicroSeconds
        {
            get { return ChangeUnit((double)ctrlEdit.Value, unit, TimeUnit.microsecond); }
            set { ctrlEdit.Value = ChangeUnit(value, TimeUnit.microsecond, unit); }
        }

        public double ValueInMilliSeconds
        {
            get { return ChangeUnit((double)ctrlEdit.Value, unit, TimeUnit.millisecond); }
            set { ctrlEdit.Value = ChangeUnit(value, TimeUnit.millisecond, unit); }
        }

        public double ValueInSeconds
        {
            get { return ChangeUnit((double)ctrlEdit.Value, unit, TimeUnit.second); }
            set { ctrlEdit.Value = ChangeUnit(value, TimeUnit.second, unit); }
        }

        public string Format
        {
            get { return ctrlEdit.Format; }
            set { ctrlEdit.Format = value; }
        }

        public double MaximumValueInPicoseconds
        {
            get { return maxValue; }
            set
            {
                maxValue = value;
                UpdateMinMax();
            }
        }

        public double MinimumValueInPicoseconds
        {
            get { return minValue; }
            set
            {
                minValue = value;
                UpdateMinMax();
            }
        }

        /// <summary>
        /// Only divides, since the limits always start in picoseconds, so even the default
        /// double.MaxValue cannot overflow here.
        /// </summary>
        private void UpdateMinMax()
        {
            ctrlEdit.Minimum = ChangeUnit(minValue, TimeUnit.picosecond, unit);
            ctrlEdit.Maximum = ChangeUnit(maxValue, TimeUnit.picosecond, unit);
        }

        /// <summary>
        /// Scales by powers of 1000 between adjacent units: 2.5 ms to picoseconds is 2.5 * 1e9 =
        /// 2.5e9. A unit not listed falls through and the value is returned unchanged.
        /// </summary>
        public double ChangeUnit(double oldValue, TimeUnit oldUnit, TimeUnit newUnit)
        {
            switch (oldUnit)
            {
                case TimeUnit.picosecond: switch (newUnit)
                    {
                        case TimeUnit.picosecond: return oldValue;
                        case TimeUnit.nanosecond: return oldValue / 1e3;
                        case TimeUnit.microsecond: return oldValue / 1e6;
                        case TimeUnit.millisecond: return oldValue / 1e9;
                        case TimeUnit.second: return oldValue / 1e12;
                    }
                    break;

                case TimeUnit.nanosecond: switch (newUnit)
                    {
                        case TimeUnit.picosecond: return oldValue * 1e3;
                        case TimeUnit.nanosecond: return oldValue;
                        case TimeUnit.microsecond: return oldValue / 1e3;
                        case TimeUnit.millisecond: return oldValue / 1e6;
                        case TimeUnit.second: return oldValue / 1e9;
                    }
                    break;

                case TimeUnit.microsecond: switch (newUnit)
                    {
                        case TimeUnit.picosecond: return oldValue * 1e6;
                        case TimeUnit.nanosecond: return oldValue * 1e3;
                        case TimeUnit.microsecond: return oldValue;
                        case TimeUnit.millisecond: return oldValue / 1e3;
                        case TimeUnit.second: return oldValue / 1e6;
                    }
                    break;
                case TimeUnit.millisecond: switch (newUnit)
                    {
                        case TimeUnit.picosecond: return oldValue * 1e9;
                        case TimeUnit.nanosecond: return oldValue * 1e6;
                        case TimeUnit.microsecond: return oldValue * 1e3;
                        case TimeUnit.millisecond: return oldValue;
                        case TimeUnit.second: return oldValue / 1e3;
                    }
                    break;
                case TimeUnit.second: switch (newUnit)
                    {
                        case TimeUnit.picosecond: return oldValue * 1e12;
                        case TimeUnit.nanosecond: return oldValue * 1e9;
                        case TimeUnit.microsecond: return oldValue * 1e6;
                        case TimeUnit.millisecond: return oldValue * 1e3;
                        case TimeUnit.second: return oldValue;
                    }
                    break;
            }
            return oldValue;
        }

        private void ctrlEdit_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // The value before clamping, in the display unit, is passed along as the old
                // value.
                double oldValue = Value;
                // Clamping compares in picoseconds against the stored limits: with a maximum of
                // 1e12 ps and the unit in seconds, an entry of 3 becomes 1.
                if (ValueInPicoSeconds < minValue)
                    ValueInPicoSeconds = minValue;
                if (ValueInPicoSeconds > maxValue)
                    ValueInPicoSeconds = maxValue;

                if (ValueChanged != null)
                    ValueChanged(this, new DoubleValueChangedEventArgs(Value, oldValue));
            }
        }

        /// <summary>
        /// Leaving the field clamps the same way as Return but raises no ValueChanged.
        /// </summary>
        private void ctrlEdit_LostFocus(object sender, RoutedEventArgs e)
        {
            if (ValueInPicoSeconds < minValue)
                ValueInPicoSeconds = minValue;
            if (ValueInPicoSeconds > maxValue)
                ValueInPicoSeconds = maxValue;
        }
    }
}
