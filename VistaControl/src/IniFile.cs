namespace PeldaRa
{
    /// <summary>
    /// An INI file named by its path; constructing it neither reads nor writes the file.
    /// </summary>
    public class IniFile
    {
        public IniFile(string path)
        {
        }
    }
}
