namespace PeldaRa
{
    /// <summary>
    /// An INI file named by its path (the plug-ins' plugins.ini); its callers only open it by name.
    /// </summary>
    public class IniFile
    {
        public IniFile(string path)
        {
        }
    }
}
