/*
 * Lists five mouse selection modes, numbered 0 to 4 in declared order.
 */
using System.Windows.Controls;
using PeldaRa.Resources.Strings;

namespace PeldaRa.Controls.Selection
{
    public enum eMouseSelection
    {
        Rectangle,
        Horizontal,
        Vertical,
        Freehand,
        Magic
    }
}
