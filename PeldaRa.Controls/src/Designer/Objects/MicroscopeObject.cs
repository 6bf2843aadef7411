/*
 * Models the microscope-side items of the light path in the setup designer. Type chooses the item
 * group, the picture and the connector set. A Raman box additionally overlays four part pictures
 * and switches its output by the linear stage position. Routing asks GetOutConnectorByState which
 * output the light takes. That choice reads the type and RamanBoxLinearStagePosition, which the
 * setup sets from outside. XML stores the type and the imaging camera ID. The Raman box state
 * fields are not persisted here.
 */
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using PeldaRa.Designer.Classes;
using PeldaRa.Library.Tools;

namespace PeldaRa.Designer.Objects
{
    /// <summary>
    /// A microscope, its Raman box or a connection box. HardwareID is "ID;Type". The Raman box
    /// shows its four parts (linear stage, filter wheel, two rotary stages) as pictures the
    /// designer dims when a part is missing; its linear stage position chooses the port the light
    /// leaves by.
    /// </summary>
    public class MicroscopeObject : DesignerItem
    {
        private Image image = null;
        private MicroscopeType type = MicroscopeType.Microscope;

        /// <summary>
        /// These start as blank images so they are never null for non-Raman types. CreateContent
        /// replaces all four only when Type is RamanBox.
        /// </summary>
        public Image imgRamanBoxLinearStage = new Image();
        public Image imgRamanBoxFilterWheel = new Image();
        public Image imgRamanBoxRotaryStage1 = new Image();
        public Image imgRamanBoxRotaryStage2 = new Image();

        /// <summary>Detector connected to the microscope's camera port.</summary>
        public string ImagingCameraID = "";

        /// <summary>
        /// Only the value 1 routes the Raman box light to its side port. Every other value,
        /// including the default 0, leads to "out 1".
        /// </summary>
        public int RamanBoxLinearStagePosition = 0;
        public bool RamanBoxFilterWheelPositionIsValid = false;
        public int RamanBoxFilterWheelPosition1 = 0;
        public int RamanBoxFilterWheelPosition2 = 0;
        public int RamanBoxBeamSplitterPosition = 0;
        public int RamanBoxNotchFilterPosition = 0;

        public MicroscopeType Type
        {
            get { return type; }
            set
            {
                type = value;
                // Group is set before Init, so each of the four types maps to its own item group.
                // Any type not listed falls into the plain Microscope group.
                switch (type)
                {
                    case MicroscopeType.RamanBox: Group = ItemTypes.MicroscopeRamanBox; break;
                    case MicroscopeType.ConnectionBox: Group = ItemTypes.MicroscopeAdapter; break;
                    case MicroscopeType.ConnectionBox2: Group = ItemTypes.MicroscopeAdapter2; break;
                    default: Group = ItemTypes.Microscope; break;
                }
                Init();
            }
        }

        public MicroscopeObject()
        {
            Group = ItemTypes.Microscope;
            CanRotate = true;
            ZIndex = 4;
        }

        public void Init()
        {
            Content = CreateContent();
        }

        public override UIElement CreateContent()
        {
            image = Connections.Picture(this, "Microscope." + type + ".png");
            // Non-Raman types show the bare picture, and their part images keep their earlier
            // instances.
            if (type != MicroscopeType.RamanBox) return image;

            Grid grid = new Grid();
            grid.Children.Add(image);
            // The part pictures sit in a row along the bottom centre, on top of the main picture
            // in the same grid cell.
            StackPanel parts = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Bottom, HorizontalAlignment = HorizontalAlignment.Center };
            imgRamanBoxLinearStage = Part("LinearStage");
            imgRamanBoxFilterWheel = Part("FilterWheel");
            // Both rotary stages load the same resource but need separate Image instances, because
            // a WPF element can only have one parent.
            imgRamanBoxRotaryStage1 = Part("RotaryStage");
            imgRamanBoxRotaryStage2 = Part("RotaryStage");
            parts.Children.Add(imgRamanBoxLinearStage);
            parts.Children.Add(imgRamanBoxFilterWheel);
            parts.Children.Add(imgRamanBoxRotaryStage1);
            parts.Children.Add(imgRamanBoxRotaryStage2);
            grid.Children.Add(parts);
            return grid;
        }

        private Image Part(string name)
        {
            // A missing resource yields a blank Image. Unlike Connections.Picture, no Loaded
            // handler for adorners is attached to the parts.
            return GetImageFromResource("Settings.Setup.Designer.Objects.Microscope.RamanBox" + name + ".png") ?? new Image();
        }

        /// <summary>
        /// Microscope: light in at "in 1", the signal out at "out 1", the camera port "out 2".
        /// Raman box: Connectors[0] is the side port "out 2" (linear stage position 1).
        /// </summary>
        public override void CreateConnectorList()
        {
            Connectors.Clear();
            switch (type)
            {
                case MicroscopeType.RamanBox:
                    Connections.Add(this, image, "out 2", ConnectorType.Out, ConnectorPlacement.TopCenter);
                    Connections.Add(this, image, "in 1", ConnectorType.In, ConnectorPlacement.MiddleLeft);
                    Connections.Add(this, image, "out 1", ConnectorType.Out, ConnectorPlacement.MiddleRight);
                    break;
                case MicroscopeType.Microscope:
                    Connections.Add(this, image, "in 1", ConnectorType.In, ConnectorPlacement.MiddleLeft);
                    Connections.Add(this, image, "out 1", ConnectorType.Out, ConnectorPlacement.MiddleRight);
                    // The camera port is added last here, after the light's input and output.
                    Connections.Add(this, image, "out 2", ConnectorType.Out, ConnectorPlacement.TopCenter);
                    break;
                // The connection boxes (ConnectionBox, ConnectionBox2) only pass light straight
                // through.
                default:
                    Connections.Add(this, image, "in 1", ConnectorType.In, ConnectorPlacement.MiddleLeft);
                    Connections.Add(this, image, "out 1", ConnectorType.Out, ConnectorPlacement.MiddleRight);
                    break;
            }
        }

        public override Connector GetOutConnectorByState(Connector inConnector)
        {
            // For example, a Raman box with stage position 1 returns "out 2". Position 0 or 2, or
            // any non-Raman type, returns "out 1" whatever the input connector.
            if (type == MicroscopeType.RamanBox && RamanBoxLinearStagePosition == 1) return GetConnectorByName("out 2");
            return GetConnectorByName("out 1");
        }

        public override bool ReadXml(XmlTextReader xmlIn)
        {
            if (!base.ReadXml(xmlIn)) return false;
            // A missing "Style" attribute means Microscope. Setting Type also resets Group and
            // rebuilds the picture, and a missing camera ID becomes an empty string.
            Type = (MicroscopeType)XML.ConvertFromString(typeof(MicroscopeType), XML.GetAttribute(xmlIn, "Style", MicroscopeType.Microscope.ToString()));
            ImagingCameraID = XML.GetAttribute(xmlIn, "ImagingCameraID", "");
            return true;
        }

        public override bool WriteXml(XmlTextWriter xmlOut)
        {
            if (!base.WriteXml(xmlOut)) return false;
            xmlOut.WriteAttributeString("Style", XML.ConvertToString(Type));
            // The camera ID is written even when it is empty.
            xmlOut.WriteAttributeString("ImagingCameraID", ImagingCameraID);
            return true;
        }
    }
}
