/*
 * Lists the two camera kinds a designer object can represent.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using PeldaRa.Designer.Classes;


namespace PeldaRa.Designer.Objects
{
    public enum CameraType
    {
        PixisStyle,
        Photomultiplier
    }
}
