/*
 * Enumerates six parameter kinds, from file names and numbers to variables and wavelengths.
 */
using System;

namespace VistaControl.Scripting.Generator
{
	public enum eParameterType
	{
		Filename,
		IntegerValue,
		DoubleValue,
		String,
		Variable,
		Wavelength
	}
}
