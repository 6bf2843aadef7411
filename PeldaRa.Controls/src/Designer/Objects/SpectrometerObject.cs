/*
 * Models a spectrometer, or its filter wheel or shutter, on the light path in the setup designer.
 * Type picks the picture. Type also decides between the full set of two inputs and two outputs and
 * the single pass-through of an accessory. When routing asks for the output, StateExit decides it
 * for a full spectrometer. An accessory always answers "out 1". Only the type is written to and
 * read from XML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using PeldaRa.Designer.Classes;
using PeldaRa.Hardware.Spectrometer;
using PeldaRa.Library.Tools;

namespace PeldaRa.Designer.Objects
{
    /// <summary>
    /// A spectrometer ("serialnumber;port"), or its filter wheel or shutter (the same ID with
    /// ";filterwheel" or ";shutter"). A spectrometer has a front and a side entrance ("in 1",
    /// "in 2") and exit ("out 1", "out 2"); the exit mirror (StateExit: Left/Front or Right/Side)
    /// chooses the exit the light leaves by.
    /// </summary>
    public class SpectrometerObject : DesignerItem
    {
        private Image image = null;
        /// <summary>
        /// SP500 is the default for both the picture and the XML fallback.
        /// </summary>
        private SpectrometerType type = SpectrometerType.SP500;

        public MirrorPosition StateEntrance { get; set; }
        public MirrorPosition StateExit { get; set; }

        public SpectrometerType Type
        {
            get { return type; }
            set { type = value; Init(); }
        }

        /// <summary>
        /// Accessories share the spectrometer's item group but get only one input and one output.
        /// </summary>
        private bool IsAccessory
        {
            get { return type == SpectrometerType.Filterwheel || type == SpectrometerType.Shutter; }
        }

        public SpectrometerObject()
        {
            Group = ItemTypes.Spectrometer;
            CanRotate = true;
            ZIndex = 4;
            StateEntrance = MirrorPosition.Front;
            StateExit = MirrorPosition.Front;
        }

        public void Init()
        {
            Content = CreateContent();
        }

        public override UIElement CreateContent()
        {
            Grid grid = new Grid();
            // The connectors use the inner image, not the grid that wraps it.
            image = Connections.Picture(this, "Spectrometer." + type + ".png");
            grid.Children.Add(image);
            return grid;
        }

        public override void CreateConnectorList()
        {
            Connectors.Clear();
            Connections.Add(this, image, "in 1", ConnectorType.In, ConnectorPlacement.MiddleLeft);
            // The side entrance and side exit sit at the bottom corners, left for input and right
            // for output.
            if (!IsAccessory) Connections.Add(this, image, "in 2", ConnectorType.In, ConnectorPlacement.BottomLeft);
            Connections.Add(this, image, "out 1", ConnectorType.Out, ConnectorPlacement.MiddleRight);
            if (!IsAccessory) Connections.Add(this, image, "out 2", ConnectorType.Out, ConnectorPlacement.BottomRight);
        }

        public override Connector GetOutConnectorByState(Connector inConnector)
        {
            // For example, an SP500 with StateExit Side returns "out 2". With Front, or for any
            // Filterwheel or Shutter whatever StateExit says, it returns "out 1".
            if (IsAccessory || StateExit == MirrorPosition.Front) return GetConnectorByName("out 1");
            return GetConnectorByName("out 2");
        }

        public override bool ReadXml(XmlTextReader xmlIn)
        {
            if (!base.ReadXml(xmlIn)) return false;
            // A missing "Style" attribute gives SP500. StateEntrance and StateExit are not read
            // here and keep their current values.
            Type = (SpectrometerType)XML.ConvertFromString(typeof(SpectrometerType), XML.GetAttribute(xmlIn, "Style", SpectrometerType.SP500.ToString()));
            return true;
        }

        public override bool WriteXml(XmlTextWriter xmlOut)
        {
            if (!base.WriteXml(xmlOut)) return false;
            xmlOut.WriteAttributeString("Style", XML.ConvertToString(Type));
            return true;
        }
    }
}
