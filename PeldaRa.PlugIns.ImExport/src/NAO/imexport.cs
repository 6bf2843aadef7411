/*
 * Reads zip-packaged scan files in two layouts and turns each binary data channel into a grayscale
 * image document. Import picks a reader by which marker entry the archive holds. It then calls
 * GetDocInfo before GetDocData, because the data pass looks up each channel's unit in the Streams
 * list that the XML pass fills. Import copies each DataFile's floats into a new document, gives
 * both axes micrometre calibrations built from the scan size, and attaches a fresh parameter Info
 * from GetDocParams. Any exception along the way is shown as a UI message, and Import returns null
 * rather than a partly filled DocumentFile.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Xml;

using System.Collections.Generic;

using System.Windows;

using PeldaRa.Library.PlugInSystem;
using PeldaRa.Hardware;
using PeldaRa.Document;
using PeldaRa.Document.Serializable;
using Calibration = PeldaRa.Document.Calibration;

using tXML = PeldaRa.Library.Tools.XML;

namespace PeldaRa.PlugIns.ImExport.NAO
{
    /// <summary>
    /// Import/Export class for loading/saving NAO-Files.
    /// </summary>
    public class imexport : PlugInBaseRegister
    {
        FileStream fs = null;
        BinaryReader br = null;

        /// <summary>
        /// Registers Import as the file-import handler for the "nao" extension under the given
        /// description.
        /// </summary>
        public void main()
        {
            RegisterPlugIn_FileImport("nao", "NanoObserver-File", Import);
        }

        /// <summary>
        /// Import method!
        /// </summary>
        public DocumentFile Import(string filename)
        {
            // Everything, the version checks included, runs inside this try. Every failure
            // therefore ends in the catch below, with a message on the UI and a null return.
            try
            {
                // Starts empty; one document per channel file is appended, and it is returned only
                // after the whole archive was read.
                DocumentFile docFile = new DocumentFile();

                string version = "";

                // The file stream and the archive are disposed by these using blocks before
                // returning, so the returned documents keep only the pixel values copied out of
                // the readers.
                using (FileStream fs = new FileStream(filename, System.IO.FileMode.Open, FileAccess.Read))
                {
                    using (ZipArchive archive = new ZipArchive(fs, ZipArchiveMode.Read))
                    {
                        // Version.txt marks the older layout and wins when present. NAO_v133.txt
                        // is looked for only without it, and an archive with neither is rejected.
                        ZipArchiveEntry entry1 = archive.GetEntry("Version.txt");
                        if (entry1 != null)
                        {
                            using (StreamReader sr = new StreamReader(entry1.Open()))
                            {
                                version = sr.ReadLine();
                                // The first line must be exactly "1.23". An empty entry (ReadLine
                                // gives null), an empty line or any other text such as "1.24" all
                                // raise the same exception, which the catch turns into a message.
                                if (String.IsNullOrEmpty(version))
                                    throw new Exception("Version not supported!");
                                if (version != "1.23")
                                    throw new Exception("Version not supported!");

                                // Metadata first, then data: GetDocData takes each channel's unit
                                // from the Streams that GetDocInfo filled, so swapping the calls
                                // would leave every channel without a unit and unscaled.
                                NaoReaderV123 reader = new NaoReaderV123(archive, ref docFile);
                                reader.GetDocInfo();
                                reader.GetDocData();

                                // One image document per file entry found under Scan/Data/,
                                // labelled with the entry's file name.
                                foreach (DataFile df1 in reader.Files)
                                {
                                    Document.Document doc1 = new Document.Document(df1.width, df1.height, 1);
                                    doc1.Label = df1.name;
                                    doc1.Type = DocType.Image;
                                    doc1.ColorMode = ColorMode.Grayscale;
                                    // Copies the channel's row-major floats one by one into the
                                    // first frame; rows beyond the count stored in the file were
                                    // left zero in df1.data and are copied as zeros.
                                    for (int j1 = 0; j1 < df1.data.Length; j1++)
                                    {
                                        doc1.FirstFrame.Data[j1] = df1.data[j1];
                                    }
                                    doc1.xCalibration = new xCalibration(doc1, CalibType.Linear, PeldaRa.Library.Math.Unit.Micrometer); // data are import to the micro scale anyway!
                                    doc1.xCalibration.Label = "x-position [µm]";
                                    // The axis ranges come from Params.Size, already scaled to µm
                                    // in GetDocInfo; for example, a stored size of "5e-05, 4e-05"
                                    // gives 50 and 40 µm. The point counts are dataWidth and
                                    // dataHeight from the Streams element, not the per-file
                                    // header.
                                    doc1.xCalibration.ValueArray = doc1.yCalibration.GetLinearArray( 0, reader.Params.Size.Width, reader.dataWidth);
                                    doc1.yCalibration = new Calibration(CalibType.Linear, PeldaRa.Library.Math.Unit.Micrometer); // data are import to the micro scale anyway!
                                    doc1.yCalibration.document = doc1;
                                    doc1.yCalibration.Label = "y-position [µm]";
                                    doc1.yCalibration.ValueArray = doc1.yCalibration.GetLinearArray(0, reader.Params.Size.Height, reader.dataHeight);
                                    doc1.DataLabel = df1.dataUnit;
                                    // GetDocParams builds a new Info on each call, so each
                                    // document receives its own parameter group even though all
                                    // come from one Params.
                                    doc1.Info = reader.GetDocParams();
                                    docFile.AddDocument(doc1);
                                }
                            }                            
                        }
                        else
                        {
                            // The newer layout is recognised only by this entry being present; its
                            // content is not read.
                            ZipArchiveEntry entry2 = archive.GetEntry("NAO_v133.txt");
                            if (entry2 != null)
                            {
                                NaoReaderV133 reader = new NaoReaderV133(archive, ref docFile);
                                reader.GetDocInfo();
                                reader.GetDocData();
                                // Here Size and Offset are raw strings such as "5e-05, 2e-05".
                                // Spaces are removed, the text is split on the comma and each part
                                // is scaled by 1e6, giving 50 × 20 µm. A string without a comma
                                // leaves one part, and indexing the second throws into the catch.
                                string[] arsize = reader.Params.Size.Replace(" ", "").Split(',');
                                Size sz = new Size(tXML.StringToDouble(arsize[0]) * 1e6, tXML.StringToDouble(arsize[1]) * 1e6);
                                string[] aroffset = reader.Params.Offset.Replace(" ", "").Split(',');
                                Point ofs = new Point(tXML.StringToDouble(aroffset[0]) * 1e6, tXML.StringToDouble(aroffset[1]) * 1e6);

                                foreach (DataFile df1 in reader.Files)
                                {
                                    Document.Document doc1 = new Document.Document(df1.width, df1.height, 1);
                                    doc1.Label = df1.name;
                                    doc1.Type = DocType.Image;
                                    doc1.ColorMode = ColorMode.Grayscale;
                                    for (int j1 = 0; j1 < df1.data.Length; j1++)
                                    {
                                        doc1.FirstFrame.Data[j1] = df1.data[j1];
                                    }
                                    doc1.xCalibration = new xCalibration(doc1, CalibType.Linear, PeldaRa.Library.Math.Unit.Micrometer); // data are import to the micro scale anyway!
                                    doc1.xCalibration.Label = "x-position [µm]";
                                    // Unlike the 1.23 path, the axis arrays use each file's own
                                    // width and height from its binary header.
                                    doc1.xCalibration.ValueArray = doc1.yCalibration.GetLinearArray(0, sz.Width, df1.width);
                                    doc1.yCalibration = new Calibration(CalibType.Linear, PeldaRa.Library.Math.Unit.Micrometer); // data are import to the micro scale anyway!
                                    doc1.yCalibration.document = doc1;
                                    doc1.yCalibration.Label = "y-position [µm]";
                                    doc1.yCalibration.ValueArray = doc1.yCalibration.GetLinearArray(0, sz.Height, df1.height);
                                    doc1.DataLabel = df1.dataUnit;
                                    doc1.Info = reader.GetDocParams();
                                    docFile.AddDocument(doc1);
                                }
                            }
                            else
                                throw new Exception("Version not supported!");
                        }
                    }
                }

                // A DocumentFile without documents is returned when no data entries were found
                // under the data folder.
                return docFile;
            }
            catch (Exception ex)
            {
                // Invoke runs the message call on the application's UI dispatcher and waits for
                // it, so the UI is touched on that thread whatever thread Import runs on.
                System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    PeldaRa.Library.Global.application.UserInterface.AddMessage(System.Drawing.SystemIcons.Error, "Error File-Import", ex.Message, "NanoObserver-File nao-Import");
                }));
                // Callers get null for any failure, never a partly filled DocumentFile. This
                // includes a missing Measure.xml or Imaging.xml entry, a non-numeric attribute or
                // a truncated data entry.
                return null;
            }
        }
    }

    /// <summary>
    /// Reader for the 1.23 layout. GetDocInfo fills Params, dataWidth, dataHeight and Streams from
    /// Scan/Measure.xml, then GetDocData fills Files from the binary entries under Scan/Data/, and
    /// GetDocParams turns Params into an Info. Import calls them in that order on one instance.
    /// </summary>
    class NaoReaderV123
    {
        /// <summary>
        /// The archive belongs to Import's using block; the reader only opens entries from it and
        /// is used before that block disposes it.
        /// </summary>
        ZipArchive archive = null;
        DocumentFile docFile = null;

        /// <summary>
        /// Filled field by field while parsing. Offset and Size are stored already converted to µm;
        /// the rest keep the raw text of their elements.
        /// </summary>
        internal V1_23_Parameters Params;
        /// <summary>
        /// Grid size taken from the Streams element's Width and Height attributes; Import uses them
        /// for the axis calibration of every channel.
        /// </summary>
        internal int dataWidth = 0;
        internal int dataHeight = 0;

        /// <summary>
        /// One entry per Stream element, pairing an Id with its Unit; GetDocData matches channel
        /// entry paths against the Id.
        /// </summary>
        internal List<V1_23_Stream> Streams = new List<V1_23_Stream>();
        internal List<DataFile> Files = new List<DataFile>();

        public NaoReaderV123(ZipArchive archive, ref DocumentFile docFile)
        {
            this.archive = archive;
            this.docFile = docFile;
        }

        public void GetDocInfo()
        {
            // GetEntry returns null when Scan/Measure.xml is missing, and the Open call then
            // throws, which ends the import through Import's catch.
            ZipArchiveEntry retrieveEntry = archive.GetEntry("Scan/Measure.xml");
            using (StreamReader sr = new StreamReader(retrieveEntry.Open()))
            {
                XmlTextReader tr = new XmlTextReader(sr);
                // A null XmlResolver stops the reader from resolving external resources the XML
                // refers to. Skipping whitespace lets the element-to-element moves below land only
                // on element and text nodes.
                tr.XmlResolver = null;
                tr.WhitespaceHandling = WhitespaceHandling.None;
                XmlNodeType nType = tr.MoveToContent();
                // The root element must be Measure; any other root aborts the import.
                if (tr.Name != "Measure")
                    throw new Exception("Wrong xml node! 'Measure' was expected in Measure.xml");
                string title = tXML.GetAttribute(tr, "Name", "");
                // Walks the top-level sections in document order. Each handled case consumes its
                // whole section and continues, and reaching Channels stops parsing there, so
                // nothing after it is read.
                while (tXML.MoveToNextElement(tr))
                {
                    switch (tr.Name)
                    {
                        #region // Params
                        case "Parameters":
                            // The inner loop ends after UpDown is read or when no element is left.
                            // Any parameter placed after UpDown is skipped by MoveToEndElement
                            // below and ignored.
                            bool lastParameter = false;
                            while (!lastParameter && tXML.MoveToNextElement(tr))
                            {
                                switch (tr.Name)
                                {
                                    case "AcAmpl":
                                        Params.AcAmpl = tr.ReadString();
                                        break;

                                    case "AcEnable":
                                        Params.AcEnable = tr.ReadString();
                                        break;

                                    case "AcFreq":
                                        Params.AcFreq = tr.ReadString();
                                        break;

                                    case "Angle":
                                        Params.Angle = tr.ReadString();
                                        break;

                                    case "Mode":
                                        Params.Mode = tr.ReadString();
                                        break;

                                    case "Offset":
                                        // Offset holds two child elements, read in order as x then
                                        // y, each scaled by 1e6; for example, 1e-05 and 2e-05
                                        // become the point (10, 20) in µm.
                                        tXML.MoveToNextElement(tr);
                                        string a1 = tr.ReadString();
                                        tXML.MoveToNextElement(tr);
                                        string a2 = tr.ReadString();
                                        Params.Offset = new Point(tXML.StringToDouble(a1) * 1e6,
                                                                    tXML.StringToDouble(a2) * 1e6);
                                        break;

                                    case "PidI":
                                        Params.PidI = tr.ReadString();
                                        break;

                                    case "PidP":
                                        Params.PidP = tr.ReadString();
                                        break;

                                    case "Resolution":
                                        Params.Resolution = tr.ReadString();
                                        break;

                                    case "SampBiasDC":
                                        Params.SampBiasDC = tr.ReadString();
                                        break;

                                    case "SampBiasMode":
                                        Params.SampBiasMode = tr.ReadString();
                                        break;

                                    case "SetPoint":
                                        Params.SetPoint = tr.ReadString();
                                        break;

                                    case "Size":
                                        // Size is a single comma-separated text. After removing
                                        // spaces it must split into exactly two parts, e.g.
                                        // "5e-05,4e-05" gives 50 × 40 µm; otherwise Params.Size
                                        // keeps its previous value.
                                        string a3 = tr.ReadString();
                                        a3 = a3.Replace(" ", "");
                                        string[] s = a3.Split(',');
                                        if (s.Length == 2)
                                        {
                                            Params.Size = new Size(tXML.StringToDouble(s[0]) * 1e6, tXML.StringToDouble(s[1]) * 1e6);
                                        }
                                        break;

                                    case "Speed":
                                        Params.Speed = tr.ReadString();
                                        break;

                                    case "TipBiasDC":
                                        Params.TipBiasDC = tr.ReadString();
                                        break;

                                    case "TipBiasMode":
                                        Params.TipBiasMode = tr.ReadString();
                                        break;

                                    case "UpDown":
                                        Params.UpDown = tr.ReadString();
                                        lastParameter = true;
                                        break;
                                }
                            }
                            tXML.MoveToEndElement(tr, "Parameters");
                            continue;
                        #endregion

                        case "Streams":
                            // A missing attribute yields "0" and so 0; a non-numeric one makes
                            // int.Parse throw.
                            dataWidth = int.Parse(tXML.GetAttribute(tr, "Width", "0"));
                            dataHeight = int.Parse(tXML.GetAttribute(tr, "Height", "0"));
                            tXML.MoveToNextElement(tr);
                            // Collects consecutive Stream children until the first other element.
                            // If that element is Layout, only Layout is skipped; otherwise the
                            // reader moves on to the end of Streams.
                            while (tr.Name == "Stream")
                            {
                                V1_23_Stream s1 = new V1_23_Stream();
                                s1.id = tXML.GetAttribute(tr, "Id", "");
                                s1.unit = tXML.GetAttribute(tr, "Unit", "");
                                Streams.Add(s1);
                                tXML.MoveToNextElement(tr);
                            }
                            if (tr.Name == "Layout")
                                tXML.MoveToEndElement(tr, "Layout");
                            else
                                tXML.MoveToEndElement(tr, "Streams");
                            continue;


                        // A Layout section at top level is skipped as a whole.
                        case "Layout":
                            tXML.MoveToEndElement(tr, "Layout");
                            continue;

                        // Channels ends the metadata pass; the using block still closes the entry
                        // stream on return.
                        case "Channels":
                            return;
                    }
                }
            }
        }

        public void GetDocData()
        {
            #region // get all data-file names
            // Every file entry whose path starts with the data folder is taken as one channel,
            // including any file entry in subfolders below it. Folder entries are skipped.
            foreach (ZipArchiveEntry entry1 in this.archive.Entries)
            {
                if (entry1.FullName.StartsWith("Scan/Data/") && !String.IsNullOrEmpty(entry1.Name))
                {
                    DataFile df = new DataFile()
                    {
                        filename = entry1.FullName,
                        name = entry1.Name
                    };
                    Files.Add(df);
                }
            }
            #endregion

            #region // load data
            // Each entry's binary layout is an Int32 width, an Int32 height and an Int32 row
            // count. Then, for each row, an Int32 is followed by width little-endian floats.
            foreach (DataFile df1 in Files)
            {
                ZipArchiveEntry entry1 = archive.GetEntry(df1.filename);
                using (StreamReader sr = new StreamReader(entry1.Open()))
                {
                    // The StreamReader has read no text yet, so the BinaryReader starts at the
                    // first byte of the entry.
                    BinaryReader br = new BinaryReader(sr.BaseStream);
                    df1.width = br.ReadInt32();
                    df1.height = br.ReadInt32();
                    // Negative sizes are rejected before allocation. The product is formed in
                    // Int64 so it cannot wrap int; for example, 256 × 256 gives 65,536 floats.
                    if (df1.width < 0 || df1.height < 0)
                        throw new Exception("Invalid image size in " + df1.name);
                    Int64 pixelcount = (Int64)df1.width * df1.height;
                    df1.data = new float[pixelcount];
                    // The unit comes from every Stream whose Id occurs in the entry path, and with
                    // several matches the last one wins. With no match, dataUnit stays null and
                    // the values are copied unscaled.
                    foreach (V1_23_Stream s1 in Streams)
                    {
                        if (df1.filename.Contains(s1.id))
                        {
                            df1.dataUnit = s1.unit;
                        }
                    }
                    Int32 datacount = br.ReadInt32();
                    // The stored rows must fit the allocated grid. For example, 200 rows × 256
                    // columns = 51,200 ≤ 65,536 passes and leaves the last 56 rows zero, while 300
                    // rows (76,800) throws.
                    if (datacount < 0 || (Int64)datacount * df1.width > pixelcount)
                        throw new Exception("Invalid line count in " + df1.name);
                    int ii = 0;
                    // Metres become micrometres (2.5e-8 m × 1e6 = 0.025 µm) and the unit text is
                    // rewritten to match. Ohm values are divided by 1e6 into MOhm (3.2e6 → 3.2).
                    // Any other unit is copied as stored.
                    if (df1.dataUnit == "Meter")
                    {
                        for (int i = 0; i < datacount; i++)
                        {
                            // Each row's leading Int32 is read only to step past it; rows are
                            // filled in stored order, not placed by this value.
                            int zeilennr = br.ReadInt32();
                            for (int j = 0; j < df1.width; j++)
                            {
                                df1.data[ii] = br.ReadSingle() * 1e6f;
                                ii++;
                            }
                        }
                        df1.dataUnit = "µm";
                    }
                    else if (df1.dataUnit == "Ohm")
                    {
                        for (int i = 0; i < datacount; i++)
                        {
                            int zeilennr = br.ReadInt32();
                            for (int j = 0; j < df1.width; j++)
                            {
                                df1.data[ii] = br.ReadSingle() / 1e6f;
                                ii++;
                            }
                        }
                        df1.dataUnit = "MOhm";
                    }
                    else
                    {
                        for (int i = 0; i < datacount; i++)
                        {
                            int zeilennr = br.ReadInt32();
                            for (int j = 0; j < df1.width; j++)
                            {
                                df1.data[ii] = br.ReadSingle();
                                ii++;
                            }
                        }
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Builds a new Info with one "Parameter" group holding every field of Params as text.
        /// Offset and Size are written as "x ;y" in µm with the current culture's number format,
        /// e.g. "50 ;40".
        /// </summary>
        public Document.Serializable.Info GetDocParams()
        {
            Document.Serializable.Info info = new Document.Serializable.Info();
            Document.Serializable.Group g = new Document.Serializable.Group("Parameter", true);
            g.AddItem("AcAmpl", Params.AcAmpl, true);
            g.AddItem("AcEnable", Params.AcEnable, true);
            g.AddItem("AcFreq", Params.AcFreq, true);
            g.AddItem("Angle", Params.Angle, true);
            g.AddItem("Mode", Params.Mode, true);
            g.AddItem("Offset", Params.Offset.X.ToString() + " ;" + Params.Offset.Y.ToString(), true);
            g.AddItem("PidI", Params.PidI, true);
            g.AddItem("PidP", Params.PidP, true);
            g.AddItem("Resolution", Params.Resolution, true);
            g.AddItem("SampBiasDC", Params.SampBiasDC, true);
            g.AddItem("SampBiasMode", Params.SampBiasMode, true);
            g.AddItem("SetPoint", Params.SetPoint, true);
            g.AddItem("Size", Params.Size.Width.ToString() + " ;" + Params.Size.Height.ToString(), true);
            g.AddItem("Speed", Params.Speed, true);
            g.AddItem("TipBiasDC", Params.TipBiasDC, true);
            g.AddItem("TipBiasMode", Params.TipBiasMode, true);
            g.AddItem("UpDown", Params.UpDown, true);
            info.Groups.Add(g);
            return info;
        }
    }

    /// <summary>
    /// Reader for the 1.33 layout, used the same way as NaoReaderV123. It takes metadata from
    /// Data/Imaging.xml and channel data from the entries under Data/Streams/, which share the 1.23
    /// binary layout. Params here keeps every value as raw text, Size and Offset included.
    /// </summary>
    class NaoReaderV133
    {
        ZipArchive archive = null;
        DocumentFile docFile = null;

        internal V1_33_Parameters Params;
        internal int dataWidth = 0;
        internal int dataHeight = 0;

        internal List<V1_23_Stream> Streams = new List<V1_23_Stream>();
        internal List<DataFile> Files = new List<DataFile>();

        public NaoReaderV133(ZipArchive archive, ref DocumentFile docFile)
        {
            this.archive = archive;
            this.docFile = docFile;
        }

        public void GetDocInfo()
        {
            // A missing Data/Imaging.xml makes GetEntry return null and Open throw, which Import
            // reports as a failed import.
            ZipArchiveEntry retrieveEntry = archive.GetEntry("Data/Imaging.xml");
            using (StreamReader sr = new StreamReader(retrieveEntry.Open()))
            {
                XmlTextReader tr = new XmlTextReader(sr);
                tr.XmlResolver = null;
                tr.WhitespaceHandling = WhitespaceHandling.None;
                XmlNodeType nType = tr.MoveToContent();
                // The root element must be Imaging; any other root aborts the import.
                if (tr.Name != "Imaging")
                    throw new Exception("Wrong xml node! 'Imaging' was expected in Imaging.xml");
                while (tXML.MoveToNextElement(tr))
                {
                    switch (tr.Name)
                    {
                        #region // Params
                        // The node after ImagingParameters is expected to hold the parameters as
                        // text of key=value lines. Carriage returns are dropped so that both LF
                        // and CRLF endings split on the line feed.
                        case "ImagingParameters":
                            tXML.MoveToNextElement(tr);
                            string s = tr.Value.Replace("\r", "");
                            string[] ars = s.Split('\n');
                            foreach (string s1 in ars)
                            {
                                // Only lines with exactly one '=' are used, so "Angle=90" sets
                                // Angle to "90". Lines with no '=' or more than one, and unknown
                                // keys, are ignored, and keys are matched case-sensitively.
                                string[] ars1 = s1.Split('=');
                                if (ars1.Length == 2)
                                {
                                    switch (ars1[0])
                                    {
                                        case "AfmMode":
                                            Params.AfmMode = ars1[1];
                                            break;

                                        case "StartTime":
                                            Params.StartTime = ars1[1];
                                            break;

                                        case "EndTime":
                                            Params.EndTime = ars1[1];
                                            break;

                                        case "AcAmpl":
                                            Params.AcAmpl = ars1[1];
                                            break;

                                        case "AcEnable":
                                            Params.AcEnable = ars1[1];
                                            break;

                                        case "AcFreq":
                                            Params.AcFreq = ars1[1];
                                            break;

                                        case "Angle":
                                            Params.Angle = ars1[1];
                                            break;

                                        case "Offset":
                                            Params.Offset = ars1[1];
                                            break;

                                        case "PidI":
                                            Params.PidI = ars1[1];
                                            break;

                                        case "PidP":
                                            Params.PidP = ars1[1];
                                            break;

                                        case "Resolution":
                                            Params.Resolution = ars1[1];
                                            break;

                                        case "SampBiasDC":
                                            Params.SampBiasDC = ars1[1];
                                            break;

                                        case "SampBiasMode":
                                            Params.SampBiasMode = ars1[1];
                                            break;

                                        case "Size":
                                            Params.Size = ars1[1];
                                            break;

                                        case "Speed":
                                            Params.Speed = ars1[1];
                                            break;

                                        case "TipBiasDC":
                                            Params.TipBiasDC = ars1[1];
                                            break;

                                        case "TipBiasMode":
                                            Params.TipBiasMode = ars1[1];
                                            break;

                                        case "UpDown":
                                            Params.UpDown = ars1[1];
                                            break;

                                        case "SetPoint":
                                            Params.SetPoint = ars1[1];
                                            break;
                                    }
                                }
                            }
                            tXML.MoveToEndElement(tr, "ImagingParameters");
                            continue;
                        #endregion

                        case "ChannelList":
                            // ChannelCount decides how many ChannelData elements are read, and the
                            // List element before them is skipped whole. With a count of 2, the
                            // loop reads the first two channels whatever else follows.
                            int cc = int.Parse(tXML.GetAttribute(tr, "ChannelCount", "0"));
                            tXML.MoveToNextElement(tr);
                            tXML.MoveToEndElement(tr, "List");
                            for (int j=0; j < cc; j++)
                            { 
                                tXML.MoveToNextElement(tr);
                                V1_23_Stream s1 = new V1_23_Stream();
                                s1.id = tXML.GetAttribute(tr, "Name", "");
                                // Only two channel names get a unit. Topography gets "Meter", so
                                // GetDocData converts its values to µm; Deflection gets "unit" and
                                // is copied as stored; other names keep a null unit.
                                switch (s1.id)
                                {
                                    case "Topography":
                                        s1.unit = "Meter";
                                        break;

                                    case "Deflection":
                                        s1.unit = "unit";
                                        break;
                                }
                                Streams.Add(s1);
                                // Moving to the end of ChannelData makes each pass start after the
                                // previous channel's content.
                                tXML.MoveToEndElement(tr, "ChannelData");
                            }
                            tXML.MoveToEndElement(tr, "ChannelList");
                            continue;

                        case "Layout Offset":
                            return;
                    }
                }
            }
        }

        public void GetDocData()
        {
            #region // get all data-file names
            // As in the 1.23 reader, every file entry under Data/Streams/, subfolders included,
            // becomes one channel; folder entries have an empty Name and are skipped.
            foreach (ZipArchiveEntry entry1 in this.archive.Entries)
            {
                if (entry1.FullName.StartsWith("Data/Streams/") && !String.IsNullOrEmpty(entry1.Name))
                {
                    DataFile df = new DataFile()
                    {
                        filename = entry1.FullName,
                        name = entry1.Name
                    };
                    Files.Add(df);
                }
            }
            #endregion

            #region // load data
            // Decodes each entry as NaoReaderV123.GetDocData does: header, size checks, unit
            // lookup by Id in the path, then the scaled rows.
            foreach (DataFile df1 in Files)
            {
                ZipArchiveEntry entry1 = archive.GetEntry(df1.filename);
                using (StreamReader sr = new StreamReader(entry1.Open()))
                {
                    BinaryReader br = new BinaryReader(sr.BaseStream);
                    df1.width = br.ReadInt32();
                    df1.height = br.ReadInt32();
                    if (df1.width < 0 || df1.height < 0)
                        throw new Exception("Invalid image size in " + df1.name);
                    Int64 pixelcount = (Int64)df1.width * df1.height;
                    df1.data = new float[pixelcount];
                    foreach (V1_23_Stream s1 in Streams)
                    {
                        if (df1.filename.Contains(s1.id))
                        {
                            df1.dataUnit = s1.unit;
                        }
                    }
                    Int32 datacount = br.ReadInt32();
                    // The check is done in Int64 so that datacount × width cannot wrap before the
                    // comparison.
                    if (datacount < 0 || (Int64)datacount * df1.width > pixelcount)
                        throw new Exception("Invalid line count in " + df1.name);
                    int ii = 0;
                    if (df1.dataUnit == "Meter")
                    {
                        for (int i = 0; i < datacount; i++)
                        {
                            // The row's leading Int32 is only stepped over; the floats are stored
                            // in read order.
                            int zeilennr = br.ReadInt32();
                            for (int j = 0; j < df1.width; j++)
                            {
                                df1.data[ii] = br.ReadSingle() * 1e6f;
                                ii++;
                            }
                        }
                        df1.dataUnit = "µm";
                    }
                    else if (df1.dataUnit == "Ohm")
                    {
                        for (int i = 0; i < datacount; i++)
                        {
                            int zeilennr = br.ReadInt32();
                            for (int j = 0; j < df1.width; j++)
                            {
                                df1.data[ii] = br.ReadSingle() / 1e6f;
                                ii++;
                            }
                        }
                        df1.dataUnit = "MOhm";
                    }
                    else
                    {
                        for (int i = 0; i < datacount; i++)
                        {
                            int zeilennr = br.ReadInt32();
                            for (int j = 0; j < df1.width; j++)
                            {
                                df1.data[ii] = br.ReadSingle();
                                ii++;
                            }
                        }
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Lists the parameters as stored text, so Size and Offset appear exactly as in the file,
        /// without the 1e6 scaling that Import applies for the axes.
        /// </summary>
        public Document.Serializable.Info GetDocParams()
        {
            Document.Serializable.Info info = new Document.Serializable.Info();
            Document.Serializable.Group g = new Document.Serializable.Group("Parameter", true);
            g.AddItem("AfmMode", Params.AfmMode, true);
            g.AddItem("StartTime", Params.StartTime, true);
            g.AddItem("EndTime", Params.EndTime, true);
            g.AddItem("AcAmpl", Params.AcAmpl, true);
            g.AddItem("AcEnable", Params.AcEnable, true);
            g.AddItem("AcFreq", Params.AcFreq, true);
            g.AddItem("Angle", Params.Angle, true);
            g.AddItem("Offset", Params.Offset, true);
            g.AddItem("PidI", Params.PidI, true);
            g.AddItem("PidP", Params.PidP, true);
            g.AddItem("Resolution", Params.Resolution, true);
            g.AddItem("SampBiasDC", Params.SampBiasDC, true);
            g.AddItem("SampBiasMode", Params.SampBiasMode, true);
            g.AddItem("SetPoint", Params.SetPoint, true);
            g.AddItem("Size", Params.Size, true);
            g.AddItem("Speed", Params.Speed, true);
            g.AddItem("TipBiasDC", Params.TipBiasDC, true);
            g.AddItem("TipBiasMode", Params.TipBiasMode, true);
            g.AddItem("UpDown", Params.UpDown, true);
            info.Groups.Add(g);
            return info;
        }
    }

    /// <summary>
    /// Holds one channel between GetDocData and Import. name is the entry's file name and becomes
    /// the document label, and filename is the full entry path used for lookup and unit matching.
    /// width and height come from the binary header, and data holds width × height values row by
    /// row.
    /// </summary>
    class DataFile
    {
        public string name;
        public string filename;
        public int width;
        public int height;
        /// <summary>
        /// Starts as the matched stream's unit and is rewritten to "µm" or "MOhm" when the values
        /// are scaled.
        /// </summary>
        public string dataUnit;
        public float[] data = null;        
    }
}
