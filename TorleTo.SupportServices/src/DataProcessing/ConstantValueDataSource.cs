using TorleTo.DataStorage;
using System;
using System.Linq;

namespace TorleTo.DataProcessing
{
	public sealed class ConstantValueDataSource
		: DataProcessSource
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ConstantValueDataSource"/> class.
		/// </summary>
		/// <param name="constantValue">The constant value.</param>
		[CLSCompliant(false)]
		public ConstantValueDataSource(UInt16 constantValue)
			: this((object)constantValue)
		{
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="ConstantValueDataSource"/> class.
		/// </summary>
		/// <param name="constantValue">The constant value.</param>
		[CLSCompliant(false)]
		public ConstantValueDataSource(UInt32 constantValue)
			: this((object)constantValue)
		{
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="ConstantValueDataSource"/> class.
		/// </summary>
		/// <param name="constantValue">The constant value.</param>
		public ConstantValueDataSource(Single constantValue)
			: this((object)constantValue)
		{
		}

		/// <summary>
		/// Creates a new instance of the <see cref="T:ConstantValueDataSource"/> class.
		/// </summary>
		/// <param name="constantValue">The constant value.</param>
		public static ConstantValueDataSource Create(Double constantValue)
		{
			// NaN, infinities and non-whole numbers cannot be held in an integer pixel type, so
			// they are stored as Single.
			var isFloatingPoint = Double.IsNaN(constantValue) || Double.IsInfinity(constantValue) || (Math.Truncate(constantValue) != constantValue);
			if (isFloatingPoint)
			{
				return new ConstantValueDataSource((Single)constantValue);
			}

			// Integral Value
			if ((constantValue >= 0) && (constantValue <= UInt16.MaxValue))
			{
				return new ConstantValueDataSource((UInt16)constantValue);
			}
			else if ((constantValue >= 0) && (constantValue <= UInt32.MaxValue))
			{
				return new ConstantValueDataSource((UInt32)constantValue);
			}

			// Default to float.
			return new ConstantValueDataSource((Single)constantValue);
		}

		public Object ConstantValue
		{
			get;
			private set;
		}

		public override Boolean Equals(DataProcessSource other)
		{
			var output = other as ConstantValueDataSource;
			if (Object.ReferenceEquals(output, null))
			{
				return false;
			}
			else if (Object.ReferenceEquals(this, output))
			{
				return true;
			}
			else
			{
				// Boxed values compare by type as well as value, so UInt16 5 and UInt32 5 are not
				// equal.
				return ConstantValue.Equals(output.ConstantValue);
			}
		}

		public override String ToString()
		{
			return String.Format("{0} [{1}]", ConstantValue, ConstantValue.GetType().Name);
		}

		private ConstantValueDataSource(Object constantValue)
		{
			if (constantValue == null)
			{
				throw new ArgumentNullException("constantValue");
			}
			else if (!PixelDataFormatInfo.All.Any(i => i.PixelType == constantValue.GetType()))
			{
				throw new ArgumentException("Value is not a supported pixel type.");
			}

			ConstantValue = constantValue;
		}

		protected override int GetHashCodeOverride()
		{
			return ConstantValue.GetHashCode();
		}
	}
}
