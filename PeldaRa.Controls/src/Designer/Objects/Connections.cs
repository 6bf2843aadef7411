using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Designer.Classes;

namespace PeldaRa.Designer.Objects
{
    /// <summary>
    /// Shared parts of the device objects: their picture and their light connectors, which take an
    /// item of any group.
    /// </summary>
    internal static class Connections
    {
        public static List<ItemType> Any()
        {
            return Enum.GetValues(typeof(ItemTypes)).Cast<ItemTypes>().Select(t => new ItemType(t)).ToList();
        }

        /// <summary>Adds a connector on the target picture; the arrow points out of the side it sits on.</summary>
        public static void Add(DesignerItem parent, UIElement target, string name, ConnectorType direction, ConnectorPlacement placement)
        {
            double angle = 0;
            switch (placement)
            {
                case ConnectorPlacement.MiddleLeft:
                case ConnectorPlacement.MiddleRight:
                    angle = 90;
                    break;
                case ConnectorPlacement.BottomLeft:
                case ConnectorPlacement.BottomCenter:
                case ConnectorPlacement.BottomRight:
                    angle = 180;
                    break;
            }
            parent.Connectors.Add(new Connector(target, new ConnectorInfo
            {
                Name = name, Parent = parent, ConnectionTypes = Any(), Direction = direction, Style = ConnectionStyle.ConnectLine,
                Placement = placement, RotationAngle = angle, RotationCenter = new Point(0.5, 1)
            }));
        }

        /// <summary>The picture of the resource (a blank image when it is missing); adorners follow once it is loaded in an editable designer.</summary>
        public static Image Picture(DesignerItem parent, string resource)
        {
            Image image = parent.GetImageFromResource("Settings.Setup.Designer.Objects." + resource) ?? new Image();
            image.Loaded += delegate { if (parent.Designer != null && parent.Designer.IsEditable) parent.CreateAdornerLayer(); };
            return image;
        }
    }
}
