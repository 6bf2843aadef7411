/*
 * Declares handler delegates for unit changes. Each takes only its event arguments, with no
 * sender.
 */
using PeldaRa.Resources.Strings;

namespace PeldaRa.Controls.Editors
{
    /// <summary>
    /// This delegate shares its name with Acquisition.UnitChangedEventHandler, but the two are
    /// distinct types in separate namespaces.
    /// </summary>
    public delegate void UnitChangedEventHandler(UnitChangedEventArgs e);

    #region Position
    public delegate void PositionUnitChangedEventHandler(PositionUnitChangedEventArgs e);

    public delegate void PositionUnitShortTimeChangedEventHandler(PositionUnitChangedEventArgs e);
    #endregion Position

    #region Time
    public delegate void TimeUnitChangedEventHandler(TimeUnitChangedEventArgs e);

    public delegate void TimeUnitShortTimeChangedEventHandler(TimeUnitShortTimeChangedEventArgs e);
    #endregion Time
}
