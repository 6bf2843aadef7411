using System.Windows;
using System.Windows.Controls;
using PeldaRa.Designer.Classes;
using PeldaRa.Library.Hardware.ArduinoHardware;

namespace PeldaRa.Designer.Objects
{
    /// <summary>
    /// A switching mirror of a PowerBoard ("devN;mirrorM"), one input and two outputs: opened
    /// (State1) sends the light to "out 1", closed (State2) to "out 2". The picture follows the
    /// state.
    /// </summary>
    public class PowerBoardMirrorObject : DesignerItem
    {
        private Image image = null;
        private MirrorState state = MirrorState.Closed;

        public MirrorState State
        {
            get { return state; }
            set { state = value; Init(); }
        }

        public PowerBoardMirrorObject()
        {
            Group = ItemTypes.PB_Mirror;
            CanRotate = true;
            ZIndex = 4;
            Init();
        }

        /// <summary>Shows the picture of the state; the connectors stay on the one picture.</summary>
        public void Init()
        {
            Image picture = (Image)CreateContent();
            if (image == null) Content = image = picture;
            else image.Source = picture.Source;
        }

        public override UIElement CreateContent()
        {
            string name = state == MirrorState.Opened ? "MirrorExternOpened" : state == MirrorState.Closed ? "MirrorExternClosed" : "MirrorExtern";
            return Connections.Picture(this, "Mirror." + name + ".png");
        }

        public override void CreateConnectorList()
        {
            Connectors.Clear();
            Connections.Add(this, image, "in 1", ConnectorType.In, ConnectorPlacement.MiddleLeft);
            Connections.Add(this, image, "out 1", ConnectorType.Out, ConnectorPlacement.MiddleRight);
            Connections.Add(this, image, "out 2", ConnectorType.Out, ConnectorPlacement.BottomCenter);
        }

        public override Connector GetOutConnectorByState(Connector inConnector)
        {
            if (state == MirrorState.Opened) return GetConnectorByName("out 1");
            if (state == MirrorState.Closed) return GetConnectorByName("out 2");
            return null;
        }
    }
}
