using System;
using TorleTo.DataStorage;
using TorleTo.SensingDevices;

namespace TorleTo.DataProcessing
{
    /// <summary>
    /// Represents an operation that promotes the pixel data format of input data to a specified format.
    /// </summary>
    /// <remarks>
    /// This is a special data process type that is automatically inserted by the data pipeline
    /// to promote pixel data using a programmatically specified pixel format when
    /// <see cref="IProcessDataHandler.PixelFormat" /> is set.
    /// </remarks>
    public sealed class DataPromotionDataProcess : DataProcess
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataPromotionDataProcess"/> class
        /// with the specified settings.
        /// </summary>
        /// <param name="pixelFormat">The target format to promote to.</param>
        /// <param name="primaryInputSource">
        /// The primary source of input data.
        /// </param>
        public DataPromotionDataProcess(PixelDataFormat pixelFormat, DataProcessSource primaryInputSource)
            : base("Data Promotion", DataProcessDetails.ModifiesData, primaryInputSource)
        {
            // The target format is stored without checking it against the input. Whether this is a
            // widening step is left to the pipeline that inserts this process.
            PixelFormat = pixelFormat;
        }

        #region Properties

        /// <summary>
        /// Gets the target format to promote to.
        /// </summary>
        public PixelDataFormat PixelFormat { get; private set; }

        #endregion

        /// <summary>
        /// Determines the data frame flow achieved by a data process with the specified settings.
        /// </summary>
        /// <param name="pixelFormat">The target format to promote to.</param>
        /// <returns>The rate of change of the output frame count and frame rate (if
        /// certain or possible) relative to the input frame count and rate.</returns>
        public static FrameFlow GetFrameFlow(PixelDataFormat pixelFormat)
        {
            // Promotion converts each frame on its own, so the frame count and rate never change.
            return FrameFlow.Normal;
        }

        /// <summary>
        /// Retrieves the format of the output data produced by a data process with the specified
        /// settings.
        /// </summary>
        /// <param name="pixelFormat">The target format to promote to.</param>
        /// <param name="input">The format of the input data before this data process is performed.</param>
        /// <returns>The format of the output data after the data process is performed.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="input"/> is <see langword="null"/>.</exception>
        public static FrameDataFormat GetOutputFrameFormat(PixelDataFormat pixelFormat, FrameDataFormat input)
        {
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }
            // Only the pixel format changes. The region layout and all other frame settings are
            // carried over from the input.
            return input.With(pixelFormat: pixelFormat);
        }

        /// <summary>
        /// Retrieves the format of the output sensor readings produced by a data process with
        /// the specified settings.
        /// </summary>
        /// <param name="pixelFormat">The target format to promote to.</param>
        /// <param name="input">The format of the input sensor readings before this data process is
        /// performed.</param>
        /// <returns>
        /// The format of the output sensor readings after the data process is performed, or
        /// <see langword="null" /> if the output sensor readings cannot be determined.
        /// </returns>
        public static SensorDataFormat GetOutputSensorFormat(PixelDataFormat pixelFormat, SensorDataFormat input)
        {
            // Changing the pixel format does not move or resize sensor regions, so the input is
            // returned as is, including null.
            return input;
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
            var o = other as DataPromotionDataProcess;
            if (ReferenceEquals(o, null))
            {
                return false;
            }
            if (ReferenceEquals(this, o))
            {
                return true;
            }

            // The target format is the only setting of its own. The shared state is left to
            // EqualsCore.
            return PixelFormat == o.PixelFormat && EqualsCore(o);
        }

        #region Core implementations

        /// <summary>
        /// Retrieves a <see cref="FrameFlow"/> value describing the increase or decrease in the
        /// amount of output produced by this data process when it is applied to a sequence of
        /// data frames.
        /// </summary>
        protected override FrameFlow FrameFlowCore
        {
            get { return GetFrameFlow(PixelFormat); }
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
            return GetOutputFrameFormat(PixelFormat, input);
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
            return GetOutputSensorFormat(PixelFormat, input);
        }

        #endregion
    }
}
