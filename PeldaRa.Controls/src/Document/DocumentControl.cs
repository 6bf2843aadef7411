/*
 * Defines the display modes a document can show, each with a Description label, and a delegate
 * that passes a DocumentControl together with a ViewBase.
 */
using System.ComponentModel;
using PeldaRa.Controls.Document.Views;
using PeldaRa.Resources.Strings;

namespace PeldaRa.Controls.Document
{
    /// <summary>
    /// The values are not consecutive (None is -1, Graph 0, ImageXY 4, and 3D modes 16 to 18), so
    /// they cannot serve as indices.
    /// </summary>
    public enum DisplayMode
    {
        [Description("None")]
        None = -1,
        [Description("Graph")]
        Graph = 0,
        [Description("Image (XY)")]
        ImageXY = 0x04,
        [Description("Image XZ")]
        ImageXZ = 0x05,
        [Description("3D Image")]
        Image3DXY = 0x010,
        [Description("3D XZ")]
        Image3DXZ = 0x011,
        [Description("3D XYZ")]
        XYZ3D = 0x012

    }

    //////////////////////////////////////////////////////////////////////

    public delegate void DocumentViewChangedEventHandler(DocumentControl sender, ViewBase e);
}
