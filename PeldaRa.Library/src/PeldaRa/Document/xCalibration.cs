using System.Windows;
using System.Xml.Serialization;
using PeldaRa.Document.Serializable;
using PeldaRa.Document.Tools;
using PeldaRa.Library.File;
using PeldaRa.Library;
using PeldaRa.Library.File.fastJSON;

namespace PeldaRa.Document
{
	/// <summary>Calibration unit enumeration.</summary>
	public enum CalibUnit
	{
		/// <summary>
		/// The values follow declaration order, so nm is 0 and UserDefined is 10.
		/// </summary>
		nm, um, m, relCM, absCM, eV, Angstrom,
		TimeAbs, TimeRel, Intensity,
		UserDefined
	}

	/// <summary>Calibration type enumeration.</summary>
	public enum CalibType
	{
		/// <summary>
		/// Scanning builds its axis as ValueArray, with values filled from two interpolation
		/// points.
		/// </summary>
		None, Counts, Points, ValueArray, Linear, Polynomial, ByExperiment, Standard,
		Interpolation, Interpolation2D, Interpolation3D, spline, Log, Spectrum, LateralDimension, Detector,
		PixelItem, DefaultLambda, Temperature, Wavelength, Calibration
	}

	/// <summary>Analysis type enumeration.</summary>
	public enum AnalysisType
	{
		Position,    // X-type axis analysis mode
		Time,        // T-type axis analysis mode (heating ramp)
		Temperature, // T-type axis analysis mode (constant temperature)
		Angle,       // Angle-type axis analysis mode
		Custom,      // Custom unit axis analysis mode
		CrossSection, // Cross-section 2D document axis mode
		Frame
	}
}
