/*
 * Works out, without reading any pixel data, the frame format, sensor format and frame flow that a
 * point-wise binary operation on two inputs will produce. Each public static method checks its
 * arguments, then GetInputs describes both inputs as InputInformation values. Constants become 1×1
 * frames, data files supply the formats stored in them, and historic sources are resolved against
 * a history list that TryGetHistory builds by replaying the earlier processes' output formats in
 * order. IsOutputPrimarySource then picks which of the two inputs the output frame and sensor
 * formats follow. The instance overrides pass the stored operation, sources and previous processes
 * to these static methods.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TorleTo.DataStorage;
using TorleTo.SensingDevices;

namespace TorleTo.DataProcessing
	{
	/// <summary>
	/// This process performs the given binary operation between the pixels of its inputs. The primary input must be specified for data based
	/// on images. The secondary input can be specified for data based on an image or a constant value.
	/// <para>This process uses pixels with a given offset from the foreground frame in its calculations, so it must have multiple source frames
	/// available to use. If not enough source frames are available, the resulting frame is blanked.</para>
	/// </summary>
	public sealed class PointwiseBinaryDataProcess : BinaryDataProcess
		{
		/// <summary>
		/// Gets the operation performed on the input.
		/// </summary>
		public PointwiseBinaryOperation Operation { get; private set; }

		/// <summary>
		/// Gets the list of previous processes this data process is applied to.
		/// </summary>
		public ReadOnlyCollection<DataProcess> PreviousProcesses { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="PointwiseBinaryDataProcess"/> class with the specified values.
		/// </summary>
		/// <param name="operation">The operation this process performs on its inputs.</param>
		/// <param name="primaryInputSource">The source of the primary input of this process.</param>
		/// <param name="secondaryInputSource">The source of the secondary input of this process.</param>
		/// <param name="previousProcesses">The previous processes this process follows, with the first being the process just before this
		/// one, and the following ones notably used for historic inputs.</param>
		/// <exception cref="ArgumentNullException">previousProcesses</exception>
		/// <exception cref="ArgumentException">Previous processes cannot contain nulls. - previousProcesses</exception>
		public PointwiseBinaryDataProcess( PointwiseBinaryOperation operation, DataProcessSource primaryInputSource, DataProcessSource secondaryInputSource, IEnumerable<DataProcess> previousProcesses )
			: base( "Point-wise Binary Process", primaryInputSource, secondaryInputSource )
			{
			if( previousProcesses == null )
				{
				throw new ArgumentNullException( "previousProcesses" );
				}
			if( previousProcesses.Any( p => p == null ) )
				{
				throw new ArgumentException( "Previous processes cannot contain nulls.", "previousProcesses" );
				}

			Operation = operation;
			// ToList copies the sequence, so later changes to the caller's collection do not reach
			// this process, and the read-only wrapper keeps outside code from editing it through
			// the property.
			PreviousProcesses = previousProcesses.ToList().AsReadOnly();
			}

		#region Equality
		/// <summary>
		/// Determines whether this process is equal to another.
		/// </summary>
		/// <param name="other">The other process, or null.</param>
		/// <returns>Whether this process is equal to <paramref name="other"/>.</returns>
		public override bool Equals( DataProcess other )
			{
			var otherSelf = other as PointwiseBinaryDataProcess;
			if( ReferenceEquals( otherSelf, null ) )
				{
				return false;
				}
			if( ReferenceEquals( this, otherSelf ) )
				{
				return true;
				}

			if( Operation == otherSelf.Operation )
				{
				// Previous processes match only when they are equal element by element in the same
				// order; the reference check covers the shared-list case. EqualsCore then compares
				// the fields held by the base class.
				if( ( PreviousProcesses == otherSelf.PreviousProcesses ) || PreviousProcesses.SequenceEqual( otherSelf.PreviousProcesses ) )
					{
					return EqualsCore( otherSelf );
					}
				}

			return false;
			}
		#endregion Equality

		#region Core
		protected override FrameFlow FrameFlowCore
			{
			get
				{
				// The frame flow does not depend on the operation or the inputs: GetFrameFlow only
				// validates its arguments and returns Normal.
				return GetFrameFlow( Operation, PrimaryInputSource, SecondaryInputSource, PreviousProcesses );
				}
			}

		protected override FrameDataFormat GetOutputFrameFormatCore( FrameDataFormat input, FrameDataFormat initialFrameFormat, SensorDataFormat initialSensorFormat )
			{
			// The input format passed in is ignored; the output is derived from this process's own
			// sources, resolved against its previous processes and the initial formats.
			return GetOutputFrameFormat( Operation, PrimaryInputSource, SecondaryInputSource, PreviousProcesses, initialFrameFormat, initialSensorFormat );
			}

		protected override SensorDataFormat GetOutputSensorFormatCore( SensorDataFormat input, FrameDataFormat initialFrameFormat, SensorDataFormat initialSensorFormat )
			{
			return GetOutputSensorFormat( Operation, PrimaryInputSource, SecondaryInputSource, PreviousProcesses, initialFrameFormat, initialSensorFormat );
			}
		#endregion Core

	#region Static
		/// <summary>
		/// These methods are static and can be called without an instance, so each one repeats the
		/// constructor's argument checks before doing its own work.
		/// </summary>
		public static FrameFlow GetFrameFlow( PointwiseBinaryOperation operation, DataProcessSource primaryInputSource, DataProcessSource secondaryInputSource, IEnumerable<DataProcess> previousProcesses )
			{
			if( primaryInputSource == null )
				{
				throw new ArgumentNullException( "primaryInputSource" );
				}
			if( secondaryInputSource == null )
				{
				throw new ArgumentNullException( "secondaryInputSource" );
				}
			if( previousProcesses == null )
				{
				throw new ArgumentNullException( "previousProcesses" );
				}
			if( previousProcesses.Any( p => p == null ) )
				{
				throw new ArgumentException( "Previous processes cannot contain nulls.", "previousProcesses" );
				}

			return FrameFlow.Normal;
			}

		public static FrameDataFormat GetOutputFrameFormat( PointwiseBinaryOperation operation, DataProcessSource primaryInputSource, DataProcessSource secondaryInputSource, IEnumerable<DataProcess> previousProcesses, FrameDataFormat initialFrameFormat, SensorDataFormat initialSensorFormat )
			{
			if( primaryInputSource == null )
				{
				throw new ArgumentNullException( "primaryInputSource" );
				}
			if( secondaryInputSource == null )
				{
				throw new ArgumentNullException( "secondaryInputSource" );
				}
			if( previousProcesses == null )
				{
				throw new ArgumentNullException( "previousProcesses" );
				}
			if( previousProcesses.Any( p => p == null ) )
				{
				throw new ArgumentException( "Previous processes cannot contain nulls.", "previousProcesses" );
				}
			if( initialFrameFormat == null )
				{
				throw new ArgumentNullException( "initialFrameFormat" );
				}

			var inputs = GetInputs( primaryInputSource, secondaryInputSource, previousProcesses, initialFrameFormat, initialSensorFormat );
			// The chosen input's frame format is the template for the result, and for subtraction
			// and division it also supplies the only pixel format considered.
			var primaryInput = IsOutputPrimarySource( inputs.Item1, inputs.Item2 ) ? inputs.Item1 : inputs.Item2;

			PixelDataFormat format;
			switch( operation )
				{
				case PointwiseBinaryOperation.Subtraction:
				case PointwiseBinaryOperation.Division:
					// Only the chosen input's pixel format is combined with MonochromeFloating32,
					// so the other input's pixel format has no effect on the result here.
					format = PixelDataFormatInfo.Promote( primaryInput.FrameFormat.PixelFormat, PixelDataFormat.MonochromeFloating32 );
					break;

				case PointwiseBinaryOperation.Minimum:
				case PointwiseBinaryOperation.Maximum:
					// Minimum and maximum combine the pixel formats of both inputs, so a
					// constant's type also takes part.
					format = PixelDataFormatInfo.Promote( inputs.Item1.FrameFormat.PixelFormat, inputs.Item2.FrameFormat.PixelFormat );
					break;

				case PointwiseBinaryOperation.Addition:
				case PointwiseBinaryOperation.Multiplication:
					// The combined format of the pair is passed through the one-argument Promote
					// overload a second time.
					format = PixelDataFormatInfo.Promote( PixelDataFormatInfo.Promote( inputs.Item1.FrameFormat.PixelFormat, inputs.Item2.FrameFormat.PixelFormat ) );
					break;

				default:
					// Any operation value not listed throws, so each new PointwiseBinaryOperation
					// member needs a case here.
					throw new NotSupportedException();
				}

			return primaryInput.FrameFormat.With( pixelFormat: format );
			}

		public static SensorDataFormat GetOutputSensorFormat( PointwiseBinaryOperation operation, DataProcessSource primaryInputSource, DataProcessSource secondaryInputSource, IEnumerable<DataProcess> previousProcesses, FrameDataFormat initialFrameFormat, SensorDataFormat initialSensorFormat )
			{
			if( primaryInputSource == null )
				{
				throw new ArgumentNullException( "primaryInputSource" );
				}
			if( secondaryInputSource == null )
				{
				throw new ArgumentNullException( "secondaryInputSource" );
				}
			if( previousProcesses == null )
				{
				throw new ArgumentNullException( "previousProcesses" );
				}
			if( previousProcesses.Any( p => p == null ) )
				{
				throw new ArgumentException( "Previous processes cannot contain nulls.", "previousProcesses" );
				}
			if( initialFrameFormat == null )
				{
				throw new ArgumentNullException( "initialFrameFormat" );
				}

			var inputs = GetInputs( primaryInputSource, secondaryInputSource, previousProcesses, initialFrameFormat, initialSensorFormat );
			// The sensor format follows the input chosen by IsOutputPrimarySource. A constant
			// carries no sensor format, so if a constant is chosen the result is null.
			return ( IsOutputPrimarySource( inputs.Item1, inputs.Item2 ) ? inputs.Item1 : inputs.Item2 ).SensorFormat;
			}

		/// <summary>
		/// TryGetHistory calls this for earlier point-wise processes, which makes resolution
		/// recursive: each such process resolves its own previous processes in turn.
		/// </summary>
		public static bool IsOutputBasedOnPrimaryInputSource( PointwiseBinaryOperation operation, DataProcessSource primaryInputSource, DataProcessSource secondaryInputSource, IEnumerable<DataProcess> previousProcesses, FrameDataFormat initialFrameFormat, SensorDataFormat initialSensorFormat )
			{
			if( primaryInputSource == null )
				{
				throw new ArgumentNullException( "primaryInputSource" );
				}
			if( secondaryInputSource == null )
				{
				throw new ArgumentNullException( "secondaryInputSource" );
				}
			if( previousProcesses == null )
				{
				throw new ArgumentNullException( "previousProcesses" );
				}
			if( previousProcesses.Any( p => p == null ) )
				{
				throw new ArgumentException( "Previous processes cannot contain nulls.", "previousProcesses" );
				}
			if( initialFrameFormat == null )
				{
				throw new ArgumentNullException( "initialFrameFormat" );
				}

			var inputs = GetInputs( primaryInputSource, secondaryInputSource, previousProcesses, initialFrameFormat, initialSensorFormat );
			return IsOutputPrimarySource( inputs.Item1, inputs.Item2 );
			}

		private static Tuple<InputInformation, InputInformation> GetInputs( DataProcessSource primarySource, DataProcessSource secondarySource, IEnumerable<DataProcess> previousProcesses, FrameDataFormat initialFrameFormat, SensorDataFormat initialSensorFormat )
			{
			var previousProcessCount = previousProcesses.Count();

			var primaryHistory = primarySource as HistoricDataProcessDataSource;
			var secondaryHistory = secondarySource as HistoricDataProcessDataSource;

			// HistoricProcessOffset counts back from the end of the previous-process list. With 3
			// previous processes, an offset of -1 needs index 2, while an offset of -5 gives -2,
			// which is clamped to -1, meaning no history can be reached.
			int? maximumHistory = ( primaryHistory == null ) ? (int?)null : Math.Max( ( previousProcessCount + primaryHistory.HistoricProcessOffset ), -1 );
			int? maximumSecondaryHistory = ( secondaryHistory == null ) ? (int?)null : Math.Max( ( previousProcessCount + secondaryHistory.HistoricProcessOffset ), -1 );
			// The deeper of the two needs wins, so one history list serves both inputs. When only
			// one input is historic, its index is used; when neither is, historyIndex stays null.
			int? historyIndex = ( ( maximumHistory != null ) && ( maximumSecondaryHistory != null ) ) ? Math.Max( maximumHistory.Value, maximumSecondaryHistory.Value ) : ( maximumHistory ?? maximumSecondaryHistory );

			// Try to get as much history as possible to prepare for the actual operation
			var history = TryGetHistory( historyIndex, previousProcesses, initialFrameFormat, initialSensorFormat );

			// This is the number of previous processes left out of the history list, and it is
			// null when historyIndex is null. For example, 3 previous processes with historyIndex
			// 0 give 2. GetInput adds this count back, so offsets still count from the full list.
			var skippedHistories = previousProcessCount - ( historyIndex + 1 ); // When there isn't enough history, this data process will be blank
			var primary = GetInput( primarySource, initialFrameFormat, initialSensorFormat, history, skippedHistories );
			var secondary = GetInput( secondarySource, initialFrameFormat, initialSensorFormat, history, skippedHistories );

			return Tuple.Create( primary, secondary );
			}

		private static List<InputInformation> TryGetHistory( int? historyIndex, IEnumerable<DataProcess> previousProcesses, FrameDataFormat initialFrameFormat, SensorDataFormat initialSensorFormat )
			{
			// The method returns null when no history is needed or none can be reached. Otherwise
			// it describes the first historyIndex + 1 previous processes in list order.
			if( ( historyIndex == null ) || ( historyIndex == -1 ) )
				{
				return null;
				}

			var historyCount = historyIndex.Value + 1;
			var history = new List<InputInformation>( historyCount );

			foreach( var previousProcess in previousProcesses.Take( historyCount ) )
				{
				// No skipped count is passed, so a historic source here is read relative to the
				// entries added so far. An offset that reaches before the first entry falls back
				// to the initial formats.
				var previousInput = GetInput( previousProcess.PrimaryInputSource, initialFrameFormat, initialSensorFormat, history );
				var previousOutputFormat = previousProcess.GetOutputFrameFormat( previousInput.FrameFormat, initialFrameFormat, initialSensorFormat );
				var previousOutputSensorFormat = previousProcess.GetOutputSensorFormat( previousInput.SensorFormat, initialFrameFormat, initialSensorFormat );

				var pointwiseProcess = previousProcess as PointwiseBinaryDataProcess;
				// When an earlier point-wise binary process takes its output from its secondary
				// input, the offset and initial-input flag come from that secondary input. Every
				// other process uses its primary input.
				var previousBasedOnInitial = ( pointwiseProcess == null ) || IsOutputBasedOnPrimaryInputSource( pointwiseProcess.Operation, pointwiseProcess.PrimaryInputSource, pointwiseProcess.SecondaryInputSource, pointwiseProcess.PreviousProcesses, initialFrameFormat, initialSensorFormat );
				var previousSecondaryInput = previousBasedOnInitial ? (InputInformation?)null : GetInput( pointwiseProcess.SecondaryInputSource, initialFrameFormat, initialSensorFormat, history );
				var previousIsBasedOnInitialInput = previousSecondaryInput?.IsBasedOnInitialInput ?? previousInput.IsBasedOnInitialInput;
				var previousHistoricFrameOffset = previousSecondaryInput?.HistoricFrameOffset ?? previousInput.HistoricFrameOffset;

				var historicFrameProcess = previousProcess as FrameHistoryDataProcess;
				if( historicFrameProcess != null )
					{
					// A frame-history step shifts the offset further. A null offset, as a constant
					// gives, stays null, because addition on int? yields null.
					previousHistoricFrameOffset += historicFrameProcess.HistoricFrameOffset;
					}

				history.Add( new InputInformation
					{
					FrameFormat = previousOutputFormat,
					SensorFormat = previousOutputSensorFormat,
					IsSinglePixel = IsSinglePixel( previousOutputFormat ),
					IsBasedOnInitialInput = previousIsBasedOnInitialInput,
					HistoricFrameOffset = previousHistoricFrameOffset
					} );
				}

			return history;
			}

		private static InputInformation GetInput( DataProcessSource source, FrameDataFormat initialFrameFormat, SensorDataFormat initialSensorFormat, List<InputInformation> history, int? skippedHistories = null )
			{
			InputInformation result;
			if( source is ConstantValueDataSource )
				{
				result = GetInput( (ConstantValueDataSource)source );
				}
			else if( source is DataFileDataSource )
				{
				result = GetInput( (DataFileDataSource)source, initialFrameFormat, initialSensorFormat );
				}
			else if( source is HistoricDataProcessDataSource )
				{
				// skippedHistories defaults to 0, which is what the calls from TryGetHistory rely
				// on.
				result = GetInput( (HistoricDataProcessDataSource)source, initialFrameFormat, initialSensorFormat, history, skippedHistories ?? 0 );
				}
			else
				{
				// Any source type not handled above throws, including subclasses that are not one
				// of the three checked types.
				throw new NotSupportedException();
				}

			return result;
			}

		private static InputInformation GetInput( ConstantValueDataSource source )
			{
			var constantType = source.ConstantValue.GetType();
			// The constant's runtime type must match exactly one pixel type, or Single throws
			// InvalidOperationException. The resulting input has no sensor format, a null
			// HistoricFrameOffset and IsBasedOnInitialInput set to false.
			var constantFormat = PixelDataFormatInfo.All.Single( i => i.PixelType == constantType ).Format;
			var constantRegion = new RegionDataFormat( constantFormat, 1, 1 );
			var constantImage = new FrameDataFormat( new[] { constantRegion } );

			return new InputInformation
				{
				FrameFormat = constantImage,
				IsSinglePixel = true
				};
			}

		private static InputInformation GetInput( DataFileDataSource source, FrameDataFormat initialFrameFormat, SensorDataFormat initialSensorFormat )
			{
			SensorDataFormat sensorFormat;
			FrameDataFormat frameFormat;
			DataFileInfo info;
			var error = DataFileInfo.TryGet( source.DataFileFullPath, out info );
			// If the file's info cannot be read, for whatever error, the initial formats are used,
			// so format calculation can still go on.
			if( error == DataFileInfoError.None )
				{
				frameFormat = info.FrameFormat;
				sensorFormat = info.SensorFormat;
				}
			else
				{
				frameFormat = initialFrameFormat;
				sensorFormat = initialSensorFormat;
				}
			
			var isSinglePixel = IsSinglePixel( frameFormat );
			return new InputInformation
				{
				FrameFormat = frameFormat,
				SensorFormat = sensorFormat,
				IsSinglePixel = isSinglePixel,
				HistoricFrameOffset = 0
				};
			}

		private static InputInformation GetInput( HistoricDataProcessDataSource source, FrameDataFormat initialFrameFormat, SensorDataFormat initialSensorFormat, List<InputInformation> history, int skippedHistories )
			{
			// The index into history is counted from its end, with skipped entries added back. A
			// history of 3 entries with offset -1 and 0 skipped gives index 2; a history of 1
			// entry with offset -3 and 2 skipped gives index 0. A null history or a negative index
			// falls back to the initial input.
			var non0Based = ( history != null ) ? ( history.Count + source.HistoricProcessOffset + skippedHistories ) : -1;
			if( non0Based >= 0 )
				{
				var historicInput = history[non0Based];
				return new InputInformation
					{
					FrameFormat = historicInput.FrameFormat,
					SensorFormat = historicInput.SensorFormat,
					IsSinglePixel = historicInput.IsSinglePixel,
					IsBasedOnInitialInput = historicInput.IsBasedOnInitialInput,
					HistoricFrameOffset = historicInput.HistoricFrameOffset
					};
				}
			else
				{
				return new InputInformation
					{
					FrameFormat = initialFrameFormat,
					SensorFormat = initialSensorFormat,
					IsSinglePixel = IsSinglePixel( initialFrameFormat ),
					IsBasedOnInitialInput = true,
					HistoricFrameOffset = 0
					};
				}
			}

		private static bool IsSinglePixel( FrameDataFormat format )
			{
			// All returns true for an empty region list, so a frame with no regions also counts as
			// a single pixel.
			return format.RegionFormats.All( r => ( r.Width == 1 ) && ( r.Height == 1 ) );
			}

		private static bool IsOutputPrimarySource( InputInformation primaryInput, InputInformation secondaryInput )
			{
			// The tests run in a fixed order and return true when the primary input shapes the
			// output. A full image beats a single pixel, then data based on the initial input
			// beats other data, then a known offset beats a null one. If all tests tie, the
			// primary is picked.
			if( primaryInput.IsSinglePixel != secondaryInput.IsSinglePixel )
				{
				return !primaryInput.IsSinglePixel;
				}
			if( primaryInput.IsBasedOnInitialInput != secondaryInput.IsBasedOnInitialInput )
				{
				return primaryInput.IsBasedOnInitialInput;
				}
			if( ( primaryInput.HistoricFrameOffset == null ) != ( secondaryInput.HistoricFrameOffset == null ) )
				{
				return primaryInput.HistoricFrameOffset != null;
				}
			// This is reached only when both offsets are null or both are set, so it acts on two
			// set offsets that differ. A primary of 0 against a secondary of -2 picks the primary;
			// a primary of -2 against 0 picks the secondary.
			if( ( primaryInput.HistoricFrameOffset != secondaryInput.HistoricFrameOffset ) || ( primaryInput.HistoricFrameOffset.HasValue != secondaryInput.HistoricFrameOffset.HasValue )  )
				{
				// The greater this is, the less history it uses
				return ( primaryInput.HistoricFrameOffset > secondaryInput.HistoricFrameOffset ) && ( primaryInput.HistoricFrameOffset.HasValue && secondaryInput.HistoricFrameOffset.HasValue );
				}

			return true;
			}

		/// <summary>
		/// Describes one input for format resolution. A constant input leaves the sensor format,
		/// IsBasedOnInitialInput and HistoricFrameOffset at their default values.
		/// </summary>
		private struct InputInformation
			{
			public FrameDataFormat FrameFormat;
			public SensorDataFormat SensorFormat;
			public bool IsSinglePixel;
			public bool IsBasedOnInitialInput;
			/// <summary>
			/// The offset added up through FrameHistoryDataProcess steps. It is 0 for data files
			/// and the initial input and null for constants.
			/// </summary>
			public int? HistoricFrameOffset;
			}
		#endregion Static
		}
	}
