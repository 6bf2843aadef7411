/*
 * Describes data held as one primitive CLR type with a given count of significant bits, plus a
 * size and stride that are passed on to MetadataFormat. The constructor rejects bad input before
 * it stores anything. Equals compares type and bit depth and then delegates to the base class, so
 * subclasses extend the same chain.
 */
using System;

namespace TorleTo.DataStorage
{
	public class PrimitiveMetadataFormat : MetadataFormat
	{
		public PrimitiveMetadataFormat(string name, Type primitiveType, int bitDepth, int size) : this(name, primitiveType, bitDepth, size, size)
		{
		}

		public PrimitiveMetadataFormat(string name, Type primitiveType, int bitDepth, int size, int stride) : base(name, size, stride)
		{
			if (primitiveType == null)
			{
				throw new ArgumentNullException("primitiveType");
			}
			// IsPrimitive is true only for built-in types such as int, long, double or bool, so
			// string, decimal and enum types are refused.
			if (!primitiveType.IsPrimitive)
			{
				throw new ArgumentException("Type must be primitive.", "primitiveType");
			}
			if (bitDepth < 1)
			{
				throw new ArgumentOutOfRangeException("bitDepth", bitDepth, "Bit depth must be positive.");
			}
			// The bits must fit in size bytes: bitDepth 12 with size 1 fails (8 < 12), while size
			// 2 passes (16 ≥ 12).
			if (size * 8 < bitDepth)
			{
				throw new ArgumentOutOfRangeException("size", size, "Size must be greater than or equal to the number of bytes based on bit depth.");
			}
			PrimitiveType = primitiveType;
			BitDepth = bitDepth;
		}

		public Type PrimitiveType { get; private set; }
		public int BitDepth { get; private set; }

		public override bool Equals(MetadataFormat other)
		{
			PrimitiveMetadataFormat primitiveFormat = other as PrimitiveMetadataFormat;
			if (ReferenceEquals(primitiveFormat, null))
			{
				return false;
			}

			if (ReferenceEquals(this, primitiveFormat))
			{
				return true;
			}

			// Types are compared by identity, so an int format and a uint format with equal bit
			// depth and size never match.
			return PrimitiveType == primitiveFormat.PrimitiveType &&
				   BitDepth == primitiveFormat.BitDepth &&
				   base.Equals(primitiveFormat);
		}
	}
}
