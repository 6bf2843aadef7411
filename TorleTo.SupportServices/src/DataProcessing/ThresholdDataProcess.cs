using System;

namespace TorleTo.DataProcessing
{
	/// <summary>
	/// This class defines a group binary data processes uses for thresholding data.
	/// </summary>
	/// <threadsafety static="true" instance="false"/>
	public sealed class ThresholdDataProcess : BinaryDataProcess
	{
		/// <summary>
		/// Initializes a new instance of a <see cref="ThresholdDataProcess"/> class.
		/// </summary>
		/// <param name="primaryInputSource">
		/// The primary input data-source. Will not be <c>null</c>.
		/// </param>
		/// <param name="secondaryInputSource">
		/// The secondary input data-source. Will not be <c>null</c>.
		/// </param>
		public ThresholdDataProcess(DataProcessSource primaryInputSource, DataProcessSource secondaryInputSource)
			: base("Threshold", primaryInputSource, secondaryInputSource)
		{
		}

		/// <summary>
		/// Gets the resulting frame-flow.
		/// </summary>
		/// <param name="secondaryInputSource">
		/// The secondary input data-source. Will not be <c>null</c>.
		/// </param>
		/// <returns>
		/// The frame-flow.
		/// </returns>
		public static FrameFlow GetFrameFlow(DataProcessSource secondaryInputSource)
		{
            // Only the secondary source is checked; the flow is always Normal whatever the source
            // is, so thresholding never changes the frame flow.
            if (secondaryInputSource == null)
            {
                throw new ArgumentNullException("secondaryInputSource");
            }

            return FrameFlow.Normal;
		}

		/// <summary>
		/// Return the output frame format given the input frame format.
		/// </summary>
		/// <param name="secondaryInputSource">
		/// The secondary input data-source. Will not be <c>null</c>.
		/// </param>
		/// <param name="input">
		/// The input frame format. Will not be <c>null</c>.
		/// </param>
		/// <param name="secondaryDataProcessInputFormat">
		/// The format of the secondary input if it is a data process. Will be null if it is not.
		/// </param>
		/// <returns>
		/// The total output format.
		/// </returns>
		public static TorleTo.DataStorage.FrameDataFormat GetOutputFrameFormat(DataProcessSource secondaryInputSource, TorleTo.DataStorage.FrameDataFormat input, TorleTo.DataStorage.FrameDataFormat secondaryDataProcessInputFormat = null)
		{
            // The secondary source takes no part in the result, but null is still rejected so the
            // static helpers keep the same preconditions as the instance overrides.
            if (secondaryInputSource == null)
            {
                throw new ArgumentNullException("secondaryInputSource");
            }
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }
            // A secondary data-process format is only meaningful when the secondary input is the
            // output of an earlier process, so passing one with any other source kind is rejected.
            if (secondaryDataProcessInputFormat != null && (secondaryInputSource as HistoricDataProcessDataSource == null))
            {
                throw new ArgumentException("Invalid use of secondary data process input format.", "secondaryDataProcessInputFormat");
            }

			// Thresholding keeps the primary frame layout, so the output format is the input
			// format unchanged.
			return input;
		}

		/// <summary>
		/// Return the output sensor format given the input sensor format.
		/// </summary>
		/// <param name="secondaryInputSource">
		/// The secondary input data-source. Will not be <c>null</c>.
		/// </param>
		/// <param name="input">
		/// The input sensor format. Will not be <c>null</c>.
		/// </param>
		/// <returns>
		/// The resulting sensor format.
		/// </returns>
		public static TorleTo.SensingDevices.SensorDataFormat GetOutputSensorFormat(DataProcessSource secondaryInputSource, TorleTo.SensingDevices.SensorDataFormat input)
		{
			// Unlike the frame-format helper, input is not checked here, so a null sensor format
			// passes straight through to the result.
			if (secondaryInputSource == null)
            {
                throw new ArgumentNullException("secondaryInputSource");
            }
			return input;
		}

		#region Equality

		/// <summary>
		/// Indicates whether this <see cref="DataProcess"/> is equal to the <paramref name="other"/>.
		/// </summary>
		/// <param name="other">
		/// The object to compare. Can be <c>null</c>.
		/// </param>
		/// <returns>
		/// <c>true</c> if the <paramref name="other"/> is the same; <c>false</c> otherwise.
		/// </returns>
		public override bool Equals(DataProcess other)
		{
			// Any other process type, including other binary processes with the same inputs, is
			// never equal to a threshold process.
			ThresholdDataProcess that = other as ThresholdDataProcess;
			if (object.ReferenceEquals(that, null))
			{
				return false;
			}

			// Same-instance shortcut before the base comparison of name and input sources.
			if (object.ReferenceEquals(this, that))
			{
				return true;
			}

			return base.EqualsCore(that);
		}
		#endregion

		#region DataProcessCore overrides

        /// <summary>
        /// A value under which frames are being processed by the current data process.
        /// </summary>
        protected override FrameFlow FrameFlowCore
        {
            get
            {
                // Delegates to the static helper so the chain-level calculation and the instance
                // property always agree.
                return GetFrameFlow(this.SecondaryInputSource);
            }
        }

        /// <summary>
        /// Return the output frame format given the input frame format.
        /// </summary>
        /// <param name="input">
        /// The input frame format. Will not be <c>null</c>.
        /// </param>
        /// <param name="initialFrameFormat">
        /// The format of the input for the first data process. Will not be <c>null</c>.
        /// </param>
        /// <param name="initialSensorFormat">
        /// The sensor format of the input for the first data process. Will not be <c>null</c>.
        /// </param>
        /// <returns>
        /// The total output format.
        /// </returns>
        protected override TorleTo.DataStorage.FrameDataFormat GetOutputFrameFormatCore(TorleTo.DataStorage.FrameDataFormat input, TorleTo.DataStorage.FrameDataFormat initialFrameFormat, TorleTo.SensingDevices.SensorDataFormat initialSensorFormat)
        {
            // The initial formats are not used; the result depends only on the immediate input.
            return GetOutputFrameFormat(this.SecondaryInputSource, input);
        }

        /// <summary>
        /// Return the output sensor format given the input sensor format.
        /// </summary>
        /// <param name="input">
        /// The input sensor format. Will not be <c>null</c>.
        /// </param>
        /// <param name="initialFrameFormat">
        /// The format of the input for the first data process. Will not be <c>null</c>.
        /// </param>
        /// <param name="initialSensorFormat">
        /// The sensor format of the input for the first data process. Will not be <c>null</c>.
        /// </param>
        /// <returns>
        /// The resulting sensor format.
        /// </returns>
        protected override TorleTo.SensingDevices.SensorDataFormat GetOutputSensorFormatCore(TorleTo.SensingDevices.SensorDataFormat input, TorleTo.DataStorage.FrameDataFormat initialFrameFormat, TorleTo.SensingDevices.SensorDataFormat initialSensorFormat)
        {
            return GetOutputSensorFormat(this.SecondaryInputSource, input);
        }

		#endregion
	}
}
