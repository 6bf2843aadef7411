/*
 * A WPF content control that sits on a DesignerCanvas and holds one item's identity, canvas
 * position, z-order, rotation, flip state and connectors. The FlipHorizontal, FlipVertical and
 * RotationAngle setters store a private field, rebuild the whole RenderTransform through
 * SetTransformations, and then move the ends of attached lines with UpdateConnectionLines. Rotate
 * and FlipItem take a different path: they patch one transform inside the existing group through
 * SetTransformation. Connectors are shown as adorners on the layer above the content. Saving and
 * loading come in two steps: ReadXml/WriteXml handle the item's attributes, and
 * ReadXmlConnectors/WriteXmlConnectors handle a child Connectors element, whose links are read
 * only as text records into connectorsFromFile.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using System.Windows.Documents;

using System.IO;
using System.Reflection;

using System.Xml;

namespace PeldaRa.Designer
{
    /// <summary>
    /// DesignerItem_Loaded looks up these part names. If a template lacks them, dragThumb and
    /// resizeThumb stay null.
    /// </summary>
    [TemplatePart(Name = "PART_DragThumb", Type = typeof(PeldaRa.Designer.Classes.DragThumb))]
    [TemplatePart(Name = "PART_ResizeDecorator", Type = typeof(Control))]
    [TemplatePart(Name = "PART_ContentPresenter", Type = typeof(ContentPresenter))]
    public class DesignerItem : ContentControl
    {
        /// <summary>
        /// Both thumbs are set only in DesignerItem_Loaded, and only when the content presenter
        /// already has a visual child.
        /// </summary>
        Classes.DragThumb dragThumb = null;
        Control resizeThumb = null;
        Guid id;
        /// <summary>
        /// This default of 5 matches the ZIndex fallback that ReadXml uses when the attribute is
        /// missing.
        /// </summary>
        int zIndex = 5;
        Point position = new Point();
        bool flipHorizontal = false;
        bool flipVertical = false;
        double rotationAngle = 0;
        internal Point rotationCenter = new Point();
        bool isAdornerLayerVisible = false;

        /// <summary>
        /// These are the live connectors. CreateAdornerLayer adds them as adorners, and the
        /// connection methods below walk them.
        /// </summary>
        List<Classes.Connector> connectors = new List<Classes.Connector>();
        /// <summary>
        /// Holds links read by ReadXmlConnectors as plain names and IDs. The list is cleared at the
        /// start of each read.
        /// </summary>
        internal List<ConnectionFromFileStruct> connectorsFromFile = new List<ConnectionFromFileStruct>();

        #region Event

        public event RoutedEventHandler Click;

        /// <summary>
        /// The sender passed to handlers is null. The item itself is the Source of the event args,
        /// so handlers must read e.Source.
        /// </summary>
        internal void DoClick()
        {
            if (Click != null) Click(null, new RoutedEventArgs(null, this));
        }

        #endregion

        #region Property

        public DesignerCanvas Designer
        {
            // Returns null when the logical parent is not a DesignerCanvas.
            get { return Parent as DesignerCanvas; }
        }

        public string HardwareID { get; set; }

        public Guid ID
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// CheckConnection compares this value against a connector's accepted ConnectionTypes.
        /// </summary>
        public ItemTypes Group { get; set; }

        public int ZIndex
        {
            get { return zIndex; }
            set 
            { 
                zIndex = value;
                // Also sets the attached Panel.ZIndex, so the parent panel redraws the items in
                // the new order.
                Panel.SetZIndex(this, zIndex);
            }
        }
        
        public Point Position 
        {
            // Reads the attached Canvas.Left/Top on every call, so the result follows moves made
            // by AddPosition. If those were never set, the point is NaN;NaN.
            get { 
                position.X = Canvas.GetLeft(this);
                position.Y = Canvas.GetTop(this);
                return position;
            }
            set
            {
                position = value;
                Canvas.SetLeft(this, position.X);
                Canvas.SetTop(this, position.Y);
            }
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public bool CanResize
        {
            get { return (bool)GetValue(CanResizeProperty); }
            set { SetValue(CanResizeProperty, value); }
        }

        public bool CanRotate
        {
            get { return (bool)GetValue(CanRotateProperty); }
            set { SetValue(CanRotateProperty, value); }
        }

        public bool FlipHorizontal
        {
            get { return flipHorizontal; }
            set 
            {
                flipHorizontal = value;
                SetTransformations();
                UpdateConnectionLines();
            }
        }

        public bool FlipVertical
        {
            get { return flipVertical; }
            set 
            {
                flipVertical = value;
                SetTransformations();
                UpdateConnectionLines();
            }
        }

        /// <summary>
        /// The value is ignored entirely while CanRotate is false. It is wrapped only once and only
        /// from above: 370 becomes 10, 725 becomes 365, and negative angles are kept as given.
        /// </summary>
        public double RotationAngle
        {
            get { return rotationAngle; }
            set 
            {
                if (CanRotate)
                {
                    rotationAngle = value;
                    if (rotationAngle >= 360) rotationAngle -= 360;
                    SetTransformations();
                    UpdateConnectionLines();
                }
            }
        }

        public virtual Point RotationCenter
        {
            get {
                // This is half of GetDesiredSize, in the item's own coordinates. For example, a
                // 64x32 image gives (32,16). Empty content gives (0,0).
                Size size = this.GetDesiredSize();
                return new Point(size.Width * 0.5, size.Height * 0.5);
            }
        }

        public virtual Point CenterPosition
        {
            get {
                // Content must be a UIElement, or root is null here. The content's DesiredSize is
                // 0x0 until it has been measured.
                UIElement root = this.Content as UIElement;
                return new Point(root.DesiredSize.Width * 0.5, root.DesiredSize.Height * 0.5);
            }
        }

        public bool IsAdornerLayerVisible 
        { 
            get { return isAdornerLayerVisible; }
            set
            {
                isAdornerLayerVisible = value;
                // Visibility is set on the whole adorner layer found above the content. That
                // affects every adorner in that layer, not only this item's connectors.
                if (isAdornerLayerVisible) ShowAdornerLayer();
                else HideAdornerLayer();
            }
        }

        public List<Classes.Connector> Connectors 
        { 
            get { return connectors; }
            set { connectors = value; }
        }

        #endregion
        #region static method

        /// <summary>
        /// All three flags default to false. SetTransformations and Rotate also overwrite CanResize
        /// as the rotation changes.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(DesignerItem), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty CanResizeProperty =
                DependencyProperty.Register("CanResize", typeof(bool), typeof(DesignerItem), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty CanRotateProperty =
                DependencyProperty.Register("CanRotate", typeof(bool), typeof(DesignerItem), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// This attached property has no default metadata, so GetDragThumbTemplate returns null
        /// when it is unset.
        /// </summary>
        public static readonly DependencyProperty DragThumbTemplateProperty =
            DependencyProperty.RegisterAttached("DragThumbTemplate",
                                                typeof(ControlTemplate),
                                                typeof(DesignerItem));

        public static ControlTemplate GetDragThumbTemplate(UIElement element)
        {
            return (ControlTemplate)element.GetValue(DragThumbTemplateProperty);
        }

        public static void SetDragThumbTemplate(UIElement element, ControlTemplate value)
        {
            element.SetValue(DragThumbTemplateProperty, value);
        }

        static DesignerItem()
        {
            // Points the default style key at this type, so the theme style for DesignerItem
            // supplies the template with the PART_ elements.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DesignerItem), new FrameworkPropertyMetadata(typeof(DesignerItem)));
        }

        #endregion

        /// <summary>
        /// Holds the value of CanResize at load time, before any rotation turns it off. Rotate(0)
        /// uses it to restore resizing, and WriteXml uses it to keep saving Size for rotated items.
        /// </summary>
        bool canResize = false;

        /// <summary>
        /// The item cannot take focus. Moving the mouse over it selects it whenever the parent
        /// canvas allows selection.
        /// </summary>
        public DesignerItem(Guid id)
        {
            this.id = id;
            Group = ItemTypes.Undefined;

            this.Focusable = false;
            this.Loaded += new RoutedEventHandler(DesignerItem_Loaded);
            this.MouseEnter += delegate(object obj, System.Windows.Input.MouseEventArgs args) 
            {
                DesignerCanvas Designer = this.Parent as DesignerCanvas;
                if(Designer != null)
                {
                    if(Designer.CanSelect) Designer.SelectItem(this);
                }
            };
        }

        public DesignerItem()
            : this(Guid.NewGuid())
        {
        }

        /// <summary>
        /// VisualTreeHelper.GetChild throws when the presenter has no children yet. The empty catch
        /// absorbs that and leaves both thumb fields null. The canResize snapshot is still taken in
        /// every case.
        /// </summary>
        void DesignerItem_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.Template != null)
            {
                ContentPresenter contentPresenter =
                   this.Template.FindName("PART_ContentPresenter", this) as ContentPresenter;

                if (contentPresenter != null)
                {
                    try
                    {
                        UIElement element = VisualTreeHelper.GetChild(contentPresenter, 0) as UIElement;
                        if (element != null)
                        {
                            this.dragThumb = this.Template.FindName("PART_DragThumb", this) as Classes.DragThumb;
                            this.resizeThumb = this.Template.FindName("PART_ResizeDecorator", this) as Control;
                        }
                    }
                    catch
                    {
                    }
                }
            }
            canResize = CanResize;
        }

        /// <summary>
        /// In the base class this hook builds no content and returns null.
        /// </summary>
        public virtual UIElement CreateContent()
        {
            return null;
        }

        public virtual void CreateConnectorList()
        {
        }

        /// <summary>
        /// The inConnector argument is not used here. Both branches return the only out connector,
        /// so the result depends solely on there being exactly one. With zero or several out
        /// connectors, it returns null.
        /// </summary>
        public virtual Classes.Connector GetOutConnectorByState(Classes.Connector inConnector)
        {
            if(GetInConnectors().Count == 1 && GetOutConnectors().Count == 1)
            {
                return GetOutConnectors()[0];
            }
            else if(GetOutConnectors().Count == 1)
            {
                return GetOutConnectors()[0];
            }

            return null;
        }

        /// <summary>
        /// Returns the first connector whose name matches exactly, or null if there is none.
        /// </summary>
        public Classes.Connector GetConnectorByName(string name)
        {
            foreach (Classes.Connector item in Connectors)
            {
                if (item.Info.Name == name) return item;
            }
            return null;
        }

        /// <summary>
        /// Matching is a case-sensitive substring test, so the trailing space in "in " matters. "in
        /// 1" matches and "input" does not, but "main 1" also matches.
        /// </summary>
        public List<Classes.Connector> GetConnectors(string text)
        {
            List<Classes.Connector> retVal = new List<Classes.Connector>();
            foreach (Classes.Connector item in Connectors)
            {
                if(item.Info.Name.Contains(text)) retVal.Add(item);
            }
            return retVal;
        }

        public List<Classes.Connector> GetInConnectors()
        {
            return GetConnectors("in ");
        }

        public List<Classes.Connector> GetOutConnectors()
        {
            return GetConnectors("out ");
        }

        /// <summary>
        /// Returns true only when the connector has Info and belongs to a DesignerItem, and one of
        /// its ConnectionTypes equals this item's Group. An empty ConnectionTypes gives false. The
        /// owning item is not compared with this one.
        /// </summary>
        public virtual bool CheckConnection(Classes.Connector connector)
        {
            if (connector == null) return false;
            if (connector.Info == null) return false;

            DesignerItem parent = connector.Info.Parent as DesignerItem;
            if (parent == null) return false;

            foreach (ItemType type in connector.Info.ConnectionTypes)
            {
                if (type.Type == Group) return true;
            }

            return false;
        }

        /// <summary>
        /// Breaks only those links where neither end holds a ConnectionLine. Both ends are cleared,
        /// including the connector on the other item.
        /// </summary>
        public void CheckDisconnect()
        {
            foreach (Classes.Connector item in Connectors)
            {
                if (item.ConnectedObject != null)
                {
                    if(item.ConnectionLine == null && item.ConnectedObject.ConnectionLine == null)
                    {
                        item.ConnectedObject.ConnectedObject = null;
                        item.ConnectedObject = null;
                    }
                }
            }
        }

        /// <summary>
        /// A line belongs to one end of a link. Whichever side holds it becomes connector1, and the
        /// line is drawn from that side's end to the other side's end.
        /// </summary>
        public void UpdateConnectionLines()
        {
            Classes.Connector connector1 = null;
            Classes.Connector connector2 = null;
            foreach (Classes.Connector item in Connectors)
            {
                if (item.ConnectedObject != null)
                {
                    if (item.ConnectionLine != null)
                    {
                        connector1 = item;
                        connector2 = item.ConnectedObject;
                    }
                    else if (item.ConnectedObject.ConnectionLine != null)
                    {
                        connector1 = item.ConnectedObject;
                        connector2 = item;
                    }

                    if (connector1 != null && connector2 != null)
                    {
                        Point nfrom = connector1.GetAbsolutPositionConnectorEnd();
                        Point nto = connector2.GetAbsolutPositionConnectorEnd();

                        // Only the owner's line is changed. X1/Y1 is always the owning connector's
                        // end.
                        connector1.ConnectionLine.X1 = nfrom.X;
                        connector1.ConnectionLine.Y1 = nfrom.Y;
                        connector1.ConnectionLine.X2 = nto.X;
                        connector1.ConnectionLine.Y2 = nto.Y;
                    }
                }
            }
        }

        /// <summary>
        /// Clears the link on both sides. The ConnectionLine objects themselves are left untouched.
        /// </summary>
        public void Disconnect()
        {
            foreach (Classes.Connector item in Connectors)
            {
                if (item.ConnectedObject != null)
                {
                    item.ConnectedObject.ConnectedObject = null;
                    item.ConnectedObject = null;
                }
            }
        }

        #region Adorner Layer

        /// <summary>
        /// Adds each connector as an adorner on the layer above Content. It returns quietly when
        /// there is no layer, and the empty catch swallows any failure from Add.
        /// </summary>
        public void CreateAdornerLayer()
        {
            try
            {
                AdornerLayer layer = GetAdornerLayer();
                if (layer == null) return;

                foreach (Classes.Connector connector in connectors)
                {
                    layer.Add(connector);
                }
            }
            catch
            {
            }
        }

        public void ShowAdornerLayer()
        {
            AdornerLayer layer = GetAdornerLayer();
            if (layer == null) return;

            layer.Visibility = Visibility.Visible;
        }

        public void HideAdornerLayer()
        {
            AdornerLayer layer = GetAdornerLayer();
            if (layer == null) return;
            layer.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Searches upward from Content. Returns null when Content is not a Visual or when no
        /// adorner layer lies above it.
        /// </summary>
        public AdornerLayer GetAdornerLayer()
        {
            Visual root = Content as Visual;
            if (root == null) return null;
            return AdornerLayer.GetAdornerLayer(root);
        }



        #endregion

        /// <summary>
        /// Adds the offset to the current attached Left/Top. For example, (100,50) plus (10,-5)
        /// gives (110,45). Unset coordinates are NaN and stay NaN.
        /// </summary>
        public void AddPosition(Point addPosition)
        {
            double left = Canvas.GetLeft(this);
            double top = Canvas.GetTop(this);

            left += addPosition.X;
            top += addPosition.Y;

            Canvas.SetLeft(this, left);
            Canvas.SetTop(this, top);
        }

        /// <summary>
        /// Angle 0 removes the RotateTransform and gives back resizing only if the item was
        /// resizable at load. Any other angle adds or updates a rotation about RotationCenter and
        /// turns resizing off. The rotationAngle field is not changed, so RotationAngle and
        /// WriteXml keep the earlier value.
        /// </summary>
        public void Rotate(double angle)
        {
            UIElement root = Content as UIElement;
            if (CanRotate && root != null)
            {
                if (angle == 0)
                {
                    RemoveTransformation(typeof(RotateTransform));
                    if (canResize) CanResize = true;
                }
                else
                {
                    RotateTransform transform = new RotateTransform(angle, RotationCenter.X, RotationCenter.Y);
                    SetTransformation(transform);
                    CanResize = false;
                }
            }
        }

        public void FlipItem()
        {
            UIElement root = Content as UIElement;
            if (root != null)
            {
                // Combines the two flags into one case; both flags together give Both.
                eFlip flip = eFlip.None;
                if (flipHorizontal && flipVertical)
                    flip = eFlip.Both;
                else if (flipHorizontal)
                    flip = eFlip.Horizontal;
                else if (flipVertical)
                    flip = eFlip.Vertical;

                // Mirrors about the centre of the content's desired size, not about RotationCenter
                // as SetTransformations does.
                ScaleTransform transform = new ScaleTransform(1, 1, CenterPosition.X, CenterPosition.Y);

                switch (flip)
                {
                    // This case resets the scale explicitly, so clearing both flags undoes an
                    // earlier flip of the existing ScaleTransform.
                    case eFlip.None:
                        transform.ScaleX = 1;
                        transform.ScaleY = 1;
                        break;
                    case eFlip.Horizontal:
                        transform.ScaleX = -1;
                        break;
                    case eFlip.Vertical:
                        transform.ScaleY = -1;
                        break;
                    case eFlip.Both:
                        transform.ScaleX = -1;
                        transform.ScaleY = -1;
                        break;
                }

                SetTransformation(transform);
            }
        }

        /// <summary>
        /// Returns null when nothing is flipped or when Content is not a UIElement.
        /// </summary>
        internal ScaleTransform GetFlipTransformation()
        {
            UIElement root = Content as UIElement;
            if (root != null)
            {
                eFlip flip = eFlip.None;
                if (flipHorizontal && flipVertical)
                    flip = eFlip.Both;
                else if (flipHorizontal)
                    flip = eFlip.Horizontal;
                else if (flipVertical)
                    flip = eFlip.Vertical;

                if (flip == eFlip.None) return null;

                // No center is set here: DragThumb maps drag offsets with this transform, and
                // SetTransformations mirrors about the rotation center.
                ScaleTransform transform = new ScaleTransform(1, 1);

                switch (flip)
                {
                    case eFlip.None:
                        transform.ScaleX = 1;
                        transform.ScaleY = 1;
                        break;
                    case eFlip.Horizontal:
                        transform.ScaleX = -1;
                        break;
                    case eFlip.Vertical:
                        transform.ScaleY = -1;
                        break;
                    case eFlip.Both:
                        transform.ScaleX = -1;
                        transform.ScaleY = -1;
                        break;
                }
                return transform;
            }
            return null;
        }

        /// <summary>
        /// Builds a new group on every call, which discards any transforms that SetTransformation
        /// had added. A rotation is added whenever CanRotate is set, even at 0 degrees, and angle 0
        /// makes the item resizable without checking canResize. Children apply in order: first the
        /// rotation, then the mirror.
        /// </summary>
        public void SetTransformations()
        {
            TransformGroup group = new TransformGroup();
            if (CanRotate)
            {
                group.Children.Add(new RotateTransform(RotationAngle, RotationCenter.X, RotationCenter.Y));
                if (RotationAngle == 0) CanResize = true;
                else CanResize = false;
            }
            // The mirror is made about the rotation center, so the item flips in place.
            ScaleTransform transform = GetFlipTransformation();
            if (transform != null) group.Children.Add(new ScaleTransform(transform.ScaleX, transform.ScaleY, RotationCenter.X, RotationCenter.Y));

            this.RenderTransform = group;
        }

        /// <summary>
        /// Only exact RotateTransform and ScaleTransform types are handled; other transforms are
        /// dropped. If one of the same type already exists it is updated in place, so the group
        /// keeps at most one of each.
        /// </summary>
        public void SetTransformation(Transform transform)
        {
            TransformGroup group = this.RenderTransform as TransformGroup;
            // A RenderTransform that is not a group is replaced here by a new empty group.
            if (group == null)
            {
                group = new TransformGroup();
            }

            if (transform.GetType() == typeof(RotateTransform))
            {
                RotateTransform rotateTransform = FindTransformation(typeof(RotateTransform)) as RotateTransform;
                if (rotateTransform == null)
                {
                    group.Children.Add(transform);
                }
                else
                {
                    rotateTransform.Angle = ((RotateTransform)transform).Angle;
                    rotateTransform.CenterX = ((RotateTransform)transform).CenterX;
                    rotateTransform.CenterY = ((RotateTransform)transform).CenterY;
                }
            }
            else if (transform.GetType() == typeof(ScaleTransform))
            {
                ScaleTransform scaleTransform = FindTransformation(typeof(ScaleTransform)) as ScaleTransform;
                if (scaleTransform == null)
                {
                    group.Children.Add(transform);
                }
                else
                {
                    scaleTransform.ScaleX = ((ScaleTransform)transform).ScaleX;
                    scaleTransform.ScaleY = ((ScaleTransform)transform).ScaleY;
                    scaleTransform.CenterX = ((ScaleTransform)transform).CenterX;
                    scaleTransform.CenterY = ((ScaleTransform)transform).CenterY;
                }
            }
            this.RenderTransform = group;
            // Asks the layout system to measure the item again after the transform change.
            this.InvalidateMeasure();
        }

        public void RemoveTransformation(Type type)
        {
            TransformGroup group = this.RenderTransform as TransformGroup;
            if (group == null) return;

            object transform = FindTransformation(type);
            group.Children.Remove((Transform)transform);
        }

        /// <summary>
        /// Returns the first child whose type matches exactly; subclasses of the type do not match.
        /// Returns null when RenderTransform is not a group.
        /// </summary>
        public object FindTransformation(Type type)
        {
            TransformGroup group = this.RenderTransform as TransformGroup;
            if (group == null) return null;

            foreach (Transform transform in group.Children)
            {
                if (transform.GetType() == type) return transform;
            }

            return null;
        }

        /// <summary>
        /// The name must be the full manifest resource name in the assembly of the runtime type.
        /// Only the first frame is decoded, as PNG. Returns null if the resource is missing or
        /// cannot be decoded.
        /// </summary>
        public Image GetImageFromResource(string name)
        {
            try
            {
                Image image = null;
                Assembly asm = this.GetType().Assembly;

                string[] names = asm.GetManifestResourceNames();

                Stream myStream = asm.GetManifestResourceStream(name);
                if (myStream != null)
                {
                    PngBitmapDecoder decoder = new PngBitmapDecoder(myStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                    ImageSource imageSource = decoder.Frames[0];

                    image = new Image();
                    image.Source = imageSource;
                    image.SnapsToDevicePixels = true;
                    image.Stretch = System.Windows.Media.Stretch.Fill;
                    // The image does not take mouse hits, so hit-testing passes through it to
                    // whatever lies beneath.
                    image.IsHitTestVisible = false;
                }
                return image;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The element must already be laid out with a nonzero ActualWidth and ActualHeight,
        /// because those become the bitmap's pixel size. Rendering at 90 DPI makes the source
        /// larger in device-independent units: 90 pixels become 96 units wide.
        /// </summary>
        public Image ImageFromFrameworkElement(FrameworkElement controlToRender)
        {
            RenderTargetBitmap w = new RenderTargetBitmap((int)controlToRender.ActualWidth, (int)controlToRender.ActualHeight, 90, 90, PixelFormats.Default);
            var c = (Visual)controlToRender;
            w.Render(c);

            Image result = new Image();
            result.Source = w;
            result.Stretch = Stretch.None;
            result.Measure(new System.Windows.Size((int)controlToRender.ActualWidth, (int)controlToRender.ActualHeight));
            Size size = result.DesiredSize;
            result.Arrange(new Rect(new Point(0, 0), size));

            return result;
        }

        /// <summary>
        /// An Image returns its source size. A Grid is measured by its first child only when that
        /// child is an Image, and otherwise gives 0x0. Other content returns its DesiredSize, which
        /// is 0x0 before layout.
        /// </summary>
        public Size GetDesiredSize()
        {
            UIElement root = Content as UIElement;
            if (root == null) return new Size();

            if (root is Image)
            {
                return new Size((root as Image).Source.Width, (root as Image).Source.Height);
            }
            else if (root is Grid)
            {
                Grid grid = root as Grid;
                if (grid.Children.Count > 0 && grid.Children[0] is Image)
                {
                    return new Size((grid.Children[0] as Image).Source.Width, (grid.Children[0] as Image).Source.Height);
                }
                else
                {
                    return new Size();
                }
            }
            else
            {
                return new Size(root.DesiredSize.Width, root.DesiredSize.Height);
            }
        }

        /// <summary>
        /// Returns false and changes nothing when Type is missing. A GUID string that is present
        /// but malformed makes the Guid constructor throw.
        /// </summary>
        public virtual bool ReadXml(XmlTextReader xmlIn)
        {
            string type = PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "Type", "");

            if (type == "") return false;

            HardwareID = PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "ID", "");

            string GUID = PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "GUID", "");
            if (GUID == "") ID = Guid.NewGuid();
            else ID = new Guid(GUID);

            Position = (Point)PeldaRa.Library.Tools.XML.ConvertFromString(typeof(Point), PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "Position", "0;0"));
            // The rotation and flip fields are set directly, which bypasses the setters. No
            // transform is applied and no line is moved here; SetTransformations has to run
            // afterwards for them to show.
            rotationAngle = PeldaRa.Library.Tools.XML.StringToDouble(PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "RotationAngle", "0"));
            rotationCenter = (Point)PeldaRa.Library.Tools.XML.ConvertFromString(typeof(Point), PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "RotationCenter", "0;0"));

            flipHorizontal = (bool)PeldaRa.Library.Tools.XML.ConvertFromString(typeof(bool), PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "FlipHorizontal", "False"));
            flipVertical = (bool)PeldaRa.Library.Tools.XML.ConvertFromString(typeof(bool), PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "FlipVertical", "False"));

            // This goes through the property, so the panel's z-order is applied at once.
            ZIndex = (int)PeldaRa.Library.Tools.XML.ConvertFromString(typeof(int), PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "ZIndex", "5"));

            Point DesiredSize = (Point)PeldaRa.Library.Tools.XML.ConvertFromString(typeof(Point), PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "DesiredSize", "0;0"));
            // -1;-1 marks a missing Size. WriteXml writes Size only for resizable items, so other
            // items keep the size their template gives them.
            Point Size = (Point)PeldaRa.Library.Tools.XML.ConvertFromString(typeof(Point), PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "Size", "-1;-1"));

            // Only exactly -1 is skipped. Other values that Width rejects, such as negative ones,
            // throw inside the empty catch and are ignored.
            try
            {
                if (Size.X != -1 && Size.Y != -1)
                {
                    this.Width = Size.X;
                    this.Height = Size.Y;
                }
            }
            catch
            {
            }


            return true;
        }

        public virtual bool WriteXml(XmlTextWriter xmlOut)
        {
            // Type holds the runtime class name, and ReadXml requires it to be present. The ID
            // attribute stores HardwareID, while GUID stores the item's ID.
            xmlOut.WriteAttributeString("Type", this.GetType().Name);
            xmlOut.WriteAttributeString("ID", HardwareID);
            xmlOut.WriteAttributeString("GUID", ID.ToString());
            xmlOut.WriteAttributeString("Position", PeldaRa.Library.Tools.XML.ConvertToString(Position));
            // Size is also written for items that were resizable at load but are now rotated,
            // because rotation sets CanResize to false.
            if (CanResize || canResize)
                xmlOut.WriteAttributeString("Size", PeldaRa.Library.Tools.XML.ConvertToString(new Point(ActualWidth, ActualHeight)));
            xmlOut.WriteAttributeString("RotationAngle", PeldaRa.Library.Tools.XML.DoubleToString(RotationAngle, false));
            // This is the value computed from the desired size. ReadXml reads it back into the
            // rotationCenter field.
            xmlOut.WriteAttributeString("RotationCenter", PeldaRa.Library.Tools.XML.ConvertToString(RotationCenter));

            xmlOut.WriteAttributeString("FlipHorizontal", PeldaRa.Library.Tools.XML.ConvertToString(flipHorizontal));
            xmlOut.WriteAttributeString("FlipVertical", PeldaRa.Library.Tools.XML.ConvertToString(flipVertical));

            xmlOut.WriteAttributeString("ZIndex", PeldaRa.Library.Tools.XML.ConvertToString(ZIndex));

            xmlOut.WriteAttributeString("DesiredSize", PeldaRa.Library.Tools.XML.ConvertToString(new Point(ActualWidth, ActualHeight)));

            return true;
        }

        /// <summary>
        /// The reader moves to the Connectors element and reads Count, then steps through exactly
        /// that many child elements. MoveToEndElement runs only when Count is above 0.
        /// </summary>
        public virtual bool ReadXmlConnectors(XmlTextReader xmlIn)
        {
            connectorsFromFile.Clear();

            PeldaRa.Library.Tools.XML.MoveToNextElement(xmlIn);

            int Count = (int)PeldaRa.Library.Tools.XML.ConvertFromString(typeof(int), PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "Count", "0"));
            if (Count > 0)
            {
                for (int i = 0; i < Count; i++)
                {
                    PeldaRa.Library.Tools.XML.MoveToNextElement(xmlIn);

                    ConnectionFromFileStruct item = new ConnectionFromFileStruct();
                    // A Connector element that holds no link has no attributes, so all three
                    // fields come back as empty strings.
                    item.ConnectorName = PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "ConnectorName", "");
                    item.ConnectedObjectID = PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "ConnectedObjectID", "");
                    item.ConnectedObjectConnectorName = PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "ConnectedObjectConnectorName", "");

                    connectorsFromFile.Add(item);
                }
                PeldaRa.Library.Tools.XML.MoveToEndElement(xmlIn, "Connectors");
            }
            return true;
        }

        /// <summary>
        /// Writes one Connector element for every connector, including empty elements for
        /// unconnected ones. That keeps Count equal to the number of elements the reader loops
        /// over.
        /// </summary>
        public virtual bool WriteXmlConnectors(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("Connectors");
            xmlOut.WriteAttributeString("Count", Connectors.Count.ToString());

            foreach (Classes.Connector item in Connectors)
            {
                xmlOut.WriteStartElement("Connector");
                DesignerItem parent = item.Info.Parent as DesignerItem;
                Classes.Connector connector = item.Info.ConnectedObject;


                // The link is taken from Info.ConnectedObject, not from the connector's own
                // ConnectedObject.
                if (item.Info.ConnectedObject != null)
                {
                    DesignerItem connectedParent = item.Info.ConnectedObject.Info.Parent as DesignerItem;

                    xmlOut.WriteAttributeString("ConnectorName", item.Info.Name);
                    // The other item is identified by its HardwareID, not by its GUID.
                    xmlOut.WriteAttributeString("ConnectedObjectID", connectedParent.HardwareID);
                    xmlOut.WriteAttributeString("ConnectedObjectConnectorName", item.Info.ConnectedObject.Info.Name);
                }

                xmlOut.WriteEndElement();
            }
            xmlOut.WriteEndElement();
            return true;
        }
    }

    /// <summary>
    /// Holds one saved link as text: this item's connector name, the HardwareID of the other item,
    /// and the other item's connector name.
    /// </summary>
    public class ConnectionFromFileStruct
    {
        public string ConnectorName = "";
        public string ConnectedObjectID = "";
        public string ConnectedObjectConnectorName = "";

        public ConnectionFromFileStruct()
        {
        }
    }
}
