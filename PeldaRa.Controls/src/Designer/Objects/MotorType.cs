/*
 * Lists the motorized object kinds; ItemTypes repeats these names, in the same order, in its block
 * numbered 30 to 36.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Designer.Classes;

namespace PeldaRa.Designer.Objects
{
    public enum MotorType
    {
        FilterWheel,
        LinearStage,
        RotaryStage,
        Polarizer,
        LinearStageLong,
        Shutter,
        AlignmentMirror
    }
}
