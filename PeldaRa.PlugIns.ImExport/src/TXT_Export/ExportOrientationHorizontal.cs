/*
 * Writes a document's frames as delimited text, with one line per y row and one column per x
 * position, following the TXT options in Global.Settings. SaveFile takes the frame list from the
 * settings. It either writes all frames into one file, with an optional report before or after
 * them, or writes one numbered file per frame. Each frame block has a header line, then the x-axis
 * line from GetXAxisStringHorizontal, then the rows from GetFrameStringHorizontal. Those two
 * methods share one condition for an extra leading y-calibration column, so a change to one must
 * be mirrored in the other to keep the columns aligned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PeldaRa.Document;
using FileInfo = System.IO.FileInfo;

namespace PeldaRa.PlugIns.ImExport.TXT_Export
{
  public class ExportOrientationHorizontal
  {
    Document.Document _document = null;

    public ExportOrientationHorizontal(Document.Document document)
    {
      this._document = document;
    }

    public void SaveFile(string filename)
    {
      char sep = 0.1.ToString()[1];
      char sepUser = Global.Settings.TXT.DecimalCharacter[0];

      List<int> list = Global.Settings.TXT.GenerateValueList(_document);

      // An empty frame selection writes no file at all, not even an empty one.
      if (list.Count == 0) return;

      //One file for all frames
      if (Global.Settings.TXT.FileOptions == eFileOptions.OneFileForAllFrames)
      {
        string s = "";
        FileInfo info = new FileInfo(filename);

        // Puts the configured extension in place of the existing one, or adds it when the name has
        // none.
        string newFilename = info.DirectoryName + "\\" + Path.GetFileNameWithoutExtension(info.Name) + "." + Global.Settings.TXT.FileExtension;

        //Open
        using (StreamWriter sw = new StreamWriter(newFilename))
        {
          // ReportIndex 1 places the report and hardware groups before the frames and 2 places
          // them after; any other value writes no report.
          if (Global.Settings.TXT.ReportIndex == 1)
          {
            //Write embeded report
            sw.WriteLine(TextFilePlugIn.GetReportString(this._document.DocFile));
            sw.WriteLine();

            //Write additional information from hardware
            Document.Serializable.Info info2 = this._document.Info;

            // Falls back to the file-level info when the document carries no groups of its own.
            if ((info2 == null || info2.Groups.Count == 0) && (this._document.DocFile != null)) info2 = this._document.DocFile.FileInfo;

            if (Global.Settings.TXT.ReportWriteHardware && info2 != null && info2.Groups.Count > 0)
            {
              foreach(Document.Serializable.Group group in info2.Groups)
              {
                sw.WriteLine(group.Name);
                WriteGroupToFile(sw, group);
                sw.WriteLine();
              }
            }
          }

          foreach(int pos in list)
          {
            // Frame numbers are shown 1-based, so index 0 is written as 'Frame 1'.
            string text = "Frame " + (pos + 1).ToString();

            //Write frame data
            if (Global.Settings.TXT.WriteFrameData)
            {
              // Only the value that matches the frame's type is appended, such as ' (Position:
              // x;y;z)'. A null value or another type adds nothing.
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

            sw.Write(GetXAxisStringHorizontal() + Global.Settings.TXT.GetNewLineCharacter());

            // Rows are collected per frame and written in one call. The extra newline at the end
            // leaves a blank line between frame blocks.
            s = "";

            for(int dy = 0; dy < _document.yDim; dy++)
            {
              s += GetFrameStringHorizontal(dy, pos);
              s += Global.Settings.TXT.GetNewLineCharacter();
            }

            s += Global.Settings.TXT.GetNewLineCharacter();

            sw.Write(s);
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
        //Single file for one frame
        FileInfo info = new FileInfo(filename);

        // Each frame goes to its own file. These files hold only the frame header, the axis line
        // and the rows, with no report, frame values or blank separator line.
        foreach(int pos in list)
        {
          string newFilename = info.DirectoryName + "\\" + Path.GetFileNameWithoutExtension(info.Name);
          // The frame number is 1-based and padded to at least four digits. Index 4 of 'scan.txt'
          // with extension 'dat' gives 'scan_0005.dat', and index 12344 gives 'scan_12345.dat'.
          newFilename += "_" + (pos + 1).ToString("#0000") + "." + Global.Settings.TXT.FileExtension;

          using (StreamWriter sw = new StreamWriter(newFilename))
          {

            sw.Write("Frame " + (pos + 1).ToString() + Global.Settings.TXT.GetNewLineCharacter());

            sw.Write(GetXAxisStringHorizontal() + Global.Settings.TXT.GetNewLineCharacter());

            for(int dY = 0; dY < _document.yDim; dY++)
            {
              sw.Write(GetFrameStringHorizontal(dY, pos) + Global.Settings.TXT.GetNewLineCharacter());
            }

            sw.Close();
          }
        }
      }
    }

    /// <summary>
    /// Recursively writes a group's items as 'Name: Value' lines, then each subgroup under its name
    /// followed by a blank line; a null group writes nothing.
    /// </summary>
    private void WriteGroupToFile(StreamWriter sw, Document.Serializable.Group group)
    {
      if (group != null)
      {
        foreach(Document.Serializable.Item item in group.Items)
        {
          sw.WriteLine(item.Name + ": " + item.Value);
        }

        foreach(Document.Serializable.Group group2 in group.Groups)
        {
          sw.WriteLine(group2.Name);
          WriteGroupToFile(sw, group2);
          sw.WriteLine();
        }
      }
    }

    private string GetXAxisStringHorizontal()
    {
      // The culture's decimal separator is read from how 0.1 formats, so '0,1' gives ','. It is
      // later replaced by the first character of the configured decimal string, and an empty
      // setting throws here.
      char sep = 0.1.ToString()[1];
      char sepUser = Global.Settings.TXT.DecimalCharacter[0];

      string s = "";

      // Adds an empty first cell above the y-calibration column that GetFrameStringHorizontal
      // writes under the same condition.
      if (Global.Settings.TXT.WriteFrameData &&
          _document.yCalibration != null && 
          _document.yCalibration.ValueArray != null && 
          _document.yCalibration.ValueArray.Length == _document.yDim && 
          _document.FirstFrame.ValuePosition != null)
      {
         s += Global.Settings.TXT.GetSeparatorString();
      }

      // Axis values are taken in the x calibration's display unit and formatted with three
      // decimals. For example, 12.3456 becomes '12.346' before the separator swap.
      double[] xCal = _document.GetCalibrationArray(((Calibration)_document.xCalibration).DisplayUnit, false, false, 1);

      for(int dx = 0; dx < xCal.Length; dx++)
      {
        s += xCal[dx].ToString("#0.000").Replace(sep, sepUser);

        // Separators go only between values, so lines carry no trailing separator.
        if (dx != xCal.Length - 1) s += Global.Settings.TXT.GetSeparatorString();
      }

      return s;
    }

    private string GetFrameStringHorizontal(int yPos, int zPos)
    {
      char sep = 0.1.ToString()[1];
      char sepUser = Global.Settings.TXT.DecimalCharacter[0];

      string s = "";

      if (Global.Settings.TXT.WriteFrameData &&
          _document.yCalibration != null &&
          _document.yCalibration.ValueArray != null &&
          _document.yCalibration.ValueArray.Length == _document.yDim &&
          _document.FirstFrame.ValuePosition != null)
      {
        // The length check above makes yCalibration as long as yDim, so any yPos from 0 to yDim-1
        // indexes it in range.
        s += Global.Settings.TXT.GetValueString(_document.yCalibration.ValueArray[yPos]);
        s +=  Global.Settings.TXT.GetSeparatorString();
      }

      for (int dx = 0; dx < _document.xDim; dx++)
      {
        // Missing values come back as NaN through the default argument. They then pass through the
        // shared value formatter and the decimal separator swap.
        s += Global.Settings.TXT.GetValueString(_document.Frames[zPos].GetValueAt(dx, yPos, double.NaN)).Replace(sep, sepUser);

        if (dx != _document.xDim - 1) s += Global.Settings.TXT.GetSeparatorString();
      }

      return s;
    }
  }
}
