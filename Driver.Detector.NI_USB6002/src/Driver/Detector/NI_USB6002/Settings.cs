namespace Driver.Detector.NI_USB6002
{
	/// <summary>
	///     Contains NI_USB6002 specific settings and is saved to XML-file via serialization.
	/// </summary>
	public class Settings
	{
		/// <summary>
		///     Init default values
		/// </summary>
		public Settings()
		{
		}

		#region Members

    /// <summary>
    /// specifies if this plugin is activated
    /// </summary>
    public bool ActivatePlugin = false;

		#endregion
		
	}
}
