/*
 * Turns a source document of frames into a new result document with one value per source frame,
 * laid out along a calibrated axis or on a grid. The frames carry a stage position, time,
 * temperature, angle or custom value. CreateDocumentFromSource is the main entry: it records the
 * analysis type, initializes the data-view plugin chosen in application settings, dispatches to a
 * Create method, then calls the plugin's Exit. For positions, InitPositions fills the coordinate,
 * range and count fields and picks an acquisition mode; that mode selects one of the Get…Document
 * builders, which read those fields. Every per-frame value passes through GetValue, and the
 * line-scan builder and most mapping builders poll Cancel to stop early.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using System.Threading.Tasks;

using PeldaRa.Library;
using PeldaRa.Library.Math;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Document.Serializable;
using MotorizedStage = PeldaRa.Library.PlugInSystem.MotorizedStage;
using Interpolation = PeldaRa.Library.Math.Interpolation;

using MathNet.Numerics.LinearAlgebra;

namespace PeldaRa.Document
{
   /// <summary>
   /// Holds one source document plus per-run state shared by its methods, so an instance should not
   /// run two builds at once.
   /// </summary>
   public class Analysis
   {
      /// <summary>
      /// Distinct coordinates of the frame positions per axis, sorted ascending; InitPositions
      /// replaces these lists on every call.
      /// </summary>
      private List<double> xValues = null;
      private List<double> yValues = null;
      private List<double> zValues = null;
      /// <summary>
      /// Same content as the lists, as arrays; the XZ and YZ builders pass them to the calibration
      /// lookup, and point mapping scans them for its step sizes and z planes.
      /// </summary>
      private double[] xArray = null;
      private double[] yArray = null;
      private double[] zArray = null;
      /// <summary>
      /// Number of distinct values per axis after InitPositions; GetPointMappingDocument later
      /// overwrites xDim and yDim with its own grid size.
      /// </summary>
      private int xDim;
      private int yDim;
      private int zDim;
      /// <summary>
      /// Extents of the frame positions; the time, temperature, angle, custom-value and
      /// cross-section builders reuse minX and maxX as the ends of their own axis.
      /// </summary>
      private double minX;
      private double maxX;
      private double minY;
      private double maxY;
      private double minZ;
      private double maxZ;
      /// <summary>
      /// Scratch pixel positions written by the XZ and YZ builders; the XY and XYZ builders use
      /// locals of the same names instead.
      /// </summary>
      private double x;
      private double y;
      private double z;
      /// <summary>
      /// Set by CreateDocumentFromSource; GetValue reads it to choose between a frame's custom
      /// value and the plugin.
      /// </summary>
      private AnalysisType analysisType;
      /// <summary>
      /// When false, CreatePositionDocument builds without calling the plugin's Init.
      /// </summary>
      private bool useApplicationSettings = true;
      private Document docSource = null;
      /// <summary>
      /// Plugin used by GetValue and given the destination and color documents; most Create methods
      /// fetch it afresh from settings before building.
      /// </summary>
      private AnalysisDataViewBase analysisDataViewPlugin;
      /// <summary>
      /// Progress counter: the line scan sets it to the current frame index, the mapping builders
      /// count up from zero.
      /// </summary>
      public int CntIterations = 0;
      /// <summary>
      /// Polled after each frame by the loops that check it; setting it stops the build and returns
      /// a partly filled document.
      /// </summary>
      public bool Cancel = false;

      public Analysis(Document docSource, bool useApplicationSettings = true)
      {
         this.docSource = docSource;
         this.useApplicationSettings = useApplicationSettings;
      }

      /// <summary>
      /// Looks up the plugin at the index stored in the stage view settings; a negative or
      /// too-large index gives null, which every caller checks.
      /// </summary>
      private AnalysisDataViewBase GetUsedPlugin()
      {
         int usedIdx = Global.application.ApplicationSettings.Settings.DocControlView.ViewStage.DataViewIndex;
         if (usedIdx >= 0 && usedIdx < AnalysisDataView.PlugIns.Count)
            return AnalysisDataView.PlugIns[usedIdx];
         else
            return null;
      }

      /// <summary>
      /// Returns false when no plugin is selected, otherwise the plugin's own Init result; callers
      /// abort with null on false.
      /// </summary>
      public bool InitPlugin(Document docSource, int xPosRef)
      {
         AnalysisDataViewBase plugin = GetUsedPlugin();
         if (plugin == null) return false;
         return plugin.Init(docSource, xPosRef);
      }

      /// <summary>
      /// Does nothing when no plugin is selected.
      /// </summary>
      public void ExitPlugin(Document docSource, Document docResult)
      {
         AnalysisDataViewBase plugin = GetUsedPlugin();
         if (plugin == null) return;
         plugin.Exit(docSource, docResult);
      }

      /// <summary>
      /// Supplies the number written for one frame; xDest and yDest are the destination cell,
      /// passed on to the plugin along with the frame and the reference position.
      /// </summary>
      private double GetValue(Frame frame, int xPos, int yPos, int xDest, int yDest)
      {
         if (analysisType == AnalysisType.Custom)
         {
            // Custom analysis never consults the plugin; a frame without a custom value counts as
            // 0.
            if (frame.ValueCustom.HasValue)
               return frame.ValueCustom.Value;
            else
               return 0;
         }
         else if (analysisDataViewPlugin == null)
         {
            // With no cached plugin, the settings are read again and this frame yields 0, while
            // later calls use what was found.
            analysisDataViewPlugin = GetUsedPlugin();
            return 0;
         }
         else
            return analysisDataViewPlugin.GetValue(frame, xPos, yPos, xDest, yDest);
      }

      /// <summary>
      /// Collects the distinct coordinates, ranges and counts of all frame positions into the
      /// fields, then classifies the scan; it returns the mode, and the lists passed by ref end up
      /// as the sorted distinct values.
      /// </summary>
      private MotorizedStage.AcquisitionMode InitPositions(ref List<double> xValues, ref List<double> yValues, ref List<double> zValues)
      {
         MotorizedStage.AcquisitionMode results = MotorizedStage.AcquisitionMode.None;
         Point3D p;

         // Reads the recorded scan mode from the "Experiment" group's "Mode" item; it stays null
         // when either is absent and then only the counts decide.
         string settingsMode = null;
         Group groupExperiment = docSource.Info.ByName("Experiment", false);
         if (groupExperiment != null)
         {
            Item itemMode = groupExperiment.ItemByName("Mode");
            if (itemMode != null)
            {
               settingsMode = itemMode.Value;
            }
         }

         xValues = new List<double>();
         yValues = new List<double>();
         zValues = new List<double>();
         // Minimums start at the largest double and maximums at the smallest, so the first frame
         // sets both.
         minX = double.MaxValue;
         maxX = double.MinValue;
         minY = double.MaxValue;
         maxY = double.MinValue;
         minZ = double.MaxValue;
         maxZ = double.MinValue;
         foreach (Frame frame in docSource.Frames)
         {
            // A frame without a position ends the method at once with None, before the arrays and
            // dims are updated; on a fresh instance all three dims then stay 0.
            if (!frame.ValuePosition.HasValue) return results;
            p = frame.ValuePosition.Value;
            if (p.X < minX) minX = p.X;
            if (p.X > maxX) maxX = p.X;
            if (p.Y < minY) minY = p.Y;
            if (p.Y > maxY) maxY = p.Y;
            if (p.Z < minZ) minZ = p.Z;
            if (p.Z > maxZ) maxZ = p.Z;
            xValues.Add(p.X);
            yValues.Add(p.Y);
            zValues.Add(p.Z);
         }
         // Sorting before Distinct keeps the arrays ascending, since Distinct keeps first
         // occurrences in order; equality is exact, so 1.0 and 1.0000001 count as two values.
         xValues.Sort();
         yValues.Sort();
         zValues.Sort();
         xArray = xValues.Distinct().ToArray();
         yArray = yValues.Distinct().ToArray();
         zArray = zValues.Distinct().ToArray();
         xValues = xArray.ToList();
         yValues = yArray.ToList();
         zValues = zArray.ToList();
         xDim = xArray.Length;
         yDim = yArray.Length;
         zDim = zArray.Length;

         // Tests run in order and the first match wins, so line scans win over mappings. For
         // example, 12 frames with 4 distinct x, 3 distinct y and one z fail the XZ test (4 ≠ 12)
         // and the YZ test (3 ≠ 12), skip XYZ because z is single, and match MappingXY since 4×3 =
         // 12.
         if ((xDim > 1 && yDim == 1 && zDim == 1) || settingsMode == "Line Scan X") results = MotorizedStage.AcquisitionMode.LineScanX;
         else if ((xDim == 1 && yDim > 1 && zDim == 1) || settingsMode == "Line Scan Y") results = MotorizedStage.AcquisitionMode.LineScanY;
         else if ((xDim == 1 && yDim == 1 && zDim > 1) || settingsMode == "Line Scan Z") results = MotorizedStage.AcquisitionMode.LineScanZ;
         else if (docSource.Frames.Count == (xDim * zDim) && (yDim == 1)) results = MotorizedStage.AcquisitionMode.MappingXZ;
         else if (docSource.Frames.Count == (yDim * zDim) && (xDim == 1)) results = MotorizedStage.AcquisitionMode.MappingYZ;
         else if (zDim > 1 && docSource.Frames.Count == (xDim * yDim * zDim)) results = MotorizedStage.AcquisitionMode.MappingXYZ;
         else if (docSource.Frames.Count == (xDim * yDim) || settingsMode == "XY Mapping") results = MotorizedStage.AcquisitionMode.MappingXY;
         else
         {
            // check if this document is sorted for an arbitrary line
            if (zDim == 1 && xDim > 1 && yDim > 1)
            {
               // Reached only with a single z and several x and y values that do not form a full
               // grid; each axis is checked for an even spacing.
               bool checkX = true;
               // Steps are scaled by 1000 and rounded to one decimal before comparing, so xArray
               // {0, 0.001, 0.002} gives steps of -1.0 and -1.0 and counts as evenly spaced.
               double xPrevStep = Math.Round((xArray[0] - xArray[1]) * 1000, 1);
               double curStep;
               for (int i = 0; i < xDim - 1; i++)
               {
                  curStep = Math.Round((xArray[i] - xArray[i + 1]) * 1000, 1);
                  if (curStep != xPrevStep)
                     checkX = false;
               }

               bool checkY = true;
               double yPrevStep = Math.Round((yArray[0] - yArray[1]) * 1000, 1);
               for (int i = 0; i < yDim - 1; i++)
               {
                  curStep = Math.Round((yArray[i] - yArray[i + 1]) * 1000, 1);
                  if (curStep != yPrevStep)
                     checkY = false;
               }

               // Both axes evenly spaced gives PointMapping, only x gives LineScanX and only y
               // gives LineScanY.
               if (checkX && checkY)
               {
                  if (xDim == 1 || yDim == 1)
                     return MotorizedStage.AcquisitionMode.LineScanX;
                  else
                     return MotorizedStage.AcquisitionMode.PointMapping;
               }
               else if (checkX && !checkY)
                  return MotorizedStage.AcquisitionMode.LineScanX;
               else if (!checkX && checkY)
                  return MotorizedStage.AcquisitionMode.LineScanY;
            }
            // Neither axis evenly spaced, or a case the tests above did not match, falls back to
            // point mapping.
            results = MotorizedStage.AcquisitionMode.PointMapping;
         }
         return results;
      }

      /// <summary>
      /// Builds a one-row profile with one entry per source frame, in frame order, reversed when
      /// the scan ran from high to low. The frame index is used as the destination column, not the
      /// position.
      /// </summary>
      private Document GetLineScanDocument(Document docSource, MotorizedStage.AcquisitionMode mode, int xPosRef, string xLabel)
      {
         // One row with a column per frame of the source, filled in frame order.
         Document docDestination = new Document(docSource.zDim, 1);

         // The plugin gets the result document and a same-sized RGB color document, which is
         // attached as a child of the result.
         if (analysisDataViewPlugin != null)
         {
            analysisDataViewPlugin.DestinationDocument = docDestination;

            analysisDataViewPlugin.ColorDocument = new Document(docSource.zDim, 1);
            analysisDataViewPlugin.ColorDocument.ColorMode = ColorMode.Color_RGB;
            analysisDataViewPlugin.ColorDocument.Label = "ColorData";
            analysisDataViewPlugin.ColorDocument.Type = DocType.Image;
            docDestination.ChildDocuments.Add(analysisDataViewPlugin.ColorDocument);
         }

         // The axis starts as a linear calibration and is switched to a value array once the
         // values are set.
         docDestination.xCalibration = new xCalibration(docDestination)
         {
            Type = CalibType.Linear,
            Unit = Unit.Manual,
            DisplayUnit = Unit.Manual,
            Label = xLabel
         };
         // The axis values run evenly from the minimum to the maximum of the scanned coordinate.
         switch (mode)
         {
            case MotorizedStage.AcquisitionMode.LineScanX:
               docDestination.xCalibration.ValueArray = Interpolation.Linear.GetLinearArray(minX, maxX, docSource.zDim);
               break;
            case MotorizedStage.AcquisitionMode.LineScanY:
               docDestination.xCalibration.ValueArray = Interpolation.Linear.GetLinearArray(minY, maxY, docSource.zDim);
               break;
            case MotorizedStage.AcquisitionMode.LineScanZ:
               docDestination.xCalibration.ValueArray = Interpolation.Linear.GetLinearArray(minZ, maxZ, docSource.zDim);
               break;
         }
         docDestination.xCalibration.Type = CalibType.ValueArray;

         // A scan that ran from high to low position is stored in reverse so that it matches the
         // axis, which runs from min to max.
         Point3D? pFirst = docSource.Frames[0].ValuePosition;
         // Direction is judged from the first and last frames only; any mode other than Y or Z
         // compares x.
         Point3D? pLast = docSource.Frames[docSource.Frames.Count - 1].ValuePosition;
         bool isDescending = false;
         if (pFirst.HasValue && pLast.HasValue)
            isDescending = mode == MotorizedStage.AcquisitionMode.LineScanY ? pLast.Value.Y < pFirst.Value.Y
               : mode == MotorizedStage.AcquisitionMode.LineScanZ ? pLast.Value.Z < pFirst.Value.Z
               : pLast.Value.X < pFirst.Value.X;

         for (int i = 0; i < docSource.Frames.Count; i++)
         {
            // Progress is reported as the frame index being processed.
            CntIterations = i;
            // With 5 frames in a descending scan, frame 0 goes to column 4 and frame 4 to column
            // 0.
            int idxDest = isDescending ? docSource.Frames.Count - 1 - i : i;
            docDestination.Frames[0].SetValueAt(idxDest, 0, GetValue(docSource.Frames[i], xPosRef, 0, idxDest, 0));

            // Checked after the write, so the current frame is always stored before stopping.
            if (Cancel)
               break;
         }

         return docDestination;
      }

      private Document GetMappingXYDocument(Document docSource, int xPosRef)
      {
         // One cell per distinct x and y value, a single frame, displayed as an image.
         Document docDestination = new Document(xDim, yDim);
         docDestination.Type = DocType.Image;

         if (analysisDataViewPlugin != null)
         {
            analysisDataViewPlugin.DestinationDocument = docDestination;

            analysisDataViewPlugin.ColorDocument = new Document(xDim, yDim);
            analysisDataViewPlugin.ColorDocument.ColorMode = ColorMode.Color_RGB;
            analysisDataViewPlugin.ColorDocument.Label = "ColorData";
            analysisDataViewPlugin.ColorDocument.Type = DocType.Image;
            docDestination.ChildDocuments.Add(analysisDataViewPlugin.ColorDocument);
         }

         docDestination.xCalibration = new xCalibration(docDestination)
         {
            Type = CalibType.Linear,
            Unit = Unit.Manual,
            DisplayUnit = Unit.Manual,
            Label = "x-Position (µm)"
         };
         docDestination.xCalibration.ValueArray = Interpolation.Linear.GetLinearArray(minX, maxX, xDim);
         docDestination.xCalibration.Type = CalibType.ValueArray;

         // The y axis gets a plain Calibration, while the x axis is built with a reference to the
         // destination document.
         docDestination.yCalibration = new Calibration()
         {
            Type = CalibType.Linear,
            Unit = Unit.Manual,
            DisplayUnit = Unit.Manual,
            Label = "y-Position (µm)"
         };
         docDestination.yCalibration.ValueArray = Interpolation.Linear.GetLinearArray(minY, maxY, yDim);
         docDestination.yCalibration.Type = CalibType.ValueArray;

         // The vertical-flip setting of the position view only sets how the y axis is shown; the
         // stored data is not reordered.
         bool isFlipped = Global.application.ApplicationSettings.Settings.DocControlView.ViewStage.PositionView.FlipVertical;
         if (isFlipped)
            docDestination.yCalibration.ShowReversed = true;
         else
            docDestination.yCalibration.ShowReversed = false;

         docDestination.ViewDisplayMode = "Image";

         // Step is the span divided by the count, not by the count minus one. With x at 0, 1 and
         // 2, xStep is 2/3, so x = 1 maps to column 1 and x = 2 computes column 3, which the clamp
         // below pulls back to column 2.
         double xStep = (maxX - minX) / (double)(xDim);
         double yStep = (maxY - minY) / (double)(yDim);

         CntIterations = 0;
         for (int i = 0; i < docSource.Frames.Count; i++)
         {
            CntIterations++;
            Point3D p = docSource.Frames[i].ValuePosition.Value;
            double x = (p.X - minX) / (double)xStep + 1;
            double y = (p.Y - minY) / (double)yStep + 1;
            int idxX = (int)x - 1;
            if (idxX >= docDestination.xDim) idxX = docDestination.xDim - 1;
            if (idxX < 0) idxX = 0;
            int idxY = (int)y - 1;
            if (idxY >= docDestination.yDim) idxY = docDestination.yDim - 1;
            if (idxY < 0) idxY = 0;
            double value = GetValue(docSource.Frames[i], xPosRef, 0, idxX, idxY);
            // In this map only, a zero value is stored as NaN.
            if (value == 0) value = double.NaN;
            // Frames that land on the same cell overwrite each other, so the last one in frame
            // order stays.
            docDestination.Frames[0].SetValueAt(idxX, idxY, value);
         }
         return docDestination;
      }

      private Document GetMappingXZDocument(Document docSource, int xPosRef)
      {
         // Columns are x values and rows are z values; with a single z the result is one row and
         // stays a non-image document.
         Document docDestination = new Document(xDim, zDim);
         if (zDim > 1)
         {
            docDestination.Type = DocType.Image;
            docDestination.ViewDisplayMode = "Image";
         }

         if (analysisDataViewPlugin != null)
         {
            analysisDataViewPlugin.DestinationDocument = docDestination;

            analysisDataViewPlugin.ColorDocument = new Document(xDim, zDim);
            analysisDataViewPlugin.ColorDocument.ColorMode = ColorMode.Color_RGB;
            analysisDataViewPlugin.ColorDocument.Label = "ColorData";
            analysisDataViewPlugin.ColorDocument.Type = DocType.Image;
            docDestination.ChildDocuments.Add(analysisDataViewPlugin.ColorDocument);
         }

         docDestination.xCalibration = new xCalibration(docDestination)
         {
            Type = CalibType.Linear,
            Unit = Unit.Manual,
            DisplayUnit = Unit.Manual,
            Label = "x-Position (µm)"
         };
         docDestination.xCalibration.ValueArray = Interpolation.Linear.GetLinearArray(minX, maxX, xDim);
         docDestination.xCalibration.Type = CalibType.ValueArray;
         docDestination.yCalibration = new Calibration()
         {
            Type = CalibType.Linear,
            Unit = Unit.Manual,
            DisplayUnit = Unit.Manual,
            Label = "z-Position (µm)"
         };
         docDestination.yCalibration.ValueArray = Interpolation.Linear.GetLinearArray(minZ, maxZ, zDim);
         docDestination.yCalibration.Type = CalibType.ValueArray;

         CntIterations = 0;
         for (int i = 0; i < docSource.Frames.Count; i++)
         {
            CntIterations++;
            Point3D p = docSource.Frames[i].ValuePosition.Value;
            // The cell comes from the calibration lookup against the distinct coordinates rather
            // than from a computed step; its result is taken as one-based.
            this.x = docDestination.xCalibration.GetPixelPositionFromValue(xArray, p.X, Unit.Manual);
            this.y = docDestination.yCalibration.GetPixelPositionFromValue(zArray, p.Z, Unit.Manual);
            // A one-based position of 1 becomes index 0; out-of-range results are clamped to the
            // first or last cell.
            int idxX = (int)x - 1;
            if (idxX >= docDestination.xDim) idxX = docDestination.xDim - 1;
            if (idxX < 0) idxX = 0;
            int idxY = (int)y - 1;
            if (idxY >= docDestination.yDim) idxY = docDestination.yDim - 1;
            if (idxY < 0) idxY = 0;
            // Unlike the XY map, zeros are stored as they are.
            docDestination.Frames[0].SetValueAt(idxX, idxY, GetValue(docSource.Frames[i], xPosRef, 0, idxX, idxY));

            if (Cancel)
               break;
         }
         return docDestination;
      }

      private Document GetMappingYZDocument(Document docSource, int xPosRef)
      {
         // Same layout as the XZ map, with y on the horizontal axis and z on the vertical.
         Document docDestination = new Document(yDim, zDim);
         if (zDim > 1)
         {
            docDestination.Type = DocType.Image;
            docDestination.ViewDisplayMode = "Image";
         }

         if (analysisDataViewPlugin != null)
         {
            analysisDataViewPlugin.DestinationDocument = docDestination;

            analysisDataViewPlugin.ColorDocument = new Document(yDim, zDim);
            analysisDataViewPlugin.ColorDocument.ColorMode = ColorMode.Color_RGB;
            analysisDataViewPlugin.ColorDocument.Label = "ColorData";
            analysisDataViewPlugin.ColorDocument.Type = DocType.Image;
            docDestination.ChildDocuments.Add(analysisDataViewPlugin.ColorDocument);
         }

         docDestination.xCalibration = new xCalibration(docDestination)
         {
            Type = CalibType.Linear,
            Unit = Unit.Manual,
            DisplayUnit = Unit.Manual,
            Label = "y-Position (µm)"
         };
         docDestination.xCalibration.ValueArray = Interpolation.Linear.GetLinearArray(minY, maxY, yDim);
         docDestination.xCalibration.Type = CalibType.ValueArray;
         docDestination.yCalibration = new Calibration()
         {
            Type = CalibType.Linear,
            Unit = Unit.Manual,
            DisplayUnit = Unit.Manual,
            Label = "z-Position (µm)"
         };
         docDestination.yCalibration.ValueArray = Interpolation.Linear.GetLinearArray(minZ, maxZ, zDim);
         docDestination.yCalibration.Type = CalibType.ValueArray;

         CntIterations = 0;
         for (int i = 0; i < docSource.Frames.Count; i++)
         {
            CntIterations++;
            Point3D p = docSource.Frames[i].ValuePosition.Value;
            // y positions are looked up in yArray and z positions in zArray, matching the two axes
            // set above.
            this.x = docDestination.xCalibration.GetPixelPositionFromValue(yArray, p.Y, Unit.Manual);
            this.y = docDestination.yCalibration.GetPixelPositionFromValue(zArray, p.Z, Unit.Manual);
            int idxX = (int)x - 1;
            if (idxX >= docDestination.xDim) idxX = docDestination.xDim - 1;
            if (idxX < 0) idxX = 0;
            int idxY = (int)y - 1;
            if (idxY >= docDestination.yDim) idxY = docDestination.yDim - 1;
            if (idxY < 0) idxY = 0;
            docDestination.Frames[0].SetValueAt(idxX, idxY, GetValue(docSource.Frames[i], xPosRef, 0, idxX, idxY));

            if (Cancel)
               break;
         }

         return docDestination;
      }

      private Document GetMappingXYZDocument(Document docSource, int xPosRef)
      {
         // A stack with one xDim×yDim frame per distinct z value.
         Document doc = new Document(xDim, yDim, zDim);
         doc.Type = DocType.Image;
         doc.ViewDisplayMode = "Image";

         if (analysisDataViewPlugin != null)
         {
            analysisDataViewPlugin.DestinationDocument = doc;

            analysisDataViewPlugin.ColorDocument = new Document(xDim, yDim, zDim);
            analysisDataViewPlugin.ColorDocument.ColorMode = ColorMode.Color_RGB;
            analysisDataViewPlugin.ColorDocument.Label = "ColorData";
            analysisDataViewPlugin.ColorDocument.Type = DocType.Image;
            doc.ChildDocuments.Add(analysisDataViewPlugin.ColorDocument);
         }

         doc.xCalibration = new xCalibration(doc)
         {
            Type = CalibType.Linear,
            Unit = Unit.Manual,
            DisplayUnit = Unit.Manual,
            Label = "x-Position (µm)"
         };
         doc.xCalibration.ValueArray = Interpolation.Linear.GetLinearArray(minX, maxX, xDim);
         doc.xCalibration.Type = CalibType.ValueArray;

         doc.yCalibration = new Calibration()
         {
            Type = CalibType.Linear,
            Unit = Unit.Manual,
            DisplayUnit = Unit.Manual,
            Label = "y-Position (µm)"
         };
         doc.yCalibration.ValueArray = Interpolation.Linear.GetLinearArray(minY, maxY, yDim);
         doc.yCalibration.Type = CalibType.ValueArray;
         // As in the XY map, the flip setting only changes how the y axis is shown.
         bool isFlipped = Global.application.ApplicationSettings.Settings.DocControlView.ViewStage.PositionView.FlipVertical;
         if (isFlipped)
            doc.yCalibration.ShowReversed = true;
         else
            doc.yCalibration.ShowReversed = false;

         doc.zCalibration = new Calibration()
         {
            Type = CalibType.Linear,
            Unit = Unit.Manual,
            DisplayUnit = Unit.Manual,
            Label = "z-Position (µm)"
         };
         doc.zCalibration.ValueArray = Interpolation.Linear.GetLinearArray(minZ, maxZ, zDim);
         doc.zCalibration.Type = CalibType.ValueArray;
         doc.ViewDisplayMode = "Image";

         // Steps are computed as in the XY map, span divided by count, and out-of-range indices
         // are clamped below.
         double xStep = (maxX - minX) / (double)(xDim);
         double yStep = (maxY - minY) / (double)(yDim);
         double zStep = (maxZ - minZ) / (double)(zDim);

         CntIterations = 0;

         // Frames are processed in parallel, so when two frames map to the same cell, which one
         // remains depends on scheduling.
         Parallel.For(0, docSource.Frames.Count, (i, loopState) =>
         {
            CntIterations++;
            Point3D p = docSource.Frames[i].ValuePosition.Value;
            double x = (p.X - minX) / (double)xStep + 1;
            double y = (p.Y - minY) / (double)yStep + 1;
            double z = (p.Z - minZ) / (double)zStep + 1;
            int idxX = (int)x - 1;
            if (idxX >= doc.xDim) idxX = doc.xDim - 1;
            if (idxX < 0) idxX = 0;
            int idxY = (int)y - 1;
            if (idxY >= doc.yDim) idxY = doc.yDim - 1;
            if (idxY < 0) idxY = 0;
            int idxZ = (int)z - 1;
            if (idxZ >= doc.zDim) idxZ = doc.zDim - 1;
            if (idxZ < 0) idxZ = 0;
            // The source frame is frame i, whose position chose the cell. xyPos is the cell's
            // index with x fastest, then y, then z. For example, with 3×2 cells per plane,
            // cell (1,1,1) has index 1*6 + 1*3 + 1 = 10.
            int xyPos = idxZ * xValues.Count * yValues.Count + idxY * xValues.Count + idxX;
            // The z index picks the destination plane; x and y index within it.
            doc.Frames[idxZ].SetValueAt(idxX, idxY, GetValue(docSource.Frames[i], xPosRef, 0, idxX, idxY));

            // Stop prevents further iterations from starting, but iterations already running still
            // finish their writes.
            if (Cancel)
               loopState.Stop();
         }
         );

         return doc;
      }

      private Document GetPointMappingDocument(Document docSource, int xPosRef)
      {
         // The smallest gap between neighbouring distinct x values becomes the grid step; with a
         // single x value no gap exists and the step stays at double.MaxValue.
         double xMinStep = double.MaxValue;
         for (int i = 1; i < xArray.Length; i++)
         {
            double step = xArray[i] - xArray[i - 1];
            if (step < xMinStep)
               xMinStep = step;
         }

         double yMinStep = double.MaxValue;
         for (int i = 1; i < yArray.Length; i++)
         {
            double step = yArray[i] - yArray[i - 1];
            if (step < yMinStep)
               yMinStep = step;
         }

         // Rounding to five decimals removes tiny floating-point differences before the step is
         // used to size the grid.
         xMinStep = Math.Round(xMinStep, 5, MidpointRounding.AwayFromZero);
         yMinStep = Math.Round(yMinStep, 5, MidpointRounding.AwayFromZero);

         // Grid size is span divided by step plus one. For x values {0, 0.5, 2}, the step is 0.5,
         // the span 2, so xDim = 4 + 1 = 5; with one x value, the span over double.MaxValue rounds
         // to 0, giving xDim = 1.
         xDim = (int)(Math.Abs(Math.Round((minX - maxX) / xMinStep, 0)) + 1);
         yDim = (int)(Math.Abs(Math.Round((minY - maxY) / yMinStep, 0)) + 1);

         // zDim keeps the count of distinct z values, so there is one plane per z.
         Document doc = new Document(xDim, yDim, zDim);
         if (analysisDataViewPlugin != null)
         {
            analysisDataViewPlugin.DestinationDocument = doc;

            analysisDataViewPlugin.ColorDocument = new Document(xDim, yDim, zDim);
            analysisDataViewPlugin.ColorDocument.ColorMode = ColorMode.Color_RGB;
            analysisDataViewPlugin.ColorDocument.Label = "ColorData";
            analysisDataViewPlugin.ColorDocument.Type = DocType.Image;
            doc.ChildDocuments.Add(analysisDataViewPlugin.ColorDocument);
         }

         doc.xCalibration = new xCalibration(doc)
         {
            Type = CalibType.Linear,
            Unit = Unit.Manual,
            DisplayUnit = Unit.Manual,
            Label = "x-Position (µm)"
         };
         doc.xCalibration.ValueArray = Interpolation.Linear.GetLinearArray(minX, maxX, xDim);
         doc.xCalibration.Type = CalibType.ValueArray;

         doc.yCalibration = new Calibration()
         {
            Type = CalibType.Linear,
            Unit = Unit.Manual,
            DisplayUnit = Unit.Manual,
            Label = "y-Position (µm)"
         };
         doc.yCalibration.ValueArray = Interpolation.Linear.GetLinearArray(minY, maxY, yDim);
         doc.yCalibration.Type = CalibType.ValueArray;

         doc.zCalibration = new Calibration()
         {
            Type = CalibType.Linear,
            Unit = Unit.Manual,
            DisplayUnit = Unit.Manual,
            Label = "z-Position (µm)"
         };
         doc.zCalibration.ValueArray = Interpolation.Linear.GetLinearArray(minZ, maxZ, zDim);
         doc.zCalibration.Type = CalibType.ValueArray;
         doc.ViewDisplayMode = "Image";

         // The grid step here is the smallest spacing, so cells are evenly spaced even where the
         // measured points are not.
         double xStep = xMinStep;
         double yStep = yMinStep;

         CntIterations = 0;
         // Runs in parallel like the XYZ map.
         Parallel.For(0, docSource.Frames.Count, (i, loopState) =>
         {
            CntIterations++;
            // Frames without a position are skipped and their cells are never written.
            if (docSource.Frames[i].ValuePosition.HasValue)
            {
               Point3D p = docSource.Frames[i].ValuePosition.Value;
               // Positions are rounded to the nearest cell, so with step 0.5 and minX 0, x = 2
               // gives 2/0.5 + 1 = 5 and index 4.
               double x = Math.Round((p.X - minX) / xStep + 1);
               double y = Math.Round((p.Y - minY) / yStep + 1);
               int idxX = (int)x - 1;
               if (idxX >= doc.xDim) idxX = doc.xDim - 1;
               if (idxX < 0) idxX = 0;
               int idxY = (int)y - 1;
               if (idxY >= doc.yDim) idxY = doc.yDim - 1;
               if (idxY < 0) idxY = 0;
               // Each point is written to the plane of its own z value.
               int idxZ = Array.IndexOf(zArray, p.Z);
               // A z not found by exact match in zArray is written to the first plane.
               if (idxZ < 0) idxZ = 0;
               doc.Frames[idxZ].SetValueAt(idxX, idxY, GetValue(docSource.Frames[i], xPosRef, 0, idxX, idxY));

               if (Cancel)
                  loopState.Stop();
            }
         }
         );


         return doc;
      }

      /// <summary>
      /// Runs the position scan without building anything; as a side effect it refreshes the
      /// coordinate, range and count fields.
      /// </summary>
      public MotorizedStage.AcquisitionMode GetPositionMode()
      {
         return InitPositions(ref xValues, ref yValues, ref zValues);
      }

      /// <summary>
      /// Builds the position-based result; a mode other than None or PointMapping overrides the
      /// detected one, so PointMapping is only used when detected.
      /// </summary>
      public Document CreatePositionDocument(int xPosRef, MotorizedStage.AcquisitionMode mode)
      {
         Document docDestination = null;
         analysisDataViewPlugin = GetUsedPlugin();
         // Must run before the dim check and the builders, which read the fields it fills.
         MotorizedStage.AcquisitionMode acqMode = InitPositions(ref xValues, ref yValues, ref zValues);
         // if the mode has been selected manualy
         if (mode != MotorizedStage.AcquisitionMode.PointMapping && mode != MotorizedStage.AcquisitionMode.None)
            acqMode = mode;

         // All three counts are zero when the source has no frames, or when a fresh instance met a
         // frame without a position; null is returned then.
         if (xDim == 0 && yDim == 0 && zDim == 0)
            return null;

         // When reached through CreateDocumentFromSource, the plugin's Init and Exit run once here
         // and again in that method.
         if (useApplicationSettings)
         {
            if (!InitPlugin(docSource, xPosRef))
               return null;
         }
         // Re-read after Init so the builders use the plugin now selected in settings.
         analysisDataViewPlugin = GetUsedPlugin();
         switch (acqMode)
         {
            case MotorizedStage.AcquisitionMode.LineScanX:
               docDestination = GetLineScanDocument(docSource, acqMode, xPosRef, "x-Position (µm)");
               break;
            case MotorizedStage.AcquisitionMode.LineScanY:
               docDestination = GetLineScanDocument(docSource, acqMode, xPosRef, "y-Position (µm)");
               break;
            case MotorizedStage.AcquisitionMode.LineScanZ:
               docDestination = GetLineScanDocument(docSource, acqMode, xPosRef, "z-Position (µm)");
               break;
            case MotorizedStage.AcquisitionMode.MappingXY:
               docDestination = GetMappingXYDocument(docSource, xPosRef);
               break;
            case MotorizedStage.AcquisitionMode.MappingXZ:
               docDestination = GetMappingXZDocument(docSource, xPosRef);
               break;
            case MotorizedStage.AcquisitionMode.MappingYZ:
               docDestination = GetMappingYZDocument(docSource, xPosRef);
               break;
            case MotorizedStage.AcquisitionMode.MappingXYZ:
               docDestination = GetMappingXYZDocument(docSource, xPosRef);
               break;
            case MotorizedStage.AcquisitionMode.PointMapping:
               docDestination = GetPointMappingDocument(docSource, xPosRef);
               break;
         }
         if (docDestination == null)
            return null;
         // Exit is only called when a builder produced a document.
         ExitPlugin(docSource, docDestination);
         return docDestination;
      }

      /// <summary>
      /// Builds a one-row profile against time in seconds, counted from the first frame.
      /// </summary>
      public Document CreateTimeDocument(int xPosRef)
      {
         analysisDataViewPlugin = GetUsedPlugin();
         minX = 0;
         // Timestamps are read as DateTime ticks; the axis spans from 0 to the gap between the
         // first frame and the frame at index zDim-1.
         maxX = new DateTime(docSource.Frames[docSource.zDim - 1].TimeStamp).Subtract(new DateTime(docSource.Frames[0].TimeStamp)).TotalSeconds;

         Document docDestination = new Document(docSource.zDim, 1);
         docDestination.xCalibration = new xCalibration(docDestination)
         {
            Type = CalibType.Linear,
            Unit = Unit.Manual,
            DisplayUnit = Unit.Manual,
            Label = "Time sec"
         };
         // Axis values are spaced evenly over that span, whatever the actual times of the frames
         // in between; 11 frames over 10 s give one column per second.
         docDestination.xCalibration.ValueArray = Interpolation.Linear.GetLinearArray(minX, maxX, docSource.zDim);
         docDestination.xCalibration.Type = CalibType.ValueArray;

         for (int i = 0; i < docSource.Frames.Count; i++)
         {
            // No Cancel check and no progress update in this loop.
            docDestination.Frames[0].SetValueAt(i, 0, GetValue(docSource.Frames[i], xPosRef, 0, i, 0));
         }

         return docDestination;
      }

      /// <summary>
      /// Builds a one-row profile against temperature; both the first frame and the frame at index
      /// zDim-1 need a temperature, since reading Value on an empty nullable throws.
      /// </summary>
      public Document CreateTemperatureDocument(int xPosRef)
      {
         analysisDataViewPlugin = GetUsedPlugin();
         minX = docSource.Frames[0].ValueTemperature.Value;
         maxX = docSource.Frames[docSource.zDim - 1].ValueTemperature.Value;

         Document docDestination = new Document(docSource.zDim, 1);
         docDestination.xCalibration = new xCalibration(docDestination)
         {
            Type = CalibType.Linear,
            Unit = Unit.Manual,
            DisplayUnit = Unit.Manual,
            Label = "Temperature °C"
         };
         // Axis values are spaced evenly between the two end temperatures, not taken from each
         // frame.
         docDestination.xCalibration.ValueArray = Interpolation.Linear.GetLinearArray(minX, maxX, docSource.zDim);
         docDestination.xCalibration.Type = CalibType.ValueArray;

         for (int i = 0; i < docSource.Frames.Count; i++)
         {
            docDestination.Frames[0].SetValueAt(i, 0, GetValue(docSource.Frames[i], xPosRef, 0, i, 0));
         }

         return docDestination;
      }

      /// <summary>
      /// Builds a one-row profile against angle, with the axis spaced evenly between the first and
      /// last frames' angles, which must both be set.
      /// </summary>
      public Document CreateAngleDocument(int xPosRef)
      {
         analysisDataViewPlugin = GetUsedPlugin();
         minX = docSource.Frames[0].ValueAngle.Value;
         maxX = docSource.Frames[docSource.zDim - 1].ValueAngle.Value;

         Document docDestination = new Document(docSource.zDim, 1);
         docDestination.xCalibration = new xCalibration(docDestination)
         {
            Type = CalibType.Linear,
            Unit = Unit.Manual,
            DisplayUnit = Unit.Manual,
            Label = "Angle °"
         };
         docDestination.xCalibration.ValueArray = Interpolation.Linear.GetLinearArray(minX, maxX, docSource.zDim);
         docDestination.xCalibration.Type = CalibType.ValueArray;

         for (int i = 0; i < docSource.Frames.Count; i++)
         {
            docDestination.Frames[0].SetValueAt(i, 0, GetValue(docSource.Frames[i], xPosRef, 0, i, 0));
         }

         return docDestination;
      }

      /// <summary>
      /// Copies each frame's custom value directly, without the plugin, against frame numbers 1 to
      /// zDim.
      /// </summary>
      public Document CreateCustomValueDocument()
      {
         minX = 1;
         maxX = docSource.zDim;

         Document docDestination = new Document(docSource.zDim, 1);
         docDestination.xCalibration = new xCalibration(docDestination)
         {
            Type = CalibType.Linear,
            Unit = Unit.Manual,
            DisplayUnit = Unit.Manual,
            Label = "Frame Number",
         };
         docDestination.xCalibration.ValueArray = Interpolation.Linear.GetLinearArray(minX, maxX, docSource.zDim);
         docDestination.xCalibration.Type = CalibType.ValueArray;
         // The y axis label becomes the first frame's custom unit; auto labelling is turned off so
         // that label is kept, and the same text is used as the data label.
         docDestination.yCalibration.DisplayUnit = Unit.Manual;
         docDestination.yCalibration.Label = docSource.FirstFrame.UnitCustom;
         docDestination.yCalibration.UseAutoLabel = false;
         docDestination.DataLabel = docDestination.yCalibration.Label;

         for (int i = 0; i < docSource.Frames.Count; i++)
         {
            // Every frame must have a custom value, since Value is read without a check.
            docDestination.Frames[0].SetValueAt(i, 0, docSource.Frames[i].ValueCustom.Value);
         }

         return docDestination;
      }

      /// <summary>
      /// Builds a one-row profile with one column per frame, indexed by wavelength when the source
      /// is a multispectral stack and by frame number otherwise.
      /// </summary>
      public Document CreateCrossSectionDocument(int xPosRef)
      {
         analysisDataViewPlugin = GetUsedPlugin();
         minX = 1;
         maxX = docSource.zDim - 1; // always skip the last point

         Document docDestination = new Document(docSource.zDim, 1);

         // if the cross section is a multi spectral document, use the wavelength
         if (docSource.zCalibration.Unit == Unit.Manual && docSource.CheckDocumentType(FrameType.Wavelength))
         {
            docDestination.xCalibration = new xCalibration(docDestination)
            {
               Type = CalibType.Linear,
               Unit = Unit.Manual,
               DisplayUnit = Unit.Manual,
               Label = docSource.zCalibration.Label
            };
            // The axis runs evenly from the first to the last frame's wavelength, labelled with
            // the source's z label; auto labelling is off so that label stays.
            docDestination.xCalibration.ValueArray = Interpolation.Linear.GetLinearArray(docSource.FirstFrame.ValueWavelength.Value, docSource.LastFrame.ValueWavelength.Value, docSource.zDim);
            docDestination.xCalibration.Type = CalibType.ValueArray;
            docDestination.xCalibration.UseAutoLabel = false;
         }
         else
         {
            docDestination.xCalibration = new xCalibration(docDestination)
            {
               Type = CalibType.Linear,
               Unit = Unit.Manual,
               DisplayUnit = Unit.Manual,
               Label = "Frame #"
            };
            docDestination.xCalibration.ValueArray = Interpolation.Linear.GetLinearArray(minX, maxX, docSource.zDim);
            docDestination.xCalibration.Type = CalibType.ValueArray;
         }

         for (int i = 0; i < docSource.Frames.Count; i++)
         {
            docDestination.Frames[0].SetValueAt(i, 0, GetValue(docSource.Frames[i], xPosRef, 0, i, 0));
         }

         return docDestination;
      }

      /// <summary>
      /// Main entry: the plugin must initialize for any analysis type, otherwise nothing is built
      /// and null is returned.
      /// </summary>
      public Document CreateDocumentFromSource(int xPosRef, AnalysisType type)
      {
         Document docDestination = null;
         // Set first because GetValue reads it during every build below.
         analysisType = type;

         if (!InitPlugin(docSource, xPosRef))
            return null;

         switch (type)
         {
            case AnalysisType.Position:
               docDestination = CreatePositionDocument(xPosRef, MotorizedStage.AcquisitionMode.None);
               break;
            case AnalysisType.Temperature:
               docDestination = CreateTemperatureDocument(xPosRef);
               break;
            case AnalysisType.Time:
               docDestination = CreateTimeDocument(xPosRef);
               break;
            case AnalysisType.Angle:
               docDestination = CreateAngleDocument(xPosRef);
               break;
            case AnalysisType.Custom:
               Document docTemp = null;
               // Custom values are first laid out by position; if that yields null, for example
               // when frames lack positions, a plain frame-number profile of the custom values is
               // built instead.
               docTemp = CreatePositionDocument(xPosRef, MotorizedStage.AcquisitionMode.None);
               if (docTemp == null)
                  docTemp = CreateCustomValueDocument();
               docDestination = docTemp;
               break;
            case AnalysisType.CrossSection:
               docDestination = CreateCrossSectionDocument(xPosRef);
               break;
         }

         if (docDestination == null)
            return null;

         // Exit is called only after a document was produced.
         ExitPlugin(docSource, docDestination);

         return docDestination;
      }
   }
}
