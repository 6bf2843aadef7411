using TorleTo.DataStorage;
using TorleTo.SensingDevices;

namespace TorleTo.DataProcessing
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Diagnostics;

	/// <summary>
	/// Defines a read only collection of <see cref="DataProcess"/> objects
	/// </summary>
	[DebuggerDisplay("{ToString()}")]
	public sealed class DataProcessFormula : System.Collections.ObjectModel.ReadOnlyCollection<DataProcess>
	{
		/// <summary>
		/// Shared empty instance; safe to share because the collection is read-only and its frame
		/// flow is fixed at construction.
		/// </summary>
		private static readonly DataProcessFormula empty_ = new DataProcessFormula(Enumerable.Empty<DataProcess>());
		/// <summary>
		/// All-null flow used when two input flows cannot be joined, so later steps still see a
		/// value rather than null.
		/// </summary>
		private static readonly FrameFlow indeterminateFrameFlow_ = new FrameFlow(null, null, null);

		/// <summary>
		/// Gets the empty data-process formula.
		/// </summary>
		public static DataProcessFormula Empty
		{
			get { return empty_; }
		}

		/// <summary>
		/// Initialize a new instance of the <see cref="DataProcessFormula"/> class.
		/// </summary>
		/// <param name="processes">
		/// The data processes. Will not be <c>null</c> or contain <c>null</c> values and will not contain data-source links to invalid processes.
		/// </param>
		public DataProcessFormula(IEnumerable<DataProcess> processes)
			: base(processes != null ? processes.ToList() : new List<DataProcess>())
		{
			if (processes == null)
			{
				throw new ArgumentNullException("processes");
			}

			// Checked on the copied list, not the argument, so a lazily evaluated sequence is
			// enumerated only once.
			if (this.Items.Any(p => p == null))
			{
				throw new ArgumentException("Processes cannot contain nulls.", "processes");
			}

			// Uses the indexed Where overload so each process is checked against its own position
			// in the chain.
			if (this.Items.Where(HasInvalidHistoricProcessSource).Any())
			{
				throw new ArgumentException("A process has an invalid historic data process data source.", "processes");
			}

			// Computed last, after validation, because the walk indexes history by offsets that
			// the check above has proven in range.
			this.FrameFlow = this.GetFrameFlow();
		}

		/// <summary>
		/// Gets the <see cref="FrameFlow"/> for the <see cref="DataProcessFormula"/>.
		/// </summary>
		/// <remarks>
		/// It must be possible to calculate the <see cref="FrameFlow"/> prior to constructing the <see cref="DataProcessFormula"/>, since it is a construction-time constant.
		/// </remarks>
		public FrameFlow FrameFlow { get; private set; }

		/// <summary>
		/// Get the meta-data of the last <see cref="DataProcess"/> in this <see cref="DataProcessFormula"/>.
		/// </summary>
		/// <param name="initialFrameFormat">
		/// The frame format of the input to the first <see cref="DataProcess"/>. Will not be <c>null</c>.
		/// </param>
		/// <param name="initialSensorFormat">
		/// The sensor format of the input to the first <see cref="DataProcess"/>. May be <c>null</c>.
		/// </param>
		/// <returns>
		/// The last data-process output frame and sensor formats.
		/// </returns>
		public Tuple<FrameDataFormat, SensorDataFormat, DataProcessDetails> GetOutputInfo(FrameDataFormat initialFrameFormat, SensorDataFormat initialSensorFormat)
		{
			if (initialFrameFormat == null)
			{
				throw new ArgumentNullException("initialFrameFormat");
			}

			// Historic source accesses will be mapped to indices into this list.
			List<Tuple<FrameDataFormat, SensorDataFormat, DataProcessDetails>> history = new List<Tuple<FrameDataFormat, SensorDataFormat, DataProcessDetails>>(this.Items.Count + 1);
			// Index 0 holds the raw input, so a process at position i sees history of length i+1
			// and an offset of -1 refers to the output of the process just before it.
			history.Add(Tuple.Create(initialFrameFormat, initialSensorFormat, DataProcessDetails.None));
			foreach (DataProcess process in this.Items)
			{
				Tuple<FrameDataFormat, SensorDataFormat, DataProcessDetails> primaryInput = GetInputInfo(process.PrimaryInputSource, history);
				FrameDataFormat primaryFormat = process.GetOutputFrameFormat(primaryInput != null ? primaryInput.Item1 : null, initialFrameFormat, initialSensorFormat);
				SensorDataFormat primarySensor = process.GetOutputSensorFormat(primaryInput != null ? primaryInput.Item2 : null, initialFrameFormat, initialSensorFormat);

				DataProcessDetails primaryDetails;
				PointwiseBinaryDataProcess pwProcess = process as PointwiseBinaryDataProcess;
				if (pwProcess == null)
				{
					// Unary and non-pointwise processes inherit the details of their primary
					// input, plus their own.
					primaryDetails = primaryInput.Item3 | process.Details;
				}
				else
				{
					Tuple<FrameDataFormat, SensorDataFormat, DataProcessDetails> secondaryInput = GetInputInfo(pwProcess.SecondaryInputSource, history);

					// For pointwise binary operations the details follow whichever input decides
					// the output, e.g. the larger of the two.
					bool isLarger = PointwiseBinaryDataProcess.IsOutputBasedOnPrimaryInputSource(pwProcess.Operation, pwProcess.PrimaryInputSource, pwProcess.SecondaryInputSource, pwProcess.PreviousProcesses, initialFrameFormat, initialSensorFormat);
					DataProcessDetails primaryInputDetails = primaryInput != null ? primaryInput.Item3 : DataProcessDetails.None;
					DataProcessDetails secondaryInputDetails = secondaryInput != null ? secondaryInput.Item3 : DataProcessDetails.None;
					primaryDetails = (isLarger ? primaryInputDetails : secondaryInputDetails) | process.Details;
				}

				history.Add(Tuple.Create(primaryFormat, primarySensor, primaryDetails));
			}

			// With an empty formula this returns the initial formats with no details.
			return history.Last();
		}

		/// <summary>
		/// Return a string representation of the data process formula.
		/// </summary>
		/// <returns>
		/// A string representing the formula.
		/// </returns>
		public override string ToString()
		{
			// Items can be null while the base constructor runs, for example when a debugger
			// evaluates DebuggerDisplay mid-construction.
			return this.Items != null
						? (this.Items.Count != 1)
							  ? string.Format("{0} data processes", this.Items.Count)
							  : this.Items[0].ToString()
						: string.Format("Constructing");
		}

		/// <summary>
		/// Return the computed <see cref="FrameFlow"/>. This is only called from the constructor.
		/// </summary>
		/// <returns>
		/// The computed frame-flow given the input frame-flow. Will never be <c>null</c>.
		/// </returns>
		private FrameFlow GetFrameFlow()
		{
			// Mirrors the history list in GetOutputInfo: index 0 is the flow of the raw input,
			// which is Normal.
			var history = new List<FrameFlow>() { DataProcessing.FrameFlow.Normal };
			foreach (var process in this.Items)
			{
				FrameFlow frameFlow;
				{
					var source = process.PrimaryInputSource as HistoricDataProcessDataSource;
					if (source == null)
					{
						frameFlow = DataProcessing.FrameFlow.Normal;
					}
					else
					{
						// Offsets are negative; with 3 entries in history an offset of -1 gives
						// index 2, the previous process.
						var offset = history.Count + source.HistoricProcessOffset;
						frameFlow = history[offset];
					}
				}

				BinaryDataProcess binaryProcess = process as BinaryDataProcess;
				if (binaryProcess != null)
				{
					var source = binaryProcess.SecondaryInputSource as HistoricDataProcessDataSource;
					var secondaryFrameFlow = source == null ? DataProcessing.FrameFlow.Normal
															: history[history.Count + source.HistoricProcessOffset];
					// TryJoin returns null when the two flows are incompatible, which is handled
					// below.
					frameFlow = frameFlow.TryJoin(secondaryFrameFlow);
				}

				// Once indeterminate, the flow is carried forward as the all-null flow instead of
				// being combined further.
				frameFlow = frameFlow != null ? frameFlow.Combine(process.FrameFlow) : indeterminateFrameFlow_;
				history.Add(frameFlow);
			}

			return history.Last();
		}

		private static Tuple<FrameDataFormat, SensorDataFormat, DataProcessDetails> GetInputInfo(DataProcessSource source, List<Tuple<FrameDataFormat, SensorDataFormat, DataProcessDetails>> history)
		{
            // Constant inputs have no format, so callers receive null and must not read Item1 to
            // Item3 from it.
            if (source is ConstantValueDataSource)
            {
                return null;
            }

            FrameDataFormat frameFormat;
            SensorDataFormat sensorFormat;
            DataProcessDetails details;

            if (source is DataFileDataSource)
            {
                DataFileDataSource dataFileSource = (DataFileDataSource)source;
                DataFileInfo info;
                var result = DataFileInfo.TryGet(dataFileSource.DataFileFullPath, out info);
                if (result == DataFileInfoError.None)
                {
                    frameFormat = info.FrameFormat;
                    sensorFormat = info.SensorFormat;
                }
                else
                {
                    // When the data file cannot be read, the formats of the chain's initial input
                    // are used instead of failing.
                    frameFormat = history[0].Item1;
                    sensorFormat = history[0].Item2;
                }

                // A data file starts a fresh input, so no details are inherited from it.
                details = DataProcessDetails.None;
            }
            else if (source is HistoricDataProcessDataSource)
            {
                HistoricDataProcessDataSource historicSource = (HistoricDataProcessDataSource)source;
                var historyIndex = history.Count + historicSource.HistoricProcessOffset;
                Tuple<FrameDataFormat, SensorDataFormat, DataProcessDetails> info = history[historyIndex];
                frameFormat = info.Item1;
                sensorFormat = info.Item2;
                details = info.Item3;
            }
            else
            {
                // Any new source kind must be added here or formula evaluation throws.
                throw new NotSupportedException();
            }

            return Tuple.Create(frameFormat, sensorFormat, details);
		}

		private static bool HasInvalidHistoricProcessSource(DataProcess process, int index)
		{
			HistoricDataProcessDataSource source = process.PrimaryInputSource as HistoricDataProcessDataSource;
			// The limit is -1 rather than 0 because history has one extra leading entry: at index
			// 0 an offset of -1 reaches the initial input, and -2 is out of range.
			if (source != null && index + source.HistoricProcessOffset < -1)
			{
				return true;
			}

			BinaryDataProcess binaryProcess = process as BinaryDataProcess;
			if (binaryProcess == null)
			{
				return false;
			}

			source = binaryProcess.SecondaryInputSource as HistoricDataProcessDataSource;
			if (source != null && index + source.HistoricProcessOffset < -1)
			{
				return true;
			}

			return false;
		}
	}
}
