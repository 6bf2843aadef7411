/*
 * Defines the start point of a light route in the setup designer: a light source picture with one
 * output connector, "out 1". Setting Type loads the picture named after the type and wraps it in a
 * Grid. The connector is attached to the inner image rather than the grid. Color is only stored
 * here and starts as magenta. The type round-trips through the "Style" XML attribute.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;
using PeldaRa.Designer.Classes;
using PeldaRa.Library.Tools;

namespace PeldaRa.Designer.Objects
{
    /// <summary>
    /// A laser or calibration lamp; HardwareID is its name. The light route starts at its
    /// "out 1" and is drawn in Color.
    /// </summary>
    public class LightsourceObject : DesignerItem
    {
        private Image image = null;
        /// <summary>
        /// Laser is the picture and XML default. Content is only built once Type is assigned,
        /// because the constructor does not call Init.
        /// </summary>
        private LightsourceType type = LightsourceType.Laser;

        public LightsourceType Type
        {
            get { return type; }
            set { type = value; Init(); }
        }

        /// <summary>Colour of the route (the wavelength's colour, set by the system setup).</summary>
        public Color Color { get; set; }

        public LightsourceObject()
        {
            Group = ItemTypes.LightSource;
            CanRotate = true;
            ZIndex = 4;
            // Magenta stays the route colour until the setup assigns the wavelength's colour.
            Color = Colors.Magenta;
        }

        public void Init()
        {
            Content = CreateContent();
        }

        public override UIElement CreateContent()
        {
            Grid grid = new Grid();
            // For example, Laser gives "Lightsource.Laser.png". The field keeps the bare image so
            // CreateConnectorList can place the connector on it, not on the grid.
            image = Connections.Picture(this, "Lightsource." + type + ".png");
            grid.Children.Add(image);
            return grid;
        }

        public override void CreateConnectorList()
        {
            Connectors.Clear();
            // This is the only connector, and it is an output, so no route can enter a light
            // source.
            Connections.Add(this, image, "out 1", ConnectorType.Out, ConnectorPlacement.MiddleRight);
        }

        public override bool ReadXml(XmlTextReader xmlIn)
        {
            if (!base.ReadXml(xmlIn)) return false;
            // A missing "Style" attribute gives Laser. The Type setter then rebuilds the picture
            // after the base fields are read.
            Type = (LightsourceType)XML.ConvertFromString(typeof(LightsourceType), XML.GetAttribute(xmlIn, "Style", LightsourceType.Laser.ToString()));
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
