/*
 * Renders the document's three-dimensional data as translucent coloured boxes in a LightningChart
 * 3D view, one box per sample. DocumentChanged builds every box into mPolygons on the dispatcher
 * under the document's data lock, colouring each by its normalised value through a palette.
 * UpdatePolygonVisibility then copies to the chart only the boxes whose palette alpha reaches the
 * threshold setting, scaling their alpha by the intensity setting. SortPolygons orders the chart's
 * boxes by squared distance from a camera position derived from the camera rotation. UpdateAxes
 * shows the primary or secondary axis of each direction according to the Y rotation, and camera
 * changes beyond five degrees repeat sorting and axis selection.
 */
using LightningChartLib.WPF.Charting;
using LightningChartLib.WPF.Charting.Series3D;
using LightningChartLib.WPF.Charting.Shapes;
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PeldaRa.Document;
using PeldaRa.Library;
using PeldaRa.Library.Math;
using System.Windows.Threading;
using System.Linq;
using System.Collections.Generic;

using LightningChartLib.WPF.Charting.Views.View3D;
using PeldaRa.Resources;
using LightningChartLib.WPF.Charting.Views.View2D;
using LightningChartLib.WPF.Charting.Views.View2D.Tools;
using LightningChartLib.WPF.Charting.Views;
using LightningChartLib.WPF.Charting.Axes;
using LightningChartLib.WPF.Charting.Titles;
using PeldaRa.Controls.Document;
using LightningChartLib.WPF.Charting.SeriesXY;
using System.Windows.Media.Media3D;
using Global = PeldaRa.Controls.Classes.Global;

namespace PeldaRa.Controls.Document.Views
{
	[View(DisplayMode.XYZ3D, "3D-Cube (XYZ)", @"pack://application:,,,/PeldaRa.Controls;component/Resources/Images/DisplayMode/image3D.png")]
	public class View3DXYZ : ViewBase
	{
		#region Variables

		private ViewImageXYZToolBar toolBar;
		private ZoomToolBar zoomToolBar;
		/// <summary>
		/// Replaced by each SortPolygons call; it only gives ConvertSeriesValueTo3DWorldCoord a
		/// primary-axis series to convert through.
		/// </summary>
		private PointLineSeries3D series;
		/// <summary>
		/// Camera rotation at the last re-sort; it starts at zero on all three axes.
		/// </summary>
		private Point3D oldRotation;
		private Vector3D camPosition = new Vector3D();
		/// <summary>
		/// Every box built by DocumentChanged, including those the threshold currently keeps out of
		/// the chart.
		/// </summary>
		private List<mPolygon3D> mPolygons = new List<mPolygon3D>();
		private bool isLegendBoxVisible = true;
		#endregion

		#region Constructor

		public View3DXYZ()
			: base()
		{
			
		}
		#endregion

		#region Methods
		/// <summary>
		/// Picks the primary or secondary axis for each direction from the camera Y rotation mapped
		/// into 0 to 360, shows it and hides the other. Ranges come from the calibrations, padded
		/// by one unit on each side: chart X from xCalibration, vertical chart Y from zCalibration
		/// (frames), and chart Z from yCalibration (rows).
		/// </summary>
		void UpdateAxes() 
		{
			if (ChartControl == null || ChartControl.View3D == null)
				return;

			AxisX3D axisX = null;
			AxisY3D axisY = null;
			AxisZ3D axisZ = null;

			bool axisVisible = !Global.Settings.ViewImageXYZ.HideAxis;

			double rotation = ChartControl.View3D.Camera.RotationY;
			if (rotation < 0) 
			{
				// Example: a rotation of -45 becomes 315, which selects the primary X, Y and Z
				// axes below.
				rotation = 360 + rotation;
			}
			
			if (Functions.IsBetween(rotation, 90, 270))
			{
				axisX = ChartControl.View3D.XAxisSecondary3D;
				ChartControl.View3D.XAxisPrimary3D.Visible = false;
			}
			else 
			{
				axisX = ChartControl.View3D.XAxisPrimary3D;
				ChartControl.View3D.XAxisSecondary3D.Visible = false;
			}
			if (Functions.IsBetween(rotation, 130, 310))
			{
				axisY = ChartControl.View3D.YAxisSecondary3D;
				ChartControl.View3D.YAxisPrimary3D.Visible = false;
			}
			else 
			{
				axisY = ChartControl.View3D.YAxisPrimary3D;
				ChartControl.View3D.YAxisSecondary3D.Visible = false;
			}

			// The Z test is negated, so rotations in the 180 to 360 half keep the primary Z axis.
			if (!Functions.IsBetween(rotation, 180, 360)) 
			{
				axisZ = ChartControl.View3D.ZAxisSecondary3D;
				ChartControl.View3D.ZAxisPrimary3D.Visible = false;
			}
			else 
			{
				axisZ = ChartControl.View3D.ZAxisPrimary3D;
				ChartControl.View3D.ZAxisSecondary3D.Visible = false;
			}
			axisX.Visible = true;
			axisY.Visible = true;
			axisZ.Visible = true;

			// LINQ Min and Max throw on an empty sequence, so each calibration value array must
			// hold at least one value.
			axisX.Minimum = Document.xCalibration.ValueArray.Min() - 1;
			axisX.Maximum = Document.xCalibration.ValueArray.Max() + 1;

			axisY.Minimum = Document.zCalibration.ValueArray.Min() - 1;
			axisY.Maximum = Document.zCalibration.ValueArray.Max() + 1;
			
			axisZ.Minimum = Document.yCalibration.ValueArray.Min() - 1;
			axisZ.Maximum = Document.yCalibration.ValueArray.Max() + 1;
		}

		/// <summary>
		/// Rebuilds the chart list from mPolygons, so boxes dropped earlier come back when the
		/// threshold is lowered. The test uses the stored unscaled alpha, so repeated calls never
		/// compound the intensity scaling.
		/// </summary>
		void UpdatePolygonVisibility()
		{
			ChartControl.View3D.Polygons.Clear();

			int threshold = Global.Settings.ViewImageXYZ.Threshold;
			int factor = Global.Settings.ViewImageXYZ.Intensity;

			foreach (mPolygon3D poly in mPolygons)
			{
				if (poly.color.A < threshold)
					continue;

				// Example: palette alpha 32 with intensity 4 gives 128; with intensity 10 it gives
				// 320, which is capped at 255.
				poly.Material.DiffuseColor = Color.FromArgb((byte) System.Math.Min((poly.color.A * factor), 255), poly.color.R, poly.color.G, poly.color.B);
				ChartControl.View3D.Polygons.Add(poly);
			}
		}

		/// <summary>
		/// Kept in a field so it can be set before a chart exists; the value reaches the legend box
		/// only when ChartControl is present.
		/// </summary>
		public override bool IsLegendBoxVisible
		{
			get
			{
				return isLegendBoxVisible;
			}
			set
			{
				isLegendBoxVisible = value;

				if (ChartControl != null)
					ChartControl.View3D.LegendBox.Visible = value;
			}
		}

		/// <summary>
		/// Builds a rectangle in the chart's X-Z plane extruded between YMin and YMax. The center
		/// is the middle of the box and the size is its full extent, so half of each size goes to
		/// either side. The box is only stored here; UpdatePolygonVisibility decides whether it
		/// reaches the chart.
		/// </summary>
		void AddPolygon(View3D owner, PointFloatXYZ center, SizeFloatXYZ size, Color color)
		{
			float x = size.Width / 2;
			float y = size.Height / 2;
			float z = size.Depth / 2;


			mPolygon3D poly = new mPolygon3D(owner, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary);
			poly.Material.DiffuseColor = color;

			// SortPolygons recovers the centre from these corners, relying on points 0 and 2
			// differing in X and points 0 and 1 differing in Z.
			poly.Points = new Polygon3DPoint[] { 
				new Polygon3DPoint(center.X - x, center.Z - z) ,
				new Polygon3DPoint(center.X - x , center.Z + z) , 
				new Polygon3DPoint(center.X + x, center.Z + z), 
				new Polygon3DPoint(center.X + x, center.Z - z) };
			poly.YMax = center.Y + y;
			poly.YMin = center.Y - y;

			poly.AllowUserInteraction = false;
			poly.Highlight = Highlight.Off;

			// The unscaled colour is kept because UpdatePolygonVisibility overwrites the material
			// colour with an intensity-scaled alpha.
			poly.color = color;
			mPolygons.Add(poly);
		}

		/// <summary>
		/// Places the camera by rotating (0, 0, ViewDistance) about X, then Y, then Z. It then
		/// stores each chart box's squared distance from that point to its centre in world
		/// coordinates, and replaces the chart list with one sorted nearest first. Only boxes
		/// already in the chart are sorted, so this runs after UpdatePolygonVisibility; any entry
		/// that is not an mPolygon3D makes the loop's cast throw.
		/// </summary>
		private void SortPolygons()
		{
			Camera3D camera = ChartControl.View3D.Camera;

			double viewDistance = camera.ViewDistance;
			double rotationX = camera.RotationX;
			double rotationY = camera.RotationY;
			double rotationZ = camera.RotationZ;

			Vector3D normVector = new Vector3D(0, 0, viewDistance);
			normVector = RotateX(normVector, rotationX);
			normVector = RotateY(normVector, rotationY);
			normVector = RotateZ(normVector, rotationZ);

			camPosition = normVector;

			// The copy holds the same polygon objects, so the distances written in the loop below
			// apply when it is sorted.
			List<Polygon3D> polys = ChartControl.View3D.Polygons.ToList();
			series = new PointLineSeries3D(ChartControl.View3D, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary);

			foreach (mPolygon3D poly in ChartControl.View3D.Polygons)
			{
				var mid = ChartControl.View3D.ConvertSeriesValueTo3DWorldCoord(series, (poly.Points[0].X + poly.Points[2].X) / 2, (poly.YMax + poly.YMin) / 2, (poly.Points[0].Z + poly.Points[1].Z) / 2);

				// A squared distance orders the boxes the same way and avoids a square root per
				// box.
				poly.distance = (camPosition.X - mid.X) * (camPosition.X - mid.X)
							  + (camPosition.Y - mid.Y) * (camPosition.Y - mid.Y)
							  + (camPosition.Z - mid.Z) * (camPosition.Z - mid.Z);
			}

			polys.Sort(ComparePolygons2);
			Polygon3DList p3DList = new Polygon3DList();
			p3DList.AddRange(polys);
			ChartControl.View3D.Polygons = p3DList;
		}

		private int ComparePolygons(Polygon3D poly1, Polygon3D poly2)
		{
			Vector3D dist1 = new Vector3D((poly1.Points[0].X + poly1.Points[2].X) / 2, (poly1.YMax + poly1.YMin) / 2, (poly1.Points[0].Z + poly1.Points[1].Z) / 2);
			Vector3D camDist1 = Vector3D.Subtract(camPosition, dist1);
			Vector3D dist2 = new Vector3D((poly2.Points[0].X + poly2.Points[2].X) / 2, (poly2.YMax + poly2.YMin) / 2, (poly2.Points[0].Z + poly2.Points[1].Z) / 2);
			Vector3D camDist2 = Vector3D.Subtract(camPosition, dist2);

			if (camDist1.Length == camDist2.Length)
				return 0;
			if (camDist1.Length < camDist2.Length)
				return -1;

			return 1;
		}

		/// <summary>
		/// Orders by the distance that SortPolygons precomputed, smallest first; equal distances
		/// compare as 0.
		/// </summary>
		private int ComparePolygons2(Polygon3D poly1, Polygon3D poly2)
		{
			if (ChartControl.View3D == null)
				return 0;

			mPolygon3D mPoly1 = (mPolygon3D)poly1;
			mPolygon3D mPoly2 = (mPolygon3D)poly2;

			if (mPoly1.distance == mPoly2.distance)
				return 0;
			if (mPoly1.distance < mPoly2.distance)
				return -1;

			return 1;
		}

		/// <summary>
		/// The WPF Quaternion constructor takes the angle in degrees, so camera rotations pass
		/// through unchanged.
		/// </summary>
		private static Vector3D RotateX(Vector3D point, double angle)
		{
			Matrix3D m = Matrix3D.Identity;
			Quaternion rotation = new Quaternion(new Vector3D(1, 0, 0), angle);
			m.Rotate(rotation);
			return m.Transform(point);
		}

		private static Vector3D RotateY(Vector3D point, double angle)
		{
			Matrix3D m = Matrix3D.Identity;
			Quaternion rotation = new Quaternion(new Vector3D(0, 1, 0), angle);
			m.Rotate(rotation);
			return m.Transform(point);
		}

		private static Vector3D RotateZ(Vector3D point, double angle)
		{
			Matrix3D m = Matrix3D.Identity;
			Quaternion rotation = new Quaternion(new Vector3D(0, 0, 1), angle);
			m.Rotate(rotation);
			return m.Transform(point);
		}

		/// <summary>
		/// Returns col with its alpha replaced by A; used to build the palette.
		/// </summary>
		Color mColor(Color col, byte A)
		{
			return Color.FromArgb(A, col.R, col.G, col.B);
		}
		#endregion

		#region Interface IView

		/// <summary>
		/// Clears the document control, installs the settings and zoom toolbars, and configures the
		/// chart inside one BeginUpdate/EndUpdate pair. In that setup the primary button pans, the
		/// secondary button rotates and the camera is tilted 38 degrees. DocumentChanged only
		/// queues the box build, so the build runs later with its own update pair.
		/// </summary>
		public override void Init()
		{
			this.DocumentControl.CleanUp();

			toolBar = new ViewImageXYZToolBar();
			toolBar.ViewSettingsChanged += toolBar_ViewSettingsChanged;
			this.DocumentControl.ToolBarTray.ToolBars.Add(toolBar);

			zoomToolBar = new ZoomToolBar();
			zoomToolBar.zoom100.Click += zoomToolBar_Click;
			zoomToolBar.fixHorizontal.Click += zoomToolBar_Click;
			zoomToolBar.fixVertical.Click += zoomToolBar_Click;
			this.DocumentControl.ToolBarTray.ToolBars.Add(zoomToolBar);

			if (ChartControl != null)
			{
				ChartControl.ChartRenderOptions.AntiAliasLevel = (uint)PeldaRa.Library.Global.application.ApplicationSettings.Settings.DocControlView.AntialiasingFactor;
				ChartControl.BeginUpdate();

				ChartControl.ActiveView = ActiveView.View3D;
				ChartControl.View3D.ZoomPanOptions.DevicePrimaryButtonAction = UserInteractiveDeviceButtonAction3D.Pan;
				ChartControl.View3D.ZoomPanOptions.DeviceSecondaryButtonAction = UserInteractiveDeviceButtonAction3D.Rotate;

						
				ChartControl.View3D.Camera.MinimumViewDistance = 50;
				ChartControl.View3D.Camera.RotationX = 38;

				bool wallsVisible = !Global.Settings.ViewImageXYZ.HideWalls;
				ChartControl.View3D.WallOnFront.Visible = wallsVisible;
				ChartControl.View3D.WallOnBack.Visible = wallsVisible;
				ChartControl.View3D.WallOnLeft.Visible = wallsVisible;
				ChartControl.View3D.WallOnRight.Visible = wallsVisible;
				ChartControl.View3D.WallOnTop.Visible = false;
				ChartControl.View3D.LegendBox.Visible = false;

				// Titles go on both the primary and secondary axes because UpdateAxes may show
				// either. The vertical Y axes carry the zCalibration label and the Z axes the
				// yCalibration label, matching AddPolygon's mapping.
				ChartControl.View3D.XAxisPrimary3D.Title.Text = Document.xCalibration.Label;
				ChartControl.View3D.XAxisSecondary3D.Title.Text = Document.xCalibration.Label;

				ChartControl.View3D.ZAxisPrimary3D.Title.Text = Document.yCalibration.Label;
				ChartControl.View3D.ZAxisSecondary3D.Title.Text = Document.yCalibration.Label;

				ChartControl.View3D.YAxisPrimary3D.Title.Text = Document.zCalibration.Label;
				ChartControl.View3D.YAxisSecondary3D.Title.Text = Document.zCalibration.Label;

				ChartControl.Title.Visible = false;
				ChartControl.Title.Text = "Image XYZ";

				DocumentChanged();
				ChartControl.EndUpdate();

				ChartControl.View3D.CameraViewChanged += new View3D.CameraViewChangedHandler(View3D_CameraViewChanged);
			}
		}

		/// <summary>
		/// Skipped while the document control is rendering. If the hide-walls checkbox disagrees
		/// with the current wall visibility, only the walls are reset from the setting. Otherwise
		/// the box filter is reapplied for the current threshold and intensity.
		/// </summary>
		private void toolBar_ViewSettingsChanged()
		{
			if (ChartControl == null || ChartControl.View3D == null || this.DocumentControl.IsRendering)
				return;

			ChartControl.BeginUpdate();
			UpdateAxes();
			if (toolBar.ctrlCheckBoxHideWalls.IsChecked.Value != !ChartControl.View3D.WallOnFront.Visible)
			{
				bool wallsVisible = !Global.Settings.ViewImageXYZ.HideWalls;
				ChartControl.View3D.WallOnFront.Visible = wallsVisible;
				ChartControl.View3D.WallOnBack.Visible = wallsVisible;
				ChartControl.View3D.WallOnLeft.Visible = wallsVisible;
				ChartControl.View3D.WallOnRight.Visible = wallsVisible;
				
			}
			else
				UpdatePolygonVisibility();

			ChartControl.EndUpdate();
		}

		public override void UpdateToolbar()
		{
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
			{
				if (toolBar == null)
					return;
			}));
		}

		/// <summary>
		/// The build is queued at Send priority and runs under the document's data lock, creating
		/// xDim × yDim × zDim boxes; for example, 10 × 10 × 5 samples give 500 boxes. Failures
		/// close any open chart update and are reported in the user interface message list instead
		/// of being rethrown.
		/// </summary>
		public override void DocumentChanged()
		{
			base.DocumentChanged();

			if (Document == null)
				return;

			MinMax minMax = Document.GetMinMax((int)this.DocumentControl.CursorPosition.Z);

			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() =>
			{
				bool inUpdate = false;
				try
				{
					lock (Document.DataLock)
					{

					int xn = Document.xDim;
					int yn = Document.yDim;
					int zn = Document.zDim;

					MinMax minMaxDoc = Document.GetMinMax();
					double min = minMaxDoc.MinValue;
					double max = minMaxDoc.MaxValue;

					// If every value is equal, the range is zero, so each value below becomes 0/0
					// = NaN and falls to palette index 0.
					double range = max - min;

					var axes = ChartControl.View3D.GetAxes().ToList();

					var axisX = axes[0];
					var axisZ = axes[1];
					var axisY = axes[2];

					// The exact calibration spans set here are divided by the sample counts to
					// size the boxes; UpdateAxes pads the axes later. Example: x values from 0 to
					// 9 with xDim 10 give boxes 0.9 wide.
					axisX.Minimum = Document.xCalibration.ValueArray.Min();
					axisX.Maximum = Document.xCalibration.ValueArray.Max();

					axisZ.Minimum = Document.zCalibration.ValueArray.Min();
					axisZ.Maximum = Document.zCalibration.ValueArray.Max();

					axisY.Minimum = Document.yCalibration.ValueArray.Min();
					axisY.Maximum = Document.yCalibration.ValueArray.Max();
                    float a = ((float)(axisX.Maximum - axisX.Minimum) / (float)xn);
                    float b = ((float)(axisZ.Maximum - axisZ.Minimum) / (float)zn);
                    float c = ((float)(axisY.Maximum - axisY.Minimum) / (float)yn);

					// The stop alphas rise from fully transparent black through faint greens to
					// opaque white, so low values stay nearly invisible and the threshold can drop
					// them.
					PeldaRa.Document.ColorFilter paint = new PeldaRa.Document.ColorFilter(new Color[] { 
                        mColor(Colors.Black, 0),
                        mColor(Colors.Green, 3),
                        mColor(Colors.Green, 3),
                        mColor(Colors.Green, 4),
                        mColor(Colors.Green, 4),
                        mColor(Colors.Blue, 8),
						mColor(Colors.Orange, 32),
						mColor(Colors.Red, 64),
					
						mColor(Colors.Red, 80),
						mColor(Colors.White, 255)}, 4 * 1024);
              
					
					ChartControl.BeginUpdate();
					// Records that BeginUpdate ran, so the catch block calls EndUpdate only when
					// an update is open.
					inUpdate = true;

					ChartControl.View3D.Polygons.Clear();

					mPolygons.Clear();

					double yPos = yn;

					int threshold = Global.Settings.ViewImageXYZ.Threshold;

					// The outer loop walks document rows from last to first, the middle loop walks
					// frames and the inner loop walks columns. Each sample becomes a box centred
					// on its calibrated column, frame and row values.
					for (int z = yn - 1; z >= 0 ; z--)
					{
					for (int zpos = 0; zpos < zn; zpos++)
					{
						PeldaRa.Document.Frame f = Document.Frames[zpos];
						for (int xpos = 0; xpos < xn; xpos++)
						{
							// Missing samples read as NaN and are drawn with palette index 0.
							double dvalue = f.GetValueAt(xpos, z, double.NaN);

							double value = ((dvalue - min) / range);							
							
							if (double.IsNaN(value))
								value = 0;
							// Example: a normalised value of 0.5 with a 4096-entry table gives
							// index 2047 after truncation.
							int index = (int)(value * ((paint.LookupTable.Length - 1)));

							Color lookupColor = paint.LookupTable[index];

							Color color = lookupColor;

							AddPolygon(ChartControl.View3D, new PointFloatXYZ(null, (float)Document.xCalibration.ValueArray[xpos], (float)Document.zCalibration.ValueArray[zpos], (float)Document.yCalibration.ValueArray[z]),
								new SizeFloatXYZ(a, b, c), color);


						}
					}
						yPos--;
					}

					// Filtering comes before sorting because SortPolygons reads only the boxes
					// already placed in the chart.
					UpdatePolygonVisibility();
					SortPolygons();
					UpdateAxes();
					ChartControl.EndUpdate();
					inUpdate = false;
					}
				}
				catch (Exception ex)
				{
					if (inUpdate)
						ChartControl.EndUpdate();
					PeldaRa.Library.Global.application.UserInterface.AddMessage(System.Drawing.SystemIcons.Error, "Error updating ViewXYZ", ex.Message, "ViewXYZ");
				}
			}));
		}

		/// <summary>
		/// Runs only when display is enabled and the document has data. After the rebuild is
		/// queued, it notifies the document control that this view changed.
		/// </summary>
		public override void UpdateData()
		{
			if (DocumentControl == null || !DocumentControl.DisplayEnabled)
				return;

			if (DocumentControl.Document != null && Document.HasData)
			{
				// Invoke blocks until the rebuild is queued while the data lock is held; the queued
				// build takes the data lock again, so frames are not changed during the read.
				Application.Current.Dispatcher.Invoke(DispatcherPriority.Send,
					  new Action(() =>
					  {
						  lock (Document.DataLock)
						  {
							  DocumentChanged();
						  }
					  }));

				DocumentControl.DoDocumentViewChanged(this);
			}
		}

		private void toolBarButton_Click(object sender, RoutedEventArgs e)
		{
			if (toolBar == null || ChartControl == null)
				return;

			PeldaRa.Document.Document doc = DocumentControl.Document;
			if (doc == null)
				return;
		}

		/// <summary>
		/// The 100% button resets the zoom. Either fix button rebuilds XY-view wheel zooming from
		/// Off, and each unchecked fix button lets the wheel zoom in that direction. Example: with
		/// horizontal fixed and vertical free, only vertical wheel zooming remains.
		/// </summary>
		private void zoomToolBar_Click(object sender, RoutedEventArgs e)
		{
			if (zoomToolBar == null || ChartControl == null)
				return;

			if (sender == zoomToolBar.zoom100)
			{
				ResetZoom();
			}
			if (sender == zoomToolBar.fixHorizontal || sender == zoomToolBar.fixVertical)
			{
				// Update zooming options
				ChartControl.ViewXY.ZoomPanOptions.WheelZooming = WheelZooming.Off;
				if (zoomToolBar.fixHorizontal.IsChecked == false) ChartControl.ViewXY.ZoomPanOptions.WheelZooming |= WheelZooming.Horizontal;
				if (zoomToolBar.fixVertical.IsChecked == false) ChartControl.ViewXY.ZoomPanOptions.WheelZooming |= WheelZooming.Vertical;
			}
		}

		/// <summary>
		/// Ignores camera moves in which every rotation stays within five degrees of the last
		/// re-sort; otherwise it re-sorts, records the rotation and reselects the axes. Example:
		/// with X and Z unchanged, a Y rotation moving from 30 to 34 is skipped, while a move to 36
		/// re-sorts.
		/// </summary>
		private void View3D_CameraViewChanged(Camera3D newCameraViewPoint, View3D view, LightningChart chart)
		{
			if ((Math.Abs(newCameraViewPoint.RotationX - oldRotation.X) <= 5) &&
			   (Math.Abs(newCameraViewPoint.RotationY - oldRotation.Y) <= 5) &&
			   (Math.Abs(newCameraViewPoint.RotationZ - oldRotation.Z) <= 5))
				return;
			SortPolygons();
			oldRotation = new Point3D(newCameraViewPoint.RotationX, newCameraViewPoint.RotationY, newCameraViewPoint.RotationZ);
			UpdateAxes();
		}
		#endregion
	}

	/// <summary>
	/// Chart polygon that carries its unscaled palette colour and the squared camera distance used
	/// for sorting. The constructor binds all three axes to the primary axes, whatever bindings are
	/// passed.
	/// </summary>
	public class mPolygon3D : Polygon3D
	{
		public Color color;
		public double distance = 0;


		public mPolygon3D(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis) : base(owner)
		{
			this.XAxisBinding = Axis3DBinding.Primary;
			this.YAxisBinding = Axis3DBinding.Primary;
			this.ZAxisBinding = Axis3DBinding.Primary;
		}
	}
}
