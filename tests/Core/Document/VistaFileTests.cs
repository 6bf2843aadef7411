/*
 * Tests the binary .vista file of VistaControl.Documents. A DocumentFile carries a save time, an
 * append flag, file-level info and a list of documents. Each document holds calibrations,
 * comments, an info tree, frames and child documents. SavedFileComesBackEqual saves such a file,
 * loads it with LoadFromBinaryFile and checks every part. The other tests append one frame to a
 * saved file, and check that foreign, truncated and absent files end in exceptions or false. Each
 * test instance creates its own temporary folder in the constructor and removes it in Dispose.
 */
using System;
using System.IO;
using System.Linq;
using VistaControl.Documents;
using Xunit;

namespace PeldaRa.Tests.Core.DocumentFiles
{
    using Document = VistaControl.Documents.Document;

    /// <summary>The .vista document file (VistaControl.Documents) that Document/IO/File/Binary writes and reads.</summary>
    public class VistaFileTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "vista-" + Guid.NewGuid().ToString("N"));

        public VistaFileTests() { Directory.CreateDirectory(dir); }
        public void Dispose() { Directory.Delete(dir, true); }

        /// <summary>
        /// Every value is derived from offset so frames differ. For offset 2, TimeStamp is the base
        /// time plus 2 s, temperature is 2, number is 2, and Data starts 2, 2.333…, 2.666…. Thirds
        /// are not exact in binary, so the exact array comparison checks full double precision.
        /// </summary>
        private static Frame MakeFrame(int xDim, int yDim, double offset)
        {
            Frame frame = new Frame(xDim, yDim) { TimeStamp = new DateTime(2023, 1, 2, 3, 4, 5, DateTimeKind.Utc).AddSeconds(offset), Type = FrameType.Temperature, ValueTemperature = offset, ValueNumber = (int)offset };
            for (int i = 0; i < frame.Data.Length; i++) frame.Data[i] = offset + i / 3.0;
            return frame;
        }

        private static Document MakeDocument()
        {
            Document doc = new Document();
            // X gets a full calibration with three values and a 532 laser wavelength. Y keeps its
            // defaults and Z only gets a label, so the file must store both filled and default
            // calibrations.
            doc.Calibrations.Add(new Calibration { Axis = Axis.X, Type = CalibType.ValueArray, Unit = VistaControl.Math.Unit.Nanometer, DisplayUnit = VistaControl.Math.Unit.relWavenumber, LaserWave = 532, Label = "Raman shift", ValueArray = new[] { 540.0, 541.5, 543.25 } });
            doc.Calibrations.Add(new Calibration { Axis = Axis.Y });
            doc.Calibrations.Add(new Calibration { Axis = Axis.Z, Label = "Frame" });
            doc.Comments.Add("first line");
            // The second argument is the visibility flag: Detector is visible and High_Voltage
            // hidden. The hidden state is asserted after loading.
            Info.Group group = new Info.Group("Detector", true);
            group.Items.Add(new Info.Item("Exposure_Time_(ms)", "100", true));
            group.Groups.Add(new Info.Group("High_Voltage", false));
            doc.Info.Add(group);
            doc.Frames.Add(MakeFrame(3, 2, 1));
            doc.Frames.Add(MakeFrame(3, 2, 2));
            return doc;
        }

        private static void AssertSame(Frame expected, Frame actual)
        {
            Assert.Equal(expected.xDim, actual.xDim);
            Assert.Equal(expected.yDim, actual.yDim);
            Assert.Equal(expected.Data, actual.Data);
            Assert.Equal(expected.TimeStamp, actual.TimeStamp);
            Assert.Equal(expected.Type, actual.Type);
            Assert.Equal(expected.ValueTemperature, actual.ValueTemperature);
            Assert.Equal(expected.ValueNumber, actual.ValueNumber);
            // MakeFrame never sets ValueAngle, so it must come back null.
            Assert.Null(actual.ValueAngle);
        }

        [Fact]
        public void SavedFileComesBackEqual()
        {
            DocumentFile file = new DocumentFile { SaveTime = new DateTime(2024, 2, 3, 4, 5, 6), AppendMode = true };
            file.FileInfo.Add(new Info.Group("Experiment", true));
            file.FileInfo[0].Items.Add(new Info.Item("Mode", "Step & Glue", false));
            Document doc = MakeDocument();
            // Only the first document gets a child, holding a single 5 by 1 frame. The second
            // document, a fresh MakeDocument, must load with no children.
            Document child = new Document();
            child.Frames.Add(MakeFrame(5, 1, 7));
            doc.Children.Add(child);
            file.Documents.Add(doc);
            file.Documents.Add(MakeDocument());
            string name = Path.Combine(dir, "a.vista");
            file.SaveAsBinaryFile(name);

            DocumentFile read = DocumentFile.LoadFromBinaryFile(name);

            // SaveTime must be equal after loading, and AppendMode must come back true.
            Assert.Equal(file.SaveTime, read.SaveTime);
            Assert.True(read.AppendMode);
            Assert.Equal("Step & Glue", read.FileInfo.Single().Items.Single().Value);
            Assert.False(read.FileInfo[0].Items[0].IsVisible);
            Assert.Equal(2, read.Documents.Count);
            Document first = read.Documents[0];
            Assert.Equal(new[] { "first line" }, first.Comments);
            Assert.Equal("Detector", first.Info.Single().Name);
            Assert.Equal("100", first.Info[0].Items.Single().Value);
            Assert.False(first.Info[0].Groups.Single().IsVisible);
            Calibration x = first.GetCalibration(Axis.X);
            Assert.Equal(new[] { 540.0, 541.5, 543.25 }, x.ValueArray);
            Assert.Equal(CalibType.ValueArray, x.Type);
            Assert.Equal(VistaControl.Math.Unit.relWavenumber, x.DisplayUnit);
            Assert.Equal(532, x.LaserWave);
            Assert.Equal("Frame", first.GetCalibration(Axis.Z).Label);
            Assert.Equal(2, first.Frames.Count);
            // The loaded frames are compared with the saved ones in order.
            for (int i = 0; i < 2; i++) AssertSame(doc.Frames[i], first.Frames[i]);
            AssertSame(child.Frames[0], first.Children.Single().Frames.Single());
            Assert.Equal(2, read.Documents[1].Frames.Count);
            Assert.Empty(read.Documents[1].Children);
        }

        [Fact]
        public void AppendedFrameBecomesLastFrameOfTheDocument()
        {
            DocumentFile file = new DocumentFile();
            file.Documents.Add(MakeDocument());
            string name = Path.Combine(dir, "acquisition.vista");
            file.SaveAsBinaryFile(name);
            Frame next = MakeFrame(3, 2, 3);

            // AppendToFile returns true for an existing .vista file. The frame becomes the third
            // frame of the file's single document.
            Assert.True(next.AppendToFile(name));

            Document read = DocumentFile.LoadFromBinaryFile(name).Documents.Single();
            Assert.Equal(3, read.Frames.Count);
            AssertSame(next, read.Frames[2]);
            // Appending to a path with no file returns false instead of throwing.
            Assert.False(next.AppendToFile(Path.Combine(dir, "missing.vista")));
        }

        [Fact]
        public void ForeignOrDamagedFileIsRejected()
        {
            string name = Path.Combine(dir, "b.vista");
            // XML text where binary data is expected makes loading throw InvalidDataException and
            // makes appending return false.
            File.WriteAllText(name, "<XmlMain/>");
            Assert.Throws<InvalidDataException>(() => DocumentFile.LoadFromBinaryFile(name));
            Assert.False(MakeFrame(1, 1, 0).AppendToFile(name));

            DocumentFile file = new DocumentFile();
            file.Documents.Add(MakeDocument());
            file.SaveAsBinaryFile(name);
            byte[] bytes = File.ReadAllBytes(name);
            // Cutting the last 5 bytes off a valid file also throws InvalidDataException, while a
            // path with no file throws FileNotFoundException, so damaged and absent files are told
            // apart.
            File.WriteAllBytes(name, bytes.Take(bytes.Length - 5).ToArray());
            Assert.Throws<InvalidDataException>(() => DocumentFile.LoadFromBinaryFile(name));
            Assert.Throws<FileNotFoundException>(() => DocumentFile.LoadFromBinaryFile(Path.Combine(dir, "none.vista")));
        }
    }
}
