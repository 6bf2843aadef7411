/*
 * Edits an integer through an inner input box and a panel of step buttons, passing value, limits
 * and unit text directly to that box. A Return key-up in the box, the move button and each step
 * button all end in Move, which raises ValueChanged with the current value. Unlike the double
 * control, it reports no typing in progress and does not disable its buttons while listeners run.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PeldaRa.Controls.General.Editors
{
    /// <summary>
    /// Control to edit integer as edit box
    /// left and right buttons for change
    /// </summary>
    public partial class IntegerMoveControl
    {

        /// <summary>
        /// Holds the last setting of IsPopupButtonVisible, whose setter also shows or collapses the
        /// button panel.
        /// </summary>
        private bool isPopupButtonVisible = true;

        /// <summary>
        /// initializes the user control of type integer move control
        /// </summary>
        public IntegerMoveControl()
        {
            // The default steps of 1, 10 and 100 each grow tenfold, and callers may replace them
            // after construction.
            InitializeComponent();

            // step 1 for buttons
            Step1 = 1;
            // step 2 for buttons
            Step2 = 10;
            // step 3 for buttons
            Step3 = 100;
        }

        /// <summary>
        /// Reads Value from the inner box at call time, so a step applied just before is included
        /// in the reported number.
        /// </summary>
        private void Move()
        {
            if (ValueChanged != null) ValueChanged(this, new IntegerValueChangedEventArgs(Value));
        }

        /// <summary>
        /// value of integer range 
        /// </summary>
        public int Value
        {
            get
            {
                return input.Value;
            }
            set
            {
                input.Value = value;
            }
        }

        public int MinValue
        {
            get
            {
                // An unset limit reads as 0 here, not as an extreme value.
                return input.Minimum;
            }
            set
            {
                input.Minimum = value;
            }
        }

        public int MaxValue
        {
            get
            {
                return input.Maximum;
            }
            set
            {
                input.Maximum = value;
            }
        }

        public string UnitText
        {
            get { return input.text.Text; }
            set { input.text.Text = value; }
        }

        public int Step1
        {
            get;
            set;
        }

        public int Step2
        {
            get;
            set;
        }

        public int Step3
        {
            get;
            set;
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


        /// <summary>
        /// This property is write-only: the image is pushed to the button panel and cannot be read
        /// back through this control.
        /// </summary>
        public ImageSource ButtonImagesSource
        {
            set
            {
                moveButtons.buttonImage.Source = value;
            }
        }


        public event IntegerValueChangedEventHandler ValueChanged;


        /// <summary>
        /// Only Return commits; other keys raise nothing, because no typing event is passed on.
        /// </summary>
        private void input_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Move();
            }
        }


        private void moveButtons_OnMoveButtonClick(object sender, RoutedEventArgs e)
        {
            Move();
        }

        /// <summary>
        /// The sign in the Tag sets the direction and its digit picks the step, so with the
        /// defaults Value 42 and Tag "-2" gives 32 before Move reports it. An unmatched Tag still
        /// reports the unchanged value.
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

    }


    /// <summary>
    /// Carries the integer that Move reads at the moment the event is raised.
    /// </summary>
    public class IntegerValueChangedEventArgs : EventArgs
    {
        public int Value;

        public IntegerValueChangedEventArgs(int value)
        {
            Value = value;
        }
    }

}
