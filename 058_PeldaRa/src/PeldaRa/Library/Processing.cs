using PeldaRa.Hardware.Spectrometer;
using PeldaRa;
using SCount = PeldaRa.Document.Frame.SCount;
using PeldaRa.Hardware.Setup;
using PeldaRa.Library.File.fastJSON;

namespace PeldaRa.Library
{
}
