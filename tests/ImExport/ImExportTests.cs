using System;
using System.Text;
using Xunit;
using SpeHeader = PeldaRa.PlugIns.ImExport.SPE.Header;

namespace PeldaRa.Tests.ImExport
{
    /// <summary>
    /// The import/export formats of PeldaRa.PlugIns.ImExport that load without WPF: the SPE header record and the settings that
    /// the registrations read. (Document holds WPF types and the other readers reach System.Drawing, so a
    /// whole import/export can't run here.)
    /// </summary>
    public class ImExportTests
    {
        [Fact]
        public void SpeHeaderIsWrittenWhereImportReadsIt()
        {
            SpeHeader header = new SpeHeader { xdim = 1340, ydim = 100, NumFrames = 3, datatype = 0, sw_version = "PeldaRa" };
            header.xCalibration.pixel_position01 = 1;
            header.xCalibration.calib_value01 = 500.5;
            header.xCalibration.calib_count = 2;
            header.yCalibration.pixel_position01 = 7;

            byte[] bytes = PeldaRa.PlugIns.ImExport.SPE.imexport.CopyToByteArray(header);

            // Import seeks to 4100 for the data and reads the calibration points at 3103/3183 and 3592.
            Assert.Equal(4100, bytes.Length);
            Assert.Equal(1340, BitConverter.ToUInt16(bytes, 42));
            Assert.Equal(100, BitConverter.ToUInt16(bytes, 656));
            Assert.Equal(3, BitConverter.ToInt32(bytes, 1446));
            Assert.Equal("PeldaRa", Encoding.ASCII.GetString(bytes, 688, 7));
            Assert.Equal(2, bytes[3000 + 102]);
            Assert.Equal(1.0, BitConverter.ToDouble(bytes, 3103));
            Assert.Equal(500.5, BitConverter.ToDouble(bytes, 3183));
            Assert.Equal(7.0, BitConverter.ToDouble(bytes, 3592));
        }

        [Fact]
        public void DamagedSettingsFileLeavesTheDefaults()
        {
            // TextFilePlugIn.main loads these settings first and registers the text format under their extension.
            string name = typeof(PeldaRa.PlugIns.ImExport.Global).Assembly.Location.Replace(".dll", ".xml");
            System.IO.File.WriteAllText(name, "<Settings><TXT><FileExtension>dat");
            try
            {
                PeldaRa.PlugIns.ImExport.Global.LoadSettings();
            }
            finally
            {
                System.IO.File.Delete(name);
            }
            Assert.Equal("txt", PeldaRa.PlugIns.ImExport.Global.Settings.TXT.FileExtension);
        }
    }
}
