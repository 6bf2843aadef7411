/*
 * Lists two defect kinds, a single pixel or a whole column, for code that classifies pixel
 * defects.
 */
using System.Resources;
using System.Windows;
using System.Windows.Interop;
using PeldaRa.Controls.General.Editors;
using System.Windows.Ink;
using System.Windows.Controls;
using System.Windows.Threading;


namespace DetectorPiCam.Classes
{
    public enum PixelDefectType
    {
        pixel,
        column
    }
}
