/*
 * Declares two internal view enums, Mode and MultiMode, each with explicit values starting at
 * zero.
 */
using LightningChartUltimate.Common;
using PeldaRa.Resources.Strings;

namespace PeldaRa.Controls.Document.Views
{
    internal enum Mode
    {
        Surface = 0,
        Paletted = 1,

    }
    internal enum MultiMode
    {
        MaxValue = 0,
        Additive = 1,
        Overlay = 2,
        Off = 3
    }
}
