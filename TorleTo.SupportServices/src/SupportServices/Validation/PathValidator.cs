using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace TorleTo.SupportServices.Validation
{
    /// <summary>
    /// Provides methods for validating paths.
    /// </summary>
    public class PathValidator
    {
        // A format string for checking a path for a required extension at
        // the end of the path.  The captured group (0) must be formatted with
        // the extension, which follows a period character. The extension is
        // compared case insensitively.
        private const string extensionPatternFormat_ = @"\.(?i:{0})$";

        // The configured path validation rules.
        private PathValidationRules rules_;

        // The configured extension - enforced if not String.Empty.
        private string extension_ = String.Empty;

        /// <summary>
        /// A sealed path validator that only compares the path against
        /// regular expressions that check for malformed paths and does not
        /// enforce any extension.
        /// </summary>
        private static readonly PathValidator default_;

        /// <summary>
        /// A sealed path validator that only compares the path against
        /// regular expressions that check for malformed paths, and ensures
        /// the extension related to SPE files, which is ".spe".
        /// </summary>
        private static readonly PathValidator defaultDataFile_;

        /// <summary>
        /// Regular expression that checks for full paths.
        /// </summary>
        private static readonly Regex fullPathRegEx_;

        /// <summary>
        /// Regular expression that checks for directories.
        /// </summary>
        private static readonly Regex directoryRegEx_;

        /// <summary>
        /// Regular expression that checks for file names .
        /// </summary>
        private static readonly Regex fileNameRegEx_;

        /// <summary>
        /// Regular expression that checks for drive specification.
        /// </summary>
        private static readonly Regex driveRegEx_;

        /// <summary>
        /// Characters which are invalid in Windows paths and are visible.
        /// </summary>
        private static readonly ReadOnlyCollection<char> invalidVisibleCharacters_;

        /// <summary>
        /// Initializes the shared validators, regular expressions and
        /// invalid character list.
        /// </summary>
        static PathValidator()
        {
            // Both shared instances are built with seal set to true, so any attempt to change
            // their Rules or Extension throws InvalidOperationException; callers who need other
            // settings must construct their own validator.
            default_ = new PathValidator(PathValidationRules.None, "", true);
            defaultDataFile_ = new PathValidator(PathValidationRules.None, "spe", true);

            // These are the visible characters excluded by the character classes below; the
            // regular expressions additionally reject carriage return and line feed.
            invalidVisibleCharacters_ = new List<char>
            {
                '\\', '/', ':', '*', '?', '"', '<', '>', '|'
            }.AsReadOnly();

            // A full path is a drive letter and colon, or two backslashes and a host name,
            // followed by at least one backslash-separated segment; "C:\a" matches, while "C:\"
            // and "C:\a\" do not, because every segment needs one or more valid characters.
            fullPathRegEx_ = new Regex(
                @"^(?:[a-zA-Z]:|\\\\[^\\/:*?""<>|\r\n]+)(?:\\[^\\/:*?""<>|\r\n]+)+$");

            // Unlike the full path pattern, a directory may also be a bare root with one trailing
            // backslash, so "C:\" matches, but "C:\a\" still does not.
            directoryRegEx_ = new Regex(
                @"^(?:[a-zA-Z]:|\\\\[^\\/:*?""<>|\r\n]+)(?:(?:\\[^\\/:*?""<>|\r\n]+)+|\\)$");

            // A file name is one or more characters with no separator or reserved character, so
            // "a.spe" matches and "dir\a.spe" does not; whitespace-only names are rejected
            // separately in ValidateString.
            fileNameRegEx_ = new Regex(@"^[^\\/:*?""<>|\r\n]+$");

            // The pattern is anchored only at the start, so it just checks the drive prefix and
            // leaves the rest of the string to the other expressions.
            driveRegEx_ = new Regex(@"^[a-zA-Z]:");
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PathValidator"/>
        /// class.
        /// </summary>
        /// <param name="rules">
        /// Additional <see cref="PathValidationRules"/> to be enforced on
        /// paths checked by the new instance.
        /// </param>
        /// <param name="extension">
        /// A required extension to be enforced on paths checked by the new
        /// instance; if <see cref="System.String.Empty"/> the extension
        /// is not enforced (the default).
        /// </param>
        /// <param name="seal">
        /// Whether to seal the new instance during object initialization.
        /// </param>
        /// <returns>
        /// A new instance of the <see cref="PathValidator"/> class with the
        /// <see cref="Rules"/> and <see cref="Extension"/> properties set to
        /// the supplied values, and the <see cref="IsSealed"/> property
        /// set to <see lanword="true"/> if <paramref name="seal"/> was
        /// specified.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="extension"/> is <see langword="null"/> (Nothing
        /// in Visual Basic .NET).
        /// </exception>
        public PathValidator(PathValidationRules rules = PathValidationRules.None, string extension = "",
            bool seal = false)
        {
            // Both setters run before sealing, because once Seal has been called they throw
            // InvalidOperationException.
            Rules = rules;
            Extension = extension;

            if (seal)
                Seal();
        }

        /// <summary>
        /// Gets or sets the <see cref="PathValidationRules"/> instance
        /// checked by the <see cref="ValidateFullPath"/> and
        /// <see cref="ValidateDirectory"/> methods.
        /// </summary>
        /// <value>
        /// A bitwise combination of <see cref="PathValidationRules"/>
        /// enumeration members. The default is
        /// <see cref="PathValidationRules.None"/>.
        /// </value>
        /// <exception cref="System.InvalidOperationException">
        /// <see cref="IsSealed"/> is <see langword="true"/>.
        /// </exception>
        public PathValidationRules Rules
        {
            get { return rules_; }

            set
            {
                if (IsSealed)
                    throw new InvalidOperationException("PathValidator is sealed.");

                // Assigning an unchanged value is a no-op, but the sealed check above still runs
                // first, so even an identical assignment on a sealed instance throws.
                if (rules_ == value)
                    return;

                rules_ = value;
            }
        }

        /// <summary>
        /// Gets or sets a string value indicating the required extension, if
        /// any, checked by the current instance when validating full paths.
        /// </summary>
        /// <value>
        /// A string value (without the "." prefix) indicating the required
        /// extension for paths.  The default is <see cref="String.Empty"/>,
        /// which indicates that no extension is required.
        /// </value>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="value"/> is <see langword="null"/> (Nothing in
        /// Visual Basic .NET).
        /// </exception>
        /// <exception cref="System.InvalidOperationException">
        /// <see cref="IsSealed"/> is <see langword="true"/>.
        /// </exception>
        /// <remarks>
        /// Sealed instances without a required extension and with the
        /// extension "spe" are available via the <see cref="Default"/> and
        /// <see cref="DefaultDataFile"/> properties, respectively.
        /// </remarks>
        public string Extension
        {
            get { return extension_; }

            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");

                if (IsSealed)
                    throw new InvalidOperationException("PathValidator is sealed.");

                // Leading periods are removed, so ".spe", "..spe" and "spe" all store "spe"; a
                // value made only of periods becomes empty and turns extension checking off.
                value = value.TrimStart('.');
                if (extension_ == value)
                    return;

                extension_ = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the current instance is sealed.
        /// </summary>
        /// <value>
        /// <see langword="true"/> if the current instance is sealed; otherwise
        /// <see langword="false"/>.
        /// </value>
        /// <remarks>
        /// Calling the <see cref="Seal"/> method seals a given instance.
        /// </remarks>
        public bool IsSealed
        {
            get;
            private set;
        }

        /// <summary>
        /// Seals the current instance.
        /// </summary>
        /// <remarks>
        /// Once sealed, the properties of the current instance are read-only.
        /// </remarks>
        public void Seal()
        {
            IsSealed = true;
        }

        /// <summary>
        /// Validates a full path according to the configuration of the
        /// current instance.
        /// </summary>
        /// <param name="fullPath">
        /// A full path that may or may not exist. Although relative paths
        /// may be passed, this method will likely report failure.
        /// </param>
        /// <returns>
        /// An enumeration of <see cref="PathError"/> constants that indicate
        /// how the specified full path and extension failed validation, or
        /// <see langword="null"/> if validation succeeded.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="fullPath"/> is <see langword="null"/> (Nothing in
        /// Visual Basic .NET).
        /// </exception>
        /// <remarks>
        /// This method fails with <see cref="PathError.MalformedPath"/> if
        /// the path is not the form driveletter:\[subdir\]filename or
        /// \\hostname[\subdir]\filename, where subdir is
        /// minimally a one-character subdirectory in the path.  If any
        /// invalid characters are used, the path is also considered malformed;
        /// any valid extended characters in the path must still pass by virtue
        /// of the regular expression check.
        /// </remarks>
        public IEnumerable<PathError> ValidateFullPath(string fullPath)
        {
            if (fullPath == null)
                throw new ArgumentNullException("fullPath");

            List<PathError> errors = null;

            // A malformed path returns at once with only MalformedPath; the network and
            // file-system probes never run on a string that could confuse DriveInfo or Uri.
            if (!ValidateString(fullPath, fullPathRegEx_, ref errors))
                return errors;

            // The network check runs even when the extension is wrong, so a single call can report
            // both IsNetworkPath and ExtensionMissing.
            ValidateNetworkPath(fullPath, ref errors);

            bool extensionIsValid = ValidateExtension(fullPath, ref errors);

            // If Extension is not satisfied, subsequent filesystem checks
            // can cause hangs on non-responding systems.
            if (extensionIsValid)
                ValidateFullPathExistence(fullPath, ref errors);

            // The result is null rather than an empty list when every check passes, so callers
            // compare with null to detect success.
            return errors;
        }

        /// <summary>
        /// Validates a directory according to the configuration of the
        /// current instance.
        /// </summary>
        /// <param name="directory">
        /// A directory that may or may not exist. Although relative paths
        /// may be passed, this method will likely report failure.
        /// </param>
        /// <returns>
        /// An enumeration of <see cref="PathError"/> constants that indicate
        /// how the specified directory failed validation, or
        /// <see langword="null"/> if validation succeeded.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="directory"/> is <see langword="null"/> (Nothing in
        /// Visual Basic .NET).
        /// </exception>
        /// <remarks>
        /// This method fails with <see cref="PathError.MalformedPath"/> if
        /// the directory is not the form driveletter:\[subdir[\subdir]] or
        /// \\hostname[\subdir].  If any invalid characters
        /// are used, the path is also considered malformed; any valid extended
        /// characters in the path must still pass by virtue of the regular
        /// expression check.
        /// </remarks>
        public IEnumerable<PathError> ValidateDirectory(string directory)
        {
            if (directory == null)
                throw new ArgumentNullException("directory");

            List<PathError> errors = null;

            // Bare roots such as "C:\" pass this stage and then go on to the network and existence
            // checks.
            if (!ValidateString(directory, directoryRegEx_, ref errors))
                return errors;

            ValidateNetworkPath(directory, ref errors);
            ValidateDirectoryExistence(directory, ref errors);

            return errors;
        }

        /// <summary>
        /// Validates a file name according to the configuration of the
        /// current instance.
        /// </summary>
        /// <param name="fileName">
        /// A file name that may or may not exist.
        /// </param>
        /// <returns>
        /// An enumeration of <see cref="PathError"/> constants that indicate
        /// how the specified file name and extension failed validation, or
        /// <see langword="null"/> if validation succeeded.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="fileName"/> is <see langword="null"/> (Nothing in
        /// Visual Basic .NET).
        /// </exception>
        /// <remarks>
        /// <para>
        /// This method fails with <see cref="PathError.MalformedPath"/> if
        /// the file name is empty or contains invalid characters; any valid
        /// extended characters in the file name must still pass by virtue of
        /// the regular expression check.
        /// </para>
        /// <para>
        /// This method cannot validate the file existence. You should
        /// determine the existence of a file by other means.
        /// </para>
        /// </remarks>
        public IEnumerable<PathError> ValidateFileName(string fileName)
        {
            if (fileName == null)
                throw new ArgumentNullException("fileName");

            List<PathError> errors = null;

            if (!ValidateString(fileName, fileNameRegEx_, ref errors))
                return errors;

            // Only the shape and the extension are checked here; Rules are never consulted, so
            // MustExist and NetworkNotAllowed have no effect on file names.
            ValidateExtension(fileName, ref errors);

            return errors;
        }

        /// <summary>
        /// Gets a sealed <see cref="PathValidator"/> instance that only
        /// compares a path against a series of regular expressions and
        /// validates path data is not malformed, without requiring an
        /// extension.
        /// </summary>
        /// <value>
        /// A sealed <see cref="PathValidator"/> instance that only
        /// compares a path against a series of regular expressions and
        /// validates path data is not malformed, without requiring an
        /// extension.
        /// </value>
        public static PathValidator Default
        {
            get { return default_; }
        }

        /// <summary>
        /// Gets a sealed <see cref="PathValidator"/> instance that compares a
        /// path against a series of regular expressions, validates path
        /// data is not malformed, and enforces an extension related data
        /// files - ".spe".
        /// </summary>
        /// <value>
        /// A sealed <see cref="PathValidator"/> instance that compares a
        /// path against a series of regular expressions, validates path
        /// data is not malformed, and enforces an extension related data
        /// files - ".spe".
        /// </value>
        public static PathValidator DefaultDataFile
        {
            get { return defaultDataFile_; }
        }

        /// <summary>
        /// Gets a <see cref="ReadOnlyCollection{T}"/> containing all
        /// characters known to be invalid in Windows paths and file names,
        /// but which are also presented as ASCII text if displayed.
        /// </summary>
        /// <value>
        /// A <see cref="ReadOnlyCollection{T}"/> containing all
        /// characters known to be invalid in Windows paths and file names,
        /// but which are also presented as ASCII text if displayed.
        /// </value>
        /// <remarks>
        /// This member does not enumerate an exhaustive list of invalid
        /// characters, e.g. control characters; instead, it contains
        /// only those visible characters a malicious user might enter that
        /// may change the path semantics but still allow a valid path once
        /// the characters are removed, e.g. a user tries to navigate
        /// unexpectedly up the hierarchy in a file path using the '..\'
        /// character sequence.
        /// </remarks>
        public static ReadOnlyCollection<char> InvalidVisibleCharacters
        {
            get { return invalidVisibleCharacters_; }
        }

        /// <summary>
        /// Returns a value indicating whether the specified full path
        /// specifies a drive.
        /// </summary>
        /// <param name="fullPath">
        /// The full path to inspect.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if the specified full path is in a valid
        /// format and contains a drive specification and letter; otherwise
        /// <see langword="false"/>.
        /// </returns>
        public static bool CheckFullPathIsDriveFormat(string fullPath)
        {
            // Full-path shape and a drive prefix must both hold, so a UNC path such as
            // "\\host\share\a" returns false.
            return (fullPathRegEx_.IsMatch(fullPath) && driveRegEx_.IsMatch(fullPath));
        }

        /// <summary>
        /// Returns a value indicating whether the specified directory
        /// specifies a drive.
        /// </summary>
        /// <param name="directory">
        /// The directory to inspect.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if the specified directory is in a valid
        /// format and contains a drive specification and letter; otherwise
        /// <see langword="false"/>.
        /// </returns>
        public static bool CheckDirectoryIsDriveFormat(string directory)
        {
            // "C:\" returns true here because the directory pattern accepts a bare root.
            return (directoryRegEx_.IsMatch(directory) && driveRegEx_.IsMatch(directory));
        }

        /// <summary>
        /// Returns a value indicating whether a given directory is a
        /// network directory.
        /// </summary>
        /// <param name="directory">
        /// A directory in any form.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if <paramref name="directory"/> is a
        /// valid directory that is mapped to a network drive, or
        /// refers to another computer directly; otherwise
        /// <see langword="false"/>.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="directory"/> is <see langword="null"/> (Nothing
        /// in Visual Basic .NET).
        /// </exception>
        /// <remarks>
        /// To determine whether a network drive is mapped, the method
        /// uses the <see cref="DriveInfo"/> class and checks
        /// whether <see cref="DriveType.Network"/> is the value of the
        /// <see cref="DriveInfo.DriveType"/> property.
        /// </remarks>
        public static bool IsNetworkDirectory(string directory)
        {
            if (directory == null)
                throw new ArgumentNullException("directory");

            // If the directory isn't valid, it isn't a network directory
            if (Default.ValidateDirectory(directory) != null)
                return false;

            // Only directories that passed the shape check reach this point, so IsNetworkPath
            // always gets either a drive-rooted or a double-backslash string.
            return IsNetworkPath(directory);
        }

        /// <summary>
        /// Returns a value member comparing two paths for equivalency
        /// (ordinal, case-insensitive).
        /// </summary>
        /// <param name="pathA">
        /// A string containing a path.
        /// </param>
        /// <param name="pathB">
        /// A string containing a second path.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if the paths are equal when the case of
        /// their letters is ignored; otherwise
        /// <see langword="false"/>.
        /// </returns>
        public static bool PathsMatch(string pathA, string pathB)
        {
            // Two null arguments compare as equal, and a null compared with any string returns
            // false.
            return String.Equals(pathA, pathB,
                StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Gets an <see cref="IEqualityComparer{T}"/> instance that is based
        /// on ordinal and case insensitivity that is often used for path
        /// comparison equivalency.
        /// </summary>
        /// <value>
        /// An <see cref="IEqualityComparer{T}"/> instance that is based
        /// on ordinal and case insensitivity that is often used for path
        /// comparison equivalency.
        /// </value>
        public static IEqualityComparer<string> PathComparer
        {
            get { return System.StringComparer.OrdinalIgnoreCase; }
        }

        /// <summary>
        /// Splits a full path into its two constituent parts - the directory
        /// and the file name.
        /// </summary>
        /// <param name="fullPath">
        /// The full path.
        /// </param>
        /// <returns>
        /// A 2-tuple of strings containing the directory and file portions of
        /// <paramref name="fullPath"/>, in that order; if
        /// <paramref name="fullPath"/> is <see langword="null"/>,
        /// <see langword="null"/> (Nothing in Visual Basic .NET), or has an
        /// invalid syntax according to the <see cref="Default"/> instance, both
        /// <see cref="Tuple{T1,T2}.Item1"/> and
        /// <see cref="Tuple{T1,T2}.Item2"/> are
        /// <see langword="null"/> (Nothing in Visual Basic .NET).
        /// </returns>
        public static Tuple<string, string> Split(string fullPath)
        {
            // Validation uses Default, so the extension and the existence rules are ignored; any
            // well-formed full path can be split.
            if (fullPath == null || (Default.ValidateFullPath(fullPath) != null))
                return Tuple.Create<string, string>(null, null);

            return Tuple.Create(
                Path.GetDirectoryName(fullPath),
                Path.GetFileName(fullPath));
        }

        /// <summary>
        /// Determines whether a given full path is unique on the
        /// file system and/or among a given set of reserved full
        /// paths.
        /// </summary>
        /// <param name="fullPath">
        /// A full path that does not exist.
        /// </param>
        /// <param name="reservedFullPaths">
        /// An <see cref="IEnumerable{T}"/> containing files that should
        /// be treated as if they exist.
        /// </param>
        /// <param name="exists">
        /// A custom predicate to use in order to determine if a constructed
        /// full path is already reserved.
        /// </param>
        /// <returns>
        /// The unique <paramref name="fullPath"/> on the file system
        /// and <paramref name="reservedFullPaths"/>; if
        /// <paramref name="fullPath"/> was already unique, it is returned;
        /// otherwise a unique name is generated using the rules below.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="fullPath"/> is <see langword="null"/> (Nothing in
        /// Visual Basic .NET).
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// <paramref name="fullPath"/> is malformed.
        /// -or-
        /// <paramref name="reservedFullPaths"/> and
        /// <paramref name="exists"/> were both supplied.
        /// </exception>
        /// <remarks>
        /// <para>
        /// If <paramref name="fullPath"/> is taken, the suffix " - (n)" is
        /// appended to the file name, starting at 2; for example,
        /// "Average - (2).spe".  A tally is maintained until a unique file
        /// name is determined.
        /// </para>
        /// <para>
        /// If <paramref name="exists"/> and
        /// <paramref name="reservedFullPaths"/> are both
        /// <see langword="null"/> (Nothing in Visual Basic .NET), a
        /// full path is considered unique if the
        /// <see cref="File.Exists"/> predicate returns false. If
        /// <paramref name="exists"/> is not
        /// <see langword="null"/>, the <paramref name="exists"/> predicate
        /// determines if a full path is unique. If only
        /// <paramref name="reservedFullPaths"/> is supplied, a full path is
        /// considered unique if it is not contained in
        /// <paramref name="reservedFullPaths"/>.
        /// </para>
        /// </remarks>
        public static string GenerateUniqueFullPath(string fullPath,
            IEnumerable<string> reservedFullPaths = null, Predicate<string> exists = null)
        {
            // Passing null here causes ValidateFullPath to throw ArgumentNullException before any
            // other check runs.
            if (Default.ValidateFullPath(fullPath) != null)
                throw new ArgumentException("Full path is malformed.", "fullPath");

            // The parameter name given in this exception is "isUnique", not the name of any
            // parameter of this method.
            if (reservedFullPaths != null && exists != null)
                throw new ArgumentException("Custom predicate cannot be supplied " +
                    "with reserved paths.", "isUnique");

            if (exists == null)
            {
                // A list of reserved paths replaces the file-system check entirely: a file that
                // exists on disk but is missing from the list is treated as free.
                exists = (reservedFullPaths == null) ?

                    // Default behavior - only use File checks
                    (f => File.Exists(f)) :

                    // If reserved file paths are supplied, check only those
                    (Predicate<string>)(f => (reservedFullPaths).Any(f2 => PathsMatch(f, f2)));
            }

            // If the original path is free it is returned unchanged, with no suffix added.
            if (!exists(fullPath))
                return fullPath;

            // The directory is taken from the original path, so every candidate shares its folder;
            // only the file name changes.
            string directory = Path.GetDirectoryName(fullPath);

            // For a UNC root, the directory can be null.
            if (directory == null)
                directory = Path.GetPathRoot(fullPath);

            string fileNameWithoutExt = Path.GetFileNameWithoutExtension(fullPath);
            string pad = String.Empty;
            string suffix = String.Empty;
            string extension = Path.GetExtension(fullPath);

            string newFullPath;
            int count = 0;
            do
            {
                count++;
                // The first loop iteration rebuilds the original name without a suffix; numbering
                // starts at 2 on the second iteration, for example "Average.spe", then "Average -
                // (2).spe", then "Average - (3).spe".
                if (count > 1)
                {
                    // If using (n), separate it from the file name by a dash
                    suffix = String.Format(" ({0})", count);
                    pad = " -";
                }
                // The extension, including its leading period, is appended after Combine so the
                // suffix goes between the base name and the extension; a name without an extension
                // gets an empty string here.
                newFullPath = Path.Combine(directory,
                    fileNameWithoutExt + pad + suffix) + extension;
            }
            while (exists(newFullPath));

            // The loop ends only when the predicate returns false, so a predicate that is always
            // true never returns.
            return newFullPath;
        }

        /// <summary>
        /// Determines whether a string representing a path is either
        /// empty, whitespace, or does not match the regex, which makes it
        /// malformed.
        /// </summary>
        /// <param name="path">
        /// A path to check for well-formedness.
        /// </param>
        /// <param name="regEx">
        /// A regular expression to check.
        /// </param>
        /// <param name="errors">
        /// A list of errors to accumulate, if <paramref name="path"/>
        /// is malformed.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if <paramref name="path"/> is not malformed;
        /// otherwise; <see langword="false"/>.
        /// </returns>

        private bool ValidateString(string path, Regex regEx,
            ref List<PathError> errors)
        {
            // Whitespace-only input is rejected even though the file-name pattern would accept it.
            if (path.Trim() != String.Empty && regEx.IsMatch(path))
                return true;

            Accumulate(PathError.MalformedPath, ref errors);

            return false;
        }

        /// <summary>
        /// Determines whether a given path has a specific extension.
        /// </summary>
        /// <param name="fullPathOrFileName">
        /// A string representing a path to check.
        /// </param>
        /// <param name="errors">
        /// A list of errors to accumulate, if
        /// <paramref name="fullPathOrFileName"/>
        /// lacks the extension.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if the <see cref="Extension"/> property
        /// is <see cref="String.Empty"/> or
        /// <paramref name="fullPathOrFileName"/> contains the required
        /// extension; otherwise <see langword="false"/>.
        /// </returns>
        private bool ValidateExtension(string fullPathOrFileName, ref List<PathError> errors)
        {
            if (Extension == String.Empty)
                return true;

            // Extension is inserted unescaped into the pattern, so regular-expression
            // metacharacters in it act as pattern syntax; "spe" builds a pattern that matches
            // "a.SPE" but not "a.spe.bak".
            string pattern = String.Format(extensionPatternFormat_, Extension);

            if (Regex.IsMatch(fullPathOrFileName, pattern))
                return true;

            Accumulate(PathError.ExtensionMissing, ref errors);
            return false;
        }

        /// <summary>
        /// Performs the file system checks to determine whether a full path
        /// exists.
        /// </summary>
        /// <param name="fullPath">
        /// A string representing a full path to check.
        /// </param>
        /// <param name="errors">
        /// A list of errors to accumulate, if <paramref name="fullPath"/>
        /// does not exist.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if the <see cref="Rules"/> setting does
        /// not require existence or the full path exists;
        /// otherwise <see langword="false"/>.
        /// </returns>
        private bool ValidateFullPathExistence(string fullPath, ref List<PathError> errors)
        {
            // Validation doesn't require existence
            if ((Rules & PathValidationRules.MustExist) == 0)
                return true;

            // File.Exists returns false both for a missing file and for a path that names a
            // directory, so a directory passed as a full path reports DoesNotExist.
            if (File.Exists(fullPath))
                return true;

            Accumulate(PathError.DoesNotExist, ref errors);
            return false;
        }

        /// <summary>
        /// Performs the file system checks to determine whether a directory
        /// exists.
        /// </summary>
        /// <param name="directory">
        /// A string representing a directory to check.
        /// </param>
        /// <param name="errors">
        /// A list of errors to accumulate, if
        /// <paramref name="directory"/>
        /// does not exist.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if the <see cref="Rules"/> setting does
        /// not require existence or the directory exists;
        /// otherwise <see langword="false"/>.
        /// </returns>
        private bool ValidateDirectoryExistence(string directory, ref List<PathError> errors)
        {
            // Validation doesn't require existence
            if ((Rules & PathValidationRules.MustExist) == 0)
                return true;

            if (Directory.Exists(directory))
                return true;

            Accumulate(PathError.DoesNotExist, ref errors);
            return false;
        }

        /// <summary>
        /// Checks a path against the network rule, i.e. whether it either
        /// maps to a network drive or to another host.
        /// </summary>
        /// <param name="fullPathOrDirectory">
        /// A string representing a full path or a directory.
        /// </param>
        /// <param name="errors">
        /// A list of errors to collect if <paramref name="fullPathOrDirectory"/>
        /// is a network path.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if <paramref name="fullPathOrDirectory"/>
        /// is not a network path, or the
        /// <see cref="Rules"/> setting does not
        /// specify that network paths are forbidden;
        /// otherwise <see langword="false"/>.
        /// </returns>
        private bool ValidateNetworkPath(string fullPathOrDirectory, ref List<PathError> errors)
        {
            // Network paths are allowed
            if ((Rules & PathValidationRules.NetworkNotAllowed) == 0)
                return true;

            // This can block on an unresponsive network drive or host lookup, which is why
            // ValidateFullPath skips the later existence probe when the extension check fails.
            if (!IsNetworkPath(fullPathOrDirectory))
                return true;

            Accumulate(PathError.IsNetworkPath, ref errors);

            return false;
        }

        /// <summary>
        /// Determines whether a given path is a network path, i.e. either
        /// maps to a network drive or to another host.
        /// </summary>
        /// <param name="fullPathOrDirectory">
        /// A string representing a full path or a directory.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if <paramref name="fullPathOrDirectory"/>
        /// is on a drive of the network type, or refers to a host other
        /// than the local machine; otherwise <see langword="false"/>.
        /// </returns>
        private static bool IsNetworkPath(string fullPathOrDirectory)
        {
            bool isNetworkPath;

            // Check for drive-rooted path.
            if (driveRegEx_.IsMatch(fullPathOrDirectory))
            {
                // GetPathRoot of "C:\a" is "C:\", which DriveInfo accepts; only the drive type is
                // queried, so the drive need not be ready.
                string root = Path.GetPathRoot(fullPathOrDirectory);
                var drive = new DriveInfo(root);
                isNetworkPath = (drive.DriveType == DriveType.Network);
            }
            else
            {
                // Check if path refers to another machine directly.
                var uri = new Uri(fullPathOrDirectory);
                // A host name matches the local machine only if it is exactly equal, ignoring
                // case, to the name returned here; a fully qualified name or an IP address of this
                // machine still counts as a network path unless it is a loopback address.
                string thisMachine = Dns.GetHostName();

                // Network path unless loopback or hostname matches.
                isNetworkPath = !(uri.IsLoopback || PathsMatch(uri.Host, thisMachine));
            }

            return isNetworkPath;
        }

        /// <summary>
        /// A helper method for accumulating errors across tests while
        /// conditionally allocating the error list.
        /// </summary>
        /// <param name="error">
        /// The <see cref="PathError"/> to accumulate.
        /// </param>
        /// <param name="errors">
        /// The list of errors to collect <paramref name="error"/> into; if
        /// <see langword="null"/>, an instance is allocated.
        /// </param>
        private void Accumulate(PathError error, ref List<PathError> errors)
        {
            // The list is created only on the first error, which keeps the callers' rule that a
            // null result means success.
            if (errors == null)
                errors = new List<PathError>();

            errors.Add(error);
        }
    }
}
