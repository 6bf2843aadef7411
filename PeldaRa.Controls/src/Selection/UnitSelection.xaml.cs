/*
 * Fills a combo box with every value of the Unit enumeration, shown by its description and tagged
 * with the value itself, and passes its selection changes on to the SelectionChanged handler.
 * SelectedUnit maps between the selected item and the enum value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Threading;
using Library = PeldaRa.Library;
using PeldaRa.Controls.General;
using PeldaRa.Document;
using ComboBoxItem = System.Windows.Controls.ComboBoxItem;

namespace PeldaRa.Controls.Selection
{
	public partial class UnitSelection : UserControl
	{
		public SelectionChangedEventHandler SelectionChanged;

		public UnitSelection()
		{
			InitializeComponent();
			// In the designer the list is left as declared in the markup.
			if (DesignerProperties.GetIsInDesignMode(this)) return;

			control.Items.Clear();
			foreach (Enum e in Enum.GetValues(typeof(Library.Math.Unit)))
			{
				string desc = Library.Enumerations.GetEnumDescription(e);
				ComboBoxItem item = new ComboBoxItem() { Content = desc, Tag = e };
				control.Items.Add(item);
			}
			// The first enumeration value starts out selected.
			control.SelectedIndex = 0;
		}

		public Library.Math.Unit SelectedUnit
		{
			get
			{
				ComboBoxItem item = control.SelectedItem as ComboBoxItem;
				// None stands for "nothing selected".
				if (item == null) return Library.Math.Unit.None;
				return (Library.Math.Unit)item.Tag;
			}
			set
			{
				// A value with no matching item leaves the selection unchanged.
				foreach (ComboBoxItem item in control.Items)
				{
					if ((Library.Math.Unit)item.Tag == value)
					{
						try
						{
							// The selection is posted at SystemIdle priority, so reading
							// SelectedUnit right after setting it still returns the previous unit.
							Application.Current.Dispatcher.BeginInvoke(new Action(() => { control.SelectedItem = item; }), DispatcherPriority.SystemIdle);
						}
						catch(Exception) { } // expected
						break;
					}
				}
			}
		}

		private void control_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (SelectionChanged != null) SelectionChanged(sender, e);
		}
	}
}
