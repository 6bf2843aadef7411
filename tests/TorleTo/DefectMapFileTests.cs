/*
 * Checks that DefectMapFileInfo.TryGet returns FileDoesNotExist and leaves info null for a path
 * that does not exist.
 */
using TorleTo.DataStorage;
using Xunit;

namespace PeldaRa.Tests.TorleTo
{
    /// <summary>Loading a defect map file of TorleTo.SupportServices.</summary>
    public class DefectMapFileTests
    {
        [Fact]
        public void AMissingFileIsReportedAsNotExisting()
        {
            int line;
            DefectMapFileInfo info;

            // TryGet reports through its return value, not by throwing.
            var error = DefectMapFileInfo.TryGet(@"C:\missing-defect-map-5e1c.csv", out info, out line);

            Assert.Equal(DefectMapFileInfoError.FileDoesNotExist, error);
            Assert.Null(info);
        }
    }
}
