/*
 * Lists the light source kinds: a laser or a calibration lamp.
 */
using System.Windows;
using System.Windows.Controls;

using System.ComponentModel;

using PeldaRa.Designer.Classes;

namespace PeldaRa.Designer.Objects
{
    public enum LightsourceType
    {
        Laser,
        CalibrationLamp
    }
}
