/*
 * Reads and writes a spectral library made of four files sharing one base name: a binary index
 * (.sii) with a header and five 32-bit pointers per spectrum, spectrum data (.sid), peak lists
 * (.sip) and text information (.sit). Library keeps the editable list of entries in a LibraryFile,
 * which WriteDocumentList and ReadDocumentList store as XML, and AddDocument appends to it only
 * while its header marks it editable. ExportLibrary opens each entry's spectrum file, appends its
 * spectrum, peaks and text to the data files and records the byte offsets in the index, which is
 * written last. For lookups the index must be loaded first, because InformationFile.ReadInfo and
 * PeakFile.ReadPeaks seek to the offsets it holds.
 */
using System.Collections.Generic;
using PeldaRa.Library.Tools;

namespace Project.library
{


    /// <summary>
    /// Holds the index header and the per-spectrum pointer lists; the five lists are parallel,
    /// entry i of each belonging to spectrum i.
    /// </summary>
    public class IndexFile
    {
        Library library;

        public IndexFileHeader Header;

        STJ_Library STJ = new STJ_Library();


        public List<uint> pointersSpectrum = new List<uint>();
        public List<uint> pointersPeaks = new List<uint>();
        public List<uint> pointersTextInformation = new List<uint>();

        public List<uint> pointersStructureFile = new List<uint>();
        public List<uint> pointersDummy = new List<uint>();

        public IndexFile(Library library)
        {
            this.library = library;
        }
        /// <summary>
        /// Returns false only when reading throws; when the file cannot be opened it still returns
        /// true with header and pointers unchanged.
        /// </summary>
        public bool ReadFile(string filename)
        {
            try
            {
                if (STJ.Open(filename))
                {
                    Header = this.ReadHeader();
                    // Pointers follow the header directly and their count comes from
                    // numberOfSpectra, so they must be read after it.
                    this.ReadPointers();
                    STJ.Close();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        IndexFileHeader ReadHeader()
        {
            // IndexFileHeader is a value type here, since its fields are set without construction,
            // so the returned header is an independent copy.
            IndexFileHeader Header;

            Header.libraryVersion = STJ.ReadByte();

            Header.manufacturer = STJ.ReadString(160);
            Header.description = STJ.ReadString(160);
            Header.copyright = STJ.ReadString(160);

            Header.isEditable = STJ.ReadByte();
            Header.numberOfSpectra = STJ.ReadLong();
            Header.yUnit = STJ.ReadByte();
            Header.yresolution = STJ.ReadByte();

            return Header;
        }

        bool ReadPointers()
        {
            // Each spectrum's record is five values in the order spectrum, text, peaks, structure,
            // dummy; WriteFile writes the same order.
            for(long i=0;i<Header.numberOfSpectra;i++)
            {
                pointersSpectrum.Add(STJ.ReadLong());
                pointersTextInformation.Add(STJ.ReadLong());
                pointersPeaks.Add(STJ.ReadLong());

                pointersStructureFile.Add(STJ.ReadLong());
                pointersDummy.Add(STJ.ReadLong());
            }

            return true;
        }

        /// <summary>
        /// Writes the header, then numberOfSpectra records of five uint values; a list shorter than
        /// the count gets uint.MaxValue in its missing slots, so a new IndexFile, whose structure
        /// and dummy lists are empty, writes uint.MaxValue in those columns.
        /// </summary>
        public bool WriteFile(string filename)
        {
            System.IO.FileStream fs = new System.IO.FileStream(filename, System.IO.FileMode.Create);
            System.IO.BinaryWriter bw = new System.IO.BinaryWriter(fs);
            this.WriteHeader(bw);
            for (long i = 0; i < Header.numberOfSpectra; i++)
            {
                if(i > pointersSpectrum.Count-1) bw.Write(uint.MaxValue);
                else bw.Write(pointersSpectrum[(int)i]);
                if (i > pointersTextInformation.Count - 1) bw.Write(uint.MaxValue);
                else bw.Write(pointersTextInformation[(int)i]);
                if (i > pointersPeaks.Count - 1) bw.Write(uint.MaxValue);
                else bw.Write(pointersPeaks[(int)i]);

                if (i > pointersStructureFile.Count - 1) bw.Write(uint.MaxValue);
                else bw.Write(pointersStructureFile[(int)i]);

                if (i > pointersDummy.Count - 1) bw.Write(uint.MaxValue);
                else bw.Write(pointersDummy[(int)i]);

            }
            bw.Close();
            fs.Close();
            return true;
        }
        /// <summary>
        /// Field order must match ReadHeader exactly, as the reader has no field markers to go by.
        /// </summary>
        void WriteHeader(System.IO.BinaryWriter bw)
        {
            System.Text.Encoding encoding = System.Text.Encoding.Unicode;
            var b = encoding.GetBytes(Header.manufacturer.PadRight(80, '\0').ToCharArray());

            bw.Write(Header.libraryVersion);
            WriteUnicodeString(bw, Header.manufacturer, 160);
            WriteUnicodeString(bw, Header.description, 160);
            WriteUnicodeString(bw, Header.copyright, 160);
            bw.Write(Header.isEditable);
            bw.Write(Header.numberOfSpectra);
            bw.Write(Header.yUnit);
            bw.Write(Header.yresolution);
        }
        internal void WriteUnicodeString(System.IO.BinaryWriter bw, string s, int nNumberOfCharsToWrite)
        {
            System.Text.Encoding encoding = System.Text.Encoding.Unicode;
            // The length is halved because UTF-16 uses two bytes per character, so 160 becomes 80
            // characters and 160 bytes. A longer string is cut to that length so that every later
            // header field keeps its place.
            var b = encoding.GetBytes(s.PadRight(nNumberOfCharsToWrite / 2, '\0').Substring(0, nNumberOfCharsToWrite / 2).ToCharArray());
            bw .Write(b);
        }
    }
    /// <summary>
    /// Writes entry text as ASCII lines during export and later reads one entry back by the offset
    /// held in the index.
    /// </summary>
    public class InformationFile
    {
        Library library;

        STJ_Library STJ = new STJ_Library();

        System.IO.FileStream fs = null;
        System.IO.StreamWriter sw = null;

        public Informations Info = new Informations();


        public InformationFile(Library library)
        {
            this.library = library;
        }
        public bool Open(string filename)
        {
            if (STJ.Open(filename))
            {
                return true;
            }
            return false;
        }
        public void Close()
        {
            STJ.Close();
        }
        /// <summary>
        /// Seeks to the text offset stored in the index for this entry, so the IndexFile must
        /// already be loaded; returns null if the index has no such entry or reading fails.
        /// </summary>
        public Informations ReadInfo(int index)
        {
            try
            {
                uint p = library.IndexFile.pointersTextInformation[index];
                STJ.SetFilePosition(p);
                Informations Info = new Informations();
                Info.FromStrings(ReadLines());
                return Info;

            }
            catch
            {
                return null;
            }
        }


        /// <summary>
        /// Reads a fixed 4096-byte block from the current position, which may run into the next
        /// entry's text; only the first 15 lines are kept, matching the 11 fields plus 4 blank
        /// lines that ToString writes, and slots past the last line found stay null.
        /// </summary>
        string[] ReadLines()
        {
            string[] lines = new string[15];

            System.Text.Encoding encoding = System.Text.Encoding.UTF8;
            var b = STJ.ReadBytes(4096);
            string text = encoding.GetString(b);
            // Zero bytes in the block are dropped so they do not end up inside the last fields.
            text = text.Replace("\0", "");
            string[] s1 = text.Split(new string[] { "\r\n" }, System.StringSplitOptions.None);

            for (int i = 0; i < 15; i++)
            {
                try
                {
                    lines[i] = s1[i];
                }
                catch
                { }
            }


            return lines;
        }



        /// <summary>
        /// ASCII writer: each char becomes one byte, so the length AddToFile returns equals the
        /// bytes written and can serve as the next offset; characters outside ASCII are written as
        /// '?'.
        /// </summary>
        public bool CreateFile(string filename)
        {
            fs = new System.IO.FileStream(filename, System.IO.FileMode.Create);
            sw = new System.IO.StreamWriter(fs, System.Text.Encoding.ASCII);
            if (sw == null)
                return false;
            return true;
        }
        /// <summary>
        /// Copies the "Library" info group of the document into the text fields, with ID stored as
        /// CAS_No, writes them as 15 CRLF-terminated lines and returns the character count; a
        /// document without that group still writes 15 lines with empty fields.
        /// </summary>
        public int AddToFile(PeldaRa.Document.Document document)
        {
            Informations info = new Informations();
            var dataGroup = document.DocFile.FileInfo.ByName("Library", false);

            if (dataGroup != null)
            {
                info.ChemicalName = dataGroup.GetItemValue("Chemical_Name");
                info.CAS_No = dataGroup.GetItemValue("ID");
                info.SUM_Formular = dataGroup.GetItemValue("SUM_Formula");
                info.ReferenceToOrigin = dataGroup.GetItemValue("Reference_To_Origin");
                info.Copyright = dataGroup.GetItemValue("Copyright");

                info.Polarization = dataGroup.GetItemValue("Polarization");
            }

            var i = info.GetBytes();
            string s = info.ToString();
            sw.Write(s);
            return s.Length;
        }
        public void CloseFile()
        {
            sw.Close();
            fs.Close();
        }
    }
    public class Informations
    {
        public string ChemicalName = "";
        public string AlternativeChemicalName = "";
        public string CAS_No = "";
        public string SUM_Formular = "";
        public string ChemicalProperties = "";
        public string Manufacturer = "";
        public string ReferenceToOrigin = "";
        public string Copyright = "";
        public string Comments = "";
        public string Category = "";
        public string Polarization = "";


        /// <summary>
        /// Fills fields by line position 0 to 10, stripping the label prefixes some lines carry;
        /// for example "Ref: Sample 7" becomes "Sample 7" and "C_6 H_12 O_6" becomes "C6H12O6".
        /// Positions past the array's end leave their field as it was.
        /// </summary>
        public void FromStrings(string[] strings)
        {
            if (strings.Length != 0)
                ChemicalName = strings[0];
            if (strings.Length > 1)
                AlternativeChemicalName = strings[1];
            if (strings.Length > 2)
                CAS_No = strings[2];
            if (strings.Length > 3)
                SUM_Formular = strings[3].Replace("_", "").Replace(" ", "");
            if (strings.Length > 4)
                ChemicalProperties = strings[4];
            if (strings.Length > 5)
                Manufacturer = strings[5].Replace("Manuf: ", "");
            if (strings.Length > 6)
                ReferenceToOrigin = strings[6].Replace("Ref: ", "");
            if (strings.Length > 7)
                Copyright = strings[7];
            if (strings.Length > 8)
                Comments = strings[8].Replace("Comment: ", "");
            if (strings.Length > 9)
                Category = strings[9].Replace("Cat: ", "");
            if (strings.Length > 10)
                Polarization = strings[10];


        }
        /// <summary>
        /// Same 15-line layout as ToString, but encoded as UTF-16 with two bytes per character.
        /// </summary>
        public byte[] GetBytes()
        {
            List<byte> list = new List<byte>();
            System.Text.Encoding encoding = System.Text.Encoding.Unicode;

            list.AddRange(encoding.GetBytes((ChemicalName + "\r\n").ToCharArray()));
            list.AddRange(encoding.GetBytes((AlternativeChemicalName + "\r\n").ToCharArray()));
            list.AddRange(encoding.GetBytes((CAS_No + "\r\n").ToCharArray()));
            list.AddRange(encoding.GetBytes((SUM_Formular + "\r\n").ToCharArray()));
            list.AddRange(encoding.GetBytes((ChemicalProperties + "\r\n").ToCharArray()));
            list.AddRange(encoding.GetBytes((Manufacturer + "\r\n").ToCharArray()));
            list.AddRange(encoding.GetBytes((ReferenceToOrigin + "\r\n").ToCharArray()));
            list.AddRange(encoding.GetBytes((Copyright + "\r\n").ToCharArray()));
            list.AddRange(encoding.GetBytes((Comments + "\r\n").ToCharArray()));
            list.AddRange(encoding.GetBytes((Category + "\r\n").ToCharArray()));
            list.AddRange(encoding.GetBytes((Polarization + "\r\n").ToCharArray()));
            list.AddRange(encoding.GetBytes(("\r\n").ToCharArray()));
            list.AddRange(encoding.GetBytes(("\r\n").ToCharArray()));
            list.AddRange(encoding.GetBytes(("\r\n").ToCharArray()));
            list.AddRange(encoding.GetBytes(("\r\n").ToCharArray()));

            return list.ToArray();
        }
        /// <summary>
        /// Eleven field lines followed by four empty lines, 15 CRLF pairs in all; ReadLines relies
        /// on this layout.
        /// </summary>
        public string ToString()
        {
            string str = "";

            str += ChemicalName + "\r\n";
            str += AlternativeChemicalName + "\r\n";
            str += CAS_No + "\r\n";
            str += SUM_Formular + "\r\n";
            str += ChemicalProperties + "\r\n";
            str += Manufacturer + "\r\n";
            str += ReferenceToOrigin + "\r\n";
            str += Copyright + "\r\n";
            str += Comments + "\r\n";
            str += Category + "\r\n";
            str += Polarization + "\r\n";
            str += "\r\n";
            str += "\r\n";
            str += "\r\n";
            str += "\r\n";

            return str;
        }
    }

    /// <summary>
    /// Ties the four library files together under one base name and holds the editable entry list;
    /// Create or ReadDocumentList fills LibraryFile, ExportLibrary writes the binary files, and
    /// Open reads only the index.
    /// </summary>
    public class Library
    {
        public string Filename = "";


        public IndexFile IndexFile;
        public SpectrumFile SpectrumFile;

        public PeakFile PeakFile;

        public InformationFile InformationFile;

        public LibraryFile LibraryFile = new LibraryFile();

        internal bool Open(string filename)
        {
            if (filename != null)
            {


                // The base name kept here gets the .sii, .sid, .sip and .sit endings elsewhere in
                // this class.
                Filename = File.GetFilenameWithoutExtension(filename, true);

                this.IndexFile = new IndexFile(this);
                // The ReadFile result is not checked, so Open returns true for any non-null name.
                IndexFile.ReadFile(Filename + ".sii");

                return true;
            }
            return false;
        }
        internal void Close()
        {

        }

        internal bool Create(string filename)
        {
            try
            {
                // Starts an empty entry list; numberOfSpectra keeps its default until
                // ExportLibrary sets it from the entry count.
                this.LibraryFile = new LibraryFile();

                Filename = filename;



                this.IndexFile = new IndexFile(this);
                // 0 lets AddDocument append entries; ExportLibrary writes 1 into the index copy
                // only.
                this.IndexFile.Header.isEditable = 0;
                this.IndexFile.Header.libraryVersion = 1;

                this.IndexFile.Header.manufacturer = "Example Instruments Ltd., Country";
                this.IndexFile.Header.description = "description";
                this.IndexFile.Header.copyright = "copyright";

                this.IndexFile.Header.yUnit = 2;
                this.IndexFile.Header.yresolution = 2;

                // The header is a value type, so this copies it; later changes to IndexFile.Header
                // do not reach LibraryFile.Header.
                LibraryFile.Header = IndexFile.Header;

                return true;

            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Appends without a duplicate check; returns false when isEditable in the list header is
        /// not 0.
        /// </summary>
        internal bool AddDocument(LibraryItem item)
        {
            if (LibraryFile != null)
                if (LibraryFile.Header.isEditable == 0)
                {
                    LibraryFile.Documents.Add(item);
                    return true;
                }
            return false;
        }

        internal bool ExportLibrary()
        {

            if (IndexFile == null)
                IndexFile = new IndexFile(this);

            // The spectrum, peak and text pointer lists are cleared before the new ones are added.
            IndexFile.pointersSpectrum.Clear();
            IndexFile.pointersPeaks.Clear();
            IndexFile.pointersTextInformation.Clear();

            // This copies the list header, so setting isEditable to 1 below leaves the list itself
            // editable.
            IndexFile.Header = LibraryFile.Header;
            IndexFile.Header.isEditable = 1; ;
            // Set from the full entry count before any entry is checked; if entries are skipped or
            // the export is cancelled, WriteFile fills the missing pointer slots with
            // uint.MaxValue.
            IndexFile.Header.numberOfSpectra = (uint)LibraryFile.Documents.Count;


            SpectrumFile = new SpectrumFile(this);
            SpectrumFile.CreateFile(Filename + ".sid");

            InformationFile = new InformationFile(this);
            InformationFile.CreateFile(Filename + ".sit");

            // Running byte offsets into the .sid, .sit and .sip files; each entry's pointers are
            // taken before its data is written, then advanced by the size each AddToFile returns.
            uint p = 1;
            uint pText = 0;

            PeakFile = new PeakFile(this);
            PeakFile.CreateFile(Filename + ".sip");
            uint pPeak = 0;



            //progress
            Manage_Library.WindowProcess wp = new Manage_Library.WindowProcess();
            wp.Maximum = LibraryFile.Documents.Count - 1;

            wp.Owner = (System.Windows.Window)PeldaRa.Library.Global.application;
            wp.Show();
            int counter = 0;


            bool documentBroken = false;
            foreach (LibraryItem item in LibraryFile.Documents)
            {
                if (wp.Cancel)
                {
                    break;
                }
                wp.Value = counter;
                wp.Text = "Export: " + item.Filename;
                PeldaRa.Library.Global.application.DoEvents();
                counter++;



                // After an entry that could not be opened, its pointers stay in the lists and are
                // reused by this entry, since no offset moved.
                if (!documentBroken)
                {
                    IndexFile.pointersSpectrum.Add(p);
                    IndexFile.pointersPeaks.Add(pPeak);
                    IndexFile.pointersTextInformation.Add(pText);
                }
                documentBroken = false;

                // Opened only to read data; a file that fails to open or has no documents sets
                // documentBroken.
                PeldaRa.Document.DocumentFile dF = PeldaRa.Library.Global.application.Document.OpenFile(item.Filename, false, false);

                if (dF != null && dF.HasDocuments)
                {

                    PeldaRa.Document.Document document = dF.Documents[0];



                    // This continue skips adding data; the pointers already added for this slot are
                    // removed first so the next entry gets its own.
                    if (document.xCalibration.LaserWave == 0)
                    {
                        PeldaRa.Library.Global.application.UserInterface.AddMessage(System.Drawing.SystemIcons.Information,
                            "No Laser-Wavelength",
                            "There is no laser wavelength defined in file '" + dF.Filename + "'",
                            "Library-Create");
                        IndexFile.pointersSpectrum.RemoveAt(IndexFile.pointersSpectrum.Count - 1);
                        IndexFile.pointersPeaks.RemoveAt(IndexFile.pointersPeaks.Count - 1);
                        IndexFile.pointersTextInformation.RemoveAt(IndexFile.pointersTextInformation.Count - 1);
                        continue;
                    }



                    // Maps each pixel index of this spectrum to a relative wavenumber, used to
                    // turn the stored peak pixel positions into wavenumbers.
                    double[] wavenumbers = document.GetCalibrationArray(PeldaRa.Library.Math.Unit.relWavenumber, false, false, 1);

                    int size = SpectrumFile.AddToFile(document);
                    if (size > 0) p += (uint)size;


                    //describe peaks
                    List<Peak> peaks = new List<Peak>();
                    // Each stored pixel position is used as an index into the calibration array
                    // and the first frame, so it must lie inside this spectrum.
                    foreach (int i in item.PeakPositions)
                    {

                        Peak peak = new Peak();
                        peak.PositionInWavenumbers = wavenumbers[i];
                        peak.Value = document.Frames[0].GetValueAt(i, 0, double.NaN);
                        peaks.Add(peak);
                    }

                    // Offsets advance only when something was written; PeakFile.AddToFile returns
                    // 1 + 6 bytes per peak, e.g. 19 for three peaks.
                    size = PeakFile.AddToFile(peaks);
                    if (size > 0) pPeak += (uint)size;

                    size = InformationFile.AddToFile(document);
                    if (size > 0) pText += (uint)size;
                }
                else
                    documentBroken = true;
            }

            wp.Close();


            SpectrumFile.CloseFile();
            PeakFile.CloseFile();
            InformationFile.CloseFile();

            // The index is written last, from the pointers gathered above.
            IndexFile.WriteFile(Filename + ".sii");

            return true;
        }

        /// <summary>
        /// Stores the editable entry list as XML; any exception yields false.
        /// </summary>
        internal bool WriteDocumentList(string filename)
        {
            try
            {
                XmlSerializationHelper.Serialize<LibraryFile>(filename, LibraryFile);
                return true;
            }
            catch
            {
                return false;
            }
        }
        internal bool ReadDocumentList(string filename)
        {
            try
            {
                // On failure the previous LibraryFile is kept, since the assignment is not
                // reached.
                LibraryFile = XmlSerializationHelper.Deserialize<LibraryFile>(filename);
                return true;
            }
            catch (System.Exception ex)
            {
                string s = ex.Message;

                return false;
            }
        }

    }

    /// <summary>
    /// Editable form of a library: the header the index will receive and the entries to export,
    /// which is what the XML list holds.
    /// </summary>
    public class LibraryFile
    {
        public IndexFileHeader Header;
        public int xResolution = 2;

        public List<LibraryItem> Documents = new List<LibraryItem>();
    }
    /// <summary>
    /// One entry: the spectrum file path plus data read from it on import; PeakPositions are pixel
    /// indices in the first frame, not wavenumbers.
    /// </summary>
    public class LibraryItem
    {
        public string Filename = "";

        public string Name = "";
        public string CAS_No = "";
        public string ID = "";
        public string Locality = "";
        public double LaserWavelength = 0;
        public string SumFormula = "";

        public string Manufacturer = "";
        public string Polarization = "";
        public string Comments = "";
        public string Copyright = "";

        public List<int> PeakPositions = new List<int>();
    }
}
