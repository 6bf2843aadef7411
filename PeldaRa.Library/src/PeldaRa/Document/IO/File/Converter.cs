/*
 * Translates documents between the serializable PeldaRa model and the VistaControl document model,
 * in both directions. There is a pair of overloads at each level: file, document, info group list,
 * info group, calibration, frame, unit and calibration type. Each file-level call walks its
 * documents and hands each one to the document converter, which converts calibrations, info groups
 * and frames and recurses into child documents. Most converters catch exceptions and return null
 * or a partly filled object, and callers skip null frames and child documents, so a failure drops
 * that part instead of aborting everything. Some enum mappings fold several values into one, so a
 * round trip does not always return the starting values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PeldaRa.Document.Serializable;
using PeldaRa.Library.Tools;

namespace PeldaRa.Document.IO.File
{
    /// <summary>
    /// Converts 'PeldaRa.Library.Document' into 'VistaControl.Documents'
    /// </summary>
    public class Converter
    {
        /// <summary>
        /// Converts DocumentFile from 'PeldaRa.Library' to 'VistaControl.Documents' format
        /// </summary>
        /// <param name="docFile">The document file in 'PeldaRa.Library' format .(See 'PeldaRa.Document.Serializable.DocumentFile' class)</param>
        /// <returns>Returns document file as 'VistaControl.Documents.DocumentFile'.</returns>
        public static VistaControl.Documents.DocumentFile ConvertDocumentFile(DocumentFile docFile)
        {
            // A fresh target file is built. Filename is not copied here, and SaveTime is the
            // moment of conversion, not a value taken from the source.
            VistaControl.Documents.DocumentFile conDocFile = new VistaControl.Documents.DocumentFile();
            conDocFile.SaveTime = DateTime.Now;

            List<VistaControl.Documents.Info.Group> m_InfoGroup = new List<VistaControl.Documents.Info.Group>();
            // Groups are appended to a new list through the ref parameter, and that list is then
            // attached, so the target never shares the source's list object.
            ConvertInfoList(docFile.FileInfo.Groups, ref m_InfoGroup);
            conDocFile.FileInfo = m_InfoGroup;

            // Top-level documents always convert with their frame data, and each result of
            // ConvertDocument is added as returned.
            foreach (Document document in docFile.Documents)
            {
                conDocFile.Documents.Add(ConvertDocument(document, true));
            }

            return conDocFile;
        }

        /// <summary>
        /// Converts Document from 'PeldaRa.Library' to 'VistaControl.Documents' format
        /// </summary>
        /// <param name="doc">Document object to convert (See 'PeldaRa.Library.Document' class)</param>
        /// <param name="withData">include data from frames or not</param>
        /// <returns>Returns document file as 'VistaControl.Documents.Document'</returns>
        public static VistaControl.Documents.Document ConvertDocument(Document doc, bool withData = true)
        {
            VistaControl.Documents.Document conDoc = new VistaControl.Documents.Document();
            try
            {
                // The three calibrations are added in X, Y, Z order, and the Axis assignments
                // below address them by that same position. If any ConvertCalibration call returns
                // null, the Axis assignment on it throws, and the catch makes the whole document
                // null.
                conDoc.Calibrations.Add(ConvertCalibration(doc.xCalibration));
                conDoc.Calibrations.Add(ConvertCalibration(doc.yCalibration));
                conDoc.Calibrations.Add(ConvertCalibration(doc.zCalibration));
                conDoc.Calibrations[0].Axis = VistaControl.Documents.Axis.X;
                conDoc.Calibrations[1].Axis = VistaControl.Documents.Axis.Y;
                conDoc.Calibrations[2].Axis = VistaControl.Documents.Axis.Z;
                conDoc.Comments = doc.Comments;

                List<VistaControl.Documents.Info.Group> m_InfoGroup = new List<VistaControl.Documents.Info.Group>();
                ConvertInfoList(doc.Info.Groups, ref m_InfoGroup);
                conDoc.Info = m_InfoGroup;

                // With withData false, only calibrations, comments and info are converted; frames
                // and child documents are left out entirely.
                if (withData == true)
                {
                    foreach (Frame frame in doc.Frames)
                    {
                        // A frame that fails to convert comes back null and is skipped, so the
                        // output can hold fewer frames than the source.
                        VistaControl.Documents.Frame newFrame = ConvertFrame(frame, doc);
                        if (newFrame != null)
                            conDoc.Frames.Add(newFrame);
                    }

                    foreach (Document childDoc in doc.ChildDocuments)
                    {
                        // Children always convert with data, whatever withData was for this
                        // document, and the recursion follows the child tree to any depth.
                        VistaControl.Documents.Document newDoc = ConvertDocument(childDoc);
                        if (newDoc != null)
                            conDoc.Children.Add(newDoc);
                    }
                }

                return conDoc;
            }
            catch (Exception ex)
            {
                // Any exception discards the partly built document; the child loop of a parent
                // document skips this null.
                return null;
            }
        }

        /// <summary>
        /// Converts list of infomation groups
        /// </summary>
        /// <param name="groups">The source list of groups to convert</param>
        /// <param name="destination">The list is attached to this destination variable</param>
        public static void ConvertInfoList(List<Serializable.Group> groups, ref List<VistaControl.Documents.Info.Group> destination)
        {
            // Groups are appended after whatever destination already holds; nothing is cleared
            // first.
            foreach (Serializable.Group group in groups)
            {
                destination.Add(ConvertInfoGroup(group));
            }
        }

        private static VistaControl.Documents.Info.Group ConvertInfoGroup(Serializable.Group group)
        {
            // Name and visibility are passed to the constructor before the try. So even if copying
            // items or subgroups fails, the group is returned with those two values and whatever
            // items were added before the failure.
            VistaControl.Documents.Info.Group newGroup = new VistaControl.Documents.Info.Group(group.Name, group.IsVisible);
            try
            {
                foreach (Serializable.Item item in group.Items)
                {
                    newGroup.Items.Add(new VistaControl.Documents.Info.Item(item.Name, item.Value, item.IsVisible));
                }

                foreach (Serializable.Group g in group.Groups)
                {
                    // Subgroups convert recursively, so the nesting depth of the source tree is
                    // kept.
                    newGroup.Groups.Add(ConvertInfoGroup(g));
                }
            }
            catch (Exception)
            {

            }

            return newGroup;
        }

        private static VistaControl.Documents.Calibration ConvertCalibration(Calibration calib)
        {
            VistaControl.Documents.Calibration returnVal = new VistaControl.Documents.Calibration();
            
            try
            {
                // Units and type pass through the enum mappers below, which fold unmatched values
                // into a default.
                returnVal.DisplayUnit       = ConvertUnit(calib.DisplayUnit);
                returnVal.Unit              = ConvertUnit(calib.Unit);
                returnVal.LaserWave         = calib.LaserWave;
                returnVal.Label             = calib.Label;
                returnVal.Type              = ConvertCalibType(calib.Type);
                // ValueArray is cloned, so source and result don't share one array, and
                // InterpolationPointArray goes through ObjectClone.Clone. A null array in the
                // source leaves the new calibration's own default in place.
                if (calib.ValueArray != null)
                    returnVal.ValueArray = (double[])calib.ValueArray.Clone();
                if (calib.InterpolationPointArray != null)
                    returnVal.InterpolationPointArray = ObjectClone.Clone(calib.InterpolationPointArray);

                return returnVal;
            }
            catch(Exception ex)
            {
                // On failure null is returned, which in ConvertDocument then leads to the whole
                // document being dropped.
                return null;
            }
        }

        /// <summary>
        /// Converts frame from 'PeldaRa.Library' to 'VistaControl.Documents' format
        /// </summary>
        /// <param name="frame">Frame to convert</param>
        /// <param name="parentDoc"> <see cref="PeldaRa.Library.Document"/> object with parent informations</param>
        /// <returns>Returns 'VistaControl.Documents.Frame' object or null if an exception occurs.</returns>
        public static VistaControl.Documents.Frame ConvertFrame(Frame frame, Document parentDoc)
        {
            VistaControl.Documents.Frame returnVal = new VistaControl.Documents.Frame(frame.xDim, frame.yDim);
            try
            {
                returnVal.xDim          = frame.xDim;
                returnVal.yDim          = frame.yDim;
                // Data is cloned so the output frame owns its own array. A null Data throws here,
                // and the catch returns null, so that frame is dropped.
                returnVal.Data          = (double[])frame.Data.Clone();
                // TimeStamp travels as the long produced by DateTime.ToBinary. FromBinary restores
                // both the ticks and the DateTimeKind, and the reverse converter uses ToBinary, so
                // the value round-trips exactly.
                returnVal.TimeStamp     = DateTime.FromBinary(frame.TimeStamp);

                // Each FrameType maps to the VistaControl value of the same name; an unmatched
                // value leaves Type as the new frame had it after construction.
                switch (frame.Type)
                {
                    case (FrameType.Angle): 
                        returnVal.Type  = VistaControl.Documents.FrameType.Angle;
                        break;
                    case (FrameType.Default): 
                        returnVal.Type  = VistaControl.Documents.FrameType.Default;
                        break;
                    case (FrameType.None): 
                        returnVal.Type  = VistaControl.Documents.FrameType.None;
                        break;
                    case (FrameType.Number): 
                        returnVal.Type  = VistaControl.Documents.FrameType.Number;
                        break;
                    case (FrameType.Position): 
                        returnVal.Type  = VistaControl.Documents.FrameType.Position;
                        break;
                    case (FrameType.Temperature): 
                        returnVal.Type  = VistaControl.Documents.FrameType.Temperature;
                        break;
                    case (FrameType.Wavelength): 
                        returnVal.Type  = VistaControl.Documents.FrameType.Wavelength;
                        break;
                    default: break;
                }

                returnVal.ValueAngle        = frame.ValueAngle;
                returnVal.ValueNumber       = frame.ValueNumber;
                returnVal.ValuePosition     = frame.ValuePosition;
                returnVal.ValueTemperature  = frame.ValueTemperature;
                returnVal.ValueWavelength   = frame.ValueWavelength;

                // DataType is read from the parent document, so every frame of one document gets
                // the same value. Values other than Double, Gray16 and RGB36 leave the frame's own
                // default.
                switch (parentDoc.DataType)
                {
                    case (DataType.Double): 
                        returnVal.DataType  = VistaControl.Documents.DataType.Double;
                        break;
                    case (DataType.Gray16): 
                        returnVal.DataType  = VistaControl.Documents.DataType.Gray16;
                        break;
                    case (DataType.RGB36): 
                        returnVal.DataType  = VistaControl.Documents.DataType.RGB36;
                        break;
                    default: break;
                }

                returnVal.Data          = (double[])frame.Data.Clone();
                
                return returnVal;
            }
            catch (Exception ex) { return null; }
        }

        /// <summary>
        /// Converts unit type from 'PeldaRa.Library' to 'VistaControl.Document' format.
        /// </summary>
        /// <param name="unit"><see cref="PeldaRa.Library.Math.Unit"/></param>
        /// <returns>Returns unit as <see cref="VistaControl.Math.Unit"/></returns>
        private static VistaControl.Math.Unit ConvertUnit(PeldaRa.Library.Math.Unit unit)
        {
            // Five units map by name, and every other value becomes Pixel. The reverse mapper
            // sends unmatched values to Manual instead, so a VistaControl Pixel unit read back
            // through it becomes Manual.
            switch (unit)
            {
                case (PeldaRa.Library.Math.Unit.Nanometer):        return VistaControl.Math.Unit.Nanometer;
                case (PeldaRa.Library.Math.Unit.absWavenumber):    return VistaControl.Math.Unit.absWavenumber;
                case (PeldaRa.Library.Math.Unit.relWavenumber):    return VistaControl.Math.Unit.relWavenumber;
                case (PeldaRa.Library.Math.Unit.ElectronVolt):     return VistaControl.Math.Unit.ElectronVolt;
                case (PeldaRa.Library.Math.Unit.Manual):           return VistaControl.Math.Unit.Manual;
                default:                                            return VistaControl.Math.Unit.Pixel;
            }
        }

        /// <summary>
        /// Converts calibration type from 'PeldaRa.Library' to 'VistaControl.Document'.
        /// </summary>
        /// <param name="type"><see cref="PeldaRa.Library.Math.Calibration.Static.CalibType"/></param>
        /// <returns>Returns unit as <see cref="VistaControl.Documents.CalibType"/></returns>
        private static VistaControl.Documents.CalibType ConvertCalibType(CalibType type)
        {
            // Only Linear, Polynomial and ValueArray keep their meaning; Counts, Points,
            // ByExperiment, Standard and any unlisted value all become Counts. For example, Points
            // is written as Counts and reads back as Counts, so the original type cannot be
            // recovered.
            switch (type)
            {
                case (CalibType.Counts):            return VistaControl.Documents.CalibType.Counts;
                case (CalibType.Points):            return VistaControl.Documents.CalibType.Counts;
                case (CalibType.ByExperiment):      return VistaControl.Documents.CalibType.Counts;
                case (CalibType.Standard):          return VistaControl.Documents.CalibType.Counts;
                case (CalibType.Linear):            return VistaControl.Documents.CalibType.Linear;
                case (CalibType.Polynomial):        return VistaControl.Documents.CalibType.Polynomial;
                case (CalibType.ValueArray):        return VistaControl.Documents.CalibType.ValueArray;
                default:                            return VistaControl.Documents.CalibType.Counts;
            }
        }

        /// <summary>
        /// Converts DocumentFile from 'VistaControl.Documents' format to 'PeldaRa.Library' 'PeldaRa.Document.Serializable'  format
        /// </summary>
        /// <param name="docFile"><see cref="VistaControl.Documents.DocumentFile"/></param>
        /// <returns>Returns document file as 'PeldaRa.Document.Serializable.DocumentFile'.</returns>
        public static DocumentFile ConvertDocumentFile(VistaControl.Documents.DocumentFile docFile)
        {
            // Filename is carried over from the source, but SaveTime is the current time as a
            // string, not the source file's save time.
            DocumentFile convDocFile = new DocumentFile() { Filename = docFile.Filename };
            convDocFile.SaveTime = DateTime.Now.ToString();

            Info info = new Info();
            // Info.Groups can be passed by ref only because it is a field, and it is filled in
            // place.
            ConvertInfoList(docFile.FileInfo, ref info.Groups);
            convDocFile.FileInfo = info;

            foreach (VistaControl.Documents.Document document in docFile.Documents)
            {
                Document convDoc = ConvertDocument(document);
                // Each converted document and its three calibrations receive back-references to
                // their owners, which the conversion itself does not set.
                convDoc.DocFile = convDocFile;
                convDoc.xCalibration.document = convDoc;
                // The X display array is computed only after the calibration's document link is
                // set, so the calculation runs with the calibration already attached. Y and Z get
                // no display array here.
                convDoc.xCalibration.DisplayArray = convDoc.xCalibration.GetArrayByValueArray(false); 
                convDoc.yCalibration.document = convDoc;
                convDoc.zCalibration.document = convDoc;
                convDocFile.Documents.Add(convDoc);
            }

            return convDocFile;
        }

        /// <summary>
        /// Converts Document from 'VistaControl.Documents' to 'PeldaRa.Library' format
        /// </summary>
        /// <param name="doc"><see cref="VistaControl.Documents.Document"/></param>
        /// <returns>Returns document as 'PeldaRa.Document.Serializable.Document' or null if an exception occurs</returns>
        private static Document ConvertDocument(VistaControl.Documents.Document doc)
        {
            Document convDoc = new Document();
            try
            {
                // Calibrations are looked up by axis rather than by position. An axis with no
                // calibration leaves whatever the new Document already holds for it.
                VistaControl.Documents.Calibration calibX = doc.GetCalibration(VistaControl.Documents.Axis.X);
                VistaControl.Documents.Calibration calibY = doc.GetCalibration(VistaControl.Documents.Axis.Y);
                VistaControl.Documents.Calibration calibZ = doc.GetCalibration(VistaControl.Documents.Axis.Z);
                // X uses the separate xCalibration type, built by Convert_xCalibration with the
                // same field copying as ConvertCalibration. A failed conversion assigns null.
                if (calibX != null) convDoc.xCalibration = Convert_xCalibration(calibX);
                if (calibY != null) convDoc.yCalibration = ConvertCalibration(calibY);
                if (calibZ != null) convDoc.zCalibration = ConvertCalibration(calibZ);

                Info info = new Info();
                ConvertInfoList(doc.Info, ref info.Groups);
                convDoc.Info = info;

                // As in the forward direction, frames that fail to convert come back null and are
                // skipped.
                foreach (VistaControl.Documents.Frame frame in doc.Frames)
                {
                    Frame newFrame = ConvertFrame(frame, doc);
                    if (newFrame != null)
                        convDoc.Frames.Add(newFrame);
                }
                // Child documents recurse without a depth limit, and a child that fails to convert
                // is dropped rather than failing its parent.
                foreach (VistaControl.Documents.Document childDoc in doc.Children)
                {
                    Document newDoc = ConvertDocument(childDoc);
                    if (newDoc != null)
                        convDoc.ChildDocuments.Add(newDoc);
                }
                convDoc.Comments = doc.Comments;

                return convDoc;
            }
            catch (Exception ex)
            {
                // Any exception returns null for the whole document, including its frames and
                // children.
                return null;
            }
        }

        /// <summary>
        /// Converts list of infomation groups
        /// </summary>
        /// <param name="groups">The source list of groups to convert</param>
        /// <param name="destination"> group to PeldaRa.Document.Serializable</param>
        private static void ConvertInfoList(List<VistaControl.Documents.Info.Group> groups, ref List<Serializable.Group> destination)
        {
            foreach (VistaControl.Documents.Info.Group group in groups)
            {
                destination.Add(ConvertInfoGroup(group));
            }
        }

        private static Serializable.Group ConvertInfoGroup(VistaControl.Documents.Info.Group group)
        {
            // Only Name is set on the group itself, so group visibility is not carried in this
            // direction, while items keep theirs.
            Serializable.Group newGroup = new Serializable.Group();
            newGroup.Name = group.Name;
            // A failure partway keeps the items and subgroups already added, and the group is
            // still returned.
            try
            {
                foreach (VistaControl.Documents.Info.Item item in group.Items)
                {
                    newGroup.Items.Add(new Serializable.Item(item.Name, item.Value, item.IsVisible));
                }

                foreach (VistaControl.Documents.Info.Group g in group.Groups)
                {
                    newGroup.Groups.Add(ConvertInfoGroup(g));
                }
            }
            catch (Exception)
            {

            }

            return newGroup;
        }

        private static Calibration ConvertCalibration(VistaControl.Documents.Calibration calib)
        {
            Calibration returnVal = new Calibration();
            try
            {
                returnVal.DisplayUnit           = ConvertUnit(calib.DisplayUnit);
                returnVal.Unit                  = ConvertUnit(calib.Unit);
                returnVal.LaserWave             = calib.LaserWave;
                returnVal.Label                 = calib.Label;
                returnVal.Type                  = ConvertCalibType(calib.Type);
                // Arrays are cloned as in the forward converter, so the result owns its own
                // copies.
                if (calib.ValueArray != null)
                    returnVal.ValueArray = (double[])calib.ValueArray.Clone();
                if (calib.InterpolationPointArray != null)
                    returnVal.InterpolationPointArray = ObjectClone.Clone(calib.InterpolationPointArray);

                return returnVal;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Copies the same fields as ConvertCalibration, but builds an xCalibration, so the X axis
        /// gets its own type.
        /// </summary>
        private static xCalibration Convert_xCalibration(VistaControl.Documents.Calibration calib)
        {
            xCalibration returnVal = new xCalibration();
            try
            {
                returnVal.DisplayUnit = ConvertUnit(calib.DisplayUnit);
                returnVal.Unit = ConvertUnit(calib.Unit);
                returnVal.LaserWave = calib.LaserWave;
                returnVal.Label = calib.Label;
                returnVal.Type = ConvertCalibType(calib.Type);
                if (calib.ValueArray != null)
                    returnVal.ValueArray = (double[])calib.ValueArray.Clone();
                if (calib.InterpolationPointArray != null)
                    returnVal.InterpolationPointArray = ObjectClone.Clone(calib.InterpolationPointArray);

                return returnVal;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Converts frame from 'VistaControl.Documents' to 'PeldaRa.Library' format
        /// </summary>
        /// <param name="frame">Frame to convert</param>
        /// <param name="parentDoc"> <see cref="VistaControl.Documents.Document"/> parent informations</param>
        /// <returns>Returns 'PeldaRa.Document.Serializable.Frame' object or null if an exception occurs.</returns>
        private static Frame ConvertFrame(VistaControl.Documents.Frame frame, VistaControl.Documents.Document parentDoc)
        {
            // Mirrors the forward frame converter, but no DataType is set, and TimeStamp goes back
            // to a long with ToBinary. A null Data throws and yields null.
            Frame returnVal = new Frame(frame.xDim, frame.yDim);
            try
            {
                returnVal.xDim = frame.xDim;
                returnVal.yDim = frame.yDim;
                returnVal.Data = (double[])frame.Data.Clone();
                returnVal.TimeStamp = frame.TimeStamp.ToBinary();

                switch (frame.Type)
                {
                    case (VistaControl.Documents.FrameType.Angle): returnVal.Type = FrameType.Angle; break;
                    case (VistaControl.Documents.FrameType.Default): returnVal.Type = FrameType.Default; break;
                    case (VistaControl.Documents.FrameType.None): returnVal.Type = FrameType.None; break;
                    case (VistaControl.Documents.FrameType.Number): returnVal.Type = FrameType.Number; break;
                    case (VistaControl.Documents.FrameType.Position): returnVal.Type = FrameType.Position; break;
                    case (VistaControl.Documents.FrameType.Temperature): returnVal.Type = FrameType.Temperature; break;
                    case (VistaControl.Documents.FrameType.Wavelength): returnVal.Type = FrameType.Wavelength; break;
                    default: break;
                }

                returnVal.ValueAngle = frame.ValueAngle;
                returnVal.ValueNumber = frame.ValueNumber;
                returnVal.ValuePosition = frame.ValuePosition;
                returnVal.ValueTemperature = frame.ValueTemperature;
                returnVal.ValueWavelength = frame.ValueWavelength;

                returnVal.Data = (double[])frame.Data.Clone();

                return returnVal;
            }
            catch (Exception ex) { return null; }
        }

        /// <summary>
        /// Converts unit type from 'to 'VistaControl.Document' to 'PeldaRa.Library'  format.
        /// </summary>
        /// <param name="unit"><see cref="VistaControl.Math.Unit"/></param>
        /// <returns>Returns unit as <see cref="PeldaRa.Library.Math.Unit"/></returns>
        private static PeldaRa.Library.Math.Unit ConvertUnit(VistaControl.Math.Unit unit)
        {
            // Unmatched values, including Pixel, map to Manual, whereas the forward mapper uses
            // Pixel as its default.
            switch (unit)
            {
                case (VistaControl.Math.Unit.Nanometer):        return PeldaRa.Library.Math.Unit.Nanometer;
                case (VistaControl.Math.Unit.absWavenumber):    return PeldaRa.Library.Math.Unit.absWavenumber;
                case (VistaControl.Math.Unit.relWavenumber):    return PeldaRa.Library.Math.Unit.relWavenumber;
                case (VistaControl.Math.Unit.ElectronVolt):     return PeldaRa.Library.Math.Unit.ElectronVolt;
                case (VistaControl.Math.Unit.Manual):           return PeldaRa.Library.Math.Unit.Manual;
                default:                                        return PeldaRa.Library.Math.Unit.Manual;
            }
        }

        /// <summary>
        /// Converts calibration type from 'VistaControl.Documents' to 'PeldaRa.Library'  format 
        /// </summary>
        /// <param name="type"><see cref="VistaControl.Documents.CalibType"/></param>
        /// <returns>Returns unit as <see cref="PeldaRa.Library.Math.Calibration.Static.CalibType"/></returns>
        private static CalibType ConvertCalibType(VistaControl.Documents.CalibType type)
        {
            // Four values map one-to-one, and anything else becomes Counts.
            switch (type)
            {
                case (VistaControl.Documents.CalibType.Counts):     return CalibType.Counts;
                case (VistaControl.Documents.CalibType.Linear):     return CalibType.Linear;
                case (VistaControl.Documents.CalibType.Polynomial): return CalibType.Polynomial;
                case (VistaControl.Documents.CalibType.ValueArray): return CalibType.ValueArray;
                default:                                            return CalibType.Counts;
            }
        }
    }
}
