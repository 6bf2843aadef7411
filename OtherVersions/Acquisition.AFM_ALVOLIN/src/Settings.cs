namespace PeldaRa.PlugIns.Acquisition.AFM
{
	/// <summary>
	/// Class containing the settings of the plugin
	/// will be serialized to an XML file on unloading of the plugin
	/// </summary>
	public class Settings
	{
        public string Filename;        
        /// <summary>
        /// Default used when no settings file is loaded.
        /// </summary>
        public string Identifier = "AFM_NanoObserver";
    }
}
