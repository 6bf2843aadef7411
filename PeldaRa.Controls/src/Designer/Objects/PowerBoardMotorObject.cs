/*
 * Represents a PowerBoard motor, shutter or safety shutter on the light path. Type fixes the item
 * group by offset arithmetic and picks the picture. ND filter types get a second input connector.
 * Light always leaves by "out 1", whichever input it entered. The position fields and UsedInput
 * are only stored here for the setup to fill in. The type round-trips through the "Style"
 * attribute.
 */
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using PeldaRa.Designer.Classes;
using PeldaRa.Library.Tools;

namespace PeldaRa.Designer.Objects
{
    /// <summary>
    /// A motor, shutter or laser safety shutter of a PowerBoard; HardwareID is its complete ID
    /// ("devN;motorM", ...). Its group follows the type (PB_ item types 40 to 48). ND filters take
    /// the light at "in 1" or "in 2" (UsedInput, set from the route).
    /// </summary>
    public class PowerBoardMotorObject : DesignerItem
    {
        private Image image = null;
        /// <summary>
        /// None maps to the Undefined group, and the constructor sets no Group at all.
        /// </summary>
        private PowerBoardObjectType type = PowerBoardObjectType.None;

        public bool PositionIsValid = false;
        public double Position1 = 0;
        public double Position2 = 0;
        public string UsedInput = "in 1";
        public string LinearStageConnectedMotorID = "";

        public PowerBoardObjectType Type
        {
            get { return type; }
            set
            {
                type = value;
                // The two enums must stay in the same order. A type numbered 1 maps to
                // PB_Motor_Rotarystage, 2 maps to the item type after it, and so on.
                Group = type == PowerBoardObjectType.None ? ItemTypes.Undefined : (ItemTypes)((int)ItemTypes.PB_Motor_Rotarystage - 1 + (int)type);
                Init();
            }
        }

        public PowerBoardMotorObject()
        {
            CanRotate = true;
            ZIndex = 4;
        }

        public void Init()
        {
            Content = CreateContent();
        }

        public override UIElement CreateContent()
        {
            // With None, the name becomes "PowerBoard.None.png". A missing resource still yields a
            // blank image.
            image = Connections.Picture(this, "PowerBoard." + type + ".png");
            return image;
        }

        public override void CreateConnectorList()
        {
            Connectors.Clear();
            Connections.Add(this, image, "in 1", ConnectorType.In, ConnectorPlacement.MiddleLeft);
            // Only the two ND filter types get "in 2", placed at the top centre.
            if (type == PowerBoardObjectType.Motor_ND_Filterwheel || type == PowerBoardObjectType.Motor_ND_Linear)
                Connections.Add(this, image, "in 2", ConnectorType.In, ConnectorPlacement.TopCenter);
            Connections.Add(this, image, "out 1", ConnectorType.Out, ConnectorPlacement.MiddleRight);
        }

        public override Connector GetOutConnectorByState(Connector inConnector)
        {
            // Neither input nor position changes the output.
            return GetConnectorByName("out 1");
        }

        public override bool ReadXml(XmlTextReader xmlIn)
        {
            if (!base.ReadXml(xmlIn)) return false;
            // A missing "Style" attribute gives None, which leaves the item in the Undefined
            // group.
            Type = (PowerBoardObjectType)XML.ConvertFromString(typeof(PowerBoardObjectType), XML.GetAttribute(xmlIn, "Style", PowerBoardObjectType.None.ToString()));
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
