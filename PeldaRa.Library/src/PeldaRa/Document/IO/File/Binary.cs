using System;
using PeldaRa.Document.Serializable;
using System.IO;
using PeldaRa.Document.IO.File;


namespace PeldaRa.Document.IO.File
{
    /// <summary>
    /// A class manage all tasks around saving a document as a *.vista file.
    /// </summary>
    public class Binary
    {
        /// <summary>
        /// Saves the document file to a binary format
        /// </summary>
        /// <param name="docFile">The document file in 'PeldaRa.Library' format . <see cref="PeldaRa.Document.Serializable.DocumentFile"/></param>
        /// <param name="filename">Source Filename</param>
        /// <param name="AppendMode">True if frames should added to the file at the end of acquisition, false if every frame should saved seperated</param>
        /// <returns>True if the file was saved, otherwise false</returns>
        public static bool SaveAsBinaryFile(DocumentFile docFile, string filename, bool AppendMode = false)
        {
            try
            {
                docFile.Filename = filename;
                // Conversion can drop frames or documents that failed to convert, and the save
                // still reports true.
                VistaControl.Documents.DocumentFile iDocFile = Converter.ConvertDocumentFile(docFile);
                iDocFile.Filename = filename;
                iDocFile.AppendMode = AppendMode;

                // Dependencies are checked before the file is written.
                iDocFile.CheckDependencies();
                iDocFile.SaveAsBinaryFile(filename);

                return true;
            }
            catch (Exception ex)
            {
                // Any failure during conversion or writing is swallowed and reported only as
                // false.
                return false;
            }
        }

        /// <summary>
        /// Saves the document file to a binary format
        /// </summary>
        /// <param name="docFile">The document file in VistaControl.Documents format . <see cref="VistaControl.Documents.DocumentFile"/></param>
        /// <param name="filename">Source Filename</param>
        /// <param name="AppendMode">True if frames should added to the file at the end of acquisition, false if every frame should saved seperated</param>
        /// <returns>True if the file was saved, otherwise false</returns>
        public static bool SaveAsBinaryFile(VistaControl.Documents.DocumentFile docFile, string filename, bool AppendMode = false)
        {
            try
            {
                docFile.Filename = filename;
                // This overload changes the Filename and AppendMode of the caller's document file.
                docFile.AppendMode = AppendMode;
                docFile.CheckDependencies();
                docFile.SaveAsBinaryFile(filename);

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// Adds a frame to an existing *.vista file.
        /// </summary>
        /// <param name="filename">Source Filename</param>
        /// <param name="frame">The frame to append (<see cref="VistaControl.Documents.Frame"/>)</param>
        /// <returns>True if the frame was appended, otherwise false</returns>
        public static bool AddFrameToBinaryFile(string filename, VistaControl.Documents.Frame frame)
        {
            // The result comes directly from Frame.AppendToFile; exceptions are not caught here.
            return frame.AppendToFile(filename);
        }

        /// <summary>
        /// Reads a *vista file and converts it.
        /// </summary>
        /// <param name="filename">Source Filename</param>
        /// <returns>(<see cref="PeldaRa.Document.Serializable.DocumentFile"/>)</returns>
        public static DocumentFile LoadFromBinaryFile(string filename)
        {
            VistaControl.Documents.DocumentFile iDocFile = VistaControl.Documents.DocumentFile.LoadFromBinaryFile(filename);
            DocumentFile peldaraDocFile = Converter.ConvertDocumentFile(iDocFile);

            return peldaraDocFile;
        }
    }
}
