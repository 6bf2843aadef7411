using System.Windows;
using System.Windows.Controls;
using System.Xml;
using PeldaRa.Designer.Classes;
using PeldaRa.Library.Tools;

namespace PeldaRa.Designer.Objects
{
    /// <summary>
    /// A motor of a motor controller on the light path; HardwareID is "serialnumber;channel" (a
    /// shutter "serialnumber;Shutter"). Its group follows the type (FilterWheel = 30 onward). The
    /// positions are those the system setup stores for the setup; a filter wheel takes the light at
    /// "in 1" or "in 2" (UsedInput, set from the route).
    /// </summary>
    public class MotorObject : DesignerItem
    {
        private Image image = null;
        private MotorType type = MotorType.FilterWheel;

        public bool PositionIsValid = false;
        public double Position1 = 0;
        public double Position2 = 0;
        public string UsedInput = "in 1";
        public string LinearStageConnectedMotorID = "";

        public MotorType Type
        {
            get { return type; }
            set
            {
                type = value;
                Group = (ItemTypes)((int)ItemTypes.FilterWheel + (int)type);
                Init();
            }
        }

        public MotorObject()
        {
            Group = ItemTypes.FilterWheel;
            CanRotate = true;
            ZIndex = 4;
        }

        public void Init()
        {
            Content = CreateContent();
        }

        public override UIElement CreateContent()
        {
            image = Connections.Picture(this, "Motor." + type + ".png");
            return image;
        }

        public override void CreateConnectorList()
        {
            Connectors.Clear();
            Connections.Add(this, image, "in 1", ConnectorType.In, ConnectorPlacement.MiddleLeft);
            if (type == MotorType.FilterWheel) Connections.Add(this, image, "in 2", ConnectorType.In, ConnectorPlacement.TopCenter);
            Connections.Add(this, image, "out 1", ConnectorType.Out, ConnectorPlacement.MiddleRight);
        }

        public override Connector GetOutConnectorByState(Connector inConnector)
        {
            return GetConnectorByName("out 1");
        }

        public override bool ReadXml(XmlTextReader xmlIn)
        {
            if (!base.ReadXml(xmlIn)) return false;
            Type = (MotorType)XML.ConvertFromString(typeof(MotorType), XML.GetAttribute(xmlIn, "Style", MotorType.FilterWheel.ToString()));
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
