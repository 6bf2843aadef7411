/*
 * Filename helpers that validate paths, strip extensions and read text files, reporting failures
 * as false or null instead of exceptions.
 */
using System.IO;

namespace PeldaRa.Library.Tools
{
	public class File
    {
        /// <summary>
        /// Splits the path with FileInfo and checks the name and directory parts against the
        /// platform's invalid character sets. Any exception, from a malformed path or a missing
        /// directory part, yields false.
        /// </summary>
        public static bool IsValidFilename(string filename)
        {
            if (filename == null || filename == "")
                return false;

            try
            {
                FileInfo fileInfo = new FileInfo(filename);
                string directory = fileInfo.DirectoryName;
                string name = fileInfo.Name;

                char[] invalidPathChars = Path.GetInvalidPathChars();
                char[] invalidFileChars = Path.GetInvalidFileNameChars();

                if (name.IndexOfAny(invalidFileChars) < 0 && directory.IndexOfAny(invalidPathChars) < 0)
                    return true;

                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// For C:\data\scan.tif this returns C:\data\scan, or scan when addPath is false; the
        /// directory always gets a trailing backslash.
        /// </summary>
        public static string GetFilenameWithoutExtension(string filename, bool addPath = true)
        {
            if (filename == null || filename == "")
                return null;

            try
            {
                FileInfo fileInfo = new FileInfo(filename);
                string directory = fileInfo.DirectoryName;
                string name = fileInfo.Name.Substring(0, fileInfo.Name.Length - fileInfo.Extension.Length);

                if (!directory.EndsWith("\\"))
                    directory += "\\";

                if (addPath)
                    return directory + name;
                else
                    return name;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns null for an empty name, a missing file or any read error.
        /// </summary>
        public static string LoadTextFile(string filename)
        {
            if (string.IsNullOrEmpty(filename))
                return null;

            if (!System.IO.File.Exists(filename))
                return null;

            try
            {
                return System.IO.File.ReadAllText(filename);
            }
            catch
            {
                return null;
            }
        }
	}
}
