/*
 * Holds one connector's settings: owning object, linked partner, placement, offset, direction,
 * rotation and accepted item types. The defaults make an In connector at the middle center turning
 * about its center; GetItemTypeByGroup returns the first accepted ItemType whose Type matches, or
 * null.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace PeldaRa.Designer.Classes
{
    public class ConnectorInfo
    {
        public object Parent;
        public Connector ConnectedObject;
        public string Name = "";
        public ConnectorPlacement Placement;
        public ConnectorType Direction;
        public ConnectionStyle Style;
        public Point Offset;
        public double RotationAngle;
        /// <summary>
        /// A fraction of the image size, not a pixel position.
        /// </summary>
        public Point RotationCenter;
        public List<ItemType> ConnectionTypes = new List<ItemType>();

        /// <summary>
        /// Image rotation
        /// </summary>
        public double ConnectionRotationAngle = 0;

        public ConnectorInfo()
        {
            Placement = ConnectorPlacement.Unspecified;
            Direction = ConnectorType.In;
            Style = ConnectionStyle.Move;
            Offset = new Point();
            RotationAngle = 0;
            RotationCenter = new Point(0.5, 0.5);
        }

        public ItemType GetItemTypeByGroup(ItemTypes type)
        {
            foreach (var i in ConnectionTypes)
            {
                if (i.Type == type) return i;
            }
            return null;
        }
    }
}
