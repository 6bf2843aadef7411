/*
 * Defines a designer item that shows one of several general pieces chosen by Type: image-based
 * parts such as bypass, box, pipe, mirrors, sample, beam splitter and reflector, a FluoroVista
 * unit, or a free text label. Setting Type, State, Text, GeneralMirrorType, ForeColor or BackColor
 * re-runs Init, which calls CreateContent to rebuild the visual and store the chosen Image in a
 * field. CreateConnectorList anchors its connectors on that field, so it only matches the current
 * Type after CreateContent has run for it. GetOutConnectorByState then picks which named output an
 * input leads to, based on Type, mirror layout and State. DrawLine overlays a colored path on grid
 * content, and ReadXml/WriteXml store Type together with the attributes that only some types use.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using PeldaRa.Designer.Classes;
using PeldaRa.Hardware;
using System.Collections.Generic;
using System.Windows.Media.Effects;
using System.Xml;
using PeldaRa.Library.Tools;
using PeldaRa.Resources.Setup;

namespace PeldaRa.Designer.Objects
{
    /// <summary>
    /// The piece kind (Type), the switch position (State) and the mirror layout together decide the
    /// visual, the connector set and the routing.
    /// </summary>
    public class GeneralObject : DesignerItem
    {
        /// <summary>
        /// Holds the Image that CreateContent picked for image-based types, and is null for Text
        /// and FluoroVista. Connectors for most types are attached to this instance, so replacing
        /// it without rebuilding connectors leaves them bound to the old image.
        /// </summary>
        private Image image = new Image();
        /// <summary>
        /// Used instead of image for FluoroVista; its connectors and the resize handling in
        /// OnRenderSizeChanged refer to this field.
        /// </summary>
        private Image imageFluoroVista = new Image();
        private Image imageFluoroVistaSample = new Image();
        private Label ctrlFluoroVista = new Label();
        /// <summary>
        /// The overlay path added by DrawLine; kept so the next call can remove the previous path
        /// before adding a new one.
        /// </summary>
        private Polyline line = null;
        private TextBlock textBlock = null;
        private GeneralType type = GeneralType.Bypass;
        /// <summary>
        /// Defaults to State2, so a new Mirror shows the closed image and a default 1-in-2-out
        /// mirror routes "in 1" to "out 2".
        /// </summary>
        private GeneralState state = GeneralState.State2;
        private string text = "Text";
        private GeneralMirrorType generalMirrorType = GeneralMirrorType.Mirror_1in2Out;
        private string foreColor = "Black";
        private string backColor = "Transparent";
        private Color color = Colors.Magenta;

        public GeneralType Type
        {
            get { return type; }
            set { type = value; Init(); }
        }

        public GeneralState State
        {
            get { return state; }
            set { state = value; Init(); }
        }

        public string Text
        {
            get { return text; }
            set { text = value; Init(); }
        }

        public GeneralMirrorType GeneralMirrorType
        {
            get { return generalMirrorType; }
            set { generalMirrorType = value; Init(); }
        }

        public string ForeColor
        {
            get { return foreColor; }
            set { foreColor = value; Init(); }
        }

        public string BackColor
        {
            get { return backColor; }
            set { backColor = value; Init(); }
        }

        /// <summary>
        /// Unlike the other properties, setting Color does not call Init, so the visual is not
        /// rebuilt.
        /// </summary>
        public Color Color
        {
            get { return color; }
            set { color = value; }
        }

        /// <summary>
        /// Group starts as Undefined; CreateContent changes it to LightSource for the two mirror
        /// types only.
        /// </summary>
        public GeneralObject()
        {
            Group = ItemTypes.Undefined;

            ZIndex = 4;

            // The adorner layer is only created when the item sits in a designer that is in
            // editable mode.
            Loaded += delegate(object obj, RoutedEventArgs args)
            {
                if (Designer != null && Designer.IsEditable) CreateAdornerLayer();
            };
        }

        /// <summary>
        /// Replaces any style with "GeneralObjectStyle", loaded from a fresh ResourceDictionary on
        /// each initialization.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            ResourceDictionary objectResources = new ResourceDictionary();
            objectResources.Source = new Uri("/Setup.System;component/Designer/Resources.xaml", UriKind.RelativeOrAbsolute);

            Style = (Style)objectResources["GeneralObjectStyle"];
        }

        /// <summary>
        /// Rebuilds the content for the current property values. Every public setter except Color
        /// calls this, so a batch of property changes rebuilds the visual once per change.
        /// </summary>
        public void Init()
        {
            UIElement content = CreateContent();

            // image is the field CreateContent just assigned, not the returned content. For Text
            // and FluoroVista it is null, so no Loaded handler is attached and only the
            // constructor's handler creates the adorner layer.
            if (image != null)
            {
                image.Loaded += delegate(object obj, RoutedEventArgs args)
                {
                    if (Designer != null && Designer.IsEditable) CreateAdornerLayer();
                };
            }

            Content = content;
        }

        /// <summary>
        /// Builds the visual for the current Type, sets the CanRotate and CanResize flags, and
        /// assigns the image field as a side effect. It returns that image when there is one,
        /// otherwise a Grid that holds the text block or the FluoroVista image.
        /// </summary>
        public override UIElement CreateContent()
        {
            Grid grid = new Grid();

            // A Type value that no case matches leaves image as it was, so the previous image, or
            // the empty Image from the field initializer, is returned.
            switch (Type)
            {
                case GeneralType.Bypass:
                    CanRotate = true;
                    image = GetImageFromResource("Settings.Setup.Designer.Objects.General.bypass.png");
                    break;
                case GeneralType.Box:
                    CanRotate = true;
                    CanResize = true;
                    image = GetImageFromResource("Settings.Setup.Designer.Objects.General.box.png");
                    break;
                case GeneralType.BoxBright:
                    CanRotate = true;
                    CanResize = true;
                    image = GetImageFromResource("Settings.Setup.Designer.Objects.General.boxbright.png");
                    break;
                case GeneralType.Pipe:
                    CanRotate = true;
                    CanResize = true;
                    image = GetImageFromResource("Settings.Setup.Designer.Objects.General.pipe.png");
                    break;
                case GeneralType.MirrorFixed:
                    CanRotate = true;
                    Group = ItemTypes.LightSource;
                    // Types tied to hardware get a HardwareID equal to the item ID when none is
                    // set. An ID that was already assigned, for example one read from XML by the
                    // base class, is kept.
                    if (HardwareID == "") HardwareID = ID.ToString();
                    image = GetImageFromResource("Settings.Setup.Designer.Objects.General.MirrorExternManualClosed.png");
                    break;
                case GeneralType.Mirror:
                    CanRotate = true;
                    Group = ItemTypes.LightSource;
                    if (HardwareID == "") HardwareID = ID.ToString();
                    // State picks the opened or closed picture. A State other than State1 or
                    // State2 leaves image unchanged.
                    switch (State)
                    {
                        case GeneralState.State1:
                            image = GetImageFromResource("Settings.Setup.Designer.Objects.General.MirrorExternManualOpened.png");
                            break;
                        case GeneralState.State2:
                            image = GetImageFromResource("Settings.Setup.Designer.Objects.General.MirrorExternManualClosed.png");
                            break;
                    }
                    break;
                case GeneralType.BeamExpander:
                    CanRotate = true;
                    CanResize = true;
                    image = GetImageFromResource("Settings.Setup.Designer.Objects.General.BeamExpander.png");
                    break;
                case GeneralType.Sample:
                    CanRotate = true;
                    if (HardwareID == "") HardwareID = ID.ToString();
                    image = GetImageFromResource("Settings.Setup.Designer.Objects.General.sample.png");
                    break;
                // image is cleared so the method returns the grid. That also makes
                // OnRenderSizeChanged resize imageFluoroVista rather than the text.
                case GeneralType.Text:
                    image = null;
                    CanRotate = true;
                    CanResize = true;

                    textBlock = new TextBlock();
                    textBlock.Text = text;
                    textBlock.TextAlignment = TextAlignment.Center;
                    textBlock.VerticalAlignment = VerticalAlignment.Center;

                    // ForeColor and BackColor are color names or strings that BrushConverter can
                    // parse, such as the defaults "Black" and "Transparent".
                    BrushConverter bc = new BrushConverter();
                    textBlock.Foreground = bc.ConvertFromString(foreColor) as Brush;
                    textBlock.Background = bc.ConvertFromString(backColor) as Brush;

                    // The text block does not take focus or hit tests, so mouse input reaches the
                    // designer item that contains it.
                    textBlock.Focusable = false;
                    textBlock.IsHitTestVisible = false;

                    grid.Children.Clear();
                    grid.Children.Add(textBlock);
                    break;
                // FluoroVista is the only rotatable type that cannot be resized. Its image goes
                // into a grid so DrawLine can add a path on top of it.
                case GeneralType.FluoroVista:
                    CanRotate = true;
                    CanResize = false;
                    image = null;
                    if (HardwareID == "") HardwareID = ID.ToString();
                    imageFluoroVista = GetImageFromResource("Settings.Setup.Designer.Objects.General.FluoroVista.png");
                    // The image is pinned to its bitmap's natural size. DrawLine and the connector
                    // offsets use coordinates that assume this size.
                    imageFluoroVista.Width = imageFluoroVista.Source.Width;
                    imageFluoroVista.Height = imageFluoroVista.Source.Height;

                    grid.Children.Clear();
                    grid.Children.Add(imageFluoroVista);                    
                    break;
                case GeneralType.BeamSplitter:
                    CanRotate = true;
                    CanResize = true;
                    image = GetImageFromResource("Settings.Setup.Designer.Objects.General.BeamSplitter.png");
                    break;
                case GeneralType.Reflector:
                    CanRotate = true;
                    CanResize = true;
                    image = GetImageFromResource("Settings.Setup.Designer.Objects.General.ReflectorTransparent.png");
                    break;
            }

            // Image-based types return the bare Image, so Content is only a Grid for Text and
            // FluoroVista. That is the condition DrawLine checks.
            if (image != null) return image;
            return grid;
        }

        /// <summary>
        /// Rebuilds the connector set from scratch for the current Type. Types without a case, such
        /// as Bypass, Box, Pipe, BoxBright and BeamExpander, end with no connectors, and so does
        /// Text.
        /// </summary>
        public override void CreateConnectorList()
        {
            Connectors.Clear();

            UIElement content = Content as UIElement;

            switch (Type)
            {
                case GeneralType.MirrorFixed:
                    // Each connector has a name, the item kinds it may connect to, a direction and
                    // a side placement. The rotation angle follows the side: left uses 90, bottom
                    // uses 180. Outputs also accept a Spectrometer here.
                    Connectors.Add(new Connector(image, new ConnectorInfo { Name = "in 1", Parent = this, ConnectionTypes = new List<ItemType> { new ItemType(ItemTypes.LightSource, 0, new Point()) }, Direction = ConnectorType.In, Style = ConnectionStyle.ConnectLine, Placement = ConnectorPlacement.MiddleLeft, Offset = new Point(0, 0), RotationAngle = 90, RotationCenter = new Point(0.5, 1) }));
                    Connectors.Add(new Connector(image, new ConnectorInfo { Name = "out 1", Parent = this, ConnectionTypes = new List<ItemType> { new ItemType(ItemTypes.LightSource, 0, new Point()), new ItemType(ItemTypes.Spectrometer, 0, new Point()) }, Direction = ConnectorType.Out, Style = ConnectionStyle.ConnectLine, Placement = ConnectorPlacement.BottomCenter, Offset = new Point(0, 0), RotationAngle = 180, RotationCenter = new Point(0.5, 1) }));
                    break;
                case GeneralType.Mirror:
                    // The layout decides how many inputs and outputs exist. GetOutConnectorByState
                    // relies on these exact names ("in 1", "out 2", …), so a renamed connector
                    // here breaks routing there.
                    switch (generalMirrorType)
                    {
                        case GeneralMirrorType.Mirror_1in2Out:
                            Connectors.Add(new Connector(image, new ConnectorInfo { Name = "in 1", Parent = this, ConnectionTypes = new List<ItemType> { new ItemType(ItemTypes.LightSource, 0, new Point()) }, Direction = ConnectorType.In, Style = ConnectionStyle.ConnectLine, Placement = ConnectorPlacement.MiddleLeft, Offset = new Point(0, 0), RotationAngle = 90, RotationCenter = new Point(0.5, 1) }));
                            Connectors.Add(new Connector(image, new ConnectorInfo { Name = "out 1", Parent = this, ConnectionTypes = new List<ItemType> { new ItemType(ItemTypes.LightSource, 0, new Point()), new ItemType(ItemTypes.Spectrometer, 0, new Point()) }, Direction = ConnectorType.Out, Style = ConnectionStyle.ConnectLine, Placement = ConnectorPlacement.MiddleRight, Offset = new Point(0, 0), RotationAngle = 90, RotationCenter = new Point(0.5, 1) }));
                            Connectors.Add(new Connector(image, new ConnectorInfo { Name = "out 2", Parent = this, ConnectionTypes = new List<ItemType> { new ItemType(ItemTypes.LightSource, 0, new Point()), new ItemType(ItemTypes.Spectrometer, 0, new Point()) }, Direction = ConnectorType.Out, Style = ConnectionStyle.ConnectLine, Placement = ConnectorPlacement.BottomCenter, Offset = new Point(0, 0), RotationAngle = 180, RotationCenter = new Point(0.5, 1) }));
                            break;
                        case GeneralMirrorType.Mirror_2in1Out:
                            Connectors.Add(new Connector(image, new ConnectorInfo { Name = "in 1", Parent = this, ConnectionTypes = new List<ItemType> { new ItemType(ItemTypes.LightSource, 0, new Point()) }, Direction = ConnectorType.In, Style = ConnectionStyle.ConnectLine, Placement = ConnectorPlacement.MiddleRight, Offset = new Point(0, 0), RotationAngle = -90, RotationCenter = new Point(0.5, 1) }));
                            Connectors.Add(new Connector(image, new ConnectorInfo { Name = "in 2", Parent = this, ConnectionTypes = new List<ItemType> { new ItemType(ItemTypes.LightSource, 0, new Point()) }, Direction = ConnectorType.In, Style = ConnectionStyle.ConnectLine, Placement = ConnectorPlacement.BottomCenter, Offset = new Point(0, 0), RotationAngle = 0, RotationCenter = new Point(0.5, 1) }));
                            Connectors.Add(new Connector(image, new ConnectorInfo { Name = "out 1", Parent = this, ConnectionTypes = new List<ItemType> { new ItemType(ItemTypes.LightSource, 0, new Point()) }, Direction = ConnectorType.Out, Style = ConnectionStyle.ConnectLine, Placement = ConnectorPlacement.MiddleLeft, Offset = new Point(0, 0), RotationAngle = -90, RotationCenter = new Point(0.5, 1) }));
                            break;
                        case GeneralMirrorType.Mirror_2in2Out:
                            Connectors.Add(new Connector(image, new ConnectorInfo { Name = "in 1", Parent = this, ConnectionTypes = new List<ItemType> { new ItemType(ItemTypes.LightSource, 0, new Point()) }, Direction = ConnectorType.In, Style = ConnectionStyle.ConnectLine, Placement = ConnectorPlacement.MiddleLeft, Offset = new Point(0, 0), RotationAngle = 90, RotationCenter = new Point(0.5, 1) }));
                            Connectors.Add(new Connector(image, new ConnectorInfo { Name = "in 2", Parent = this, ConnectionTypes = new List<ItemType> { new ItemType(ItemTypes.LightSource, 0, new Point()) }, Direction = ConnectorType.In, Style = ConnectionStyle.ConnectLine, Placement = ConnectorPlacement.TopCenter, Offset = new Point(0, 0), RotationAngle = 180, RotationCenter = new Point(0.5, 1) }));
                            Connectors.Add(new Connector(image, new ConnectorInfo { Name = "out 1", Parent = this, ConnectionTypes = new List<ItemType> { new ItemType(ItemTypes.LightSource, 0, new Point()) }, Direction = ConnectorType.Out, Style = ConnectionStyle.ConnectLine, Placement = ConnectorPlacement.BottomCenter, Offset = new Point(0, 0), RotationAngle = 180, RotationCenter = new Point(0.5, 1) }));
                            Connectors.Add(new Connector(image, new ConnectorInfo { Name = "out 2", Parent = this, ConnectionTypes = new List<ItemType> { new ItemType(ItemTypes.LightSource, 0, new Point()) }, Direction = ConnectorType.Out, Style = ConnectionStyle.ConnectLine, Placement = ConnectorPlacement.MiddleRight, Offset = new Point(0, 0), RotationAngle = 90, RotationCenter = new Point(0.5, 1) }));
                            break;
                    }
                    break;
                case GeneralType.Sample:
                    Connectors.Add(new Connector(image, new ConnectorInfo { Name = "in 1", Parent = this, ConnectionTypes = new List<ItemType> { new ItemType(ItemTypes.LightSource, 0, new Point()) }, Direction = ConnectorType.In, Style = ConnectionStyle.ConnectLine, Placement = ConnectorPlacement.TopCenter, Offset = new Point(0, 0), RotationAngle = 180, RotationCenter = new Point(0.5, 1) }));
                    Connectors.Add(new Connector(image, new ConnectorInfo { Name = "in 2", Parent = this, ConnectionTypes = new List<ItemType> { new ItemType(ItemTypes.LightSource, 0, new Point()) }, Direction = ConnectorType.In, Style = ConnectionStyle.ConnectLine, Placement = ConnectorPlacement.BottomCenter, Offset = new Point(0, 0), RotationAngle = 0, RotationCenter = new Point(0.5, 1) }));
                    Connectors.Add(new Connector(image, new ConnectorInfo { Name = "out 1", Parent = this, ConnectionTypes = new List<ItemType> { new ItemType(ItemTypes.LightSource, 0, new Point()) }, Direction = ConnectorType.Out, Style = ConnectionStyle.ConnectLine, Placement = ConnectorPlacement.MiddleLeft, Offset = new Point(0, 0), RotationAngle = -90, RotationCenter = new Point(0.5, 1) }));
                    break;
                case GeneralType.FluoroVista:
                    // FluoroVista connectors anchor on imageFluoroVista and use fixed pixel
                    // offsets from the top corners. "out 1" sits 18 down from the top-left and
                    // "out 2" sits 19 right of it, which are the two points where DrawLine's path
                    // ends. The outputs also accept a Camera, with angles 90 and 180.
                    Connectors.Add(new Connector(imageFluoroVista, new ConnectorInfo { Name = "in 1", Parent = this, ConnectionTypes = new List<ItemType> { new ItemType(ItemTypes.LightSource, 0, new Point()) }, Direction = ConnectorType.In, Style = ConnectionStyle.ConnectLine, Placement = ConnectorPlacement.TopRight, Offset = new Point(0, 20), RotationAngle = -90, RotationCenter = new Point(0.5, 1) }));
                    Connectors.Add(new Connector(imageFluoroVista, new ConnectorInfo { Name = "out 1", Parent = this, ConnectionTypes = new List<ItemType> { new ItemType(ItemTypes.LightSource, 0, new Point()), new ItemType(ItemTypes.Spectrometer, 0, new Point()), new ItemType(ItemTypes.Camera, 90, new Point(0, 0)) }, Direction = ConnectorType.Out, Style = ConnectionStyle.ConnectLine, Placement = ConnectorPlacement.TopLeft, Offset = new Point(0, 18), RotationAngle = -90, RotationCenter = new Point(0.5, 1) }));
                    Connectors.Add(new Connector(imageFluoroVista, new ConnectorInfo { Name = "out 2", Parent = this, ConnectionTypes = new List<ItemType> { new ItemType(ItemTypes.LightSource, 0, new Point()), new ItemType(ItemTypes.Spectrometer, 0, new Point()), new ItemType(ItemTypes.Camera, 180, new Point(0, 0)) }, Direction = ConnectorType.Out, Style = ConnectionStyle.ConnectLine, Placement = ConnectorPlacement.TopLeft, Offset = new Point(19, 0), RotationAngle = 0, RotationCenter = new Point(0.5, 1) }));
                    break;
                case GeneralType.BeamSplitter:
                    Connectors.Add(new Connector(image, new ConnectorInfo { Name = "in 1", Parent = this, ConnectionTypes = new List<ItemType> { new ItemType(ItemTypes.LightSource, 0, new Point()) }, Direction = ConnectorType.In, Style = ConnectionStyle.ConnectLine, Placement = ConnectorPlacement.MiddleRight, Offset = new Point(0, 0), RotationAngle = -90, RotationCenter = new Point(0.5, 1) }));
                    Connectors.Add(new Connector(image, new ConnectorInfo { Name = "in 2", Parent = this, ConnectionTypes = new List<ItemType> { new ItemType(ItemTypes.LightSource, 0, new Point()) }, Direction = ConnectorType.In, Style = ConnectionStyle.ConnectLine, Placement = ConnectorPlacement.BottomCenter, Offset = new Point(-2, 0), RotationAngle = 0, RotationCenter = new Point(0.5, 1) }));
                    Connectors.Add(new Connector(image, new ConnectorInfo { Name = "out 1", Parent = this, ConnectionTypes = new List<ItemType> { new ItemType(ItemTypes.LightSource, 0, new Point()) }, Direction = ConnectorType.Out, Style = ConnectionStyle.ConnectLine, Placement = ConnectorPlacement.BottomCenter, Offset = new Point(2, 0), RotationAngle = 180, RotationCenter = new Point(0.5, 1) }));
                    // This output is the only one here with RotationCenter (0.5, 0) instead of
                    // (0.5, 1). The ±2 offsets keep the paired connectors on the same side from
                    // overlapping.
                    Connectors.Add(new Connector(image, new ConnectorInfo { Name = "out 2", Parent = this, ConnectionTypes = new List<ItemType> { new ItemType(ItemTypes.LightSource, 0, new Point()) }, Direction = ConnectorType.Out, Style = ConnectionStyle.ConnectLine, Placement = ConnectorPlacement.TopCenter, Offset = new Point(-2, 0), RotationAngle = 0, RotationCenter = new Point(0.5, 0) }));
                    break;
                case GeneralType.Reflector:
                    Connectors.Add(new Connector(image, new ConnectorInfo { Name = "in 1", Parent = this, ConnectionTypes = new List<ItemType> { new ItemType(ItemTypes.LightSource, 0, new Point()) }, Direction = ConnectorType.In, Style = ConnectionStyle.ConnectLine, Placement = ConnectorPlacement.BottomCenter, Offset = new Point(2, 0), RotationAngle = 0, RotationCenter = new Point(0.5, 1) }));
                    Connectors.Add(new Connector(image, new ConnectorInfo { Name = "out 1", Parent = this, ConnectionTypes = new List<ItemType> { new ItemType(ItemTypes.LightSource, 0, new Point()) }, Direction = ConnectorType.Out, Style = ConnectionStyle.ConnectLine, Placement = ConnectorPlacement.BottomCenter, Offset = new Point(-2, 0), RotationAngle = 180, RotationCenter = new Point(0.5, 1) }));
                    break;
                // Text items never take part in connections.
                case GeneralType.Text:
                    break;
            }
        }

        /// <summary>
        /// Replaces the overlay path with a new one in the given color and returns true only when a
        /// route was drawn. Content must be a Grid (Text or FluoroVista); for image-based types
        /// nothing happens and the result is false.
        /// </summary>
        public bool DrawLine(Color color)
        {
            bool success = false;

            Grid grid = Content as Grid;
            if (grid != null)
            {
                ((Grid)Content).Children.Remove(line);

                // The old path was removed just above, so repeated calls keep only one overlay
                // line.
                line = new Polyline();
                line.VerticalAlignment = VerticalAlignment.Bottom;
                line.Stroke = new SolidColorBrush(color);
                line.StrokeThickness = 1;

                // The shadow uses the same color as the stroke.
                DropShadowEffect dropShadowEffect = new DropShadowEffect();
                dropShadowEffect.Color = color;
                dropShadowEffect.BlurRadius = 6;
                dropShadowEffect.Direction = -446;
                dropShadowEffect.ShadowDepth = -2;
                line.Effect = dropShadowEffect;

                line.Points.Clear();

                // Only FluoroVista has route points. For Text an empty Polyline is still added,
                // and the method still returns false.
                switch (Type)
                {
                    case GeneralType.FluoroVista:
                        // Points mix fixed values with offsets from the bitmap height H, and y is
                        // negated. With H = 100, the point -(H - 73) becomes y = -27, and the path
                        // ends at y = -82 for State1 or y = -100 for State2.
                        line.Points.Add(new Point(106, -86));
                        line.Points.Add(new Point(92, -86));
                        line.Points.Add(new Point(92, -(imageFluoroVista.Source.Height - 73)));
                        line.Points.Add(new Point(54, -(imageFluoroVista.Source.Height - 73)));
                        // State1 ends at the left edge at the "out 1" position, and any other
                        // state goes up to the top edge at the "out 2" position. This matches the
                        // output that GetOutConnectorByState picks for the same State.
                        if (State == GeneralState.State1)
                        {
                            line.Points.Add(new Point(54, -(imageFluoroVista.Source.Height - 18)));
                            line.Points.Add(new Point(0, -(imageFluoroVista.Source.Height - 18)));
                        }
                        else
                        {
                            line.Points.Add(new Point(19, -(imageFluoroVista.Source.Height - 73)));
                            line.Points.Add(new Point(19, -(imageFluoroVista.Source.Height)));
                        }
                        success = true;
                        break;
                }
                ((Grid)Content).Children.Add(line);
            }

            // Stays false when Content was not a Grid or the Type has no route.
            return success;
        }

        /// <summary>
        /// Keeps the displayed image in step with the item's rendered size during resizing.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            Image imageResource = Content as Image;
            if (imageResource != null)
            {
                imageResource.Width = sizeInfo.NewSize.Width;
                imageResource.Height = sizeInfo.NewSize.Height;
            }
            else
            {
                // Any non-Image content reaches this branch, including Text. In that case the
                // unused imageFluoroVista is resized while the text block is left alone.
                imageFluoroVista.Width = sizeInfo.NewSize.Width;
                imageFluoroVista.Height = sizeInfo.NewSize.Height;
            }

            base.OnRenderSizeChanged(sizeInfo);
        }

        /// <summary>
        /// The base class reads the common attributes first. If it fails, nothing type-specific is
        /// applied and false is returned.
        /// </summary>
        public override bool ReadXml(XmlTextReader xmlIn)
        {
            if (!base.ReadXml(xmlIn)) return false;

            // "Style" holds the Type and defaults to Bypass. Setting Type runs Init, so the
            // content already matches the new Type before the type-specific attributes below are
            // read.
            Type = (GeneralType)XML.ConvertFromString(typeof(GeneralType), XML.GetAttribute(xmlIn, "Style", GeneralType.Bypass.ToString()));

            switch (Type)
            {
                // Only mirrors store a layout; other types keep whatever GeneralMirrorType they
                // already had.
                case GeneralType.Mirror:
                    GeneralMirrorType = (GeneralMirrorType)XML.ConvertFromString(typeof(GeneralMirrorType), XML.GetAttribute(xmlIn, "MirrorType", GeneralMirrorType.Mirror_1in2Out.ToString()));
                    break;
                case GeneralType.Text:
                    // Each of these three setters runs Init again, so the text block is rebuilt
                    // after every attribute.
                    Text = XML.GetAttribute(xmlIn, "Text", "Text");
                    ForeColor = XML.GetAttribute(xmlIn, "ForeColor", "Black");
                    BackColor = XML.GetAttribute(xmlIn, "BackColor", "Transparent");
                    break;
            }

            return true;
        }

        /// <summary>
        /// Writes the same attribute names that ReadXml reads, and only after the base class wrote
        /// its own part successfully.
        /// </summary>
        public override bool WriteXml(XmlTextWriter xmlOut)
        {
            if (!base.WriteXml(xmlOut)) return false;

            // Written as "Style" so that ReadXml can restore Type from it.
            xmlOut.WriteAttributeString("Style", XML.ConvertToString(Type));

            switch (Type)
            {
                case GeneralType.Mirror:
                    xmlOut.WriteAttributeString("MirrorType", generalMirrorType.ToString());
                    break;
                case GeneralType.Text:
                    xmlOut.WriteAttributeString("Text", text);
                    xmlOut.WriteAttributeString("ForeColor", foreColor);
                    xmlOut.WriteAttributeString("BackColor", backColor);
                    break;
            }

            return true;
        }

        /// <summary>
        /// Gives the output that an input leads to for the current State, or null when the route is
        /// blocked. For Mirror and BeamSplitter the input's name is read, so inConnector must not
        /// be null there.
        /// </summary>
        public override Connector GetOutConnectorByState(Connector inConnector)
        {
            switch (Type)
            {
                case GeneralType.Mirror:
                    switch (generalMirrorType)
                    {
                        // Only "in 1" is routed: State1 goes to "out 1" and State2 to "out 2". Any
                        // other input, or any other State, falls through to null.
                        case GeneralMirrorType.Mirror_1in2Out:
                            if (inConnector.Info.Name == "in 1")
                            {
                                switch (State)
                                {
                                    case GeneralState.State1: return GetConnectorByName("out 1");
                                    case GeneralState.State2: return GetConnectorByName("out 2");
                                }
                            }
                            break;
                        // Both inputs share "out 1", and State picks which one may pass. "in 1"
                        // passes in State1, any other input passes in State2, and in each case the
                        // other input gets null.
                        case GeneralMirrorType.Mirror_2in1Out:
                            if (inConnector.Info.Name == "in 1")
                            {
                                if (State == GeneralState.State1) return GetConnectorByName("out 1");
                                return null;
                            }
                            else
                            {
                                if (State == GeneralState.State2) return GetConnectorByName("out 1");
                                return null;
                            }
                        // "in 1" crosses to "out 2" in State1 and goes to "out 1" in State2.
                        case GeneralMirrorType.Mirror_2in2Out:
                            if (inConnector.Info.Name == "in 1")
                            {
                                switch (State)
                                {
                                    case GeneralState.State1: return GetConnectorByName("out 2");
                                    case GeneralState.State2: return GetConnectorByName("out 1");
                                }
                            }
                            else
                            {
                                // The second input reaches "out 1" only in State1, and in State2
                                // it is blocked.
                                switch (State)
                                {
                                    case GeneralState.State1: return GetConnectorByName("out 1");
                                    case GeneralState.State2: return null;
                                }
                            }
                            break;
                    }

                    break;
                // The input is not checked. State alone decides the output, matching the route
                // that DrawLine draws.
                case GeneralType.FluoroVista:
                    switch (State)
                    {
                        case GeneralState.State1: return GetConnectorByName("out 1");
                        case GeneralState.State2: return GetConnectorByName("out 2");
                    } 
                    break;
                // Each input goes straight to its own output. An input with any other name gets
                // null.
                case GeneralType.BeamSplitter:
                    if (inConnector.Info.Name == "in 1") return GetConnectorByName("out 1");
                    if (inConnector.Info.Name == "in 2") return GetConnectorByName("out 2");
                    break;
                // Every other type, including ones that CreateConnectorList gives no connectors,
                // asks for "out 1".
                default: return GetConnectorByName("out 1");
            }
            // Reached when an inner switch or name check found no route.
            return null;
        }
    }
}
