/*
 * Pairs a laser GUID with a polarizer offset and converts such pairs to and from text. One entry
 * is "guid;offset", and a list is its count followed by each entry, all joined by '|', for example
 * "2|g1;0.5|g2;1.25". Neither separator may appear in a GUID.
 */
using System;
using System.Collections.Generic;
using PeldaRa.Hardware.Setup;
using System.Windows.Interop;
using PeldaRa.Library;
using Tools = PeldaRa.Library.Tools;

namespace PeldaRa.Hardware.ArduinoHardware
{
    public class PolarizerOffset
    {
        public string LaserGuid = "";
        public double Offset = 0;

        public override string ToString()
        {
            return LaserGuid + ";" + Tools.XML.DoubleToString(Offset, false);
        }

        static public PolarizerOffset FromString(string s)
        {
            try
            {
                var a = s.Split(';');
                // Anything other than exactly two fields, or an offset that does not parse, yields
                // null.
                if (a.Length != 2) return null;
                var p = new PolarizerOffset();
                p.LaserGuid = a[0];
                p.Offset = Tools.XML.StringToDouble(a[1]);
                return p;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static string OffsetsToString(List<PolarizerOffset> offsets)
        {
            try
            {
                var s = offsets.Count.ToString();
                foreach (var po in offsets)
                {
                    s += "|" + po.ToString();
                }
                return s;
            }
            catch(Exception)
            {
                return null;
            }
        }

        public static List<PolarizerOffset> OffsetsFromString(string s)
        {
            try
            {
                var l = new List<PolarizerOffset>();
                var a = s.Split('|');
                // Only the first count entries are read, and extra ones are ignored. Too few
                // entries or a bad count give an empty list, while a malformed single entry is
                // added as null.
                var c = int.Parse(a[0]);
                for(int x = 0;x<c;x++)
                {
                    l.Add(FromString(a[x+1]));
                }
                return l;
            }
            catch(Exception)
            {
                return new List<PolarizerOffset>();
            }
        }
    }
}
