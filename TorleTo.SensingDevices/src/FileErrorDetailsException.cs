using System;

namespace TorleTo.SensingDevices
{
    /// <summary>
    /// Thrown when the camera library rejects an input file; the file it wrote with the details of
    /// the errors is named by ErrorDetailsFilePath.
    /// </summary>
    [Serializable]
    public class FileErrorDetailsException : Exception
    {
        public FileErrorDetailsException(string message, string errorDetailsFilePath)
            : base(message)
        {
            ErrorDetailsFilePath = errorDetailsFilePath;
        }

        public string ErrorDetailsFilePath { get; private set; }
    }
}
