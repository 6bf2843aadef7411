using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace DetectorAndorCMOS.Controls
{
    /// <summary>
    /// Provides data for the <see cref="DoubleEditBox.ValueChangedByReturnKey"/> event.
    /// </summary>
    public class DoubleValueChangedEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DoubleValueChangedEventArgs"/> class.
        /// </summary>
        /// <param name="newValue">New value.</param>
        /// <param name="oldValue">Old value.</param>
        public DoubleValueChangedEventArgs(double newValue, double oldValue)
        {
            NewValue = newValue;
            OldValue = oldValue;
        }

        /// <summary>
        /// Value the <see cref="DoubleEditBox.Value"/> is before the change.
        /// </summary>
        public double OldValue { get; private set; }
        
        /// <summary>
        /// Value the <see cref="DoubleEditBox.Value"/> after the change.
        /// </summary>
        public double NewValue { get; private set; }
    }

    /// <summary>
    /// Represents a method that will handle the ValueChangedByReturnKey event.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The event data.</param>
    public delegate void DoubleValueChangedEventHandler(object sender, DoubleValueChangedEventArgs e);
}
