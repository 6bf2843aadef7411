/*
 * Holds one named, numbered choice of an enumerated camera feature, with helpers that check an
 * array of them and search it by name or by value.
 */
using System;

namespace DetectorAndorCMOS
{
    [Serializable]
    public class EnumerationObject
    {
        public string Name = "";
        public int Value = 0;

        /// <summary>
        /// Determine if an array of enumerations has a valid length
        /// </summary>
        /// <param name="es"></param>
        /// <returns></returns>
        public static bool IsValidArray(EnumerationObject[] es)
        {
            // True only for a non-null array with at least one entry.
            if (es == null || es.Length < 1)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Exact, case-sensitive name match; arr must not be null, since it is iterated without a
        /// check.
        /// </summary>
        public static bool Contains(EnumerationObject[] arr, string s)
        {
            foreach (EnumerationObject f in arr)
            {
                if (f.Name == s)
                    return true;
            }
            return false;
        }

        public static bool Contains(EnumerationObject[] arr, int val)
        {
            foreach (EnumerationObject f in arr)
            {
                if (f.Value == val)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Formats as name and value separated by a semicolon, for example Fast;2.
        /// </summary>
        public string ToString()
        {
            return Name + ";" + Value;
        }
    }
}
