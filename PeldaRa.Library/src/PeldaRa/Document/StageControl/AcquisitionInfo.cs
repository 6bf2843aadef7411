using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace PeldaRa.Document.StageControl
{
    /// <summary>
    /// The stage positions of an acquisition, stored XML-serialized in a document file's PlugInData;
    /// position i belongs to frame i of the first document.
    /// </summary>
    public class AcquisitionInfo
    {
        public List<Point3D> PointList = new List<Point3D>();
    }
}
