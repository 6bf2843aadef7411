using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using ActiproSoftware.Windows.Controls.Editors;
using ActiproSoftware.Windows.Controls.Editors.Parts;



namespace PeldaRa.Controls.Editors
{
    /// <summary>
    /// Interaction logic for PositionEditBox.xaml
    /// </summary>
    public partial class PositionEditBox : UserControl
    {
        /// <summary>
        /// Backing field for Unit and the source unit of every conversion, so it must always
        /// describe the number held in doubleInput.
        /// </summary>
        PositionUnit unit = PositionUnit.micrometer;
        /// <summary>
        /// Step sizes for the step buttons, applied in whatever unit is current: with Unit in
        /// millimeters, Step2 moves by 1 mm; in micrometers, by 1 µm.
        /// </summary>
        public double Step1 { get; set; } = 0.1;
        public double Step2 { get; set; } = 1.0;
        public double Step3 { get; set; } = 10.0;

        bool isPopupButtonVisible = true;
        bool isSpinnerVisible = false;
        /// <summary>
        /// Set by any key other than Return and cleared by Move, so it is true while typed input
        /// has not yet been published.
        /// </summary>
        bool hasFocus = false;
        /// <summary>
        /// Set after a step button has already raised ValueChanged. The next focus loss or
        /// move-button click sees it, skips its own Move once and clears it.
        /// </summary>
        bool noSecondMove = false;
 
        public event PositionUnitChangedEventHandler UnitChanged;
        public event PeldaRa.Controls.General.Editors.DoubleValueChangedEventHandler ValueChanged;

        public PositionEditBox()
        {
            this.InitializeComponent();

            // In the designer the constructor stops here, so it neither sets the unit display nor
            // handles focus loss.
            if (DesignerProperties.GetIsInDesignMode(this)) return;

            // Goes through the Unit setter so that unitControl shows the unit. The number is
            // unchanged because the old and new unit are both micrometer, and no UnitChanged
            // handler can be attached yet.
            Unit = PositionUnit.micrometer;
            Step1 = 0.1;
            Step2 = 1.0;
            Step3 = 10.0;

            this.LostFocus += new RoutedEventHandler( PositionEditBox_LostFocus );
        }


        /// <summary>
        /// Shared commit step: it publishes the current number in the current unit and clears the
        /// pending-input flag.
        /// </summary>
        private void Move()
        {
            if (this.ValueChanged != null) ValueChanged(this, new PeldaRa.Controls.General.Editors.DoubleValueChangedEventArgs(this.Value));
            hasFocus = false;
        }

        /// <summary>
        /// Converts by fixed powers of ten. For example, 2500 micrometer to millimeter gives 2500 /
        /// 1000 = 2.5, and 0.25 centimeter to micrometer gives 2500. A unit pair that no case
        /// matches falls through and returns the input unchanged.
        /// </summary>
        public double ChangeUnit(double oldValue, PositionUnit oldUnit, PositionUnit newUnit)
        {
            switch (oldUnit)
            {
                case PositionUnit.micrometer:
                    switch (newUnit)
                    {
                        case PositionUnit.micrometer: return oldValue;
                        case PositionUnit.millimeter: return oldValue / 1000.0;
                        case PositionUnit.centimeter: return oldValue / (10000.0);
                    }
                    break;
                case PositionUnit.millimeter:
                    switch (newUnit)
                    {
                        case PositionUnit.micrometer: return oldValue * 1000.0;
                        case PositionUnit.millimeter: return oldValue;
                        case PositionUnit.centimeter: return oldValue / 10.0;
                    }
                    break;
                case PositionUnit.centimeter:
                    switch (newUnit)
                    {
                        case PositionUnit.micrometer: return oldValue * 10000.0;
                        case PositionUnit.millimeter: return oldValue * 10.0;
                        case PositionUnit.centimeter: return oldValue;
                    }
                    break;
            }
            return oldValue;
        }

        public PositionUnit Unit
        {
            get
            {
                return unit;
            }
            set
            {
                // The old unit is saved before the field is overwritten because the conversion
                // needs both units; 2500 shown in micrometer becomes 2.5 after switching to
                // millimeter.
                PositionUnit oldUnit = unit;
                unit = value;
                this.doubleInput.Value = ChangeUnit( (double)this.doubleInput.Value, oldUnit, value);
                this.unitControl.Value = value;

                if( UnitChanged != null ) UnitChanged(new PositionUnitChangedEventArgs(value));
            }
        }
        /// <summary>
        /// Raw number in the current unit, with no conversion; setting it does not raise
        /// ValueChanged.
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
        /// With Unit centimeter and 1.5 shown, the getter returns 15. Setting 15 while Unit is
        /// micrometer shows 15000.
        /// </summary>
        public double PositionInMillimeter
        {
            get
            {
                return ChangeUnit((double)this.doubleInput.Value, unit, PositionUnit.millimeter);
            }
            set
            {
                this.doubleInput.Value = ChangeUnit(value, PositionUnit.millimeter, unit);
            }
        }

        /// <summary>
        /// True shows the move buttons and hides the spinner; false does the reverse by also
        /// setting IsSpinnerVisible. A later direct write to IsSpinnerVisible can override the
        /// spinner part.
        /// </summary>
        public bool IsPopupButtonVisible
        {
            get
            {
                return this.isPopupButtonVisible;
            }
            set
            {
                this.isPopupButtonVisible = value;

                if( value == true )
                {
                    this.IsSpinnerVisible = false;
                    this.moveButtons.Visibility = System.Windows.Visibility.Visible;
                }

                else
                {
                    this.IsSpinnerVisible = true;
                    this.moveButtons.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }

        public bool AreMoveButtonsEnabled
        {
            get
            {
                return this.moveButtons.IsEnabled;
            }
            set
            {
                // The getter reads moveButtons.IsEnabled, while the setter goes through its
                // SetEnabled method.
                this.moveButtons.SetEnabled(value);
            }
        }

        public bool IsPopupMoveButtonsOpen
        {
            get
            {
                return this.moveButtons.IsPopupOpen;
            }
            set
            {
                this.moveButtons.IsPopupOpen = value;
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

                if (value == true) this.editBox.SpinnerVisibility = System.Windows.Visibility.Visible;
                else this.editBox.SpinnerVisibility = System.Windows.Visibility.Hidden;
            }
        }

        public bool HasFocus
        {
            get
            {
                return hasFocus;
            }
            set
            {
                hasFocus = value;
            }
        }


        #region event handler


        private void TextBlockPartGroup_MouseUp(object sender, MouseButtonEventArgs e)
        {
           this.editBox.IsDropDownOpen = true;
        }

        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The Unit setter rescales the number into the chosen unit before the drop-down
            // closes.
            Unit = (PositionUnit)listBox.SelectedValue;
            editBox.IsDropDownOpen = false;
        }

        private void doubleInput_KeyUp(object sender, KeyEventArgs e)
        {
            // Return publishes typed input at once; any other key only marks the input as pending.
            if (e.Key == Key.Return)
            {
                Move();
            }
            else
            {
                hasFocus = true;
            }
        }

        private void PositionEditBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Focus loss publishes the value unless a step button just did so, in which case the
            // flag is consumed instead.
            if (!noSecondMove) Move();
            noSecondMove = false;
        }

        private void moveButtons_OnMoveButtonClick(object sender, RoutedEventArgs e)
        {
            // Uses the same one-shot suppression as focus loss, so a step click followed by this
            // click yields a single event.
            if (!noSecondMove) Move();
            noSecondMove = false;
        }

        private void moveButtons_OnChangeValueButtonClick(object sender, RoutedEventArgs e)
        {
          // The Tag picks the step: "-1" to "-3" subtract Step1 to Step3, and "+1" to "+3" add
          // them. With default steps, 5.0 and "+2" become 6.0. A sender that is not a Control
          // returns with no change; an unmatched Tag leaves the number alone but still reaches
          // Move.
          Control control = sender as Control;
          if (control == null) return;

          switch ((string)control.Tag)
          {
            case "-1":
              this.Value -= this.Step1;
              break;

            case "-2":
              this.Value -= this.Step2;
              break;

            case "-3":
              this.Value -= this.Step3;
              break;

            case "+1":
              this.Value += this.Step1;
              break;

            case "+2":
              this.Value += this.Step2;
              break;

            case "+3":
              this.Value += this.Step3;
              break;
          }

          Move();

          // Set after Move so that the following focus loss or move-button click does not publish
          // the same value again.
          noSecondMove = true;
        }


        #endregion

  }
}
