namespace PeldaRa.Hardware.Spectrometer.Base
{
}
