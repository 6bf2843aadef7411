using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Globalization;
using System.Linq;
using System.Xml;
using PeldaRa.Document.Serializable;
using FrameType = PeldaRa.Document.FrameType;
using PeldaRa.Library;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Windows.Media.Media3D;
using PeldaRa.Library.Math;
using PeldaRa.Library.Math.Interpolation;
using PeldaRa.Library.PlugInSystem;
using UniversalSerializerLib3;
using PeldaRa.Library.Tools;
using VistaControl.Library;
using PeldaRa.Document.Tools;
using Math = System.Math;
using File = System.IO.File;

namespace PeldaRa.Document
{
    /// <summary>
    /// defines the type of a document
    /// </summary>
    public enum DocType { NotDefined, Spectra, Image, Bitmap, ManualCalibration, PeldaraView, Report, Map };

    /// <summary>
	/// a document is a container for spectral or image data
    /// the data could be displayed in a correct context on the screen.
	/// </summary>
    [Serializable]
    public class Document
    {
        # region Members

        [JsonIgnore]
        public DocumentFile DocFile = null;


        /// <summary>
        /// the label of the y-data (counts)
        /// </summary>
        public string Label = "Intensity";
        /// <summary>
        /// the label of the x-axis
        /// </summary>
        public string xLabel = "Pixel";
        /// <summary>
        /// the label of the y-axis
        /// </summary>
        public string yLabel = "Intensity";
        /// <summary>
        /// the label of the z-axis
        /// </summary>
        public string zLabel = "Frame";

        public int selectedX = 0;
        public int selectedY = 0;
        public int selectedZ = 0;

        /// <summary>
        /// the type of the document
        /// </summary>
        public DocType Type = DocType.Spectra;
        /// <summary>
        /// the name of the used mode at data acquiation
        /// </summary>
        public string ModeName = "";
        /// <summary>
        /// the source of the data, used from StandardProcess plug-in
        /// </summary>
        public string DataSource = "nothing";
        /// <summary>
        /// flag marks that the frames are read from texts files and not from memory
        /// is necessary for very large data acquisions
        /// </summary>
        public bool FramesFromFile = false;

        /// <summary>
        /// name of the document
        /// </summary>
        public string Name = "";

        /// <summary>
        /// timestamp of the document
        /// </summary>
        public DateTime RecordTime = DateTime.Now;

        public EncodingType DataEncoding = EncodingType.Ascii;

        /// <summary>
        /// defines the color mode of the display
        /// </summary>
        public ColorMode ColorMode = ColorMode.Grayscale;

        [NonSerialized]
        public bool IsTopMost = false;

        // document display parameters
        [NonSerialized]
        public System.Windows.Media.Color? DisplayColor = null;
        [NonSerialized]
        public double? LineWidth = null;
        [NonSerialized]
        public bool DisplayDotted = false;

        public string ViewDisplayMode = "Graph";
        public bool ViewImageColorMode = false; // false = Monochrom, true = Color
        public DataType DataType = DataType.Double;

        /// <summary>
        /// the label of the document
        /// </summary>
        public string DataLabel = "Counts";

        public System.Windows.Media.Color SpectraColor = System.Windows.Media.Colors.Transparent;
        public byte SpectraAlpha = 255; // 0.. 255
        public bool SpectraLineBold = false;

        /// <summary>
        /// the optional color filter applied on the Bitmap image, is used for moving pictures only yet
        /// </summary>
        public ColorFilter ColorFilter = null;

        private System.Windows.Media.Imaging.BitmapSource LastBitmapSource = null;

        /// <summary>
        /// a list of free parameters
        /// </summary>
        public ParameterCollection ParameterCollection = new ParameterCollection();

        /// <summary>
        /// information about the document
        /// </summary>
        public Info Info = new PeldaRa.Document.Serializable.Info();
        private List<Document> childDocuments = new List<Document>();

        private byte[] userData = null;

        public object DataLock = new object();

        /// <summary>
        /// the data frames of the document
        /// </summary>
        public List<Frame> Frames = new List<Frame>();

        public ImageFormat ImageFormat = ImageFormat.Tiff;
        private List<Bitmap> images = null;
        private List<string> report = new List<string>();
        private List<string> comments = new List<string>();

        private xCalibration xCalib = new xCalibration();
        private Calibration yCalib = new Calibration();
        private Calibration zCalib = new Calibration();

        public List<Peak> Peaks = new List<Peak>();
        public List<FrameInfo> FrameInfos = new List<FrameInfo>();
        public PeldaRa.Hardware.Setup.Experiment Experiment = new PeldaRa.Hardware.Setup.Experiment();

        private List<UndoStruct> dataUndo = new List<UndoStruct>();
        private int undoCounter = 0;


        #endregion // Members

        #region Constructor & Destructor
        /// <summary>
        /// default constructor
        /// </summary>
        public Document()
        {
            xCalib.document = this;
            yCalib.document = this;

            if (Library.Global.application != null)
            {
                xCalib.Label = Library.Global.application.ApplicationSettings.Settings.DocControlView.xAxis.Label;
                yCalib.Label = Library.Global.application.ApplicationSettings.Settings.DocControlView.yAxis.Label;
            }
        }

        /// <summary>
        /// Constructor, generates a document with the given dimensions the calibration arrays are allocated with default values also
        /// the y-calibration is 0..(yNum-1), xCalibration 1..xNum
        /// </summary>
        /// <param name="xNum">the number of element in x direction</param>
        /// <param name="yNum">the number of element in y direction</param>
        public Document(int xNum, int yNum)
        {
            xCalib.document = this;
            yCalib.document = this;

            xCalib.Label = Library.Global.application.ApplicationSettings.Settings.DocControlView.xAxis.Label;
            yCalib.Label = Library.Global.application.ApplicationSettings.Settings.DocControlView.yAxis.Label;

            GenerateFrames(xNum, yNum, 1);
        }

        /// <summary>
        /// generates a two dimensional document with the given dimensions the calibration arrays are allocated with default values also
        /// the y-calibration is 0..(yNum-1), xCalibration 1..xNum
        /// </summary>
        /// <param name="xNum">the number of element in x direction</param>
        /// <param name="yNum">the number of element in y direction</param>
        /// <param name="zNum">the number of element in z direction</param>
        public Document(int xNum, int yNum, int zNum)
        {
            xCalib.document = this;
            yCalib.document = this;

            if (Library.Global.application != null)
            {
                xCalib.Label = Library.Global.application.ApplicationSettings.Settings.DocControlView.xAxis.Label;
                yCalib.Label = Library.Global.application.ApplicationSettings.Settings.DocControlView.yAxis.Label;
            }

            GenerateFrames(xNum, yNum, zNum);
        }

        /// <summary>
        /// allocate a new document with the prodived frame data. The calibration arays were
        /// generated with default values.
        /// </summary>
        /// <param name="data"></param>
        public Document(Frame data)
        {
            if (data == null) return;

            xCalib.document = this;
            yCalib.document = this;

            if (Library.Global.application != null)
            {
                xCalib.Label = Library.Global.application.ApplicationSettings.Settings.DocControlView.xAxis.Label;
                yCalib.Label = Library.Global.application.ApplicationSettings.Settings.DocControlView.yAxis.Label;
            }

            int xDimension = data.xDim;
            int yDimension = data.yDim;
            int zDimension = 1;

            GenerateFrames(xDimension, yDimension, zDimension);

            // copy the values to to the allocated data frame
            for (int yPos = 0; yPos < yDimension; yPos++)
            {
                for (int xPos = 0; xPos < xDimension; xPos++)
                {
                    Frames[0].SetValueAt(xPos, yPos, data.GetValueAt(xPos, yPos));
                }
            }
        }

        /// <summary>
        /// allocate a new document with the prodived frame data. The calibration arays were
        /// generated with default values.   
        /// </summary>
        /// <param name="data"></param>
        public Document(List<Frame> data)
        {
            xCalib.document = this;
            yCalib.document = this;

            if (Library.Global.application != null)
            {
                xCalib.Label = Library.Global.application.ApplicationSettings.Settings.DocControlView.xAxis.Label;
                yCalib.Label = Library.Global.application.ApplicationSettings.Settings.DocControlView.yAxis.Label;
            }

            if (data == null) return;

            int xDimension = data[0].xDim;
            int yDimension = data[0].yDim;
            int zDimension = data.Count;

            GenerateFrames(xDimension, yDimension, zDimension);

            for (int zPos = 0; zPos < zDimension; zPos++)
            {
                // copy the values to to the allocated data frame
                for (int yPos = 0; yPos < yDimension; yPos++)
                {
                    for (int xPos = 0; xPos < xDimension; xPos++)
                    {
                        Frames[zPos].SetValueAt(xPos, yPos, data[zPos].GetValueAt(xPos, yPos));
                    }
                }
            }
        }

        /// <summary>
        /// allocate a new document with the prodived array data. The calibration arays were
        /// generated with default values.   
        /// </summary>
        /// <param name="data"></param>
        public Document(double[,,] data)
        {
            xCalib.document = this;
            yCalib.document = this;

            if (Library.Global.application != null)
            {
                xCalib.Label = Library.Global.application.ApplicationSettings.Settings.DocControlView.xAxis.Label;
                yCalib.Label = Library.Global.application.ApplicationSettings.Settings.DocControlView.yAxis.Label;
            }

            int xDimension = data.GetLength(0);
            int yDimension = data.GetLength(1);
            int zDimension = data.GetLength(2);

            GenerateFrames(xDimension, yDimension, zDimension);

            for (int zPos = 0; zPos < zDimension; zPos++)
            {
                // copy the values to to the allocated data frame
                for (int yPos = 0; yPos < yDimension; yPos++)
                {
                    for (int xPos = 0; xPos < xDimension; xPos++)
                    {
                        Frames[zPos].SetValueAt(xPos, yPos, data[xPos, yPos, zPos]);
                    }
                }
            }
        }
        #endregion

        public List<Document> ChildDocuments
        {
            get { return childDocuments; }
            set { childDocuments = value; }
        }

        public Document AddDocument()
        {
            if (childDocuments == null) childDocuments = new List<Document>();
            Document doc = new Document();
            doc.DocFile = this.DocFile;
            childDocuments.Add(doc);
            return doc;
        }

        public Document AddDocument(Document doc)
        {
            if (childDocuments == null) childDocuments = new List<Document>();
            doc.DocFile = this.DocFile;
            childDocuments.Add(doc);
            return doc;
        }

        public void AddDocuments(Document[] documents)
        {
            if (childDocuments == null) childDocuments = new List<Document>();
            foreach (Document doc in documents)
            {
                doc.DocFile = this.DocFile;
                childDocuments.Add(doc);
            }
        }

        /// <summary>
        /// converts the document to string object. the string in the format 
        /// "[Document name];[xDim];[yDim];[zDim]"
        /// </summary>
        /// <returns>the string representation</returns>
        public override string ToString()
        {
            try
            {
                if (!string.IsNullOrEmpty(this.Label))
                    return String.Format("{0};{1};{2};{3})", this.Label, xDim, yDim, zDim);
                else
                    return String.Format("{0};{1};{2})", xDim, yDim, zDim);
            }
            catch (Exception) { }
            return base.ToString();
        }

        #region Properties
        /// <summary>
        /// Get or set the user data of the document as byte[]. 
        /// </summary>
        public byte[] UserData
        {
            get { return userData; }
            set { userData = value; }
        }

        /// <summary>
        /// converts the given text and set the user data
        /// </summary>
        /// <param name="text"></param>
        public void SetUserData(string text)
        {
            // convert the text to a byte array

            MemoryStream mem = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(mem);
            bw.Write(text);
            bw.Close();
            userData = mem.ToArray();  // get the byte array
        }

        /// <summary>
        /// get the userdate of the document and convert in a text
        /// </summary>
        /// <param name="text"></param>
        public void GetUserData(out string text)
        {
            MemoryStream mem = new MemoryStream(userData);
            BinaryReader br = new BinaryReader(mem);
            text = br.ReadString();
            br.Close();
        }

        public bool HasData
        {
            get
            {
                if (Frames == null || Frames.Count == 0)
                    return false;
                else if (xDim == 0 || yDim == 0 || zDim == 0)
                    return false;
                return true;
            }
        }
        /// <summary>
        /// Set/Get value of 2d-spectra (image) or 1d-spectra
        /// </summary>
        /// <param name="xPos"></param>
        /// <param name="yPos"></param>
        /// <returns></returns>
        public double GetDataValue(int xPos, int yPos = 0, int zPos = 0)
        {
            if (Frames.Count == 0 || zPos >= zDim) return double.NaN;
            double val = double.NaN;
            val = Frames[zPos].GetValueAt(xPos, yPos);
            return val;
        }

        public void SetDataValue(double val, int xPos, int yPos = 0, int zPos = 0)
        {
            Frames[zPos].SetValueAt(xPos, yPos, val);
        }

        public Frame GetFrame(int frameNumber)
        {
            if (FramesFromFile)
                return ReadFrameFromFile(frameNumber);
            else
            {
                if (frameNumber < zDim)
                    return Frames[frameNumber];
            }
            return null;
        }

        public Frame ReadFrameFromFile(int frameNumber)
        {
            if (DocFile == null || string.IsNullOrEmpty(DocFile.Filename)) return null;
            string filename = DocFile.Filename;
            if (!filename.EndsWith(@".tvf")) return null;
            filename = filename.Replace(@".tvf", @"_" + frameNumber.ToString("#0000") + @".bin");
            return Frame.FromBinaryFile(filename);
        }

        public void SetFrame(Frame frame, int frameNumber)
        {
            if (FramesFromFile)
                WriteFrameToFile(frame, frameNumber);
            else
            {
                if (frameNumber < zDim) Frames[frameNumber] = frame;                
            }
        }

        public void WriteFrameToFile(Frame frame, int frameNumber)
        {
            if (DocFile == null || string.IsNullOrEmpty(DocFile.Filename)) return;
            string filename = DocFile.Filename;
            if (!filename.EndsWith(@".tvf")) return;
            filename = filename.Replace(@".tvf", @"_" + frameNumber.ToString("#0000") + @".bin");
            frame.WriteBinaryFile(filename);
        }

        /// <summary>
        /// the bitmap data belonging to the document
        /// </summary>
        public List<Bitmap> Images
        {
            get { return images; }
            set { images = value; }
        }

        /// <summary>
        /// the data of a report document, the lines of the report
        /// </summary>
        public List<string> Report
        {
            get { return report; }
            set { report = value; }
        }

        /// <summary>
        /// general comments for the document
        /// </summary>
        public List<string> Comments
        {
            get { return comments; }
            set { comments = value; }
        }

        // returns the x dimension of the data
        public int xDim
        {
            get
            {
                try
                {
                    return Frames[0].xDim;
                }
                catch { }
                return 0;
            }
        }

        /// <summary>
        /// returns the x-calibration for the data, the calibration allows to address the x-dimension in different units
        /// </summary>
        public xCalibration xCalibration
        {
            get { return xCalib; }
            set { xCalib = value; }
        }

        // returns the y dimension of the data
        public int yDim
        {
            get
            {
                try
                {
                    return Frames[0].yDim;
                }
                catch { }
                return 0;
            }
        }

        /// <summary>
        /// returns the y-calibration for the data, the calibration allows to address the y-dimension in different units for image data
        /// </summary>
        public Calibration yCalibration
        {
            get { return yCalib; }
            set { yCalib = value; }
        }

        /// <summary>
        /// returns the z dimension of the data, that is the number of frames in the document
        /// </summary>
        public int zDim
        {
            get
            {
                return Frames.Count;
            }
        }
        /// <summary>
        /// returns the z-calibration for the data, the calibration allows to address the z-dimension in different units for image data
        /// </summary>
        public Calibration zCalibration
        {
            get { return zCalib; }
            set { zCalib = value; }
        }

        /// <summary>
        /// checks if the document looks like it belongs to a position yes or no
        /// </summary>
        public bool IsPositionDocument
        {
            get
            {
                if (zDim > 1)
                {
                    // all frames must have position values
                    foreach (Frame frame in Frames)
                    {
                        if (frame.ValuePosition == null) 
                            return false;
                    }
                }
                else
                {
                    // the frames in y direction (y>1) doesn't belong to position calibration
                    if (yDim == 1) return false;  // only spectra

                    // the x- and y-calibration must have some units like µm or mm and manual calibration mode
                    if (xCalib.Unit == Library.Math.Unit.Manual && xCalib.DisplayUnit == Library.Math.Unit.Manual)
                        if (xCalib.Label.ToLower().Contains("mm") || xCalib.Label.ToLower().Contains("µm"))
                            if (yCalib.Unit == Library.Math.Unit.Manual && yCalib.DisplayUnit == Library.Math.Unit.Manual)
                                if (yCalib.Label.ToLower().Contains("mm") || yCalib.Label.ToLower().Contains("µm"))
                                    return true;
                    return false;

                }
                return true;
            }
        }

        /// <summary>
        /// checks if all frames of the document have valid position values inside the frames
        /// </summary>
        public bool HasPositionValues
        {
            get
            {
                foreach (Frame frame in Frames)
                {
                    if (frame.ValuePosition == null)
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// checks if all frames of the document have valid angle values inside the frames
        /// </summary>
        public bool HasAngleValues
        {
            get
            {
                foreach (Frame frame in Frames)
                {
                    if (frame.ValueAngle == null)
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// checks if all frames of the document have valid temperature values inside the frames
        /// </summary>
        public bool HasTemperatureValues
        {
            get
            {
                foreach (Frame frame in Frames)
                {
                    if (frame.ValueTemperature == null)
                        return false;
                }
                return true;
            }
        }

        #endregion

        /// <summary>
        /// Generates frames with the given dimensions in the document. if there are frames existing befor, they were removed
        /// </summary>
        /// <param name="xNum">the size of the x dimension</param>
        /// <param name="yNum">the size of the y dimension</param>
        /// <param name="zNum">the size of the z dimension, that is the number of frames in the document</param>
        public void GenerateFrames(int xNum, int yNum, int zNum)
        {
            xCalib.document = this;
            yCalib.document = this;

            Frames.Clear();
            for (int i = 0; i < zNum; i++)
                Frames.Add(new Frame(xNum, yNum));
        }

        /// <summary>
        /// Generates frames with the given dimensions and returns it in a list. if there are frames existing befor, they were not removed
        /// </summary>
        /// <param name="xNum">the size of the x-dimension</param>
        /// <param name="yNum">the size of the y-dimension</param>
        /// <param name="zNum">the size of the z-dimension, that is the number of frames in the document</param>
        /// <returns>the list with the generated frames</returns>
        public List<Frame> GenerateFramesAsList(int xNum, int yNum, int zNum)
        {
            List<Frame>  frames = new List<Frame>();
           
            for (int nPos = 0; nPos < zNum; nPos++)
                frames.Add(new Frame(xNum, yNum));

            return frames;
        }

        public void GenerateFramesFromSingleFrame(Frame frame)
        {
            xCalib.document = this;
            yCalib.document = this;

            Frames.Clear();
            Frames.Add(frame);
        }

        /// <summary>
        /// generates a new frame in xz direction from a document. This method is for y-profiles as example
        /// </summary>
        /// <returns>the result frame</returns>
        public Frame GenerateFrameXZ()
        {
            if (yDim != 1) return null;

            Frame newFrame = new Frame(xDim, zDim);
            int nFrame = 0;
            foreach (Frame frame in Frames)
            {
                for (int xPos = 0; xPos < xDim; xPos++)
                {
                    newFrame.SetValueAt(xPos, nFrame, frame.GetValueAt(xPos, 0));
                }
                nFrame++;
            }
            return newFrame;
        }

        /// <summary>
        /// Check that all document frames have the same positions, all positions, temperatures or wavelength values 
        /// </summary>
        /// <param name="type">the type of check, Position- Angle- Temperature- Wavelength-Value</param>
        /// <returns>true or false</returns>
        public bool CheckDocumentType(FrameType  type)
        {
            bool result = true;

            foreach (Frame frame in Frames)
            {
                switch (type)
                {
                    case FrameType.Angle:
                        if (frame.Type != FrameType.Angle) return false;
                        break;
                    case FrameType.Number:
                        if (frame.Type != FrameType.Number) return false;
                        break;
                    case FrameType.Position:
                        if (frame.Type != FrameType.Position) return false;
                        break;
                    case FrameType.Temperature:
                        if (frame.Type != FrameType.Temperature) return false;
                        break;
                    case FrameType.Wavelength:
                        if (frame.Type != FrameType.Wavelength || (frame.ValueWavelength == null)) return false;
                        break;
                }
            }

            return result;
        }

        public Document GenerateDocumentXZ()
        {
            Frame newFrame = GenerateFrameXZ();
            if (newFrame == null) return null;

            Document newDoc = new Document(newFrame);
            newDoc.xCalibration = xCalibration.Clone();

            newDoc.yCalib.Unit = Library.Math.Unit.Manual;
            newDoc.yCalib.Label = "Frame Nr.";

            newDoc.yCalib.ValueArray = new double[zDim];
            for (int idx = 0; idx < zDim; idx++) newDoc.yCalib.ValueArray[idx] = idx;

            if (CheckDocumentType(FrameType.Position))
            {
                Analysis analyse = new  Analysis(this, true);
                Library.PlugInSystem.MotorizedStage.AcquisitionMode mode = analyse.GetPositionMode();

                List<double> posArrayX = new List<double>();
                List<double> posArrayY = new List<double>();
                List<double> posArrayZ = new List<double>();

                for (int idx = 0; idx < zDim; idx++)
                {
                    switch (mode)
                    {
                        case  Library.PlugInSystem.MotorizedStage.AcquisitionMode.LineScanX:
                            newDoc.yCalib.ValueArray[idx] = Frames[idx].ValuePosition.Value.X;
                            break;
                        case Library.PlugInSystem.MotorizedStage.AcquisitionMode.LineScanY:
                            newDoc.yCalib.ValueArray[idx] = Frames[idx].ValuePosition.Value.Y;
                            break;
                        case Library.PlugInSystem.MotorizedStage.AcquisitionMode.LineScanZ:
                            newDoc.yCalib.ValueArray[idx] = Frames[idx].ValuePosition.Value.Z;
                            break;

                        default :  // must be a plane scan, set the z-value
                            break;
                    }
                }
                newDoc.yCalib.Label = "z-Position (µm)";
            }
            else if (CheckDocumentType(FrameType.Wavelength))
            {
                newDoc.zCalib.ValueArray = new double[zDim];
                for (int idx = 0; idx < zDim; idx++) newDoc.zCalib.ValueArray[idx] = (double)Frames[idx].ValueWavelength;
                newDoc.zCalib.Type = CalibType.ValueArray;
                newDoc.zCalib.Label = this.zCalib.Label;
            }
            else if (CheckDocumentType(FrameType.Angle))
            {
                newDoc.zCalib.ValueArray = new double[zDim];
                for (int idx = 0; idx < zDim; idx++) newDoc.zCalib.ValueArray[idx] = (double)Frames[idx].ValueAngle;
                newDoc.zCalib.Type = CalibType.ValueArray;
                newDoc.zCalib.Label = this.zCalib.Label;
            }
            else if (CheckDocumentType(FrameType.Temperature))
            {
                newDoc.zCalib.ValueArray = new double[zDim];
                for (int idx = 0; idx < zDim; idx++) newDoc.zCalib.ValueArray[idx] = (double)Frames[idx].ValueTemperature;
                newDoc.zCalib.Type = CalibType.ValueArray;
                newDoc.zCalib.Label = this.zCalib.Label;
            }
            else
            {
                newDoc.zCalib.ValueArray = new double[zDim];
                for (int idx = 0; idx < zDim; idx++) newDoc.zCalib.ValueArray[idx] = idx + 1;
                newDoc.zCalib.Type = CalibType.ValueArray;
                newDoc.zCalib.Label = "Frame #";
            }

            return newDoc;
        }

        public Frame FirstFrame
        {
            get
            {
                if (Frames == null || Frames.Count == 0) return null;
                return Frames[0];
            }
        }

        public Frame LastFrame
        {
            get
            {
                if (Frames == null || Frames.Count == 0) return null;
                return Frames.Last();
            }
        }

        /// <summary>
        /// return the parent document object of the document of the calling instance
        /// </summary>
        /// <returns></returns>
        public object GetParent()
        {
            Document doc = this;
            DocumentFile docFile = doc.DocFile;

            if (docFile == null) return null;

            foreach (Document d in docFile.Documents)
            {
                if (d == doc) return docFile;

                Document doc2 = d.SearchDocument(d, doc);
                if (doc2 != null) return doc2;
            }
            return null;
        }

        private Document SearchDocument(Document inDoc, Document searchDoc)
        {
            foreach (Document childDoc in this.childDocuments)  
            {
                if (childDoc == searchDoc) return inDoc;

                Document doc2 = childDoc.SearchDocument(childDoc, searchDoc);
                if (doc2 != null) return doc2;
            }
            return null;
        }


        /// <summary>
        /// Returns a cloned and allocated double array containing the specified frame
        /// </summary>
        /// <param name="yPos">the index of the y-position frame</param>
        /// <param name="zPos">the index of the z-position in a multidimension document, zero for others</param>
        /// <returns>the frame data as double array, null if the z-position is out of range</returns>
        public double[] CopyFrame(int yPos, int zPos)
        {
            if (zPos >= Frames.Count) return null;
            double[] frame = new double[xDim];

            for (int idx = 0; idx < xDim; idx++)
                frame[idx] = Frames[zPos].GetValueAt(idx, yPos);

            return frame;
        }

        /// <summary>
        /// Clones a independent object of the document with all frames an all child-documents
        /// </summary>
        /// <returns>the hard cloned document</returns>
        public Document Clone()
        {
            lock (DataLock)
            {
                try
                {
                    StringBuilder sb = new StringBuilder();
                    MemoryStream mem = new MemoryStream();
                    BinaryWriter bw = new BinaryWriter(mem);
                    bw.Write(@"tvb ".ToCharArray());
                    bw.Write((UInt16)5);

                    WriteBinaryFile(bw, this);

                    mem.Position = 0;
                    Document doc = FromBinaryFile(mem);
                    mem.Close();
                    doc.Name = Name;
                    return doc;
                }
                catch { return null; }
            }
        }

        /// <summary>
        /// Sets all data frames in the document to zero or null
        /// </summary>
        public void Clear()
        {
            foreach (Frame frame in Frames)
                frame.Clear();
        }

        /// <summary>
        /// Resize the document by creating new document with new dimensions and overtake the data 
        /// values of the intersection of both documents. The old document object will killed
        /// and references migrated to the new document.
        /// </summary>
        /// <param name="new_xDim">the new dimension of the document transaction in the x-dimension</param>
        /// <param name="new_yDim">the new dimension of the document transaction in the y-dimension</param>
        /// <param name="new_zDim">the new dimension of the document transaction in the z-dimension
        /// or zero for ignore the z-Dimension</param>
        public void Resize(int new_xDim, int new_yDim, int new_zDim)
        {
            if (new_xDim == xDim && new_yDim == yDim && new_zDim == zDim) return;

            List<Frame> newFrames = GenerateFramesAsList(new_xDim, new_yDim, new_zDim);

            lock (DataLock)
            {
                int xIterations = xDim;
                int yIterations = yDim;
                int zIterations = zDim;
                if (new_xDim < xDim) xIterations = new_xDim;
                if (new_yDim < yDim) yIterations = new_yDim;
                if (new_zDim < zDim) zIterations = new_zDim;

                for (int z = 0; z < zIterations; z++)
                {
                    for (int y = 0; y < yIterations; y++)
                    {
                        for (int x = 0; x < xIterations; x++)
                            newFrames[z].SetValueAt(x, y, Frames[z].GetValueAt(x, y));
                    }
                }
            }

            this.Frames = newFrames;
        }

        public void GetMinMax(out double minValue, out double maxValue)
        {
            double minVal = double.MaxValue;
            double maxVal = double.MinValue;

            for (int z = 0; z < zDim; z++)
            {
                for (int y = 0; y < yDim; y++)
                {
                    for (int x = 0; x < xDim; x++)
                    {
                        double val = Frames[z].GetValueAt(x, y);
                        if (val < minVal) minVal = val;
                        if (val > maxVal) maxVal = val;
                    }
                }
            }

            if (xDim == 0 & yDim == 0 & zDim == 0)
            {
                minVal = 0;
                maxVal = 0;
            }

            minValue = minVal;
            maxValue = maxVal;
        }

        public void GetMinMax(int zPos, out double minValue, out double maxValue)
        {
            double minVal = double.MaxValue;
            double maxVal = double.MinValue;

            for (int x = 0; x < xDim; x++)
            {
                for (int y = 0; y < yDim; y++)
                {
                    double val = Frames[zPos].GetValueAt(x, y);
                    if (val < minVal) minVal = val;
                    if (val > maxVal) maxVal = val;
                }

            }

            if (xDim == 0 & yDim == 0 & zDim == 0)
            {
                minVal = 0;
                maxVal = 0;
            }

            minValue = minVal;
            maxValue = maxVal;
        }

        public void GetMinMax(int yPos, int zPos, out double minValue, out double maxValue)
        {
            double minVal = double.MaxValue;
            double maxVal = double.MinValue;

            for (int x = 0; x < xDim; x++)
            {
                double val = Frames[zPos].GetValueAt(x, yPos);
                if (val < minVal) minVal = val;
                if (val > maxVal) maxVal = val;
            }

            if (xDim == 0 & yDim == 0 & zDim == 0)
            {
                minVal = 0;
                maxVal = 0;
            }

            minValue = minVal;
            maxValue = maxVal;
        }
        /// <summary>
        /// Returns the min-max values of all frames in the document
        /// </summary>
        /// <returns>the min-max value</returns>
        public MinMax GetMinMax()
        {
            if (xDim == 0 & yDim == 0 & zDim == 0) return new MinMax(0, 0);
            double minVal = double.MaxValue;
            double maxVal = double.MinValue;

            // each frame
            for (int z = 0; z < zDim; z++)
            {
                // each line in the frame
                for (int y = 0; y < yDim; y++)
                {
                    MinMax minmax = GetMinMax(y, z);
                    if (minmax.MinValue < minVal) minVal = minmax.MinValue;
                    if (minmax.MaxValue > maxVal) maxVal = minmax.MaxValue;
                }
            }

            return new MinMax(minVal, maxVal);
        }

        /// <summary>
        /// Returns the min-max values of one frame in the document
        /// </summary>
        /// <returns>the min-max value</returns>
        public MinMax GetMinMax(int zPos)
        {
            if (xDim == 0 & yDim == 0 & zDim == 0) return new MinMax(0, 0);
            double minVal = double.MaxValue;
            double maxVal = double.MinValue;

            // each line in the frame
            for (int y = 0; y < yDim; y++)
            {
                MinMax minmax = GetMinMax(y, zPos);
                if (minmax.MinValue < minVal) minVal = minmax.MinValue;
                if (minmax.MaxValue > maxVal) maxVal = minmax.MaxValue;
            }

            return new MinMax(minVal, maxVal);
        }

        /// <summary>
        /// Returns the min-max values of the line in a frame in the document
        /// </summary>
        /// <param name="yPos"></param>
        /// <param name="zPos"></param>
        /// <returns>the min-max value</returns>
        public MinMax GetMinMax(int yPos, int zPos)
        {
            double minVal = double.MaxValue;
            double maxVal = double.MinValue;

            if (xDim == 0 & yDim == 0 & zDim == 0) return new MinMax(0, 0);
            if (zPos < 0) return new MinMax(0, 0);
            if (zPos >= zDim) zPos = zDim - 1;
            if (yDim == 1) yPos = 0;
            if (zDim == 1) zPos = 0;

            for (int x = 0; x < xDim; x++)
            {
                {
                    double val = Frames[zPos].GetValueAt(x, yPos);
                    {
                        if (val < minVal) minVal = val;
                        if (val > maxVal) maxVal = val;
                    }
                }
            }

            return new MinMax(minVal, maxVal);
        }

        /// <summary>
        /// Returns the min-max values of a part of line in a frame in the document
        /// </summary>
        /// <param name="yPos">the index of the y-position</param>
        /// <param name="zPos">the index of the z-position</param>
        /// <param name="start">the starting index in the x-position</param>
        /// <param name="end">the end-index in the x-position</param>
        /// <returns>the min-max value</returns>
        public MinMax GetMinMax(int yPos, int zPos, int start, int end)
        {
            double minVal = double.MaxValue;
            double maxVal = double.MinValue;

            if (xDim == 0 & yDim == 0 & zDim == 0) return new MinMax(0, 0);

            for (int x = start; x < end; x++)
            {
                {
                    double val = Frames[zPos].GetValueAt(x, yPos);
                    {
                        if (val < minVal) minVal = val;
                        if (val > maxVal) maxVal = val;
                    }
                }
            }

            return new MinMax(minVal, maxVal);
        }

        public static Document MergeDocuments(List<Document> docs)
        {
            double minimumDistance = double.MaxValue;
            double min = double.MaxValue;
            double max = double.MinValue;

            foreach (Document doc in docs)
            {
                double[] array = doc.GetCalibrationArray(false, true);
                if (array != null)
                {
                    minimumDistance = System.Math.Min(minimumDistance, GetMinimumDistance(array));
                    min = System.Math.Min(min, array[0]);
                    max = System.Math.Max(max, array[array.Length - 1]);
                }
            }

            int max_xDim = (int)(((max - min) / minimumDistance));
            Document result = new Document(max_xDim, 1);

            result.xCalibration = new xCalibration(result, CalibType.Linear, Unit.Nanometer);
            result.xCalibration.InterpolationPointArray.Clear();
            result.xCalibration.InterpolationPointArray.Add(new System.Windows.Point(1, min));
            result.xCalibration.InterpolationPointArray.Add(new System.Windows.Point(max_xDim, max));
            result.xCalibration.LaserWave = docs[0].xCalibration.LaserWave;
            result.xCalibration.DisplayUnit = docs[0].xCalibration.DisplayUnit;
            result.xCalibration.ValueArray = result.xCalibration.GetLinearArray(true);
            result.xCalibration.Type = CalibType.ValueArray;

            Frame frame = result.Frames[0];
            for (int idx = 0; idx < frame.Data.Length; idx++)
                frame.Data[idx] = double.NaN;

            double[] data = result.GetCalibrationArray(false, true);
            foreach (Document doc in docs)
            {
                double[] xData = doc.GetCalibrationArray(false, true);
                if (xData != null)
                {
                    PeldaRa.Library.Math.Interpolation.Linear linear = new PeldaRa.Library.Math.Interpolation.Linear();
                    linear.Initialize(xData, doc.Frames[0].GetLine(0));

                    for (int idx = 0; idx < data.Length; idx++)
                    {
                        double value = frame.GetValueAt(idx, 0);
                        double inter = linear.GetValue(data[idx], true);

                        if (!double.IsNaN(value) && !double.IsNaN(inter))
                        {
                            double mean = (value + inter) / 2.0;
                            result.SetDataValue(mean, idx);
                        }
                        else if (!double.IsNaN(value) && double.IsNaN(inter))
                        {
                            result.SetDataValue(value, idx);
                        }
                        else if (double.IsNaN(value) && !double.IsNaN(inter))
                        {
                            result.SetDataValue(inter, idx);
                        }
                    }
                }
            }

            return result;
        }

        public static Document MergeDocumentsCompleteFrames(List<Document> docs)
        {
            double minimumDistance = double.MaxValue;
            double min = double.MaxValue;
            double max = double.MinValue;

            foreach (Document doc in docs)
            {
                double[] array = doc.GetCalibrationArray(false, true);
                if (array != null)
                {
                    minimumDistance = System.Math.Min(minimumDistance, GetMinimumDistance(array));
                    min = System.Math.Min(min, array[0]);
                    max = System.Math.Max(max, array[array.Length - 1]);
                }
            }

            int max_xDim = (int)(((max - min) / minimumDistance));
            Document result = new Document(max_xDim, 1, docs.Max(d => d.zDim));

            result.xCalibration = new xCalibration(result, CalibType.Linear, Unit.Nanometer);
            result.xCalibration.InterpolationPointArray.Clear();
            result.xCalibration.InterpolationPointArray.Add(new System.Windows.Point(1, min));
            result.xCalibration.InterpolationPointArray.Add(new System.Windows.Point(max_xDim, max));
            result.xCalibration.LaserWave = docs[0].xCalibration.LaserWave;
            result.xCalibration.DisplayUnit = docs[0].xCalibration.DisplayUnit;
            result.xCalibration.ValueArray = result.xCalibration.GetLinearArray(true);
            result.xCalibration.Type = CalibType.ValueArray;

            foreach (Frame frame in result.Frames)
            {
                for (int idx = 0; idx < frame.Data.Length; idx++)
                    frame.Data[idx] = double.NaN;
            }

            double[] data = result.GetCalibrationArray(false, true);
            foreach (Document doc in docs)
            {
                double[] xData = doc.GetCalibrationArray(false, true);
                if (xData != null)
                {
                    PeldaRa.Library.Math.Interpolation.Linear linear = new PeldaRa.Library.Math.Interpolation.Linear();
                    for (int z = 0; z < doc.Frames.Count; z++)
                    {
                        Frame frame = result.Frames[z];

                        linear.Initialize(xData, doc.Frames[z].GetLine(0));

                        for (int idx = 0; idx < data.Length; idx++)
                        {
                            double value = frame.GetValueAt(idx, 0);
                            double inter = linear.GetValue(data[idx], true);

                            if (!double.IsNaN(value) && !double.IsNaN(inter))
                            {
                                double mean = (value + inter) / 2.0;
                                result.SetDataValue(mean, idx, 0, z);
                            }
                            else if (!double.IsNaN(value) && double.IsNaN(inter))
                            {
                                result.SetDataValue(value, idx, 0, z);
                            }
                            else if (double.IsNaN(value) && !double.IsNaN(inter))
                            {
                                result.SetDataValue(inter, idx, 0, z);
                            }
                        }
                    }
                }
            }

            return result;
        }

        public static double GetMinimumDistance(double[] array)
        {
            double result = double.MaxValue;

            for (int idx = 0; idx < array.Length - 1; idx++)
            {
                double diff = Math.Abs(array[idx] - array[idx + 1]);
                result = System.Math.Min(diff, result);
            }

            return result;
        }

        public bool TryToRepair()
        {
            double[] array = xCalibration.ValueArray;

            foreach (Frame frame in Frames)
            {
                Linear lin = new Linear();
                lin.Initialize(this);  // of this doc

                double[] frameData = new double[xDim];

                for (int idx = 0; idx < xDim; idx++)
                {
                    double data = lin.GetValue(array[idx], false);
                    if (double.IsNaN(data)) return false;
                    frameData[idx] = data;
                }

                frame.Data = frameData;
            }

            return true;
        }

        /// <summary>
        /// Writes an XML formated string in the given XmlTextWriter interface
        /// </summary>
        /// <param name="xmlOut"></param>
        /// <returns></returns>
        public bool WriteXml(XmlTextWriter xmlOut)
        {
            try
            {
                xmlOut.WriteStartElement("Document");
                xmlOut.WriteAttributeString("Version", "2");  // Compression
                xmlOut.WriteAttributeString("Label", Label);
                xmlOut.WriteAttributeString("DataLabel", DataLabel);
                xmlOut.WriteAttributeString("DocType", Library.Tools.XML.ConvertToString(Type));
                xmlOut.WriteAttributeString("RecordTime", RecordTime.ToString("G" /* Format Specifier */, DateTimeFormatInfo.InvariantInfo /* Culture-Info */) + "." + RecordTime.Millisecond.ToString());
                xmlOut.WriteAttributeString("ModeName", ModeName);

                xmlOut.WriteAttributeString("DataSource", DataSource);
                xmlOut.WriteAttributeString("Encoding", Library.Tools.XML.ConvertToString(DataEncoding));
                xmlOut.WriteAttributeString("ColorMode", Library.Tools.XML.ConvertToString(this.ColorMode));
                xmlOut.WriteAttributeString("ViewDisplayMode", ViewDisplayMode);
                xmlOut.WriteAttributeString("ViewImageColorMode", Library.Tools.XML.ConvertToString(ViewImageColorMode));

                if (Info != null)
                    xmlOut.WriteAttributeString("InfoSerialized", Info.ToString());

                xmlOut.WriteStartElement("Comments");
                if (comments == null)
                    xmlOut.WriteAttributeString("Count", "0");
                else
                {
                    xmlOut.WriteAttributeString("Count", comments.Count.ToString());
                    foreach (string line in comments)
                    {
                        xmlOut.WriteStartElement("Line");
                        xmlOut.WriteString(line);
                        xmlOut.WriteEndElement();
                    }
                }
                xmlOut.WriteEndElement();

                xmlOut.WriteStartElement("Peaks");
                xmlOut.WriteAttributeString("Count", Peaks.Count.ToString());
                foreach (Peak peak in Peaks)
                {
                    peak.WriteXml(xmlOut);
                }
                xmlOut.WriteEndElement();

                // write experimental information of the document
                Experiment.WriteXml(xmlOut);

                #region Parameter collection
                if ((ParameterCollection != null) && (ParameterCollection.Parameters.Count > 0) )
                {
                    xmlOut.WriteStartElement("ParameterCollection");
                    ParameterCollection.WriteXml(xmlOut);
                    xmlOut.WriteEndElement();
                }
                #endregion


                switch (Type)
                {
                    case DocType.Spectra:
                    case DocType.Image:
                        xmlOut.WriteStartElement("xDim");
                        xmlOut.WriteAttributeString("Length", xDim.ToString());
                        xCalibration.WriteXml(xmlOut, DataEncoding);
                        xmlOut.WriteEndElement();

                        xmlOut.WriteStartElement("yDim");
                        xmlOut.WriteAttributeString("Length", yDim.ToString());
                        yCalibration.WriteXml(xmlOut, DataEncoding);
                        xmlOut.WriteEndElement();

                        xmlOut.WriteStartElement("zDim");
                        xmlOut.WriteAttributeString("Length", zDim.ToString());
                        zCalibration.WriteXml(xmlOut, DataEncoding);
                        xmlOut.WriteEndElement();


                        xmlOut.WriteStartElement("Data");
                        xmlOut.WriteAttributeString("DataType", Library.Tools.XML.ConvertToString(DataType));
                        xmlOut.WriteAttributeString("Color", Library.Tools.XML.ConvertToString(SpectraColor));
  
                        // write all frame data
                        for (int z = 0; z < zDim; z++)
                        {
                            Frames[z].WriteXml(xmlOut);
                        }

                        xmlOut.WriteEndElement();
                        break;

                    case DocType.Bitmap:
                        xmlOut.WriteStartElement("xDim");
                        xmlOut.WriteAttributeString("Length", images[0].Width.ToString());
                        xCalibration.WriteXml(xmlOut, DataEncoding);
                        xmlOut.WriteEndElement();

                        xmlOut.WriteStartElement("yDim");
                        xmlOut.WriteAttributeString("Length", images[0].Height.ToString());
                        yCalibration.WriteXml(xmlOut, DataEncoding);
                        xmlOut.WriteEndElement();

                        xmlOut.WriteStartElement("zDim");
                        xmlOut.WriteAttributeString("Length", images.Count.ToString());
                        zCalibration.WriteXml(xmlOut, DataEncoding);
                        xmlOut.WriteEndElement();

                        xmlOut.WriteStartElement("Data");
                        xmlOut.WriteAttributeString("Format", Library.Tools.XML.ConvertToString(ImageFormat));

                        foreach (Bitmap image in images)
                        {
                            MemoryStream memStream = new MemoryStream();
                            image.Save(memStream, ImageFormat);
                            memStream.Position = 0;
                            byte[] streamBytes = memStream.GetBuffer();
                            xmlOut.WriteStartElement("Image");
                            xmlOut.WriteAttributeString("Size", Library.Tools.XML.ConvertToString(streamBytes.Length));
                            xmlOut.WriteBinHex(streamBytes, 0, streamBytes.Length);
                            memStream.Close();
                            xmlOut.WriteEndElement();
                        }
                        xmlOut.WriteEndElement();
                        break;

                    case DocType.Report:
                        xmlOut.WriteStartElement("Data");
                        if (Report == null)
                            xmlOut.WriteAttributeString("Count", "0");
                        else
                        {
                            xmlOut.WriteAttributeString("Count", report.Count.ToString());
                            foreach (string line in report)
                            {
                                xmlOut.WriteStartElement("Line");
                                xmlOut.WriteString(line);
                                xmlOut.WriteEndElement();
                            }
                        }
                        xmlOut.WriteEndElement();
                        break;
                }

                xmlOut.WriteStartElement("Childs");
                if (ChildDocuments == null)
                    xmlOut.WriteAttributeString("Count", "0");
                else
                {
                    xmlOut.WriteAttributeString("Count", ChildDocuments.Count.ToString());
                    foreach (Document doc in ChildDocuments)
                    {
                        doc.WriteXml(xmlOut);
                    }
                }

                xmlOut.WriteEndElement();
                xmlOut.WriteEndElement();
                return true;
            }
            catch (Exception e)
            {
                var msg = e.Message;
                Global.application.UserInterface.AddMessage(SystemIcons.Error, msg, "Save Document failed", "PeldaRa.Library.Document");
                return false;
            }
        }

        /// <summary>
        /// Reads the document from XmlTextReader buffer. The buffer position of XmlTextReader object
        /// must be on a "<Document" or similar position.
        /// </summary>
        /// <param name="xmlIn">the XmlTextReader xml - buffer - interface</param>
        public void ReadXml(XmlTextReader xmlIn)
        {
            int zCount = 0;
            int xDimValue = 0;
            int yDimValue = 0;
            int zDimValue = 0;
            bool ready = false;

            string version = Library.Tools.XML.GetAttribute(xmlIn, "Version", "1");
            Label = Library.Tools.XML.GetAttribute(xmlIn, "Label", "");
            DataLabel = Library.Tools.XML.GetAttribute(xmlIn, "DataLabel", "Counts");
            Type = (DocType)Library.Tools.XML.ConvertFromString(typeof(DocType), Library.Tools.XML.GetAttribute(xmlIn, "DocType", "Spectra"));
            string[] splitted = Library.Tools.XML.GetAttribute(xmlIn, "RecordTime", "01/01/2000 00:00:00.0").Split(new char[] { ' ', '/', ':', '.' });
            RecordTime = new DateTime(int.Parse(splitted[2]), int.Parse(splitted[0]), int.Parse(splitted[1]), int.Parse(splitted[3]), int.Parse(splitted[4]), int.Parse(splitted[5]), int.Parse(splitted[6]));

            ModeName = Library.Tools.XML.GetAttribute(xmlIn, "ModeName", "");

            DataSource = Library.Tools.XML.GetAttribute(xmlIn, "DataSource", "");
            DataEncoding = (EncodingType)Library.Tools.XML.ConvertFromString(typeof(EncodingType), Library.Tools.XML.GetAttribute(xmlIn, "Encoding", EncodingType.Ascii.ToString()));
            ColorMode = (ColorMode)Library.Tools.XML.ConvertFromString(typeof(ColorMode), Library.Tools.XML.GetAttribute(xmlIn, "ColorMode", "Grayscale"));
            ViewDisplayMode = Library.Tools.XML.GetAttribute(xmlIn, "ViewDisplayMode", "Graph");
            ViewImageColorMode = (bool)Library.Tools.XML.ConvertFromString(typeof(bool), Library.Tools.XML.GetAttribute(xmlIn, "ViewImageColorMode", "False"));

            string infoString = Library.Tools.XML.GetAttribute(xmlIn, "InfoSerialized", "");
            if (infoString != "") Info = Info.FromString(infoString);

            Library.Tools.XML.MoveToNextElement(xmlIn);

            do
            {
                switch (xmlIn.Name)
                {
                    case "xDim":
                        xDimValue = (int)Library.Tools.XML.ConvertFromString(typeof(int), Library.Tools.XML.GetAttribute(xmlIn, "Length", "0"));
                        Library.Tools.XML.MoveToNextElement(xmlIn);
                        this.xCalibration.ReadXml(xmlIn, DataEncoding);
                        break;
                    case "yDim":
                        yDimValue = (int)Library.Tools.XML.ConvertFromString(typeof(int), Library.Tools.XML.GetAttribute(xmlIn, "Length", "0"));
                        Library.Tools.XML.MoveToNextElement(xmlIn);
                        yCalibration.ReadXml(xmlIn, DataEncoding);
                        break;
                    case "zDim":
                        zDimValue = (int)Library.Tools.XML.ConvertFromString(typeof(int), Library.Tools.XML.GetAttribute(xmlIn, "Length", "0"));
                        Library.Tools.XML.MoveToNextElement(xmlIn);
                        zCalibration.ReadXml(xmlIn, DataEncoding);
                        break;
                    case "Frames":
                        break;
                    case "Data":
                        switch (Type)
                        {
                            case DocType.Spectra:
                            case DocType.Image:
                                DataType = (DataType)Library.Tools.XML.ConvertFromString(typeof(DataType), Library.Tools.XML.GetAttribute(xmlIn, "DataType", "Double"));
                                GenerateFrames(xDimValue, yDimValue, zDimValue);

                                switch (version)
                                {
                                    case "2":  // frames are already compressed
                                        for (int idx = 0; idx < zDimValue; idx++)
                                        {
                                            Library.Tools.XML.MoveToNextElement(xmlIn); // Frame
                                            Frames[idx].ReadXml(xmlIn);
                                        }
                                        break;
                                    case "1":  // the old legacy 
                                        for (zCount = 0; zCount < zDimValue; zCount++)
                                        {
                                            for (int yPos = 0; yPos < yDimValue; yPos++)
                                            {
                                                Library.Tools.XML.MoveToNextElement(xmlIn);
                                                double[] buffer = Library.Tools.XML.ReadStringArrayToFloat(xmlIn, DataEncoding, xDimValue);
                                                for (int xPos = 0; xPos < xDimValue; xPos++)
                                                {
                                                    Frames[zCount].SetValueAt(xPos, yPos, buffer[xPos]);
                                                }
                                            }
                                        }
                                        break;
                                }
                                break;
                            case DocType.Bitmap:
                                {
                                    images = new List<Bitmap>(zDimValue);
                                    for (int pos = 0; pos < zDimValue; pos++)
                                    {
                                        Library.Tools.XML.MoveToNextElement(xmlIn);
                                        int imageSize = (int)Library.Tools.XML.ConvertFromString(typeof(int), Library.Tools.XML.GetAttribute(xmlIn, "Size", "0"));
                                        byte[] streamBytes = new byte[imageSize];
                                        xmlIn.ReadBinHex(streamBytes, 0, imageSize);
                                        MemoryStream memStream = new MemoryStream(streamBytes);
                                        memStream.Position = 0;
                                        images.Add(new Bitmap(memStream));
                                    }
                                }
                                break;

                            case DocType.Report:
                                int report_count = (int)Library.Tools.XML.ConvertFromString(typeof(int), Library.Tools.XML.GetAttribute(xmlIn, "Count", "0"));
                                if (report_count > 0)
                                {
                                    report.Clear();
                                    for (int i = 0; i < report_count; i++)
                                    {
                                        Library.Tools.XML.MoveToNextElement(xmlIn);
                                        report.Add(xmlIn.ReadString());
                                    }
                                }
                                break;
                        }
                        break;

                    case "Comments":
                        int comments_count = (int)Library.Tools.XML.ConvertFromString(typeof(int), Library.Tools.XML.GetAttribute(xmlIn, "Count", "0"));
                        if (comments_count > 0)
                        {
                            comments.Clear();
                            for (int i = 0; i < comments_count; i++)
                            {
                                Library.Tools.XML.MoveToNextElement(xmlIn);
                                comments.Add(xmlIn.ReadString());
                            }
                        }
                        break;

                    case "Peaks":
                        int peaks_count = (int)Library.Tools.XML.ConvertFromString(typeof(int), Library.Tools.XML.GetAttribute(xmlIn, "Count", "0"));
                        if (peaks_count > 0)
                        {
                            Peaks.Clear();
                            for (int i = 0; i < peaks_count; i++)
                            {
                                Library.Tools.XML.MoveToNextElement(xmlIn);
                                Peak peak = new Peak();
                                peak.ReadXml(xmlIn);
                                Peaks.Add(peak);
                            }
                        }
                        break;

                    case "Experiment":
                        Experiment.ReadXml(xmlIn);
                        break;

                    case "Childs":
                        int childs_count = (int)Library.Tools.XML.ConvertFromString(typeof(int), Library.Tools.XML.GetAttribute(xmlIn, "Count", "0"));
                        if (childs_count > 0)
                        {
                            ChildDocuments = new List<Document>(childs_count);

                            for (int i = 0; i < childs_count; i++)
                            {
                                Library.Tools.XML.MoveToNextElement(xmlIn);
                                Document doc = new Document();
                                doc.DocFile = this.DocFile;  
                                doc.ReadXml(xmlIn);
                                ChildDocuments.Add(doc);
                            }
                            Library.Tools.XML.MoveToEndElement(xmlIn, "Childs");
                        }
                        ready = true;  // ready
                        break;

                    default:
                        ready = true; // treat unknown tag as end of document
                        break;
                } // end of switch
            }
            while (!ready && Library.Tools.XML.MoveToNextElement(xmlIn));

            // check document
            if (xCalibration != null && xCalibration.ValueArray == null)
                xCalibration.ValueArray = GetCalibrationArray();            
        }

        /// <summary>
        /// write the document to a given binary file
        /// </summary>
        /// <param name="filename">the filename of the binary file</param>
        /// <returns>true, if all goes well, false at an error</returns>
        public bool WriteBinaryFile(string filename)
        {
            if (string.IsNullOrEmpty(filename)) return false;
            try
            {
                FileStream outStream = new FileStream(filename, FileMode.Create);
                BinaryWriter bw = new BinaryWriter(outStream);
                bw.Write(@"tvb ".ToCharArray());
                bw.Write((UInt16)5);

                if (!WriteBinaryFile(bw, this))
                {
                    bw.Close();
                    return false;
                }

                bw.Close();
                outStream.Close();
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// writes the document to the binary file / memory stream
        /// </summary>
        /// <param name="bw">the input / output stream interface</param>
        /// <param name="doc">the document object to write</param>
        /// <param name="withChildDocuments">flag that signals to write child documents or not</param>
        /// <returns>true if all goes well, false if an error was occurred</returns>
        private bool WriteBinaryFile(BinaryWriter bw, Document doc, bool withChildDocuments = true)
        {
            try
            {
                bw.Write(xDim);
                bw.Write(yDim);
                bw.Write(zDim);
                bw.Write((UInt16)this.Type);
                bw.Write((UInt16)this.ColorMode);
                bw.Write(RecordTime.ToBinary());

                xCalib.WriteToBinaryWriter(bw);
                yCalib.WriteToBinaryWriter(bw);

                char[] info = Info.ToString().ToCharArray();
                bw.Write(info.Length);
                bw.Write(info);

                foreach (Frame frame in Frames)
                    frame.WriteToBinaryWriter(bw);

                if (withChildDocuments)
                {
                    bw.Write(doc.childDocuments.Count);
                    foreach (Document childDoc in doc.childDocuments)
                        if (!childDoc.WriteBinaryFile(bw, childDoc)) return false;
                }
                else
                    bw.Write(0);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Reads the file and creates a document from file. 
        /// </summary>
        /// <param name="stream">the input stream object interface</param>
        /// <returns>the document object or null if an error was occurred</returns>
        static public Document FromBinaryFile(System.IO.Stream stream)
        {
            try
            {
                BinaryReader br = new BinaryReader(stream);
                string tag = new string(br.ReadChars(4));
                if (tag != @"tvb ") throw new Exception("Wrong file header");

                int version = br.ReadUInt16();
                switch (version)
                {
                    case 1:   // legacy
                        {
                            int xDim = br.ReadUInt16();
                            int yDim = br.ReadUInt16();
                            int zDim = br.ReadUInt16();
                            Document doc = new Document(xDim, yDim, zDim);
                            doc.Type = (DocType)br.ReadUInt16();
                            doc.RecordTime = DateTime.FromBinary(br.ReadInt64());

                            doc.Frames = new List<Frame>();
                            for (int i = 0; i < zDim; i++)
                            {
                                doc.Frames.Add(Frame.FromBinaryReader(br));
                            }
                            doc.xCalib = new xCalibration(doc, Calibration.FromBinaryReader(doc, br));
                            doc.yCalib = new xCalibration(doc, Calibration.FromBinaryReader(doc, br));

                            int infoLength = br.ReadUInt16();
                            string strInfo = new string(br.ReadChars(infoLength));
                            doc.Info = PeldaRa.Document.Serializable.Info.FromString(strInfo);

                            return doc;
                        }
                        
                    case 2:   // legacy
                        {
                            int xDim = br.ReadInt32();
                            int yDim = br.ReadInt32();
                            int zDim = br.ReadInt32();
                            Document doc = new Document(xDim, yDim, zDim);
                            doc.Type = (DocType)br.ReadUInt16();
                            doc.RecordTime = DateTime.FromBinary(br.ReadInt64());

                            doc.Frames = new List<Frame>();
                            for (int i = 0; i < zDim; i++)
                            {
                                doc.Frames.Add(Frame.FromBinaryReader(br));
                            }
                            doc.xCalib = new xCalibration(doc, Calibration.FromBinaryReader(doc, br));
                            doc.yCalib = new xCalibration(doc, Calibration.FromBinaryReader(doc, br));

                            int infoLength = br.ReadUInt16();
                            string strInfo = new string(br.ReadChars(infoLength));
                            doc.Info = PeldaRa.Document.Serializable.Info.FromString(strInfo);

                            return doc;
                        }

                    case 3:  // legacy
                        {
                            int xDim = br.ReadInt32();
                            int yDim = br.ReadInt32();
                            int zDim = br.ReadInt32();
                            Document doc = new Document(xDim, yDim, zDim);
                            doc.Type = (DocType)br.ReadUInt16();
                            doc.RecordTime = DateTime.FromBinary(br.ReadInt64());
                            doc.xCalib = new xCalibration(doc, Calibration.FromBinaryReader(doc, br));
                            doc.yCalib = new xCalibration(doc, Calibration.FromBinaryReader(doc, br));

                            int infoLength = br.ReadInt32();
                            string strInfo = new string(br.ReadChars(infoLength));
                            doc.Info = PeldaRa.Document.Serializable.Info.FromString(strInfo);

                            doc.Frames = new List<Frame>();
                            for (int i = 0; i < zDim; i++)
                            {
                                doc.Frames.Add(Frame.FromBinaryReader(br));
                            }
                            return doc;
                        }
                    case 4:
                        return FromBinaryFileV4(br);
                    case 5:
                        return FromBinaryFileV5(br);
                }
            }
            catch (Exception e)
            {
                string msg = e.Message;
                Global.application.UserInterface.AddMessage(SystemIcons.Error, msg, "Open Binary-Document failed", "PeldaRa.Library.Document");
            }
            return null;
        }
        /// <summary>
        /// loads the document for the given filename as binary format and converts the file in the document consequently
        /// </summary>
        /// <param name="filename">the filename to use</param>
        /// <returns>the generated document after opening the file, NULL if an error was occurred</returns>
        static public Document FromBinaryFile(string filename)
        {
            if (!File.Exists(filename)) return null;
            try
            {
                FileStream inStream = new FileStream(filename, FileMode.Open, FileAccess.Read);
                BinaryReader br = new BinaryReader(inStream);

                string tag = new string(br.ReadChars(4));
                if (tag != @"tvb ") throw new Exception("Wrong file header");
                int version = br.ReadUInt16();

                switch (version)
                {
                    case 1:   
                        {
                            int xDim = br.ReadUInt16();
                            int yDim = br.ReadUInt16();
                            int zDim = br.ReadUInt16();
                            Document doc = new Document(xDim, yDim, zDim);
                            doc.Type = (DocType)br.ReadUInt16();
                            doc.RecordTime = DateTime.FromBinary(br.ReadInt64());

                            doc.Frames = new List<Frame>();
                            for (int i = 0; i < zDim; i++)
                            {
                                doc.Frames.Add(Frame.FromBinaryReader(br));
                            }
                            doc.xCalib = new xCalibration(doc, Calibration.FromBinaryReader(doc, br));
                            doc.yCalib = new xCalibration(doc, Calibration.FromBinaryReader(doc, br));

                            int infoLength = br.ReadUInt16();
                            string strInfo = new string(br.ReadChars(infoLength));
                            doc.Info = PeldaRa.Document.Serializable.Info.FromString(strInfo);

                            br.Close();
                            inStream.Close();

                            return doc;
                        }

                    case 2:  // now legacy
                        {
                            int xDim = br.ReadInt32();
                            int yDim = br.ReadInt32();
                            int zDim = br.ReadInt32();
                            Document doc = new Document(xDim, yDim, zDim);
                            doc.Type = (DocType)br.ReadUInt16();
                            doc.RecordTime = DateTime.FromBinary(br.ReadInt64());

                            doc.Frames = new List<Frame>();
                            for (int i = 0; i < zDim; i++)
                            {
                                doc.Frames.Add(Frame.FromBinaryReader(br));
                            }
                            doc.xCalib = new xCalibration(doc, Calibration.FromBinaryReader(doc, br));
                            doc.yCalib = new xCalibration(doc, Calibration.FromBinaryReader(doc, br));

                            int infoLength = br.ReadUInt16();
                            string strInfo = new string(br.ReadChars(infoLength));
                            doc.Info = PeldaRa.Document.Serializable.Info.FromString(strInfo);

                            br.Close();
                            inStream.Close();

                            return doc;
                        }
                    case 3: // now legacy
                        {
                            int xDim = br.ReadInt32();
                            int yDim = br.ReadInt32();
                            int zDim = br.ReadInt32();
                            Document doc = new Document(xDim, yDim, zDim);
                            doc.Type = (DocType)br.ReadUInt16();
                            doc.RecordTime = DateTime.FromBinary(br.ReadInt64());
                            doc.xCalib = new xCalibration(doc, Calibration.FromBinaryReader(doc, br));
                            doc.yCalib = new xCalibration(doc, Calibration.FromBinaryReader(doc, br));

                            int infoLength = br.ReadInt32();
                            string strInfo = new string(br.ReadChars(infoLength));
                            doc.Info = PeldaRa.Document.Serializable.Info.FromString(strInfo);

                            doc.Frames = new List<Frame>();
                            for (int i = 0; i < zDim; i++)
                            {
                                doc.Frames.Add(Frame.FromBinaryReader(br));
                            }

                            br.Close();
                            inStream.Close();

                            return doc;
                        }
                    case 4:
                        {
                            Document doc = FromBinaryFileV4(br);
                            br.Close();
                            inStream.Close();
                            return doc;
                        }
                    case 5:  // latest
                        {
                            Document doc = FromBinaryFileV5(br);
                            br.Close();
                            inStream.Close();
                            return doc;
                        }
                }

                br.Close();
                inStream.Close();
            }
            catch (Exception e)
            {
                string msg = e.Message;
                Global.application.UserInterface.AddMessage(SystemIcons.Error, msg, "Open Binary-Document failed", "PeldaRa.Library.Document");
            }
            return null;
        }
        /// <summary>
        /// recursive function to read the document from the specified binary file ans creating the a new document.
        /// As side effect, the function reads all child documents recursively
        /// </summary>
        /// <param name="br">the binary reader interface</param>
        /// <returns>the document object or null in case of error</returns>
        static private Document FromBinaryFileV4(BinaryReader br)
        {
            try
            {
                int xDim = br.ReadInt32();
                int yDim = br.ReadInt32();
                int zDim = br.ReadInt32();
                Document doc = new Document(xDim, yDim, zDim);
                doc.Type = (DocType)br.ReadUInt16();
                doc.RecordTime = DateTime.FromBinary(br.ReadInt64());
                doc.xCalib = new xCalibration(doc, Calibration.FromBinaryReader(doc, br));
                doc.yCalib = new xCalibration(doc, Calibration.FromBinaryReader(doc, br));

                int infoLength = br.ReadInt32();
                string strInfo = new string(br.ReadChars(infoLength));
                doc.Info = PeldaRa.Document.Serializable.Info.FromString(strInfo);

                doc.Frames = new List<Frame>();
                for (int i = 0; i < zDim; i++)
                {
                    doc.Frames.Add(Frame.FromBinaryReader(br));
                }

                int childs = br.ReadInt32();
                for (int i = 0; i < childs; i++)
                {
                    doc.childDocuments.Add(FromBinaryFileV4(br));
                }

                return doc;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// recursive function to read the document from the specified binary file ans creating the a new document.
        /// As side effect, the function reads all child documents recursively
        /// </summary>
        /// <param name="br">the binary reader interface</param>
        /// <returns>the document object or null in case of error</returns>
        static private Document FromBinaryFileV5(BinaryReader br)
        {
            try
            {
                int xDim = br.ReadInt32();
                int yDim = br.ReadInt32();
                int zDim = br.ReadInt32();
                Document doc = new Document(xDim, yDim, zDim);
                doc.Type = (DocType)br.ReadUInt16();
                doc.ColorMode = (ColorMode)br.ReadUInt16();
                doc.RecordTime = DateTime.FromBinary(br.ReadInt64());
                doc.xCalib = new xCalibration(doc, Calibration.FromBinaryReader(doc, br));
                doc.yCalib = new xCalibration(doc, Calibration.FromBinaryReader(doc, br));

                int infoLength = br.ReadInt32();
                string strInfo = new string(br.ReadChars(infoLength));
                doc.Info = PeldaRa.Document.Serializable.Info.FromString(strInfo);

                doc.Frames = new List<Frame>();
                for (int i = 0; i < zDim; i++)
                {
                    doc.Frames.Add(Frame.FromBinaryReader(br));
                }

                int childs = br.ReadInt32();
                for (int i = 0; i < childs; i++)
                {
                    doc.childDocuments.Add(FromBinaryFileV5(br));
                }

                return doc;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public bool WriteBinaryFileFast(string filename)
        {
            try
            {
                using (System.IO.FileStream file = new FileStream(filename, FileMode.Create))
                {
                    Parameters serializerParameters = new Parameters { Stream = file, SerializerFormatter = SerializerFormatters.BinarySerializationFormatter };
                    UniversalSerializer serializer = new UniversalSerializer(serializerParameters);

                    serializer.Serialize(this);
                }
                return true;
            }
            catch (Exception e)
            {
                string msg = e.Message;
                return false;
            }
        }
        #region Functions

        /// <summary>
        /// Searching max-Peak inside data and returns the x-position
        /// </summary>
        /// <param name="yPos"></param>
        /// <returns></returns>
        public int SearchPeak(int yPos, int zPos)
        {
            double valMax = double.MinValue;
            int pos = 0;
            
            lock (DataLock)
            {
                for (int xPos = 0; xPos < xDim; xPos++)
                {
                    double val = Frames[zPos].GetValueAt(xPos, yPos);
                    if (val > valMax)
                    {
                        valMax = val;
                        pos = xPos;
                    }
                }
            }
            return pos;
        }

        public int SearchPeak(int xPos, int yPos, int zPos, int maxCounts, int integral = 0)
        {
            int pos = -1;

            int x1 = xPos - maxCounts / 2;
            int x2 = xPos + maxCounts / 2;
            if (x1 < 0) x1 = 0;
            if (x1 >= xDim) x1 = xDim - 1;
            if (x2 < 0) x2 = 0;
            if (x2 >= xDim) x2 = xDim - 1;
            double[] array = CopyFrame(yPos, zPos);

            if (integral > 0) array = PeldaRa.Document.Tools.Integral.GetArray(array, integral);
            if (array != null)
            {
                double valMax = double.MinValue;
                for (int xPos_ = x1; xPos_ < x2; xPos_++)
                {
                    if (array[xPos_] > valMax)
                    {
                        valMax = array[xPos_];
                        pos = xPos_;
                    }
                }
            }
            return pos; // index in data not calibrated
        }

        /// <summary>
        /// searches for a max position inside a boundary [start, end] in a given frame, where the value is grater than the surrounding (mean value of surrounding) with the given factor
        /// </summary>
        /// <param name="xPos">this is the expected position, and half of the boundary first [start = xPos -1, end = xPos +1]</param>
        /// <param name="yPos">the position in the y-direction</param>
        /// <param name="zPos">the position of the frame in z-direction</param>
        /// <param name="maxCounts">the search boundary in counts</param>
        /// <param name="minFactor">the factor as decision threshold for max detection</param>
        /// <returns>the found maximum or NULL if no peak was found</returns>
        public int? SearchPeak(int xPos, int yPos, int zPos, int maxCounts, double minFactor)
        {
            int? pos = null;
            double currVal = 0.0;

            int start = xPos - maxCounts / 2;
            int end = xPos + maxCounts / 2;

            double valMax = double.MinValue;
            double meanVal = 0;

            if (start < 0) start = 0;
            if (start >= xDim) start = xDim - 1;
            if (end < 0) end = 0;
            if (end >= xDim) end = xDim - 1;

            for (int idx = start; idx < end; idx++)
            {
                currVal = Frames[zPos].GetValueAt(idx, yPos);
                meanVal += currVal;
                if (currVal > valMax)
                {
                    valMax = currVal;
                    pos = idx;
                }
            }

            meanVal /= (end - start);

            // value must be greater than the minimum factor above the surrounding
            if (valMax >= (meanVal * minFactor))
                return pos;
            else
                return null;
        }

        /// <summary>
        /// Sets the data to the undo buffer
        /// </summary>
        public void SetUndo()
        {
            if (zDim == 0) return;    // no data

            // if there are some data on undo buffer, remove them 
            dataUndo.RemoveRange(undoCounter, dataUndo.Count - undoCounter);

            UndoStruct undoData = new UndoStruct();
            undoData.frames = Data.CloneFrames(Frames);
            undoData.xCalibration = xCalib.Clone();

            // which data are altered? for details
            IDocumentControl window = Global.application.UserInterface.GetActiveDocumentWindow();
            if (window != null)
            {
                undoData.CursorPosition = new Point3D(window.CursorPosition.X, window.CursorPosition.Y, window.CursorPosition.Z);
                undoData.IsCursorPositionValid = true;
            }
            dataUndo.Add(undoData);
            undoCounter = dataUndo.Count;
        }

        /// <summary>
        /// Adds Changed Data to Undo buffer
        /// </summary>
        /// 
        public void AddChangedDataToUndoBuffer()
        {
            if (zDim == 0) return; // no data
            
            UndoStruct undoData = new UndoStruct();
            undoData.frames = Data.CloneFrames(Frames);
            undoData.xCalibration = xCalib.Clone();

            // which data were altered? for details
            IDocumentControl window = Global.application.UserInterface.GetActiveDocumentWindow();
            if (window != null)
            {
                undoData.CursorPosition = new Point3D(window.CursorPosition.X, window.CursorPosition.Y, window.CursorPosition.Z); ;
                undoData.IsCursorPositionValid = true;
            }
            dataUndo.Add(undoData);
            undoCounter = dataUndo.Count - 1;
        }


        /// <summary>
        /// undo last operation
        /// </summary>
        /// <returns></returns>
        public bool Undo()
        {
            if (dataUndo == null || dataUndo.Count == 0) return false;  // no undo data 
            if (undoCounter == 0) return false;  // must not undo the first always set undo data                   

            undoCounter--;  // last = (old) actual value needs not to be undo

            lock (DataLock)
            {
                Frames = new List<Frame>();
                foreach (Frame frame in dataUndo[undoCounter].frames)
                {
                    Frames.Add(frame.Clone());
                }

                this.xCalibration = dataUndo[undoCounter].xCalibration.Clone();
                this.xCalibration.document = this;


                IDocumentControl window = Global.application.UserInterface.GetActiveDocumentWindow();
                if (window != null)
                {
                    window.CursorPosition = dataUndo[undoCounter].CursorPosition;
                    window.ResetZoom();
                }
              
            }

            if (undoCounter > 0)  // still undo buffers available
                return true;

            return false;
        }

        /// <summary>
        /// redo last undo operation
        /// </summary>
        /// <returns>true, all ok</returns>
        public bool Redo()
        {
            if (dataUndo == null || dataUndo.Count == 0) return false;  // no redo data     
            if (undoCounter >= dataUndo.Count - 1) return false;  // no more redo backwards

            undoCounter++;  // last = (old) actual value needs not to be undo

            lock (DataLock)
            {
                Frames = new List<Frame>();
                foreach (Frame frame in dataUndo[undoCounter].frames)
                {
                    Frames.Add(frame.Clone());
                }
                this.xCalibration = dataUndo[undoCounter].xCalibration.Clone();
                this.xCalibration.document = this;


                IDocumentControl window = Global.application.UserInterface.GetActiveDocumentWindow();
                if (window != null)
                {
                    if (dataUndo[undoCounter].IsCursorPositionValid == true)
                    {
                        window.CursorPosition = dataUndo[undoCounter].CursorPosition;
                        window.ResetZoom();
                    }
                }

            }

            if (undoCounter == dataUndo.Count - 1)  // no more redo buffers
                return false;

            return true;
        }

        public bool IsUndoBufferAvailable
        {
            get
            {
                if (dataUndo == null || dataUndo.Count == 0) return false;
                return true;
            }
        }

        /// <summary>
        /// Generates and allocate a double array for the x-calibration data.  
        /// </summary>
        /// <returns></returns>
        public double[] GetCalibrationArray()
        {
            return xCalib.GetArray(true);
        }

        /// <summary>
        /// Generates and allocate a double array for the x-calibration data. 
        /// </summary>
        /// <param name="destUnit">the destination unit for the returning array data</param>
        /// <param name="isReversed">true if the array should stored as reverse, else false</param>
        /// <param name="useNanometer">use nannomter, but why?</param>
        /// <param name="xBinning">the binning value on x-direction</param>
        /// <returns>the double array with the calibration data</returns>
        public double[] GetCalibrationArray(Unit destUnit, bool isReversed = false, bool useNanometer = false, int xBinning = 1)
        {
            double[] result = xCalib.GetArray(true);
            for (int idx = 0; idx < result.Length; idx++)
            {
                result[idx] = Library.Math.Conversion.ChangeUnit(result[idx], Unit.Nanometer, destUnit, xCalib.LaserWave);
            }
            xCalib.document = this;
            return result;
        }

        /// <summary>
        /// Generates and allocate a double array for the x-calibration data. 
        /// </summary>
        /// <param name="isReversed">true if the array should stored as reverse, else false</param>
        /// <param name="useNanometer">use nannomter, but why?</param>
        /// <param name="xBinning">the binning value on x-direction</param>
        /// <returns>the double array with the calibration data</returns>
        public double[] GetCalibrationArray(bool isReversed = false, bool useNanometer = false, int xBinning = 1)
        {
            xCalib.document = this;
            return xCalib.GetArray(useNanometer, xBinning, 0, isReversed);
        }

        /// <summary>
        /// Gets a x-calibrated value of the x-calibration at the given position. No array is generated so this is much faster than GetCalibrationaArray!
        /// </summary>
        /// <param name="position">index inside the x-dimension</param>
        /// <param name="isReversed">true if the array should stored as reverse, else false</param>
        /// <param name="useNanometer">use nannomter, but why?</param>
        /// <param name="xBinning">the binning value on x-direction</param>
        /// <returns>the calibration value, if an error was occurred, 0 is returned instead, without any warning about.</returns>
        public double GetCalibrationPoint(int position, bool isReversed = false, bool useNanometer = false, int xBinning = 1)
        {
            xCalib.document = this;
            double? result = null;

            if (useNanometer)
                result = xCalib.GetValueAtPositionInNanometer(position);
            else
            {
                if (xCalib.DisplayArray != null)
                    result = xCalib.DisplayArray[position];
                else
                    result = Library.Math.Conversion.ChangeUnit((double)xCalib.GetValueAtPositionInNanometer(position), Unit.Nanometer, xCalib.DisplayUnit, xCalib.LaserWave);
            }

            if (result != null)
                return (double)result;
            else
                return 0;
        }

        /// <summary>
        /// Iterate function (action) with a functor pointer (returning the new value). The iteration process can be accelerated by parallel        
        /// processing or not. The data value and position will be handovered by parameter list. The own implementation of the delegate
        /// method can access and change the data without any restrictions only with this process. If the data will changed, 
        /// the function must be finished by calling SetData in the document object, so that the data will be saved permanently.
        /// If the own delegate should be used by multiple documents at the same time, be careful by using local data or
        /// synchronized access by programming.
        /// </summary>
        /// <param name="function">the delegate function defined as Action<T1, T2, T3, T4>(Result, parameter data 1, parameter data 2, parameter data 3, parameter data 4)</param>
        /// <returns></returns>
        public bool IterateWithoutResult(Action<double, int, int, int> function)
        {
            if (xDim + yDim + zDim == 0) return false;

            lock (DataLock)
            {
                for (int zPos = 0; zPos < zDim; zPos++)
                {
                    for (int yPos = 0; yPos < yDim; yPos++)
                    {
                        for (int xPos = 0; xPos < xDim; xPos++)
                        {
                            function(Frames[zPos].GetValueAt(xPos, yPos), xPos, yPos, zPos);
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Iterate function (action) with a functor pointer (returning the new value). The iteration process can be accelerated by parallel        
        /// processing or not. The data value and position will be handovered by parameter list. The own implementation of the delegate
        /// method can access and change the data without any restrictions only with this process. If the data will changed, 
        /// the function must be finished by calling SetData in the document object, so that the data will be saved permanently.
        /// If the own delegate should be used by multiple documents at the same time, be careful by using local data or
        /// synchronized access by programming.
        /// </summary>
        /// <param name="function">the delegate function defined as Action<T1, T2, T3, T4>(Result, parameter data 1, parameter data 2, parameter data 3, parameter data 4)</param>
        /// <returns></returns>
        public bool IterateWithoutResult(Action<double, int, int, int, object> function, object userData)
        {
            if (xDim + yDim + zDim == 0) return false;

            lock (DataLock)
            {
                for (int zPos = 0; zPos < zDim; zPos++)
                {
                    for (int yPos = 0; yPos < yDim; yPos++)
                    {
                        for (int xPos = 0; xPos < xDim; xPos++)
                        {
                            function(Frames[zPos].GetValueAt(xPos, yPos), xPos, yPos, zPos, userData);
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Iterate function (action) with a functor pointer (returning the new value). The iteration process can be accelerated by parallel        
        /// processing or not. The data value and position will be handovered by parameter list. The own implementation of the delegate
        /// method can access and change the data without any restrictions only with this process. If the data will changed, 
        /// the function must be finished by calling SetData in the document object, so that the data will be saved permanently.
        /// If the own delegate should be used by multiple documents at the same time, be careful by using local data or
        /// synchronized access by programming.
        /// </summary>
        /// <param name="function">the delegate function defined as Action<T1, T2, T3, T4>(Result, parameter data 1, parameter data 2, parameter data 3, parameter data 4)</param>
        /// <returns></returns>
        public bool Iterate(Func<double, int, int, int, double> function)
        {
            if (xDim + yDim + zDim == 0) return false;

            lock (DataLock)
            {
                for (int zPos = 0; zPos < zDim; zPos++)
                {
                    for (int yPos = 0; yPos < yDim; yPos++)
                    {
                        for (int xPos = 0; xPos < xDim; xPos++)
                        {
                            Frames[zPos].SetValueAt(xPos, yPos, function(Frames[zPos].GetValueAt(xPos, yPos), xPos, yPos, zPos));
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Iterate function (action) with a functor pointer (returning the new value). The iteration process can be accelerated by parallel        
        /// processing or not. The data value and position will be handovered by parameter list. The own implementation of the delegate
        /// method can access and change the data without any restrictions only with this process. If the data will changed, 
        /// the function must be finished by calling SetData in the document object, so that the data will be saved permanently.
        /// If the own delegate should be used by multiple documents at the same time, be careful by using local data or
        /// synchronized access by programming.
        /// </summary>
        /// <param name="function">the delegate function defined as Action<T1, T2, T3, T4>(Result, parameter data 1, parameter data 2, parameter data 3, parameter data 4)</param>
        /// <returns></returns>
        public bool Iterate(Func<double, int, int, int, object, double> function, object userData)
        {
            if (xDim + yDim + zDim == 0) return false;

            lock (DataLock)
            {
                for (int zPos = 0; zPos < zDim; zPos++)
                {
                    for (int yPos = 0; yPos < yDim; yPos++)
                    {
                        for (int xPos = 0; xPos < xDim; xPos++)
                        {
                            Frames[zPos].SetValueAt(xPos, yPos, function(Frames[zPos].GetValueAt(xPos, yPos), xPos, yPos, zPos, userData));
                        }
                    }
                }
            }
            return true;
        }

        # region Point calculations
        /// <summary>
        /// adds a specific value to all data points in the document instance
        /// </summary>
        /// <param name="val">the value to add</param>
        /// <returns>true, if all ok</returns>
        public bool Add(double val)
        {
            if (xDim + yDim + zDim == 0) return false;

            lock (DataLock)
            {
                Parallel.For(0, zDim, z =>
                {
                    for (int yPos = 0; yPos < yDim; yPos++)
                    {
                        for (int xPos = 0; xPos < xDim; xPos++)
                        {
                            Frames[z].AddValueAt(xPos, yPos, val);
                        }
                    }
                });
            }
            return true;
        }

        /// <summary>
        /// adds the data values of a list of frames to the data in the document instance
        /// </summary>
        /// <param name="frames"></param>
        /// <returns></returns>
        public bool Add(List<Frame> frames)
        {
            if (frames == null || frames.Count == 0 || frames[0].xDim != this.xDim || frames[0].yDim != this.yDim) return false;

            Parallel.For(0, zDim, z =>
            {
                for (int yPos = 0; yPos < yDim; yPos++)
                {
                    for (int xPos = 0; xPos < xDim; xPos++)
                    {
                        Frames[z].AddValueAt(xPos, yPos, frames[z].GetValueAt(xPos, yPos));
                    }
                }
            });
            return true;
        }

        /// <summary>
        /// adds the data values of a frame of a given z-position of the list to specific z-position in the document instance
        /// </summary>
        /// <param name="frames"></param>
        /// <param name="zSource"></param>
        /// <param name="zDest"></param>
        /// <returns></returns>
        public bool Add(List<Frame> frames, int zSource, int zDest)
        {
            if (frames == null || frames.Count == 0) return false;

            for (int yPos = 0; yPos < yDim; yPos++)
            {
                for (int xPos = 0; xPos < xDim; xPos++)
                {
                    Frames[zDest].AddValueAt(xPos, yPos, frames[zSource].GetValueAt(xPos, yPos));
                }
            }
            return true;
        }

        /// <summary>
        /// adds the data values of a document with the same dimension to the document instance
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public bool Add(Document doc)
        {
            if (doc.xDim != this.xDim || doc.yDim != this.yDim || doc.zDim != this.zDim) return false;

            Parallel.For(0, zDim, z =>
            {
                for (int yPos = 0; yPos < yDim; yPos++)
                {
                    for (int xPos = 0; xPos < xDim; xPos++)
                    {
                        Frames[z].AddValueAt(xPos, yPos, doc.Frames[z].GetValueAt(xPos, yPos));
                    }
                }
            });
            return true;
        }

        /// <summary>
        /// subtracts a specific value point to all data points in the document instance
        /// </summary>
        /// <param name="val">the value to subtract</param>
        /// <returns>true, if all ok</returns>
        public bool Subtract(double val)
        {
            if (xDim + yDim + zDim == 0) return false;

            lock (DataLock)
            {
                Parallel.For(0, zDim, z =>
                {
                    for (int yPos = 0; yPos < yDim; yPos++)
                    {
                        for (int xPos = 0; xPos < xDim; xPos++)
                        {
                            Frames[z].SubtractValueAt(xPos, yPos, val);
                        }
                    }
                });
            }
            return true;
        }

        /// <summary>
        /// subtracts the data values of a list of frames from the data in the document instance
        /// </summary>
        /// <param name="frames"></param>
        /// <returns></returns>
        public bool Subtract(List<Frame> frames)
        {
            if (frames == null || frames.Count == 0 || frames[0].xDim != this.xDim || frames[0].yDim != this.yDim) return false;

            Parallel.For(0, zDim, z =>
            {
                for (int yPos = 0; yPos < yDim; yPos++)
                {
                    for (int xPos = 0; xPos < xDim; xPos++)
                    {
                        Frames[z].SubtractValueAt(xPos, yPos, frames[z].GetValueAt(xPos, yPos));
                    }
                }
            });
            return true;
        }

        /// <summary>
        /// subtracts the data values of a frame of a given z-position of the list to specific z-position in the document instance
        /// </summary>
        /// <param name="frames"></param>
        /// <param name="zSource"></param>
        /// <param name="zDest"></param>
        /// <returns></returns>
        public bool Subtract(List<Frame> frames, int zSource, int zDest)
        {
            if (frames == null || frames.Count == 0) return false;

            for (int yPos = 0; yPos < yDim; yPos++)
            {
                for (int xPos = 0; xPos < xDim; xPos++)
                {
                    Frames[zDest].SubtractValueAt(xPos, yPos, frames[zSource].GetValueAt(xPos, yPos));
                }
            }
            return true;
        }

        /// <summary>
        /// subtracts the data values of a document with the same dimension to the document instance
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public bool Subtract(Document doc)
        {
            if (doc.xDim != this.xDim || doc.yDim != this.yDim || doc.zDim != this.zDim) return false;

            Parallel.For(0, zDim, z =>
            {
                for (int yPos = 0; yPos < yDim; yPos++)
                {
                    for (int xPos = 0; xPos < xDim; xPos++)
                    {
                        Frames[z].SubtractValueAt(xPos, yPos, doc.Frames[z].GetValueAt(xPos, yPos));
                    }
                }
            });
            return true;
        }

        /// <summary>
        /// multiplies a specific value with all data points in the document instance
        /// </summary>
        /// <param name="val">the value to use</param>
        /// <returns>true, if all ok</returns>
        public bool Multiply(double val)
        {
            if (xDim + yDim + zDim == 0) return false;

            lock (DataLock)
            {
                Parallel.For(0, zDim, z =>
                {
                    for (int yPos = 0; yPos < yDim; yPos++)
                    {
                        for (int xPos = 0; xPos < xDim; xPos++)
                        {
                            Frames[z].MultiplyValueAt(xPos, yPos, val);
                        }
                    }
                });
            }
            return true;
        }

        /// <summary>
        /// Mulitplies the data values of a list of frames with the data in the document instance
        /// </summary>
        /// <param name="frames"></param>
        /// <returns></returns>
        public bool Multiply(List<Frame> frames)
        {
            if (frames == null || frames.Count == 0 || frames[0].xDim != this.xDim || frames[0].yDim != this.yDim) return false;

            Parallel.For(0, zDim, z =>
            {
                for (int yPos = 0; yPos < yDim; yPos++)
                {
                    for (int xPos = 0; xPos < xDim; xPos++)
                    {
                        Frames[z].MultiplyValueAt(xPos, yPos, frames[z].GetValueAt(xPos, yPos));
                    }
                }
            });
            return true;
        }

        /// <summary>
        /// multiply the data values of a frame of a given z-position of the list to specific z-position in the document instance
        /// </summary>
        /// <param name="frames"></param>
        /// <param name="zSource"></param>
        /// <param name="zDest"></param>
        /// <returns></returns>
        public bool Multiply(List<Frame> frames, int zSource, int zDest)
        {
            if (frames == null || frames.Count == 0) return false;

            for (int yPos = 0; yPos < yDim; yPos++)
            {
                for (int xPos = 0; xPos < xDim; xPos++)
                {
                    Frames[zDest].MultiplyValueAt(xPos, yPos, frames[zSource].GetValueAt(xPos, yPos));
                }
            }
            return true;
        }

        /// <summary>
        /// multiply the data values of a document with the same dimension to the document instance
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public bool Multiply(Document doc)
        {
            if (doc.xDim != this.xDim || doc.yDim != this.yDim || doc.zDim != this.zDim) return false;

            Parallel.For(0, zDim, z =>
            {
                for (int yPos = 0; yPos < yDim; yPos++)
                {
                    for (int xPos = 0; xPos < xDim; xPos++)
                    {
                        Frames[z].MultiplyValueAt(xPos, yPos, doc.Frames[z].GetValueAt(xPos, yPos));
                    }
                }
            });
            return true;
        }

        /// <summary>
        /// divides a specific value point to all data points in the document instance
        /// </summary>
        /// <param name="val">the value to divide</param>
        /// <returns>true, if all ok</returns>
        public bool Divide(double val)
        {
            if (xDim + yDim + zDim == 0) return false;

            lock (DataLock)
            {
                Parallel.For(0, zDim, z =>
                {
                    for (int yPos = 0; yPos < yDim; yPos++)
                    {
                        for (int xPos = 0; xPos < xDim; xPos++)
                        {
                            Frames[z].DivideValueAt(xPos, yPos, val);
                        }
                    }
                });
            }
            return true;
        }

        /// <summary>
        /// Divides the data values of a list of frames with the data in the document instance
        /// </summary>
        /// <param name="frames"></param>
        /// <returns></returns>
        public bool Divide(List<Frame> frames)
        {
            if (frames == null || frames.Count == 0 || frames[0].xDim != this.xDim || frames[0].yDim != this.yDim) return false;

            Parallel.For(0, zDim, z =>
            {
                for (int yPos = 0; yPos < yDim; yPos++)
                {
                    for (int xPos = 0; xPos < xDim; xPos++)
                    {
                        Frames[z].DivideValueAt(xPos, yPos, frames[z].GetValueAt(xPos, yPos));
                    }
                }
            });
            return true;
        }

        /// <summary>
        /// Divide the data values of a frame of a given z-position of the list to specific 
        /// z-position in the document instance. Only y-values are altered.
        /// </summary>
        /// <param name="frames">list of the other frame</param>
        /// <param name="zSource">index of the frame in the other list</param>
        /// <param name="zDest">index of the frame in this doc file</param>
        /// <returns></returns>
        public bool Divide(List<Frame> frames, int zSource, int zDest)
        {
            if (frames == null || frames.Count == 0) return false;

            for (int yPos = 0; yPos < yDim; yPos++)
            {
                for (int xPos = 0; xPos < xDim; xPos++)
                {
                    Frames[zDest].DivideValueAt(xPos, yPos, frames[zSource].GetValueAt(xPos, yPos));
                }
            }
            return true;
        }

        /// <summary>
        /// Divide the data values of a document with the same dimension to the document instance
        /// </summary>
        /// <param name="doc">the other document with data</param>
        /// <returns></returns>
        public bool Divide(Document doc)
        {
            if (doc.xDim != this.xDim || doc.yDim != this.yDim || doc.zDim != this.zDim) return false;

            Parallel.For(0, zDim, z =>
            {
                for (int yPos = 0; yPos < yDim; yPos++)
                {
                    for (int xPos = 0; xPos < xDim; xPos++)
                    {
                        Frames[z].DivideValueAt(xPos, yPos, doc.Frames[z].GetValueAt(xPos, yPos));
                    }
                }
            });
            return true;
        }
        #endregion

        /// <summary>
        /// normalizes the frame on their max value in all frames of the document instance
        /// </summary>
        public void Normalize()
        {
            MinMax minmax = GetMinMax();
            lock (DataLock)
            {
                Parallel.ForEach(Frames, frame =>
                {
                    frame.Normalize(minmax.MaxValue);
                });
            }
        }

        /// <summary>
        /// normalizes the frame at the given z-position of the document instance on its max value
        /// </summary>
        /// <param name="zPos"></param>
        public void Normalize(int zPos)
        {
            MinMax minmax = GetMinMax(zPos);
            lock (DataLock)
            {
                Frames[zPos].Normalize();
            }
        }

        /// <summary>
        /// normalizes the lines on their max value in a frame at the given z-position of the document instance
        /// </summary>
        /// <param name="yPos"></param>
        /// <param name="zPos"></param>
        /// <returns></returns>
        public void Normalize(int yPos, int zPos)
        {
            MinMax minmax = GetMinMax(yPos, zPos);

            for (int xPos = 0; xPos < xDim; xPos++)
            {
                double val = Frames[zPos].GetValueAt(xPos, yPos);
                Frames[zPos].SetValueAt(xPos, yPos, val / minmax.MaxValue);
            }
        }

        /// <summary>
        /// checks if the document is linearized or not
        /// </summary>
        public bool IsLinearized
        {
            get
            {
                double[] calibration = GetCalibrationArray(false, true);
                double diff = calibration[1] - calibration[0];
                double error = double.MinValue;
                for (int idx = 0; idx < calibration.Length - 1; idx++)
                {
                    double actError = Math.Abs(calibration[idx + 1] - calibration[idx] - diff);
                    if (actError > error)
                        error = actError;
                }
                if (error < 1E-7) return true;
                return false;
            }
        }

        /// <summary>
        ///  linearized the data of all frames in the document
        /// </summary>
        /// <param name="step">the discrete step length</param>
        /// <param name="checkLinearizationBefore">set to true to check if the data are linearized, to prevent double linearization</param>
        public void Linearize(double step, bool checkLinearizationBefore = true)
        {
            double[] xArray = GetCalibrationArray(false);
            foreach (Frame frame in Frames)
            {
                frame.Linearize(xArray, step, checkLinearizationBefore);
            }
            this.xCalibration.Reset();
            this.xCalibration.Type = CalibType.Linear;
            this.xCalibration.InterpolationPointArray.Clear();
            this.xCalibration.InterpolationPointArray.Add(new System.Windows.Point(1, xArray[0]));
            this.xCalibration.InterpolationPointArray.Add(new System.Windows.Point(xDim, xArray[xArray.Length - 1]));
            this.xCalibration.ValueArray = this.xCalibration.GetArray(false);
            this.xCalibration.Type = CalibType.ValueArray;
        }

        /// <summary>
        /// linearized the data of all frames in the document
        /// </summary>
        /// <param name="counts">the discrete number of counts, which is calculated by the values</param>
        /// <param name="checkLinearizationBefore">set to true to check if the data are linearized, to prevent double linearization</param>
        public void Linearize(int counts, bool checkLinearizationBefore = true)
        {
            double[] xArray = GetCalibrationArray(false, true);
            foreach (Frame frame in Frames)
            {
                frame.Linearize(xArray, counts, checkLinearizationBefore);
            }
            this.xCalibration.Reset();
            this.xCalibration.Type = CalibType.Linear;
            this.xCalibration.InterpolationPointArray.Clear();
            this.xCalibration.InterpolationPointArray.Add(new System.Windows.Point(1, xArray[0]));
            this.xCalibration.InterpolationPointArray.Add(new System.Windows.Point(xDim, xArray[xArray.Length - 1]));
            this.xCalibration.ValueArray = this.xCalibration.GetArray(true);
            this.xCalibration.Type = CalibType.ValueArray;
        }

        /// <summary>
        /// skips all frames in the document instance with the first given number of pixels, the borders were become cutten
        /// </summary>
        /// <param name="numPixels"></param>
        /// <returns></returns>
        public bool SkipLeft(int numPixels)
        {
            // x-calibration    
            double[] calibration = this.GetCalibrationArray(false, true, 1);
            double[] newCalibration = new double[this.Frames[0].xDim - numPixels];
            int pos = 0;
            for (int xPos = numPixels; xPos < this.Frames[0].xDim; xPos++)
            {
                newCalibration[pos] = calibration[xPos];
                pos++;
            }

            // frames
            for (int zPos = 0; zPos < this.Frames.Count; zPos++)
            {
                Frame frame = this.Frames[zPos];
                Frame frame2 = new Frame(frame.xDim - numPixels, frame.yDim);

                for (int yPos = 0; yPos < frame.yDim; yPos++)
                {
                    pos = 0;
                    for (int xPos = numPixels; xPos < frame.xDim; xPos++)
                    {
                        frame2.SetValueAt(pos, yPos, frame.GetValueAt(xPos, yPos));
                        pos++;
                    }
                }
                this.Frames[zPos] = frame2;
            }

            // set calibration
            this.xCalibration.Type = CalibType.ValueArray;
            this.xCalibration.ValueArray = newCalibration;
            return true;
        }

        /// <summary>
        /// skips all frames in the document instance with the last given number of pixels, the borders were become cutten
        /// </summary>
        /// <param name="numPixels"></param>
        /// <returns></returns>
        public bool SkipRight(int numPixels)
        {
            int x1 = 0;
            int x2 = xDim - numPixels; 

            // in case of mirror or revert input parameters
            if (x1 > x2)
            {
                int h = x1; x1 = x2; x2 = h;
            }

            // x-calibration    
            double[] calibration = this.GetCalibrationArray(false, true, 1);
            double[] newCalibration = new double[x2 - x1];
            int pos = 0;
            for (int xPos = x1; xPos < x2; xPos++)
            {
                newCalibration[pos] = calibration[xPos];
                pos++;
            }

            // frames
            for (int zPos = 0; zPos < this.Frames.Count; zPos++)
            {
                Frame frame = this.Frames[zPos];
                Frame frame2 = new Frame(x2 - x1, frame.yDim);

                for (int yPos = 0; yPos < frame.yDim; yPos++)
                {
                    pos = 0;
                    for (int xPos = x1; xPos < x2; xPos++)
                    {
                        frame2.SetValueAt(pos, yPos, frame.GetValueAt(xPos, yPos));
                        pos++;
                    }
                }
                this.Frames[zPos] = frame2;
            }

            // set calibration
            this.xCalibration.Type = CalibType.ValueArray;
            this.xCalibration.ValueArray = newCalibration;
            return true;
        }

        public bool RemoveCosmicRays(Frame frameReference, double? threshold = null)
        {
            // must be the same dimension
            if (frameReference == null || (frameReference.xDim != xDim) || (frameReference.yDim != yDim)) return false;

            foreach (Frame frame in Frames)
                frame.RemoveCosmicRays(frameReference, threshold);

            return true;
        }

        /// <summary>
        /// Checks if the given dimension are inside the document instance, resize them if the are not in range. Also checks the
        /// DocFile and add the document instance if a file will be saved, else do nothing
        /// </summary>
        /// <param name="xDim">the x-dimension</param>
        /// <param name="yDim">the y-dimension</param>
        /// <param name="zDim">the z-dimension</param>
        public void CheckDimensions(int xDim, int yDim = 1, int zDim = 1)
        {
            if ((this.xDim != xDim) || (this.yDim != yDim) || (this.zDim != zDim))
                Resize(xDim, yDim, zDim);

            if (DocFile == null)
            {
                DocFile = new DocumentFile();
                DocFile.AddDocument(this);
            }
        }

        /// <summary>
        /// Checks if the given document instance is set to an instance of document according to the given dimensions, resize them if they don't fit. Also checks the
        /// DocFile and add the document instance if a file will be saved, else do nothing
        /// </summary>
        /// <param name="document">the document to check</param>
        /// <param name="xDim">the x-dimension</param>
        /// <param name="yDim">the y-dimension</param>
        /// <param name="zDim">the z-dimension</param>
        /// <returns></returns>
        public static Document Check(Document document, int xDim, int yDim = 1, int zDim = 1)
        {
            if (document == null) document = new Document(xDim, yDim, zDim);
            if ((document.xDim != xDim) || (document.yDim != yDim) || (document.zDim != zDim))
                document.Resize(xDim, yDim, zDim);

            if (document.DocFile == null)
            {
                document.DocFile = new DocumentFile();
                document.DocFile.AddDocument(document);
            }

            return document;
        }

        /// <summary>
        /// Adapt two documents to same dimensions and calibrations if possible.
        /// </summary>
        /// <param name="primaryDoc">
        /// The primary document to ajust on its calibration
        /// </param>
        /// <param name="secondaryDoc">
        /// The secondary document to ajust on the calibration of the primary document
        /// </param>
        /// <returns>
        ///  a tuple with the two adapted documents or both document null if not possible. You can acceppt the null check
        /// </returns>
        static public (Document, Document) AdaptDocuments(Document primaryDoc, Document secondaryDoc)
        {
            Calibration primaryCalib = primaryDoc.xCalibration;
            Calibration secondaryCalib = secondaryDoc.xCalibration;

            if (primaryCalib == null || secondaryCalib == null)
                return (null, null);

            // either use the pixel or measurement values calibrated
            double[] primaryCalibArray = primaryCalib.GetArrayByValueArray(true);
            double[] secondaryCalibArray = secondaryCalib.GetArrayByValueArray(true);

            if ((primaryCalibArray == null) || (secondaryCalibArray == null) || (primaryCalibArray.Length < 2) || (secondaryCalibArray.Length < 2) )  // should not happen
                return (null, null);

            double primMin = primaryCalibArray.First();
            double primMax = primaryCalibArray.Last();
            double secMin = secondaryCalibArray.First();
            double secMax = secondaryCalibArray.Last();
 
            if (primMin < secMin && primMax < secMin)
                return (null, null);  // no match possible

            if (primMin > secMax && primMax > secMax)
                return (null, null);  // no match possible

            // search the smallest distance between two points
            double distance = double.MaxValue;
            for (int i = 0; i < primaryCalibArray.Length - 1; i++)
            {
                distance = Math.Min(distance, primaryCalibArray[i + 1] - primaryCalibArray[i]);
            }
            for (int i = 0; i < secondaryCalibArray.Length - 1; i++)
            {
                distance = Math.Min(distance, secondaryCalibArray[i + 1] - secondaryCalibArray[i]);
            }

            // find interpolation boundaries
            double lower_boundary = Math.Max(primMin, secMin);
            double upper_boundary = Math.Min(primMax, secMax);
            double[] arr = VistaControl.Library.Arrays.GetLinearArray(lower_boundary, upper_boundary, distance);

            // interpolation for both documents
            PeldaRa.Library.Math.Interpolation.Linear linear = new PeldaRa.Library.Math.Interpolation.Linear();

            // primary document
            Document primDoc = primaryDoc.Clone();
            Calibration calib = primDoc.xCalibration;
            calib.Unit = Library.Math.Unit.Nanometer;
            calib.ValueArray = VistaControl.Library.Arrays.GetLinearArray(lower_boundary, upper_boundary, distance);
            primDoc.GenerateFrames(calib.ValueArray.Length, 1, primaryDoc.zDim);
            for (int z = 0; z < primDoc.zDim; z++)
            {
                linear.Initialize(primaryCalibArray, primaryDoc.Frames[z].Data);
                for (int x = 0; x < arr.Length; x++)
                {
                    primDoc.Frames[z].Data[x] = linear.GetValue(arr[x], true);
                }
            }

            // secondary document
            Document secDoc = secondaryDoc.Clone();
            calib = secDoc.xCalibration;
            calib.Unit = Library.Math.Unit.Nanometer;
            calib.ValueArray = VistaControl.Library.Arrays.GetLinearArray(lower_boundary, upper_boundary, distance);
            secDoc.GenerateFrames(calib.ValueArray.Length, 1, secondaryDoc.zDim);
            for (int z = 0; z < secDoc.zDim; z++)
            {
                linear.Initialize(secondaryCalibArray, secondaryDoc.Frames[z].Data);
                for (int x = 0; x < arr.Length; x++)
                {
                    secDoc.Frames[z].Data[x] = linear.GetValue(arr[x], true);
                }
            }

            return (primDoc, secDoc);
        }

        #endregion

        #region other classes

        //stores the previous data for easy undo buffer possibility
        private class UndoStruct
        {
            public List<Frame> frames = null;
            public xCalibration xCalibration = null;
            public bool IsCursorPositionValid = false;
            public Point3D CursorPosition = new Point3D();
        }
        #endregion // Other Classes
    }

}
