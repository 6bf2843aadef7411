/*
 * Describes one group of items a connector accepts, along with an angle and offset.
 * CheckConnection compares only Type.
 */
using System;
using System.Windows;

namespace PeldaRa.Designer
{
    public class ItemType
    {
        public ItemTypes Type = ItemTypes.Undefined;

        public double RotationAngle = 0;
        public Point Offset = new Point(0, 0);

        public ItemType(ItemTypes type, double rotationAngle = 0, Point offset = new Point())
        {
            Type = type;
            RotationAngle = rotationAngle;
            Offset = offset;
        }
    }
}
