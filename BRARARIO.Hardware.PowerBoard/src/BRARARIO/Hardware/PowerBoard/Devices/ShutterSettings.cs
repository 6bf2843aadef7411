namespace BRARARIO.Hardware.PowerBoard.Devices
{
    /// <summary>
    /// Per-shutter settings kept in "&lt;complete ID&gt;.settings".
    /// </summary>
    public class ShutterSettings
    {
        public ShutterSettings()
        {
            Name = "";
            ShowInTools = false;
        }
        /// <summary>
        /// Name of the shutter
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// should this shutter be shown in advanced tools
        /// </summary>
        public bool ShowInTools { get; set; }
    }
}
