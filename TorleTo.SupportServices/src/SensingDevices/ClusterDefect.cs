using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace TorleTo.SensingDevices
{
    /// <summary>
    /// Describes a rectangular cluster of defective pixels described by
    /// one or more <see cref="ClusterDefectSection"/> instances.
    /// </summary>
    public struct ClusterDefect
    {
        /// <summary>
        /// Partitions a given enumeration of
        /// <see cref="ClusterDefectSection"/> instances into adjacency pools,
        /// each forming one <see cref="ClusterDefect"/> instance.
        /// </summary>
        /// <param name="sections">
        /// An enumerable containing <see cref="ClusterDefectSection"/>
        /// instances.
        /// </param>
        /// <returns>
        /// A list of <see cref="ClusterDefect"/> instances, one per pool of
        /// adjacent sections; if an empty enumeration is supplied, an empty
        /// list is returned.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="sections"/> is <see langword="null"/>
        /// (Nothing in Visual Basic .NET).
        /// </exception>
        /// <remarks>
        /// Each <see cref="ClusterDefectSection"/> is assigned to the first
        /// pool it is found to be adjacent to; pools that the section
        /// bridges are then merged.
        /// </remarks>
        public static List<ClusterDefect> Create(IEnumerable<ClusterDefectSection> sections)
        {
            if (sections == null)
                throw new ArgumentNullException("sections");

            // Returning early avoids indexing the first element of an empty list inside
            // PoolAdjacentSections.
            if (!sections.Any())
                return new List<ClusterDefect>();

            // Pooling already copies the data, so the constructor need not
            // copy and validate it again.
            return PoolAdjacentSections(sections).Select(p =>
                new ClusterDefect(p.Sections, false)).ToList();
        }

        /// <summary>
        /// Pools adjacent <see cref="ClusterDefectSection"/> structures.
        /// </summary>
        /// <param name="sections">
        /// An enumerable of <see cref="ClusterDefectSection"/> structures to
        /// sequentially consume for adjacency pools.
        /// </param>
        /// <returns>
        /// A <see cref="List{T}"/> of pooled sections.
        /// </returns>
        /// <remarks>
        /// A tree traversal algorithm is not used to detect adjacency - 
        /// sections are not moved once adjacency is detected - rather,
        /// discovered adjacencies are merged.
        /// </remarks>
        private static List<AdjacencyPool> PoolAdjacentSections(
            IEnumerable<ClusterDefectSection> sections)
        {
            // Sort the list by y, then x for stability - this also means
            // adjacent sections are farther down the list.  Although this
            // does not improve efficiency in terms of the number of iterations
            // to build the list, it does improve the number of merges required
            // to merge pools when detecting that a section added to its
            // adjacency list may bridge other pools.
            List<ClusterDefectSection> sortedSections =
                sections.ToList();

            // Sections are ordered by Y, then by X; sections with equal coordinates compare as 0
            // and keep no guaranteed relative order.
            sortedSections.Sort((a, b) =>
                (a.Y < b.Y) ? -1 : ((a.Y > b.Y) ? 1 : ((a.X < b.X) ? -1 :
                    ((a.X > b.X) ? 1 : 0))));

            // Add first section to an adjacency pool
            var adjacentSectionLists = new List<AdjacencyPool>
            {
                new AdjacencyPool(sortedSections[0], sortedSections.Count)
            };

            if (sortedSections.Count == 1)
                return adjacentSectionLists;

            for (int i = 1; i < sortedSections.Count; i++)
            {
                var s = sortedSections[i];

                // Cache any pool it may be adjacent to
                AdjacencyPool containedIn = null;

                // A section joins only the first adjacent pool found; the second pass below picks
                // up any other pools it also touches.
                for (int l = 0; l < adjacentSectionLists.Count; l++)
                {
                    var list = adjacentSectionLists[l];

                    // Since sections are sorted, boxes combine and
                    // scanning a merged box is more likely to be a
                    // hit, so scanning is faster than a binary search.
                    if (list.IsAdjacent(s))
                    {
                        // If the section is adjacent to the box, add it.
                        list.Add(s);
                        containedIn = list;
                        break;
                    }
                }

                // If not contained in this pass, create a new pool
                // containing exactly one element.
                if (containedIn == null)
                {
                    // The continue skips the merge pass, because a section that was not adjacent
                    // to any pool has nothing to bridge.
                    adjacentSectionLists.Add(new AdjacencyPool(s));
                    continue;
                }

                // If the new section bridges to other defects,
                // merge them into one bounding volume
                for (int l = 0; l < adjacentSectionLists.Count; l++)
                {
                    var list = adjacentSectionLists[l];

                    // Skip self
                    if (ReferenceEquals(list, containedIn))
                        continue;

                    if (list.IsAdjacent(s))
                    {
                        // Merge the list into the containing list
                        containedIn.Merge(list);
                        adjacentSectionLists.RemoveAt(l--);
                    }
                }
            }

            return adjacentSectionLists;
        }

        /// <summary>
        /// Private class containing the pooling state.
        /// </summary>
        private class AdjacencyPool
        {
            /// <summary>
            /// Bounds are half-open: Right and Bottom are one past the last pixel, so a 2x3 section
            /// at (4,5) gives Left 4, Top 5, Right 6, Bottom 8.
            /// </summary>
            public int BoundingBoxLeft;
            public int BoundingBoxTop;
            public int BoundingBoxRight;
            public int BoundingBoxBottom;
            public List<ClusterDefectSection> Sections;

            public AdjacencyPool(ClusterDefectSection section, int capacity = 0)
            {
                BoundingBoxLeft = section.X;
                BoundingBoxTop = section.Y;
                BoundingBoxRight = section.X + section.Width;
                BoundingBoxBottom = section.Y + section.Height;

                Sections = new List<ClusterDefectSection>(capacity) { section };
            }

            public bool IsAdjacent(ClusterDefectSection section)
            {
                // One for things like (0, -1) above origin - we want to assume
                // boundaries so if the adjacent pixel is off of the array, it
                // works for a bounding volume.
                int left = section.X - 1;
                int top = section.Y - 1;
                int right = section.X + section.Width + 1;
                int bottom = section.Y + section.Height + 1;

                // Intervals overlap when either start falls inside the other interval; the test
                // against the pool's bounding box only rules pools out, and the per-section scan
                // below decides actual adjacency.
                bool contained_x = (left >= BoundingBoxLeft && left < BoundingBoxRight) ||
                    (BoundingBoxLeft >= left && BoundingBoxLeft < right);

                bool contained_y = (top >= BoundingBoxTop && top < BoundingBoxBottom) ||
                    (BoundingBoxTop >= top && BoundingBoxTop < bottom);

                // Super-fast exit when no bounding box intersection
                if (!contained_x || !contained_y)
                    return false;

                // Scan from the end of the list backwards
                for (int i = Sections.Count - 1; i > -1; i--)
                {
                    // Check bounding boxes - if not intersecting, not adjacent
                    var s = Sections[i];

                    int sBoundingBoxLeft = s.X;
                    int sBoundingBoxTop = s.Y;
                    int sBoundingBoxRight = s.X + s.Width;
                    int sBoundingBoxBottom = s.Y + s.Height;

                    contained_x = (left >= sBoundingBoxLeft &&
                        left < sBoundingBoxRight) ||
                        (sBoundingBoxLeft >= left && sBoundingBoxLeft < right);

                    contained_y = (top >= sBoundingBoxTop &&
                        top < sBoundingBoxBottom) ||
                        (sBoundingBoxTop >= top && sBoundingBoxTop < bottom);

                    if (contained_x)
                        if (contained_y)
                            return true;
                }

                return false;
            }

            public void Add(ClusterDefectSection section)
            {
                BoundingBoxLeft = Math.Min(BoundingBoxLeft, section.X);
                BoundingBoxTop = Math.Min(BoundingBoxTop, section.Y);
                BoundingBoxRight = Math.Max(BoundingBoxRight,
                    section.X + section.Width);
                BoundingBoxBottom = Math.Max(BoundingBoxBottom,
                    section.Y + section.Height);

                Sections.Add(section);
            }

            public void Merge(AdjacencyPool pool)
            {
                BoundingBoxLeft = Math.Min(BoundingBoxLeft, pool.BoundingBoxLeft);
                BoundingBoxTop = Math.Min(BoundingBoxTop, pool.BoundingBoxTop);
                BoundingBoxRight = Math.Max(BoundingBoxRight, pool.BoundingBoxRight);
                BoundingBoxBottom = Math.Max(BoundingBoxBottom, pool.BoundingBoxBottom);
                // Sections from the merged pool are appended, not deduplicated; the caller removes
                // that pool from the list afterwards.
                Sections.AddRange(pool.Sections);
            }
        }

        /// <summary>
        /// Private constructor that optionally copies and validates the data.
        /// </summary>
        /// <param name="sections">
        /// An <see cref="IEnumerable{T}"/> with each
        /// <see cref="ClusterDefectSection"/>.
        /// </param>
        /// <param name="copyAndValidate">
        /// Argument to indicate the data in <paramref name="sections"/>
        /// must be copied and validated; this speeds up operations on
        /// the array in the <see cref="Create"/> method as it already
        /// makes a copy and need only construct with
        /// <paramref name="copyAndValidate"/> set to <see langword="false"/>.
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="sections"/> is <see langword="null"/>
        /// (Nothing in Visual Basic .NET).
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// <paramref name="sections"/> is empty.
        /// -or-
        /// <paramref name="sections"/> contains <see cref="ClusterDefectSection"/>
        /// instances that are not adjacent.
        /// </exception>
        private ClusterDefect(IEnumerable<ClusterDefectSection> sections,
            bool copyAndValidate) : this()
        {
            if (!copyAndValidate)
            {
                // The cast assumes the caller passes the List built by pooling; the
                // ReadOnlyCollection wraps that list without copying it.
                Sections =
                    new ReadOnlyCollection<ClusterDefectSection>((List<ClusterDefectSection>)sections);
                return;
            }

            if (sections == null)
                throw new ArgumentNullException("sections");

            if (!sections.Any())
                throw new ArgumentException(
                    "Cluster defect sections cannot be empty.");

            var adjacentSections = PoolAdjacentSections(sections);

            // More than one pool means the sections form separate islands and cannot describe a
            // single cluster.
            if (adjacentSections.Count > 1)
                throw new ArgumentException("Sections are not adjacent.", "sections");

            Sections = new ReadOnlyCollection<ClusterDefectSection>(adjacentSections[0].Sections);
        }

        /// <summary>
        /// Gets a <see cref="ReadOnlyCollection{T}"/> containing one or more
        /// rectangular defective pixel regions forming the cluster.
        /// </summary>
        public ReadOnlyCollection<ClusterDefectSection> Sections
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns a string representation of the cluster defect, containing
        /// its components.
        /// </summary>
        public override string ToString()
        {
            return Sections.Count != 1 ? String.Format("{0} sections",
                Sections.Count) : Sections[0].ToString();
        }
    }
}
