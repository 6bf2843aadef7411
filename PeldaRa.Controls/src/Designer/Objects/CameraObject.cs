/*
 * Defines the end point of a light route in the setup designer: a detector picture with a single
 * input connector and no output. Setting Type loads the picture named after the type. The
 * connector is then attached to that picture. XML reading restores the type from the "Style"
 * attribute after the base item's fields, and writing stores it the same way.
 */
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using PeldaRa.Designer.Classes;
using PeldaRa.Library.Tools;

namespace PeldaRa.Designer.Objects
{
    /// <summary>
    /// A detector (camera, or a single point detector as Photomultiplier); HardwareID is its name.
    /// The light ends here, at "in 1".
    /// </summary>
    public class CameraObject : DesignerItem
    {
        /// <summary>
        /// Picture from the latest CreateContent. CreateConnectorList attaches "in 1" to it, so
        /// Type must be set before the connector list is built.
        /// </summary>
        private Image image = null;
        private CameraType type = CameraType.PixisStyle;

        public CameraType Type
        {
            get { return type; }
            // Every set rebuilds the content, even when the value is unchanged. The constructor
            // does not call Init, so there is no picture until Type is assigned here or through
            // ReadXml.
            set { type = value; Init(); }
        }

        public CameraObject()
        {
            Group = ItemTypes.Camera;
            CanRotate = true;
            ZIndex = 4;
        }

        public void Init()
        {
            Content = CreateContent();
        }

        public override UIElement CreateContent()
        {
            // For example, PixisStyle loads the resource
            // "Settings.Setup.Designer.Objects.Camera.PixisStyle.png".
            image = Connections.Picture(this, "Camera." + type + ".png");
            return image;
        }

        public override void CreateConnectorList()
        {
            Connectors.Clear();
            Connections.Add(this, image, "in 1", ConnectorType.In, ConnectorPlacement.MiddleLeft);
        }

        public override Connector GetOutConnectorByState(Connector inConnector)
        {
            // A detector has no output, so the light route stops at this item whatever the input
            // connector.
            return null;
        }

        public override bool ReadXml(XmlTextReader xmlIn)
        {
            if (!base.ReadXml(xmlIn)) return false;
            // If the base read fails, Type is left untouched. A missing "Style" attribute falls
            // back to PixisStyle.
            Type = (CameraType)XML.ConvertFromString(typeof(CameraType), XML.GetAttribute(xmlIn, "Style", CameraType.PixisStyle.ToString()));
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
