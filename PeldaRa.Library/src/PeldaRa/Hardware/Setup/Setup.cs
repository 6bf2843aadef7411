using System;
using System.Windows;

using PeldaRa.Document.Serializable;
using PeldaRa.Hardware.ArduinoHardware;
using PeldaRa.Hardware.Cryostat;
using PeldaRa.Hardware.Detector;
using PeldaRa.Hardware.LightSource;
using PeldaRa.Hardware.Microscope;
using PeldaRa.Hardware.SinglePointDetector;

using WPF = System.Windows.Media.Imaging;

using PeldaRa.Hardware.Spectrometer;

using PeldaRa;
using PeldaRa.Hardware.ArduinoHardware.Motors;
using PeldaRa.Library.File;
using PeldaRa.Library.Classes.Enumerations;

using PeldaRa.Document;
using Math = PeldaRa.Library.Math.MyRect;

namespace PeldaRa.Hardware.Setup
{
    /// <summary>
    /// Additive is 0, so an unassigned Mode reads as Additive.
    /// </summary>
    public enum Mode { Additive, Subtractive }

    /// <summary>
    /// Inside this namespace this type takes precedence over the imported
    /// PeldaRa.Hardware.SinglePointDetector.ShutterState, which has different members.
    /// </summary>
    public enum ShutterState { open, closed, none }
}
