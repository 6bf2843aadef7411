using PeldaRa;
using PeldaRa.Library.Classes.Enumerations;
using PeldaRa.Library.File.fastJSON;

namespace PeldaRa.Library.Classes.Enumerations
{
	/// <summary>
	/// CCD is 0, PMT is 1.
	/// </summary>
	public enum MethodEnum
	{
		CCD,
		PMT,
		Imaging = CCD	// name used by another version of the program
	}
	public enum ModeEnum
	{
		Stage_1,
		Stage_2,
		Stage_3,
		Double_Additive,
		Double_Subtractive,
		Triple_Additive,
		Triple_Subtractive,
		// names used by other versions of the program
		Stage1 = Stage_1, Stage2 = Stage_2, Stage3 = Stage_3,
		Additive = Double_Additive, Subtractive = Double_Subtractive, Tri_Additive = Triple_Additive, Tri_Subtractive = Triple_Subtractive,
		SpectrometerMirrorEntrance = Stage_1, SpectrometerMirrorExit = Stage_2, SpectrometerMirrorEntranceExit = Stage_3,
		MonochromatorMirrorEntrance = Double_Additive, MonochromatorMirrorEntranceMirrorPort = Double_Subtractive,
		FFAMirrorEntrance = Triple_Additive, FFAMirrorExit = Triple_Subtractive
	}
}
