/*
 * Plugin settings that Global reads from and writes to an XML file named after the plugin's
 * assembly.
 */
using System;
using System.Collections.Generic;

namespace PeldaRa.PlugIns.Acquisition.AFM
{
    public class Settings
    {
        public String Filename;
        public string Identifier = "AFM_ALVOLIN";

        public List<System.Windows.Point> PointList = new List<System.Windows.Point>();
    }
}
