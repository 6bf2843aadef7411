/*
 * Describes a primitive data format that also carries a non-empty component string, so one format
 * name can cover several separate components. Equality checks the component first and then hands
 * off to the primitive and base comparisons. ToString shows name, component, size and stride.
 */
using System;

namespace TorleTo.DataStorage
{
	public class ComponentMetadataFormat : PrimitiveMetadataFormat
	{
		/// <summary>
		/// With no stride given, stride is set to size, so each value is packed with no gap: size 4
		/// gives stride 4.
		/// </summary>
		public ComponentMetadataFormat(string name, string component, Type primitiveType, int bitDepth, int size) : this(name, component, primitiveType, bitDepth, size, size)
		{
		}

		public ComponentMetadataFormat(string name, string component, Type primitiveType, int bitDepth, int size, int stride) : base(name, primitiveType, bitDepth, size, stride)
		{
			if (component == null)
			{
				throw new ArgumentNullException("component");
			}
			if (component == string.Empty)
			{
				throw new ArgumentException("Component cannot be empty.", "component");
			}
			Component = component;
		}

		public string Component { get; private set; }

		public override bool Equals(MetadataFormat other)
		{
			ComponentMetadataFormat componentFormat = other as ComponentMetadataFormat;
			if (ReferenceEquals(componentFormat, null))
			{
				return false;
			}

			if (ReferenceEquals(this, componentFormat))
			{
				return true;
			}

			// String == is ordinal and case-sensitive, so "Red" and "red" differ; base.Equals then
			// compares primitive type, bit depth and the base fields.
			return Component == componentFormat.Component && base.Equals(componentFormat);
		}

		public override string ToString()
		{
			// For name Color, component Red, size 2 and stride 4 this gives "Color:Red, 2/4
			// bytes".
			return string.Format("{0}:{1}, {2}/{3} bytes", Name, Component, Size, Stride);
		}
	}
}
