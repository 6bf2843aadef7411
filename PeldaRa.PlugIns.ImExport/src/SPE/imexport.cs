/*
 * Reads and writes binary .spe spectrum files as a plug-in: main registers Import and Export under
 * the "spe" extension. Import marshals a fixed header from the start of the file and turns its
 * fields into info groups, axis calibrations and comments. It reads extra calibration points at
 * absolute file offsets, then reads pixel data from byte 4100 onward. The fields fs and br hold
 * the open stream during Import, and the positioned Read helpers seek and read through them, so
 * those helpers only work while Import has the file open. Export builds a header struct,
 * serializes it with CopyToByteArray and appends every frame as 32-bit floats.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using PeldaRa.Hardware.Setup;
using PeldaRa.Document;

namespace PeldaRa.PlugIns.ImExport.SPE
{
    public class imexport : Library.PlugInSystem.PlugInBaseRegister
    {
        //#####################################
        //# Member variables                  #
        //#####################################
        FileStream fs = null;
        /// <summary>
        /// Shared with fs between Import and the Read helpers; each helper repositions fs and then
        /// reads through this reader, so any helper call moves the position Import relies on.
        /// </summary>
        BinaryReader br = null;
        //#####################################
        //# Plugin stuff                      #
        //#####################################
        public void main()
        {
            // Import and Export are both keyed by the "spe" extension; ExportGetControl supplies
            // the export options control.
            RegisterPlugIn_FileImport("spe", "WinSpec-File", Import);
            RegisterPlugIn_FileExport("spe", "WinSpec-File", false, Export, ExportGetControl);
        }
        //#####################################
        //# Import file routines              #
        //#####################################
        public DocumentFile Import(string filename)
        {
            // Returns a DocumentFile holding one Document, or null when anything fails, from
            // opening the file to reading past its end; callers must check for null.
            try
            {
                //open the file
                fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
                // Created without an encoding, so ReadChars in ReadComment and ReadString decodes
                // UTF-8, while numeric reads are little-endian.
                br = new BinaryReader(fs);
                Header spe_header;
                //read header
                spe_header = ReadHeader(br);
                // The stream was at byte 0 when ReadHeader ran, so the header comes from the first
                // bytes of the file. The checked cast below throws OverflowException for a frame
                // count outside int range, ending in a null result, and a count of 0 is raised to
                // 1 so the file still yields one frame.
                int wfm = spe_header.xdim;
                int num_wfm = spe_header.ydim;
                int phi_wfm = checked((int)spe_header.NumFrames);
                if (phi_wfm == 0) ++phi_wfm;
                //Create a new file
                DocumentFile f = new DocumentFile((Hardware.Setup.Setup)null);
                // Sized wfm columns by num_wfm rows by phi_wfm frames; the data loops below index
                // Frames[phi] and SetValueAt(k, j) within exactly these bounds.
                Document.Document _levels = new Document.Document(wfm, num_wfm, phi_wfm);
                _levels.DocFile = f;
                f.Documents.Add(_levels);
                //Create info format
                f.FileInfo = new Document.Serializable.Info();
                Document.Serializable.Group gDetector = f.FileInfo.AddGroup("Detector");
                Document.Serializable.Group gGeneral = null;
                string str;
                //create general comment entry (if available)
                if (!String.IsNullOrEmpty(spe_header.Comment1) | !String.IsNullOrEmpty(spe_header.Comment2) | !String.IsNullOrEmpty(spe_header.Comment3) | !String.IsNullOrEmpty(spe_header.Comment4) | !String.IsNullOrEmpty(spe_header.Comment5))
                {
                    // The non-short-circuit | is true when any of the five comments is non-empty;
                    // the joined text always has five parts separated by CRLF, e.g. Comment1 = "A"
                    // with the rest empty gives "A\r\n\r\n\r\n\r\n".
                    string comment = spe_header.Comment1;
                    comment += "\r\n" + spe_header.Comment2;
                    comment += "\r\n" + spe_header.Comment3;
                    comment += "\r\n" + spe_header.Comment4;
                    comment += "\r\n" + spe_header.Comment5;
                    gGeneral = gDetector.AddGroup("General", true);
                    gGeneral.AddItem("Comments", comment, true);
                }
                //create hardware info
                gGeneral = gDetector.AddGroup("Hardware", true);
                // gGeneral is reused for each new group, so items added after an AddGroup go into
                // that newest group. Only controller type codes 3 to 12 add a Type line; any other
                // code leaves just Number and Version.
                str = "Number: " + spe_header.controllerNum.ToString();
                switch (spe_header.type)
                {
                    case 3:
                        str += "\r\nType: ST130";
                        break;
                    case 4:
                        str += "\r\nType: ST121";
                        break;
                    case 5:
                        str += "\r\nType: ST138";
                        break;
                    case 6:
                        str += "\r\nType: DC131";
                        break;
                    case 7:
                        str += "\r\nType: ST133";
                        break;
                    case 8:
                        str += "\r\nType: ST135";
                        break;
                    case 9:
                        str += "\r\nType: VICCD";
                        break;
                    case 10:
                        str += "\r\nType: ST116";
                        break;
                    case 11:
                        str += "\r\nType: OMA3";
                        break;
                    case 12:
                        str += "\r\nType: OMA4";
                        break;
                }
                str += "\r\nVersion: " + spe_header.ControllerVersion.ToString();
                gGeneral.AddItem("Controller", str, true);
                gGeneral = gDetector.AddGroup("Detector", true);
                str = "Dimension: " + spe_header.xDimDet.ToString() + "\tPre: " + spe_header.XPrePixels.ToString() + "\tPost: " + spe_header.XPostPixels.ToString();
                gGeneral.AddItem("X", str, true);
                str = "Dimension: " + spe_header.yDimDet.ToString() + "\tPre: " + spe_header.YPrePixels.ToString() + "\tPost: " + spe_header.YPostPixels.ToString();
                gGeneral.AddItem("Y", str, true);
                gGeneral = gDetector.AddGroup("X-Calibration", true);
                gGeneral.AddItem("Laser-Wavelength", spe_header.xCalibration.laser_position.ToString("#0.000"), true);
                if (!String.IsNullOrEmpty(spe_header.ExperimentTimeUTC))
                {
                    // ExperimentTimeUTC must parse as a 64-bit integer; Int64.Parse throws on
                    // other text and the whole import then returns null.
                    DateTime timeExp = DateTime.FromFileTimeUtc(Int64.Parse(spe_header.ExperimentTimeUTC));
                    gGeneral = gDetector.AddGroup("Experiment", true);
                    // The first six characters of ExperimentTimeLocal are split into pairs with
                    // colons, e.g. "142530" gives "14:25:30"; fewer than six characters throws and
                    // the import returns null.
                    char[] tlc = spe_header.ExperimentTimeLocal.ToCharArray();
                    gGeneral.AddItem("Experiment Time", spe_header.date + " " + tlc[0].ToString() + tlc[1].ToString() + ":" + tlc[2].ToString() + tlc[3].ToString() + ":" + tlc[4].ToString() + tlc[5].ToString(), true);
                }
                // When ExperimentTimeUTC is empty no Experiment group is made, so these items land
                // in the X-Calibration group. Replace(",", ".") gives a point decimal separator
                // even under cultures that format with a comma.
                gGeneral.AddItem("Exposure Time", spe_header.exp_sec.ToString("#0.00").Replace(",", ".") + " sec", true);
                gGeneral.AddItem("No of Frames", spe_header.NumFrames.ToString(), true);
                // The stored count is shown plus one, e.g. a stored 0 displays as 1.
                gGeneral.AddItem("No of Accumulations", (spe_header.NumExpAccums + 1).ToString(), true);
                gGeneral.AddItem("Readout Time", spe_header.ReadoutTime.ToString("#0.000").Replace(",", ".") + " ms", true);
                gGeneral.AddItem("Temperature", spe_header.DetTemperature.ToString("#0.0").Replace(",", ".") + " °C", true);
                gGeneral = gDetector.AddGroup("ROIs", true);
                gGeneral.AddItem("X From/To/Binning", spe_header.ROI1.startx.ToString() + "/" + spe_header.ROI1.endx.ToString() + "/" + spe_header.ROI1.groupx.ToString(), true);
                gGeneral.AddItem("Y From/To/Binning", spe_header.ROI1.starty.ToString() + "/" + spe_header.ROI1.endy.ToString() + "/" + spe_header.ROI1.groupy.ToString(), true);
                f.SaveTime = spe_header.date;
                //Set Wavelength
                Hardware.Setup.Experiment exp = _levels.Experiment;
                // The centre wavelength reaches the document through a new ExperimentCCD assigned
                // as the experiment data.
                Hardware.Setup.ExperimentCCD data = new ExperimentCCD();
                data.Wavelength = spe_header.SpecCenterWlNm;
                exp.ExperimentData = data;
                //Read x calibration
                _levels.xCalibration.Label = spe_header.xCalibration.calib_label;
                // polynom_order and calib_count are bytes, so the point loop below runs at most
                // 255 times.
                byte poly = spe_header.xCalibration.polynom_order;
                byte calib = spe_header.xCalibration.calib_count;
                _levels.xCalibration.LaserWave = spe_header.xCalibration.laser_position;
                // A SpecGlueFlag of 0 takes the axis from the header's calibration block; any
                // other value builds a two-point linear nanometer axis from the glue start and end
                // wavelengths.
                if (spe_header.SpecGlueFlag == 0)
                {
                    // Codes 1, 4, 5 and 6 select a unit; every other code falls back to
                    // relWavenumber.
                    switch (spe_header.xCalibration.input_unit)
                    {
                        case 1:
                            _levels.xCalibration.Unit = Library.Math.Unit.relWavenumber;
                            break;
                        case 4:
                            _levels.xCalibration.Unit = Library.Math.Unit.Nanometer;
                            break;
                        case 5:
                            _levels.xCalibration.Unit = Library.Math.Unit.absWavenumber;
                            break;
                        case 6:
                            _levels.xCalibration.Unit = Library.Math.Unit.ElectronVolt;
                            break;
                        default:
                            _levels.xCalibration.Unit = Library.Math.Unit.relWavenumber;
                            break;
                    }
                    if (calib == 0)
                        _levels.xCalibration.Type = CalibType.None;
                    else
                    {
                        // polynom_order 1 gives a linear axis; any other order, including 0,
                        // becomes Interpolation3D.
                        if (poly == 1)
                            _levels.xCalibration.Type = CalibType.Linear;
                        else
                            _levels.xCalibration.Type = CalibType.Interpolation3D;
                        _levels.xCalibration.InterpolationPointArray = new List<Point>();
                        for (int i = 0; i < calib; i++)
                        {
                            // Points are read straight from the file rather than from the
                            // marshaled header: 3183 - 3103 = 80 bytes, the span of the ten
                            // pixel_position doubles in Calib, so entry i pairs a pixel position
                            // with its calibration value. Each ReadDouble moves fs.Position, which
                            // is why the data section later seeks back to 4100.
                            Point interpolationPoint = new Point(ReadDouble(3103 + i * 8), ReadDouble(3183 + i * 8));
                            if (_levels.xCalibration.Unit == Library.Math.Unit.ElectronVolt || _levels.xCalibration.Unit == Library.Math.Unit.absWavenumber)
                            {
                                // Energy and absolute wavenumber values are converted to
                                // nanometers with the laser wavelength. The check in this loop
                                // reads Unit, so Unit is switched to Nanometer only after the
                                // loop, once every point has been converted.
                                interpolationPoint.Y = Library.Math.Conversion.ChangeUnit(interpolationPoint.Y, _levels.xCalibration.Unit, Library.Math.Unit.Nanometer, _levels.xCalibration.LaserWave);
                            }
                            _levels.xCalibration.InterpolationPointArray.Add(interpolationPoint);
                        }
                        if (_levels.xCalibration.Unit == Library.Math.Unit.ElectronVolt || _levels.xCalibration.Unit == Library.Math.Unit.absWavenumber)
                            _levels.xCalibration.Unit = Library.Math.Unit.Nanometer;
                        // Computed last, once the points and the final unit are in place.
                        _levels.xCalibration.ValueArray = _levels.GetCalibrationArray();
                    }
                }
                else
                {
                    _levels.xCalibration.Unit = Library.Math.Unit.Nanometer;
                    _levels.xCalibration.Type = CalibType.Linear;
                    // Pixel numbers here are 1-based: for wfm = 1024 the points are (1,
                    // SpecGlueStartWlNm) and (1024, SpecGlueEndWlNm). They are added to the list
                    // the new Document already holds rather than a fresh one.
                    _levels.xCalibration.InterpolationPointArray.Add(new Point(1, spe_header.SpecGlueStartWlNm));
                    _levels.xCalibration.InterpolationPointArray.Add(new Point(wfm, spe_header.SpecGlueEndWlNm));
                }
                // Applies to both branches and uses the same code table as input_unit, with
                // relWavenumber as the fallback.
                switch (spe_header.xCalibration.current_unit)
                {
                    case 1:
                        _levels.xCalibration.DisplayUnit = Library.Math.Unit.relWavenumber;
                        break;
                    case 4:
                        _levels.xCalibration.DisplayUnit = Library.Math.Unit.Nanometer;
                        break;
                    case 5:
                        _levels.xCalibration.DisplayUnit = Library.Math.Unit.absWavenumber;
                        break;
                    case 6:
                        _levels.xCalibration.DisplayUnit = Library.Math.Unit.ElectronVolt;
                        break;
                    default:
                        _levels.xCalibration.DisplayUnit = Library.Math.Unit.relWavenumber;
                        break;
                }
                //Read y calibration
                _levels.yCalibration.Label = spe_header.yCalibration.calib_label;
                // Same order and count rules as the x axis, but the points keep their stored
                // values with no unit conversion.
                poly = spe_header.yCalibration.polynom_order;
                calib = spe_header.yCalibration.calib_count;
                if (calib == 0)
                    _levels.yCalibration.Type = CalibType.None;
                else
                {
                    if (poly == 1)
                        _levels.yCalibration.Type = CalibType.Linear;
                    else
                        _levels.yCalibration.Type = CalibType.Interpolation3D;
                    _levels.yCalibration.InterpolationPointArray = new List<Point>();
                    // 3592 - 3103 = 489 bytes, the packed size of Calib, so the y pairs sit one
                    // whole calibration block after the x pairs; 3672 - 3592 = 80 again separates
                    // positions from values.
                    for (int i = 0; i < calib; i++)
                        _levels.yCalibration.InterpolationPointArray.Add(new Point(ReadDouble(3592 + i * 8), ReadDouble(3672 + i * 8)));
                }
                //read comments
                if ((spe_header.Comment1 != "") | (spe_header.Comment2 != "") | (spe_header.Comment3 != "") | (spe_header.Comment4 != "") | (spe_header.Comment5 != ""))
                {
                    // When any comment is non-empty all five are added, empty ones included, so
                    // entry n of Comments always holds header comment n + 1.
                    _levels.Comments.Add(spe_header.Comment1);
                    _levels.Comments.Add(spe_header.Comment2);
                    _levels.Comments.Add(spe_header.Comment3);
                    _levels.Comments.Add(spe_header.Comment4);
                    _levels.Comments.Add(spe_header.Comment5);
                }
                int datatype = spe_header.datatype;
                //go to data (after header)
                fs.Position = 4100;
                // Frames outermost, then rows, then columns, so x varies fastest in the file: with
                // wfm = 1024, num_wfm = 1 and float data, the second frame starts at 4100 + 1024 *
                // 4 = 8196.
                for (int phi = 0; phi < phi_wfm; phi++)
                {
                    for (int j = 0; j < num_wfm; j++)
                    {
                        for (int k = 0; k < wfm; k++)
                        {
                            // Codes 0, 1, 2, 3 and 8 read 4, 4, 2, 2 and 4 bytes per value. An
                            // unlisted datatype reads nothing and leaves every value unset. A file
                            // too short for the data throws EndOfStreamException, and the import
                            // returns null.
                            switch (datatype)
                            {
                                case 0: //float
                                    float f0 = br.ReadSingle();
                                    _levels.Frames[phi].SetValueAt(k, j, f0);
                                    break;
                                case 1: //long
                                    int f1 = br.ReadInt32();
                                    _levels.Frames[phi].SetValueAt(k, j, f1);
                                    break;
                                case 2: //short
                                    short f2 = br.ReadInt16();
                                    _levels.Frames[phi].SetValueAt(k, j, f2);
                                    break;
                                case 3: //unsigned short
                                    ushort f3 = br.ReadUInt16();
                                    _levels.Frames[phi].SetValueAt(k, j, f3);
                                    break;
                                case 8: //unsigned long
                                    uint f8 = br.ReadUInt32();
                                    _levels.Frames[phi].SetValueAt(k, j, f8);
                                    break;
                            }
                        }
                    }
                }
                //close
                br.Close();
                fs.Close();
                return f;
            }
            catch (Exception err)
            {
                string test = err.Message;
                // Whatever was opened is closed before null is returned, so a failed import does
                // not keep the file open.
                if (br != null) br.Close();
                if (fs != null) fs.Close();
                return null;
            }
        }

        /// <summary>
        /// Reads exactly Marshal.SizeOf(Header) bytes from the reader's current position and throws
        /// EndOfStreamException when fewer remain. The byte array is pinned so PtrToStructure can
        /// copy from a fixed address, and the pin is released once the copy is made.
        /// </summary>
        private Header ReadHeader(BinaryReader reader)
        {
            int size = System.Runtime.InteropServices.Marshal.SizeOf(typeof(Header));
            byte[] bytes = reader.ReadBytes(size);
            if (bytes.Length < size) throw new EndOfStreamException();
            System.Runtime.InteropServices.GCHandle handle = System.Runtime.InteropServices.GCHandle.Alloc(bytes, System.Runtime.InteropServices.GCHandleType.Pinned);
            Header theStructure = (Header)System.Runtime.InteropServices.Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(Header));
            handle.Free();
            return theStructure;
        }

        /// <summary>
        /// Seeks to an absolute byte offset and reads one value; any exception, such as an offset
        /// past the end, yields 0 instead, so a failed read cannot be told apart from a stored
        /// zero. fs is left just after the value read.
        /// </summary>
        private byte ReadByte(int position)
        {
            try
            {
                fs.Position = position;
                return br.ReadByte();
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Same seek-then-read pattern for a 4-byte little-endian float, 0 on failure.
        /// </summary>
        private float ReadFloat(int position)
        {
            try
            {
                fs.Position = position;
                return br.ReadSingle();
            }
            catch
            {
                return 0;
            }
        }
        /// <summary>
        /// Same pattern for an 8-byte double; Import reads calibration pairs through this.
        /// </summary>
        private double ReadDouble(int position)
        {
            try
            {
                fs.Position = position;
                return br.ReadDouble();
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Same pattern for a signed 16-bit value.
        /// </summary>
        private short ReadWord(int position)
        {
            try
            {
                fs.Position = position;
                return br.ReadInt16();
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Same pattern for an unsigned 16-bit value.
        /// </summary>
        private ushort ReadUWord(int position)
        {
            try
            {
                fs.Position = position;
                return br.ReadUInt16();
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Same pattern for a signed 32-bit value.
        /// </summary>
        private int ReadLong(int position)
        {
            try
            {
                fs.Position = position;
                return br.ReadInt32();
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Reads 80 characters, not necessarily 80 bytes since the reader decodes UTF-8, and keeps
        /// those before the first NUL; a char's hash code is 0 only for '\0'. Failure yields an
        /// empty string, and near the end of the stream fewer characters may come back.
        /// </summary>
        private string ReadComment(int position)
        {
            try
            {
                fs.Position = position;
                char[] x = br.ReadChars(80);
                string y = "";
                foreach (char c in x)
                {
                    if (c.GetHashCode() == 0) { break; }
                    y += c.ToString();
                }
                return y;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Same as ReadComment with a caller-chosen character count, e.g. ReadString(p, 10) returns
        /// at most 10 characters.
        /// </summary>
        private string ReadString(int position, int maxLength)
        {
            try
            {
                fs.Position = position;
                char[] x = br.ReadChars(maxLength);
                string y = "";
                foreach (char c in x)
                {
                    if (c.GetHashCode() == 0) { break; }
                    y += c.ToString();
                }
                return y;
            }
            catch
            {
                return "";
            }
        }
        //#####################################
        //# Export file routines              #
        //#####################################
        public bool Export(string filename, DocumentFile docFile)
        {
            // Returns false when the DocumentFile has no documents; only Documents[0] is written.
            // Any exception closes the streams and returns false.
            FileStream binFS = null;
            BinaryWriter br = null;
            try
            {
                if (docFile.Documents.Count < 1)
                    return false;
                Document.Document doc = docFile.Documents[0];
                // The header build and every data write run inside doc.DataLock, so code taking
                // the same lock cannot change the document mid-write.
                lock (doc.DataLock)
                {
                    // FileMode.Create replaces an existing file of the same name.
                    binFS = new FileStream(filename, FileMode.Create);
                    br = new BinaryWriter(binFS);
                    Header spe_header = new Header();
                    // Dimensions are cast to ushort without a range check, so a size above 65535
                    // wraps, e.g. 70000 becomes 4464.
                    spe_header.xdim = (ushort)doc.xDim;
                    spe_header.ydim = (ushort)doc.yDim;
                    spe_header.NumFrames = (ushort)doc.zDim;
                    // datatype 0 matches Import's float case and the (float) writes below.
                    spe_header.datatype = 0;
                    spe_header.noscan = -1;
                    spe_header.lnoscan = -1;
                    spe_header.lavgexp = 1;
                    spe_header.scramble = 1;
                    spe_header.file_header_ver = 2.2f;
                    spe_header.sw_version = "PeldaRa";
                    spe_header.SWmade = 2;
                    spe_header.type = 22;
                    spe_header.WinView_id = 19088743;
                    spe_header.xCalibration.calib_label = doc.xCalibration.Label;
                    // Without an Experiment, an order-1 block with 0-based pixel positions 0 and
                    // xDim - 1 is written, with no calibration values and calib_valid left 0; the
                    // branches below use 1-based positions.
                    if (doc.Experiment == null)
                    {
                        spe_header.xCalibration.polynom_order = 1;
                        spe_header.xCalibration.calib_count = 2;
                        spe_header.xCalibration.pixel_position01 = 0;
                        spe_header.xCalibration.pixel_position02 = doc.xDim - 1;
                    }
                    else
                    {
                        // ticks holds one axis value per pixel from index 0, as the ticks[pixel -
                        // 1] lookups below rely on.
                        double[] ticks = doc.GetCalibrationArray(false, true);
                        // Calibration types not listed here leave the block at its defaults apart
                        // from the label.
                        switch (doc.xCalibration.Type)
                        {
                            // End points only: pixel 1 takes the first tick and pixel xDim the
                            // last, and unit code 4 reads back as Nanometer in Import.
                            case CalibType.Linear:
                                spe_header.xCalibration.polynom_order = 1;
                                spe_header.xCalibration.calib_count = 2;
                                spe_header.xCalibration.pixel_position01 = 1;
                                spe_header.xCalibration.calib_value01 = ticks[0];
                                spe_header.xCalibration.pixel_position02 = doc.xDim;
                                spe_header.xCalibration.calib_value02 = ticks[ticks.Length - 1];
                                spe_header.xCalibration.calib_valid = 1;
                                spe_header.xCalibration.current_unit = 4;
                                spe_header.xCalibration.input_unit = 4;
                                spe_header.xCalibration.polynom_unit = 4;
                                spe_header.xCalibration.laser_position = doc.xCalibration.LaserWave;
                                break;
                            case CalibType.Interpolation:
                            case CalibType.Interpolation2D:
                            case CalibType.Interpolation3D:
                                // Five support points at pixel 1, 25 %, 50 %, 75 % and xDim, each
                                // paired with ticks[pixel - 1]: for xDim = 1000 these are pixels
                                // 1, 250, 500, 750 and 1000 with indices 0, 249, 499, 749 and 999.
                                // An xDim below 4 makes the 25 % pixel 0, ticks[-1] throws and
                                // Export returns false.
                                Library.Math.Interpolation.Polynomial pol = new Library.Math.Interpolation.Polynomial();
                                pol.Points.Add(new Point(1, ticks[0]));
                                pol.Points.Add(new Point((int)(doc.xDim * 0.25), ticks[(int)(doc.xDim * 0.25) - 1]));
                                pol.Points.Add(new Point((int)(doc.xDim * 0.5), ticks[(int)(doc.xDim * 0.5) - 1]));
                                pol.Points.Add(new Point((int)(doc.xDim * 0.75), ticks[(int)(doc.xDim * 0.75) - 1]));
                                pol.Points.Add(new Point(doc.xDim, ticks[doc.xDim - 1]));
                                // Initialize runs after all five points are in place and before
                                // Coefficients is read; five coefficients are stored for the
                                // order-4 polynomial.
                                pol.Initialize();
                                spe_header.xCalibration.polynom_order = 4;
                                spe_header.xCalibration.calib_count = 5;
                                spe_header.xCalibration.pixel_position01 = pol.Points[0].X;
                                spe_header.xCalibration.pixel_position02 = pol.Points[1].X;
                                spe_header.xCalibration.pixel_position03 = pol.Points[2].X;
                                spe_header.xCalibration.pixel_position04 = pol.Points[3].X;
                                spe_header.xCalibration.pixel_position05 = pol.Points[4].X;
                                spe_header.xCalibration.calib_value01 = pol.Points[0].Y;
                                spe_header.xCalibration.calib_value02 = pol.Points[1].Y;
                                spe_header.xCalibration.calib_value03 = pol.Points[2].Y;
                                spe_header.xCalibration.calib_value04 = pol.Points[3].Y;
                                spe_header.xCalibration.calib_value05 = pol.Points[4].Y;
                                spe_header.xCalibration.polynom_coeff01 = pol.Coefficients[0];
                                spe_header.xCalibration.polynom_coeff02 = pol.Coefficients[1];
                                spe_header.xCalibration.polynom_coeff03 = pol.Coefficients[2];
                                spe_header.xCalibration.polynom_coeff04 = pol.Coefficients[3];
                                spe_header.xCalibration.polynom_coeff05 = pol.Coefficients[4];
                                spe_header.xCalibration.calib_valid = 1;
                                spe_header.xCalibration.laser_position = doc.xCalibration.LaserWave;
                                spe_header.xCalibration.input_unit = 4;
                                // Inverse of Import's current_unit table; other display units
                                // leave current_unit at 0, which Import reads back as
                                // relWavenumber.
                                switch (doc.xCalibration.DisplayUnit)
                                {
                                    case Library.Math.Unit.relWavenumber:
                                        spe_header.xCalibration.current_unit = 1;
                                        break;
                                    case Library.Math.Unit.Nanometer:
                                        spe_header.xCalibration.current_unit = 4;
                                        break;
                                    case Library.Math.Unit.absWavenumber:
                                        spe_header.xCalibration.current_unit = 5;
                                        break;
                                    case Library.Math.Unit.ElectronVolt:
                                        spe_header.xCalibration.current_unit = 6;
                                        break;
                                }
                                break;
                        }
                    }
                    // The header's marshaled bytes come first and the pixel data follow directly;
                    // Import reads the data back starting at byte 4100.
                    br.Write(CopyToByteArray(spe_header));

                    // Same z, y, x nesting as Import's read loop, so x varies fastest and values
                    // come back at the same positions.
                    for (int z = 0; z < doc.zDim; z++)
                    {
                        for (int y = 0; y < doc.yDim; y++)
                        {
                            for (int x = 0; x < doc.xDim; x++)
                            {
                                br.Write((float)doc.Frames[z].GetValueAt(x, y));
                            }
                        }
                    }

                    br.Close();
                    binFS.Close();
                }
                return true;
            }
            catch
            {
                // Leaving the lock block through the exception releases DataLock before the
                // streams are closed here.
                if (br != null) br.Close();
                if (binFS != null) binFS.Close();
                return false;
            }
        }

        /// <summary>
        /// Structure to byte array
        /// </summary>
        /// <param name="Source">Object to be converted</param>
        /// <returns>A byte array</returns>
        public static byte[] CopyToByteArray(object Source)
        {
            // Marshals the struct into a temporary unmanaged buffer of Marshal.SizeOf bytes,
            // copies those bytes into a new managed array and frees the buffer; strings come out
            // as fixed-width ANSI fields per their MarshalAs attributes.
            int size = System.Runtime.InteropServices.Marshal.SizeOf(Source);
            byte[] buffer = new byte[size];
            IntPtr ptrStructure = System.Runtime.InteropServices.Marshal.AllocHGlobal(size);
            System.Runtime.InteropServices.Marshal.StructureToPtr(Source, ptrStructure, true);
            System.Runtime.InteropServices.Marshal.Copy(ptrStructure, buffer, 0, size);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(ptrStructure);
            return buffer;
        }

        /// <summary>
        /// Passed to RegisterPlugIn_FileExport in main; each call creates a new ControlExport_SPE.
        /// </summary>
        public Library.PlugInSystem.PlugInBaseExportControl ExportGetControl()
        {
            return new ControlExport_SPE();
        }
    }
}
