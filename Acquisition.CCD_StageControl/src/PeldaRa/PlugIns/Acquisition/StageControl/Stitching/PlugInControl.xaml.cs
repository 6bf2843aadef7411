/*
 * Plans a tiled stage scan over a rectangle, drives the acquisition tile by tile, and stitches the
 * captured tiles into one calibrated image. Starting an experiment builds PositionList and a
 * ResultFrame for each entry at the same index, writes both to a position file, and hooks three
 * acquisition events. The begin event moves the stage to PositionList[positionListCounter]. The
 * end event saves that tile, stores it in XY mode, advances the counter and cancels after the last
 * tile. The exit event unhooks the events and, unless stopped, runs Result.CalculateImage(true)
 * off the UI thread to write the stitched image.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Library.PlugInSystem.MotorizedStage;
using PeldaRa.Library.Tools;
using PeldaRa.Document;
using PeldaRa.Controls.General.Windows;
using PeldaRa.Controls.General;
using Frame = PeldaRa.Document.Frame;
using PeldaRa.Controls.Document;
using PeldaRa.Hardware.Microscope;
using PeldaRa.Hardware.Detector;
using PeldaRa.Controls.Acquisition;
using System.IO;

namespace PeldaRa.PlugIns.Acquisition.StageControl.Stitching
{
    /// <summary>
    /// Holds the tiles of one scan and turns them into a single bitmap, and optionally into a saved
    /// JPEG and document file.
    /// </summary>
    public class Result
    {
        /// <summary>
        /// Stage distance covered by one pixel, in the units of the frame ranges; set to the
        /// reciprocal of the objective's pixels-per-unit factor.
        /// </summary>
        public double PixelStepX;
        public double PixelStepY;
        public Rect ImageRect = new Rect();
        /// <summary>
        /// Kept index-aligned with the plug-in's PositionList: entry i is the tile acquired at
        /// position i.
        /// </summary>
        public List<ResultFrame> ResultFrames = new List<ResultFrame>();

        public ColorMode ColorMode = ColorMode.Grayscale;

        /// <summary>
        /// Returns the output pixel size from the bounding box of all frame ranges, truncated
        /// toward zero. For example, ranges from 0 to 550 with PixelStepX 0.5 give a width of 1100.
        /// </summary>
        public System.Windows.Size CalcImageSize()
        {
            double tMinX = ImageRect.Left;
            double tMaxX = ImageRect.Right;

            double tMinY = ImageRect.Top;
            double tMaxY = ImageRect.Bottom;

            Rect totalRect = new Rect();

            double fMnX = double.MaxValue;
            double fMxX = double.MinValue;
            double fMnY = double.MaxValue;
            double fMxY = double.MinValue;

            foreach (var item in ResultFrames)
            {
                fMnX = Math.Min(fMnX, item.Range.Left);
                fMxX = Math.Max(fMxX, item.Range.Right);
                fMnY = Math.Min(fMnY, item.Range.Top);
                fMxY = Math.Max(fMxY, item.Range.Bottom);
            }
            totalRect = new Rect(new System.Windows.Point(fMnX, fMnY),
                                 new System.Windows.Point(fMxX, fMxY));

            tMinX = totalRect.Left;
            tMaxX = totalRect.Right;

            tMinY = totalRect.Top;
            tMaxY = totalRect.Bottom;

            int width = (int)((fMxX - fMnX) / PixelStepX);
            int height = (int)((fMxY - fMnY) / PixelStepY);

            return new System.Windows.Size(width, height);
        }

        /// <summary>
        /// Builds a canvas the size of the frame bounding box and writes every pixel of every
        /// stored tile into it. With saveFile set, it also writes a JPEG and a calibrated binary
        /// document.
        /// </summary>
        public BitmapSource CalculateImage(bool saveFile = false)
        {
            double tMinX = ImageRect.Left;
            double tMaxX = ImageRect.Right;

            double tMinY = ImageRect.Top;
            double tMaxY = ImageRect.Bottom;

            Rect totalRect = new Rect();

            double fMnX = double.MaxValue;
            double fMxX = double.MinValue;
            double fMnY = double.MaxValue;
            double fMxY = double.MinValue;

            foreach (var item in ResultFrames)
            {
                fMnX = Math.Min(fMnX, item.Range.Left);
                fMxX = Math.Max(fMxX, item.Range.Right);
                fMnY = Math.Min(fMnY, item.Range.Top);
                fMxY = Math.Max(fMxY, item.Range.Bottom);
            }
            totalRect = new Rect(new System.Windows.Point(fMnX, fMnY),
                                 new System.Windows.Point(fMxX, fMxY));

            tMinX = totalRect.Left;
            tMaxX = totalRect.Right;

            tMinY = totalRect.Top;
            tMaxY = totalRect.Bottom;

            int width = (int)((fMxX - fMnX) / PixelStepX);
            int height = (int)((fMxY - fMnY) / PixelStepY);

            Frame sumImageFrame = new Frame(width, height);

            foreach (var item in ResultFrames)
            {
                // Tiles that were never filled, such as every tile in XYZ mode, add nothing to the
                // canvas.
                if (item.DocFrame != null)
                {
                    Frame used = item.DocFrame.Clone();

                    for (int y = 0; y < used.yDim; y++)
                    {
                        for (int x = 0; x < used.xDim; x++)
                        {
                            // Tile pixel to canvas pixel, for example Left 100, tMinX 0, step 0.5,
                            // x 3: (100 + 1.5) / 0.5 = 203. Rows are mirrored: with height 1000,
                            // Top − tMinY 50 and y 0, yy = 1000 − 100 − 1 = 899. Pixels landing
                            // outside the canvas are dropped.
                            int xx = (int)Math.Round((item.Range.Left - tMinX + x * PixelStepX) / PixelStepX);
                            int yy = height - (int)Math.Round((item.Range.Top - tMinY + y * PixelStepY) / PixelStepY) - 1;
                            if (xx >= 0 && xx < width && yy >= 0 && yy < height)
                            {
                                double vStack = used.GetValueAt(x, y, double.NaN);
                                double vSum = sumImageFrame.GetValueAt(xx, yy, double.NaN);
                                // A canvas value of 0 counts as empty, so the first tile to reach
                                // a pixel sets it. Later tiles average into it only when overlap
                                // averaging is switched on; otherwise they overwrite it.
                                if (vSum == 0 || !Global.Settings.Stitching.calcOverlap) sumImageFrame.SetValueAt(xx, yy, vStack);
                                else
                                {
                                    switch (ColorMode)
                                    {
                                        case ColorMode.Grayscale:
                                            sumImageFrame.SetValueAt(xx, yy, (vStack + vSum) / 2);
                                            break;
                                        case ColorMode.Color_RGB:
                                            // Packed colour values keep red in the low byte, green
                                            // in bits 8–15 and blue in bits 16–23. Each channel is
                                            // averaged separately and any bits above 23 are
                                            // dropped.
                                            uint argbStack = (uint)vStack;
                                            byte r1 = (byte)(argbStack & 0x000000ff);
                                            byte g1 = (byte)((argbStack & 0x0000ff00) >> 8);
                                            byte b1 = (byte)((argbStack & 0x00ff0000) >> 16);

                                            uint argbSum = (uint)vSum;
                                            byte r2 = (byte)(argbSum & 0x000000ff);
                                            byte g2 = (byte)((argbSum & 0x0000ff00) >> 8);
                                            byte b2 = (byte)((argbSum & 0x00ff0000) >> 16);

                                            byte r11 = (byte)((r1 + r2) / 2);
                                            byte g11 = (byte)((g1 + g2) / 2);
                                            byte b11 = (byte)((b1 + b2) / 2);

                                            uint argbSum11 = (uint)b11 << 16 | (uint)g11 << 8 | (uint)r11;
                                            sumImageFrame.SetValueAt(xx, yy, argbSum11);
                                            break;
                                        default:
                                            sumImageFrame.SetValueAt(xx, yy, vStack);
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The bitmap is made before the vertical flip below, so the returned preview and the
            // JPEG keep the mirrored row order.
            var img = sumImageFrame.ToBitmapSource(ColorMode);
            if (saveFile)
            {
                if (img != null)
                {
                    // Only the ".tvb" part of the configured name is swapped, so the JPEG goes
                    // next to the document file.
                    string name = Global.Settings.Stitching.filename.Replace(".tvb", ".jpg");
                    if (name != string.Empty)
                    {
                        using (var fileStream = new System.IO.FileStream(name, FileMode.Create))
                        {
                            BitmapEncoder encoder = new JpegBitmapEncoder();
                            encoder.Frames.Add(BitmapFrame.Create(img));
                            encoder.Save(fileStream);
                            fileStream.Close();
                        }
                    }
                }

                // Flipping here reverses the mirroring applied while placing pixels, so document
                // row 0 lies at the smallest y.
                sumImageFrame.FlipVertical();

                var doc = new PeldaRa.Document.Document(sumImageFrame);
                doc.xCalibration = new xCalibration(doc, CalibType.Linear, Library.Math.Unit.µm);
                doc.xCalibration.Label = "x-Position (µm)";
                doc.xCalibration.InterpolationPointArray.Clear();
                // A linear calibration from pixel 1 at the box's smallest coordinate to the last
                // pixel at its largest maps pixels back to stage coordinates.
                doc.xCalibration.InterpolationPointArray.Add(new System.Windows.Point(1, tMinX));
                doc.xCalibration.InterpolationPointArray.Add(new System.Windows.Point(doc.xDim, tMaxX));
                doc.xCalibration.ValueArray = doc.xCalibration.GetLinearArray(doc.xDim);
                doc.xCalibration.Type = CalibType.Linear;

                doc.yCalibration = new xCalibration(doc, CalibType.Linear, Library.Math.Unit.µm);
                doc.yCalibration.Label = "y-Position (µm)";
                doc.yCalibration.InterpolationPointArray.Clear();
                doc.yCalibration.InterpolationPointArray.Add(new System.Windows.Point(1, tMinY));
                doc.yCalibration.InterpolationPointArray.Add(new System.Windows.Point(doc.yDim, tMaxY));
                doc.yCalibration.ValueArray = doc.yCalibration.GetLinearArray(doc.yDim);
                doc.yCalibration.Type = CalibType.Linear;
                doc.ColorMode = ColorMode;
                doc.ViewDisplayMode = "Image";
                doc.Type = DocType.Image;
                string name2 = Global.Settings.Stitching.filename;
                doc.WriteBinaryFile(name2);
            }

            return img;
        }
    }

    /// <summary>
    /// One tile: its captured frame, or null until acquired, and the stage rectangle it covers.
    /// </summary>
    public class ResultFrame
    {
        public Frame DocFrame = null;
        public Rect Range = new Rect();
    }

    /// <summary>
    /// Record written to the position file, pairing a stage target with the rectangle its tile
    /// covers.
    /// </summary>
    public class FileInfoItem
    {
        public Point3D Position = new Point3D();
        public Rect Range = new Rect();
    }

    /// <summary>
    /// Interaktionslogik für PlugInControl.xaml
    /// </summary>
    public partial class PlugInControl : PlugInBase
    {
        /// <summary>
        /// Stage targets in µm; the begin handler divides by 1000 to send millimetres to the axes.
        /// </summary>
        List<Point3D> PositionList = new List<Point3D>();
        /// <summary>
        /// Index of the tile being acquired, shared by the begin and end handlers and by the
        /// per-tile file names.
        /// </summary>
        int positionListCounter = 0;
        public Result result = new Result();
        public Microscope microscope = null;
        public Objective selectedObjective = null;
        public DetectorBase detector = null;
        public StageBase usedStage = null;

        public PlugInControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Copies every control value into Global.Settings.Stitching and persists it; start relies
        /// on this, because the scan reads the settings rather than the controls.
        /// </summary>
        void SaveSettings()
        {
            Global.Settings.Stitching.ModeIndex = ctrlModeSelection.SelectedIndex;
            Global.Settings.Stitching.filename = ctrlFileSelection.Filename;
            Global.Settings.Stitching.fromPos = new System.Windows.Point(ctrlFromX.Value, ctrlFromY.Value);
            Global.Settings.Stitching.toPos = new System.Windows.Point(ctrlToX.Value, ctrlToY.Value);
            Global.Settings.Stitching.overlap = ctrlOverlap.Value;
            Global.Settings.Stitching.calcOverlap = (ctrlOverlapCalcAverage as System.Windows.Controls.Primitives.ToggleButton).IsChecked.Value;
            Global.Settings.Stitching.zRange = ctrlRangeZ.Value;
            Global.Settings.Stitching.zStep = ctrlStepZ.Value;
            Global.SaveSettings();
        }

        public override string Identifier
        {
            get { return "StageControl_Stitching"; }
        }

        /// <summary>
        /// Fills the controls from the saved settings, the reverse of SaveSettings.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            ctrlModeSelection.SelectedIndex = Global.Settings.Stitching.ModeIndex;
            ctrlFileSelection.Filename = Global.Settings.Stitching.filename;
            ctrlFromX.Value = Global.Settings.Stitching.fromPos.X;
            ctrlFromY.Value = Global.Settings.Stitching.fromPos.Y;
            ctrlToX.Value = Global.Settings.Stitching.toPos.X;
            ctrlToY.Value = Global.Settings.Stitching.toPos.Y;
            ctrlOverlap.Value = Global.Settings.Stitching.overlap;
            (ctrlOverlapCalcAverage as System.Windows.Controls.Primitives.ToggleButton).IsChecked = Global.Settings.Stitching.calcOverlap;
            ctrlRangeZ.Value = Global.Settings.Stitching.zRange;
            ctrlStepZ.Value = Global.Settings.Stitching.zStep;
            
            // Setting SelectedIndex above may not raise the change event when the value is
            // unchanged, so the Z group visibility is synced explicitly.
            ctrlModeSelection_SelectionChanged(null, null);
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            SaveSettings();
        }

        private void btnFile_Click(object sender, RoutedEventArgs e)
        {
            // Replaces the current result with one deserialized from a chosen XML file.
            if (sender == btnFileOpenXML)
            {
                string name = FileDialogs.OpenFileDialog(string.Empty, "*.xml", string.Empty, null);
                result = XmlSerializationHelper.Deserialize<Result>(name);
            }
        }

        private void ctrlModeSelection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selection event can fire while the XAML is still loading, before these fields
            // are assigned.
            if (groupZ == null || ctrlModeSelection == null) return;
            // Index 0 is the XY-only mode, so the Z range and step are hidden.
            if (ctrlModeSelection.SelectedIndex == 0)
            {
                groupZ.Visibility = Visibility.Hidden;
            } else
            {
                groupZ.Visibility = Visibility.Visible;
            }
        }

        private void btnReadCurrentPosition_Click(object sender, RoutedEventArgs e)
        {
            // Reads the extent of the document currently shown, using the first and last entries
            // of its calibration arrays.
            if (acqControl.usedStage == null || acqControl.acqControl.Document == null) return;
            PeldaRa.Document.Document doc = acqControl.acqControl.Document;
            Point3D p = acqControl.usedStage.GetPositions();
            double minX = doc.xCalibration.ValueArray[0];
            double maxX = doc.xCalibration.ValueArray[doc.xDim - 1];
            double minY = doc.yCalibration.ValueArray[0];
            double maxY = doc.yCalibration.ValueArray[doc.yDim - 1];

            // The source corner takes the smallest x and the largest y of the view, and the
            // destination takes the largest x and the smallest y.
            if (sender == btnGetSource)
            {
                ctrlFromX.Value = minX;
                ctrlFromY.Value = maxY;
            }
            else if (sender == btnGetDest)
            {
                ctrlToX.Value = maxX;
                ctrlToY.Value = minY;
            }
        }

        /// <summary>
        /// Set only by the stop button; tells the exit handler to skip writing the stitched result.
        /// </summary>
        bool wasStopped = false;
        private void btnExperiment_Click(object sender, RoutedEventArgs e)
        {
            if (sender == btnStartExperiment)
            {
                wasStopped = false;
                // Saving first puts the current control values into the settings that the plan
                // below reads.
                SaveSettings();
                usedStage = acqControl.usedStage;
                if (usedStage == null) {
                    MessageBox.Show("No motorized stage defined or selected!", "Error acquire", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                if (acqControl.microscope == null) return;
                selectedObjective = acqControl.microscope.Objectives[acqControl.microscope.ActiveObjectiveIndex];
                if (selectedObjective == null) return;

                positionListCounter = 0;
                // Any running acquisition is stopped before the handlers below are attached.
                acqControl.acqControl.AcquireStop();
                if (acqControl.acqControl.Document != null &&
                    acqControl.acqControl.Document.xDim > 1 &&
                    acqControl.acqControl.Document.yDim > 1)
                {
                    // Pixels per µm of the active objective at the current image size; a zero y
                    // factor falls back to the x factor, giving square pixels.
                    double stepX = selectedObjective.GetFactorFromResolutionX(acqControl.acqControl.Document.xDim);
                    double stepY = selectedObjective.GetFactorFromResolutionY(acqControl.acqControl.Document.yDim);
                    if (stepY == 0) stepY = stepX;

                    result.ResultFrames.Clear();
                    result.ImageRect = new Rect(new System.Windows.Point(Global.Settings.Stitching.fromPos.X, Global.Settings.Stitching.fromPos.Y),
                                                new System.Windows.Point(Global.Settings.Stitching.toPos.X, Global.Settings.Stitching.toPos.Y));
                    result.PixelStepX = 1.0 / stepX;
                    result.PixelStepY = 1.0 / stepY;

                    // Width and height of one tile in stage µm, for example 1000 pixels at 5
                    // pixels per µm gives 200.
                    double wStep = acqControl.acqControl.Document.xDim / stepX;
                    double hStep = acqControl.acqControl.Document.yDim / stepY;

                    // An area no wider than one tile is replaced by a single tile centred on the
                    // area's middle in that axis. This changes the saved settings values, not the
                    // edit boxes.
                    if (Math.Abs(Global.Settings.Stitching.fromPos.X - Global.Settings.Stitching.toPos.X) <= wStep)
                    {
                        double centreX = (Global.Settings.Stitching.fromPos.X + Global.Settings.Stitching.toPos.X) / 2;
                        Global.Settings.Stitching.fromPos.X = centreX - wStep / 2;
                        Global.Settings.Stitching.toPos.X = centreX + wStep / 2;
                    }
                    if (Math.Abs(Global.Settings.Stitching.fromPos.Y - Global.Settings.Stitching.toPos.Y) <= hStep)
                    {
                        double centreY = (Global.Settings.Stitching.fromPos.Y + Global.Settings.Stitching.toPos.Y) / 2;
                        Global.Settings.Stitching.fromPos.Y = centreY - hStep / 2;
                        Global.Settings.Stitching.toPos.Y = centreY + hStep / 2;
                    }

                    // Tiles advance by their size minus the overlap percentage. For example, 10 %
                    // overlap on a 200 µm tile gives a 180 µm step. From 0 to 500 this yields
                    // centres 90, 270 and 450, each covering 200 µm, so neighbouring tiles share
                    // 20 µm.
                    double wStepReal = 1.0 - Global.Settings.Stitching.overlap / 100.0;
                    double newWStep = wStep * wStepReal;
                    double newHStep = hStep * wStepReal;

                    double posX = Global.Settings.Stitching.fromPos.X + newWStep / 2;
                    double posY = Global.Settings.Stitching.fromPos.Y + newHStep / 2;
                    // The current Z, converted from millimetres to µm, is the centre of the Z
                    // series.
                    double posZ = usedStage.zAxis.PositionInMillimeter.Value * 1000;

                    if (Global.Settings.Stitching.ModeIndex != 0 && Global.Settings.Stitching.zStep <= 0)
                    {
                        MessageBox.Show("The Z step must be greater than zero!", "Error acquire", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    PositionList.Clear();
                    // Centres start half a step inside the start edge and continue while they stay
                    // below the end edge. A start edge already at or beyond the end edge yields no
                    // positions.
                    for (double y = Global.Settings.Stitching.fromPos.Y + newHStep / 2; y < Global.Settings.Stitching.toPos.Y; y += newHStep)
                    {
                        for (double x = Global.Settings.Stitching.fromPos.X + newWStep / 2; x < Global.Settings.Stitching.toPos.X; x += newWStep)
                        {
                            // In XYZ mode every XY tile repeats for each Z from posZ - zRange to
                            // posZ + zRange. A zStep of zero or less is rejected before this loop.
                            if (Global.Settings.Stitching.ModeIndex == 0)
                            {
                                PositionList.Add(new Point3D(x, y, posZ));
                                result.ResultFrames.Add(new ResultFrame()
                                {
                                    Range = new Rect(new System.Windows.Point(x - wStep / 2, y- hStep / 2),
                                                     new System.Windows.Point(x + wStep / 2, y + hStep / 2))
                                });
                            }
                            else
                            {
                                // The bound is inclusive, and each Z position gets its own
                                // ResultFrame with the same XY rectangle, keeping both lists
                                // index-aligned.
                                for (double z = posZ - Global.Settings.Stitching.zRange; z <= posZ + Global.Settings.Stitching.zRange; z+= Global.Settings.Stitching.zStep)
                                {
                                    PositionList.Add(new Point3D(x, y, z));
                                    result.ResultFrames.Add(new ResultFrame()
                                    {
                                        Range = new Rect(new System.Windows.Point(x - wStep / 2, y - hStep / 2),
                                                     new System.Windows.Point(x + wStep / 2, y + hStep / 2))
                                    });
                                }
                            }
                        }
                    }

                    if (PositionList.Count == 0)
                    {
                        MessageBox.Show("The selected area contains no positions!", "Error acquire", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    System.Windows.Size size = result.CalcImageSize();
                    // The canvas pixel count is limited to 256 Mi. The reported size assumes 8
                    // bytes per pixel, so the limit is 2 GiB. For example, 20000 × 15000 is 3e8
                    // pixels, which is rejected at about 2.2 GB.
                    long dataMem = ((long)((long)size.Width * (long)size.Height));
                    long maxNormalDataMem = 268435456; // 256 * 1024 * 1024
                    double dataMemGB = ((dataMem * 8.0) / 1024) / 1024 / 1024;
                    if (dataMem >= maxNormalDataMem)
                    {
                        MessageBox.Show(string.Format("The entire Image is too large. It would be {0}x{1} pixel. The maximum memory size can be 2GB and this would be {2} GB.", size.Width, size.Height, dataMemGB.ToString("#0.0")), "Error acquire", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    // The plan is written next to the target file, with the ".tvb" part of the
                    // name swapped for ".settings".
                    string name = Global.Settings.Stitching.filename.Replace(".tvb", ".settings");
                    List<FileInfoItem> items = new List<FileInfoItem>();
                    for (int i = 0; i < PositionList.Count; i++)
                    {
                        items.Add(new FileInfoItem() { Position = PositionList[i], Range = result.ResultFrames[i].Range });
                    }
                    XmlSerializationHelper.Serialize(name, items);

                    // Removing before adding keeps each handler attached only once when a scan is
                    // started again.
                    acqControl.acqControl.OnBeginAcquire -= AcqControl_OnBeginAcquire;
                    acqControl.acqControl.OnEndAcquire -= AcqControl_OnEndAcquire;
                    acqControl.acqControl.OnExitAcquire -= AcqControl_OnExitAcquire;

                    acqControl.acqControl.OnBeginAcquire += AcqControl_OnBeginAcquire;
                    acqControl.acqControl.OnEndAcquire += AcqControl_OnEndAcquire;
                    acqControl.acqControl.OnExitAcquire += AcqControl_OnExitAcquire;

                    acqControl.acqControl.SelectedDetector.SetParameterValue(eParameters.FastReadoutMode, 1);
                    
                    // The buttons switch to the running state only when the acquisition reports it
                    // started.
                    if (acqControl.acqControl.AcquireStartRunFocus(false, true, true))
                    {
                        btnStartExperiment.IsEnabled = false;
                        btnStopExperiment.IsEnabled = true;
                    }
                }
            } else if (sender == btnStopExperiment)
            {
                wasStopped = true;
                acqControl.acqControl.AcquireStop();
            }
        }

        private void AcqControl_OnBeginAcquire(PeldaRa.Hardware.Detector.AcquireBeginEventArgs e)
        {
            // Moves to the current target, converting µm to the millimetres the axes take.
            usedStage.xAxis.PositionInMillimeter = PositionList[positionListCounter].X / 1000;
            usedStage.yAxis.PositionInMillimeter = PositionList[positionListCounter].Y / 1000;

            // XY mode acquires four frames with a 200 ms pause in between; XYZ mode also moves Z
            // and acquires two frames with 100 ms between.
            if (Global.Settings.Stitching.ModeIndex == 0)
            {
                e.Detector.AcquireFrame();
                e.Detector.AcquireFrame();
                System.Threading.Thread.Sleep(200);
                e.Detector.AcquireFrame();
                e.Detector.AcquireFrame();
            } else
            {
                usedStage.zAxis.PositionInMillimeter = PositionList[positionListCounter].Z / 1000;
                e.Detector.AcquireFrame();
                System.Threading.Thread.Sleep(100);
                e.Detector.AcquireFrame();
            }
        }

        private void AcqControl_OnEndAcquire(PeldaRa.Hardware.Detector.AcquireEventArgs e)
        {
            // A missing frame cancels the run, leaving the counter on the current tile.
            var frame = e.Data.Frames[0];
            if (frame == null)
            {
                e.Cancel = true;
                return;
            }

            e.Data.Image = frame.ToBitmapSource(e.Data.ColorMode);
            result.ColorMode = e.Data.ColorMode;
            // The tile JPEG name adds the index and position. Point3D text such as "12,5;30;100"
            // becomes "12.5,30,100", with commas turned into dots and then semicolons into commas.
            string name = Global.Settings.Stitching.filename.Replace(".tvb", string.Format("_{0}_{1}µm.jpg", positionListCounter, PositionList[positionListCounter].ToString().Replace(",", ".").Replace(";", ",")));

            using (var fileStream = new System.IO.FileStream(name, FileMode.Create))
            {
                BitmapEncoder encoder = new JpegBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(e.Data.Image));
                encoder.Save(fileStream);
            }

            // Only XY mode keeps the frame for stitching; the preview is rebuilt from all tiles so
            // far and assigned through the dispatcher because it is a UI control.
            if (Global.Settings.Stitching.ModeIndex == 0)
            {
                result.ResultFrames[positionListCounter].DocFrame = frame.Clone();
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => { ctrlImagePreview.Source = result.CalculateImage(); }));
            }
            positionListCounter++;
            // Cancelling after the last index ends the run, which leads to the exit handler.
            if (positionListCounter >= PositionList.Count) e.Cancel = true;
        }
        private void AcqControl_OnExitAcquire()
        {
            // Button state and event wiring are UI-bound, so this runs on the dispatcher and also
            // removes the handlers that start attached.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => {
                btnStartExperiment.IsEnabled = true;
                btnStopExperiment.IsEnabled = false;
                acqControl.acqControl.OnBeginAcquire -= AcqControl_OnBeginAcquire;
                acqControl.acqControl.OnEndAcquire -= AcqControl_OnEndAcquire;
                acqControl.acqControl.OnExitAcquire -= AcqControl_OnExitAcquire;
                acqControl.acqControl.SelectedDetector.SetParameterValue(eParameters.FastReadoutMode, 1);
            }));

            // A user stop ends without stitching; the tiles already saved as JPEGs stay on disk.
            if (wasStopped) return;
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => {

                InfoWindow wnd = new InfoWindow();
                wnd.Text = "Saving file...";
                wnd.Topmost = true;
                wnd.Show();
                bool isFinished = false;
                Exception saveError = null;
                // Stitching and saving run on a worker task. The continuation is posted to the UI
                // context and records any AggregateException.
                System.Threading.Tasks.Task.Factory.StartNew(new Action(() => { result.CalculateImage(true); }))
                .ContinueWith(t => { saveError = t.Exception; isFinished = true; }, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
                // This loop blocks inside the dispatcher call, so it pumps messages to let the
                // posted continuation run and set isFinished.
                while (!isFinished) { base.Application.DoEvents(false); }
                wnd.Close();
                // The innermost exception gives the message shown for a failed save.
                if (saveError != null) MessageBox.Show(saveError.GetBaseException().Message, "Error saving", MessageBoxButton.OK, MessageBoxImage.Error);

            }));
        }
    }
}
