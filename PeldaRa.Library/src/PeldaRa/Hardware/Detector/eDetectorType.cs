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

		// Further types the detector plug-ins use.
		CMOS, InGaAs, MCT, PhotonCountingCamera, PrincetonInstruments, TimeCorrelatedSinglePhotonCounting, DataAcquisition, otNCL
	}
}
