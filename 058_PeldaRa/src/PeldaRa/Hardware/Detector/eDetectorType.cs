namespace PeldaRa.Hardware.Detector
{
	/// <summary>Detector type.</summary>
	public enum eDetectorType
	{
		/// <summary>Invalid value.</summary>
		None,
		/// <summary>Basic CCD</summary>
		CCD,
		/// <summary>CCD in Imaging mode</summary>
		CCD_Imaging,
		/// <summary>CCD in Spectroscopy mode</summary>
		CCD_Spectroscopy,
		/// <summary>Single Point Detector (PMT PDA, e.g.)</summary>
		SinglePointDetector,

		// Names and further types the detector plug-ins use.
		NoDetectorSetting = None, eCamera = CCD, CCD_FRAME = CCD_Imaging, SPEC = CCD_Spectroscopy, Camera_1D = CCD_Spectroscopy,
		LineDetector = CCD_Spectroscopy, Spc = SinglePointDetector,
		CMOS, AndorCMOS = CMOS, InGaAs, MCT, PhotonCountingCamera, PrincetonInstruments, TimeCorrelatedSinglePhotonCounting, DataAcquisition, otNCL
	}
}
