/*
 * Edits a duration shown in a selectable unit from microsecond to hour, while the limits are kept
 * in milliseconds. Switching units rescales the number through ChangeUnit so the duration itself
 * is unchanged. ValueInMilliseconds converts on each access, and all clamping goes through it.
 * Return in the input and a move-button click clamp the value, then raise ValueChanged with the
 * number in the current unit. editBox_LostFocus clamps without raising the event. The default
 * limits are 0 to double.MaxValue milliseconds, so negative input is raised to 0.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using ActiproSoftware.Windows.Controls.Editors;
using ActiproSoftware.Windows.Controls.Editors.Parts;


namespace PeldaRa.Controls.Editors
{
    /// <summary>
    /// Interaction logic for TimeEditBox.xaml
    /// </summary>
    public partial class TimeEditBox : UserControl
    {
        /// <summary>
        /// Backing field for Unit and the source unit of every conversion, so it must stay in step
        /// with the number in doubleInput.
        /// </summary>
        TimeUnit unit = TimeUnit.millisecond;
        /// <summary>
        /// Both limits are in milliseconds whatever unit is displayed, and neither is checked when
        /// set. They take effect only at the next clamp.
        /// </summary>
        double maxValue = double.MaxValue;
        double minValue = 0.0;
        bool isSpinnerVisible = false;
        bool useValueChangedWhenLostFocus = false;

        public event TimeUnitChangedEventHandler UnitChanged;
        public event PeldaRa.Controls.General.Editors.DoubleValueChangedEventHandler ValueChanged;

        public TimeEditBox()
        {
            this.InitializeComponent();

            // Outside the designer, the Unit setter runs once so that unitControl shows
            // millisecond. The number stays the same because the old and new unit match.
            if (!DesignerProperties.GetIsInDesignMode(this)) Unit = TimeUnit.millisecond;
            this.doubleInput.LostFocus += new RoutedEventHandler(doubleInput_LostFocus);

        }



        /// <summary>
        /// Scales by fixed factors of 1000 and 60. For example, 90 second to minute gives 90 / 60 =
        /// 1.5, and 2 hour to millisecond gives 2 * 60 * 60 * 1000 = 7200000. A unit pair that no
        /// case matches returns the input unchanged.
        /// </summary>
        public double ChangeUnit(double oldValue, TimeUnit oldUnit, TimeUnit newUnit)
        {
            switch (oldUnit)
            {
                case TimeUnit.microsecond:
                    switch (newUnit)
                    {
                        case TimeUnit.microsecond: return oldValue;
                        case TimeUnit.millisecond: return oldValue / 1000.0;
                        case TimeUnit.second: return oldValue / (1000.0 * 1000.0);
                        case TimeUnit.minute: return oldValue / (1000.0 * 1000.0 * 60.0);
                        case TimeUnit.hour: return oldValue / (1000.0 * 1000.0 * 60.0 * 60.0);
                    }
                    break;
                case TimeUnit.millisecond:
                    switch (newUnit)
                    {
                        case TimeUnit.microsecond: return oldValue * 1000.0;
                        case TimeUnit.millisecond: return oldValue;
                        case TimeUnit.second: return oldValue / (1000.0);
                        case TimeUnit.minute: return oldValue / (1000.0 * 60.0);
                        case TimeUnit.hour: return oldValue / (1000.0 * 60.0 * 60.0);
                    }
                    break;
                case TimeUnit.second:
                    switch (newUnit)
                    {
                        case TimeUnit.microsecond: return oldValue * 1000.0 * 1000.0;
                        case TimeUnit.millisecond: return oldValue * 1000.0;
                        case TimeUnit.second: return oldValue;
                        case TimeUnit.minute: return oldValue / 60.0;
                        case TimeUnit.hour: return oldValue / (60.0 * 60.0);
                    }
                    break;
                case TimeUnit.minute:
                    switch (newUnit)
                    {
                        case TimeUnit.microsecond: return oldValue * 60.0 * 1000.0 * 1000.0;
                        case TimeUnit.millisecond: return oldValue * 60.0 * 1000.0;
                        case TimeUnit.second: return oldValue * 60.0;
                        case TimeUnit.minute: return oldValue;
                        case TimeUnit.hour: return oldValue / (60.0);
                    }
                    break;
                case TimeUnit.hour:
                    switch (newUnit)
                    {
                        case TimeUnit.microsecond: return oldValue * 60.0 * 60.0 * 1000.0 * 1000.0;
                        case TimeUnit.millisecond: return oldValue * 60.0 * 60.0 * 1000.0;
                        case TimeUnit.second: return oldValue * 60.0 * 60.0;
                        case TimeUnit.minute: return oldValue * 60.0;
                        case TimeUnit.hour: return oldValue;
                    }
                    break;
            }
            return oldValue;
        }

        public TimeUnit Unit
        {
            get
            {
                return unit;
            }
            set
            {
                TimeUnit oldUnit = unit;
                unit = value;
                // Rescales the shown number into the new unit before the unit display changes;
                // 1500 millisecond becomes 1.5 second.
                this.doubleInput.Value = ChangeUnit((double)this.doubleInput.Value, oldUnit, value);
                this.unitControl.Value = value;

                // Raised on every assignment, even when the unit does not change.
                if (UnitChanged != null) UnitChanged(new TimeUnitChangedEventArgs(value));
            }
        }
        /// <summary>
        /// Raw number in the current unit; setting it neither clamps nor raises ValueChanged.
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
        /// With Unit second, reading while 0.2 is shown gives 200, and writing 500 shows 0.5.
        /// </summary>
        public double ValueInMilliseconds
        {
            get
            {
                return ChangeUnit((double)this.doubleInput.Value, unit, TimeUnit.millisecond);
            }
            set
            {
                this.doubleInput.Value = ChangeUnit(value, TimeUnit.millisecond, unit);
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

        /// <summary>
        /// Shows or hides editBox's spinner; Hidden keeps its layout space.
        /// </summary>
        public bool IsSpinnerVisible
        {
            get
            {
                return this.isSpinnerVisible;
            }
            set
            {
                this.isSpinnerVisible = value;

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
            // Returns early while listBox is still null, leaving the unit and the drop-down
            // untouched.
            if (listBox == null) return;
            Unit = (TimeUnit)listBox.SelectedValue;
            editBox.IsDropDownOpen = false;

        }

        private void doubleInput_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Clamps to the minimum first, then the maximum, both in milliseconds. With Unit
                // second and minimum 500, a typed 0.2 is 200 ms and becomes 0.5. If the minimum
                // exceeds the maximum, the maximum wins because it is applied last.
                if (this.ValueInMilliseconds < minValue) ValueInMilliseconds = minValue;
                if (this.ValueInMilliseconds > maxValue) ValueInMilliseconds = maxValue;

                // Listeners receive the clamped number in the current unit, not in milliseconds.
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

        /// <summary>
        /// Focus loss only clamps. Listeners learn of the clamped value at the next Return or
        /// move-button click.
        /// </summary>
        private void editBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (this.ValueInMilliseconds < minValue) ValueInMilliseconds = minValue;
            if (this.ValueInMilliseconds > maxValue) ValueInMilliseconds = maxValue;
        }

        private void doubleInput_LostFocus(object sender, RoutedEventArgs e)
        {

        }
    }
}
