/*
 * Imports an image file with a text header and binary pixel data into a single-frame image
 * document. Header.FromFile parses the header lines into groups of name/value items, and records
 * the pixel type and the column and row counts. Import then rereads the file to find the byte
 * offset just after the "[Header end]" line, reads the pixels into a frame and flips it both ways.
 * Axis calibrations are built from the amplitude and offset items of the Control group, and four
 * named header groups are copied into the document's Info. Failures are reported as user-interface
 * error messages, and the import then returns null.
 */
using System;
using System.Collections.Generic;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Document;
using Calibration = PeldaRa.Document.Calibration;
using System.IO;
using PeldaRa.Library.Math;
using System.Windows.Media.Media3D;
using PeldaRa.Document.IO;
using PeldaRa.Document.Serializable;
using PeldaRa.Library.Tools;
using PeldaRa.Hardware.Setup;
using PeldaRa.Library.Hardware;
using System.Drawing;



namespace PeldaRa.PlugIns.ImExport.STP
{
    public class imexport : PlugInBaseRegister
    {
        public void main()
        {
            // The only extension this class registers is stp, and only for import.
            RegisterPlugIn_FileImport("stp", "Nanotec-File", Import); 
        }
        public DocumentFile Import(string filename)
        {
            try
            {
                var docFile = new DocumentFile();
                     
                // FromFile reads through a buffering StreamReader, so the stream position
                // afterwards does not mark the header end; the file is therefore reopened and the
                // data offset computed separately.
                fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
                    
                    // ReadHeader and get the Header as C# Class
                Header header = Header.FromFile(fs);
                if (header == null)
                        return null;
                fs.Close();

                // CutOff the Header 
                fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
                StreamReader fsReader = new StreamReader(fs);

                // The character index of the marker is used as a byte offset, which matches only
                // while every header character takes one byte. The extra 2 skips the CR LF after
                // the marker; e.g. the marker at index 1000 gives 1000 + 12 + 2 = 1014. This value
                // replaces any size taken from the header text.
                string text = fsReader.ReadToEnd();
                string headerEnd = "[Header end]";
                header.Size = text.IndexOf(headerEnd) + headerEnd.Length + 2;

                br = new BinaryReader(fs);
                // After ReadToEnd the stream sits at the end, so its position is set explicitly
                // before the BinaryReader uses it.
                fs.Position = header.Size;
               

                    // Read the rest of the File into PeldaRa.Document.Frame 
                    // Frame = 2 Dim Array of double
                Frame frame1 = new Frame(header.xDim, header.yDim);
                // One value is read per frame cell, as a little-endian double or a signed 16-bit
                // integer. For any other DataType nothing is read and the cell stays at its
                // initial value.
                for (int i = 0; i < frame1.Data.Length; i++)
                {
                    switch (header.DataType)
                    {
                        case DataType.Double:
                            frame1.Data[i] = br.ReadDouble();
                            break;
                        case DataType.Gray16:
                            short dummy1 = br.ReadInt16();
                            frame1.Data[i] = dummy1;
                            break;
                        default:
                            break;
                    }
                }
                frame1.FlipHorizontal();
                frame1.FlipVertical();
                fs.Close();

                    // Create PeldaRa.Document.Document
                var doc = new Document.Document(frame1);
                doc.Type = DocType.Image;

                // Amplitude and offset values are expected as "number unit", e.g. amplitude "20 u"
                // and offset "5 u".
                Item item11 = header.SearchItem("Control", "X Amplitude");
                Item item12 = header.SearchItem("Control", "Y Amplitude");
                Item item21 = header.SearchItem("Control", "X Offset");
                Item item22 = header.SearchItem("Control", "Y Offset");

                // The x calibration is created whenever both items exist, but it gets its label
                // and points only if the amplitude splits into exactly two parts. With the example
                // values, pixel 1 maps to 5 and pixel xDim to 25, labelled "u".
                if (item11 != null && item21 != null)
                {
                    doc.xCalibration = new xCalibration(doc, CalibType.LateralDimension, Unit.Micrometer);
                        string[] tmp1 = item11.Value.Split(new char[] { ' ' });
                        string[] tmp2 = item21.Value.Split(new char[] { ' ' });
                    if (tmp1.Length == 2)
                    {
                        double x = XML.StringToDouble(tmp2[0]);
                        doc.xCalibration.Label = tmp1[1];
                        doc.xCalibration.UseAutoLabel = false;
                        doc.xCalibration.DisplayUnit = Unit.Micrometer;
                        doc.xCalibration.InterpolationPointArray.Add(new System.Windows.Point(1, x));
                        doc.xCalibration.InterpolationPointArray.Add(new System.Windows.Point(header.xDim, x + XML.StringToDouble(tmp1[0])));
                    }
                };
                    // Same scheme for the y axis over yDim rows. This calibration is built from
                    // the plain Calibration type and then attached to the document through its
                    // document field.
                    if (item12 != null && item22 != null)
                    {
                        doc.yCalibration = new Calibration(CalibType.LateralDimension, Unit.Micrometer); doc.yCalibration.document = doc;
                        string[] tmp1 = item12.Value.Split(new char[] { ' ' });
                        string[] tmp2 = item22.Value.Split(new char[] { ' ' });
                    if (tmp1.Length == 2)
                        {
                            double y = XML.StringToDouble(tmp2[0]);
                            doc.yCalibration.Label = tmp1[1];
                            doc.yCalibration.UseAutoLabel = false;
                            doc.yCalibration.DisplayUnit = Unit.Micrometer;
                            doc.yCalibration.InterpolationPointArray.Add(new System.Windows.Point(1, y));
                            doc.yCalibration.InterpolationPointArray.Add(new System.Windows.Point(header.yDim, y + XML.StringToDouble(tmp1[0])));
                        }
                    ;
                    
                };

                    // Add Doc to Serialisation File -> get Info from Header-Class
                docFile.AddDocument(doc);
                // A new Info replaces whatever the document held. Only these four groups are
                // copied, in this fixed order, and absent groups are skipped; every other header
                // group is dropped.
                doc.Info = new Info();
                Group group = null;
                group = header.SearchGroupByName("General Info"); if (group != null) doc.Info.Groups.Add(group.GetFileInfo());
                group = header.SearchGroupByName("Control"); if (group != null) doc.Info.Groups.Add(group.GetFileInfo());
                group = header.SearchGroupByName("Head Settings"); if (group != null) doc.Info.Groups.Add(group.GetFileInfo());
                group = header.SearchGroupByName("Miscellaneous"); if (group != null) doc.Info.Groups.Add(group.GetFileInfo());
                    return docFile;
                

            }
            catch (Exception e)
            {
                // Any exception, including a missing data item or a stream that ends early, is
                // shown with its message, and the import returns null.
                PeldaRa.Library.Global.application.UserInterface.AddMessage(SystemIcons.Error, "Error File-Import", e.Message, "Nanotec-File stp-Import");
                return null;
            }


        }
        /// <summary>
        /// Both fields are shared by every call on this instance and are reassigned by each import.
        /// </summary>
        private FileStream fs = null;
        private BinaryReader br = null;
    }

    // Headerclass -> reads the file header and brings it into a class

    public class Header
    {
        public List<string> Comments = new List<string>();
        /// <summary>
        /// Filled from the "Image header size:" line, but Import overwrites it with the offset it
        /// computes itself.
        /// </summary>
        public int Size = 0;
        /// <summary>
        /// Stays Gray16 unless an "Image Data Type" item says otherwise.
        /// </summary>
        public DataType DataType = DataType.Gray16;
        /// <summary>
        /// Zero until the column and row items are read; Import sizes its frame from these two
        /// values.
        /// </summary>
        public int xDim = 0;
        public int yDim = 0;
        public List<Group> Groups = new List<Group>();
        // returns an Object Header-Class (my own Headerclass)
        public static Header FromFile(FileStream stream)
        {
            // Two passes over the lines. First, every non-empty line before the first one
            // containing '[' is either the size line or a comment, and the first comment must
            // contain the signature text. Second, lines up to the "[Header end]" line become
            // groups and items. Ending the file early leaves line null, and the resulting
            // exception, like a missing first comment, is reported and gives null.
            try
            {
                Header header = new Header();
                Group group = null;
                string line = "";

                TextReader reader = new StreamReader(stream, System.Text.Encoding.UTF7);
                // line starts empty, so the first ReadLine runs before any line is checked.
                while (!line.Contains("["))
                {
                    if (!String.IsNullOrEmpty(line))
                    {
                        if (line.Contains("Image header size:"))
                        {
                            line = line.Replace("Image header size:", "").Replace(" ", "");
                            header.Size = int.Parse(line);
                        }
                        else
                            header.Comments.Add(line);
                    }
                    line = reader.ReadLine();
                };
                if (!header.Comments[0].Contains("WSxM"))
                    throw new Exception ("No 'WsxM' in Header (wrong file-type)");

                
                // The bracketed line that ended the first loop is still held, so it becomes the
                // first group.
                while (!line.Contains("[Header end]"))
                {
                    if (!String.IsNullOrEmpty(line))
                    {
                        
                        if (line.Contains("["))
                        {
                            group = new Group();
                            header.Groups.Add(group);
                            // Brackets are stripped for the name, e.g. "[Control]" becomes
                            // "Control".
                            group.Name = line.Replace("[", "").Replace("]", "");
                        }
                        else
                        {
                            Item item = new Item();
                            line = line.Trim();
                            // Only lines with exactly one ':' are kept; a value containing another
                            // colon produces more parts and the line is dropped.
                            string[] tmp = line.Split(new char[] { ':' });

                            if (tmp.Length == 2)
                            {
                                item.Name = tmp[0].Trim();
                                item.Value = tmp[1].Trim();
                                group.Items.Add(item);
                                switch (item.Name)
                                {
                                    case "Image Data Type":
                                        // Only the exact value "short" selects 16-bit data; any
                                        // other value selects doubles.
                                        if (item.Value == "short")
                                        {
                                            header.DataType = DataType.Gray16;
                                        }
                                        else
                                        {
                                            header.DataType = DataType.Double;
                                        }
                                        break;
                                    case "Number of columns":
                                        header.xDim = int.Parse(item.Value);
                                        break;
                                    case "Number of rows":
                                        header.yDim = int.Parse(item.Value);
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                    }
                    line = reader.ReadLine();

                };
                return header;
            }
            catch (Exception e)
            {
                PeldaRa.Library.Global.application.UserInterface.AddMessage(SystemIcons.Error, "Error File-Import", e.Message, "Nanotec-File stp-Import"); return null;

            }
        }
        /// <summary>
        /// Returns the first group with that name, or null.
        /// </summary>
        public Group SearchGroupByName(string name)
        {
            foreach (Group item in this.Groups)
            {
                if (item.Name == name) return item;
            }
            return null;
        }
        /// <summary>
        /// Searches every group with the given name in order and returns the first matching item,
        /// so a later group with the same name is searched only when an earlier one lacks the item.
        /// </summary>
        public Item SearchItem(string groupName, string name)
        {
            foreach (Group group in this.Groups)
            {
                if (group.Name == groupName)
                {
                    Item item = group.SearchItemByName(name);
                    if (item != null) return item;
                }
            }
            return null;
        }

    }
    public class Group
    {
        public string Name = "";
        public List<Item> Items = new List<Item>();
        public Item SearchItemByName(string name)
        {
            foreach (Item item in this.Items)
            {
                if (item.Name == name) return item;
            }
            return null;
        }
        // returns a PeldaRa.Document.Serializable.Group
        public PeldaRa.Document.Serializable.Group GetFileInfo()
        {
            var group = new PeldaRa.Document.Serializable.Group(this.Name, true);
            foreach (Item x in this.Items) group.Items.Add(new PeldaRa.Document.Serializable.Item (x.Name, x.Value, true));
            return group;
        }
    }
    public class Item
    {
        public string Name = "";
        public string Value = "";
    }

}
