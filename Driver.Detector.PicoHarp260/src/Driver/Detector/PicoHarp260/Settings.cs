using System.Xml.Serialization;

namespace Driver.Detector.PicoHarp260
{
	/// <summary>
	/// Defines a settings class to be used by the XmlSerializer
	/// </summary>
	public class Settings

	{
		/// <summary>
		/// Creates a new instance of the Settings class
		/// </summary>
		public Settings()
		{
		}
	}

}
