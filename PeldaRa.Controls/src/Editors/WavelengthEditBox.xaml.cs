/*
 * Edits a wavelength as a number in a user-selectable unit, with a unit drop-down, an optional
 * spinner and step buttons. The displayed number is in the current unit. Wavelength converts it to
 * and from nanometres through Conversion.ChangeUnit, with Laserwave as the reference. Changing
 * Unit converts the shown number so the quantity is kept. Committed changes from Return, the step
 * buttons or the move button raise ValueChanged in nanometres, while other key releases raise
 * ValueChanging with the number being typed.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using PeldaRa.Controls.General;
using PeldaRa.Controls.General.Editors;
using PeldaRa.Library.Math;

namespace PeldaRa.Controls.Editors
{
    /// <summary>
    /// Interaktionslogik für WavelengthEditBox.xaml
    /// </summary>
    public partial class WavelengthEditBox: System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Backing field for Unit; the setter uses its previous value as the conversion source.
        /// </summary>
        private Unit unit = Unit.Nanometer;
        private bool isPopupButtonVisible = true;
        private bool isSpinnerVisible = false;
        private bool isUnitSelectionEnabled = true;

        /// <summary>
        /// Set after a step button has raised ValueChanged, so a move-button click that follows
        /// does not raise it again; that next move-button click clears it either way.
        /// </summary>
        private bool noSecondMove = false;

        public WavelengthEditBox()
        {
            InitializeComponent();

            // In the designer the defaults below are skipped, leaving Laserwave and the steps at
            // 0.
            if (DesignerProperties.GetIsInDesignMode(this)) return;

            // The field already holds Nanometer, so this converts nm to nm and mainly syncs
            // unitControl and raises UnitChanged; Laserwave is still 0 at this point.
            Unit = Unit.Nanometer;
            // Reference for every Conversion.ChangeUnit call; changing it later does not reconvert
            // the shown number.
            Laserwave = 532;

            Step1 = 0.1;
            Step2 = 1;
            Step3 = 10;
        }

        private void Move()
        {
            // Passes Wavelength, i.e. nanometres, not the number in the current unit.
            if (ValueChanged != null) ValueChanged(this, new DoubleValueChangedEventArgs(Wavelength));
        }
        #region Propertys

        public Unit Unit
        {
            get { return unit; }
            set
            {
                Unit old = unit;
                unit = value;
                // Requires doubleInput to hold a value, since reading Value of an empty nullable
                // throws InvalidOperationException. The number changes from the old unit to the
                // new one while the quantity stays the same.
                doubleInput.Value = Conversion.ChangeUnit(doubleInput.Value.Value, old, value, Laserwave);
                unitControl.Value = value;

                if (UnitChanged != null) UnitChanged(new UnitChangedEventArgs(value));
            }
        }

        public double Laserwave { get; set; }

        public double Value
        {
            // Number in the current unit; it throws the same way when the input is empty.
            get { return doubleInput.Value.Value; }
            set { doubleInput.Value = value; }
        }

        /// <summary>
        /// Returns the wavelength in nanometers (nm).
        /// </summary>
        public double Wavelength
        {
            get { return Conversion.ChangeUnit(doubleInput.Value.Value, unit, Unit.Nanometer, Laserwave); }
            set { doubleInput.Value = Conversion.ChangeUnit(value, Unit.Nanometer, unit, Laserwave); }
        }

        public double Step1 { get; set; }
        public double Step2 { get; set; }
        public double Step3 { get; set; }

        /// <summary>
        /// Popup buttons and spinner are mutually exclusive: showing one hides the other.
        /// </summary>
        public bool IsPopupButtonVisible
        {
            get { return isPopupButtonVisible; }
            set
            {
                isPopupButtonVisible = value;

                if (value)
                {
                    IsSpinnerVisible = false;
                    moveButtons.Visibility = Visibility.Visible;
                }
                else
                {
                    IsSpinnerVisible = true;
                    moveButtons.Visibility = Visibility.Collapsed;
                }
            }
        }
        public bool IsSpinnerVisible
        {
            get { return isSpinnerVisible; }
            set
            {
                isSpinnerVisible = value;

                if (value) editBox.SpinnerVisibility= Visibility.Visible;
                else editBox.SpinnerVisibility = Visibility.Collapsed;
            }
        }
        public bool IsUnitSelectionEnabled
        {
            get { return isUnitSelectionEnabled; }
            // Only checked when the unit text is clicked; a listBox selection still changes Unit.
            set { isUnitSelectionEnabled = value; }

        }

        public string GetUnitText()
        {
            return unitControl.StringValue;
        }
        #endregion

        #region Overrides
        public override string ToString()
        {
            // Value in the current unit followed by unitControl's text, so equal wavelengths in
            // different units print differently.
            return Value.ToString() + " " + GetUnitText();
        }

        public string ToString(string format)
        {
            return Value.ToString(format) + " " + GetUnitText();
        }
        #endregion

        #region Events
        public event UnitChangedEventHandler UnitChanged;
        public event DoubleValueChangedEventHandler ValueChanged;
        public event DoubleValueChangedEventHandler ValueChanging;
        #endregion

        #region EventHandlers

        private void TextBlockPartGroup_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (isUnitSelectionEnabled) editBox.IsDropDownOpen = true;
        }

        private void listBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            Unit = (Unit)listBox.SelectedValue;
            editBox.IsDropDownOpen = false;
        }
        #endregion

        private void doubleInput_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Move();
            }
            else
            {
                if (ValueChanging != null)
                {
                    // DisplayValue is the uncommitted typed number, in the current unit rather
                    // than nanometres; when it yields null, no event is raised.
                    double? val = (double?)doubleInput.DisplayValue;
                    if (val != null)
                    {
                        ValueChanging(this, new DoubleValueChangedEventArgs(val.Value));
                    }
                }
            }
        }

        private void moveButtons_OnMoveButtonClick(object sender, RoutedEventArgs e)
        {
            if (!noSecondMove) Move();

            noSecondMove = false;
        }

        private void moveButtons_OnChangeValueButtonClick(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Control ctrl = sender as System.Windows.Controls.Control;
            if (ctrl == null) return;

            // The sign and digit of the Tag choose the direction and the step size, and steps are
            // in the current unit. For example, 532 with "+2" and Step2 = 1 gives 533. An unknown
            // tag leaves Value unchanged but still raises ValueChanged.
            switch ((string)ctrl.Tag)
            {
                case "-1":
                    Value -= Step1;
                    break;
                case "-2":
                    Value -= Step2;
                    break;
                case "-3":
                    Value -= Step3;
                    break;
                case "+1":
                    Value += Step1;
                    break;
                case "+2":
                    Value += Step2;
                    break;
                case "+3":
                    Value += Step3;
                    break;
            }

            Move();
            // Set after Move so that a following move-button click does not repeat the event.
            noSecondMove = true;
        }
    }
}
