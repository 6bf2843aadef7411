/*
 * Enumerates four region-of-interest choices: the full sensor, the full sensor binned, binned
 * rows, or a custom region.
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
    public enum RegionOfInterestMode
    {
        FullSensor,
        FullSensorBinned,
        RowsBinned,
        Custom
    }
}
