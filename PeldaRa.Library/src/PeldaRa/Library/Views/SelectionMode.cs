/*
 * Relative or absolute positioning, and mouse selection shapes for views.
 */
namespace PeldaRa.Library.Views
{
    
    public enum PositionModes
    {
        Relative,
        Absolute
    }

    public enum SelectionMode
    {
        None, 
        Rectangle,
        Horizontal,
        Vertical,
        Freehand
    }
}
