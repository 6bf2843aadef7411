/*
 * Declares the designer's handler delegates and two enumerations, the item kinds and the flip
 * modes.
 */
using System.Windows;
using PeldaRa.Designer.Classes;
using PeldaRa.Designer.Objects;

namespace PeldaRa.Designer
{
    #region delegates

    public delegate void DefaultArgsHandler();
    internal delegate void SelectionChangedDelegate();
    public delegate void SelectionChangedHandler(SelectionChangedEventArgs e);

    #endregion

    #region enums

    /// <summary>
    /// Explicit values start new blocks and later members count up from them: MicroscopeAdapter is
    /// 21, AlignmentMirror is 36, and the PB_ members are numbered 40 to 48.
    /// </summary>
    public enum ItemTypes
    {
        Undefined,

        Spectrometer,
        Camera,
        LightSource,
        Mirror,
        Adapter = 10,
        Microscope = 20,
        MicroscopeAdapter,
        MicroscopeRamanBox,
        MicroscopeAdapter2,

        FilterWheel = 30,
        LinearStage,
        RotaryStage,
        Polarizer,
        LinearStageLong,
        Shutter,
        AlignmentMirror,

        PB_Motor_Rotarystage = 40,
        PB_Motor_Linearstage = 41,
        PB_Motor_Polarizer = 42,
        PB_Motor_ND_Filterwheel = 43,
        PB_Motor_ND_Linear = 44,
        PB_Motor_Align = 45,
        PB_Mirror = 46,
        PB_Shutter = 47,
        PB_LaserSafetyShutter = 48
    }

    public enum eFlip
    {
        None,
        Horizontal,
        Vertical,
        Both
    }

    #endregion
}
