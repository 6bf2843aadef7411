using System;
using TorleTo.DataStorage;
using TorleTo.SensingDevices;

namespace TorleTo.DataProcessing
	{
	/// <summary>
	/// This process applies the given unary operation to the input image.
	/// </summary>
	public sealed class PointwiseUnaryDataProcess : DataProcess
		{
		/// <summary>
		/// Gets the operation being performed.
		/// </summary>
		public PointwiseUnaryOperation Operation { get; private set; }

		/// <summary>
		/// Gets the constant value used by this process, if applicable; otherwise <c>null</c>.
		/// </summary>
		public float? Constant { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="PointwiseUnaryDataProcess"/> class with the given values.
		/// </summary>
		/// <param name="operation">The operation to be performed.</param>
		/// <param name="constant">The constant of the operation, if applicable; otherwise <c>null</c>.</param>
		/// <param name="primaryInputSource">The source of the primary input of this process.</param>
		/// <exception cref="ArgumentException">Invalid use of constant. - constant</exception>
		public PointwiseUnaryDataProcess( PointwiseUnaryOperation operation, float? constant, DataProcessSource primaryInputSource )
			: base( "Point-wise Unary Process", DataProcessDetails.ModifiesData, primaryInputSource )
			{
			// XOR rejects both a missing constant for Power or Logarithm and an extra constant for
			// the other operations.
			if( HasConstant( operation ) ^ constant.HasValue )
				{
				throw new ArgumentException( "Invalid use of constant.", "constant" );
				}

			Operation = operation;
			Constant = constant;
			}

	#region Equality
		/// <summary>
		/// Determines whether this process is equal to another.
		/// </summary>
		/// <param name="other">The other process, or null.</param>
		/// <returns>Whether this process is equal to <paramref name="other"/>.</returns>
		public override bool Equals( DataProcess other )
			{
			var otherSelf = other as PointwiseUnaryDataProcess;
			if( ReferenceEquals( otherSelf, null ) )
				{
				return false;
				}
			if( ReferenceEquals( this, otherSelf ) )
				{
				return true;
				}

			// Lifted equality on float? means two null constants compare equal. A NaN constant
			// never equals anything, including itself.
			if( ( Operation == otherSelf.Operation ) && ( Constant == otherSelf.Constant ) )
				{
				return EqualsCore( otherSelf );
				}

			return false;
			}
		#endregion Equality

		#region Core
		protected override FrameFlow FrameFlowCore
			{
			get
				{
				return GetFrameFlow( Operation, Constant );
				}
			}

		protected override FrameDataFormat GetOutputFrameFormatCore( FrameDataFormat input, FrameDataFormat initialFrameFormat, SensorDataFormat initialSensorFormat )
			{
			return GetOutputFrameFormat( Operation, Constant, input );
			}

		protected override SensorDataFormat GetOutputSensorFormatCore( SensorDataFormat input, FrameDataFormat initialFrameFormat, SensorDataFormat initialSensorFormat )
			{
			return GetOutputSensorFormat( Operation, Constant, input );
			}
		#endregion Core

		#region Static
		/// <summary>
		/// Throws NotSupportedException for an operation not listed here. Every other method checks
		/// this first, so a new operation must be added here.
		/// </summary>
		public static bool HasConstant( PointwiseUnaryOperation operation )
			{
			switch( operation )
				{
				case PointwiseUnaryOperation.Inverse:
				case PointwiseUnaryOperation.SquareRoot:
				case PointwiseUnaryOperation.Exponential:
					return false;

				case PointwiseUnaryOperation.Power:
				case PointwiseUnaryOperation.Logarithm:
					return true;

				default:
					throw new NotSupportedException();
				}
			}

		public static FrameFlow GetFrameFlow( PointwiseUnaryOperation operation, float? constant )
			{
			if( HasConstant( operation ) ^ constant.HasValue )
				{
				throw new ArgumentException( "Invalid use of constant.", "constant" );
				}

			return FrameFlow.Normal;
			}

		public static FrameDataFormat GetOutputFrameFormat( PointwiseUnaryOperation operation, float? constant, FrameDataFormat input )
			{
			if( HasConstant( operation ) ^ constant.HasValue )
				{
				throw new ArgumentException( "Invalid use of constant.", "constant" );
				}
			if( input == null )
				{
				throw new ArgumentNullException( "input" );
				}

			// Every unary result is promoted toward 32-bit float, since functions such as square
			// root and logarithm give fractional values even for integer pixels.
			return input.With( pixelFormat: PixelDataFormatInfo.Promote( input.PixelFormat, PixelDataFormat.MonochromeFloating32 ) );
			}

		public static SensorDataFormat GetOutputSensorFormat( PointwiseUnaryOperation operation, float? constant, SensorDataFormat input )
			{
			if( HasConstant( operation ) ^ constant.HasValue )
				{
				throw new ArgumentException( "Invalid use of constant.", "constant" );
				}

			// Pixel-wise functions do not change the sensor geometry, so the input sensor format
			// passes through unchanged and may be null.
			return input;
			}
		#endregion Static
		}
	}
