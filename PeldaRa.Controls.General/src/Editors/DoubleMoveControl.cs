/*
 * Edits a double through an inner edit box and a panel of step buttons, and reports to listeners
 * through two kinds of events. Value, limits and unit text are read and written directly on the
 * inner box, while the three step sizes are kept here. Typed input arrives through the inner box's
 * changing event and is held in valueChanging, and later key-ups raise ValueIsChanging with that
 * held value. A permitted Return, the move button or any step button ends in Move, which clears
 * the held value and raises ValueChanged with the box's current value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PeldaRa.Controls.General.Editors
{
    ///<summary>
    ///control to edit double as edit box
    ///left and right buttons for change
    ///</summary>
    public partial class DoubleMoveControl
    {
        /// <summary>
        /// the return key applies the value
        /// </summary>
        private bool canUseReturnKey = true;

        /// <summary>
        /// Holds the last setting of IsPopupButtonVisible, whose setter also shows or collapses the
        /// button panel.
        /// </summary>
        private bool isPopupButtonVisible = true;

        /// <summary>
        /// use when value changed
        /// </summary>
        private double? valueChanging = null;

        /// <summary>
        /// The default steps give moves of 0.1, 1 and 10, and callers may overwrite them after
        /// construction. Subscribing to the inner box's changing event here lets typed values reach
        /// valueChanging before the matching key-up.
        /// </summary>
        public DoubleMoveControl()
        {
            InitializeComponent();

            Step1 = 0.1;
            Step2 = 1;
            Step3 = 10;

            this.PreviewKeyUp += DoubleMoveControl_PreviewKeyUp;

            doubleInput.ValueChanging += DoubleInput_ValueChanging;
        }

        /// <summary>
        /// Clearing valueChanging first means later key-ups raise no ValueIsChanging until new text
        /// is typed.
        /// </summary>
        private void Move()
        {
            valueChanging = null;
            // Buttons are disabled while listeners run, so a second click cannot re-enter during
            // handling. An emptied box is not reported.
            moveButtons.stackButtons.IsEnabled = false;
            if (ValueChanged != null && doubleInput.control.Value.HasValue) ValueChanged(this, new DoubleValueChangedEventArgs(Value));
            moveButtons.stackButtons.IsEnabled = true;
        }

        public double Value
        {
            get
            {
                return doubleInput.Value;
            }
            set
            {
                doubleInput.Value = value;
            }
        }

        public string UnitText
        {
            get { return doubleInput.text.Text; }
            set { doubleInput.text.Text = value; }
        }

        public double Step1
        {
            get;
            set;
        }

        public double Step2
        {
            get;
            set;
        }

        public double Step3
        {
            get;
            set;
        }


        /// <summary>
        /// Reads Double.MinValue when the inner box has no minimum set, because that is what the
        /// inner box's Minimum returns for an unset limit.
        /// </summary>
        public double MinValue
        {
            get
            {
                return doubleInput.Minimum;
            }
            set
            {
                doubleInput.Minimum = value;
            }
        }

        public double MaxValue
        {
            get
            {
                return doubleInput.Maximum;
            }
            set
            {
                doubleInput.Maximum = value;
            }
        }

        public bool IsPopupButtonVisible
        {
            get
            {
                return isPopupButtonVisible;
            }
            set
            {
                isPopupButtonVisible = value;
                if (value) moveButtons.Visibility = Visibility.Visible; else moveButtons.Visibility = Visibility.Collapsed;
            }
        }

        public ImageSource ButtonImagesSource
        {
            get
            {
                return moveButtons.buttonImage.Source;
            }
            set
            {
                moveButtons.buttonImage.Source = value;
            }
        }
        /// <summary>
        /// When false, Return is handled like any other key: it commits nothing and raises no
        /// OnKeyReturn, only ValueIsChanging if a typed value is held.
        /// </summary>
        public bool CanUseReturnKey
        {
            get
            {
                return canUseReturnKey;
            }
            set
            {
                canUseReturnKey = value;
            }
        }


        public event DoubleValueChangedEventHandler ValueChanged;

        public event DoubleValueChangedEventHandler ValueIsChanging;

        public event RoutedEventHandler OnKeyReturn;


        /// <summary>
        /// OnKeyReturn listeners run after ValueChanged, so they see the committed value. Text
        /// input comes before the key-up of the same keystroke, so typing 7 into an empty box
        /// stores 7 before this handler reports it.
        /// </summary>
        private void DoubleMoveControl_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (canUseReturnKey && e.Key == Key.Return)
            {
                Move();
                if (OnKeyReturn != null) OnKeyReturn(this, new RoutedEventArgs());
            }
            else
            {
                if (valueChanging != null)
                    if (ValueIsChanging != null)
                        ValueIsChanging(this, new DoubleValueChangedEventArgs((double)valueChanging));
            }
        }

        private void DoubleInput_ValueChanging(object sender, DoubleValueChangedEventArgs e)
        {
            valueChanging = e.Value;
        }

        private void moveButtons_OnMoveButtonClick(object sender, RoutedEventArgs e)
        {
            Move();
        }

        /// <summary>
        /// The sign in the sender's Tag gives the direction and its digit selects Step1, Step2 or
        /// Step3, so with the defaults Value 5 and Tag "+2" becomes 6. An unknown Tag leaves Value
        /// unchanged, but Move still reports it.
        /// </summary>
        private void moveButtons_OnChangeValueButtonClick(object sender, RoutedEventArgs e)
        {
            var control = sender as Control;
            if (control == null) return;

            switch ((string)control.Tag)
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
        }

        private void popupOpening(object sender, RoutedEventArgs e)
        {
            // The tooltips run from large minus to large plus, so button1 and button6 show Step3.
            // With the defaults and a point as the decimal separator, button1 reads -10.00, and a
            // step of 0.5 shows as 0.50.
            moveButtons.button1.ToolTip = "-" + Step3.ToString("#0.00");
            moveButtons.button2.ToolTip = "-" + Step2.ToString("#0.00");
            moveButtons.button3.ToolTip = "-" + Step1.ToString("#0.00");
            moveButtons.button4.ToolTip = "+" + Step1.ToString("#0.00");
            moveButtons.button5.ToolTip = "+" + Step2.ToString("#0.00");
            moveButtons.button6.ToolTip = "+" + Step3.ToString("#0.00");
        }
    }

    /// <summary>
    /// eventargs for double value event
    /// </summary>
    public class DoubleValueChangedEventArgs : EventArgs
    {
        /// <summary>
        /// the value 
        /// </summary>
        public Double Value;

        /// <summary>
        /// constructor of value event
        /// </summary>
        /// <param name="value">the value</param>
        public DoubleValueChangedEventArgs(double value)
        {
            Value = value;
        }
    }
}
