// Stand-in for the Actipro editors: masked, colour and part-based edit boxes and the enum list box, as plain WPF controls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.Editors.Parts;

namespace ActiproSoftware.Windows.Controls.Editors
{
    public class MaskedTextBox : TextBox
    {
    }

    public class ColorEditBox : ValueEditBox<Color>
    {
        public bool IsAlphaComponentVisible { get; set; }
        public Visibility DefaultPartGroupVisibility { get; set; }

        protected override bool TryParse(string text, out Color value)
        {
            try { value = (Color)ColorConverter.ConvertFromString(text); return true; }
            catch (FormatException) { value = default(Color); return false; }
        }

        protected override string FormatValue(Color? value) { return value.HasValue ? value.Value.ToString() : ""; }
    }

    /// <summary>Edit box made of parts (its items, side by side) with a drop-down that shows DropDownContent.</summary>
    public class PartEditBox : ItemsControl
    {
        readonly Popup dropDown;

        public PartEditBox()
        {
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            ItemsPanel = new ItemsPanelTemplate(panel);
            dropDown = new Popup { PlacementTarget = this, StaysOpen = false, Child = new ContentPresenter() };
            AddLogicalChild(dropDown);
        }

        public object DropDownContent
        {
            get { return ((ContentPresenter)dropDown.Child).Content; }
            set { ((ContentPresenter)dropDown.Child).Content = value; }
        }

        public bool IsDropDownOpen
        {
            get { return dropDown.IsOpen; }
            set { dropDown.IsOpen = value; }
        }

        public Visibility SpinnerVisibility { get; set; }
    }

    /// <summary>List box that lists each value of EnumType once, shown by its [Description]; SelectedValue is the enum value.</summary>
    public class EnumListBox : ListBox
    {
        Type enumType;

        public EnumListBox()
        {
            SelectedValuePath = "Key";
            DisplayMemberPath = "Value";
        }

        public Type EnumType
        {
            get { return enumType; }
            set
            {
                enumType = value;
                ItemsSource = value == null ? null : Enum.GetValues(value).Cast<object>().Distinct()
                    .Select(item => new KeyValuePair<object, string>(item, EnumPart.GetDisplayText(item))).ToList();
            }
        }
    }
}
