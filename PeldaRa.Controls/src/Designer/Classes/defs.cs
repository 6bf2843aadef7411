/*
 * Defines designer enumerations: whether dragging moves an item or draws a connection line, where
 * a connector sits on an item, and the kinds of connector.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace PeldaRa.Designer.Classes
{
    #region enums

    public enum ConnectionStyle
    {
        Move,

        ConnectLine
    }

    public enum ConnectorPlacement
    {
        /// <summary>
        /// Values 1 to 9 run row by row from top left to bottom right of a three-by-three grid, and
        /// 0 means no placement was given.
        /// </summary>
        Unspecified = 0,

        TopLeft = 1,

        TopCenter = 2,

        TopRight = 3,

        MiddleLeft = 4,

        MiddleCenter = 5,

        MiddleRight = 6,

        BottomLeft = 7,

        BottomCenter = 8,

        BottomRight = 9
    }

    public enum ConnectorType
    {
        In = 0,

        Out = 1,

        InOut = 2,

        Positioner = 3,

        Connected = 4
    }
    #endregion
}
