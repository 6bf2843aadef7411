/*
 * Imports a tab-separated mapping text file as a document with one spectrum frame per measured
 * position. Lines are scanned for "key: value" header entries until the column line starting with
 * X, Y and Z. From that line, the columns from index 4 onward form the spectral axis. Then xDim ×
 * yDim × zDim data rows are read, and each row supplies a frame's position and spectrum. Any
 * exception makes the import return null.
 */
using System;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Document;
using FileInfo = System.IO.FileInfo;
using System.IO;
using PeldaRa.Library.Math;
using System.Windows.Media.Media3D;
using PeldaRa.Document.IO;
using PeldaRa.Document.Serializable;
using PeldaRa.Library.Tools;
using PeldaRa.Hardware.Setup;
using PeldaRa.Library.Hardware;

namespace PeldaRa.PlugIns.ImExport
{
    public class UniNanoTechMappingImExport: PlugInBaseRegister
    {
        public void main()
        {
            RegisterPlugIn_FileImport("ump", "UniNanoTech Mapping File", Import);
            RegisterPlugIn_FileImport("umt", "UniNanoTech Mapping File", Import);
        }

        public DocumentFile Import(string filename)
        {
            FileInfo fi = new FileInfo(filename);
            DocumentFile docFile = null;

            string chemPath = fi.DirectoryName;
            string chemFile = fi.Name;

            try
            {
                string integrationStr = "";
                // Missing dimension entries default to 1, so the frame count is the product of
                // only the dimensions present.
                int xDim = 1;
                int yDim = 1;
                int zDim = 1;
                int xData = 1;
                int yData = 1;
                int frames = 1;
                double laserWave = 0;

                StreamReader stream = fi.OpenText();
                while (true)
                {
                    string line = ReadLine(stream);

                    // Header entries are recognised by prefix and must come before the column
                    // line, because scanning stops there. If the file ends first, line is null and
                    // the exception gives null.
                    if(line.StartsWith("Integration"))
                    {
                        integrationStr = line;
                    }
                    else if(line.StartsWith("Laser"))
                    {
                        laserWave = XML.StringToDouble(GetValueFromLine(line));
                    }
                    else if(line.StartsWith("Xnum"))
                    {
                        xDim = int.Parse(GetValueFromLine(line));
                    }
                    else if(line.StartsWith("Ynum"))
                    {
                        yDim = int.Parse(GetValueFromLine(line));
                    }
                    else if(line.StartsWith("Znum"))
                    {
                        zDim = int.Parse(GetValueFromLine(line));
                    }
                    else if(line.StartsWith("X\tY\tZ"))
                    {
                        string[] tmp = GetDataArrayFromLine(line);

                        // Columns 0 to 3 are not spectral, e.g. 1028 columns give 1024 axis
                        // points. Data rows skip the same four columns.
                        xData = tmp.Length - 4;
                        yData = 1;
                        // One frame per grid point, e.g. Xnum 10, Ynum 5 and Znum 1 give 50 data
                        // rows.
                        frames = xDim * yDim * zDim;

                        var doc = new Document.Document(xData, yData, frames);
                        doc.xCalibration = new xCalibration(doc, CalibType.Spectrum, Unit.relWavenumber);
                        
                        double[] xAxis = new double[xData];
                        for (int i = 0; i < xData; ++i)
                        {
                            xAxis[i] = XML.StringToDouble(tmp[i + 4]);
                        }
                        doc.xCalibration.ValueArray = xAxis;
                        doc.xCalibration.LaserWave = laserWave;
                        doc.xCalibration.Unit = Unit.relWavenumber;
                        doc.xCalibration.DisplayUnit = Unit.relWavenumber;

                        for (int i = 0; i < frames; ++i)
                        {
                            // A data row missing at end of file gives null, and indexing it
                            // throws, so the whole import returns null. The same happens if a row
                            // is shorter than the column line.
                            tmp = ReadDataArrayLine(stream);

                            double xPos = XML.StringToDouble(tmp[0]);
                            double yPos = XML.StringToDouble(tmp[1]);
                            double zPos = XML.StringToDouble(tmp[2]);
                            // Positions are scaled differently depending on whether the file name
                            // ends in "ump" or not: X and Y are divided by 10 and Z by 100 for
                            // "ump", while all three are multiplied by 1000 otherwise. The check
                            // ignores case.
                            if (filename.EndsWith("ump", StringComparison.OrdinalIgnoreCase))
                            {
                                // For example, an X value of 125 becomes 12.5 for "ump" and 125000
                                // otherwise.
                                xPos = xPos / 10;
                                yPos = yPos / 10;
                                zPos = zPos / 100;
                            }
                            else
                            {
                                xPos = xPos * 1000;
                                yPos = yPos * 1000;
                                zPos = zPos * 1000;
                            }
                            doc.Frames[i].ValuePosition = new Point3D(xPos, yPos, zPos);
                            
                            doc.Frames[i].Type = FrameType.Position;
                            for (int j = 0; j < xData; ++j)
                            {
                                doc.Frames[i].Data[j] = XML.StringToDouble(tmp[j + 4]);
                            }
                        }

                        stream.Close();

                        docFile = new DocumentFile(doc, null);

                        break;
                    }
                }
                return docFile;
            }
            catch(Exception e)
            {
                string str = e.Message;
                return null;
            }
        }
        /// <summary>
        /// Returns the text between the first and second ':' with all spaces removed, e.g. "Xnum:
        /// 20" gives "20". A line without a colon gives "", which then fails int.Parse.
        /// </summary>
        private string GetValueFromLine(string line)
        {
            try
            {
                string[] tmp = line.Split(new char[] { ':' });
                return tmp[1].Replace(" ", "");
            }
            catch(Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// Skips at most one empty line, so two blank lines in a row still return "". End of file
        /// returns null.
        /// </summary>
        private string ReadLine(StreamReader reader)
        {
            string tmpStr = reader.ReadLine();
            if(tmpStr == "")
                tmpStr = reader.ReadLine();
            return tmpStr;
        }
        private string[] ReadDataArrayLine(StreamReader reader)
        {
            try
            {
                string tmpStr = ReadLine(reader);
                // Trailing CR, LF and tab are trimmed so a trailing tab does not add an empty last
                // field.
                tmpStr = tmpStr.TrimEnd(new char[] { '\r', '\n', '\t' });
                string[] tmp = tmpStr.Split(new char[] { '\t' });
                return tmp;
            }
            catch(Exception)
            {
                return null;
            }
        }
        private string[] GetDataArrayFromLine(string lineInitial)
        {
            try
            {
                // Same trimming as for data rows, so the column count, and with it the axis
                // length, is not inflated by a trailing tab.
                string tmpStr = lineInitial.TrimEnd(new char[] { '\r', '\n', '\t' });
                string[] tmp = tmpStr.Split(new char[] { '\t' });
                return tmp;
            }
            catch(Exception)
            {
                return null;
            }
        }
    }
}
