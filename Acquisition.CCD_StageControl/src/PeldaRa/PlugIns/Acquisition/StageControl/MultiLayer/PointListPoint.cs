/*
 * Holds a point's X, Y and Z coordinates, plus one static observable collection, created once in
 * the static constructor, that all callers share through PointList.
 */
using System.Windows.Media.Media3D;
using System.Collections.ObjectModel;

namespace PeldaRa.PlugIns.Acquisition.StageControl.MultiLayer
{
	public class PointListPoint
	{
		#region POINTS LIST

		private static ObservableCollection<PointListPoint> pointList = null;
		static PointListPoint()
		{
			pointList = new ObservableCollection<PointListPoint>();
		}

		public static ObservableCollection<PointListPoint> PointList
		{
			get { return pointList; }
		}

		#endregion

		public double X { get; set; }
		public double Y { get; set; }
		public double Z { get; set; }
	}
}
