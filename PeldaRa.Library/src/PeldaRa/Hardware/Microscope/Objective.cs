/*
 * Holds the calibration of one microscope objective. This covers its magnification, a pixel scale
 * factor measured at a reference camera resolution, and separate laser and objective offsets for
 * point mode and line mode. The scale helpers rescale the stored factor to another resolution, and
 * the Get and Set offset methods pick the point or line fields by acquisition mode. WriteXml and
 * ReadXml store every field as attributes of one Objective element.
 */
namespace PeldaRa.Hardware.Microscope
{
    public class Objective
    {
        public bool IsEnabled = false;
        public string Name = "";
        /// <summary>
        /// Default magnification; ToString shows it, and ReadXml falls back to 100 when the
        /// attribute is missing.
        /// </summary>
        public double Magnification = 100;
        /// <summary>
        /// Reference width at which FactorX was measured; the X helper divides by it, so a value of
        /// 0 makes its result infinite or NaN.
        /// </summary>
        public int FactorMeasuredWithResolutionX = 1280;
        /// <summary>
        /// Defaults to 0, as does FactorY, so GetFactorFromResolutionY returns NaN until both are
        /// set.
        /// </summary>
        public int FactorMeasuredWithResolutionY = 0;
        public double FactorX = 34.7;
        public double FactorY = 0.0;
        public double LaserOffsetX = 0.0;
        public double LaserOffsetY = 0.0;
        public double ObjectiveOffsetX = 0.0;
        public double ObjectiveOffsetY = 0.0;
        public double ObjectiveOffsetZ = 0.0;
        public double LineLaserOffsetX = 0.0;
        public double LineLaserOffsetY = 0.0;
        public double LineObjectiveOffsetX = 0.0;
        public double LineObjectiveOffsetY = 0.0;
        public double LineObjectiveOffsetZ = 0.0;
        public double LineFocusFactor = 1.13;


        public Objective()
        { }

        /// <summary>
        /// Scales the factor linearly with width. With the defaults 1280 and 34.7, a width of 1920
        /// gives 1920 / 1280 * 34.7 = 52.05, and a width of 640 gives 17.35.
        /// </summary>
        public double GetFactorFromResolutionX(int xResolution)
        {
            return ((double)xResolution / (double)FactorMeasuredWithResolutionX * FactorX);
        }
        /// <summary>
        /// Applies the same linear rule to height. While FactorMeasuredWithResolutionY is still 0,
        /// the double division gives infinity (or NaN for a height of 0), and multiplying by
        /// FactorY 0.0 yields NaN.
        /// </summary>
        public double GetFactorFromResolutionY(int yResolution)
        {
            return ((double)yResolution / (double)FactorMeasuredWithResolutionY  * FactorY);
        }


        

        /// <summary>
        /// Some attribute names differ from the field names: FactorX is written as Factor, and the
        /// objective offsets as OffsetX..Z and LineOffsetX..Z. ReadXml reads the same names, so
        /// renaming one requires changing both methods.
        /// </summary>
        public void WriteXml(System.Xml.XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("Objective");
            xmlOut.WriteAttributeString("IsEnabled", PeldaRa.Library.Tools.XML.ConvertToString(IsEnabled));
            xmlOut.WriteAttributeString("Name", Name);
            xmlOut.WriteAttributeString("Magnification", PeldaRa.Library.Tools.XML.ConvertToString(Magnification));
            xmlOut.WriteAttributeString("FactorMeasuredWithResolutionX", PeldaRa.Library.Tools.XML.ConvertToString(FactorMeasuredWithResolutionX));
            xmlOut.WriteAttributeString("FactorMeasuredWithResolutionY", PeldaRa.Library.Tools.XML.ConvertToString(FactorMeasuredWithResolutionY));
            xmlOut.WriteAttributeString("Factor", PeldaRa.Library.Tools.XML.ConvertToString(FactorX));
            xmlOut.WriteAttributeString("FactorY", PeldaRa.Library.Tools.XML.ConvertToString(FactorY));
            xmlOut.WriteAttributeString("LaserOffsetX", PeldaRa.Library.Tools.XML.ConvertToString(LaserOffsetX));
            xmlOut.WriteAttributeString("LaserOffsetY", PeldaRa.Library.Tools.XML.ConvertToString(LaserOffsetY));
            xmlOut.WriteAttributeString("OffsetX", PeldaRa.Library.Tools.XML.ConvertToString(ObjectiveOffsetX));
            xmlOut.WriteAttributeString("OffsetY", PeldaRa.Library.Tools.XML.ConvertToString(ObjectiveOffsetY));
            xmlOut.WriteAttributeString("OffsetZ", PeldaRa.Library.Tools.XML.ConvertToString(ObjectiveOffsetZ));

            xmlOut.WriteAttributeString("LineLaserOffsetX", PeldaRa.Library.Tools.XML.ConvertToString(LineLaserOffsetX));
            xmlOut.WriteAttributeString("LineLaserOffsetY", PeldaRa.Library.Tools.XML.ConvertToString(LineLaserOffsetY));
            xmlOut.WriteAttributeString("LineOffsetX", PeldaRa.Library.Tools.XML.ConvertToString(LineObjectiveOffsetX));
            xmlOut.WriteAttributeString("LineOffsetY", PeldaRa.Library.Tools.XML.ConvertToString(LineObjectiveOffsetY));
            xmlOut.WriteAttributeString("LineOffsetZ", PeldaRa.Library.Tools.XML.ConvertToString(LineObjectiveOffsetZ));
            xmlOut.WriteAttributeString("LineFocusFactor", PeldaRa.Library.Tools.XML.ConvertToString(LineFocusFactor));

            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Reads attributes from the current Objective element, and each missing one takes the
        /// listed default. These defaults match the field initializers except Name, which becomes
        /// "Objective" instead of empty. The reference resolutions are parsed as double and then
        /// truncated to int, so "1280.9" becomes 1280.
        /// </summary>
        public void ReadXml(System.Xml.XmlTextReader xmlIn)
        {
            IsEnabled = (bool)PeldaRa.Library.Tools.XML.ConvertFromString(typeof(bool), PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "IsEnabled", "False"));
            Magnification = PeldaRa.Library.Tools.XML.StringToDouble(PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "Magnification", "100"));
            Name = PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "Name", "Objective");
            FactorMeasuredWithResolutionX = (int)PeldaRa.Library.Tools.XML.StringToDouble(PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "FactorMeasuredWithResolutionX", "1280"));
            FactorMeasuredWithResolutionY = (int)PeldaRa.Library.Tools.XML.StringToDouble(PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "FactorMeasuredWithResolutionY", "0"));
            FactorX = PeldaRa.Library.Tools.XML.StringToDouble(PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "Factor", "34.7"));
            FactorY = PeldaRa.Library.Tools.XML.StringToDouble(PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "FactorY", "0.0"));
            LaserOffsetX = PeldaRa.Library.Tools.XML.StringToDouble(PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "LaserOffsetX", "0"));
            LaserOffsetY = PeldaRa.Library.Tools.XML.StringToDouble(PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "LaserOffsetY", "0"));
            ObjectiveOffsetX = PeldaRa.Library.Tools.XML.StringToDouble(PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "OffsetX", "0"));
            ObjectiveOffsetY = PeldaRa.Library.Tools.XML.StringToDouble(PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "OffsetY", "0"));
            ObjectiveOffsetZ = PeldaRa.Library.Tools.XML.StringToDouble(PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "OffsetZ", "0"));

            LineLaserOffsetX = PeldaRa.Library.Tools.XML.StringToDouble(PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "LineLaserOffsetX", "0"));
            LineLaserOffsetY = PeldaRa.Library.Tools.XML.StringToDouble(PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "LineLaserOffsetY", "0"));
            LineObjectiveOffsetX = PeldaRa.Library.Tools.XML.StringToDouble(PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "LineOffsetX", "0"));
            LineObjectiveOffsetY = PeldaRa.Library.Tools.XML.StringToDouble(PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "LineOffsetY", "0"));
            LineObjectiveOffsetZ = PeldaRa.Library.Tools.XML.StringToDouble(PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "LineOffsetZ", "0"));
            LineFocusFactor = PeldaRa.Library.Tools.XML.StringToDouble(PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "LineFocusFactor", "1.13"));
        }

        /// <summary>
        /// Point mode returns the point-mode offsets; every other mode returns the line-mode ones.
        /// </summary>
        public System.Windows.Media.Media3D.Point3D GetObjectiveOffset(AcquisitionMode mode)
        {
            if (mode == AcquisitionMode.Point)
                return new System.Windows.Media.Media3D.Point3D(ObjectiveOffsetX, ObjectiveOffsetY, ObjectiveOffsetZ);
            else
                return new System.Windows.Media.Media3D.Point3D(LineObjectiveOffsetX, LineObjectiveOffsetY, LineObjectiveOffsetZ);
        }
        public System.Windows.Point GetLaserOffset(AcquisitionMode mode)
        {
            if (mode == AcquisitionMode.Point)
                return new System.Windows.Point(LaserOffsetX, LaserOffsetY);
            else
                return new System.Windows.Point(LineLaserOffsetX, LineLaserOffsetY);
        }

        /// <summary>
        /// Each shorthand builds the full offset for the given mode and returns one coordinate of
        /// it.
        /// </summary>
        public double GetObjectiveOffsetX(AcquisitionMode mode) { return GetObjectiveOffset(mode).X; }
        public double GetObjectiveOffsetY(AcquisitionMode mode) { return GetObjectiveOffset(mode).Y; }
        public double GetObjectiveOffsetZ(AcquisitionMode mode) { return GetObjectiveOffset(mode).Z; }

        public double GetLaserOffsetX(AcquisitionMode mode) { return GetLaserOffset(mode).X; }
        public double GetLaserOffsetY(AcquisitionMode mode) { return GetLaserOffset(mode).Y; }

        /// <summary>
        /// Mirrors GetObjectiveOffset: point mode writes the point fields, and any other mode
        /// writes the line fields.
        /// </summary>
        public void SetObjectiveOffset(AcquisitionMode mode, double x, double y, double z)
        {
            if (mode == AcquisitionMode.Point)
            {
                ObjectiveOffsetX = x;
                ObjectiveOffsetY = y;
                ObjectiveOffsetZ = z;
            }
            else
            {
                LineObjectiveOffsetX = x;
                LineObjectiveOffsetY = y;
                LineObjectiveOffsetZ = z;
            }
        }
        /// <summary>
        /// Uses the same mode rule as GetLaserOffset, so a value set here is read back by the
        /// matching getter.
        /// </summary>
        public void SetLaserOffset(AcquisitionMode mode, double x, double y)
        {
            if (mode == AcquisitionMode.Point)
            {
                LaserOffsetX = x;
                LaserOffsetY = y;
            }
            else
            {
                LineLaserOffsetX = x;
                LineLaserOffsetY = y;
            }
        }

        /// <summary>
        /// Overrides object.ToString, so code calling ToString through an object reference, such
        /// as data binding, also gets this text. Example: "Objective
        /// (x100)".
        /// </summary>
        public override string ToString()
        {
            // The "#0" format rounds the magnification to a whole number, so 40.2 is shown as x40.
            return Name + " (x" + Magnification.ToString("#0") + ")";
        }
    }
}
