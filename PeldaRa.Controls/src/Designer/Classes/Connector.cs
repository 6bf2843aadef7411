/*
 * Shows a small image beside a designer item as a connection point and lets the user drag a line
 * from it to another such point. The constructor picks the image from the direction in the shared
 * ConnectorInfo and adds it as the adorner's only visual child. ArrangeOverride places that image
 * at the point worked out from placement and offset. Pressing the mouse breaks any existing link
 * on either side and asks the DesignerCanvas to start a drag line; releasing asks the canvas to
 * connect. Hover handlers color the drag line and highlight the link line.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.Windows.Input;
using System.Windows.Media;
using System.Reflection;
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;

namespace PeldaRa.Designer.Classes
{
    /// <summary>
    /// Adorner whose visual is the connector image; Info.Parent links it to the owning
    /// DesignerItem, from which positions and the canvas are found.
    /// </summary>
    public class Connector : Adorner
    {
        /// <summary>
        /// The connector image, or null when the direction has no case or the resource failed to
        /// load; then the adorner has no visual child and arranges nothing.
        /// </summary>
        private UIElement connectorElement;
        public UIElement AdorningElement { get { return connectorElement; } set { connectorElement = value; } }
        private ConnectorInfo info = new ConnectorInfo();
        public ConnectorInfo Info { get { return info; } set { info = value; } }
        public UIElement TargetElement { get; set; }
        /// <summary>
        /// Reads and writes through Info, so a null Info makes the getter return null and the
        /// setter do nothing. Setting also swaps the image: null restores the image for
        /// Info.Direction and removes ConnectionLine from the canvas; a partner whose direction is
        /// Positioner shows the positioner image, and any other partner shows the connected image.
        /// </summary>
        public Connector ConnectedObject
        {
            get { if (Info == null)return null;return Info.ConnectedObject; }
            set 
            { 
                if (Info == null)return;
                Info.ConnectedObject = value;
                if (connectorElement != null)
                {
                    Image i = connectorElement as Image;
                    if (value == null)
                    {
                        i.Source = GetImageSourceFromResource(Info.Direction);
                        if (ConnectionLine!=null)
                        {
                            // The line reference is cleared only when the canvas is found, so a
                            // connector whose item is not on a DesignerCanvas keeps its
                            // ConnectionLine.
                            DesignerCanvas d = GetDesignerCanvas();
                            if (d != null)
                            {
                                d.Children.Remove(ConnectionLine);
                                ConnectionLine = null;
                            }
                        }
                    }
                    else
                    {
                        if (value.Info.Direction == ConnectorType.Positioner)
                            i.Source = GetImageSourceFromResource(ConnectorType.Positioner);
                        else
                            i.Source = GetImageSourceFromResource(ConnectorType.Connected);
                    }
                }
            }
        }

        /// <summary>
        /// The handlers below fall back to the partner's line when this is null, so a link's line
        /// can be held by either of its two connectors.
        /// </summary>
        public Line ConnectionLine = null;

        /// <summary>
        /// Info is stored before the image is built because GetImageByType reads Info.Direction,
        /// Info.RotationAngle and Info.RotationCenter.
        /// </summary>
        public Connector(UIElement targetElement, ConnectorInfo info) : base(targetElement)
        {
            Info = info;
            TargetElement = targetElement;
            connectorElement = GetImageByType(Info.Direction);
            if (connectorElement != null)
            {
                this.AddVisualChild(connectorElement);
                connectorElement.AllowDrop = true;
            }
        }

        protected override int VisualChildrenCount
        {
            get { return connectorElement == null ? 0 : 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            if (index == 0 && connectorElement != null)
            {
                return connectorElement;
            }
            else
                return base.GetVisualChild(index);
        }

        /// <summary>
        /// Anchors the image so its horizontal center and bottom edge sit on the connector point: a
        /// 16x16 image at point (50, 0) is arranged at (42, -16). finalSize is returned unchanged.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {   
            if (connectorElement == null)
                return finalSize;
            Point p = GetRelativePosition();
            p.X-=(connectorElement.DesiredSize.Width/ 2);
            p.Y-=(connectorElement.DesiredSize.Height);
            connectorElement.Arrange(new Rect(p, connectorElement.DesiredSize));
            return finalSize;
        }

        /// <summary>
        /// Picks Y from the top, middle or bottom band of Placement and X from the left, center or
        /// right band as 0, half or all of the content bounds, then adds Offset; Unspecified counts
        /// as middle center. For 100x40 bounds, BottomRight with offset (-5, 2) gives (95, 42).
        /// With withRotation the point is turned about the origin by the parent DesignerItem's
        /// RotationAngle, which needs Info.Parent to be a DesignerItem.
        /// </summary>
        public Point GetRelativePosition(bool withRotation = false)
        {
            Point p = new Point();
            if (connectorElement != null)
            {
                // This fallback assumes the adorned element is an Image and uses its Source size
                // as the bounds.
                Rect r = VisualTreeHelper.GetContentBounds(AdornedElement);
                if (r.IsEmpty)//for the image
                {
                    Size s = new Size(((Image)AdornedElement).Source.Width,
                        ((Image)AdornedElement).Source.Height);
                    r = new Rect(s);
                }

                Size size = connectorElement.DesiredSize;

                switch (Info.Placement)
                {
                    case ConnectorPlacement.Unspecified:
                    case ConnectorPlacement.MiddleLeft:
                    case ConnectorPlacement.MiddleCenter:
                    case ConnectorPlacement.MiddleRight:
                        p.Y = r.Height * 0.5;
                        break;
                    case ConnectorPlacement.TopLeft:
                    case ConnectorPlacement.TopCenter:
                    case ConnectorPlacement.TopRight:
                        p.Y = 0.0;
                        break;
                    case ConnectorPlacement.BottomLeft:
                    case ConnectorPlacement.BottomCenter:
                    case ConnectorPlacement.BottomRight:
                        p.Y = r.Height;
                        break;
                }

                switch (Info.Placement)
                {
                    case ConnectorPlacement.Unspecified:
                    case ConnectorPlacement.TopCenter:
                    case ConnectorPlacement.MiddleCenter:
                    case ConnectorPlacement.BottomCenter:
                        p.X = r.Width * 0.5;
                        break;
                    case ConnectorPlacement.TopLeft:
                    case ConnectorPlacement.MiddleLeft:
                    case ConnectorPlacement.BottomLeft:
                        p.X = 0.0;
                        break;
                    case ConnectorPlacement.TopRight:
                    case ConnectorPlacement.MiddleRight:
                    case ConnectorPlacement.BottomRight:
                        p.X = r.Width;
                        break;
                }

                p.X += Info.Offset.X;
                p.Y += Info.Offset.Y;
            }
            if (withRotation)
            {
                RotateTransform rot = new RotateTransform((Info.Parent as DesignerItem).RotationAngle);
                p = rot.Transform(p);
            }
            return p;
        }

        /// <summary>
        /// Adds the parent item's Canvas.Left/Top and the target element's left and top margin to
        /// the relative point, without rotation. Returns (0, 0) when Info.Parent is not a
        /// DesignerItem; an item never given Left or Top yields NaN.
        /// </summary>
        public Point GetAbsolutPosition()
        {
            DesignerItem parent = Info.Parent as DesignerItem;
            if (parent == null)
                return new Point();
            Point pa = new Point();
            pa.X = Canvas.GetLeft(parent);
            pa.Y = Canvas.GetTop(parent);

            Thickness margin = new Thickness();
            FrameworkElement fe = TargetElement as FrameworkElement;
            if (fe != null)
            {
                margin = fe.Margin;
                pa.X += margin.Left; pa.Y += margin.Top;
            }
            Point p = GetRelativePosition();
            p.X += pa.X;
            p.Y += pa.Y;
            return p;
        }

        /// <summary>
        /// Like GetAbsolutPosition, but the relative point first goes through the parent item's
        /// RenderTransform, so a rotated or flipped item moves the point with it.
        /// </summary>
        public Point GetAbsolutPositionConnectorEnd()
        {
            DesignerItem parent = Info.Parent as DesignerItem;
            if (parent == null)
                return new Point();
            Point pa = new Point();
            pa.X = Canvas.GetLeft(parent);
            pa.Y = Canvas.GetTop(parent);

            Point end = new Point(AdorningElement.DesiredSize.Width * 0.5, 0);
            RotateTransform r = new RotateTransform(Info.RotationAngle,
                AdorningElement.DesiredSize.Width * Info.RotationCenter.X,
                AdorningElement.DesiredSize.Height * Info.RotationCenter.Y);
            end = r.Transform(end);

            Thickness margin = new Thickness();
            FrameworkElement fe = TargetElement as FrameworkElement;
            if (fe != null)
            {
                margin = fe.Margin;
                pa.X += margin.Left; pa.Y += margin.Top;
            }
            Point p = GetRelativePosition();

            if (parent.RenderTransform != null)
                p = parent.RenderTransform.Transform(p);

            p.X += pa.X; p.Y += pa.Y; 
            return p;
        }

        /// <summary>
        /// Pressing on a connector first breaks any link: the line is taken from this connector or
        /// else its partner, both sides' references are cleared and the line is removed. Only then
        /// does the canvas start a new drag line at the cursor, so a press on a linked connector
        /// replaces its link. Nothing happens without a canvas.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            DesignerCanvas designer = GetDesignerCanvas();

            if (designer != null)
            {
                //check for already existing connection
                Line existline = ConnectionLine;
                if (existline==null)//check if "we" have connection
                {
                    if (ConnectedObject!=null && ConnectedObject.ConnectionLine != null)
                        existline = ConnectedObject.ConnectionLine;//check if connected object have connection
                }
                if (existline != null)
                {
                    if (ConnectedObject != null)
                    {
                        //Special code for Microscope camera
                        if (ConnectedObject.ConnectedObject != null &&
                            ConnectedObject.ConnectedObject.ConnectedObject != null &&
                            ConnectedObject.ConnectedObject.ConnectedObject.Info != null &&
                            ConnectedObject.ConnectedObject.ConnectedObject.Info.Parent != null &&
                            ConnectedObject.ConnectedObject.ConnectedObject.Info.Parent is Objects.MicroscopeObject)
                        {
                            // Reached when three ConnectedObject hops end at a MicroscopeObject;
                            // its ImagingCameraID and that of the Microscope with the same
                            // HardwareID are cleared along with the link.
                            Objects.MicroscopeObject mo = ConnectedObject.ConnectedObject.ConnectedObject.Info.Parent as Objects.MicroscopeObject;
                            mo.ImagingCameraID = "";

                            Hardware.Microscope.Microscope m = Hardware.Microscope.Microscope.ByID(mo.HardwareID);
                            if (m != null) m.ImagingCameraID = "";
                        }

                        // The partner's line reference is nulled first so the partner's setter
                        // leaves the line alone; it is removed once below. This side's reference
                        // is cleared last because the two lines before reach the partner through
                        // it.
                        ConnectedObject.ConnectionLine = null;
                        ConnectedObject.ConnectedObject = null;
                        ConnectedObject = null;
                    }
                    designer.Children.Remove(existline);
                    ConnectionLine = null;
                }
                designer.CreateDragLine(this, e.GetPosition(designer));
            }
            base.OnMouseLeftButtonDown(e);
        }

        /// <summary>
        /// Ends a drag: the canvas drops its drag line and tries to connect using this connector;
        /// the event is marked handled only when a canvas was found.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            DesignerCanvas designer = GetDesignerCanvas();

            if (designer != null)
            {
                designer.RemoveDragLine();
                designer.ConnectObjects(this);
                e.Handled = true;
            }
            base.OnMouseLeftButtonUp(e);
        }

        /// <summary>
        /// While a line is being dragged, CheckConnection picks the drag line color: lime for an
        /// acceptable end, red otherwise. An existing link line, own or partner's, is shown solid
        /// red with a shadow; OnMouseLeave resets it.
        /// </summary>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            DesignerCanvas designer = GetDesignerCanvas();
            if (designer != null)
            {
                if (designer.IsDragging)
                {
                    if (designer.CheckConnection(this))
                        designer.dragLine.Stroke = Brushes.Lime;
                    else
                        designer.dragLine.Stroke = Brushes.Red;
                }
            }
            Line line = null;
            if (ConnectionLine != null)
                line = ConnectionLine;
            else if (ConnectedObject!=null)
                line = ConnectedObject.ConnectionLine;

            if (line != null)
            {
                DropShadowEffect effect = new DropShadowEffect();
                effect.Color = Colors.Black;
                effect.BlurRadius = 6;
                effect.Direction = -314 - 132;
                effect.ShadowDepth = -2;
                line.Effect = effect;
                line.Stroke = Brushes.Red;
                line.Opacity = 0.8;
                line.StrokeDashArray = null;
            }
            base.OnMouseEnter(e);
        }

        /// <summary>
        /// Puts the drag line back to black and gives the link line no effect, black, 0.5 opacity
        /// and the dash pattern 0, 0.5, 1.
        /// </summary>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            DesignerCanvas designer = GetDesignerCanvas();
            if (designer != null && designer.IsDragging)
            {
                designer.dragLine.Stroke = Brushes.Black;
            }
            Line line = null;
            if (ConnectionLine != null)
                line = ConnectionLine;
            else if (ConnectedObject != null)
                line = ConnectedObject.ConnectionLine;

            if (line != null)
            {
                line.Effect = null;
                line.Stroke = Brushes.Black;
                line.Opacity = 0.5;
                DoubleCollection dash = new DoubleCollection();
                dash.Add(0);
                dash.Add(0.5);
                dash.Add(1);
                line.StrokeDashArray = dash;
            }
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Maps each ConnectorType to an embedded PNG; all but Positioner are rotated by
        /// Info.RotationAngle. A type with no case yields null.
        /// </summary>
        private Image GetImageByType(ConnectorType type)
        {
            Image img = null;
            switch (type)
            {
                case ConnectorType.In:
                    img = ImageFromResource("Settings.Setup.Designer.images.input.png", Info.RotationAngle);
                    break;
                case ConnectorType.Out:
                    img = ImageFromResource("Settings.Setup.Designer.images.output.png", Info.RotationAngle);
                    break;
                case ConnectorType.InOut:
                    img = ImageFromResource("Settings.Setup.Designer.images.inout.png", Info.RotationAngle);
                    break;
                case ConnectorType.Positioner:
                    img = ImageFromResource("Settings.Setup.Designer.images.positioner.png");
                    break;
                case ConnectorType.Connected:
                    img = ImageFromResource("Settings.Setup.Designer.images.connected.png", Info.RotationAngle);
                    break;
            }
            return img;
        }

        /// <summary>
        /// Decodes the first frame of an embedded PNG from this class's assembly into an
        /// unstretched Image, rotated by angle about Info.RotationCenter taken as a fraction of the
        /// image size, so (0.5, 0.5) is the center. A missing resource or any exception yields
        /// null.
        /// </summary>
        private Image ImageFromResource(string name, double angle = 0)
        {
            try
            {
                Image img = null;
                Assembly a = this.GetType().Assembly;
                string[] names = a.GetManifestResourceNames();
                Stream stream = a.GetManifestResourceStream(name);
                if (stream != null)
                {
                    PngBitmapDecoder decoder = new PngBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat,
                        BitmapCacheOption.Default);
                    ImageSource imageSource = decoder.Frames[0];

                    img = new Image();
                    img.Source = imageSource;
                    img.SnapsToDevicePixels = true;
                    img.Stretch = Stretch.None;
                    RotateTransform rot = new RotateTransform(angle, 
                        imageSource.Width * Info.RotationCenter.X,imageSource.Height*Info.RotationCenter.Y);
                    img.RenderTransform = rot;
                }
                return img;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns only the decoded first frame, for swapping the source of an existing image; that
        /// image keeps the RenderTransform it got when created.
        /// </summary>
        private ImageSource GetImageSourceFromResource(ConnectorType type)
        {
            string name = "";
            switch (type)
            {
                case ConnectorType.In:
                    name = "Settings.Setup.Designer.images.input.png";
                    break;
                case ConnectorType.Out:
                    name = "Settings.Setup.Designer.images.output.png";
                    break;
                case ConnectorType.InOut:
                    name = "Settings.Setup.Designer.images.inout.png";
                    break;
                case ConnectorType.Positioner:
                    name = "Settings.Setup.Designer.images.positioner.png";
                    break;
                case ConnectorType.Connected:
                    name = "Settings.Setup.Designer.images.connected.png";
                    break;
            }

            ImageSource imageSource = null;
            Assembly a = this.GetType().Assembly;
            string[] names = a.GetManifestResourceNames();
            Stream stream = a.GetManifestResourceStream(name);
            if (stream != null)
            {
                PngBitmapDecoder decoder = new PngBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat,
                    BitmapCacheOption.Default);
                imageSource = decoder.Frames[0];
            }
            return imageSource;
        }

        /// <summary>
        /// The canvas is the logical Parent of the item in Info.Parent, so this is null unless that
        /// item is a FrameworkElement sitting directly in a DesignerCanvas.
        /// </summary>
        private DesignerCanvas GetDesignerCanvas()
        {
            FrameworkElement parent = Info.Parent as FrameworkElement;
            if (parent != null)
                return parent.Parent as DesignerCanvas;
            return null;
        }
    }
}
