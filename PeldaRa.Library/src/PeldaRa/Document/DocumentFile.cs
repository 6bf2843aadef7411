/*
 * Holds a list of spectral documents together with hardware, setup and file-level info, and moves
 * them to and from disk, the clipboard, or a merge of several documents. Save and Load pick a
 * format from the file extension: plain XML for .tvf and the hardware and setup extensions, the
 * same XML gzip-compressed for .tvc, and a single binary document for .tvb. Both XML Save
 * overloads write an XmlMain element with header attributes, optional Hardware and Setup blocks
 * and a counted Documents block. Load(Stream) reads that same layout back, then CheckPlugInData
 * maps stored positions onto frames. Documents added through AddDocument, the constructors and
 * Load get their DocFile pointed back at this instance.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using PeldaRa.Document.StageControl;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using PeldaRa.Library.Math;
using PeldaRa.Library.Math.Interpolation;
using PeldaRa.Library.Tools;

namespace PeldaRa.Document
{
	[Serializable()]
    public class DocumentFile
    {
		#region Member
        /// <summary>
        /// Save writes this only when SaveSetup is true and it is non-null. Load replaces it with a
        /// new instance when it meets a Setup element.
        /// </summary>
        public PeldaRa.Hardware.Setup.Setup Setup;
		#endregion
		#region Properties
        /// <summary>
        /// Load reads into this existing instance through ReadXml rather than creating a new one.
        /// </summary>
        public PeldaRa.Hardware.Hardware Hardware
		{
			get { return hardware; }
			set { hardware = value; }
		}

        public PeldaRa.Document.Serializable.Info FileInfo
		{
			get { return fileInfo; }
			set { fileInfo = value; }
		}

        public List<Document> Documents
		{
			get { return documents; }
			set { documents = value; }
		}

		/// <summary>
		/// Reads Documents.Count directly, so it relies on a non-null list. FirstDocument is the
		/// accessor that tolerates null.
		/// </summary>
		public bool HasDocuments {
			get {
				if(Documents.Count == 0) {
					return false;
				}
				return true;
			}
		}
		#endregion
		#region Construction
		public bool SaveAsNew = false;
		/// <summary>
		/// Written as the XmlMain Version attribute. Load overwrites it and falls back to 1.0.1
		/// when the attribute is missing.
		/// </summary>
		public string Version = "1.0.1";
		public string Filename = "";
		/// <summary>
		/// Filled only by Load from the DateTime attribute. Save writes the current time, not this
		/// field.
		/// </summary>
		public string SaveTime = "";
		// Plugin
		public string PlugInName = "";
		/// <summary>
		/// When non-empty after Load, CheckPlugInData parses it as an XML-serialized
		/// AcquisitionInfo to assign frame positions.
		/// </summary>
		public string PlugInData = "";
		
		// Einschub für die Appli
		public string FileInfoSerialized = "";
		public bool AppendMode = false;
		
		/// <summary>
		/// These initializers keep Hardware, FileInfo and Documents non-null after construction,
		/// unless a setter later replaces them.
		/// </summary>
		private PeldaRa.Hardware.Hardware			hardware	= new PeldaRa.Hardware.Hardware();
		private PeldaRa.Document.Serializable.Info 	fileInfo	= new PeldaRa.Document.Serializable.Info();
		private List<Document>				documents	= new List<Document>();

		/// <summary>
		/// Creates the list lazily because the Documents setter may have left it null, then links
		/// the new document back to this file and appends it.
		/// </summary>
		public Document AddDocument() {
			if(documents == null) {
				documents = new List<Document>();
			}
			Document doc = new Document();
			doc.DocFile = this;
			documents.Add(doc);
			return doc;
		}

		/// <summary>
		/// Appends the given instance itself. Its child documents are not re-linked here, unlike in
		/// SetDocFile.
		/// </summary>
		public Document AddDocument(Document doc) {
			if(documents == null) {
				documents = new List<Document>();
			}
			doc.DocFile = this;
			documents.Add(doc);
			return doc;
		}
		#endregion
		#region Construction
		/// <summary>
		/// Only stores the setup; hardware, file info and the document list come from the field
		/// initializers.
		/// </summary>
		public DocumentFile(PeldaRa.Hardware.Setup.Setup setup = null) {
            Setup = setup;
        }
        /// <summary>
        /// The result of Load is discarded, so a caller can only tell a failed read by inspecting
        /// Documents afterwards.
        /// </summary>
        public DocumentFile(string filename, PeldaRa.Hardware.Setup.Setup setup = null) {
            Setup = setup;
            this.Load(filename);
		}
		public DocumentFile(Document doc, PeldaRa.Hardware.Setup.Setup setup = null) {
            Setup = setup;
            this.Documents.Add(doc);
			SetDocFile(doc);
		}
		/// <summary>
		/// Unlike the other constructors, this one leaves Setup null. A null entry is still added
		/// to the list; SetDocFile just skips it.
		/// </summary>
		public DocumentFile(Document[] documents) {
			foreach(Document doc in documents) {
				this.Documents.Add(doc);
				SetDocFile(doc);
			}
		}
		/// <summary>
		/// Links the document and its direct children to this file, creating an empty child list
		/// when it is missing. Deeper descendants are not visited.
		/// </summary>
		private void SetDocFile(Document doc) {
			if(doc == null) return;
			doc.DocFile = this;
			if(doc.ChildDocuments == null) {
				doc.ChildDocuments = new List<Document>();
			}
			foreach(Document child in doc.ChildDocuments) {
				child.DocFile = this;
			}
		}
		#endregion
		#region Clipboard
		public static DocumentFile FromClipboard() {
			if(!Clipboard.ContainsText()) return null;
			try {
				using(StringReader sr = new StringReader(Clipboard.GetText())) {
					string str = "";
					List<double> xs = new List<double>();
					List<double> ys = new List<double>();
					do {
						str = sr.ReadLine();
						if(str != null) {
							try {
								str.Replace(" ", "");
								string[] vals = str.Split(new char[] { ';', '\t' });
								if(vals.Length == 2 && vals[0] != "" && vals[1] != "") {
									double x = XML.StringToDouble(vals[0]);
									double y = XML.StringToDouble(vals[1]);
									if(x != 0) {
										xs.Add(x);
										ys.Add(y);
									}
								}
							} catch { //if it fails, we have no doc file.
							}
						}
					} while(str != null);
					// No usable rows means no document is created.
					if(xs.Count == 0 || ys.Count == 0) return null;
					Document doc = new Document(xs.Count, 1);
					doc.Frames[0].Data = ys.ToArray();
					// The x values become a value-array calibration in nanometres.
					doc.xCalibration.Unit = PeldaRa.Library.Math.Unit.Nanometer;
					doc.xCalibration.DisplayUnit = PeldaRa.Library.Math.Unit.Nanometer;
					doc.xCalibration.Type = CalibType.ValueArray;
					doc.xCalibration.ValueArray = xs.ToArray();
					DocumentFile docFile = new DocumentFile(doc);
					return docFile;
				}
			} catch {
				// Any clipboard or construction error gives null rather than an exception.
				return null;
			}
		}
		#endregion
		/// <summary>
		/// Resamples several documents' first frames onto one evenly spaced x grid and combines
		/// them into a new single document. Without a step size, the smallest first-interval
		/// spacing among the inputs is used. The grid runs from the lowest first x to the highest
		/// last x. Any exception, for example from an empty array or a missing value array, returns
		/// null.
		/// </summary>
		public static DocumentFile MergeDocuments(Document[] documents, double stepSize = double.NaN, string filename = null) {
			try {
				if(double.IsNaN(stepSize)) {
					stepSize = double.MaxValue;
					//find smallest stepsize
					foreach(Document doc in documents) {
						stepSize = System.Math.Min(stepSize, GetStepSize(doc));
					}
				}
				double minX = double.MaxValue;
				double maxX = double.MinValue;
				foreach(Document doc in documents) {
					// First and Last are taken as the minimum and maximum, so each value array is
					// expected in ascending order.
					minX = System.Math.Min(minX, doc.xCalibration.ValueArray.First());
					maxX = System.Math.Max(maxX, doc.xCalibration.ValueArray.Last());
				}
				// Starts from the first input's Clone; only its x values, its first frame data and
				// its xDim are replaced below.
				Document mergedDoc = documents.First().Clone();
				// Example: minX 400, maxX 700 and step 0.5 give 600 intervals and 601 points. The
				// cast truncates, so a range that is not a whole multiple of the step ends just
				// below maxX.
				int count = System.Math.Abs((int)((maxX - minX) / stepSize)) + 1;
				Frame mergedFrame = new Frame(count, 1);
				double[] xArray = new double[count];
				for(int i = 0; i < count; i++) {
					xArray[i] = minX + i * stepSize;
					// NaN marks grid points that no input has filled yet.
					mergedFrame.Data[i] = double.NaN;
				}
				List<Linear> interpolators = new List<Linear>();
				for(int d = 0; d < documents.Length; d++) {
					Linear interpolator = new Linear();
					// One linear interpolator per input, built from its x calibration and its
					// first frame.
					interpolator.Initialize(documents[d].xCalibration.ValueArray, documents[d].FirstFrame.Data);
					interpolators.Add(interpolator);
				}
				for(int i = 0; i < count; i++) {
					double xValue = xArray[i];
					for(int d = 0; d < documents.Length; d++) {
						Document doc = documents[d];
						double value = interpolators[d].GetValue(xValue, true);
						// A NaN result leaves the merged point as it is.
						if(!double.IsNaN(value)) {
							// A stored 0 is treated like an empty slot and overwritten. Otherwise
							// the new value is averaged with the running result, so later inputs
							// weigh more: with a, b and c at one x the result is ((a+b)/2+c)/2.
							if(mergedFrame.Data[i] == 0 || double.IsNaN(mergedFrame.Data[i])) {
								mergedFrame.Data[i] = value;
							} else {
								mergedFrame.Data[i] = (mergedFrame.Data[i] + value) / 2;
							}
						}
					}
				}
				mergedDoc.xCalibration.ValueArray = xArray;
				mergedDoc.Frames[0].Data = mergedFrame.Data;
				// xDim is set to the new grid length, replacing the size taken over from the
				// clone.
				mergedDoc.Frames[0].xDim = count;
				DocumentFile docFile = new DocumentFile();
				docFile.Filename = filename == null ? "docs merged" : filename;
				docFile.AddDocument(mergedDoc);
				return docFile;
			} catch(Exception) {
				return null;
			}
		}

		/// <summary>
		/// Spacing between the first two x values. Returns 0 when the calibration or its array is
		/// missing or has fewer than two entries.
		/// </summary>
		private static double GetStepSize(Document document) {
			try {
				double[] valueArray = document.xCalibration.ValueArray;
				return valueArray[1] - valueArray[0];
			} catch(Exception) {
				return 0;
			}
		}

		public Document FirstDocument {
			get {
				// Returns null for a null or empty list, so callers need not check HasDocuments
				// first.
				if(documents == null || documents.Count == 0) return null;
				return documents[0];
			}
		}

		#region externes Export
		/// <summary>
		/// Funktionenliste für den externen Export
		/// Format: Funktion(string filepath, DocumentFile file)
		/// </summary>
		public static List<System.Func<string,DocumentFile,bool>> MethodsExport = new List<Func<string, DocumentFile, bool>>();
		#endregion

		#region Save
		/// <summary>
		/// Speichert ein Dokument im geeigneten Format unter den
		/// angegebenen Dateiname in einer angegebenen Richtlinie.
		/// 
		/// </summary>
		/// <param name="filename">mit Erweiterung .tvf, .tvc und .tvb</param>
		/// <returns>true bei erfolg</returns>
		public bool Save(string filename,
			bool SaveHardware = true, bool SaveSetup = true)
		{
			// Dispatches on the extension with exact, case-sensitive string matches. An unknown
			// extension writes nothing and returns false, but the export hooks still run.
			try {
				//bugfix
				if(SaveHardware && this.Hardware == null)	// Fehler im Device-Manager?
				{
					// A missing hardware object is replaced by the application's global hardware
					// before writing.
					hardware = PeldaRa.Library.Global.application.Hardware;
				}

				bool	rv	= false;
				System.IO.FileInfo	fi	= new System.IO.FileInfo(filename);
				switch(fi.Extension) {
					case ".tvf":
					case ".hardware":
					case ".hardwarebackup":
					case ".setups":								// Setup-files
						// Filename is updated so the XmlMain Filename attribute records the target
						// path.
						Filename = filename;
						// The writer overload closes this writer, which also closes the file it
						// opened.
						XmlTextWriter 	strOut = new XmlTextWriter(Filename, Encoding.UTF8);
						rv = Save(strOut, SaveHardware, SaveSetup);
						break;
					case ".tvc":						// komprimiertes *.tvf
						{
							// For .tvc, hardware and setup are always included whatever the flags
							// say. The XML is built in memory, gzip-compressed into a second
							// buffer, and that buffer is written to the file.
							MemoryStream ms = new MemoryStream();
							Filename = filename;
							if(true == Save(ms, true, true)) {
								// komprimieren und in Datei schreiben
								MemoryStream	msDestination = new MemoryStream();
								System.IO.Compression.GZipStream	strComp = new
								System.IO.Compression.GZipStream(msDestination,
								System.IO.Compression.CompressionMode.Compress);

								strComp.Write(ms.ToArray(), 0, (int)ms.Length);
								// Closing the GZipStream flushes the final compressed block;
								// reading msDestination before this would give an incomplete
								// archive.
								strComp.Close();

								FileStream	fsOut	= new FileStream(filename, FileMode.Create);
								BinaryWriter	br	= new BinaryWriter(fsOut);

								br.Write(msDestination.ToArray());

								br.Close();
								fsOut.Close();
							}
							rv = true;
						}
						break;
					case ".tvb":						// binary json
					// A single document goes to the binary format. With several, the name is
					// switched to .tvf and XML is written instead, and the export hooks then
					// receive the .tvf path.
					if(Documents.Count == 1) {
							rv = Documents[0].WriteBinaryFile(filename);
						} else {
							filename = PeldaRa.Library.Tools.File.GetFilenameWithoutExtension(filename, true) + ".tvf";
							XmlTextWriter stream = new XmlTextWriter(filename, Encoding.UTF8);
							rv = Save(stream, SaveHardware, SaveSetup);
						}
						break;
				}

				// Documentfiles für externsen Export
				foreach(Func<string, DocumentFile, bool> func in MethodsExport) {
					// Each registered export function gets the final path and this file. Their
					// results are ignored, and an exception in one skips the remaining hooks and
					// makes Save return false.
					func(filename, this);
				}

				return rv;
			}
			catch(Exception excep) {
				string	str	= excep.Message;
				Logfile.AddString("Error saving file: " + excep.Message);
				return false;
			}
		}

		/// <summary>
		/// Builds the XML in a private memory buffer, then copies the whole buffer to the given
		/// stream through a BinaryWriter that is not closed. The caller's stream therefore stays
		/// open, which the .tvc path needs in order to compress the result.
		/// </summary>
		public bool Save(System.IO.Stream stream,
			bool SaveHardware = true, bool SaveSetup = true) {
			try {
				BinaryWriter	strOut	= new BinaryWriter(stream);
				StringBuilder	sb		= new StringBuilder();
				MemoryStream	ms		= new MemoryStream();
				XmlTextWriter	xmlOut	= new XmlTextWriter(ms, Encoding.UTF8);

				xmlOut.Formatting = Formatting.Indented;
				xmlOut.WriteComment("PeldaRa-File. (c) Example Instruments, all rights reserved. ");

				xmlOut.WriteStartElement("XmlMain");
				xmlOut.WriteAttributeString("Version", Version);
				xmlOut.WriteAttributeString("Filename", Filename);
				// The invariant general format makes the timestamp independent of the machine's
				// culture. Load stores it back into SaveTime.
				xmlOut.WriteAttributeString("DateTime", System.DateTime.Now.ToString("G", System.Globalization.DateTimeFormatInfo.InvariantInfo));
				xmlOut.WriteAttributeString("PlugInName", PlugInName);
				xmlOut.WriteAttributeString("PlugInData", PlugInData);
				// File info is stored as its string form in an attribute. Load rebuilds it with
				// Info.FromString.
				xmlOut.WriteAttributeString("FileInfoSerialized", FileInfo.ToString());

				if(true == SaveHardware) {
					if(this.Hardware != null)
						this.Hardware.WriteXml(xmlOut);
				}

				if(true == SaveSetup) {
					if(this.Setup != null)
						this.Setup.WriteXml(xmlOut);
				}

				xmlOut.WriteStartElement("Documents");
				if(null == Documents)
					xmlOut.WriteAttributeString("Count", "0");
				else {
					// Load reads exactly Count document elements, so this attribute must equal the
					// number of WriteXml calls that follow.
					xmlOut.WriteAttributeString("Count", Documents.Count.ToString());
					foreach(Document doc in Documents) {
						doc.WriteXml(xmlOut);
					}
				}
				xmlOut.WriteEndElement();

				xmlOut.WriteEndElement();
				xmlOut.Flush();
				// Closing the XML writer also closes ms, but MemoryStream.ToArray still works on a
				// closed stream.
				xmlOut.Close();

				// Datenstrom auf den Dokumentestrom umleiten
				strOut.Write(ms.ToArray());
				return true;
			}
			catch(Exception excep) {
				string	str	= excep.Message;
				// Errors are reported to the user interface instead of being thrown.
				PeldaRa.Library.Global.application.UserInterface.AddMessage(System.Drawing.SystemIcons.Error, str, "Save Document-File failed", "PeldaRa.Library.DocumentFile");
				return false;
			}
		}

		public bool Save(XmlTextWriter xmlOut,
			bool SaveHardware = true, bool SaveSetup = true) {
			// Writes the same layout as the stream overload directly to the given writer. It
			// closes that writer, so the writer cannot be reused.
			try {
				xmlOut.Formatting = Formatting.Indented;
				xmlOut.WriteComment("PeldaRa-File. (c) Example Instruments, all rights reserved. ");

				xmlOut.WriteStartElement("XmlMain");
				xmlOut.WriteAttributeString("Version", Version);
				xmlOut.WriteAttributeString("Filename", Filename);
				xmlOut.WriteAttributeString("DateTime", System.DateTime.Now.ToString("G", System.Globalization.DateTimeFormatInfo.InvariantInfo));
				xmlOut.WriteAttributeString("PlugInName", PlugInName);
				xmlOut.WriteAttributeString("PlugInData", PlugInData);
				xmlOut.WriteAttributeString("FileInfoSerialized", FileInfo.ToString());

				if(true == SaveHardware) {
					if(this.Hardware != null)
						this.Hardware.WriteXml(xmlOut);
				}

				if(true == SaveSetup) {
					if(this.Setup != null)
						this.Setup.WriteXml(xmlOut);
				}

				xmlOut.WriteStartElement("Documents");
				if(null == Documents) 
					xmlOut.WriteAttributeString("Count", "0");
				else {
					xmlOut.WriteAttributeString("Count", Documents.Count.ToString());
					foreach(Document doc in Documents) {
						doc.WriteXml(xmlOut);
					}
				}
				xmlOut.WriteEndElement();

				xmlOut.WriteEndElement();
				xmlOut.Flush();
				xmlOut.Close();
				return true;
			}
			catch(Exception excep) {
				string str = excep.Message;
				PeldaRa.Library.Global.application.UserInterface.AddMessage(System.Drawing.SystemIcons.Error, str, "Save Document-File failed", "PeldaRa.Library.DocumentFile");
				return false;
			}
		}


		#endregion


		#region Destructive load
		/// <summary>
		/// load a file from any supported file format
		/// </summary>
		/// <param name="filename"> is used to determine the fileformat </param>
		/// <returns></returns>
		public bool Load(string filename) {
			// Chooses the reader by extension, matched case-sensitively. An unknown extension or
			// any exception here returns false without a message, while XML errors inside
			// Load(Stream) show one.
			try {
				System.IO.FileInfo fi = new System.IO.FileInfo(filename);
				switch(fi.Extension) {
					case ".tvf":							// normales *.tvf

					case ".hardware":                       // Hardware Datei
					case ".setups":
						// Load(Stream) closes this stream on both success and failure.
						FileStream strIn = new FileStream(filename, FileMode.Open, FileAccess.Read);
						return Load(strIn);
					case ".tvc":							// komprimiertes *.tvf
						{
							// Reads the whole compressed file into memory, then decompresses it
							// twice. The first pass only counts the uncompressed length; the
							// second fills an array of exactly that size.
							MemoryStream	msSource	= new MemoryStream();

							FileStream	fsIn	= new FileStream(filename, FileMode.Open);
							BinaryReader	br	= new BinaryReader(fsIn);

							msSource.Write(br.ReadBytes((int)fsIn.Length), 0 , (int)fsIn.Length);

							br.Close();
							fsIn.Close();

							// Rewound so the first GZipStream starts at the gzip header.
							msSource.Position	= 0;
							System.IO.Compression.GZipStream	sgzInfl	= new System.IO.Compression.GZipStream(msSource, System.IO.Compression.CompressionMode.Decompress);

							int	cnt			= 0;
							int	cntTotal	= 0;
							byte[] b		= new byte[100];
							do	{
								cnt = sgzInfl.Read(b, 0, 100);

								if(0 == cnt)
									break;
								cntTotal += cnt;
							} while(true);

							msSource.Position	= 0;
							// GZipStream cannot seek, so the second pass needs a fresh one over
							// the rewound source.
							sgzInfl	= new System.IO.Compression.GZipStream(msSource, System.IO.Compression.CompressionMode.Decompress);
							byte[] data = new byte[cntTotal];
							int cntRead = 0;
							// Read may return fewer bytes than requested, hence the loop; 0 means
							// the data has ended.
							while(cntRead < cntTotal) {
								int part = sgzInfl.Read(data, cntRead, cntTotal - cntRead);
								if(0 == part)
									break;
								cntRead += part;
							}
							sgzInfl.Close();
							msSource = new MemoryStream(data);
							msSource.Position	= 0;
							return Load(msSource);
						}
					case ".tvb":
						// Read as Save writes it: one binary document (Document.WriteBinaryFile).
						Document binDoc = Document.FromBinaryFile(filename);
						if(binDoc == null) return false;
						Filename = filename;
						// Any documents held before are discarded before the binary one is added.
						Documents = new List<Document>();
						AddDocument(binDoc);
						return true;
					default:
						return false;
				}
			} catch {
				return false;
			}
		}

		/// <summary>
		/// Reads the XmlMain header into the fields, then walks the child elements. Hardware is
		/// read into the existing object, Setup into a new instance, a FileInfo element is merged
		/// into the Info groups, and Documents is rebuilt from the counted Documents block.
		/// </summary>
		public bool Load(System.IO.Stream stream) {
			try {
				XmlTextReader strIn = new XmlTextReader(stream);
				strIn.WhitespaceHandling = WhitespaceHandling.None;
				// With no resolver, the reader does not fetch external resources such as DTDs.
				strIn.XmlResolver = null;

				// erste Ebene feststellen
				XmlNodeType nType = strIn.MoveToContent();

				// MoveToContent skips the comment that Save writes first, so the root element must
				// be XmlMain.
				if(strIn.Name != "XmlMain")
					throw new Exception("Error in XML-File (Couldn't find 'XmlMain'-Tag)");

				Version			= XML.GetAttribute(strIn, "Version", "1.0.1");
				Filename		= XML.GetAttribute(strIn, "Filename", "");
				SaveTime		= XML.GetAttribute(strIn, "DateTime", "");
				PlugInName		= XML.GetAttribute(strIn, "PlugInName", "");
				PlugInData		= XML.GetAttribute(strIn, "PlugInData", "");
				FileInfoSerialized	= XML.GetAttribute(strIn, "FileInfoSerialized", "");
				// An empty value leaves the current FileInfo object untouched.
				if(FileInfoSerialized != "")
					FileInfo = PeldaRa.Document.Serializable.Info.FromString(FileInfoSerialized);

				while(XML.MoveToNextElement(strIn) == true) {
					switch(strIn.Name) {
						case "Hardware":
							// feststellen, welcher Verzeichnisname
							this.Hardware.ReadXml(strIn);
							break;
						case "Setup":
							this.Setup = new PeldaRa.Hardware.Setup.Setup();
							Setup.ReadXml(strIn);
							break;
						case "FileInfo":
							FileInfo fi = new FileInfo();
							fi.ReadXml(strIn);
							// Each parameter named Type starts a new group named by its value, and
							// the parameters after it become items of that group, so Type has to
							// come first.
							if(fi.ExperimentObject.Parameters.Count > 0) {
								PeldaRa.Document.Serializable.Group g = null;
								foreach(PeldaRa.Hardware.Setup.Parameter param in fi.ExperimentObject.Parameters) {
									if(param.Name == "Type") g = FileInfo.AddGroup(param.Value);
									else g.AddItem(param.Name, param.Value, true);
								}
							}
							if(fi.Objects.Count > 0) {
								foreach(PeldaRa.Hardware.Setup.Object fiObject in fi.Objects) {
									// A new group is started separately for each object.
									PeldaRa.Document.Serializable.Group g = null;
									foreach(PeldaRa.Hardware.Setup.Parameter param in fiObject.Parameters) {
										if(param.Name == "Type") g = FileInfo.AddGroup(param.Value);
										else g.AddItem(param.Name, param.Value, true);
									}
								}
							}
							if(fi.CalibrationObject.Parameters.Count > 0) {
								PeldaRa.Document.Serializable.Group g = null;
								foreach(PeldaRa.Hardware.Setup.Parameter param in fi.CalibrationObject.Parameters) {
									if(param.Name == "Type") g = FileInfo.AddGroup(param.Value);
									else g.AddItem(param.Name, param.Value, true);
								}
							}
							break;
						case "Documents":
							//How many documents ?
							int	docCnt = (int)XML.ConvertFromString(typeof(int), XML.GetAttribute(strIn, "Count", "0"));
							// With a count of 0 the previous document list is kept.
							if(docCnt > 0) {
								// allocate memory
								Documents = new List<Document>(docCnt);

								// get all documents
								for(int i = 0; i < docCnt; i++) {
									XML.MoveToNextElement(strIn);		// go to new element
									Document doc = new Document();
									doc.DocFile = this;
									doc.ReadXml(strIn);
									Documents.Add(doc);
								}
								XML.MoveToEndElement(strIn, "Documents");
							}
							XML.MoveToEndElement(strIn, "Documents");
							break;
					}
				}
				stream.Close();
				// Runs only after documents are loaded, because it writes into the frames of
				// Documents[0].
				CheckPlugInData();
				return true;
			}
			catch(Exception excep) {
				stream.Close();
				string	str	= excep.Message;
				// Reports the failure both in a message box and in the log file.
				System.Windows.Forms.MessageBox.Show("Error reading file:"+Filename+"("+str+")", "Error");
				Logfile.AddString("Error reading file:" + Filename + "(" + str + ")", "Error");
				return false;
			}
		}
		#endregion
		
		/// <summary>
		/// Funktion, um aus einer setup- / Commandmap in PlugInData ein Acquisationinfo zurück zu gewinnen.
		/// </summary>
		internal void CheckPlugInData() {
			// Deserializes PlugInData as an AcquisitionInfo. When its point count equals the first
			// document's zDim, each frame becomes a position frame holding the matching point.
			// Parsing errors or a missing document are swallowed.
			try {
				if(PlugInData != "") {
					System.Xml.Serialization.XmlSerializer xmlSerial = new System.Xml.Serialization.XmlSerializer(typeof(PeldaRa.Document.StageControl.AcquisitionInfo));
					System.IO.TextReader textreader = new System.IO.StringReader(PlugInData);
					PeldaRa.Document.StageControl.AcquisitionInfo cm = (PeldaRa.Document.StageControl.AcquisitionInfo)xmlSerial.Deserialize(textreader);
					textreader.Close();
					if(cm.PointList.Count == Documents[0].zDim) {
						for(int i = 0; i < cm.PointList.Count; i++) {
							Documents[0].Frames[i].Type = FrameType.Position;
							Documents[0].Frames[i].ValuePosition = cm.PointList[i];
						}
					}
				}
			} catch(Exception ex) {
				string s = ex.Message;
			}
        }
    }
}
