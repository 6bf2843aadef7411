using System;
using TorleTo.DataStorage;
using TorleTo.SensingDevices;

namespace TorleTo.DataProcessing
{
    /// <summary>
    /// Represents an operation that applies flatfield correction to input data using a
    /// reference data file loaded from disk.
    /// </summary>
    public sealed class FlatfieldCorrectionDataProcess : ReferenceFileDataProcess
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FlatfieldCorrectionDataProcess"/> class
        /// with the specified settings.
        /// </summary>
        /// <param name="referenceFullPath">The full path of the flatfield file.</param>
        /// <param name="primaryInputSource">
        /// The primary source of input data.
        /// </param>
        public FlatfieldCorrectionDataProcess(string referenceFullPath, DataProcessSource primaryInputSource)
            : base("Flatfield Correction", referenceFullPath, primaryInputSource) { }

        /// <summary>
        /// Determines the data frame flow achieved by a data process with the specified settings.
        /// </summary>
        /// <param name="referenceFullPath">The full path of the flatfield file.</param>
        /// <returns>The rate of change of the output frame count and frame rate (if
        /// certain or possible) relative to the input frame count and rate.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="referenceFullPath"/> is <see langword="null"/>.
        /// </exception>
        public static FrameFlow GetFrameFlow(string referenceFullPath)
        {
            // The path is only checked for null. Whether the file exists is not checked here, and
            // the flow is normal whatever the path.
            if (referenceFullPath == null)
            {
                throw new ArgumentNullException("referenceFullPath");
            }
            return FrameFlow.Normal;
        }

        /// <summary>
        /// Retrieves the format of the output data produced by a data process with the specified
        /// settings.
        /// </summary>
        /// <param name="referenceFullPath">The full path of the flatfield file.</param>
        /// <param name="input">The format of the input data before this data process is performed.</param>
        /// <returns>The format of the output data after the data process is performed.</returns>
        /// <exception cref="ArgumentNullException">
        /// <para>
        /// <paramref name="referenceFullPath"/> is <see langword="null"/>.
        /// </para>
        /// <para>
        /// - or -
        /// </para>
        /// <para>
        /// <paramref name="input"/> is <see langword="null"/>.
        /// </para>
        /// </exception>
        public static FrameDataFormat GetOutputFrameFormat(string referenceFullPath, FrameDataFormat input)
        {
            // The path is checked before the input, so a null path is reported first when both are
            // null.
            if (referenceFullPath == null)
            {
                throw new ArgumentNullException("referenceFullPath");
            }
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }
            // Dividing by the reference gives fractional values, so the pixels are promoted toward
            // 32-bit floating point.
            var pixelFormat = PixelDataFormatInfo.Promote(input.PixelFormat,
                PixelDataFormat.MonochromeFloating32);
            return input.With(pixelFormat: pixelFormat);
        }

        /// <summary>
        /// Retrieves the format of the output sensor readings produced by a data process with
        /// the specified settings.
        /// </summary>
        /// <param name="referenceFullPath">The full path of the flatfield file.</param>
        /// <param name="input">The format of the input sensor readings before this data process is performed.</param>
        /// <returns>
        /// The format of the output sensor readings after the data process is performed, or
        /// <see langword="null" /> if the output sensor readings cannot be determined.
        /// </returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="referenceFullPath"/> is <see langword="null"/>.</exception>
        public static SensorDataFormat GetOutputSensorFormat(string referenceFullPath, SensorDataFormat input)
        {
            // The correction changes no sensor geometry, so the input passes through as is,
            // including null.
            if (referenceFullPath == null)
            {
                throw new ArgumentNullException("referenceFullPath");
            }

            return input;
        }

        #region Core implementations

        /// <summary>
        /// Retrieves a <see cref="FrameFlow"/> value describing the increase or decrease in the
        /// amount of output produced by this data process when it is applied to a sequence of
        /// data frames.
        /// </summary>
        protected override FrameFlow FrameFlowCore
        {
            // ReferenceFullPath comes from the base class. If it were null, every core member
            // would throw through these static helpers.
            get { return GetFrameFlow(ReferenceFullPath); }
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
            return GetOutputFrameFormat(ReferenceFullPath, input);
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
            return GetOutputSensorFormat(ReferenceFullPath, input);
        }

        #endregion
    }
}
