/*
 * Tests the .setups file and Setup's offset interpolation. A SetupFile built with a path reads
 * that file at once, since the tests read Setups right after construction. Save writes the file
 * and returns a bool. An absent or cut-off file leaves no setups and makes Load return false. Each
 * setup holds scalar settings and a list of objects, each a list of name/value parameters. The
 * round-trip test compares every setting and each object's parameters in order.
 * GetLinearizedOffsetValue interpolates per-stage offsets between stored wavelengths.
 */
using System;
using System.IO;
using System.Linq;
using PeldaRa.Hardware.Setup;
using PeldaRa.Library.Classes.Enumerations;
using Xunit;
using Object = PeldaRa.Hardware.Setup.Object;

namespace PeldaRa.Tests.Core.Hardware
{
    /// <summary>
    /// The ".setups" file (SetupFile) and the offsets a setup keeps per wavelength. Reading
    /// offsets, the stages, the hardware file and the detectors need the configured hardware
    /// (Global) or WPF types (Point, Size) and cannot be run on Linux.
    /// </summary>
    public class SetupFileTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "setups-" + Guid.NewGuid().ToString("N"));

        public SetupFileTests() { Directory.CreateDirectory(dir); }
        public void Dispose() { Directory.Delete(dir, true); }

        /// <summary>
        /// Arguments come in pairs: a name at each even index, its value right after, so an even
        /// count is expected.
        /// </summary>
        private static Object MakeObject(params string[] nameValues)
        {
            Object obj = new Object();
            for (int i = 0; i < nameValues.Length; i += 2) obj.SetValue(nameValues[i], nameValues[i + 1]);
            return obj;
        }

        /// <summary>
        /// Sets every scalar property the round-trip test compares and adds three objects of
        /// different ObjectType, each with its own parameter list.
        /// </summary>
        private static Setup MakeSetup()
        {
            Setup setup = new Setup
            {
                Name = "Raman 532", DetectorName = "CCD 1", LightSource = "Laser (532)", LaserWavelength = 532.1,
                Mode = ModeEnum.Double_Subtractive, ExcitationMode = ModeEnum.Stage_2, Method = MethodEnum.PMT,
                UseCustomSettings = true, IsVisibleForUser = false, UseSubtractiveStageSeparate = true,
                Wavelength = 600.25, WavelengthSubtractiveStage = 601.5, WavelengthExitation = 488,
                CalibrationID = "Calibration.Standard", CalibrationSettingsString = "<StandardSettings />"
            };
            setup.Objects.Add(MakeObject("ObjectType", "LightsourceObject", "HardwareID", "laser;532"));
            setup.Objects.Add(MakeObject("ObjectType", "SpectrometerObject", "HardwareID", "S1;COM3", "StageNumber", "0", "GratingIndex", "2", "Offset", "0.5", "MirrorExitState", "Side"));
            setup.Objects.Add(MakeObject("ObjectType", "MotorObject", "HardwareID", "A12;2", "Type", "FilterWheel", "Position1", "3"));
            return setup;
        }

        [Fact]
        public void SetupsAreWrittenAndReadBack()
        {
            string filename = Path.Combine(dir, "configuration.setups");
            SetupFile file = new SetupFile(filename);
            file.Setups.Add(MakeSetup());
            // A setup with only a name checks that an empty object list survives.
            file.Setups.Add(new Setup { Name = "Empty" });
            Assert.True(file.Save(filename));

            SetupFile read = new SetupFile(filename);
            // Setups load back in the order they were saved.
            Assert.Equal(new[] { "Raman 532", "Empty" }, read.Setups.Select(s => s.Name));
            Assert.Empty(read.ByName("Empty").Objects);

            Setup expected = MakeSetup(), actual = read.ByName("Raman 532");
            Assert.Equal(expected.DetectorName, actual.DetectorName);
            Assert.Equal(expected.LightSource, actual.LightSource);
            Assert.Equal(expected.LaserWavelength, actual.LaserWavelength);
            Assert.Equal(expected.Mode, actual.Mode);
            Assert.Equal(expected.ExcitationMode, actual.ExcitationMode);
            Assert.Equal(expected.Method, actual.Method);
            Assert.Equal(expected.UseCustomSettings, actual.UseCustomSettings);
            Assert.Equal(expected.IsVisibleForUser, actual.IsVisibleForUser);
            Assert.Equal(expected.UseSubtractiveStageSeparate, actual.UseSubtractiveStageSeparate);
            Assert.Equal(expected.Wavelength, actual.Wavelength);
            Assert.Equal(expected.WavelengthSubtractiveStage, actual.WavelengthSubtractiveStage);
            Assert.Equal(expected.WavelengthExitation, actual.WavelengthExitation);
            Assert.Equal(expected.CalibrationID, actual.CalibrationID);
            Assert.Equal(expected.CalibrationSettingsString, actual.CalibrationSettingsString);

            Assert.Equal(expected.Objects.Count, actual.Objects.Count);
            for (int i = 0; i < expected.Objects.Count; i++)
                Assert.Equal(expected.Objects[i].Parameters.Select(p => p.Name + "=" + p.Value), actual.Objects[i].Parameters.Select(p => p.Name + "=" + p.Value));
            // GetObjectByID finds the motor by its HardwareID parameter.
            Assert.Equal("FilterWheel", actual.GetObjectByID("A12;2").GetValue("Type"));
        }

        [Fact]
        public void MissingOrDamagedFileGivesNoSetups()
        {
            // A path with no file gives an empty Setups list, and an explicit Load returns false.
            SetupFile missing = new SetupFile(Path.Combine(dir, "missing.setups"));
            Assert.Empty(missing.Setups);
            Assert.False(missing.Load(Path.Combine(dir, "missing.setups")));

            string damaged = Path.Combine(dir, "damaged.setups");
            SetupFile file = new SetupFile(damaged);
            file.Setups.Add(MakeSetup());
            file.Save(damaged);
            string text = File.ReadAllText(damaged);
            // The saved XML is cut where the motor object starts and an unfinished tag is
            // appended, so the file is no longer well-formed. The whole setup must be dropped,
            // including the two objects before the cut.
            File.WriteAllText(damaged, text.Substring(0, text.IndexOf("<Object ObjectType=\"MotorObject")) + "<Object ObjectType=\"Mot");
            SetupFile read = new SetupFile(damaged);
            Assert.Empty(read.Setups);
            Assert.False(read.Load(damaged));

            // Saving into a folder that does not exist returns false instead of throwing.
            Assert.False(file.Save(Path.Combine(dir, "no such folder", "x.setups")));
        }

        [Fact]
        public void OffsetsAreInterpolatedBetweenWavelengths()
        {
            Setup setup = new Setup();
            // With no offsets stored, the lookup gives null.
            Assert.Null(setup.GetLinearizedOffsetValue(0, 600));

            // Offsets are added out of wavelength order, 700 before 500, so the lookup cannot
            // depend on insertion order. StageOffsets holds one value per stage index.
            setup.Offsets.Add(new Offset(setup) { Wavelength = 700, StageOffsets = new[] { 2.0, 20 } });
            setup.Offsets.Add(new Offset(setup) { Wavelength = 500, StageOffsets = new[] { 1.0, 10 } });
            // 600 is halfway from 500 to 700: stage 0 gives 1 + (2 − 1) × 0.5 = 1.5. 550 is a
            // quarter of the way: stage 1 gives 10 + (20 − 10) × 0.25 = 12.5.
            Assert.Equal(1.5, setup.GetLinearizedOffsetValue(0, 600).Value, 9);
            Assert.Equal(12.5, setup.GetLinearizedOffsetValue(1, 550).Value, 9);
            // Outside the stored range the nearest end value is returned, not an extrapolation:
            // 400 gives 1.0 from 500, and 800 gives 20 from 700.
            Assert.Equal(1.0, setup.GetLinearizedOffsetValue(0, 400).Value, 9);
            Assert.Equal(20.0, setup.GetLinearizedOffsetValue(1, 800).Value, 9);
            // Stage index 2 is past the two values stored per wavelength, so the result is null.
            Assert.Null(setup.GetLinearizedOffsetValue(2, 600));
        }
    }
}
