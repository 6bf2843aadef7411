/*
 * Defines two setting enumerations whose zero member is hidden from editors, so a default or
 * never-assigned value reads as UninitializedEnum rather than as a real detection mode or pixel
 * format.
 */
namespace TorleTo.SensingDevices
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Enumerates the list LightField PhotonDetection modes.
    /// </summary>
    public enum PhotonDetectionMode
    {
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        UninitializedEnum = 0,
        Disabled = 1,
        Thresholding = 2,
        Clipping = 3,
    }

    /// <summary>
    /// Enumerates the list LightField PixelFormats.
    /// </summary>
    public enum PixelFormat
    {
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        UninitializedEnum = 0,
        MonochromeUnsigned16 = 1,
        MonochromeUnsigned32 = 2,
        /// <summary>
        /// Mono16Bit shares value 1 with MonochromeUnsigned16, so Enum.ToString on that value may
        /// return either name; compare by value, not by name.
        /// </summary>
        [Obsolete("Use MonochromeUnsigned16 instead.")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        Mono16Bit = 1,
    }
}
