using PeldaRa.Hardware.Spectrometer;
using PeldaRa;
using PeldaRa.Hardware.Setup;
using PeldaRa.Library.File.fastJSON;

namespace PeldaRa.Library
{
}
