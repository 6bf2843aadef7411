/*
 * Reads versioned, comma-separated defect map files and caches the parsed result per file path.
 * TryCreate validates the path, parses the file through TryReadFile and wraps the versions and
 * PixelDefectMap in an instance stamped with the file's last write time. CheckIsStale compares
 * that stamp with the file on disk, and Refresh re-reads the file only while the instance is
 * unsealed. Sealing stores an instance in a static, size-limited dictionary that TryGet consults
 * before parsing again. Parsing runs top-down: the file type line, the version line, then a reader
 * for the major version that collects defect tables until end of file; every format error becomes
 * a ParseException carrying an error code and line number.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

using TorleTo.SensingDevices;
using TorleTo.SupportServices.Validation;


namespace TorleTo.DataStorage
{
    /// <summary>
    /// Loads <c>PixelDefectMap</c> objects from files and exposes version information.
    /// </summary>
    public class DefectMapFileInfo
    {


        #region Fields


        /// <summary>
        /// Upper bound on the number of sealed instances kept in the shared repository; SealCore
        /// evicts an entry once an add pushes the count above it.
        /// </summary>
        private const int defectMapFileInfoRepositorySize_ = 4;

        /// <summary>
        /// FileInfo for the map file; it also serves as the lock object in CheckIsStale, so
        /// concurrent staleness checks on one instance refresh its attributes one at a time.
        /// </summary>
        private readonly FileInfo defectMapFile_;
        /// <summary>
        /// Last write time of the file when the current contents were loaded; CheckIsStale compares
        /// it with the file's current time.
        /// </summary>
        private DateTimeOffset cacheTime_;


        /// <summary>
        /// Process-wide cache of sealed instances, keyed by full path with case-insensitive
        /// comparison and shared by every thread that calls TryGet or Seal.
        /// </summary>
        private static readonly ConcurrentDictionary<string, DefectMapFileInfo>
            defectMapFileInfoRepository_ = new ConcurrentDictionary<string, DefectMapFileInfo>(StringComparer.OrdinalIgnoreCase);


        /// <summary>
        /// Shared path validator; TryCreate treats any non-null result from ValidateFullPath as a
        /// malformed path.
        /// </summary>
        private static readonly PathValidator defectMapFilePathValidator_ =
            new PathValidator(PathValidationRules.None, "csv", true);


        #endregion


        #region Construction


        /// <summary>
        /// Tries to get the <c>DefectMapFileInfo</c> object associated with the given defect map file.
        /// </summary>
        /// <param name="defectMapFullPath">The full path to the defect map file.</param>
        /// <param name="info">When the method succeeds it returns the <c>DefectMapFileInfo</c> object.</param>
        /// <param name="parseErrorLineNumber">When the method fails to parse the file due to formatting errors
        /// it returns the corresponding line number.</param>
        /// <returns><c>DefectMapFileInfoError</c> object that identifies the error that occurred or
        /// <c>DefectMapFileInfoError.None</c> if there was no error.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// <b>defectMapFullPath</b> is a null reference.
        /// </exception>
        /// <remarks>
        /// Multiple calls to this method with the same file path will return the same
        /// <c>DefectMapFileInfo</c> instance provided that real file exists and the
        /// version in memory is not stale. A defect map file is considered stale if the
        /// timestamp of the file has changed since the version in memory was created.
        /// <para>
        /// A maximum of four sealed <c>DefectMapFileInfo</c> instances are stored. When a fifth
        /// instance is stored another stored instance is removed.
        /// </para>
        /// </remarks>
        public static DefectMapFileInfoError TryGet(string defectMapFullPath, out DefectMapFileInfo info, out int parseErrorLineNumber)
        {
            // Null is rejected before the dictionary lookup, because ConcurrentDictionary also
            // throws on a null key.
            if (defectMapFullPath == null)
                throw new ArgumentNullException("defectMapFullPath");

            // The out values are assigned before any return; a cache hit overwrites info with the
            // stored instance.
            info = null;
            parseErrorLineNumber = 0;

            // A cached instance is returned only while its file is unchanged; a stale or missing
            // entry falls through to a fresh parse. The lookup uses the path exactly as passed,
            // while SealCore stores instances under FileInfo.FullName, so a hit needs the two
            // strings to be equal apart from case.
            if (defectMapFileInfoRepository_.TryGetValue(defectMapFullPath, out info) && !info.CheckIsStale())

                return DefectMapFileInfoError.None;

            // Sealing at creation stores the new instance in the repository, replacing a stale
            // entry for the same path, so later calls can reuse it.
            return TryCreate(defectMapFullPath, out info, out parseErrorLineNumber, true);
        }


        /// <summary>
        /// Tries to create a <c>DefectMapFileInfo</c> object associated with the given defect map file.
        /// </summary>
        /// <param name="defectMapFullPath">The full path to the defect map file.</param>
        /// <param name="info">When the method succeeds if returns the <c>DefectMapFileInfo</c> object.</param>
        /// <param name="parseErrorLineNumber">When the method fails to parse the file due to formatting errors
        /// it returns the corresponding line number.</param>
        /// <param name="seal">Set to <c>true</c> to seal the object immediately, or <c>false</c> otherwise.</param>
        /// <returns><c>DefectMapFileInfoError</c> object that identifies the error that occurred or
        /// <c>DefectMapFileInfoError.None</c> if there was no error.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// <b>defectMapFullPath</b> is a null reference.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// <b>defectMapFullPath</b> is a malformed file path.
        /// </exception>
        public static DefectMapFileInfoError TryCreate(string defectMapFullPath,
            out DefectMapFileInfo info, out int parseErrorLineNumber, bool seal = false)
        {
            // Validation runs before any file access; a rejected path throws instead of returning
            // an error code.
            if (defectMapFullPath == null)
                throw new ArgumentNullException("defectMapFullPath");

            if (defectMapFilePathValidator_.ValidateFullPath(defectMapFullPath) != null)
                throw new ArgumentException(
                    string.Format("The defect map file information full path '{0}' is malformed.", defectMapFullPath),
                    "defectMapFullPath");

            info = null;
            parseErrorLineNumber = 0;

            FileInfo defectMapFile;

            // Only UnauthorizedAccessException is turned into an error code here; other exceptions
            // from the FileInfo constructor reach the caller.
            try
            {
                defectMapFile = new FileInfo(defectMapFullPath);
            }
            catch (UnauthorizedAccessException)
            {
                return DefectMapFileInfoError.FileNotAccessible;
            }

            int majorVersion, minorVersion;
            PixelDefectMap defectMap;

            // All I/O and format failures come back as error codes, and parseErrorLineNumber is
            // set only for format errors that carry a line.
            var error = TryReadFile(defectMapFile, out majorVersion, out minorVersion, out defectMap,
                out parseErrorLineNumber);

            if (error != DefectMapFileInfoError.None)
                return error;

            // An instance is built only after a full successful parse, so a failure leaves info
            // null.
            info = new DefectMapFileInfo(defectMapFile, majorVersion, minorVersion, defectMap);

            // justCreated skips the staleness check in SealCore because the object was stamped a
            // moment ago.
            if (seal)
                info.SealCore(true);

            return DefectMapFileInfoError.None;
        }


        #endregion


        #region Properties


        /// <summary>
        /// Gets the full path to the defect map file.
        /// </summary>
        public string DefectMapFullPath { get; private set; }


        /// <summary>
        /// Gets the major version of the file's most recently loaded contents.
        /// </summary>
        public int MajorVersion { get; private set; }


        /// <summary>
        /// Gets the minor version of the file's most recently loaded contents.
        /// </summary>
        public int MinorVersion { get; private set; }


        /// <summary>
        /// Gets the defect map most recently loaded from the file.
        /// </summary>
        public PixelDefectMap DefectMap { get; private set; }


        /// <summary>
        /// Checks if the object is out of date with respect to the file (i.e. the file has changed).
        /// </summary>
        /// <returns><c>true</c> if the object is stale or if accessing the file fails due
        /// to I/O issues, <c>false</c> otherwise.</returns>
        /// <remarks>
        /// When a <c>DefectMapFileInfo</c> object is stale you should call the <c>Refresh()</c>
        /// method to update its information.
        /// <para>
        /// All <c>DefectMapFileInfo</c> object returned by the <c>TryCreate()</c> and <c>TryGet()</c>
        /// methods begin their life in a fresh state, meaning a good time to call <c>CheckIsStale()</c>
        /// is before you start using an object returned by these methods.
        /// </para>
        /// </remarks>
        public bool CheckIsStale()
        {
            // Any IOException while re-reading attributes counts as stale, so callers re-parse or
            // report the file instead of trusting the cached map.
            try
            {
                lock (defectMapFile_)
                {
                    // FileInfo keeps its attributes from the first time they were read, so Refresh
                    // is needed to see a newer write time.
                    defectMapFile_.Refresh();
                    // A missing file maps to DateTimeOffset.MinValue, which does not match a stamp
                    // taken while the file existed, so deleting the file makes the instance stale.
                    var fileTime = defectMapFile_.Exists
                        ? new DateTimeOffset(defectMapFile_.LastWriteTime)
                        : DateTimeOffset.MinValue;

                    // DateTimeOffset equality compares the UTC instants, so an offset difference
                    // alone does not make the instance stale.
                    return cacheTime_ != fileTime;
                }
            }
            catch (IOException)
            {
                // Treating I/O failure as stale is the conservative choice: TryGet will then
                // attempt a fresh parse and report the real error.
                return true;
            }
        }


        /// <summary>
        /// Refreshes the object if it's stale.
        /// </summary>
        /// <param name="parseErrorLineNumber">When the method fails to parse the file due to formatting errors
        /// it returns the corresponding line number.</param>
        /// <returns><c>DefectMapFileInfoError</c> object that identifies the error that occurred or
        /// <c>DefectMapFileInfoError.None</c> if there was no error.</returns>
        /// <exception cref="System.InvalidOperationException">
        /// The object is sealed.
        /// </exception>
        /// <remarks>
        /// The <c>Refresh()</c> method has no effect if the object isn't stale.
        /// </remarks>
        public DefectMapFileInfoError Refresh(out int parseErrorLineNumber)
        {
            // Sealed instances may sit in the shared repository and be handed to other callers, so
            // their contents must not change.
            if (IsSealed)
                throw new InvalidOperationException("Cannot refresh a sealed object.");

            parseErrorLineNumber = 0;

            // An up-to-date object is left untouched and reports success without reading the file.
            if (!CheckIsStale())
                return DefectMapFileInfoError.None;

            int majorVersion, minorVersion;
            PixelDefectMap defectMap;

            // A failed read leaves the version, map and stamp as they were, so the object stays
            // stale and a later Refresh will try again.
            var error = TryReadFile(defectMapFile_, out majorVersion, out minorVersion, out defectMap,
                out parseErrorLineNumber);

            if (error != DefectMapFileInfoError.None)
                return error;

            // Uses the attributes that CheckIsStale just refreshed, so the stamp reflects the file
            // time seen before the read.
            cacheTime_ = new DateTimeOffset(defectMapFile_.LastWriteTime);

            MajorVersion = majorVersion;
            MinorVersion = minorVersion;
            DefectMap = defectMap;

            return DefectMapFileInfoError.None;
        }


        #endregion


        #region Lifetime Management


        /// <summary>
        /// Gets a value indicating if the object is sealed.
        /// </summary>
        public bool IsSealed { get; private set; }


        /// <summary>
        /// Seals the object.
        /// </summary>
        /// <remarks>
        /// Calling the <c>Seal()</c> method on a sealed object has no effect.
        /// <para>
        /// A sealed object can no longer be refreshed. If it isn't stale when it's sealed it's
        /// stored, so that the <c>TryGet()</c> method can return it for as long as the associated
        /// file doesn't change.
        /// </para>
        /// </remarks>
        public void Seal()
        {
            SealCore();
        }


        #endregion


        #region Utilities


        /// <summary>
        /// Reached only from TryCreate after a successful parse, which keeps every instance's
        /// contents consistent with its stamp.
        /// </summary>
        private DefectMapFileInfo(FileInfo defectMapFile, int majorVersion, int minorVersion, PixelDefectMap defectMap)
        {
            defectMapFile_ = defectMapFile;
            // Stamps the object with the write time that CheckIsStale will later compare against.
            cacheTime_ = new DateTimeOffset(defectMapFile_.LastWriteTime);

            // FullName is the normalized absolute path, and SealCore uses it as the repository
            // key.
            DefectMapFullPath = defectMapFile_.FullName;

            MajorVersion = majorVersion;
            MinorVersion = minorVersion;

            this.DefectMap = defectMap;
        }


        /// <summary>
        /// Marks the object sealed and, when it is current, stores it so TryGet can reuse it; a
        /// sealed object stays sealed even if it is not stored.
        /// </summary>
        private void SealCore(bool justCreated = false)
        {
            // Repeated seals do nothing, so the repository is updated at most once per instance.
            if (IsSealed)
                return;

            // The flag is set before the staleness check, so even a stale object becomes
            // unrefreshable.
            IsSealed = true;

            // A stale object is sealed but not stored, so TryGet never hands out contents it knows
            // are outdated.
            if (!justCreated && CheckIsStale())
                return;

            DefectMapFileInfo existingContext;

            // With no entry for the path this instance is added; with an entry that is itself
            // stale, TryUpdate swaps in this instance only if that entry is still the one stored.
            // A current entry is kept and this instance is not stored.
            if (!defectMapFileInfoRepository_.TryGetValue(DefectMapFullPath, out existingContext))
            {
                // Attempt to add new instance.
                if (defectMapFileInfoRepository_.TryAdd(DefectMapFullPath, this))
                {
                    // Going above the limit evicts whichever key the dictionary enumerates first,
                    // which may be the entry just added, since ConcurrentDictionary does not keep
                    // insertion order.
                    if (defectMapFileInfoRepository_.Count > defectMapFileInfoRepositorySize_)
                    {
                        // Remove first entry.
                        string firstDefectMap;
                        DefectMapFileInfo ignore;

                        // Retries when another thread removes the chosen key first, so exactly one
                        // entry is evicted per overflow.
                        do
                        {
                            firstDefectMap = defectMapFileInfoRepository_.Keys.First();
                        }
                        while (!defectMapFileInfoRepository_.TryRemove(firstDefectMap, out ignore));
                    }
                }
            }
            else if (existingContext.CheckIsStale())
                defectMapFileInfoRepository_.TryUpdate(DefectMapFullPath, this, existingContext);
        }


        #endregion


        #region Version 1.x, 2.x Defect Map File Reader


        /// <summary>
        /// Opens the file, checks the file type and version lines, then hands off to the reader for
        /// that major version. Every outcome is turned into an error code, and the line number is
        /// reported only for ParseException.
        /// </summary>
        private static DefectMapFileInfoError TryReadFile(FileInfo defectMapFile,
            out int majorVersion, out int minorVersion, out PixelDefectMap defectMap, out int parseErrorLineNumber)
        {
            majorVersion = 0;
            minorVersion = 0;
            defectMap = null;
            parseErrorLineNumber = 0;

            try
            {
                // FileShare.Read lets other readers open the file during the parse but refuses
                // writers; the using blocks close the stream on every return and exception path.
                using (var fileStream = defectMapFile.Open(FileMode.Open, FileAccess.Read, FileShare.Read))
                using (var reader = new StreamReader(fileStream))
                {
                    int lineNumber = 0;

                    // lineNumber is passed by ref through every reader so each error can name the
                    // line it came from.
                    ReadFileType(reader, ref lineNumber);

                    var version = ReadVersion(reader, ref lineNumber);
                    majorVersion = version.Item1;
                    minorVersion = version.Item2;

                    // Major zero cannot reach here because ReadVersion rejects it, so only 1, 2
                    // and anything above 2 are possible; a higher major version returns
                    // VersionTooNew.
                    switch (majorVersion)
                    {
                        case 2:
                            defectMap = ReadVersion2X(reader, minorVersion, ref lineNumber);
                            break;

                        case 1:
                            defectMap = ReadVersion1X(reader, minorVersion, ref lineNumber);
                            break;

                        default:
                            return DefectMapFileInfoError.VersionTooNew;
                    }
                }
            }
            catch (FileNotFoundException)
            {
                // FileNotFoundException and DirectoryNotFoundException derive from IOException, so
                // they have to be caught before the general IOException handler.
                return DefectMapFileInfoError.FileDoesNotExist;
            }
            catch (DirectoryNotFoundException)
            {
                return DefectMapFileInfoError.FileNotAccessible;
            }
            catch (IOException)
            {
                return DefectMapFileInfoError.FileNotAccessible;
            }
            catch (UnauthorizedAccessException)
            {
                return DefectMapFileInfoError.FileNotAccessible;
            }
            catch (ParseException parseException)
            {
                // Format errors carry their own code and line number; an IOException raised during
                // ReadLine arrives here as a ParseException with FileNotAccessible.
                parseErrorLineNumber = parseException.LineNumber;
                return parseException.Error;
            }

            return DefectMapFileInfoError.None;
        }


        /// <summary>
        /// Format 2.0: sensor information, then up to four optional tables (cluster, column, row,
        /// pixel) in any order, each at most once, until end of file. A file with no tables gives
        /// an empty map.
        /// </summary>
        private static PixelDefectMap ReadVersion2X(StreamReader reader, int minor, ref int lineNumber)
        {
            // Only minor version 0 is known for major version 2; any higher minor is reported as
            // too new.
            if (minor > 0)
                throw CreateParseError(DefectMapFileInfoError.VersionTooNew, lineNumber,
                    "Unknown minor version.");

            // Unlike 1.0, version 2 always needs the sensor size because the cluster bounds check
            // uses plain ints.
            var info = ReadSensorInformation(reader, ref lineNumber);
            int sensorWidth = info.Item1;
            int sensorHeight = info.Item2;

            var clusters = new List<ClusterDefect>();
            var columns = new List<ColumnDefect>();
            var lines = new List<RowDefect>();
            var points = new List<PointDefect>();

            // Each heading target is removed once matched, so a second heading with the same name
            // no longer matches and fails the parse. EndOfStream stays in the list throughout, so
            // the file may end after any table.
            var targets = new List<Target>
            {
                Target.EndOfStream,
                new Target("Cluster Defects", 1),
                new Target("Column Defects", 1),
                new Target("Row Defects", 1),
                new Target("Pixel Defects", 1)
            };


            // Until every table has been seen, a line that is neither a row nor a known heading is
            // reported as a missing table header.
            var defectsNotFoundError = DefectMapFileInfoError.TableHeaderExpected;
            var defectsCountError = DefectMapFileInfoError.TableHeaderInvalid;

            // The first line after the sensor information must be a heading or end of file; data
            // rows cannot appear before a heading.
            var result = Read(reader, targets, ref lineNumber, defectsNotFoundError, defectsCountError);
            targets.Remove(result.Item1);

            while (result.Item1 != Target.EndOfStream)
            {
                // Each case reads its header line and then rows until ReadDefects meets the next
                // heading or end of file, whose target becomes the new result.
                switch (result.Item1.LeadingEntry)
                {
                    case "Cluster Defects":
                        ReadClusterDefectTableHeader(reader, ref lineNumber);
                        result = ReadDefects(reader, targets, defectsNotFoundError, defectsCountError,
                            sensorWidth, sensorHeight, clusters, ref lineNumber);
                        break;

                    case "Column Defects":
                        ReadLineDefectTableHeader(reader, ref lineNumber);
                        result = ReadDefects(reader, targets, defectsNotFoundError, defectsCountError,
                            sensorWidth, sensorHeight, columns, ref lineNumber);
                        break;

                    case "Row Defects":
                        ReadLineDefectTableHeader(reader, ref lineNumber);
                        result = ReadDefects(reader, targets, defectsNotFoundError, defectsCountError,
                            sensorWidth, sensorHeight, lines, ref lineNumber);
                        break;

                    case "Pixel Defects":
                        ReadPointDefectTableHeader(reader, ref lineNumber);
                        result = ReadDefects(reader, targets, defectsNotFoundError, defectsCountError,
                            sensorWidth, sensorHeight, points, ref lineNumber);
                        break;
                }

                // Removing the heading that ended the table keeps headings from repeating;
                // removing EndOfStream on the last pass does not matter because the loop then
                // ends.
                targets.Remove(result.Item1);

                // One remaining target means only EndOfStream is left, so all four tables have
                // been read. Any non-row line in the last table is then reported as a bad entry
                // rather than a missing header.
                if (targets.Count == 1)
                {
                    defectsNotFoundError = DefectMapFileInfoError.TableEntryInvalid;
                    defectsCountError = DefectMapFileInfoError.TableEntryInvalid;
                }
            }

            // The overload with cluster defects is used here; the 1.x reader calls the one without
            // clusters and with nullable sensor size.
            return new PixelDefectMap(clusters, columns, lines, points, sensorWidth, sensorHeight);
        }


        /// <summary>
        /// Format 1.0 and 1.1: the same table reading as version 2 but without a cluster table, and
        /// in 1.0 without sensor information.
        /// </summary>
        private static PixelDefectMap ReadVersion1X(StreamReader reader, int minor, ref int lineNumber)
        {
            // Minor versions 0 and 1 are accepted; anything higher is reported as VersionInvalid.
            if (minor > 1)
                throw CreateParseError(DefectMapFileInfoError.VersionInvalid, lineNumber,
                    "Unknown minor version.");

            // In 1.0 the sensor size stays null, and the lifted comparisons in ReadDefects are
            // then false, so no bounds check rejects a defect.
            int? sensorWidth = null, sensorHeight = null;

            if (minor == 1)
            {
                var info = ReadSensorInformation(reader, ref lineNumber);
                sensorWidth = info.Item1;
                sensorHeight = info.Item2;
            }

            var columns = new List<ColumnDefect>();
            var lines = new List<RowDefect>();
            var points = new List<PointDefect>();

            var targets = new List<Target>
            {
                Target.EndOfStream,
                new Target("Column Defects", 1),
                new Target("Row Defects", 1),
                new Target("Pixel Defects", 1)
            };

            var defectsNotFoundError = DefectMapFileInfoError.TableHeaderExpected;
            var defectsCountError = DefectMapFileInfoError.TableHeaderInvalid;

            var result = Read(reader, targets, ref lineNumber, defectsNotFoundError, defectsCountError);
            targets.Remove(result.Item1);

            // Same loop as in ReadVersion2X: read a table, drop the heading that ended it and
            // switch error codes once only EndOfStream remains.
            while (result.Item1 != Target.EndOfStream)
            {
                switch (result.Item1.LeadingEntry)
                {
                    case "Column Defects":
                        ReadLineDefectTableHeader(reader, ref lineNumber);
                        result = ReadDefects(reader, targets, defectsNotFoundError, defectsCountError,
                            sensorWidth, sensorHeight, columns, ref lineNumber);
                        break;

                    case "Row Defects":
                        ReadLineDefectTableHeader(reader, ref lineNumber);
                        result = ReadDefects(reader, targets, defectsNotFoundError, defectsCountError,
                            sensorWidth, sensorHeight, lines, ref lineNumber);
                        break;

                    case "Pixel Defects":
                        ReadPointDefectTableHeader(reader, ref lineNumber);
                        result = ReadDefects(reader, targets, defectsNotFoundError, defectsCountError,
                            sensorWidth, sensorHeight, points, ref lineNumber);
                        break;
                }

                targets.Remove(result.Item1);

                if (targets.Count == 1)
                {
                    defectsNotFoundError = DefectMapFileInfoError.TableEntryInvalid;
                    defectsCountError = DefectMapFileInfoError.TableEntryInvalid;
                }
            }

            // Width and height are passed as nullable, so a 1.0 map is built without a known
            // sensor size.
            return new PixelDefectMap(columns, lines, points, sensorWidth, sensorHeight);
        }


        /// <summary>
        /// The first non-blank line must be exactly "Defect Map" with no further non-empty columns,
        /// for example "Defect Map,," passes and "Defect Map,x" fails.
        /// </summary>
        private static void ReadFileType(StreamReader reader, ref int lineNumber)
        {
            Read(reader, "Defect Map", 1, ref lineNumber,
                DefectMapFileInfoError.FileTypeHeaderExpected,
                DefectMapFileInfoError.FileTypeHeaderInvalid);
        }


        /// <summary>
        /// Expects a line such as "Version,2,0"; the major version must be positive and the minor
        /// may be zero.
        /// </summary>
        private static Tuple<int, int> ReadVersion(StreamReader reader, ref int lineNumber)
        {
            var entries = Read(reader, "Version", 3, ref lineNumber,
                DefectMapFileInfoError.VersionExpected,
                DefectMapFileInfoError.VersionInvalid);

            // lineNumber has already been advanced by Read, so parse errors point at the version
            // line itself.
            int major = ParseIntEntry(entries[1], lineNumber, false, DefectMapFileInfoError.VersionInvalid);
            int minor = ParseIntEntry(entries[2], lineNumber, true, DefectMapFileInfoError.VersionInvalid);

            return Tuple.Create(major, minor);
        }


        /// <summary>
        /// Reads one "Sensor Width,n" and one "Sensor Height,n" line, in either order, each a
        /// positive integer. A repeated key no longer matches a target and fails with
        /// SensorInformationExpected.
        /// </summary>
        private static Tuple<int, int> ReadSensorInformation(StreamReader reader, ref int lineNumber)
        {
            const int entryCount = 2;

            int sensorWidth = 0, sensorHeight = 0;

            // Both keys need exactly two entries, for example "Sensor Width,640".
            var targets = new List<Target>
            {
                new Target("Sensor Width", entryCount),
                new Target("Sensor Height", entryCount)
            };

            // Loops until both keys are found; end of file before then is an error because
            // EndOfStream is not a target here.
            while (targets.Count != 0)
            {
                var result = Read(reader, targets, ref lineNumber,
                    DefectMapFileInfoError.SensorInformationExpected,
                    DefectMapFileInfoError.SensorInformationInvalid);

                switch (result.Item1.LeadingEntry)
                {
                    case "Sensor Width":
                        sensorWidth = ParseIntEntry(result.Item2[1], lineNumber, false,
                            DefectMapFileInfoError.SensorInformationInvalid);
                        break;

                    case "Sensor Height":
                        sensorHeight = ParseIntEntry(result.Item2[1], lineNumber, false,
                            DefectMapFileInfoError.SensorInformationInvalid);
                        break;
                }

                targets.Remove(result.Item1);
            }

            return Tuple.Create(sensorWidth, sensorHeight);
        }


        /// <summary>
        /// Reads cluster section rows until a non-numeric line or end of file, groups sections by
        /// cluster ID, and adds clusters only if every ID forms a single connected cluster. Returns
        /// the target that ended the table.
        /// </summary>
        private static Tuple<Target, string[]> ReadDefects(StreamReader reader, List<Target> targets,
            DefectMapFileInfoError notFoundError, DefectMapFileInfoError countError,
            int sensorWidth, int sensorHeight, List<ClusterDefect> defects, ref int lineNumber)
        {
            // AnyNumeric is added only for the table's duration so that a row whose first cell is
            // a number matches; it is removed again before returning.
            targets.Add(Target.AnyNumeric);

            // Sections are kept with their source line numbers so a disjoint section can be
            // reported at the line where it was written.
            var formerSectionLines = new Dictionary<int, List<ClusterDefectSectionInfo>>();

            Tuple<Target, string[]> result;

            while (true)
            {
                // The loop ends on a heading or end of file; an unrecognised line throws from Read
                // with the current error codes.
                result = Read(reader, targets, ref lineNumber, notFoundError, countError);

                if (result.Item1 != Target.AnyNumeric)
                    break;

                // lineNumber here is the row's own line, so per-row errors point at it.
                var section = ParseClusterDefectSection(result.Item2, lineNumber);

                int clusterID = section.Item1;
                // Bounds check example: for a sensor 640 wide, a section at X 639 with width 1
                // reaches 640 and passes, while width 2 reaches 641 and is rejected.
                var sectionInfo = new ClusterDefectSection(section.Item2, section.Item3, section.Item4, section.Item5);

                // Error check.
                if (sectionInfo.X + sectionInfo.Width > sensorWidth || sectionInfo.Y + sectionInfo.Height > sensorHeight)
                    throw CreateParseError(
                        DefectMapFileInfoError.TableEntryOutOfSensorBounds, lineNumber, "Section is out of bounds.");

                // Store section information.
                var info = new ClusterDefectSectionInfo { Section = sectionInfo, LineNumber = lineNumber };

                // Sections of one ID may be spread anywhere in the table; they are gathered under
                // that ID in reading order.
                if (!formerSectionLines.ContainsKey(clusterID))
                    formerSectionLines[clusterID] = new List<ClusterDefectSectionInfo> { info };
                else
                    formerSectionLines[clusterID].Add(info);
            }

            // Removing AnyNumeric restores the caller's target list for the next heading.
            targets.Remove(Target.AnyNumeric);

            // For each ID, ClusterDefect.Create turns its sections into a list of clusters.
            // Exactly one cluster means the ID is valid; otherwise the cluster with the most
            // sections is kept as the reference (the first one on ties, since OrderByDescending is
            // stable) and the sections of all other clusters count as disjoint.
            var ClusterResults = formerSectionLines
                .Select(infos => new
                {
                    infos,
                    clusters = ClusterDefect.Create(infos.Value.Select(i => i.Section))
                })
                .Select(a => new
                {
                    ID = a.infos.Key,
                    ValidCluster = a.clusters.Count == 1 ? a.clusters[0] : (ClusterDefect?)null,
                    DisjointSections = a.clusters.Count == 1 ? null :
                        a.clusters
                            .OrderByDescending(c => c.Sections.Count)
                            .Skip(1)
                            .SelectMany(c => c.Sections)
                            .ToList()
                })
                .ToList();

            // Clusters are added only when every ID is valid, so a single bad ID adds none of this
            // table's clusters.
            if (ClusterResults.All(r => r.ValidCluster.HasValue))
                defects.AddRange(ClusterResults.Select(r => r.ValidCluster.Value));

            else
            {
                // Reports one error for the whole table: the earliest line among all disjoint
                // sections of all invalid IDs.
                var invalidClusters = ClusterResults.Where(r => !r.ValidCluster.HasValue);

                int sectionLineNumber = invalidClusters
                    .Select(r => new { r, infos = formerSectionLines[r.ID] })
                    .SelectMany(a => a.r.DisjointSections, (a, s) => new { a.infos, section = s }) // Explode.
                    .Select(a => new
                    {
                        a.section,
                        sectionLineNumber = a.infos
                            .Where(i =>
                                i.Section.X == a.section.X &&
                                i.Section.Y == a.section.Y &&
                                i.Section.Width == a.section.Width &&
                                i.Section.Height == a.section.Height)
                            .OrderBy(i => i.LineNumber)
                            .First()
                            .LineNumber
                    })
                    .OrderBy(a => a.sectionLineNumber)
                    .Select(a => a.sectionLineNumber)
                    .First();

                // The error carries the section's own line, not the line where the table ended.
                throw CreateParseError(
                    DefectMapFileInfoError.ClusterSectionDisjoint, sectionLineNumber,
                    "Cluster section is not adjacent to the other sections.");
            }

            return result;
        }


        /// <summary>
        /// Reads column defect rows with exactly three numeric cells until a non-numeric line or
        /// end of file, checking each against the sensor size when it is known.
        /// </summary>
        private static Tuple<Target, string[]> ReadDefects(StreamReader reader, List<Target> targets,
            DefectMapFileInfoError notFoundError, DefectMapFileInfoError countError,
            int? sensorWidth, int? sensorHeight, List<ColumnDefect> defects, ref int lineNumber)
        {
            // AnyNumeric is added and later removed exactly as in the cluster overload.
            targets.Add(Target.AnyNumeric);

            Tuple<Target, string[]> result;

            while (true)
            {
                result = Read(reader, targets, ref lineNumber, notFoundError, countError);

                if (result.Item1 != Target.AnyNumeric)
                    break;

                // ParseLineDefect enforces the cell count and ranges; the bounds check then
                // rejects columns past the sensor width and spans that end beyond the sensor
                // height.
                var defect = ParseLineDefect(result.Item2, lineNumber);
                var column = new ColumnDefect(defect.Item1, defect.Item2, defect.Item3);

                // Error check.
                if (column.X >= sensorWidth ||
                    (column.Y + column.Height) > sensorHeight)
                    throw CreateParseError(
                        DefectMapFileInfoError.TableEntryOutOfSensorBounds, lineNumber, "Defect is out of bounds.");

                // Store column.
                defects.Add(column);
            }

            targets.Remove(Target.AnyNumeric);

            return result;
        }


        /// <summary>
        /// Row defect counterpart of the column reader: same loop, with the bounds check on X plus
        /// width and on Y.
        /// </summary>
        private static Tuple<Target, string[]> ReadDefects(StreamReader reader, List<Target> targets,
            DefectMapFileInfoError notFoundError, DefectMapFileInfoError countError,
            int? sensorWidth, int? sensorHeight, List<RowDefect> defects, ref int lineNumber)
        {
            targets.Add(Target.AnyNumeric);

            Tuple<Target, string[]> result;

            while (true)
            {
                result = Read(reader, targets, ref lineNumber, notFoundError, countError);

                if (result.Item1 != Target.AnyNumeric)
                    break;

                var defect = ParseLineDefect(result.Item2, lineNumber);
                var line = new RowDefect(defect.Item1, defect.Item2, defect.Item3);

                // Error check.
                if ((line.X + line.Width) > sensorWidth ||
                    line.Y >= sensorHeight)
                    throw CreateParseError(
                        DefectMapFileInfoError.TableEntryOutOfSensorBounds, lineNumber, "Defect is out of bounds.");

                // Store line.
                defects.Add(line);
            }

            targets.Remove(Target.AnyNumeric);

            return result;
        }


        /// <summary>
        /// Point defect reader: rows with exactly two cells, column and row, each below the sensor
        /// size when one is known.
        /// </summary>
        private static Tuple<Target, string[]> ReadDefects(StreamReader reader, List<Target> targets,
            DefectMapFileInfoError notFoundError, DefectMapFileInfoError countError,
            int? sensorWidth, int? sensorHeight, List<PointDefect> defects, ref int lineNumber)
        {
            targets.Add(Target.AnyNumeric);

            Tuple<Target, string[]> result;

            while (true)
            {
                result = Read(reader, targets, ref lineNumber, notFoundError, countError);

                if (result.Item1 != Target.AnyNumeric)
                    break;

                // With a null sensor size both comparisons are false, so 1.0 files accept any
                // non-negative coordinate that fits in a short.
                var defect = ParsePointDefect(result.Item2, lineNumber);
                var point = new PointDefect(defect.Item1, defect.Item2);

                // Error check.
                if (point.X >= sensorWidth ||
                    point.Y >= sensorHeight)
                    throw CreateParseError(
                        DefectMapFileInfoError.TableEntryOutOfSensorBounds, lineNumber, "Defect is out of bounds.");

                // Store point.
                defects.Add(point);
            }

            targets.Remove(Target.AnyNumeric);

            return result;
        }


        /// <summary>
        /// The cluster table header must be exactly "ID,Type,Column,Row,Length", even though rows
        /// may leave the length out.
        /// </summary>
        private static void ReadClusterDefectTableHeader(StreamReader reader, ref int lineNumber)
        {
            var entries = Read(reader, "ID", 5, ref lineNumber,
                DefectMapFileInfoError.TableHeaderInvalid,
                DefectMapFileInfoError.TableHeaderInvalid);

            if (entries[1] != "Type" ||
                entries[2] != "Column" ||
                entries[3] != "Row" ||
                entries[4] != "Length")

                throw CreateParseError(DefectMapFileInfoError.TableHeaderInvalid,
                    lineNumber, "Invalid defect table header.");
        }


        /// <summary>
        /// Column and row tables share the header "Column,Row,Length".
        /// </summary>
        private static void ReadLineDefectTableHeader(StreamReader reader, ref int lineNumber)
        {
            var entries = Read(reader, "Column", 3, ref lineNumber,
                DefectMapFileInfoError.TableHeaderInvalid,
                DefectMapFileInfoError.TableHeaderInvalid);

            if (entries[1] != "Row" ||
                entries[2] != "Length")

                throw CreateParseError(DefectMapFileInfoError.TableHeaderInvalid,
                    lineNumber, "Invalid defect table header.");
        }


        /// <summary>
        /// The pixel table header is "Column,Row".
        /// </summary>
        private static void ReadPointDefectTableHeader(StreamReader reader, ref int lineNumber)
        {
            var entries = Read(reader, "Column", 2, ref lineNumber,
                DefectMapFileInfoError.TableHeaderInvalid,
                DefectMapFileInfoError.TableHeaderInvalid);

            if (entries[1] != "Row")

                throw CreateParseError(DefectMapFileInfoError.TableHeaderInvalid,
                    lineNumber, "Invalid defect table header.");
        }


        /// <summary>
        /// Parses an "ID,Type,Column,Row[,Length]" row into the ID and a rectangle. Type C makes a
        /// column of height Length, R a row of width Length, and P a single pixel; letter case is
        /// ignored.
        /// </summary>
        private static Tuple<int, short, short, short, short> ParseClusterDefectSection(string[] entries, int lineNumber)
        {
            // Cluster defect section length depends on the type of section so the check can only
            // do part of its job at this point.
            if (entries.Length < 2)
                throw CreateParseError(DefectMapFileInfoError.TableEntryMissing, lineNumber,
                    "Not enough columns in the defect table.");

            // ID.
            int id = ParseIntEntry(entries[0], lineNumber, true, DefectMapFileInfoError.TableEntryInvalid);

            // Type.
            var type = entries[1].ToUpperInvariant();

            // Unknown types are rejected before the cell count is checked, because the expected
            // count depends on the type.
            switch (type)
            {
                case "C":
                case "R":
                case "P":
                    break;

                default:
                    throw CreateParseError(DefectMapFileInfoError.ClusterSectionTypeInvalid, lineNumber,
                        "Unknown cluster defect section type.");
            }

            // Point sections may leave out the length column,
            // an empty length column counts as a length of one.
            int entryCount = (type == "P" && entries.Length < 5) || (entries.Length >= 5 && entries[4] == string.Empty)
                ? 4
                : 5;

            // Examples: "7,P,10,20" has 4 cells and length 1; "7,C,10,20," has an empty fifth cell
            // and length 1; "7,R,10,20" needs 5 cells and fails with TableEntryMissing.
            ValidateTableEntryCount(entries, entryCount, lineNumber);

            // Column.
            short x = ParseShortEntry(entries[2], lineNumber, true, DefectMapFileInfoError.TableEntryInvalid);

            // Row.
            short y = ParseShortEntry(entries[3], lineNumber, true, DefectMapFileInfoError.TableEntryInvalid);

            // Length.
            short length = entryCount != 5 ? (short)1 :
                ParseShortEntry(entries[4], lineNumber, false, DefectMapFileInfoError.TableEntryInvalid);

            // A point section written with an explicit length must give 1; for example
            // "7,P,10,20,3" is rejected.
            if (type == "P" && length != 1)
                throw CreateParseError(DefectMapFileInfoError.TableEntryInvalid, lineNumber,
                    "Found a point cluster section with invalid length.");

            // In case of lines.
            short width = type == "R" ? length : (short)1;

            // In case of columns.
            short height = type == "C" ? length : (short)1;

            return Tuple.Create(id, x, y, width, height);
        }


        /// <summary>
        /// Splits a line defect row into index, start and length; index and start may be zero,
        /// length must be positive.
        /// </summary>
        private static Tuple<short, short, short> ParseLineDefect(string[] entries, int lineNumber)
        {
            ValidateTableEntryCount(entries, 3, lineNumber);

            short index = ParseShortEntry(entries[0], lineNumber, true, DefectMapFileInfoError.TableEntryInvalid);
            short start = ParseShortEntry(entries[1], lineNumber, true, DefectMapFileInfoError.TableEntryInvalid);
            short length = ParseShortEntry(entries[2], lineNumber, false, DefectMapFileInfoError.TableEntryInvalid);

            return Tuple.Create(index, start, length);
        }


        /// <summary>
        /// Parses column and row of a point defect; both may be zero.
        /// </summary>
        private static Tuple<short, short> ParsePointDefect(string[] entries, int lineNumber)
        {
            ValidateTableEntryCount(entries, 2, lineNumber);

            short column = ParseShortEntry(entries[0], lineNumber, true, DefectMapFileInfoError.TableEntryInvalid);
            short row = ParseShortEntry(entries[1], lineNumber, true, DefectMapFileInfoError.TableEntryInvalid);

            return Tuple.Create(column, row);
        }


        /// <summary>
        /// Checks that a row has at least entryCount cells and nothing non-empty after them, so
        /// trailing commas are tolerated.
        /// </summary>
        private static void ValidateTableEntryCount(string[] entries, int entryCount, int lineNumber)
        {
            // Too few cells and extra non-empty cells are reported with different error codes.
            if (entries.Length < entryCount)
                throw CreateParseError(DefectMapFileInfoError.TableEntryMissing, lineNumber,
                    "Not enough columns in the defect table.");

            if (entries.Skip(entryCount).Any(e => e != string.Empty))
                throw CreateParseError(DefectMapFileInfoError.TableEntryUnexpected, lineNumber,
                    "Found extra columns in the defect table.");
        }


        #endregion


        #region Reading


        /// <summary>
        /// Carries an error code and a line number from deep inside the parsers up to TryReadFile,
        /// which turns them into the public result.
        /// </summary>
        private class ParseException : Exception
        {
            public ParseException(DefectMapFileInfoError error, int lineNumber, string message, Exception innerException = null)
                : base(message, innerException)
            {
                Error = error;
                LineNumber = lineNumber;
            }

            public DefectMapFileInfoError Error { get; private set; }
            public int LineNumber { get; private set; }
        }

        /// <summary>
        /// Pairs a parsed cluster section with the file line it came from, for disjoint-section
        /// error reporting.
        /// </summary>
        private struct ClusterDefectSectionInfo
        {
            public ClusterDefectSection Section;
            public int LineNumber;
        }


        /// <summary>
        /// Describes what the next line may be: a leading first cell plus the exact number of
        /// non-empty entries it needs. The two static instances are sentinels compared by
        /// reference.
        /// </summary>
        private class Target
        {
            /// <summary>
            /// Both sentinels have a null LeadingEntry, so the switches on LeadingEntry never match
            /// them and they are told apart only by reference.
            /// </summary>
            public static readonly Target EndOfStream = new Target(null, 0);
            public static readonly Target AnyNumeric = new Target(null, 0);

            public Target(string leadingEntry, int entryCount)
            {
                LeadingEntry = leadingEntry;
                EntryCount = entryCount;
            }

            public string LeadingEntry { get; private set; }
            public int EntryCount { get; private set; }

            public override string ToString()
            {
                // Produces the text listed in "Failed to find" messages, such as 'Row Defects' or
                // <any numeric>.
                if (this != EndOfStream)
                    return this != AnyNumeric ?
                        string.Format("'{0}'", LeadingEntry) :
                        "<any numeric>";
                else
                    return "<end of stream>";
            }
        }


        /// <summary>
        /// Reads the next non-blank line and matches it against the allowed targets. On a named
        /// match it checks that exactly the first EntryCount entries are non-empty. Numeric rows
        /// are returned without count checks, because their parsers check the cells.
        /// </summary>
        private static Tuple<Target, string[]> Read(StreamReader reader, IEnumerable<Target> targets,
            ref int lineNumber, DefectMapFileInfoError notFoundError, DefectMapFileInfoError countError)
        {
            // A null result means end of file, and lineNumber has then been reset to 0.
            var entries = ReadNextEntries(reader, ref lineNumber);

            // Null is EOF.
            if (entries == null && targets.Contains(Target.EndOfStream))
                return Tuple.Create(Target.EndOfStream, (string[])null);

            // EndOfStream is excluded because it matches only a null line; a named target needs an
            // exact, case-sensitive first cell, and AnyNumeric needs a first cell that parses as a
            // number.
            var match = entries != null ?
                targets.SingleOrDefault(t => t != Target.EndOfStream &&
                    (t == Target.AnyNumeric ? IsEntryNumeric(entries[0]) : t.LeadingEntry == entries[0])) :
                null;

            // An unexpected line or an early end of file raises notFoundError, listing every
            // target in the message.
            if (match == null)
            {
                var targetStrings = string.Join(",", targets.Select(t => t.ToString()));

                throw CreateParseError(notFoundError, lineNumber,
                    entries == null
                        ? string.Format("Reached end of file while searching for: {0}.", targetStrings)
                        : string.Format("Failed to find: {0}.", targetStrings));
            }

            else if (match == Target.AnyNumeric)
                return Tuple.Create(match, entries);

            else if (entries.Length < match.EntryCount)
                throw CreateParseError(countError, lineNumber, "Not enough entries.");

            else if (entries.Take(match.EntryCount).Any(e => e == string.Empty))
                throw CreateParseError(countError, lineNumber, "Not enough data entries.");

            else if (entries.Skip(match.EntryCount).Any(e => e != string.Empty))
                throw CreateParseError(countError, lineNumber, "Too many data entries.");

            return Tuple.Create(match, entries);
        }


        /// <summary>
        /// Reads a line that must match one named target; EndOfStream is not allowed, so end of
        /// file raises notFoundError.
        /// </summary>
        private static string[] Read(StreamReader reader, string leadingEntry, int entryCount,
            ref int lineNumber, DefectMapFileInfoError notFoundError, DefectMapFileInfoError countError)
        {
            var targets = new Target[] { new Target(leadingEntry, entryCount) };
            // Only the entries are returned, because the single target is already known to the
            // caller.
            return Read(reader, targets, ref lineNumber, notFoundError, countError).Item2;
        }


        /// <summary>
        /// Returns the cells of the next line that has content, skipping blank and comment-only
        /// lines, or null at end of file.
        /// </summary>
        private static string[] ReadNextEntries(StreamReader reader, ref int lineNumber)
        {
            string[] entries;

            do
            {
                // Incremented for every physical line, including skipped ones, so error numbers
                // match the file's real line numbers.
                ++lineNumber;

                string stringLine;

                try
                {
                    stringLine = reader.ReadLine();
                }
                catch (IOException ioException)
                {
                    throw CreateParseError(
                        DefectMapFileInfoError.FileNotAccessible, lineNumber, "Failed to read line.", ioException);
                }
                catch (OutOfMemoryException memoryException)
                {
                    throw CreateParseError(
                        DefectMapFileInfoError.FileInvalid, lineNumber, "Not enough memory to read line.", memoryException);
                }

                // EOF reached if we read a null line.
                if (stringLine == null)
                {
                    lineNumber = 0;
                    return null;
                }

                // A reference comparison with blankLine_ is enough, because ParseLine returns that
                // shared instance for every line without content.
                entries = ParseLine(stringLine);
            }
            // Keep reading until non-blank line comes along.
            // Non-blank means more than just white space and a comment (if there is one).
            while (entries == blankLine_);

            return entries;
        }


        /// <summary>
        /// The only separator is a comma; quoting is not supported, so a cell cannot contain a
        /// comma.
        /// </summary>
        private static readonly char[] csvSeparator_ = ",".ToCharArray();
        /// <summary>
        /// Shared sentinel for lines without content; ReadNextEntries compares against this exact
        /// instance.
        /// </summary>
        private static readonly string[] blankLine_ = new string[0];


        /// <summary>
        /// Removes everything from the first '#', trims, splits on commas and trims each cell. For
        /// example "Row Defects # note" gives ["Row Defects"] and " , ,  " gives the blank
        /// sentinel.
        /// </summary>
        private static string[] ParseLine(string line)
        {
            int comment = line.IndexOf('#');

            if (comment != -1)
                line = line.Remove(comment);

            line = line.Trim();

            if (line == string.Empty)
                return blankLine_;

            // Empty cells are kept, so a line such as "3,,5" yields an empty middle cell that
            // later count checks reject.
            var entries = line.Split(csvSeparator_).Select(e => e.Trim()).ToArray();

            if (entries.All(e => e == string.Empty))
                return blankLine_;

            return entries;
        }


        /// <summary>
        /// Decides whether a line is a table row. It accepts any invariant floating-point text, so
        /// "1.5" or "1e3" counts as a row and then fails the integer parse with TableEntryInvalid.
        /// </summary>
        private static bool IsEntryNumeric(string entry)
        {
            double value;

            // The invariant culture keeps number parsing independent of the machine's regional
            // settings.
            return double.TryParse(entry, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }


        /// <summary>
        /// Parses a non-negative int, optionally allowing zero; every failure throws with the given
        /// error code at the given line.
        /// </summary>
        private static int ParseIntEntry(string entry, int lineNumber, bool allowZero, DefectMapFileInfoError error)
        {
            int number;
            // NumberStyles.Integer accepts surrounding spaces and a leading sign, so negative
            // values are parsed first and then rejected below.
            bool parsed = int.TryParse(entry, NumberStyles.Integer, CultureInfo.InvariantCulture, out number);

            if (!parsed)
                throw CreateParseError(error, lineNumber, "Failed to parse integer entry.");

            else if (number < 0)
                throw CreateParseError(error, lineNumber, "Integer entry is negative.");

            else if (number == 0 && !allowZero)
                throw CreateParseError(error, lineNumber, "Integer entry is zero.");

            return number;
        }


        /// <summary>
        /// Same rules as ParseIntEntry for short cells, so values above 32767 fail to parse and are
        /// reported as unparseable.
        /// </summary>
        private static short ParseShortEntry(string entry, int lineNumber, bool allowZero, DefectMapFileInfoError error)
        {
            short number;
            bool parsed = short.TryParse(entry, NumberStyles.Integer, CultureInfo.InvariantCulture, out number);

            if (!parsed)
                throw CreateParseError(error, lineNumber, "Failed to parse integer entry.");

            else if (number < 0)
                throw CreateParseError(error, lineNumber, "Integer entry is negative.");

            else if (number == 0 && !allowZero)
                throw CreateParseError(error, lineNumber, "Integer entry is zero.");

            return number;
        }


        private static ParseException CreateParseError(DefectMapFileInfoError error, int lineNumber,
            string message, Exception innerException = null)
        {
            return new ParseException(error, lineNumber, string.Format("{0} (line {1})", message, lineNumber), innerException);
        }


        #endregion
    }
}
