using System;

using System.Windows;

using PeldaRa;
using PeldaRa.Document.Serializable;
using PeldaRa.Document.Tools;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using PeldaRa.Library.File;
using PeldaRa.Library;
using Math = PeldaRa.Library.Math.MyRect;
using PeldaRa.Library.File.fastJSON;

namespace PeldaRa.Document
{
	/// <summary>
	/// Default sequential layout with natural padding, unlike version 3.
	/// </summary>
	public struct FrameHeaderVersion1
	{
		public int xDim;
		public int yDim;
		public long TimeStamp;
		public int Type;
		public bool IsValueNumberValid;
		public int ValueNumber;
		public bool IsValuePositionValid;
		public double ValuePositionX;
		public double ValuePositionY;
		public double ValuePositionZ;
		public bool IsValueTemperatureValid;
		public double ValueTemperature;
	}
	/// <summary>
	/// Adds the wavelength, angle and custom values with their valid flags after the version 1
	/// fields, which keep the same order.
	/// </summary>
	public struct FrameHeaderVersion2
	{
		public int xDim;
		public int yDim;
		public long TimeStamp;
		public int Type;
		public bool IsValueNumberValid;
		public int ValueNumber;
		public bool IsValuePositionValid;
		public double ValuePositionX;
		public double ValuePositionY;
		public double ValuePositionZ;
		public bool IsValueTemperatureValid;
		public double ValueTemperature;
		public bool IsValueWavelengthValid;
		public double ValueWavelength;
		public bool IsValueAngleValid;
		public double ValueAngle;
		public bool IsValueCustomValid;
		public double ValueCustom;
	}
	/// <summary>
	/// Pack = 1 removes the padding between fields when marshalled. The marshalled size therefore
	/// differs from versions 1 and 2 even for the fields they share.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct FrameHeaderVersion3
	{
		public int xDim;
		public int yDim;
		public long TimeStamp;
		public int Type;
		public bool IsValueNumberValid;
		public int ValueNumber;
		public bool IsValuePositionValid;
		public double ValuePositionX;
		public double ValuePositionY;
		public double ValuePositionZ;
		public bool IsValueTemperatureValid;
		public double ValueTemperature;
		public bool IsValueWavelengthValid;
		public double ValueWavelength;
		public bool IsValueAngleValid;
		public double ValueAngle;
		public bool IsValueCustomValid;
		public double ValueCustom;

		/// <summary>
		/// Marshalled as a fixed 16-character buffer that includes the terminating null, so at most
		/// 15 characters are kept.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
		public string UnitCustom;
	}

	/// <summary>Math delegate for possible parallelization of mathematical operations.</summary>
	/// <param name="value">Dereferenced pointer to outer loop variable.</param>
	/// <param name="xPos">Dereferenced pointer to width loop variable.</param>
	/// <param name="yPos">Dereferenced pointer to height loop variable.</param>
	/// <param name="zPos">Dereferenced pointer to depth loop variable.</param>
	/// <param name="userdata">Optional data to be passed to method.</param>
	/// <remarks>Routine must be thread safe! No variable locking!</remarks>
	/// <returns>New value, that will be set to source position</returns>
	public delegate double math_func_double(double value, int xPos, int yPos, int zPos, object userdata);
	/// <summary>
	/// Same signature as math_func_double, with double in and double out.
	/// </summary>
	public delegate double math_func_float(double value, int xPos, int yPos, int zPos, object userdata);

	public enum FrameType
	{
		None,
		Default,
		Number,
		Position,
		Temperature,
		Wavelength,
		Angle,
		ZIndependentDerivedSpectrum,
		Image
	}
	/// <summary>
	/// The values are implicit (0 to 2); inserting a member renumbers every member after it.
	/// </summary>
	public enum DataType
	{
		Double,     /// 8 bytes per point
		RGB36,      /// 6*4 bytes per point
		Gray16,     /// 2 bytes per point
	}
	public enum ColorMode
	{
		Grayscale,
		Color_RGGB,
		Color_RGB,
		Color_RGB24,
		ColorWithValue,
		BGR,
		Blue,
		LUTImage,
		FALSE_COLOR,
		NONE
	}

	/// <summary>Minimum, Maximum or Unknown statement type enumeration.</summary>
	public enum MinMaxType { Unknown, Minima, Maxima }

	/// <summary>Generic 2D to 3D array iterator single data points.</summary>
	/// <typeparam name="value">Type of next return value.</typeparam>
	/// <typeparam name="xPos">Type of X position index.</typeparam>
	/// <typeparam name="yPos">Type of Y position index.</typeparam>
	/// <typeparam name="zPos">Type of Z position index</typeparam>
	/// <returns>(value,xPos,yPos,zPos)</returns>
	public delegate double IterateFunction<in value, in xPos, in yPos, in zPos>();
}
