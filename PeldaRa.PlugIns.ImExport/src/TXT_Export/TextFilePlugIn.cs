/*
 * Registers the text import and export with the plugin system and implements both. main loads the
 * TXT settings, registers import under the configured extension, 'txt' and 'csv', and registers
 * export under the configured extension. The export registration is kept static so the options
 * panel can change its extension. Import reads two-column lines into a single-frame document, and
 * Export picks the exporter by the configured orientation, using freshly loaded settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using PeldaRa.Document;
using FileInfo = System.IO.FileInfo;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;
using Calibration = PeldaRa.Document.Calibration;

namespace PeldaRa.PlugIns.ImExport.TXT_Export
{
  public class TextFilePlugIn : PlugInBaseRegister
  {
    /// <summary>
    /// Reassigned by each import registration, so after main it holds the 'csv' registration.
    /// </summary>
    public static RegisteredPlugIn_FileImport plugin_import;
    public static RegisteredPlugIn_FileExport plugin_export;

    public void main()
    {
      //Load Settings
      Global.LoadSettings();

      plugin_import = RegisterPlugIn_FileImport(Global.Settings.TXT.FileExtension, "Text-File", Import);
      plugin_import = RegisterPlugIn_FileImport("txt", "Text-File", Import);
      plugin_import = RegisterPlugIn_FileImport("csv", "Text-File", Import);
      plugin_export = RegisterPlugIn_FileExport(Global.Settings.TXT.FileExtension, "Text-File", false, Export, ExportGetControl);
    }

    public DocumentFile Import(string filename)
    {
      try
      {
        using(StreamReader sr = new StreamReader(filename))
        {
          //One Dim -> Read x-Axis and spectrum
          string line = "";
          List<double> xAxis = new List<double>();
          List<double> data = new List<double>();

          do
          {
            line = sr.ReadLine();

            if (line != null)
            {
              // Tabs and semicolons both work as delimiters. Only lines with exactly two non-empty
              // fields are used, so lines with more or fewer columns are skipped.
              line = line.Replace('\t', ';');
              string[] subs = line.Split(';');

              if (subs.Length == 2 && subs[0] != "" && subs[1] != "")
              {
                double val1 = Library.Tools.XML.StringToDouble(subs[0]);
                double val2 = Library.Tools.XML.StringToDouble(subs[1]);

                // Rows whose x value equals 0.0 are dropped together with their data value, so
                // xAxis and data keep the same length.
                if (val1 != 0.0)
                {
                  xAxis.Add(val1);
                  data.Add(val2);
                }
              }
            }
          }
          while (line != null);

          //Generate Document and DocumentFile
          Document.Document d = new Document.Document(xAxis.Count, 1);
          // The document is xAxis.Count wide and 1 high, and its x calibration uses the read
          // values directly with no unit.
          d.Frames[0].Data = data.ToArray();
          ((Calibration)d.xCalibration).Unit = Library.Math.Unit.None;
          ((Calibration)d.xCalibration).DisplayUnit = Library.Math.Unit.None;
          ((Calibration)d.xCalibration).Type = CalibType.Calibration;
          ((Calibration)d.xCalibration).ValueArray = xAxis.ToArray();

          DocumentFile ret = new DocumentFile(d, (Hardware.Setup.Setup)null);

          return ret;
        }
      }
      catch (Exception ex) 
      { 
        // Any read or parse failure is reported to the user and yields null instead of a document.
        Library.Global.application.UserInterface.AddMessage(System.Drawing.SystemIcons.Error, "Import Text-File Error", ex.Message, "Text-Import"); 
        return null; 
      }
    }

    public bool Export(string filename, DocumentFile docFile)
    {
      // Only a null file or a file without documents returns false; failures during writing are
      // reported and still return true.
      if (docFile == null) return false;

      if (docFile.Documents.Count == 0) return false;

      try
      {
        if (!(docFile.Documents.Count > 0)) throw new Exception();

        //Set new file extension
        try
        {
          FileInfo file = new FileInfo(filename);
          // Swaps the current extension for '.txt', so 'data.csv' becomes 'data.txt', and the
          // exporter then applies the configured extension. A name that FileInfo rejects is left
          // unchanged.
          filename = filename.Replace(file.Extension, ".txt");
        }
        catch { }

        //Load Settings
        Global.LoadSettings();

        //Export
        if (Global.Settings.TXT.Orientation == eOrientation.Horizontal)
        {
          // The exporter works from the settings just loaded from storage, not from any open
          // options panel.
          ExportOrientationHorizontal o = new ExportOrientationHorizontal(docFile.Documents[0]);
          o.SaveFile(filename);
        }
        else
        {
          ExportOrientationVertical o = new ExportOrientationVertical(docFile.Documents[0]);
          o.SaveFile(filename);
        }
      }
      catch (Exception ex)
      {
        Library.Global.application.UserInterface.AddMessage(System.Drawing.SystemIcons.Error, "Export Text-File Error", ex.Message, "Text-Export");
      }

      return true;
    }

    public PlugInBaseExportControl ExportGetControl()
    {
      return new ControlExport_TXT();
    }

    public static string GetReportString(DocumentFile docFile)
    {
      // With EmbedFromFile set, the first report document's RTF is converted to plain text through
      // a WinForms RichTextBox. Without that option, or with no report document, the configured
      // report text is used.
      if (Global.Settings.TXT.EmbedFromFile)
      {
        foreach(Document.Document doc in docFile.Documents)
        {
          if (doc.Type == DocType.Report)
          {
            //Get from report
            RichTextBox tbox = new RichTextBox();
            string rtf = doc.Report[0];
            tbox.Rtf = rtf;

            return tbox.Text;
          }
        }
      }

      return Global.Settings.TXT.ReportText;
    }
  }
}
