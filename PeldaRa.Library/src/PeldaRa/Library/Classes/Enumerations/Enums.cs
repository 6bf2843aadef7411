/*
 * Enumerates the detection methods, CCD or PMT, and the spectrometer stage modes, from single
 * stages to double and triple additive or subtractive.
 */
using PeldaRa;
using PeldaRa.Library.Classes.Enumerations;
using PeldaRa.Library.File.fastJSON;

namespace PeldaRa.Library.Classes.Enumerations
{
	public enum MethodEnum
	{
		CCD,
		PMT
	}
	public enum ModeEnum
	{
		Stage_1,
		Stage_2,
		Stage_3,
		Double_Additive,
		Double_Subtractive,
		Triple_Additive,
		Triple_Subtractive
	}
}
