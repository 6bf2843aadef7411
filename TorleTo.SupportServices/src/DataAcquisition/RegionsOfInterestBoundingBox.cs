using System;
using System.Collections.Generic;
using System.Linq;
using TorleTo.DataProcessing;
using TorleTo.SensingDevices;
using TorleTo.SupportServices.Utilities;


namespace TorleTo.DataAcquisition
{
    /// <summary>
    /// Represents the bounding box of a RegionOfInterestCollection and how to pack the regions in a data buffer.
    /// </summary>
    public class RegionsOfInterestBoundingBox
    {
        /// <summary>
        /// Represents a unique sensor Y coordinate in which new region restart X coordinates can be set.
        /// </summary>
        private class ReadoutBlockBoundary
        {
            /// <summary>
            /// Boundaries are equal when their Y is the same, which lets Distinct collapse a
            /// region's bottom edge with another's top edge.
            /// </summary>
            public readonly int NormalizedSensorY;
            public int SensorYBinning;
            public int DataWidth;

            public ReadoutBlockBoundary(int normalizedSensorY)
            {
                NormalizedSensorY = normalizedSensorY;
            }

            public override string ToString()
            {
                return string.Format("Y = {0}; W = {1}; B = {2}", NormalizedSensorY, DataWidth, SensorYBinning);
            }

            public static readonly IEqualityComparer<ReadoutBlockBoundary> Comparer = new EqualityComparer();
            private class EqualityComparer : IEqualityComparer<ReadoutBlockBoundary>
            {
                public bool Equals(ReadoutBlockBoundary x, ReadoutBlockBoundary y)
                {
                    return x.NormalizedSensorY == y.NormalizedSensorY;
                }

                public int GetHashCode(ReadoutBlockBoundary obj)
                {
                    return obj.NormalizedSensorY.GetHashCode();
                }
            }
        }



        /// <summary>
        /// Initializes a new instance of the RegionsOfInterestBoundingBox class.
        /// </summary>
        /// <param name="regions">The collection of RegionOfInterest structures to pack in a data buffer.</param>
        /// <param name="packing">The algorithm to use for packing the regions in a buffer.</param>
        /// <param name="relativeToReadout">The readout orientation relative to the packed buffer orientation.</param>
        /// <exception cref="System.ArgumentNullException">regions is null.</exception>
        /// <exception cref="System.ArgumentException">Unknown ImageOrientation value.</exception>
        /// <exception cref="System.ArgumentException">Unknown RegionsOfInterestPacking value.</exception>
        /// <exception cref="System.NotSupportedException">Only sensor y-binning aligned regions are supported.</exception>
        public RegionsOfInterestBoundingBox(RegionOfInterestCollection regions, RegionsOfInterestPacking packing, ImageOrientation relativeToReadout)
        {
            if (regions == null) throw new ArgumentNullException("regions");

            switch (packing)
            {
                default: throw new ArgumentException("Unknown RegionsOfInterestPacking value.", "packing");
                case RegionsOfInterestPacking.RasterOrder:
                case RegionsOfInterestPacking.QuadletAlignedBoundingBox:
                case RegionsOfInterestPacking.RegionOrder:
                    // Any combination of these flags is accepted; a bit outside them is rejected
                    // before any state is set.
                    const ImageOrientation validOrientations = ImageOrientation.FlippedHorizontally | ImageOrientation.FlippedVertically | ImageOrientation.RotatedClockwise;
                    if ((relativeToReadout & ~validOrientations) != 0) throw new ArgumentException("Unknown ImageOrientation value.", "relativeToReadout");

                    Regions = regions;
                    Packing = packing;
                    RelativeToReadout = relativeToReadout;

                    // Region order stacks regions one after another, so it needs no orientation
                    // mapping or Y-block analysis.
                    if (Packing == RegionsOfInterestPacking.RegionOrder)
                    {
                        SetBoundingBox();
                        SetIsFilled();
                    }
                    else
                    {
                        var normalized = NormalizeToReadout();
                        var boundaries = Pack(normalized);
                        SetBoundingBox(boundaries);
                        SetIsFilled(boundaries);
                    }
                    break;
            }
        }

        /// <summary>
        /// Gets the collection of regions of interest the instance packs.
        /// </summary>
        public RegionOfInterestCollection Regions { get; private set; }

        /// <summary>
        /// Gets the buffer packing algorithm.
        /// </summary>
        public RegionsOfInterestPacking Packing { get; private set; }

        /// <summary>
        /// Gets the readout orientation relative to the packed buffer orientation.
        /// </summary>
        public ImageOrientation RelativeToReadout { get; private set; }

        /// <summary>
        /// Gets the buffer orientation corresponding to the int dataWidth, int dataHeight constructor usage of ImageCoordinateConverter.Convert().
        /// </summary>
        public int DataWidth { get; private set; }

        /// <summary>
        /// Gets the buffer orientation corresponding to the int dataWidth, int dataHeight constructor usage of ImageCoordinateConverter.Convert().
        /// </summary>
        public int DataHeight { get; private set; }

        /// <summary>
        /// Gets a value indicating whether all packed regions are packed in a rectangluar array.
        /// </summary>
        public bool IsFilled { get; private set; }



        /// <summary>
        /// Translates the regions so their joint bounding box starts at 0,0, then maps them into
        /// readout orientation. Packing always works on readout rows.
        /// </summary>
        private RegionOfInterestCollection NormalizeToReadout()
        {
            // translate everything to CCD 0,0 to avoid region translation conditionals.
            var startX = Int32.MaxValue;
            var startY = Int32.MaxValue;
            var endX = Int32.MinValue;
            var endY = Int32.MinValue;
            foreach (var region in Regions)
            {
                startX = Math.Min(startX, region.X);
                startY = Math.Min(startY, region.Y);
                endX = Math.Max(endX, region.X + region.Width);
                endY = Math.Max(endY, region.Y + region.Height);
            }
            var boundingWidth = endX - startX;
            var boundingHeight = endY - startY;
            var translated = Regions.Select(r => new RegionOfInterest(r.X - startX, r.Width, r.XBinning, r.Y - startY, r.Height, r.YBinning));

            // transform to readout normal
            var converter = new ImageCoordinateConverter(RelativeToReadout, boundingWidth, boundingHeight, ImageOrientation.Normal);
            // Each region is mapped by two opposite corners, and the new corner is their minimum.
            // That holds for every flip and rotation, and the size comes from the corner distance
            // plus one.
            var normalized = from s in translated
                             let x1 = converter.ConvertToXCoordinate(s.X, s.Y)
                             let x2 = converter.ConvertToXCoordinate(s.X + s.Width - 1, s.Y + s.Height - 1)
                             let y1 = converter.ConvertToYCoordinate(s.X, s.Y)
                             let y2 = converter.ConvertToYCoordinate(s.X + s.Width - 1, s.Y + s.Height - 1)
                             let x = Math.Min(x1, x2)
                             let w = Math.Abs(x2 - x1) + 1
                             let xbinning = converter.Rotated ? s.YBinning : s.XBinning
                             let y = Math.Min(y1, y2)
                             let h = Math.Abs(y2 - y1) + 1
                             let ybinning = converter.Rotated ? s.XBinning : s.YBinning
                             select new RegionOfInterest(x, w, xbinning, y, h, ybinning);

            return new RegionOfInterestCollection(normalized);
        }

        private IEnumerable<ReadoutBlockBoundary> Pack(RegionOfInterestCollection normalized)
        {
            // One boundary per distinct top and bottom edge, sorted by Y. Each boundary stands for
            // the rows from its Y up to the next boundary, so the last one has zero width and zero
            // binning.
            var blocks = (from n in normalized
                          let start = new ReadoutBlockBoundary(n.Y)
                          let end = new ReadoutBlockBoundary(n.Y + n.Height)
                          let bounds = new[] { start, end }
                          from b in bounds
                          orderby b.NormalizedSensorY
                          select b)
                .Distinct(ReadoutBlockBoundary.Comparer)
                .ToList();

            foreach (var rect in normalized)
            {
                foreach (var block in blocks)
                {
                    if (block.NormalizedSensorY >= rect.Y)
                    {
                        // Boundaries are sorted by Y, so the first one at or past the region's
                        // bottom edge ends the scan; the end boundary itself starts the next block
                        // and takes nothing from this region.
                        if (block.NormalizedSensorY >= rect.Y + rect.Height) break;
                        if (block.SensorYBinning == 0) block.SensorYBinning = rect.YBinning;
                        // The first region to reach a block fixes its Y binning; any later region
                        // over the same block must use the same binning and the same phase (start
                        // Y modulo binning), or its binned rows would not line up in one buffer
                        // row.
                        if (block.SensorYBinning != rect.YBinning || block.NormalizedSensorY % block.SensorYBinning != rect.Y % rect.YBinning)
                        {
                            throw new NotSupportedException("Only sensor y-binning aligned regions are supported.");
                        }
                        // Widths add up because regions sharing a block are laid side by side in
                        // the same buffer rows. A 100-pixel region at X binning 4 adds 25.
                        block.DataWidth += rect.Width / rect.XBinning;
                    }
                }
            }
            return blocks;
        }



        /// <summary>
        /// Regions are stacked vertically: the buffer is as wide as the widest binned region, and
        /// as tall as all binned heights added together.
        /// </summary>
        private void SetBoundingBox()
        {
            DataWidth = Regions.Max(r => r.Width / r.XBinning);
            DataHeight = Regions.Sum(r => r.Height / r.YBinning);
        }

        private void SetBoundingBox(IEnumerable<ReadoutBlockBoundary> boundaries)
        {
            var width = 0;
            var totalHeight = 0;
            var y1 = -1;
            var previousBinning = 0;
            foreach (var boundary in boundaries)
            {
                width = Math.Max(width, boundary.DataWidth);
                // The first boundary has no earlier one to measure from, and previousBinning is 0
                // until it has been seen.
                if (previousBinning != 0)
                {
                    // The rows between two boundaries are binned with the earlier boundary's
                    // binning. A span from Y 10 to Y 30 at binning 4 gives 5 buffer rows. A gap no
                    // region covers has binning 0 and adds no rows.
                    totalHeight = totalHeight + (boundary.NormalizedSensorY - y1) / previousBinning;
                }
                y1 = boundary.NormalizedSensorY;
                previousBinning = boundary.SensorYBinning;
            }

            if (Packing == RegionsOfInterestPacking.QuadletAlignedBoundingBox)
            {
                // Rounds up to a multiple of 4, for example 13 becomes 16.
                width = (width + 3) / 4 * 4;
            }
            // The packed block is laid out in readout orientation, so a clockwise rotation swaps
            // buffer width and height back.
            DataWidth = IsRotated ? totalHeight : width;
            DataHeight = IsRotated ? width : totalHeight;
        }

        private void SetIsFilled()
        {
            // The stacked buffer is a full rectangle only when every binned region has the same
            // width.
            IsFilled = Regions.All(r => r.Width / r.XBinning == DataWidth);
        }

        private void SetIsFilled(IEnumerable<ReadoutBlockBoundary> boundaries)
        {
            if (Packing == RegionsOfInterestPacking.QuadletAlignedBoundingBox)
            {
                // In this packing every row is padded to the common width, so the buffer is always
                // a full rectangle.
                IsFilled = true;
                return;
            }

            // Undoes the swap made in SetBoundingBox, so the width is compared in readout
            // orientation.
            var boundingBoxWidth = IsRotated ? DataHeight : DataWidth;
            // Zero-width blocks add no buffer rows, so they do not count against filling.
            IsFilled = boundaries.All(b => b.DataWidth == boundingBoxWidth || b.DataWidth == 0);
        }

        private bool IsRotated { get { return (RelativeToReadout & ImageOrientation.RotatedClockwise) != 0; } }
    }
}
