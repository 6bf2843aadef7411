/*
 * Holds a firmware name and detail text, both of which are required, and pulls an optional major
 * and minor version number out of the detail.
 */
namespace TorleTo.ExperimentControl
{
    #region Namespace Imports

    using System;
    using System.Globalization;
    using System.Text.RegularExpressions;

    #endregion

    public class FirmwareDetail
    {
        #region Constructors

        public FirmwareDetail(string name, string detail)
        {
            // The null checks run before the empty checks, so a null argument raises
            // ArgumentNullException and an empty string raises ArgumentException.
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            if (detail == null)
            {
                throw new ArgumentNullException("detail");
            }
            if (name == string.Empty)
            {
                throw new ArgumentException("The name of firmware cannot be empty.", "name");
            }
            if (detail == string.Empty)
            {
                throw new ArgumentException("The detail of firmware cannot be empty.", "detail");
            }

            Name = name;
            Detail = detail;

            // Takes the first run of digits, dot, digits anywhere in the detail; for example "Rev
            // 2.15 build 7" gives 2 and 15, and "1.2.3" gives 1 and 2. With no match, both
            // versions stay null.
            Match versionMatch = Regex.Match(Detail, @"\s*(\d+)\.(\d+)\s*", RegexOptions.CultureInvariant);
            if (versionMatch.Success)
            {
                MajorVersion = int.Parse(versionMatch.Groups[1].Value, CultureInfo.InvariantCulture);
                MinorVersion = int.Parse(versionMatch.Groups[2].Value, CultureInfo.InvariantCulture);
            }
        }

        #endregion

        #region Public Properties

        public string Name { get; private set; }

        public int? MajorVersion { get; private set; }

        public int? MinorVersion { get; private set; }

        public string Detail { get; private set; }
        #endregion
    }
}
