/*
 * Writes the selected frames of a document as text in a vertical layout, where each row holds one
 * x calibration value followed by that x position's values across every y index. SaveFile gets the
 * frame list from the TXT settings and then writes either one combined file or one numbered file
 * per frame. In the combined file, an optional report with hardware info groups goes before or
 * after the frame blocks, and WriteGroupToFile prints those groups recursively. The separator,
 * line ending, decimal sign, value format and extension all come from Global.Settings.TXT.
 */
using System;
using System.IO;
using PeldaRa.Document;
using FileInfo = System.IO.FileInfo;
using PeldaRa.Library.Math;

namespace PeldaRa.PlugIns.ImExport.TXT_Export
{
  /// <summary>
  /// Writes each frame as one row per x value: the x value, then one column per y index.
  /// </summary>
  public class ExportOrientationVertical
  {
    /// <summary>
    /// The document whose frames, dimensions and x calibration are exported; it is set once by the
    /// constructor.
    /// </summary>
    Document.Document _document = null;

    public ExportOrientationVertical(Document.Document document)
    {
      this._document = document;
    }

    public void SaveFile(string filename)
    {
      // Formatting 0.1 puts the current culture's decimal sign at index 1, so x values can have it
      // swapped for the user's choice.
      char sep = 0.1.ToString()[1];
      // Indexing [0] throws when DecimalCharacter is empty, before any file is opened.
      char sepUser = Global.Settings.TXT.DecimalCharacter[0];

      string s = "";

      System.Collections.Generic.List<int> list = Global.Settings.TXT.GenerateValueList(_document);

      // With no frames selected the method returns before creating any file.
      if (list.Count == 0) return;

      // The x calibration is computed once and reused for every frame.
      double[] xCal = _document.GetCalibrationArray(((Calibration)_document.xCalibration).DisplayUnit, false, false, 1);

      //One file for all frames
      if (Global.Settings.TXT.FileOptions == eFileOptions.OneFileForAllFrames)
      {
        FileInfo info = new FileInfo(filename);

        // The configured extension replaces the existing one, so "C:\data\scan.dat" with extension
        // "txt" becomes "C:\data\scan.txt"; the path is always joined with a backslash.
        string newFilename = info.DirectoryName + "\\" + Path.GetFileNameWithoutExtension(info.Name) + "." + Global.Settings.TXT.FileExtension;

        //Open
        using (StreamWriter sw = new StreamWriter(newFilename))
        {
          // ReportIndex 1 writes the report ahead of the frame data, 2 writes it after, and any
          // other value writes no report.
          if (Global.Settings.TXT.ReportIndex == 1)
          {
            //Write embeded report
            sw.WriteLine(TextFilePlugIn.GetReportString(this._document.DocFile));
            sw.WriteLine();

            //Write additional information from hardware
            Document.Serializable.Info info2 = this._document.Info;

            // The document's own info is used unless it is null or has no groups, in which case
            // the file-level info takes its place.
            if ((info2 == null || info2.Groups.Count == 0) && (this._document.DocFile != null)) info2 = this._document.DocFile.FileInfo;

            if (Global.Settings.TXT.ReportWriteHardware && info2 != null && info2.Groups.Count > 0)
            {
              foreach (Document.Serializable.Group group in info2.Groups)
              {
                sw.WriteLine(group.Name);
                WriteGroupToFile(sw, group);
                sw.WriteLine();
              }
            }
          }

          foreach(int pos in list)
          {
            //Write frame number
            if (list.Count > 1)
            {
              string text = "Frame " + (pos + 1).ToString();

              //Write frame data
              if (Global.Settings.TXT.WriteFrameData)
              {
                switch (_document.Frames[pos].Type)
                {
                  case FrameType.Angle:
                    if (_document.Frames[pos].ValueAngle != null) text += " (Angle: " + Global.Settings.TXT.GetValueString((double)_document.Frames[pos].ValueAngle) + ")";
                    break;

                  case FrameType.Position:
                    if (_document.Frames[pos].ValuePosition != null) 
                    {
                      text += " (Position: ";
                      text += Global.Settings.TXT.GetValueString(_document.Frames[pos].ValuePosition.Value.X) + ";";
                      text += Global.Settings.TXT.GetValueString(_document.Frames[pos].ValuePosition.Value.Y) + ";";
                      text += Global.Settings.TXT.GetValueString(_document.Frames[pos].ValuePosition.Value.Z) + ")";
                    }
                    break;

                  case FrameType.Temperature:
                    if (_document.Frames[pos].ValueTemperature != null) text += " (Temperature: " + Global.Settings.TXT.GetValueString((double)_document.Frames[pos].ValueTemperature) + ")";
                    break;
                }
              }

              sw.Write(text + Global.Settings.TXT.GetNewLineCharacter());
            }

            //Write first x-axis
            for (int dx = 0; dx < _document.xDim; dx++)
            {
              // Each row is built on its own and written at once, so only one row is held in
              // memory at a time.
              s = "";

              // Only the x value gets the user's decimal sign here; data cells are written as
              // GetValueString returns them.
              s += xCal[dx].ToString("#0.000").Replace(sep, sepUser);

              s += Global.Settings.TXT.GetSeparatorString();

              for (int dy = 0; dy < _document.yDim; dy++)
              {
                s += Global.Settings.TXT.GetValueString(_document.Frames[pos].GetValueAt(dx, dy, double.NaN));

                // The last y column gets no trailing separator.
                if (dy != _document.yDim - 1) s += Global.Settings.TXT.GetSeparatorString();
              }

              s += Global.Settings.TXT.GetNewLineCharacter();

              sw.Write(s);
            }

            // A blank line after each frame block separates it from the next frame or from a
            // trailing report.
            sw.Write(Global.Settings.TXT.GetNewLineCharacter());
          }

          if (Global.Settings.TXT.ReportIndex == 2)
          {
            //Write embeded report
            sw.WriteLine(TextFilePlugIn.GetReportString(this._document.DocFile));
            sw.WriteLine();

            //Write additional information from hardware
            Document.Serializable.Info info2 = this._document.Info;

            if ((info2 == null || info2.Groups.Count == 0) && (this._document.DocFile != null)) info2 = this._document.DocFile.FileInfo;

            if (Global.Settings.TXT.ReportWriteHardware && info2 != null && info2.Groups.Count > 0)
            {
              foreach (Document.Serializable.Group group in info2.Groups)
              {
                sw.WriteLine(group.Name);
                WriteGroupToFile(sw, group);
                sw.WriteLine();
              }
            }
          }

          sw.Close();
        }
      }
      else 
      {
        FileInfo info = new FileInfo(filename);

        foreach(int pos in list)
        {
          string newFilename = info.DirectoryName + "\\" + Path.GetFileNameWithoutExtension(info.Name);
          // The "#0000" format pads the one-based frame number to four digits, for example pos 4
          // gives "scan_0005.txt"; numbers above 9999 simply get more digits.
          newFilename += "_" + (pos + 1).ToString("#0000") + "." + Global.Settings.TXT.FileExtension;

          s = "";

          // Per-file layout puts the separator before every data cell, with no heading and no
          // report. The file is built fully in memory before it is opened.
          for(int dx = 0; dx < _document.xDim; dx++)
          {
            s += xCal[dx].ToString("#0.000").Replace(sep, sepUser);

            for(int dy = 0; dy < _document.yDim; dy++)
            {
              s += Global.Settings.TXT.GetSeparatorString();
              s += Global.Settings.TXT.GetValueString(_document.Frames[pos].GetValueAt(dx, dy, double.NaN));
            }

            s += Global.Settings.TXT.GetNewLineCharacter();
          }

          using (StreamWriter sw = new StreamWriter(newFilename))
          {
            sw.Write(s);
            sw.Close();
          }
        }
      }
    }

    /// <summary>
    /// Writes each item as "Name: Value", then each subgroup as a heading, its recursed contents
    /// and a blank line; a null group writes nothing.
    /// </summary>
    private void WriteGroupToFile(StreamWriter sw, Document.Serializable.Group group)
    {
      if (group != null)
      {
        foreach (Document.Serializable.Item item in group.Items)
        {
          sw.WriteLine(item.Name + ": " + item.Value);
        }

        foreach (Document.Serializable.Group group2 in group.Groups)
        {
          sw.WriteLine(group2.Name);
          WriteGroupToFile(sw, group2);
          sw.WriteLine();
        }
      }
    }
  }
}
