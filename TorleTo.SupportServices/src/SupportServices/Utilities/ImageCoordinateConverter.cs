/*
 * Converts pixel coordinates, row-major pixel indices and regions of interest between an original
 * (camera) orientation and a target orientation. Each orientation is built from a horizontal flip
 * flag, a vertical flip flag and a clockwise quarter-turn flag. The constructor fixes both
 * orientations and the original size, derives the target size, and precomputes the relative
 * orientation in each direction. The To methods read relative_ and original_, while the From
 * methods read relativeInverse_ and target_. The static helpers compose orientations and treat a
 * half turn as both flips together.
 */
namespace TorleTo.SupportServices.Utilities
{
    #region Namepace Imports

    using System;
    using TorleTo.DataProcessing;
    using TorleTo.SensingDevices;

    #endregion

    /// <summary>
    /// Represents an image coordinate converter which can convert coordinates between the
    /// coordinate space of the original (camera) orientation and that of the target (visual) orientation.
    /// </summary>
    /// <remarks>
    /// <para>Because any combination of flipping and rotation parameters can be represented by a combination
    /// of an horizontal and a vertical flipping, it suffices to describe image orientation
    /// by these two parameters. Provided with the original (camera) and target (visual) orientations,
    /// we can calculate the relative orientation between them. We can then compute the orientation
    /// of the current image starting with original image orientation and apply the relative orientation.</para>
    /// 
    /// </remarks>
    public sealed class ImageCoordinateConverter
    {
        #region Instance Variables

        /// <summary>
        /// All fields are set once in the constructor. The target size and both relative
        /// orientations are derived from the other four fields and must stay consistent with them.
        /// </summary>
        private readonly ImageOrientation original_;
        private readonly int originalWidth_;
        private readonly int originalHeight_;
        private readonly ImageOrientation target_;
        private readonly int targetWidth_;
        private readonly int targetHeight_;
        /// <summary>
        /// relative_ maps original to target and relativeInverse_ maps target back to original;
        /// both come from CreateRelativeOrientation with its arguments swapped.
        /// </summary>
        private readonly ImageOrientation relative_;
        private readonly ImageOrientation relativeInverse_;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageCoordinateConverter"/> class.
        /// </summary>
        /// <param name="originalSensorFormat">The original sensor format.</param>
        /// <param name="targetOrientation">The target orientation.</param>
        public ImageCoordinateConverter(SensorDataFormat originalSensorFormat, ImageOrientation targetOrientation) : 
            this(GetOriginalOrientation(originalSensorFormat),
                 GetOriginalWidth(originalSensorFormat),
                 GetOriginalHeight(originalSensorFormat),
                 targetOrientation) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageCoordinateConverter"/> class.
        /// </summary>
        /// <param name="originalOrientation">The original orientation.</param>
        /// <param name="originalWidth">The width of the original image.</param>
        /// <param name="originalHeight">The height of the original image.</param>
        /// <param name="targetOrientation">The target orientation.</param>
        public ImageCoordinateConverter(ImageOrientation originalOrientation, int originalWidth, int originalHeight, ImageOrientation targetOrientation)
        {
            this.original_ = originalOrientation;
            this.originalWidth_ = originalWidth;
            this.originalHeight_ = originalHeight;
            this.target_ = targetOrientation;

            // Width and height swap only when exactly one of the two orientations has the
            // quarter-turn flag; for example, a 4×3 original with a rotated target gives a 3×4
            // target.
            this.targetWidth_ = this.Rotated ? this.originalHeight_ : this.originalWidth_;
            this.targetHeight_ = this.Rotated ? this.originalWidth_ : this.originalHeight_;

            this.relative_ = CreateRelativeOrientation(this.original_, this.target_);
            this.relativeInverse_ = CreateRelativeOrientation(this.target_, this.original_);
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Builds an orientation from the flip flags and a clockwise angle. 180 is expressed by
        /// toggling both flips, and 270 as the quarter-turn flag plus that toggle. For example,
        /// flippedHorizontally with 180 leaves only FlippedVertically. Any angle other than 0, 90,
        /// 180 or 270 throws ArgumentOutOfRangeException.
        /// </summary>
        public static ImageOrientation CreateOrientationApplied(bool flippedHorizontally, bool flippedVertically,
                                                            int clockwiseRotationAngle)
        {
            ImageOrientation result = ImageOrientation.Normal;
            if (flippedHorizontally)
            {
                result |= ImageOrientation.FlippedHorizontally;
            }
            if (flippedVertically)
            {
                result |= ImageOrientation.FlippedVertically;
            }
            switch (clockwiseRotationAngle)
            {
                case 90:
                    result |= ImageOrientation.RotatedClockwise;
                    break;
                case 180:
                    result ^= ImageOrientation.FlippedHorizontally | ImageOrientation.FlippedVertically;
                    break;
                case 270:
                    result |= ImageOrientation.RotatedClockwise;
                    result ^= ImageOrientation.FlippedHorizontally | ImageOrientation.FlippedVertically;
                    break;
                case 0:
                    break;
                default:
                    throw new ArgumentOutOfRangeException("clockwiseRotationAngle", clockwiseRotationAngle,
                                                          "Invalid rotation angle.");
            }
            return result;
        }

        /// <summary>
        /// Applies a relative orientation to an original one by XOR of the flags. When both have
        /// the quarter-turn flag, the XOR cancels it, and the two quarter turns form a half turn,
        /// which is added back by toggling both flips.
        /// </summary>
        public static ImageOrientation CreateTargetOrientation(ImageOrientation original, ImageOrientation relative)
        {
            ImageOrientation applied = original ^ relative;
            if ((original & ImageOrientation.RotatedClockwise) != 0 &&
                (relative & ImageOrientation.RotatedClockwise) != 0)
            {
                applied ^= ImageOrientation.FlippedHorizontally | ImageOrientation.FlippedVertically;
            }
            return applied;
        }

        /// <summary>
        /// Returns the relative orientation that CreateTargetOrientation turns original into
        /// target, in all four rotation cases. For example, with a rotated original and a target
        /// with no flags set, relative is the rotation flag plus both flips. Applying that XORs
        /// back to both flips, which the toggle in CreateTargetOrientation then clears.
        /// </summary>
        public static ImageOrientation CreateRelativeOrientation(ImageOrientation original, ImageOrientation target)
        {
            ImageOrientation relative = original ^ target;
            if ((original & ImageOrientation.RotatedClockwise) != 0 &&
                (target & ImageOrientation.RotatedClockwise) == 0)
            {
                relative ^= ImageOrientation.FlippedHorizontally | ImageOrientation.FlippedVertically;
            }
            return relative;
        }

        /// <summary>
        /// When the original has the quarter-turn flag and applied has exactly one flip, toggling
        /// both flips moves that flip to the other axis, so FlippedHorizontally becomes
        /// FlippedVertically. Applied with no flips or both flips, or with an unrotated original,
        /// comes back unchanged.
        /// </summary>
        public static ImageOrientation ConvertToRelativeOrientation(ImageOrientation original, ImageOrientation applied)
        {
            ImageOrientation relative = applied;
            ImageOrientation flippingMask = ImageOrientation.FlippedHorizontally | ImageOrientation.FlippedVertically;
            ImageOrientation flippedValues = applied & flippingMask;
            // Toggling both flips when none or both are set would add or remove a half turn rather
            // than move a flip, so only the single-flip case qualifies.
            var isFlipped = flippedValues != 0 && flippedValues != flippingMask;
            var mustRemove = isFlipped && ((original & ImageOrientation.RotatedClockwise) != 0);
            if (mustRemove)
            {
                relative = relative ^ flippingMask;
            }
            return relative;
        }

        #endregion

        #region Public Properties

        public ImageOrientation OriginalOrientation
        {
            get { return this.original_; }
        }

        public int OriginalWidth
        {
            get { return this.originalWidth_; }
        }

        public int OriginalHeight
        {
            get { return this.originalHeight_; }
        }

        public ImageOrientation TargetOrientation
        {
            get { return this.target_; }
        }

        public int TargetWidth
        {
            get { return this.targetWidth_; }
        }

        public int TargetHeight
        {
            get { return this.targetHeight_; }
        }

        /// <summary>
        /// These three properties compare the flags of the two orientations directly, without
        /// accounting for a rotated frame; the Visually properties below make that correction.
        /// </summary>
        public bool FlippedVertically
        {
            get { return ((this.original_ ^ this.target_) & ImageOrientation.FlippedVertically) != 0; }
        }

        public bool FlippedHorizontally
        {
            get { return ((this.original_ ^ this.target_) & ImageOrientation.FlippedHorizontally) != 0; }
        }

        /// <summary>
        /// True when exactly one orientation has the quarter-turn flag. The constructor and the
        /// region methods use it to swap width with height and X binning with Y binning.
        /// </summary>
        public bool Rotated
        {
            get { return ((this.original_ ^ this.target_) & ImageOrientation.RotatedClockwise) != 0; }
        }

        /// <summary>
        /// Returns null when the two orientations differ in rotation. Otherwise, a rotated original
        /// means the FlippedHorizontally flag is tested instead of FlippedVertically.
        /// </summary>
        public bool? VisuallyFlippedVertically
        {
            get
            {
                if (this.Rotated)
                {
                    return null;
                }
                var horizontalFlip = ((this.original_ & ImageOrientation.RotatedClockwise) != 0)
                                         ? ImageOrientation.FlippedHorizontally
                                         : ImageOrientation.FlippedVertically;
                return ((this.original_ ^ this.target_) & horizontalFlip) != 0;
            }
        }

        /// <summary>
        /// Mirrors VisuallyFlippedVertically: with a rotated original the FlippedVertically flag is
        /// tested, and the result is null when the rotation differs.
        /// </summary>
        public bool? VisuallyFlippedHorizontally
        {
            get
            {
                if (this.Rotated)
                {
                    return null;
                }
                var verticalFlip = ((this.original_ & ImageOrientation.RotatedClockwise) != 0)
                                       ? ImageOrientation.FlippedVertically
                                       : ImageOrientation.FlippedHorizontally;
                return ((this.original_ ^ this.target_) & verticalFlip) != 0;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Under a quarter turn in relative_, the target X comes from the original Y: it is either
        /// kept or reversed as originalHeight_ − originalY − 1. For example, take a 4×3 original
        /// with no flags and a rotated target. relative_ is just the rotation flag and lacks
        /// FlippedVertically, so (0, 0) gets X = 3 − 0 − 1 = 2.
        /// </summary>
        public int ConvertToXCoordinate(int originalX, int originalY)
        {
            if ((this.relative_ & ImageOrientation.RotatedClockwise) != 0)
            {
                var horizontalFlip = ((this.original_ & ImageOrientation.RotatedClockwise) != 0)
                                                 ? ImageOrientation.FlippedHorizontally
                                                 : ImageOrientation.FlippedVertically;
                return ((this.relative_ & horizontalFlip) != 0)
                                ? originalY
                                : this.originalHeight_ - originalY - 1;
            }
            else
            {
                // Without a quarter turn, X is kept or mirrored across originalWidth_. A rotated
                // original_ makes FlippedVertically the flag that controls this.
                var horizontalFlip = ((this.original_ & ImageOrientation.RotatedClockwise) != 0)
                                                 ? ImageOrientation.FlippedVertically
                                                 : ImageOrientation.FlippedHorizontally;
                return ((this.relative_ & horizontalFlip) != 0)
                                ? this.originalWidth_ - originalX - 1
                                : originalX;
            }
        }

        /// <summary>
        /// Pairs with ConvertToXCoordinate: under a quarter turn the target Y comes from the
        /// original X, either kept or reversed across originalWidth_; otherwise Y is kept or
        /// mirrored across originalHeight_. In the 4×3 example FlippedHorizontally is absent, so Y
        /// = 0, and the target point is (2, 0).
        /// </summary>
        public int ConvertToYCoordinate(int originalX, int originalY)
        {
            if ((this.relative_ & ImageOrientation.RotatedClockwise) != 0)
            {
                var verticalFlip = ((this.original_ & ImageOrientation.RotatedClockwise) != 0)
                                               ? ImageOrientation.FlippedVertically
                                               : ImageOrientation.FlippedHorizontally;
                return ((this.relative_ & verticalFlip) != 0)
                                ? this.originalWidth_ - originalX - 1
                                : originalX;
            }
            else
            {
                var verticalFlip = ((this.original_ & ImageOrientation.RotatedClockwise) != 0)
                                               ? ImageOrientation.FlippedHorizontally
                                               : ImageOrientation.FlippedVertically;
                return ((this.relative_ & verticalFlip) != 0)
                                ? this.originalHeight_ - originalY - 1
                                : originalY;
            }
        }

        /// <summary>
        /// Splits a row-major index using originalWidth_, converts the point, and rebuilds the
        /// index with targetWidth_. In the 4×3 example, index 0 becomes (2, 0), giving 0 × 3 + 2 =
        /// 2. A zero originalWidth_ makes Math.DivRem throw DivideByZeroException.
        /// </summary>
        public int ConvertToPixelIndex(int originalPixel)
        {
            int originalX;
            int originalY = Math.DivRem(originalPixel, this.originalWidth_, out originalX);
            int targetX = this.ConvertToXCoordinate(originalX, originalY);
            int targetY = this.ConvertToYCoordinate(originalX, originalY);
            int targetPixel = targetY * this.targetWidth_ + targetX;
            return targetPixel;
        }

        /// <summary>
        /// Follows the same scheme in reverse, using relativeInverse_, target_ and the target size.
        /// In the example, relativeInverse_ is the rotation flag plus both flips;
        /// FlippedHorizontally is set, so target (2, 0) gives X = targetY = 0.
        /// </summary>
        public int ConvertFromXCoordinate(int targetX, int targetY)
        {
            if ((this.relativeInverse_ & ImageOrientation.RotatedClockwise) != 0)
            {
                var horizontalFlip = ((this.target_ & ImageOrientation.RotatedClockwise) != 0)
                                                 ? ImageOrientation.FlippedHorizontally
                                                 : ImageOrientation.FlippedVertically;
                return ((this.relativeInverse_ & horizontalFlip) != 0)
                                ? targetY
                                : this.targetHeight_ - targetY - 1;
            }
            else
            {
                var horizontalFlip = ((this.target_ & ImageOrientation.RotatedClockwise) != 0)
                                                 ? ImageOrientation.FlippedVertically
                                                 : ImageOrientation.FlippedHorizontally;
                return ((this.relativeInverse_ & horizontalFlip) != 0)
                                ? this.targetWidth_ - targetX - 1
                                : targetX;
            }
        }

        /// <summary>
        /// Continuing the example, FlippedVertically is set in relativeInverse_, so Y =
        /// targetWidth_ − targetX − 1 = 3 − 2 − 1 = 0, which returns the point to original (0, 0).
        /// </summary>
        public int ConvertFromYCoordinate(int targetX, int targetY)
        {
            if ((this.relativeInverse_ & ImageOrientation.RotatedClockwise) != 0)
            {
                var verticalFlip = ((this.target_ & ImageOrientation.RotatedClockwise) != 0)
                                               ? ImageOrientation.FlippedVertically
                                               : ImageOrientation.FlippedHorizontally;
                return ((this.relativeInverse_ & verticalFlip) != 0)
                                ? this.targetWidth_ - targetX - 1
                                : targetX;
            }
            else
            {
                var verticalFlip = ((this.target_ & ImageOrientation.RotatedClockwise) != 0)
                                               ? ImageOrientation.FlippedHorizontally
                                               : ImageOrientation.FlippedVertically;
                return ((this.relativeInverse_ & verticalFlip) != 0)
                                ? this.targetHeight_ - targetY - 1
                                : targetY;
            }
        }

        /// <summary>
        /// Splits by targetWidth_, converts back, and rebuilds with originalWidth_; in the example,
        /// index 2 gives (2, 0), then (0, 0), then index 0.
        /// </summary>
        public int ConvertFromPixelIndex(int targetPixel)
        {
            int targetX;
            int targetY = Math.DivRem(targetPixel, this.targetWidth_, out targetX);
            int originalX = this.ConvertFromXCoordinate(targetX, targetY);
            int originalY = this.ConvertFromYCoordinate(targetX, targetY);
            int originalPixel = originalY * this.originalWidth_ + originalX;
            return originalPixel;
        }

        /// <summary>
        /// An out-of-bounds region raises ArgumentException here; a null region raises
        /// ArgumentNullException from the Try method.
        /// </summary>
        public RegionOfInterest ConvertToRegion(RegionOfInterest originalRegion)
        {
            RegionOfInterest targetRegion;
            if (!this.TryConvertToRegion(originalRegion, out targetRegion))
            {
                throw new ArgumentException("Original region is out of bounds.", "originalRegion");
            }
            return targetRegion;
        }

        /// <summary>
        /// A null region throws, while a region that fails IsInBounds for the original size returns
        /// false with a null result. Otherwise the inclusive corners are converted separately;
        /// flips can reverse their order, so Min gives the new origin and the absolute difference
        /// plus one gives the size. For example, with the 4×3 rotated setup, X 1, width 2, Y 0,
        /// height 1 has corners (1, 0) and (2, 0). These map to (2, 1) and (2, 2), giving X 2,
        /// width 1, top 1, height 2.
        /// </summary>
        public bool TryConvertToRegion(RegionOfInterest originalRegion, out RegionOfInterest targetRegion)
        {
            if (originalRegion == null)
            {
                throw new ArgumentNullException("originalRegion");
            }
            if (!originalRegion.IsInBounds(this.originalWidth_, this.originalHeight_))
            {
                targetRegion = null;
                return false;
            }
            // Right and bottom are the last pixels inside the region, hence the − 1.
            int originalRight = originalRegion.X + originalRegion.Width - 1;
            int originalBottom = originalRegion.Y + originalRegion.Height - 1;
            int left = this.ConvertToXCoordinate(originalRegion.X, originalRegion.Y);
            int right = this.ConvertToXCoordinate(originalRight, originalBottom);
            int top = this.ConvertToYCoordinate(originalRegion.X, originalRegion.Y);
            int bottom = this.ConvertToYCoordinate(originalRight, originalBottom);
            int targetLeft = Math.Min(left, right);
            int targetWidth = Math.Abs(right - left) + 1;
            int targetXBinning = this.Rotated ? originalRegion.YBinning : originalRegion.XBinning;
            int targetTop = Math.Min(top, bottom);
            int targetHeight = Math.Abs(bottom - top) + 1;
            int targetYBinning = this.Rotated ? originalRegion.XBinning : originalRegion.YBinning;
            targetRegion = new RegionOfInterest(
                targetLeft, targetWidth, targetXBinning,
                targetTop, targetHeight, targetYBinning);
            return true;
        }

        public RegionOfInterest ConvertFromRegion(RegionOfInterest targetRegion)
        {
            RegionOfInterest originalRegion;
            if (!this.TryConvertFromRegion(targetRegion, out originalRegion))
            {
                throw new ArgumentException("Target region is out of bounds.", "targetRegion");
            }
            return originalRegion;
        }

        /// <summary>
        /// Uses the same corner method in the other direction, checking bounds against the target
        /// size and using the From coordinate methods. Rotated is symmetric, so the binning swap
        /// uses the same test.
        /// </summary>
        public bool TryConvertFromRegion(RegionOfInterest targetRegion, out RegionOfInterest originalRegion)
        {
            if (targetRegion == null)
            {
                throw new ArgumentNullException("targetRegion");
            }
            if (!targetRegion.IsInBounds(this.targetWidth_, this.targetHeight_))
            {
                originalRegion = null;
                return false;
            }
            int targetRight = targetRegion.X + targetRegion.Width - 1;
            int targetBottom = targetRegion.Y + targetRegion.Height - 1;
            int left = this.ConvertFromXCoordinate(targetRegion.X, targetRegion.Y);
            int right = this.ConvertFromXCoordinate(targetRight, targetBottom);
            int top = this.ConvertFromYCoordinate(targetRegion.X, targetRegion.Y);
            int bottom = this.ConvertFromYCoordinate(targetRight, targetBottom);
            int originalLeft = Math.Min(left, right);
            int originalWidth = Math.Abs(right - left) + 1;
            int originalXBinning = this.Rotated ? targetRegion.YBinning : targetRegion.XBinning;
            int originalTop = Math.Min(top, bottom);
            int originalHeight = Math.Abs(bottom - top) + 1;
            int originalYBinning = this.Rotated ? targetRegion.XBinning : targetRegion.YBinning;
            originalRegion = new RegionOfInterest(
                originalLeft, originalWidth, originalXBinning,
                originalTop, originalHeight, originalYBinning);
            return true;
        }
        #endregion

        #region Instance Methods

        /// <summary>
        /// These helpers feed the chained constructor. Arguments are evaluated left to right, so a
        /// null format throws from this one first.
        /// </summary>
        private static ImageOrientation GetOriginalOrientation(SensorDataFormat originalSensorFormat)
        {
            if (originalSensorFormat == null)
            {
                throw new ArgumentNullException("originalSensorFormat");
            }
            return originalSensorFormat.Orientation;
        }

        /// <summary>
        /// When the sensor orientation has the quarter-turn flag, the original width is the sensor
        /// height; for example, a rotated 640×480 sensor gives an original image 480 wide and 640
        /// high.
        /// </summary>
        private static int GetOriginalWidth(SensorDataFormat originalSensorFormat)
        {
            if (originalSensorFormat == null)
            {
                throw new ArgumentNullException("originalSensorFormat");
            }
            return ((originalSensorFormat.Orientation & ImageOrientation.RotatedClockwise) == 0)
                       ? originalSensorFormat.SensorWidth
                       : originalSensorFormat.SensorHeight;
        }

        private static int GetOriginalHeight(SensorDataFormat originalSensorFormat)
        {
            if (originalSensorFormat == null)
            {
                throw new ArgumentNullException("originalSensorFormat");
            }
            return ((originalSensorFormat.Orientation & ImageOrientation.RotatedClockwise) == 0)
                       ? originalSensorFormat.SensorHeight
                       : originalSensorFormat.SensorWidth;
        }

        #endregion
    }
}
