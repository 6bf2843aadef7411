using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Xml;
using PeldaRa.Designer.Classes;
using PeldaRa.Designer.Objects;
using PeldaRa.Library.Tools;

namespace PeldaRa.Designer
{
    /// <summary>
    /// Canvas of the assembly designer: holds the designer items, the lines between their
    /// connectors and the selection, loads and saves the drawing (".assembly" files) and follows the
    /// light from a light source through the connected items. Items are dropped on it from the tool
    /// palette as "siwpdata" (a WrapPanelObject whose Item is the prototype).
    /// </summary>
    public class DesignerCanvas : Canvas
    {
        #region Events

        public event RoutedEventHandler DocumentIsLoaded;
        public event RoutedEventHandler DocumentIsChanged;
        /// <summary>Source is the clicked item, or null for a click on empty space.</summary>
        public event RoutedEventHandler Click;
        public event SelectionChangedHandler SelectionChanged;
        /// <summary>Source is the new item made from the dropped palette entry.</summary>
        public event RoutedEventHandler ObjectIsDropped;

        #endregion

        #region Properties

        /// <summary>Items can be moved, connected and dropped (the assembly designer); off shows the drawing only.</summary>
        public bool IsEditable { get; set; }

        /// <summary>Set while the left button is held on empty space: items the mouse passes are selected.</summary>
        public bool CanSelect { get; set; }

        /// <summary>A single item dragged with the mouse snaps its centre to this grid.</summary>
        public bool UseRaster { get; set; }
        public Point Raster { get; set; }

        /// <summary>The line drawn from a connector while a new connection is dragged.</summary>
        public Line dragLine = null;
        private Connector dragConnector = null;

        public bool IsDragging
        {
            get { return dragLine != null; }
        }

        public List<DesignerItem> DesignerItems
        {
            get { return Children.OfType<DesignerItem>().ToList(); }
        }

        /// <summary>A copy, so that callers may remove items while they walk it.</summary>
        public List<DesignerItem> SelectedItems
        {
            get { return Children.OfType<DesignerItem>().Where(i => i.IsSelected).ToList(); }
        }

        public List<SpectrometerObject> SpectrometerObjects
        {
            get { return Children.OfType<SpectrometerObject>().ToList(); }
        }

        #endregion

        public DesignerCanvas()
        {
            IsEditable = true;
            UseRaster = true;
            Raster = new Point(20, 20);
            AllowDrop = true;
            Focusable = true;
            Background = Brushes.White;
        }

        #region Items

        public DesignerItem DesignerItemByID(string hardwareID)
        {
            return DesignerItems.FirstOrDefault(i => i.HardwareID == hardwareID);
        }

        /// <summary>The spectrometer item of the palette ID "serialnumber;port".</summary>
        public SpectrometerObject GetSpectrometerByHardwareID(string serialnumber, string comPort)
        {
            return DesignerItemByID(serialnumber + ";" + comPort) as SpectrometerObject;
        }

        public void SelectItem(DesignerItem item)
        {
            if (item == null || item.IsSelected) return;
            item.IsSelected = true;
            OnSelectionChanged();
        }

        private void ClearSelection()
        {
            foreach (DesignerItem item in SelectedItems) item.IsSelected = false;
            OnSelectionChanged();
        }

        public void RemoveItem(DesignerItem item)
        {
            if (item == null) return;
            item.Disconnect();
            RemoveAdorners(item);
            Children.Remove(item);
            OnSelectionChanged();
            IsChanged();
        }

        private static void RemoveAdorners(DesignerItem item)
        {
            foreach (Connector connector in item.Connectors)
            {
                AdornerLayer layer = VisualTreeHelper.GetParent(connector) as AdornerLayer;
                if (layer != null) layer.Remove(connector);
            }
        }

        /// <summary>Raises DocumentIsChanged.</summary>
        public void IsChanged()
        {
            if (DocumentIsChanged != null) DocumentIsChanged(this, new RoutedEventArgs(null, this));
        }

        private void OnSelectionChanged()
        {
            if (SelectionChanged != null) SelectionChanged(new SelectionChangedEventArgs(SelectedItems));
        }

        /// <summary>Lays the drawing out and puts every connection line on its connectors again.</summary>
        public void UpdateDesigner()
        {
            UpdateLayout();
            foreach (DesignerItem item in DesignerItems) item.UpdateConnectionLines();
        }

        /// <summary>A new item of the prototype's class with its IDs and its Type (which builds the content).</summary>
        private static DesignerItem CreateItem(DesignerItem prototype)
        {
            DesignerItem item = (DesignerItem)Activator.CreateInstance(prototype.GetType());
            item.ID = prototype.ID;
            item.HardwareID = prototype.HardwareID;
            System.Reflection.PropertyInfo type = prototype.GetType().GetProperty("Type");
            if (type != null) type.SetValue(item, type.GetValue(prototype, null), null);
            return item;
        }

        /// <summary>Gives a new item its content and connectors and puts it on the canvas.</summary>
        private void AddItem(DesignerItem item)
        {
            if (item.Content == null) item.Content = item.CreateContent();
            item.CreateConnectorList();
            Children.Add(item);
        }

        #endregion

        #region Connections

        public void CreateDragLine(Connector connector, Point position)
        {
            RemoveDragLine();
            if (!IsEditable) return;
            dragConnector = connector;
            Point start = connector.GetAbsolutPositionConnectorEnd();
            dragLine = new Line { X1 = start.X, Y1 = start.Y, X2 = position.X, Y2 = position.Y, Stroke = Brushes.Black, StrokeThickness = 1, IsHitTestVisible = false };
            Children.Add(dragLine);
        }

        /// <summary>Ends the drag line; the connector it started from stays for ConnectObjects.</summary>
        public void RemoveDragLine()
        {
            if (dragLine != null) Children.Remove(dragLine);
            dragLine = null;
        }

        /// <summary>
        /// True when the dragged connection may end on this connector: another item, a free
        /// connector, an output meeting an input, and one of the two items accepted by the other's
        /// connector (its Group among the connector's ConnectionTypes).
        /// </summary>
        public bool CheckConnection(Connector connector)
        {
            if (dragConnector == null || connector == null || connector == dragConnector) return false;
            DesignerItem from = dragConnector.Info.Parent as DesignerItem;
            DesignerItem to = connector.Info.Parent as DesignerItem;
            if (from == null || to == null || from == to || connector.ConnectedObject != null) return false;

            ConnectorType a = dragConnector.Info.Direction, b = connector.Info.Direction;
            bool directions = a == ConnectorType.InOut || b == ConnectorType.InOut || a == ConnectorType.Positioner || b == ConnectorType.Positioner
                || (a == ConnectorType.Out && b == ConnectorType.In) || (a == ConnectorType.In && b == ConnectorType.Out);
            return directions && (to.CheckConnection(dragConnector) || from.CheckConnection(connector));
        }

        /// <summary>Connects the connector the drag line started from with this one, when allowed.</summary>
        public void ConnectObjects(Connector connector)
        {
            Connector from = dragConnector;
            bool allowed = CheckConnection(connector);
            dragConnector = null;
            if (!allowed) return;

            Link(from, connector);
            (from.Info.Parent as DesignerItem).UpdateConnectionLines();
            IsChanged();
        }

        /// <summary>Links two connectors both ways; the first one owns the line.</summary>
        private void Link(Connector owner, Connector other)
        {
            owner.ConnectedObject = other;
            other.ConnectedObject = owner;
            owner.ConnectionLine = CreateConnectionLine();
            Children.Add(owner.ConnectionLine);

            // a camera on a microscope becomes its imaging camera (the link's removal clears it, see Connector)
            MicroscopeObject microscope = (owner.Info.Parent as MicroscopeObject) ?? (other.Info.Parent as MicroscopeObject);
            CameraObject camera = (owner.Info.Parent as CameraObject) ?? (other.Info.Parent as CameraObject);
            if (microscope != null && camera != null)
            {
                microscope.ImagingCameraID = camera.HardwareID;
                PeldaRa.Hardware.Microscope.Microscope m = PeldaRa.Hardware.Microscope.Microscope.ByID(microscope.HardwareID);
                if (m != null) m.ImagingCameraID = camera.HardwareID;
            }
        }

        /// <summary>The resting look of a connection line (the one Connector.OnMouseLeave restores).</summary>
        private static Line CreateConnectionLine()
        {
            Line line = new Line { Stroke = Brushes.Black, StrokeThickness = 1, Opacity = 0.5, IsHitTestVisible = false };
            line.StrokeDashArray = new DoubleCollection { 0, 0.5, 1 };
            return line;
        }

        #endregion

        #region Route

        /// <summary>
        /// The items the light passes from the light source on: each item hands the light from the
        /// connector it came in by to the out connector its state chooses (GetOutConnectorByState),
        /// until no connected output follows. An item is passed only once.
        /// </summary>
        private List<DesignerItem> FollowLight(LightsourceObject lightsource, bool setStates)
        {
            List<DesignerItem> items = new List<DesignerItem>();
            DesignerItem item = lightsource;
            Connector inConnector = null;
            while (item != null && !items.Contains(item))
            {
                items.Add(item);
                if (setStates && inConnector != null)
                {
                    if (item is MotorObject) ((MotorObject)item).UsedInput = inConnector.Info.Name;
                    if (item is PowerBoardMotorObject) ((PowerBoardMotorObject)item).UsedInput = inConnector.Info.Name;
                }
                Connector outConnector = item.GetOutConnectorByState(inConnector);
                if (outConnector == null || outConnector.ConnectedObject == null) break;
                inConnector = outConnector.ConnectedObject;
                item = inConnector.Info.Parent as DesignerItem;
            }
            return items;
        }

        private static List<string> RouteEntries(List<DesignerItem> items)
        {
            return items.Select(i => i.GetType().Name + "|" + i.HardwareID).ToList();
        }

        /// <summary>The light path as "ObjectType|HardwareID" entries, the light source first; empty without one.</summary>
        public List<string> SearchRoute(LightsourceObject lightsource)
        {
            return RouteEntries(FollowLight(lightsource, false));
        }

        /// <summary>
        /// The same path, and the objects on it take the state the path gives them: a filter wheel
        /// motor the input ("in 1", "in 2") the light enters by.
        /// </summary>
        public List<string> SearchRouteWithStateObjects(LightsourceObject lightsource)
        {
            return RouteEntries(FollowLight(lightsource, true));
        }

        /// <summary>
        /// Draws the route: the lines between following items in the colour of the light source
        /// (the first entry), every other line at rest, and the inner path of general objects.
        /// </summary>
        public void DisplayRoute(List<string> route)
        {
            List<DesignerItem> items = route.Select(r => DesignerItemByID(r.Substring(r.IndexOf('|') + 1))).ToList();
            LightsourceObject lightsource = items.FirstOrDefault() as LightsourceObject;
            Color color = lightsource != null ? lightsource.Color : Colors.Red;

            foreach (Connector connector in DesignerItems.SelectMany(i => i.Connectors).Where(c => c.ConnectionLine != null))
            {
                Line rest = CreateConnectionLine();
                connector.ConnectionLine.Stroke = rest.Stroke;
                connector.ConnectionLine.StrokeThickness = rest.StrokeThickness;
                connector.ConnectionLine.Opacity = rest.Opacity;
                connector.ConnectionLine.StrokeDashArray = rest.StrokeDashArray;
            }

            for (int i = 0; i < items.Count; i++)
            {
                if (items[i] is GeneralObject) ((GeneralObject)items[i]).DrawLine(color);
                if (i == 0 || items[i - 1] == null || items[i] == null) continue;
                Connector connector = items[i - 1].Connectors.FirstOrDefault(c => c.ConnectedObject != null && c.ConnectedObject.Info.Parent == items[i]);
                if (connector == null) continue;
                Line line = connector.ConnectionLine ?? connector.ConnectedObject.ConnectionLine;
                if (line == null) continue;
                line.Stroke = new SolidColorBrush(color);
                line.StrokeThickness = 2;
                line.Opacity = 1;
                line.StrokeDashArray = null;
            }
        }

        #endregion

        #region File

        /// <summary>
        /// Writes the drawing: a "Designer" element with one "Item" per designer item (its
        /// attributes from WriteXml, its links as a "Connectors" child).
        /// </summary>
        public void SaveFile(string fileName)
        {
            using (XmlTextWriter xmlOut = new XmlTextWriter(fileName, System.Text.Encoding.UTF8))
            {
                xmlOut.Formatting = Formatting.Indented;
                xmlOut.WriteStartDocument();
                xmlOut.WriteStartElement("Designer");
                List<DesignerItem> items = DesignerItems;
                xmlOut.WriteAttributeString("Count", items.Count.ToString());
                foreach (DesignerItem item in items)
                {
                    xmlOut.WriteStartElement("Item");
                    item.WriteXml(xmlOut);
                    item.WriteXmlConnectors(xmlOut);
                    xmlOut.WriteEndElement();
                }
                xmlOut.WriteEndElement();
                xmlOut.WriteEndDocument();
            }
        }

        /// <summary>
        /// Replaces the drawing with the file's (a missing file leaves it empty), links the
        /// connectors again by the saved IDs and names, and raises DocumentIsLoaded. Items of an
        /// unknown type are skipped.
        /// </summary>
        public void LoadFile(string fileName)
        {
            foreach (DesignerItem item in DesignerItems) RemoveAdorners(item);
            Children.Clear();
            dragLine = null;
            dragConnector = null;

            if (System.IO.File.Exists(fileName))
            {
                List<DesignerItem> items = new List<DesignerItem>();
                using (XmlTextReader xmlIn = new XmlTextReader(fileName))
                {
                    while (XML.MoveToNextElement(xmlIn))
                    {
                        if (xmlIn.Name != "Item") continue;
                        Type type = typeof(DesignerItem).Assembly.GetType("PeldaRa.Designer.Objects." + XML.GetAttribute(xmlIn, "Type", ""));
                        if (type == null || !typeof(DesignerItem).IsAssignableFrom(type)) continue;
                        DesignerItem item = (DesignerItem)Activator.CreateInstance(type);
                        if (!item.ReadXml(xmlIn)) continue;
                        item.ReadXmlConnectors(xmlIn);
                        items.Add(item);
                    }
                }

                foreach (DesignerItem item in items)
                {
                    AddItem(item);
                    item.SetTransformations();
                }

                foreach (DesignerItem item in items)
                {
                    foreach (ConnectionFromFileStruct link in item.connectorsFromFile)
                    {
                        Connector connector = item.GetConnectorByName(link.ConnectorName);
                        DesignerItem other = items.FirstOrDefault(i => i.HardwareID == link.ConnectedObjectID);
                        Connector otherConnector = other == null ? null : other.GetConnectorByName(link.ConnectedObjectConnectorName);
                        if (connector != null && otherConnector != null && connector.ConnectedObject == null && otherConnector.ConnectedObject == null)
                            Link(connector, otherConnector);
                    }
                }
                // the lines need the sizes of the laid out items
                Dispatcher.BeginInvoke(new Action(UpdateDesigner), DispatcherPriority.Loaded);
            }

            OnSelectionChanged();
            if (DocumentIsLoaded != null) DocumentIsLoaded(this, new RoutedEventArgs(null, this));
        }

        public void Print()
        {
            PrintDialog dialog = new PrintDialog();
            if (dialog.ShowDialog() == true) dialog.PrintVisual(this, "Assembly design");
        }

        #endregion

        #region Mouse and drop

        /// <summary>
        /// A click on an item selects it (Ctrl adds to the selection) and raises Click; a click on
        /// empty space clears the selection. Without editing the item does not start a drag.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            Focus();
            DesignerItem item = ItemAt(e.OriginalSource as DependencyObject);
            if (item == null)
            {
                if (e.OriginalSource != this) return;
                ClearSelection();
                CanSelect = IsEditable;
            }
            else if (IsEditable)
            {
                if ((Keyboard.Modifiers & ModifierKeys.Control) == 0 && !item.IsSelected) ClearSelection();
                SelectItem(item);
            }
            else
                e.Handled = true;

            if (Click != null) Click(this, new RoutedEventArgs(null, item));
        }

        private DesignerItem ItemAt(DependencyObject element)
        {
            while (element != null && element != this)
            {
                if (element is DesignerItem) return (DesignerItem)element;
                element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            }
            return null;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (dragLine != null)
            {
                Point position = e.GetPosition(this);
                dragLine.X2 = position.X;
                dragLine.Y2 = position.Y;
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            CanSelect = false;
            RemoveDragLine();
            dragConnector = null;
        }

        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            WrapPanelObject source = e.Data.GetData("siwpdata") as WrapPanelObject;
            if (!IsEditable || source == null || source.Item == null) return;

            DesignerItem item = CreateItem(source.Item);
            AddItem(item);
            item.Position = e.GetPosition(this);
            e.Handled = true;

            if (ObjectIsDropped != null) ObjectIsDropped(this, new RoutedEventArgs(null, item));
            IsChanged();
        }

        #endregion
    }
}
