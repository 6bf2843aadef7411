using System;
using TorleTo.DataStorage;
using TorleTo.SensingDevices;

namespace TorleTo.DataProcessing
{
    /// <summary>
    /// Represents an operation that computes the derivative of input data.
    /// </summary>
    public sealed class DerivativeDataProcess : DataProcess
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DerivativeDataProcess"/> class
        /// with the specified settings.
        /// </summary>
        /// <param name="method">The computing method to calculate the derivative.</param>
        /// <param name="primaryInputSource">
        /// The primary source of input data.
        /// </param>
        public DerivativeDataProcess(DerivativeMethod method, DataProcessSource primaryInputSource)
            : base("Derivative", DataProcessDetails.ModifiesData, primaryInputSource)
        {
            // The method is kept only for equality. Flow and formats are the same for every
            // derivative method.
            Method = method;
        }

        #region Properties

        /// <summary>
        /// Gets the computing method to calculate the derivative.
        /// </summary>
        public DerivativeMethod Method { get; private set; }

        #endregion

        /// <summary>
        /// Determines the data frame flow achieved by a data process with the specified settings.
        /// </summary>
        /// <param name="method">The computing method to calculate the derivative.</param>
        /// <returns>The rate of change of the output frame count and frame rate (if
        /// certain or possible) relative to the input frame count and rate.</returns>
        public static FrameFlow GetFrameFlow(DerivativeMethod method)
        {
            // A derivative is computed within each frame, so the frame count and rate are
            // unchanged for every method.
            return FrameFlow.Normal;
        }

        /// <summary>
        /// Retrieves the format of the output data produced by a data process with the specified
        /// settings.
        /// </summary>
        /// <param name="method">The computing method to calculate the derivative.</param>
        /// <param name="input">The format of the input data before this data process is performed.</param>
        /// <returns>The format of the output data after the data process is performed.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="input"/> is <see langword="null"/>.</exception>
        public static FrameDataFormat GetOutputFrameFormat(DerivativeMethod method, FrameDataFormat input)
        {
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }
            // Differences can be negative and fractional, so the data is promoted toward 32-bit
            // floating point whatever the method.
            var pixelFormat = PixelDataFormatInfo.Promote(input.PixelFormat,
                PixelDataFormat.MonochromeFloating32);
            return input.With(pixelFormat: pixelFormat);
        }

        /// <summary>
        /// Retrieves the format of the output sensor readings produced by a data process with
        /// the specified settings.
        /// </summary>
        /// <param name="method">The computing method to calculate the derivative.</param>
        /// <param name="input">The format of the input sensor readings before this data process is
        /// performed.</param>
        /// <returns>
        /// The format of the output sensor readings after the data process is performed, or
        /// <see langword="null" /> if the output sensor readings cannot be determined.
        /// </returns>
        public static SensorDataFormat GetOutputSensorFormat(DerivativeMethod method, SensorDataFormat input)
        {
            // The region layout is unchanged, so the sensor format passes through, including null.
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
            var o = other as DerivativeDataProcess;
            if (ReferenceEquals(o, null))
            {
                return false;
            }
            if (ReferenceEquals(this, o))
            {
                return true;
            }

            // Processes that differ only in derivative method compare unequal, even though their
            // output formats match.
            return Method == o.Method && EqualsCore(o);
        }

        #region Core implementations

        /// <summary>
        /// Retrieves a <see cref="FrameFlow"/> value describing the increase or decrease in the
        /// amount of output produced by this data process when it is applied to a sequence of
        /// data frames.
        /// </summary>
        protected override FrameFlow FrameFlowCore
        {
            get { return GetFrameFlow(Method); }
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
            return GetOutputFrameFormat(Method, input);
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
            return GetOutputSensorFormat(Method, input);
        }

        #endregion
    }
}
