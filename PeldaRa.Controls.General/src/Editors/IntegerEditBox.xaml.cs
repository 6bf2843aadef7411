/*
 * Wraps an inner integer edit box and a unit label as one int-valued editor, forwarding settings
 * to the inner box and re-raising its edits as ValueChanged and ValueChangedByReturnKey. A missing
 * value or bound reads as 0 rather than throwing or using an extreme. When
 * UseValueChangedWhenLostFocus is true, losing focus also raises ValueChangedByReturnKey, so a
 * commit happens either on Return or on leaving the box.
 */
using ActiproSoftware.Windows;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace PeldaRa.Controls.General.Editors
{
	/// <summary>
	/// Interaction logic for IntegerEditBox.xaml
	/// </summary>
	public partial class IntegerEditBox : UserControl
	{
		#region Private Fields

		/// <summary>
		/// Off by default, so until a caller turns it on only the Return key raises
		/// ValueChangedByReturnKey.
		/// </summary>
		private bool useValueChangedWhenLostFocus = false;

		#endregion Private Fields

		#region Public Constructors

		public IntegerEditBox()
		{
			InitializeComponent();
			this.control.SpinnerVisibility = Visibility.Collapsed;
			this.control.StepValue = 1;
			this.control.Value = 0;
			this.control.KeyUp += new KeyEventHandler(EditBox_KeyUp);
			this.control.ValueChanged += new EventHandler<PropertyChangedRoutedEventArgs<int?>>(control_ValueChanged);
			this.control.LostFocus += new RoutedEventHandler(control_LostFocus);
		}

		#endregion Public Constructors

		#region Public Events

		public event IntegerValueChangedEventHandler ValueChanged;

		public event IntegerValueChangedEventHandler ValueChangedByReturnKey;

		#endregion Public Events

		#region Public Properties

		public int Value
		{
			get
			{
				// Returns 0 when the inner editor does not exist yet, e.g. before
				// InitializeComponent has run, or holds no value, e.g. an emptied box.
				if (this.control == null) return 0;
				else return this.control.Value ?? 0;
			}
			set { this.control.Value = value; }
		}

		public string UnitText
		{
			get { return this.text.Text; }
			set { this.text.Text = value; }
		}

		public int StepValue
		{
			get
			{
				// Reads 0 before the inner box exists instead of dereferencing null.
				if (this.control == null) return 0;
				else return this.control.StepValue;
			}
			set { this.control.StepValue = value; }
		}

		public int Minimum
		{
			get
			{
				// An unset bound and a bound of 0 both read as 0, so this getter cannot tell them
				// apart.
				if (this.control == null || !this.control.Minimum.HasValue) return 0;
				else return this.control.Minimum.Value;
			}
			set { this.control.Minimum = value; }
		}

		public int Maximum
		{
			get
			{
				if (this.control == null || !this.control.Maximum.HasValue) return 0;
				else return this.control.Maximum.Value;
			}
			set
			{
				// Assigning before the inner box exists is silently ignored.
				if (this.control == null) return;
				this.control.Maximum = value;
			}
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

        public bool UseValueChangedWhenLostFocus
		{
			get { return useValueChangedWhenLostFocus; }
			set { useValueChangedWhenLostFocus = value; }
		}

		#endregion Public Properties

		#region Private Methods

		private void EditBox_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				if (ValueChangedByReturnKey != null) ValueChangedByReturnKey(this, new IntegerValueChangedEventArgs(this.Value));
			}
		}

		private void control_ValueChanged(object sender, PropertyChangedRoutedEventArgs<int?> e)
		{
			// Raised even when the box is emptied, because the Value getter then reports 0; for
			// example, clearing the text sends ValueChanged with 0.
			if (ValueChanged != null) ValueChanged(this, new IntegerValueChangedEventArgs(Value));
		}

		private void control_LostFocus(object sender, RoutedEventArgs e)
		{
			// Reuses the Return-key event so one subscriber handles both ways of committing; with
			// the flag off, losing focus raises nothing.
			if (useValueChangedWhenLostFocus) if (ValueChangedByReturnKey != null) ValueChangedByReturnKey(this, new IntegerValueChangedEventArgs(Value));
		}

		#endregion Private Methods
	}
}
