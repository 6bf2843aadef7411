using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace DetectorAndorCMOS.Controls
{
    /// <summary>
    /// Represents a method that will handle the TimeUnitTimeValueChanged event.
    /// </summary>
    /// <param name="e">The event data.</param>
    public delegate void TimeUnitTimeChangedEventHandler(TimeUnitChangedEventArgs e);    
}
