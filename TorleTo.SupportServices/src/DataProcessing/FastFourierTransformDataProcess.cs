using System.Linq;
using System;
using TorleTo.DataStorage;
using TorleTo.SensingDevices;

namespace TorleTo.DataProcessing
{
    /// <summary>
    /// Represents an operation that computes the Fast Fourier Transform (FFT) of input data.
    /// </summary>
    public sealed class FastFourierTransformDataProcess : DataProcess
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FastFourierTransformDataProcess"/> class
        /// with the specified settings.
        /// </summary>
        /// <param name="output">The Fast Fourier Transform (FFT) output.</param>
        /// <param name="primaryInputSource">
        /// The primary source of input data.
        /// </param>
        public FastFourierTransformDataProcess(FastFourierTransformOutput output, DataProcessSource primaryInputSource)
            : base("Fast Fourier Transform", DataProcessDetails.ModifiesData | DataProcessDetails.ModifiesLayout,
            primaryInputSource)
        {
            // The output kind has no effect on the frame format. It only decides whether a sensor
            // format can be derived.
            Output = output;
        }

        #region Properties

        /// <summary>
        /// Gets the Fast Fourier Transform (FFT) output.
        /// </summary>
        public FastFourierTransformOutput Output { get; private set; }

        #endregion

        /// <summary>
        /// Determines the data frame flow achieved by a data process with the specified settings.
        /// </summary>
        /// <param name="output">The Fast Fourier Transform (FFT) output.</param>
        /// <returns>The rate of change of the output frame count and frame rate (if
        /// certain or possible) relative to the input frame count and rate.</returns>
        public static FrameFlow GetFrameFlow(FastFourierTransformOutput output)
        {
            // The transform works within each frame, so the frame count and rate are unchanged.
            return FrameFlow.Normal;
        }

        /// <summary>
        /// Retrieves the format of the output data produced by a data process with the specified
        /// settings.
        /// </summary>
        /// <param name="output">The Fast Fourier Transform (FFT) output.</param>
        /// <param name="input">The format of the input data before this data process is performed.</param>
        /// <returns>The format of the output data after the data process is performed.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="input"/> is <see langword="null"/>.</exception>
        public static FrameDataFormat GetOutputFrameFormat(FastFourierTransformOutput output,
            FrameDataFormat input)
        {
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }

            var pixelFormat = PixelDataFormatInfo.Promote(input.PixelFormat,
                PixelDataFormat.MonochromeFloating32);
            // Each region is padded up to the next power of two in each dimension. For example,
            // 1340×100 becomes 2048×128.
            var regions = input.RegionFormats.Select(f => f.With(pixelFormat,
                width: ExpandToPowerOf2(f.Width), height: ExpandToPowerOf2(f.Height))).ToList();
            return input.With(regionFormats: regions);
        }

        /// <summary>
        /// Retrieves the format of the output sensor readings produced by a data process with
        /// the specified settings.
        /// </summary>
        /// <param name="output">The Fast Fourier Transform (FFT) output.</param>
        /// <param name="input">The format of the input sensor readings before this data process is
        /// performed.</param>
        /// <param name="forwardFFTInputFormat">
        /// When the <paramref name="output"/> argument is <see cref="FastFourierTransformOutput.Inverse"/>,
        /// the sensor data format of the data prior to the forward Fast Fourier Transform (FFT) being applied,
        /// or <see langword="null"/> if there is no handler.</param>
        /// <returns>
        /// The format of the output sensor readings after the data process is performed, or
        /// <see langword="null" /> if the output sensor readings cannot be determined.
        /// </returns>
        public static SensorDataFormat GetOutputSensorFormat(FastFourierTransformOutput output,
            SensorDataFormat input, SensorDataFormat forwardFFTInputFormat = null)
        {
            // Magnitude and phase outputs give no sensor format, so null is returned before the
            // other checks.
            var unimplementedBehavior = output == FastFourierTransformOutput.Magnitude ||
                output == FastFourierTransformOutput.Phase;
            if (unimplementedBehavior)
            {
                return null;
            }

            // Any output kind other than inverse, magnitude or phase fails here.
            if (output != FastFourierTransformOutput.Inverse)
            {
                throw new NotSupportedException();
            }

            // An inverse transform can only report sensor regions when it is given the pre-forward
            // format and every region, after binning, already has power-of-two sides. Padding
            // would then have added nothing to undo. Input that is null also gives null.
            if (input != null && forwardFFTInputFormat != null &&
                forwardFFTInputFormat.Regions.All(LayoutIsPowerOf2))
            {
                return forwardFFTInputFormat;
            }

            return null;
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="other">The object to compare with the current object.</param>
        /// <returns>
        /// <see langword="true" /> if the specified object is equal to the current object;
        /// otherwise, <see langword="false" />.
        /// </returns>
        public override bool Equals(DataProcess other)
        {
            var o = other as FastFourierTransformDataProcess;
            if (ReferenceEquals(o, null))
            {
                return false;
            }
            if (ReferenceEquals(this, o))
            {
                return true;
            }

            // Only the output kind and the shared state in EqualsCore are compared.
            return Output == o.Output && EqualsCore(o);
        }

        #region Core implementations

        /// <summary>
        /// Retrieves a <see cref="FrameFlow"/> value describing the increase or decrease in the
        /// amount of output produced by this data process when it is applied to a sequence of
        /// data frames.
        /// </summary>
        protected override FrameFlow FrameFlowCore
        {
            get { return GetFrameFlow(Output); }
        }

        /// <summary>
        /// Retrieves the format of the output data produced by this data process.
        /// </summary>
        /// <param name="input">The format of the input data before this data process is performed.</param>
        /// <param name="initialFrameFormat">
        /// The format of the input data before the data pipeline was configured, or <see langword="null"/>
        /// if this data process does not support dynamically configured data pipelines.
        /// </param>
        /// <param name="initialSensorFormat">
        /// The format of the input sensor readings before the data pipeline was configured, or
        /// <see langword="null"/> if this data process does not support dynamically configured data
        /// pipelines.
        /// </param>
        /// <returns>The format of the output data after the data process is performed.</returns>
        /// <exception cref="ArgumentException">
        /// <see cref="DataProcess.PrimaryInputSource" /> is <see langword="null" />.
        /// </exception>
        /// <exception cref="ArgumentNullException"><paramref name="input"/> is <see langword="null"/>.</exception>
        protected override FrameDataFormat GetOutputFrameFormatCore(FrameDataFormat input,
            FrameDataFormat initialFrameFormat, SensorDataFormat initialSensorFormat)
        {
            return GetOutputFrameFormat(Output, input);
        }

        /// <summary>
        /// Retrieves the format of the output sensor readings produced by this data process.
        /// </summary>
        /// <param name="input">The format of the input data before this data process is performed.</param>
        /// <param name="initialFrameFormat">
        /// The format of the input data before the data pipeline was configured, or <see langword="null"/>
        /// if this data process does not support dynamically configured data pipelines.
        /// </param>
        /// <param name="initialSensorFormat">
        /// The format of the input sensor readings before the data pipeline was configured, or
        /// <see langword="null"/> if this data process does not support dynamically configured data
        /// pipelines.
        /// </param>
        /// <returns>
        /// The format of the output data after the data process is performed, or <see langword="null" />
        /// if no sensor exists or the device does not provide its device information.
        /// </returns>
        protected override SensorDataFormat GetOutputSensorFormatCore(SensorDataFormat input,
            FrameDataFormat initialFrameFormat, SensorDataFormat initialSensorFormat)
        {
            // No pre-forward format is passed here, so in this call the inverse case always
            // returns null.
            return GetOutputSensorFormat(Output, input);
        }

        #endregion

        private static int ExpandToPowerOf2(int size)
        {
            // The result is capped at 2^30. Doubling further would overflow int, so larger sizes
            // stop at 1 << 30.
            const int maximum = 1 << 30;
            int result;
            // Sizes of 1 or less give 1. For example, 100 gives 128 and 128 stays 128.
            for (result = 1; result < size && result != maximum; result <<= 1) { }
            return result;
        }

        private static bool LayoutIsPowerOf2(RegionOfInterest region)
        {
            // The pixel counts after binning are checked, not the raw sensor span. For example, a
            // width of 512 with X binning 2 gives 256, which is a power of two.
            var regionWidth = region.Width / region.XBinning;
            var regionHeight = region.Height / region.YBinning;

            var result = ExpandToPowerOf2(regionWidth) == regionWidth &&
                ExpandToPowerOf2(regionHeight) == regionHeight;
            return result;
        }
    }
}
