namespace PeldaRa.Library.File
{
    /// <summary>
    /// Older name of <see cref="PeldaRa.Library.Tools.File"/>'s file name helper.
    /// </summary>
    public static class Tools
    {
        public static string GetFilenameWithoutExtension(string filename, bool addPath = true)
        {
            return global::PeldaRa.Library.Tools.File.GetFilenameWithoutExtension(filename, addPath);
        }
    }
}
