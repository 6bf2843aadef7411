using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace TorleTo.SensingDevices
{
    /// <summary>
    /// Defines a map of pixel defects that the detector should correct in
    /// supplied data in the rendering pipeline.  Lacking explicit sensor
    /// dimensions, the type does not do bound-checking.
    /// </summary>
    public class PixelDefectMap
    {
        /// <summary>
        /// Empty pixel defect map, faster than checking for every instance that
        /// the caller performs proper null checks.
        /// </summary>
        private static readonly PixelDefectMap empty_ = new
            PixelDefectMap(Enumerable.Empty<ColumnDefect>(),
            Enumerable.Empty<RowDefect>(), Enumerable.Empty<PointDefect>());

        /// <summary>
        /// Initializes a new instance of the <see cref="PixelDefectMap"/>
        /// class with cluster, column, row, and point defects - bounds are
        /// only checked if sensor dimensions are supplied.
        /// </summary>
        /// <param name="clusterDefects">
        /// An <see cref="IEnumerable{T}"/> containing rectangular shaped
        /// clustered defects in pixel number coordinates.
        /// </param>
        /// <param name="columnDefects">
        /// An <see cref="IEnumerable{T}"/> containing a column defects in pixel
        /// number coordinates.
        /// </param>
        /// <param name="rowDefects">
        /// An <see cref="IEnumerable{T}"/> containing a row defects in pixel
        /// number coordinates.
        /// </param>
        /// <param name="pointDefects">
        /// An <see cref="IEnumerable{T}"/> containing a point defects in pixel
        /// number coordinates.
        /// </param>
        /// <param name="sensorWidth">
        /// Optional width of the sensor in pixels; used for bound-checking
        /// cluster, column, row, and point defects.
        /// </param>
        /// <param name="sensorHeight">
        /// Optional height of the sensor in pixels; used for bound-checking
        /// cluster, column, row, and point defects.
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="clusterDefects"/> is <see langword="null"/>
        /// (Nothing in Visual Basic .NET).
        /// -or-
        /// <paramref name="columnDefects"/> is <see langword="null"/>
        /// (Nothing in Visual Basic .NET).
        /// -or-
        /// <paramref name="rowDefects"/> is <see langword="null"/>
        /// (Nothing in Visual Basic .NET).
        /// -or-
        /// <paramref name="pointDefects"/> is <see langword="null"/>
        /// (Nothing in Visual Basic .NET).
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <paramref name="sensorWidth"/> or <paramref name="sensorHeight"/>
        /// are not both <see langword="null"/> (Nothing in Visual Basic .NET)
        /// and not both non-<see langword="null"/>.
        /// -or-
        /// <paramref name="clusterDefects"/> specified any cluster that fell
        /// outside of specified sensor dimensions.
        /// -or-
        /// <paramref name="columnDefects"/> specified any column defect that
        /// fell outside of specified sensor dimensions.
        /// -or-
        /// <paramref name="rowDefects"/> specified any row defect that
        /// fell outside of specified sensor dimensions.
        /// -or-
        /// <paramref name="pointDefects"/> specified any points defect that
        /// fell outside of specified sensor dimensions.
        /// </exception>
        public PixelDefectMap(IEnumerable<ClusterDefect> clusterDefects,
            IEnumerable<ColumnDefect> columnDefects,
            IEnumerable<RowDefect> rowDefects,
            IEnumerable<PointDefect> pointDefects,
            int? sensorWidth = null, int? sensorHeight = null)
        {
            if (clusterDefects == null)
                throw new ArgumentNullException("clusterDefects");

            if (columnDefects == null)
                throw new ArgumentNullException("columnDefects");

            if (rowDefects == null)
                throw new ArgumentNullException("rowDefects");

            if (pointDefects == null)
                throw new ArgumentNullException("pointDefects");

            // Exclusive-or is true exactly when only one of the two dimensions is given; when both
            // are missing, bounds are not checked at all.
            if (sensorWidth.HasValue ^ sensorHeight.HasValue)
                throw new ArgumentException("Both sensor dimensions must be " +
                    "supplied if the other is.");

            // Bounds checking
            if (sensorWidth.HasValue && sensorHeight.HasValue)
            {
                // Check cluster bounds
                var allClusterSections = clusterDefects.SelectMany(c => c.Sections);

                // End coordinates are exclusive, so a section fits when X + Width <= sensorWidth;
                // on a 512-wide sensor a section at X 510 with width 2 passes, but one with width
                // 3 throws.
                if (allClusterSections.Any(s => (s.X + s.Width) > sensorWidth ||
                    (s.Y + s.Height) > sensorHeight))
                    throw new ArgumentException("Cluster defects are out of bounds.");

                // Check column bounds
                if (columnDefects.Any(c => c.X >= sensorWidth ||
                    (c.Y + c.Height) > sensorHeight))
                    throw new ArgumentException("Column defects are out of bounds.");

                // Check row bounds
                if (rowDefects.Any(r => (r.X + r.Width) > sensorWidth ||
                    r.Y >= sensorHeight))
                    throw new ArgumentException("Row defects are out of bounds.");

                // Check point bounds
                if (pointDefects.Any(p => p.X >= sensorWidth ||
                    p.Y >= sensorHeight))
                    throw new ArgumentException("Point defects are out of bounds.");
            }

            // Copy without validation - column, row, and point defects
            // already validated at structure level, and clusters at
            // construction.
            ClusterDefects = new ReadOnlyCollection<ClusterDefect>(
                clusterDefects.ToList());

            // Each sequence is copied with ToList, so changing the source collections later does
            // not affect the map; each sequence is also enumerated twice when bounds are checked.
            ColumnDefects = new ReadOnlyCollection<ColumnDefect>(
                columnDefects.ToList());

            RowDefects = new ReadOnlyCollection<RowDefect>(
                rowDefects.ToList());

            PointDefects = new ReadOnlyCollection<PointDefect>(
                pointDefects.ToList());

            // Some of these values may be null, and that's by design
            SensorWidth = sensorWidth;
            // SensorWidth and SensorHeight are either both null or both set, because of the check
            // above.
            SensorHeight = sensorHeight;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PixelDefectMap"/>
        /// class without any cluster defects - bounds are only checked if
        /// sensor dimensions are supplied.
        /// </summary>
        /// <param name="columnDefects">
        /// An <see cref="IEnumerable{T}"/> containing a column defects in pixel
        /// number coordinates.
        /// </param>
        /// <param name="rowDefects">
        /// An <see cref="IEnumerable{T}"/> containing a row defects in pixel
        /// number coordinates.
        /// </param>
        /// <param name="pointDefects">
        /// An <see cref="IEnumerable{T}"/> containing a point defects in pixel
        /// number coordinates.
        /// </param>
        /// <param name="sensorWidth">
        /// Optional width of the sensor in pixels; used for bound-checking
        /// column, row, and point defects.
        /// </param>
        /// <param name="sensorHeight">
        /// Optional height of the sensor in pixels; used for bound-checking
        /// column, row, and point defects.
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="columnDefects"/> is <see langword="null"/>
        /// (Nothing in Visual Basic .NET).
        /// -or-
        /// <paramref name="rowDefects"/> is <see langword="null"/>
        /// (Nothing in Visual Basic .NET).
        /// -or-
        /// <paramref name="pointDefects"/> is <see langword="null"/>
        /// (Nothing in Visual Basic .NET).
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <paramref name="sensorWidth"/> or <paramref name="sensorHeight"/>
        /// are not both <see langword="null"/> (Nothing in Visual Basic .NET)
        /// and not both non-<see langword="null"/>.
        /// -or-
        /// <paramref name="columnDefects"/> specified any column defect that
        /// fell outside of specified sensor dimensions.
        /// -or-
        /// <paramref name="rowDefects"/> specified any row defect that
        /// fell outside of specified sensor dimensions.
        /// -or-
        /// <paramref name="pointDefects"/> specified any points defect that
        /// fell outside of specified sensor dimensions.
        /// </exception>
        public PixelDefectMap(IEnumerable<ColumnDefect> columnDefects,
            IEnumerable<RowDefect> rowDefects,
            IEnumerable<PointDefect> pointDefects,
            int? sensorWidth = null, int? sensorHeight = null)
            : this(Enumerable.Empty<ClusterDefect>(), columnDefects, rowDefects,
            pointDefects, sensorWidth, sensorHeight)
        {
        }

        /// <summary>
        /// Gets an empty <see cref="PixelDefectMap"/> instance for faster
        /// performance when there are no actual defects.
        /// </summary>
        public static PixelDefectMap Empty
        {
            get { return empty_; }
        }

        /// <summary>
        /// Gets all rectangular clusters of defects to be corrected.
        /// </summary>
        public ReadOnlyCollection<ClusterDefect> ClusterDefects
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets all vertical line defects to be corrected.
        /// </summary>
        public ReadOnlyCollection<ColumnDefect> ColumnDefects
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets all horizontal line defects to be corrected.
        /// </summary>
        public ReadOnlyCollection<RowDefect> RowDefects
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets all point defects to be corrected.
        /// </summary>
        public ReadOnlyCollection<PointDefect> PointDefects
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the sensor width, or <see langword="null"/> (Nothing in
        /// Visual Basic .NET) if no bound checking is performed.
        /// </summary>
        public int? SensorWidth
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the sensor height, or <see langword="null"/> (Nothing in
        /// Visual Basic .NET) if no bound checking is performed.
        /// </summary>
        public int? SensorHeight
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns a string representation of the map, containing its
        /// components.
        /// </summary>
        public override string ToString()
        {
            // Counts are listed as cluster/column/row/point, and the size is appended only when
            // known; for example, "1/2/0/3 defects [512x512]".
            return String.Format("{0}/{1}/{2}/{3} defects{4}",
                ClusterDefects.Count, ColumnDefects.Count,
                RowDefects.Count, PointDefects.Count,
                ((SensorWidth.HasValue) && (SensorHeight.HasValue)) ?
                String.Format(" [{0}x{1}]", SensorWidth, SensorHeight) :
                String.Empty);
        }
    }
}
