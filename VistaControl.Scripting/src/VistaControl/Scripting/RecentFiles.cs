/*
 * Keeps a most-recent-first list of file paths that is saved and loaded as XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VistaControl.Library.File;

namespace VistaControl.Scripting
{
    public class RecentFiles
    {
        #region Properties
        public List<string> RecentFileList = new List<string>();
        #endregion
        #region Methods

        void AddFile(string filename)
        {
            RecentFileList.Insert(0, filename);
        }

        /// <summary>
        /// Removes the first matching entry, then inserts the path at index 0. For [a, b, c],
        /// SetActive(b) gives [b, a, c] and SetActive(d) gives [d, a, b, c]. The list has no size
        /// limit.
        /// </summary>
        public void SetActive(string filename)
        {
            for (int i = 0; i < RecentFileList.Count; i++)
            {
                if (RecentFileList[i] == filename)
                {
                    RecentFileList.RemoveAt(i);
                    break;
                }
            }
            AddFile(filename);
        }

        /// <summary>
        /// Never returns null: a missing file, a read error or bad XML gives an empty list. Loaded
        /// paths are kept in order only if the file still exists and the path was not already
        /// added.
        /// </summary>
        public static RecentFiles LoadFromFile(string filename)
        {
            try
            {
                var rf = XmlFile.LoadFromFile<RecentFiles>(filename);
                if (rf == null) return new RecentFiles();
                RecentFiles rf1 = new RecentFiles();
                foreach (string s in rf.RecentFileList)
                {
                    if (System.IO.File.Exists(s))
                        if (!rf1.RecentFileList.Contains(s))
                            rf1.RecentFileList.Add(s);

                }
                return rf1;
            }
            catch (Exception)
            {
                return new RecentFiles();
            }
        }

        public bool SaveToFile(string filename)
        {
            return XmlFile.SaveToFile<RecentFiles>(filename, this);
        }
        #endregion

    }
}
