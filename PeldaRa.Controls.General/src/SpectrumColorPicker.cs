/*
 * Subclasses the library's spectrum colour picker without adding behaviour, giving it a type in
 * this namespace.
 */
using System.Windows;
using ActiproSoftware.Windows.Controls.ColorSelection;
using ActiproSoftware.Windows.Data;

namespace PeldaRa.Controls.General
{
    public class SpectrumColorPicker : ActiproSoftware.Windows.Controls.ColorSelection.SpectrumColorPicker
    {
        public SpectrumColorPicker()
        {           
        }
    }
}
