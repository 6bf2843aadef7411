using System.Xml.Serialization;
using PeldaRa.Library.Tools;


namespace Detector.Tektronics
{
    /// <summary>
    /// The general settings info
    /// </summary>
    public class Settings
    { }
}
