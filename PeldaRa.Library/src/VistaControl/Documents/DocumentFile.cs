/*
 * Reads and writes the binary .vista format: a header, then a flat stream of file, document and
 * frame records that rebuild a tree of documents. SaveAsBinaryFile writes each document with its
 * nesting level, then its frames, then its children depth-first. LoadFromBinaryFile reads records
 * in order, keeping the last open document of each level to attach children and frames.
 * Calibration, Frame, Document and Info each pair a Write with a Read that must match it field by
 * field, since the stream holds no field names. VistaFile supplies the header check, bounded
 * counts and length-prefixed double arrays.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;

namespace VistaControl.Math
{
    /// <summary>Axis units of the .vista format.</summary>
    public enum Unit { Pixel, Nanometer, absWavenumber, relWavenumber, ElectronVolt, Manual }
}

namespace VistaControl.Documents
{
    /// <summary>
    /// Values of these enums are stored as single bytes by their position, so reordering or
    /// inserting members changes how existing files are read.
    /// </summary>
    public enum Axis { X, Y, Z }
    public enum CalibType { Counts, Linear, Polynomial, ValueArray }
    public enum FrameType { None, Default, Number, Position, Temperature, Wavelength, Angle }
    public enum DataType { Double, Gray16, RGB36 }

    /// <summary>Descriptive information: named groups of name/value items.</summary>
    public static class Info
    {
        public class Group
        {
            public string Name = "";
            public bool IsVisible = true;
            public List<Item> Items = new List<Item>();
            public List<Group> Groups = new List<Group>();

            public Group(string name, bool isVisible)
            {
                Name = name;
                IsVisible = isVisible;
            }
        }

        public class Item
        {
            public string Name = "";
            public string Value = "";
            public bool IsVisible = true;

            public Item(string name, string value, bool isVisible)
            {
                Name = name;
                Value = value;
                IsVisible = isVisible;
            }
        }

        /// <summary>
        /// Per group the layout is name, visibility, item count, the items as
        /// name/value/visibility, then the nested groups recursively with their own count; null
        /// names and values are written as empty strings, so they read back as "".
        /// </summary>
        internal static void Write(BinaryWriter bw, List<Group> groups)
        {
            bw.Write(groups.Count);
            foreach (Group g in groups)
            {
                bw.Write(g.Name ?? "");
                bw.Write(g.IsVisible);
                bw.Write(g.Items.Count);
                foreach (Item i in g.Items) { bw.Write(i.Name ?? ""); bw.Write(i.Value ?? ""); bw.Write(i.IsVisible); }
                Write(bw, g.Groups);
            }
        }

        /// <summary>
        /// Counts go through VistaFile.Count, so a damaged count larger than the remaining bytes
        /// throws InvalidDataException instead of allocating a huge list.
        /// </summary>
        internal static List<Group> Read(BinaryReader br)
        {
            int count = VistaFile.Count(br);
            List<Group> groups = new List<Group>(count);
            for (int n = 0; n < count; n++)
            {
                // C# evaluates arguments left to right, so the name is read before the visibility
                // flag, in the order Write stored them.
                Group g = new Group(br.ReadString(), br.ReadBoolean());
                int items = VistaFile.Count(br);
                for (int i = 0; i < items; i++) g.Items.Add(new Item(br.ReadString(), br.ReadString(), br.ReadBoolean()));
                g.Groups = Read(br);
                groups.Add(g);
            }
            return groups;
        }
    }

    /// <summary>The calibration of one axis of a document.</summary>
    public class Calibration
    {
        public Axis Axis = Axis.X;
        public CalibType Type = CalibType.Counts;
        public VistaControl.Math.Unit Unit = VistaControl.Math.Unit.Pixel;
        public VistaControl.Math.Unit DisplayUnit = VistaControl.Math.Unit.Pixel;
        public double LaserWave = 0;
        public string Label = "";
        public double[] ValueArray = null;
        public List<Point> InterpolationPointArray { get { return (List<Point>)points; } set { points = value; } }
        // kept apart from the WPF type, so that files without points are read and written without WPF
        private object points = null;

        /// <summary>
        /// Layout: four enum bytes, laser wave, label, value array, then the points flattened to
        /// x,y pairs; Read depends on exactly this order.
        /// </summary>
        internal void Write(BinaryWriter bw)
        {
            bw.Write((byte)Axis); bw.Write((byte)Type); bw.Write((byte)Unit); bw.Write((byte)DisplayUnit);
            bw.Write(LaserWave);
            bw.Write(Label ?? "");
            VistaFile.Write(bw, ValueArray);
            // An empty point list is written as a zero-length array and reads back as an empty
            // list, while a null list is written as -1 and stays null.
            VistaFile.Write(bw, points == null ? null : PointsAsArray());
        }

        internal static Calibration Read(BinaryReader br)
        {
            // Initializer assignments run in order, so the four bytes are taken as Axis, Type,
            // Unit, DisplayUnit; a byte outside an enum's members is accepted as an unnamed enum
            // value.
            Calibration c = new Calibration { Axis = (Axis)br.ReadByte(), Type = (CalibType)br.ReadByte(), Unit = (VistaControl.Math.Unit)br.ReadByte(), DisplayUnit = (VistaControl.Math.Unit)br.ReadByte() };
            c.LaserWave = br.ReadDouble();
            c.Label = br.ReadString();
            c.ValueArray = VistaFile.ReadArray(br);
            double[] xy = VistaFile.ReadArray(br);
            if (xy != null) c.SetPoints(xy);
            return c;
        }

        private double[] PointsAsArray() { return InterpolationPointArray.SelectMany(p => new[] { p.X, p.Y }).ToArray(); }
        /// <summary>
        /// Even and odd entries form x and y; an odd-length array drops its last value, e.g. 5
        /// values give 2 points.
        /// </summary>
        private void SetPoints(double[] xy) { InterpolationPointArray = Enumerable.Range(0, xy.Length / 2).Select(i => new Point(xy[2 * i], xy[2 * i + 1])).ToList(); }
    }

    /// <summary>One frame of xDim * yDim values, row by row.</summary>
    public class Frame
    {
        public int xDim;
        public int yDim;
        public double[] Data;
        public DateTime TimeStamp = DateTime.Now;
        public FrameType Type = FrameType.Default;
        public DataType DataType = DataType.Double;
        public int? ValueNumber;
        public Point3D? ValuePosition
        {
            get { return position == null ? (Point3D?)null : new Point3D(position[0], position[1], position[2]); }
            set { position = value.HasValue ? new[] { value.Value.X, value.Value.Y, value.Value.Z } : null; }
        }
        // kept apart from the WPF type, so that frames are read and written without WPF
        private double[] position;
        public double? ValueTemperature;
        public double? ValueWavelength;
        public double? ValueAngle;

        /// <summary>
        /// Data holds xDim * yDim values, e.g. Frame(3, 4) gives 12; a negative product gives an
        /// empty array.
        /// </summary>
        public Frame(int xDim, int yDim)
        {
            this.xDim = xDim;
            this.yDim = yDim;
            Data = new double[System.Math.Max(0, xDim * yDim)];
        }

        /// <summary>
        /// Appends the frame to an existing .vista file; it becomes the last frame of the file's
        /// last document. False when the file is missing or no .vista file.
        /// </summary>
        public bool AppendToFile(string filename)
        {
            if (!File.Exists(filename)) return false;
            using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.ReadWrite))
            {
                // The reader is left undisposed because disposing it would close fs; the seek to
                // the end makes any read-ahead irrelevant.
                if (!VistaFile.ReadHeader(new BinaryReader(fs))) return false;
                fs.Seek(0, SeekOrigin.End);
                BinaryWriter bw = new BinaryWriter(fs);
                // The loader attaches the new frame to the document record read last in the file,
                // which may be a nested child; a file with no document record then fails to load.
                Write(bw);
                bw.Flush();
            }
            return true;
        }

        internal void Write(BinaryWriter bw)
        {
            // The kind byte is written here, but Read expects the loader to have consumed it
            // already.
            bw.Write(VistaFile.FrameRecord);
            bw.Write(xDim); bw.Write(yDim);
            bw.Write(TimeStamp.ToBinary());
            bw.Write((byte)Type); bw.Write((byte)DataType);
            // Optional values are stored as one-element arrays or as null (-1); ValueNumber passes
            // through double and is cast back to int on reading.
            VistaFile.Write(bw, ValueNumber.HasValue ? new double[] { ValueNumber.Value } : null);
            VistaFile.Write(bw, position);
            VistaFile.Write(bw, ValueTemperature.HasValue ? new[] { ValueTemperature.Value } : null);
            VistaFile.Write(bw, ValueWavelength.HasValue ? new[] { ValueWavelength.Value } : null);
            VistaFile.Write(bw, ValueAngle.HasValue ? new[] { ValueAngle.Value } : null);
            VistaFile.Write(bw, Data);
        }

        internal static Frame Read(BinaryReader br)
        {
            // Frame(0, 0) only creates an empty Data array; the real data is read and assigned
            // further down.
            Frame f = new Frame(0, 0) { xDim = br.ReadInt32(), yDim = br.ReadInt32() };
            f.TimeStamp = DateTime.FromBinary(br.ReadInt64());
            f.Type = (FrameType)br.ReadByte();
            f.DataType = (DataType)br.ReadByte();
            double[] v = VistaFile.ReadArray(br); if (v != null) f.ValueNumber = (int)v[0];
            f.position = VistaFile.ReadArray(br);
            v = VistaFile.ReadArray(br); if (v != null) f.ValueTemperature = v[0];
            v = VistaFile.ReadArray(br); if (v != null) f.ValueWavelength = v[0];
            v = VistaFile.ReadArray(br); if (v != null) f.ValueAngle = v[0];
            f.Data = VistaFile.ReadArray(br) ?? new double[0];
            // Data must match the dimensions, e.g. a 3 x 4 frame needs exactly 12 values.
            if (f.xDim < 0 || f.yDim < 0 || f.Data.Length != f.xDim * f.yDim) throw new InvalidDataException("Damaged frame in .vista file");
            return f;
        }
    }

    /// <summary>A document: calibrated frames with comments, info and child documents.</summary>
    public class Document
    {
        public List<Calibration> Calibrations = new List<Calibration>();
        public List<string> Comments = new List<string>();
        public List<Info.Group> Info = new List<Info.Group>();
        public List<Frame> Frames = new List<Frame>();
        public List<Document> Children = new List<Document>();

        /// <summary>The calibration of the axis, or null.</summary>
        public Calibration GetCalibration(Axis axis)
        {
            // Null entries are skipped, and if several calibrations share the axis the first one
            // wins.
            return Calibrations.FirstOrDefault(c => c != null && c.Axis == axis);
        }

        /// <summary>
        /// Frames are written before children, so every frame record follows its own document
        /// record and comes before any child record; the loader's attachment depends on this order.
        /// </summary>
        internal void Write(BinaryWriter bw, int level)
        {
            bw.Write(VistaFile.DocumentRecord);
            bw.Write(level);
            bw.Write(Comments == null ? 0 : Comments.Count);
            if (Comments != null) foreach (string line in Comments) bw.Write(line ?? "");
            VistaControl.Documents.Info.Write(bw, Info);
            bw.Write(Calibrations.Count);
            foreach (Calibration c in Calibrations) c.Write(bw);
            foreach (Frame f in Frames) f.Write(bw);
            foreach (Document child in Children) child.Write(bw, level + 1);
        }

        /// <summary>
        /// Starts after the kind byte and level, which LoadFromBinaryFile reads; frames and
        /// children are not read here but attached by the loader as later records arrive.
        /// </summary>
        internal static Document Read(BinaryReader br)
        {
            Document doc = new Document();
            int comments = VistaFile.Count(br);
            for (int i = 0; i < comments; i++) doc.Comments.Add(br.ReadString());
            doc.Info = VistaControl.Documents.Info.Read(br);
            int calibrations = VistaFile.Count(br);
            for (int i = 0; i < calibrations; i++) doc.Calibrations.Add(Calibration.Read(br));
            return doc;
        }

        /// <summary>Drops null frames and children, which a failed conversion leaves behind.</summary>
        internal void RemoveNulls()
        {
            Frames.RemoveAll(f => f == null);
            Children.RemoveAll(c => c == null);
            // Recurses after the removal, so the whole subtree is cleaned without visiting null
            // children.
            foreach (Document child in Children) child.RemoveNulls();
        }
    }

    /// <summary>
    /// A .vista file: the header "VSTA" + version, then records, each starting with its kind: the
    /// file record (save time, append mode, file info), document records (nesting level, comments,
    /// info, calibrations) and frame records. A frame belongs to the document record before it,
    /// so frames can be appended to the end of an existing file (Frame.AppendToFile).
    /// </summary>
    public class DocumentFile
    {
        public string Filename = "";
        public DateTime SaveTime = DateTime.Now;
        public bool AppendMode = false;
        public List<Info.Group> FileInfo = new List<Info.Group>();
        public List<Document> Documents = new List<Document>();

        /// <summary>Removes the null documents, frames and children a failed conversion leaves behind.</summary>
        public void CheckDependencies()
        {
            Documents.RemoveAll(d => d == null);
            foreach (Document doc in Documents) doc.RemoveNulls();
        }

        public void SaveAsBinaryFile(string filename)
        {
            // FileMode.Create truncates an existing file, so a failed write leaves a partial file
            // behind.
            using (BinaryWriter bw = new BinaryWriter(new FileStream(filename, FileMode.Create)))
            {
                // With the writer's default UTF-8 encoding the four ASCII characters take one byte
                // each; with the UInt16 version this gives the 6-byte header that ReadHeader
                // checks.
                bw.Write(VistaFile.Magic);
                bw.Write(VistaFile.Version);
                bw.Write(VistaFile.FileRecord);
                bw.Write(SaveTime.ToBinary());
                bw.Write(AppendMode);
                Info.Write(bw, FileInfo);
                foreach (Document doc in Documents) doc.Write(bw, 0);
            }
            // Filename changes only after the write succeeded; an exception leaves the old name.
            Filename = filename;
        }

        /// <summary>Reads a .vista file; a file of another kind or a damaged file throws InvalidDataException.</summary>
        public static DocumentFile LoadFromBinaryFile(string filename)
        {
            DocumentFile file = new DocumentFile { Filename = filename };
            using (BinaryReader br = new BinaryReader(new FileStream(filename, FileMode.Open, FileAccess.Read)))
            {
                if (!VistaFile.ReadHeader(br)) throw new InvalidDataException(filename + " is no .vista file");
                // Worked example for levels 0, 1, 1, 0: A becomes top (open [A]), B a child of A
                // ([A,B]), C a child of A ([A,C]), D top ([D]).
                List<Document> open = new List<Document>();   // the last document of each level
                // Records are read until the exact end; a record cut short throws
                // EndOfStreamException from BinaryReader.
                while (br.BaseStream.Position < br.BaseStream.Length)
                {
                    byte kind = br.ReadByte();
                    switch (kind)
                    {
                        case VistaFile.FileRecord:
                            file.SaveTime = DateTime.FromBinary(br.ReadInt64());
                            file.AppendMode = br.ReadBoolean();
                            // A second file record overwrites the values of the first.
                            file.FileInfo = Info.Read(br);
                            break;
                        case VistaFile.DocumentRecord:
                            int level = br.ReadInt32();
                            // A level may exceed the last document's level by at most one, e.g. 0
                            // followed by 2 throws.
                            if (level < 0 || level > open.Count) throw new InvalidDataException("Damaged document in .vista file");
                            Document doc = Document.Read(br);
                            if (level == 0) file.Documents.Add(doc);
                            else open[level - 1].Children.Add(doc);
                            // Deeper entries are discarded so later frames and children attach to
                            // the new document, not to an older sibling's subtree.
                            open.RemoveRange(level, open.Count - level);
                            open.Add(doc);
                            break;
                        case VistaFile.FrameRecord:
                            if (open.Count == 0) throw new InvalidDataException("Frame without document in .vista file");
                            // Frames go to the document record read most recently, whatever its
                            // level.
                            open[open.Count - 1].Frames.Add(Frame.Read(br));
                            break;
                        default:
                            throw new InvalidDataException("Damaged .vista file");
                    }
                }
            }
            return file;
        }
    }

    /// <summary>Constants and primitives of the .vista format.</summary>
    internal static class VistaFile
    {
        internal static readonly char[] Magic = "VSTA".ToCharArray();
        internal const UInt16 Version = 1;
        internal const byte FileRecord = 1, DocumentRecord = 2, FrameRecord = 3;

        internal static bool ReadHeader(BinaryReader br)
        {
            // A stream shorter than 6 bytes returns false without reading; otherwise the check
            // reads from the stream's current position.
            if (br.BaseStream.Length < 6) return false;
            return new string(br.ReadChars(4)) == "VSTA" && br.ReadUInt16() == Version;
        }

        /// <summary>A count that must fit into the rest of the file.</summary>
        internal static int Count(BinaryReader br)
        {
            // Each counted element takes at least one byte, so a count larger than the remaining
            // bytes can only come from damage and fails here.
            int count = br.ReadInt32();
            if (count < 0 || count > br.BaseStream.Length - br.BaseStream.Position) throw new InvalidDataException("Damaged .vista file");
            return count;
        }

        internal static void Write(BinaryWriter bw, double[] values)
        {
            // -1 marks null, which keeps it distinct from an empty array of length 0.
            bw.Write(values == null ? -1 : values.Length);
            if (values != null) foreach (double v in values) bw.Write(v);
        }

        /// <summary>An array written by Write; null stays null.</summary>
        internal static double[] ReadArray(BinaryReader br)
        {
            int length = br.ReadInt32();
            if (length == -1) return null;
            // The length is bounded by the remaining bytes over 8, e.g. 80 bytes left allow at
            // most 10 doubles.
            if (length < 0 || length > (br.BaseStream.Length - br.BaseStream.Position) / sizeof(double)) throw new InvalidDataException("Damaged .vista file");
            double[] values = new double[length];
            for (int i = 0; i < length; i++) values[i] = br.ReadDouble();
            return values;
        }
    }
}
