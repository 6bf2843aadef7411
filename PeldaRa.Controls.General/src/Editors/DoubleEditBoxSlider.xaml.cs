/*
 * Wraps an inner numeric edit box and a unit label as one double-valued editor, forwarding its
 * settings to the inner box and re-raising its edits as this control's own events. The constructor
 * sets defaults and subscribes to the inner box. After that, each value change becomes
 * ValueChanged and each Return key release becomes ValueChangedByReturnKey, both carrying the
 * current Value. In the designer the constructor stops right after InitializeComponent, so neither
 * the defaults nor the event wiring apply there.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace PeldaRa.Controls.General.Editors
{
	/// <summary>
	/// Interaction logic for DoubleEditBoxSlider.xaml
	/// </summary>
	public partial class DoubleEditBoxSlider : UserControl
	{
		#region Public Events

		public event DoubleValueChangedEventHandler ValueChanged;

		public event DoubleValueChangedEventHandler ValueChangedByReturnKey;

		#endregion Public Events

		#region Public Constructors

		public DoubleEditBoxSlider()
		{
			InitializeComponent();
            if (DesignerProperties.GetIsInDesignMode(this)) return;
			this.control.SpinnerVisibility = Visibility.Collapsed;
			this.control.StepValue = 1;
			// F3 shows three decimals, e.g. 2.5 appears as 2.500.
			this.control.Format = "F3";
			this.control.Value = 0.0;
			this.control.KeyUp += new KeyEventHandler(DoubleEditBox_KeyUp);
			this.control.ValueChanged += new EventHandler<ActiproSoftware.Windows.PropertyChangedRoutedEventArgs<double?>>(control_ValueChanged);
		}

		#endregion Public Constructors

		#region Public Properties

		public double Value
		{
			// Requires the inner box to hold a value, because casting an empty double? throws
			// InvalidOperationException.
			get { return (double)this.control.Value; }
			set { this.control.Value = value; }
		}

		public string UnitText
		{
			get { return this.text.Text; }
			set { this.text.Text = value; }
		}

		public string Format
		{
			get { return this.control.Format; }
			set { this.control.Format = value; }
		}

		public double StepValue
		{
			get { return this.control.StepValue; }
			set { this.control.StepValue = value; }
		}

		public double Minimum
		{
			get
			{
				// An unset lower bound reads as double.MinValue, the most negative double, so
				// callers always get a number back.
				if (this.control.Minimum.HasValue) return (double)this.control.Minimum;
				else return double.MinValue;
			}
			set { this.control.Minimum = value; }
		}

		public double Maximum
		{
			get
			{
				// An unset upper bound reads as double.MaxValue.
				if (this.control.Maximum.HasValue) return (double)this.control.Maximum;
				else return double.MaxValue;
			}
			set { this.control.Maximum = value; }
		}

		public Visibility SpinnerVisibility
		{
			get { return this.control.SpinnerVisibility; }
			set { this.control.SpinnerVisibility = value; }
		}

		public Visibility DropDownButtonVisibility
		{
			get { return this.control.DropDownButtonVisibility; }
			set { this.control.DropDownButtonVisibility = value; }
		}

        public bool IsDropDownOpen
        {
            get { return this.control.IsDropDownOpen; }
            set { this.control.IsDropDownOpen = value; }
        }

        public double DoubleEditBoxWidth
        {
            get { return this.control.Width; }
            set { this.control.Width = value; }
        }

        #endregion Public Properties

        #region Private Methods

        private void DoubleEditBox_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
                if (ValueChangedByReturnKey != null) ValueChangedByReturnKey(this, new DoubleValueChangedEventArgs(this.Value));
			}
		}

		private void control_ValueChanged(object sender, ActiproSoftware.Windows.PropertyChangedRoutedEventArgs<double?> e)
		{
			// Because of the HasValue check, clearing the box raises nothing, and the Value getter
			// is reached only when its cast cannot fail.
			if (ValueChanged != null && this.control.Value.HasValue) ValueChanged(this, new DoubleValueChangedEventArgs(this.Value));
		}

		#endregion Private Methods
	}
}
