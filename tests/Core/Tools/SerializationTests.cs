/*
 * Tests XmlSerializationHelper with ZalteNixSettings. It covers the string and file forms, a null
 * result for an empty string or one with another settings root, and exceptions for absent or
 * broken files. It also checks that PostprocessingSetups.Load returns no setups for a truncated
 * file. Sample holds two factor items, at 500 and 700 nm. Each instance creates its own temporary
 * folder and deletes it in Dispose.
 */
using System;
using System.IO;
using PeldaRa.Library.Math.Calibration.ZalteNix;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Library.Tools;
using Xunit;

namespace PeldaRa.Tests.Core.Tools
{
    /// <summary>
    /// XmlSerializationHelper with the ZalteNix calibration settings, which the calibration keeps as an XML string,
    /// and the post-processing setups file.
    /// </summary>
    public class SerializationTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "PeldaRaToolsTests_" + Guid.NewGuid().ToString("N"));

        public SerializationTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private static ZalteNixSettings Sample()
        {
            ZalteNixSettings settings = new ZalteNixSettings { UseMultipleItems = true, FactorLeft = 1.25 };
            settings.Items.Add(new FactorItem { WavelengthNm = 500, FactorLeft = 0.5, FactorRight = 0.75 });
            settings.Items.Add(new FactorItem { WavelengthNm = 700, FactorLeft = 1.5, FactorRight = 1.75 });
            return settings;
        }

        [Fact]
        public void SettingsSurviveTheStringForm()
        {
            string xml = XmlSerializationHelper.SerializeToString(Sample());
            ZalteNixSettings read = XmlSerializationHelper.DeserializeFromString<ZalteNixSettings>(xml);

            Assert.True(read.UseMultipleItems);
            Assert.Equal(1.25, read.FactorLeft);
            Assert.Equal(2, read.Items.Count);
            // For 650 the item at 700 is 50 away and the one at 500 is 150 away, so the 700 item
            // is chosen; its FactorRight is 1.75.
            Assert.Equal(1.75, read.SearchNearestItem(650).FactorRight);
        }

        [Fact]
        public void SettingsFileIsWrittenAndReadBack()
        {
            string file = Path.Combine(folder, "calibration.xml");
            XmlSerializationHelper.Serialize(file, Sample());
            ZalteNixSettings read = XmlSerializationHelper.Deserialize<ZalteNixSettings>(file);

            Assert.Equal(700, read.Items[1].WavelengthNm);
            // 400 lies below both items, and the nearest is 500, whose FactorLeft is 0.5.
            Assert.Equal(0.5, read.SearchNearestItem(400).FactorLeft);
        }

        [Fact]
        public void EmptyOrOtherCalibrationsSettingsStringGivesNull()
        {
            Assert.Null(XmlSerializationHelper.DeserializeFromString<ZalteNixSettings>(""));
            // Unlike the file methods, the string form returns null for an empty string and for
            // XML whose root is another calibration's settings.
            Assert.Null(XmlSerializationHelper.DeserializeFromString<ZalteNixSettings>("<StandardSettings />"));
        }

        [Fact]
        public void DamagedPostprocessingSetupsFileGivesNoSetups()
        {
            string file = Path.Combine(folder, "PostprocessingSetups.xml");
            // The root and first setup elements are opened but never closed.
            System.IO.File.WriteAllText(file, "<ArrayOfPostprocessingSetup><PostprocessingSetup>");
            Assert.Empty(PostprocessingSetups.Load(file));
        }

        [Fact]
        public void MissingOrDamagedFileThrows()
        {
            // The file form throws instead of returning null: FileNotFoundException for a file
            // that does not exist, and InvalidOperationException for a cut-off document.
            Assert.Throws<FileNotFoundException>(() => XmlSerializationHelper.Deserialize<ZalteNixSettings>(Path.Combine(folder, "none.xml")));

            string damaged = Path.Combine(folder, "damaged.xml");
            System.IO.File.WriteAllText(damaged, "<ZalteNixSettings><FactorLeft>1");
            Assert.Throws<InvalidOperationException>(() => XmlSerializationHelper.Deserialize<ZalteNixSettings>(damaged));
        }
    }
}
