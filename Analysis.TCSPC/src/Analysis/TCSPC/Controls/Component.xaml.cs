/*
 * A WPF user control that edits a named component with two parameters, "a" and "tau", each
 * carrying a value, a minimum, a maximum and a fixed flag held in dependency properties. Assigning
 * a number through a property wrapper also writes it into the matching numeric input. In the other
 * direction, two shared event handlers copy edits from the inputs and checkboxes back into the
 * properties. The number setters and the handlers call each other, so an edit in an input flows to
 * the property and is written back to that same input.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Analysis.TCSPC.Controls
{
    public partial class Component : UserControl
    {
        public Component()
        {
            // Must run before any wrapper setter is used, because it creates the ctrl input fields
            // that the setters write to.
            this.InitializeComponent();
        }

        /// <summary>
        /// The Header defaults to "Component" until a caller or binding sets it.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(String), typeof(Component), new UIPropertyMetadata("Component"));
        public String Header
        {
            get { return (String)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }
        
        /// <summary>
        /// Value, minimum and maximum all default to 1, so a fresh control starts with a zero-width
        /// range at 1. The fixed flag defaults to false.
        /// </summary>
        public static readonly DependencyProperty aValueProperty = DependencyProperty.Register("aValue", typeof(Double), typeof(Component), new UIPropertyMetadata(1d));
        public static readonly DependencyProperty aMinimumProperty = DependencyProperty.Register("aMinimum", typeof(Double), typeof(Component), new UIPropertyMetadata(1d));
        public static readonly DependencyProperty aMaximumProperty = DependencyProperty.Register("aMaximum", typeof(Double), typeof(Component), new UIPropertyMetadata(1d));
        public static readonly DependencyProperty aIsFixedProperty = DependencyProperty.Register("aIsFixed", typeof(Boolean), typeof(Component), new UIPropertyMetadata(false));

        public Double aValue
        {
            get { return (Double)GetValue(aValueProperty); }
            // Only assignments through this wrapper copy the number into the input. A SetValue
            // call or a binding update writes the dependency property directly and skips this
            // line. The same holds for the other five number setters.
            set { SetValue(aValueProperty, value); ctrlValueA.Value = value; }
        }
        public Double aMinimum
        {
            get { return (Double)GetValue(aMinimumProperty); }
            set { SetValue(aMinimumProperty, value); ctrlMinimumA.Value = value; }
        }
        public Double aMaximum
        {
            get { return (Double)GetValue(aMaximumProperty); }
            set { SetValue(aMaximumProperty, value); ctrlMaximumA.Value = value; }
        }
        public Boolean aIsFixed
        {
            get { return (Boolean)GetValue(aIsFixedProperty); }
            // Unlike the number setters, this does not update the checkbox. Setting it in code
            // leaves ctrlIsFixedA unchanged.
            set { SetValue(aIsFixedProperty, value); }
        }

        public static readonly DependencyProperty tauValueProperty = DependencyProperty.Register("tauValue", typeof(Double), typeof(Component), new UIPropertyMetadata(1d));
        public static readonly DependencyProperty tauMinimumProperty = DependencyProperty.Register("tauMinimum", typeof(Double), typeof(Component), new UIPropertyMetadata(1d));
        public static readonly DependencyProperty tauMaximumProperty = DependencyProperty.Register("tauMaximum", typeof(Double), typeof(Component), new UIPropertyMetadata(1d));
        public static readonly DependencyProperty tauIsFixedProperty = DependencyProperty.Register("tauIsFixed", typeof(Boolean), typeof(Component), new UIPropertyMetadata(false));

        public Double tauValue
        {
            get { return (Double)GetValue(tauValueProperty); }
            set { SetValue(tauValueProperty, value); ctrlValueTau.Value = value; }
        }
        public Double tauMinimum
        {
            get { return (Double)GetValue(tauMinimumProperty); }
            set { SetValue(tauMinimumProperty, value); ctrlMinimumTau.Value = value; }
        }
        public Double tauMaximum
        {
            get { return (Double)GetValue(tauMaximumProperty); }
            set { SetValue(tauMaximumProperty, value); ctrlMaximumTau.Value = value; }
        }
        public Boolean tauIsFixed
        {
            get { return (Boolean)GetValue(tauIsFixedProperty); }
            set { SetValue(tauIsFixedProperty, value); }
        }

        /// <summary>
        /// The six numeric inputs share this handler, and it tells them apart by reference to the
        /// sender.
        /// </summary>
        private void ctrlDoubleInput_ValueChanged(object sender, ActiproSoftware.Windows.PropertyChangedRoutedEventArgs<Double?> e)
        {
            // A cleared input reports null. Returning here leaves the property at its last number
            // instead of writing a default.
            if (!e.NewValue.HasValue) return;
            if (sender == ctrlValueA) aValue = e.NewValue.Value;
            else if (sender == ctrlMinimumA) aMinimum = e.NewValue.Value;
            else if (sender == ctrlMaximumA) aMaximum = e.NewValue.Value;
            else if (sender == ctrlValueTau) tauValue = e.NewValue.Value;
            else if (sender == ctrlMinimumTau) tauMinimum = e.NewValue.Value;
            else if (sender == ctrlMaximumTau) tauMaximum = e.NewValue.Value;
        }
        private void ctrlIsFixed_Changed(object sender, RoutedEventArgs e)
        {
            // Reading IsChecked.Value assumes a two-state checkbox. A null IsChecked would make
            // .Value throw.
            if (sender == ctrlIsFixedA) aIsFixed = ctrlIsFixedA.IsChecked.Value;
            else if (sender == ctrlIsFixedTau) tauIsFixed = ctrlIsFixedTau.IsChecked.Value;
        }

        private void ctrlIsFixed_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
